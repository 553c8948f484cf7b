/*
 * Shows the company name tied to the product key stored in an encrypted cookie. With no key the
 * user is sent to the settings page. Otherwise the key is appended to a licensing address, the
 * fetched content is passed to Dlib.ParsePage, and the result is shown with its "Result:" prefix
 * removed.
 */
using System;
using System.Web;
using System.Web.UI;
using DR;

public partial class _Default : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            String bocpk = getCookieValue("BOCPKSettings", "pk");
            if (String.IsNullOrEmpty(bocpk))
            {

                // An empty string is also returned when the cookie exists but cannot be decrypted,
                // so that case redirects here too.
                Response.Redirect("Settings.aspx");
            }


            String UrlLink = Dlib.GetPageContent("http://licensing.example/product/MyCompanyFromProduct.aspx?id=" + bocpk);
            String TheStatus = Dlib.ParsePage(UrlLink);

            // For example, a parsed value of "Result:X" is displayed as "X". Any exception leaves
            // the label unchanged.
            companyLabel.Text = TheStatus.Replace("Result:","");
        }
        catch
        {

        }
    }
    private string getCookieValue(string cookiename, string val)
    {
        string retVal = "";
        try
        {
            HttpCookie aCookie = Request.Cookies[cookiename];


            if (aCookie != null)
            {
                retVal = StringCipher.Decrypt(aCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            retVal = "";

        }
        return retVal;
    }
}
