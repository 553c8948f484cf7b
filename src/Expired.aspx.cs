/*
 * Code-behind for the page that the report page below redirects to when its license cookie has
 * expired. It declares the page's Telerik and label controls, and its load handler does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Profile;
using DR;
using System.Data.SqlClient;

public class Expired : System.Web.UI.Page
{
    protected Telerik.Web.UI.RadFormDecorator RadFormDecorator1;
    protected Telerik.Web.UI.RadSkinManager RadSkinManager1;
    protected Label Label1;
    protected HyperLink HyperLink1;
    protected HyperLink HyperLink4;
    protected System.Web.UI.WebControls.Image Image2;

    /// <summary>
    /// Casts the request's profile to DefaultProfile, so a profile of another type throws here.
    /// </summary>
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


    }
}
