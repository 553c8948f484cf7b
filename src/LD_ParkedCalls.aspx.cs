/*
 * Shows the calls currently parked in a grid and refreshes it on a server-side timer. Page_Load
 * first reads the BOCLicenseSettings cookie and may redirect to Settings.aspx or Expired.aspx. It
 * then builds SQL Server connection strings from encrypted cookie values through makeDBConnString
 * and getCookieValue, starts parkTimer and loads the grid once. getParks queries the database
 * named in RGDyncString and binds the rows to RadGrid1, and parkTimer_Tick calls it again on each
 * tick. A query failure reaches the browser as a JavaScript alert through MessageBox.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using DR;

public partial class LD_ParkedCalls : System.Web.UI.Page
{
    private String RGDyncString = "";
    private String RGConfigString = "";
    private String CDRString = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            HttpCookie cookieReq;
            cookieReq = Request.Cookies["BOCLicenseSettings"];

            if (cookieReq == null)
            {
                Response.Redirect("Settings.aspx");
            }
            else
            {
                // The expiry value is decrypted twice, once for the empty check and once to parse
                // it. The redirect to Expired.aspx needs both a past date and a decrypted "good"
                // value of exactly "False", so an expired date with any other "good" value still
                // loads the page.
                if (!String.IsNullOrEmpty(StringCipher.Decrypt(cookieReq["expires"], "CookieKeyPlaceholder")))
                {
                    if (DateTime.Parse(StringCipher.Decrypt(cookieReq["expires"], "CookieKeyPlaceholder")) < DateTime.Now)
                    {
                        if ((StringCipher.Decrypt(cookieReq["good"], "CookieKeyPlaceholder")) == "False")
                        {
                            Response.Redirect("Expired.aspx");
                        }
                    }
                }
            }


        }
        catch
        { }

        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "cpsdyn");

            RGConfigString = makeDBConnString("BOCRGSSettings", "rgsconfig");

            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
        }
        catch
        { }
        // Interval is in milliseconds, so the timer fires every 10 seconds; getParks runs here on
        // the first load and again from parkTimer_Tick.
        parkTimer.Interval = 10000;
        parkTimer.Enabled = true;
        getParks();
    }

    #region connFunctions
    /// <summary>
    /// Uses the server, user and password values from cookie cookieName, with a 7-second connect
    /// timeout. Returns "" if the builder throws.
    /// </summary>
    private String makeDBConnString(String cookieName, String dbname)
    {
        
        String connectString = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            connectString = builder.ConnectionString;
        }
        catch
        { }

        return connectString;
    }

    /// <summary>
    /// Returns the decrypted value of key val from cookie cookiename. Returns "" when the cookie is
    /// absent or when decryption throws.
    /// </summary>
    private String getCookieValue(String cookiename, String val)
    {
        String retval = "";
        try
        {
            HttpCookie cookieReq;
            cookieReq = Request.Cookies[cookiename];

            if (cookieReq != null)
            {
                retval = StringCipher.Decrypt(cookieReq[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            retval = "";
        }

        return retval;
    }
    #endregion

    private void getParks()
    {
        SqlConnection myConnection = new SqlConnection(RGDyncString);
        try
        {


            myConnection.Open();

            SqlCommand myCommand = new SqlCommand();
            myCommand.Connection = myConnection;

            // Only orbits with OrbitState 1 are returned, ordered by Orbit. LastUpdate is shifted
            // with SWITCHOFFSET to the database server's current offset from SYSDATETIMEOFFSET and
            // converted back to datetime, so the grid shows database-server local time.
            myCommand.CommandText = "select Orbit, ParkerID, OrbitState, CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, LastUpdate), DATENAME(TzOffset, SYSDATETIMEOFFSET()))) as LastUpdate from Orbits where OrbitState=1 order by Orbit";

            SqlDataAdapter sda = new SqlDataAdapter(myCommand);
            DataTable dt = new DataTable("HGIn");

            sda.Fill(dt);

            RadGrid1.DataSource = dt.DefaultView;
            RadGrid1.DataBind();

            myConnection.Close();
        }
        catch (System.Exception e)
        {

            MessageBox(e.Message);
        }
        finally
        {
            // Disposes the connection even when Open or Fill throws, because Close is reached only
            // on success.
            if (myConnection != null)
                myConnection.Dispose();
        }
    }

    /// <summary>
    /// Renders a script block calling window.alert. JavaScriptStringEncode escapes quotes and line
    /// breaks so msg stays inside the single-quoted string literal.
    /// </summary>
    private void MessageBox(String msg)
    {
        try
        {
            Label lbl = new Label();
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch
        { }
    }
    /// <summary>
    /// Runs every 10 seconds at the interval set in Page_Load, re-querying and rebinding RadGrid1.
    /// </summary>
    protected void parkTimer_Tick(object sender, EventArgs e)
    {
        getParks();
    }
}
