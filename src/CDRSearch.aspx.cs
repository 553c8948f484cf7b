/*
 * Searches call detail records for a typed text and shows up to 500 matching calls in a RadGrid.
 * Page_Load first checks the license cookie and redirects when that cookie is absent or marks an
 * expired, not-good license. It then builds connection strings from values read out of settings
 * cookies through getCookieValue and makeDBConnString. Button1_Click and RadGrid1_NeedDataSource
 * run the same parameterised query against CDRString, and MessageBox shows any error from either
 * one to the browser as an alert.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.SessionState;
using System.Data.SqlClient;
using Telerik.Web.UI;
using System.Web.UI.HtmlControls;

public partial class RP_CDRSearch : System.Web.UI.Page
{
    private string RGDyncString = "";
    private string RGConfigString = "";
    /// <summary>
    /// Connection string to the lcsCDR database, rebuilt on every Page_Load and used by both search
    /// handlers; it stays empty when building it throws.
    /// </summary>
    private string CDRString = "";

    #region PageInitialization
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            HttpCookie aCookie = Request.Cookies["BOCLicenseSettings"];
            // The redirect to Expired.aspx needs all three conditions: a non-empty decrypted
            // expiry, that expiry parsing to a time before now, and the decrypted good flag equal
            // to "False". A parse failure lands in the empty catch, so the page then loads
            // normally.
            if (aCookie == null)
                Response.Redirect("Settings.aspx");
            else if (!String.IsNullOrEmpty(DR.StringCipher.Decrypt(aCookie["expires"], "CookieKeyPlaceholder")) && DateTime.Parse(DR.StringCipher.Decrypt(aCookie["expires"], "CookieKeyPlaceholder")) < DateTime.Now && DR.StringCipher.Decrypt(aCookie["good"], "CookieKeyPlaceholder") == "False")
                Response.Redirect("Expired.aspx");
        }
        catch { }

        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "cpsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "rgsconfig");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
        }
        catch { }
    }
    /// <summary>
    /// Builds a SQL Server connection string whose server, user and password come from the named
    /// cookie. A missing cookie yields empty parts, so the failure only shows when a connection is
    /// opened.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string retVal = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname ?? "";
            builder.DataSource = getCookieValue(cookieName, "server") ?? "";
            // Seconds to wait while opening a connection before giving up.
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user") ?? "";
            builder.Password = getCookieValue(cookieName, "password") ?? "";
            retVal = builder.ConnectionString;
        }
        catch { }
        return retVal;
    }
    /// <summary>
    /// Returns the decrypted value of one key in the named cookie, or an empty string when the
    /// cookie is absent or decryption throws.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string retVal = "";
        try
        {
            HttpCookie cookie = Request.Cookies[cookiename];
            if (cookie != null)
                retVal = DR.StringCipher.Decrypt(cookie[val], "CookieKeyPlaceholder");
        }
        catch
        {
            retVal = "";
        }
        return retVal;
    }
    #endregion PageInitialization

    protected void Button1_Click(object sender, EventArgs e)
    {
        using (SqlConnection conn = new SqlConnection(CDRString))
        {
            try
            {
                conn.Open();
                SqlCommand cmdSearch = new SqlCommand();
                cmdSearch.Connection = conn;
                String text = TextBox1.Text;
                // Times are shifted to the database server's current UTC offset, and Duration is
                // in seconds. Each of the four columns gets a contains test, and an empty search
                // box makes the pattern '%%', which matches every non-null value. The newest 500
                // rows come first.
                cmdSearch.CommandText = "select top 500 CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET()))) as CallTime, "+
                " CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, EndTime), DATENAME(TzOffset, SYSDATETIMEOFFSET()))) as EndTime, "+
                " DATEDIFF ( ss , SessionIdTime , EndTime ) as Duration, FromUri as CallingParty, FromPhone, ToUri as CalledParty, ToPhone from VoipDetailsView where "+
                " MediaTypes=16 and (ToUri like '%' + @text + '%' or FromUri like '%' + @text + '%' or ToPhone like '%' + @text + '%' or FromPhone like '%' + @text + '%') and ToEndpointId is not null order by SessionIdTime desc";
                cmdSearch.Parameters.AddWithValue("@text", text);

                SqlDataAdapter da = new SqlDataAdapter(cmdSearch);
                DataTable tblData = new DataTable("HGIn");
                da.Fill(tblData);
                // The explicit DataBind is needed because a button click does not trigger the
                // grid's own binding.
                RadGrid1.DataSource = tblData.DefaultView;
                RadGrid1.DataBind();
                conn.Close();
            }
            catch (Exception exp)
            {
                MessageBox("Error:" + exp.Message);
            }
        }
    }

    /// <summary>
    /// The grid asks for data here when it rebinds itself, for example on paging or sorting. The
    /// query repeats Button1_Click's, and only the source is set because the grid calls DataBind on
    /// its own.
    /// </summary>
    protected void RadGrid1_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
    {
        using (SqlConnection conn = new SqlConnection(CDRString))
        {
            try
            {
                conn.Open();
                SqlCommand cmdSearch = new SqlCommand();
                cmdSearch.Connection = conn;
                String text = TextBox1.Text;
                cmdSearch.CommandText = "select top 500 CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET()))) as CallTime, " +
                " CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, EndTime), DATENAME(TzOffset, SYSDATETIMEOFFSET()))) as EndTime, " +
                " DATEDIFF ( ss , SessionIdTime , EndTime ) as Duration, FromUri as CallingParty, FromPhone, ToUri as CalledParty, ToPhone from VoipDetailsView where " +
                " MediaTypes=16 and (ToUri like '%' + @text + '%' or FromUri like '%' + @text + '%' or ToPhone like '%' + @text + '%' or FromPhone like '%' + @text + '%') and ToEndpointId is not null order by SessionIdTime desc";
                cmdSearch.Parameters.AddWithValue("@text", text);

                SqlDataAdapter da = new SqlDataAdapter(cmdSearch);
                DataTable tblData = new DataTable("HGIn");
                da.Fill(tblData);
                RadGrid1.DataSource = tblData.DefaultView;
                conn.Close();
            }
            catch (Exception exp)
            {
                MessageBox("Error:" + exp.Message);
            }
        }
    }
    protected void RadGrid1_SelectedIndexChanged(object sender,
                              EventArgs e)
    {
    }
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            // JavaScriptStringEncode escapes quotes and control characters so the message stays
            // inside the alert's string literal. The script runs when the added label renders.
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch
        { }
    }


}
