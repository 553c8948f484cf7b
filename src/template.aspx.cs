/*
 * A page whose load handler runs the shared license-cookie check and builds three connection
 * strings from settings cookies, without querying any database itself. Page_Load redirects to
 * Settings.aspx when the license cookie is missing, and to Expired.aspx when the cookie is past
 * its expiry and good equals "False". makeDBConnString and getCookieValue turn cookie values into
 * SQL Server connection strings, and empty strings replace missing values.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data.SqlClient;

public partial class template : System.Web.UI.Page
{

    string RGDyncString = "";
    string RGConfigString = "";
    string CDRString = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            //BOCLicenseSettings cookies check and redirect if not found
            HttpCookie myCookie = Request.Cookies["BOCLicenseSettings"];
            if (myCookie == null)
            {
                Response.Redirect("Settings.aspx");
            }
            else
            {

                // A redirect needs all three conditions; an empty expires value stops the check
                // before DateTime.Parse is reached.
                if ((!string.IsNullOrEmpty(DR.StringCipher.Decrypt(myCookie["expires"], "CookieKeyPlaceholder"))) && (DateTime.Parse(DR.StringCipher.Decrypt(myCookie["expires"], "CookieKeyPlaceholder")) < DateTime.Now) && (DR.StringCipher.Decrypt(myCookie["good"], "CookieKeyPlaceholder") == "False"))
                {
                    Response.Redirect("Expired.aspx");
                }

            }
        }
        catch { }
        try
        {
            // This page uses the cpsdyn, rgsconfig and lcsCDR catalogs; each string stays empty if
            // its builder call throws.
            RGDyncString = makeDBConnString("BOCRGSSettings", "cpsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "rgsconfig");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
        }
        catch { }

        
    }
    // build the database connection strings
    private string makeDBConnString(string cookieName, string dbname)
    {
        string strConn = "";
        try
        {
            // ConnectTimeout is 7 seconds, and the ?? guards keep null cookie values out of the
            // builder's setters.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname ?? "";
            builder.DataSource = getCookieValue(cookieName, "server") ?? "";
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user") ?? "";
            builder.Password = getCookieValue(cookieName, "password") ?? "";
            strConn = builder.ConnectionString;
        }
        catch { }
        return strConn;
    }
    /// <summary>
    /// Returns an empty string when the cookie is absent or the DR.StringCipher.Decrypt call
    /// throws.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string returnval = "";
        try
        {
            HttpCookie myCookie = Request.Cookies[cookiename];
            if (myCookie != null)
            {
                returnval = DR.StringCipher.Decrypt(myCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            returnval = "";
        }
        return returnval;
    }
    
   
}
