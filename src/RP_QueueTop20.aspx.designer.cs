public partial class RP_QueueTop20
{
    protected Telerik.Web.UI.RadFormDecorator RadFormDecorator1;
    protected Telerik.Web.UI.RadSkinManager RadSkinManager1;
    protected System.Web.UI.WebControls.Label Label8;
    protected Telerik.Web.UI.RadHtmlChart RadHtmlChart1;
    protected Telerik.Web.UI.RadGrid RadGrid1;
    protected System.Web.UI.WebControls.Label Label9;
    protected Telerik.Web.UI.RadHtmlChart RadHtmlChart2;
    protected Telerik.Web.UI.RadGrid RadGrid2;
    protected Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    protected Telerik.Web.UI.RadAjaxLoadingPanel LoadingPanel1;
}
