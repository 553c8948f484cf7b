/*
 * Shows a grid of peer-to-peer session failure figures per pool, for the window from the start of
 * the hour one day ago until now. Page_Load first checks a license cookie and may redirect to
 * Settings or Expired. It then builds SQL Server connection strings from encrypted settings
 * cookies and fills the grid directly. The fill reads every pool from the Pools table and runs the
 * P2PFailureSummary procedure for each one, appending rows to the shared list mydata, which is
 * then bound to RadGrid1. Database errors become a browser alert injected into the page instead of
 * being thrown.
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
using System.Web.Profile;
using DR;
using System.Data.SqlClient;
using Telerik.Web.UI;
using System.Collections.Generic;

public class RP_P2PFailureSumary : System.Web.UI.Page
{
    protected RadFormDecorator RadFormDecorator1;
    protected RadSkinManager RadSkinManager1;
    protected Label Label7;
    protected RadGrid RadGrid1;
    protected RadAjaxManager RadAjaxManager1;
    protected RadAjaxLoadingPanel LoadingPanel1;

    string RGDyncString = "";
    string RGConfigString = "";
    string CDRString = "";
    /// <summary>
    /// Start of the hour one day before now, with minutes and seconds zeroed: at 14:37 it holds
    /// 14:00:00 of the previous day.
    /// </summary>
    DateTime startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);

    /// <summary>
    /// One grid row, with every value, counts included, held as display text, so error rows can
    /// carry "NA" or an exception message in the same shape.
    /// </summary>
    public class rClass
    {

        private string sessioncnt;
        private string failedcnt;
        private string media;
        private string errorcategory;
        private string poolfqdn;
        private string count;


        public rClass(string sessioncnt, string failedcnt, string media, string errorcategory, string poolfqdn, string count)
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
            get { return sessioncnt; }
            set { sessioncnt = value; }
        }
        public string FailedCount
        {
            get { return failedcnt; }
            set { failedcnt = value; }
        }
        public string Media
        {
            get { return media; }
            set { media = value; }
        }
        public string ErrorCategory
        {
            get { return errorcategory; }
            set { errorcategory = value; }
        }
        public string PoolFQDN
        {
            get { return poolfqdn; }
            set { poolfqdn = value; }
        }

        public string Count
        {
            get { return count; }
            set { count = value; }
        }

    }
    /// <summary>
    /// Fixed when the page object is created, so every pool queried in one request shares the same
    /// window.
    /// </summary>
    DateTime enddate = DateTime.Now;
    /// <summary>
    /// Rows collected across all pools in one request; addPool appends to it and
    /// RadGrid1_NeedDataSource binds it.
    /// </summary>
    List<rClass> mydata = new List<rClass>();
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)this.Context.Profile; }
    }

    protected System.Web.HttpApplication ApplicationInstance
    {
        get { return this.Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            System.Web.HttpCookie myCookie1 = Request.Cookies["BOCLicenseSettings"];
            if (myCookie1 == null)
            {
                Response.Redirect("Settings.aspx");
            }
            else
            {
                // The page is blocked only when the decrypted expiry is non-empty and earlier than
                // now and the "good" value decrypts to exactly "False"; for example, a past expiry
                // with good "True" still loads the report.
                if ((!String.IsNullOrEmpty(StringCipher.Decrypt(myCookie1["expires"], "CookieKeyPlaceholder")) && (DateTime.Parse(StringCipher.Decrypt(myCookie1["expires"], "CookieKeyPlaceholder")) < DateTime.Now)) && (StringCipher.Decrypt(myCookie1["good"], "CookieKeyPlaceholder") == "False"))
                {
                    Response.Redirect("Expired.aspx");
                }
            }
        }
        catch
        {
        }






        try
        {
            // Server, user and password come from the named cookie; only the catalog name differs
            // between strings built from the same cookie.
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
        }
        catch { };




        // The grid is filled on every load, postbacks included, by calling the handler directly;
        // it ignores its null sender and arguments.
        RadGrid1_NeedDataSource(null, null);


    }

    /// <summary>
    /// The pool list connection stays open with its reader while addPool opens a second connection
    /// for each pool. A failure inside one addPool call is caught and does not stop the remaining
    /// pools.
    /// </summary>
    protected void RadGrid1_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
    {

        using (SqlConnection con = new SqlConnection(CDRString))
        {
            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.CommandText = "select PoolFQDN from Pools order by PoolFQDN";
                SqlDataReader dr = null;

                dr = cmd.ExecuteReader();

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        try
                        {
                            addPool(dr.GetString(0));
                        }
                        catch { }
                    }
                }

                con.Close();
            }
            catch (Exception ex)
            {
                // An empty or unreachable connection string, which times out after 7 seconds, is
                // reported here, and the grid is still bound with whatever rows were collected.
                MessageBox(ex.Message);
                
                
            }
        }
        RadGrid1.DataSource = mydata;
        RadGrid1.DataBind();
    }

    /// <summary>
    /// Runs P2PFailureSummary for pool p over the request's window and appends one row per result
    /// row whose third column is not null; rows with a null media code are skipped.
    /// </summary>
    private void addPool(string p)
    {
        using (SqlConnection con = new SqlConnection(CDRString))
        {
            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.CommandText = "exec P2PFailureSummary @startdate, @enddate, @pool";
                // Dates are sent as sortable text of the form yyyy-MM-ddTHH:mm:ss, without time
                // zone or fractional seconds.
                cmd.Parameters.AddWithValue("@startdate", startdate.ToString("s"));
                cmd.Parameters.AddWithValue("@enddate", enddate.ToString("s"));
                cmd.Parameters.AddWithValue("@pool", p);
                SqlDataReader dr = null;

                dr = cmd.ExecuteReader();

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        try
                        {
                        
                        if (!dr.IsDBNull(2))
                        {
                            // Column 0 is the session count, 1 the failed count, 2 the media code
                            // read as a tinyint, 3 the error code and 5 the count; column 4 is not
                            // read and the pool comes from p. A media byte of 5 becomes "5", then
                            // 5, then "Audio".
                            mydata.Add(new rClass(dr.GetInt32(0).ToString(),dr.GetInt32(1).ToString(),getmedia(Convert.ToInt32(dr.GetSqlByte(2).ToString())),geterror(dr.GetInt32(3)),p,dr.GetInt32(5).ToString()));
                        }
                        }
                        catch (Exception ex) { Console.Write(ex.Message);  mydata.Add(new rClass("0", "0", "NA", ex.Message, p, "0")); }
                    }
                }

                con.Close();
            }

            catch (Exception ex)
            {
                MessageBox(ex.Message);
                
                
            }
        }

    }

    /// <summary>
    /// Label renders Text without encoding, so the script block runs; JavaScriptStringEncode
    /// escapes quotes and newlines so msg stays inside the alert's string literal.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch { }
    }

    /// <summary>
    /// If the builder throws, cs stays empty, and the later Open call then fails and is reported
    /// through MessageBox.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string cs = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            cs = builder.ConnectionString;
        }
        catch
        { }
        return cs;
    }

    /// <summary>
    /// Returns "" when the cookie is absent or decryption throws.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string retVal = "";

        try
        {
            System.Web.HttpCookie myCookie1 = Request.Cookies[cookiename];
            if (myCookie1 != null)
            {
                retVal = StringCipher.Decrypt(myCookie1[val], "CookieKeyPlaceholder");
            }

        }
        catch
        {
            retVal = "";
        }
        return retVal;
    }

    /// <summary>
    /// Codes 1 to 7 map to media names; any other code, 0 included, stays "NA".
    /// </summary>
    private string getmedia(int n)
    {
        string retVal = "NA";

        try
        {
            if (n == 1)
                retVal = "IM";
            if (n == 2)
                retVal = "File Transfer";
            if (n == 3)
                retVal = "Remote Assistance";
            if (n == 4)
                retVal = "Application Sharing";
            if (n == 5)
                retVal = "Audio";
            if (n == 6)
                retVal = "Video";
            if (n == 7)
                retVal = "App Invite";
        }
        catch
        {
        }
        return retVal;
    }

    /// <summary>
    /// Codes 0 to 2 map to outcome labels; any other code gives "NA".
    /// </summary>
    private string geterror(int n)
    {
        string retVal = "NA";

        try
        {
            if (n == 0)
                retVal = "Success";
            if (n == 1)
                retVal = "Expected Failure";
            if (n == 2)
                retVal = "Unexpected Failure";
        }
        catch
        {
        }
        return retVal;
    }
}
