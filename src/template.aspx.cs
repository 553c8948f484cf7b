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
            //RALTAVIOLicenseSettings cookies check and redirect if not found
            HttpCookie myCookie = Request.Cookies["RALTAVIOLicenseSettings"];
            if (myCookie == null)
            {
                Response.Redirect("Settings.aspx");
            }
            else
            {

                if ((!string.IsNullOrEmpty(DR.StringCipher.Decrypt(myCookie["expires"], "STRING_CIPHER_KEY_PLACEHOLDER"))) && (DateTime.Parse(DR.StringCipher.Decrypt(myCookie["expires"], "STRING_CIPHER_KEY_PLACEHOLDER")) < DateTime.Now) && (DR.StringCipher.Decrypt(myCookie["good"], "STRING_CIPHER_KEY_PLACEHOLDER") == "False"))
                {
                    Response.Redirect("Expired.aspx");
                }

            }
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
    // build the database connection strings
    private string makeDBConnString(string cookieName, string dbname)
    {
        string strConn = "";
        try
        {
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
    private string getCookieValue(string cookiename, string val)
    {
        string returnval = "";
        try
        {
            HttpCookie myCookie = Request.Cookies[cookiename];
            if (myCookie != null)
            {
                returnval = DR.StringCipher.Decrypt(myCookie[val], "STRING_CIPHER_KEY_PLACEHOLDER");
            }
        }
        catch
        {
            returnval = "";
        }
        return returnval;
    }
    
   
}
