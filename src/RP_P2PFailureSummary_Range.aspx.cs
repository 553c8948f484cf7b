/*
 * Builds a report of peer-to-peer session failures over a date range chosen by the user, with one
 * group of rows per pool. Page_Load checks the license cookie and builds connection strings from
 * encrypted cookies. It then turns the two date pickers into a start and end shifted from local
 * time to UTC, and calls RadGrid1_NeedDataSource directly. That method lists every pool and calls
 * addPool for each one. addPool runs the P2PFailureSummary procedure and appends rows to mydata,
 * which is then bound to the grid.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DR;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Text;
using System.Collections.Generic;
public partial class RP_P2PFailureSummary_Range : System.Web.UI.Page
{
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";

    /// <summary>
    /// The start defaults to yesterday at the current hour with minutes zeroed, but Page_Load
    /// overwrites both fields before addPool reads them.
    /// </summary>
    DateTime startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);
    DateTime enddate = DateTime.Now;

    
    /// <summary>
    /// One grid row, with every value held as text. Numbers are converted with ToString, and the
    /// media and error codes are mapped to names before they are stored here.
    /// </summary>
    public class rClass
    {
        String sessioncnt;
        String failedcnt;
        String media;
        String errorcategory;
        String poolfqdn;
        String count;

        public rClass(String sessioncnt, String failedcnt, String media, String errorcategory, String poolfqdn, String count)
        {
            SessionCount = sessioncnt;
            FailedCount = failedcnt;
            Media = media;
            ErrorCategory = errorcategory;
            PoolFQDN = poolfqdn;
            Count = count;

        }
        public string SessionCount
        {
            get
            {
                return sessioncnt;
            }
            set
            {
                sessioncnt = value;
            }
        }
        public string FailedCount
        {
            get
            {
                return failedcnt;
            }
            set
            {
                failedcnt = value;
            }
        }
        public string Media
        {
            get
            {
                return media;
            }
            set
            {
                media = value;
            }
        }
        public string ErrorCategory
        {
            get
            {
                return errorcategory;
            }
            set
            {
                errorcategory = value;
            }
        }
        public string PoolFQDN
        {
            get
            {
                return poolfqdn;
            }
            set
            {
                poolfqdn = value;
            }
        }
        public string Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
            }
        }
        
    }

    /// <summary>
    /// Rows accumulate across all pools during one request, in the order the pools are returned.
    /// </summary>
    List<rClass> mydata = new List<rClass>();

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            HttpCookie myLicenseSettings = Request.Cookies["BOCLicenseSettings"];
            if (myLicenseSettings == null)
            {
                Response.Redirect("Settings.aspx");
            }
            else
            {
                //check license
                if (!String.IsNullOrEmpty(StringCipher.Decrypt(myLicenseSettings["expires"], "CookieKeyPlaceholder")))
                {
                    // Redirects to the expired page only when the decrypted expiry is past and the
                    // "good" flag decrypts to "False". An empty expiry skips the test, and any
                    // exception is ignored.
                    if (DateTime.Parse(StringCipher.Decrypt(myLicenseSettings["expires"], "CookieKeyPlaceholder")) < DateTime.Now && StringCipher.Decrypt(myLicenseSettings["good"], "CookieKeyPlaceholder") == "False")
                    {
                        Response.Redirect("Expired.aspx");
                    }
                }
            }
        }
        catch
        {

        }
        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
        }
        catch
        {
        }
        // On the first visit the range covers today: midnight today to midnight tomorrow.
        // Postbacks keep whatever the user picked.
        if (!Page.IsPostBack)
        {
            RadDatePicker1.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            RadDatePicker2.SelectedDate = DateTime.Now.Date.AddDays(1);
        }

        // An empty picker falls back to the same today-to-tomorrow range.
        startdate = RadDatePicker1.SelectedDate ?? DateTime.Today;
        enddate = RadDatePicker2.SelectedDate ?? DateTime.Today.AddDays(1);

        try
        {
            // The local UTC offset is subtracted to turn local times into UTC. For example, an
            // offset of +2 hours gives offSet = -2, so a local start of 00:00 becomes 22:00 on the
            // previous day. The offset is the one in effect now, not on the chosen dates.
            TimeSpan span = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            Double offSet = -span.TotalHours;

            startdate = startdate.AddHours(offSet);
            enddate = enddate.AddHours(offSet);
        }
        catch
        {
        }
        // Called directly with null arguments, so the grid is filled on every load, postbacks
        // included.
        RadGrid1_NeedDataSource(null, null);
    }

    protected void RadGrid1_NeedDataSource(object sender,
        Telerik.Web.UI.GridNeedDataSourceEventArgs e)
    {
        //get list of pools
        SqlConnection IconnectHG = new SqlConnection(CDRString);
        try
        {
            IconnectHG.Open();

            SqlCommand icommandP = new SqlCommand();
            icommandP.Connection = IconnectHG;
            // Each pool name read here opens a second connection inside addPool while this reader
            // is still open.
            icommandP.CommandText = "select PoolFQDN from Pools order by PoolFQDN";
            SqlDataReader Reader = null;
            Reader = icommandP.ExecuteReader();
            if (Reader.HasRows)
            {
                while (Reader.Read())
                {
                    try
                    {
                        // Exceptions from GetString, for example on a null pool name, skip that
                        // pool. Errors inside addPool are handled by addPool itself.
                        addPool( Reader.GetString(0));

                    }
                    catch
                    {

                    }
                }
            }
            IconnectHG.Close();
        }
        catch (Exception ex)
        {
            MessageBox(ex.Message);
        }
        finally
        {
            if (IconnectHG != null)
            {
                IconnectHG.Dispose();
            }

        }
        RadGrid1.DataSource = mydata;
        RadGrid1.DataBind();
    }
    /// <summary>
    /// Runs the summary procedure for one pool over the page's start and end dates. Each returned
    /// row becomes an rClass. Column 0 is the session count, column 1 the failed count, column 2 a
    /// media code, column 3 an error code, and column 5 a count. Column 4 is not read.
    /// </summary>
    private void addPool(string p)
    {
        SqlConnection IconnectHG = new SqlConnection(CDRString);
        try
        {
            IconnectHG.Open();

            SqlCommand icommandP = new SqlCommand();
            icommandP.Connection = IconnectHG;
            icommandP.CommandText = "exec P2PFailureSummary @startdate, @enddate, @pool";
            // The "s" format produces a sortable ISO timestamp such as 2024-03-01T22:00:00, so the
            // dates are passed as text.
            icommandP.Parameters.AddWithValue("@startdate", startdate.ToString("s"));
            icommandP.Parameters.AddWithValue("@enddate", enddate.ToString("s"));
            icommandP.Parameters.AddWithValue("@pool", (object)p ?? DBNull.Value);
            SqlDataReader Reader = null;
            Reader = icommandP.ExecuteReader();
            if (Reader.HasRows)
            {
                while (Reader.Read())
                {
                    try
                    {
                        // Rows with no media code are skipped and produce no grid row.
                        if (!Reader.IsDBNull(2))
                        {
                            // The media code is read as a SqlByte, turned into text and back into
                            // an int. For example, a byte of 6 gives "6", then 6, then "Video".
                            mydata.Add(new rClass(Reader.GetInt32(0).ToString(), Reader.GetInt32(1).ToString(), getmedia(Convert.ToInt32(Reader.GetSqlByte(2).ToString())), geterror(Reader.GetInt32(3)), p, Reader.GetInt32(5).ToString()));
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.Write(ex.Message);
                        // When a row cannot be read, a placeholder row still shows the pool, with
                        // the exception message in the error column and zeros in the counts.
                        mydata.Add(new rClass("0", "0", "NA", ex.Message, p, "0"));
                    }

                }
            }
            IconnectHG.Close();
        }
        catch (Exception ex)
        {
            // A failure to connect or execute shows a browser alert, and the other pools are still
            // processed.
            MessageBox(ex.Message);
        }
        finally
        {
            if (IconnectHG != null)
            {
                IconnectHG.Dispose();
            }

        }

    }
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            // JavaScriptStringEncode escapes quotes in msg, so an exception message containing an
            // apostrophe does not break the alert call.
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch
        {

        }


    }
    private string makeDBConnString(string cookieName, string dbname)
    {
        string retVal = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname ?? "";
            builder.DataSource = getCookieValue(cookieName, "server") ?? "";
            // The timeout is in seconds. Missing cookie values become empty strings, so a missing
            // cookie fails at Open rather than here.
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user") ?? "";
            builder.Password = getCookieValue(cookieName, "password") ?? "";
            retVal = builder.ConnectionString;
        }
        catch
        {
        }
        return retVal;
    }
    private string getCookieValue(string cookiename, string val)
    {
        string retVal = "";
        try
        {
            HttpCookie aCookie = Request.Cookies[cookiename];


            if (aCookie != null)
            {
                // Returns an empty string when the cookie is absent or when decryption throws.
                retVal = StringCipher.Decrypt(aCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            retVal = "";

        }
        return retVal;
    }
    /// <summary>
    /// Maps codes 1 to 7 to media names. Any other value, including 0 or a negative number, stays
    /// "NA".
    /// </summary>
    private String getmedia(int n)
    {
        String rval = "NA";

        try
        {
            if (n == 1) { rval = "IM"; }
            if (n == 2) { rval = "File Transfer"; }
            if (n == 3) { rval = "Remote Assistance"; }
            if (n == 4) { rval = "Application Sharing"; }
            if (n == 5) { rval = "Audio"; }
            if (n == 6) { rval = "Video"; }
            if (n == 7) { rval = "App Invite"; }
        }
        catch
        {

        }

        return rval;
    }

    /// <summary>
    /// Only 0, 1 and 2 have names. Any other code is shown as "NA".
    /// </summary>
    private String geterror(int n)
    {
        String rval = "NA";
        /*
0 Success
1 Expected Failure
2 Unexpected Failure
            */

        try
        {
            if (n == 0) { rval = "Success"; }
            if (n == 1) { rval = "Expected Failure"; }
            if (n == 2) { rval = "Unexpected Failure"; }

        }
        catch
        {

        }

        return rval;
    }
}
