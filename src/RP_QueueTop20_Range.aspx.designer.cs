public partial class RP_QueueTop20_Range
{
    protected global::Telerik.Web.UI.RadFormDecorator RadFormDecorator1;
    protected global::Telerik.Web.UI.RadSkinManager RadSkinManager1;
    protected global::Telerik.Web.UI.RadDatePicker RadDatePicker1;
    protected global::System.Web.UI.WebControls.Label Label13;
    protected global::Telerik.Web.UI.RadDatePicker RadDatePicker2;
    protected global::System.Web.UI.WebControls.Label Label8;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart1;
    protected global::Telerik.Web.UI.RadGrid RadGrid1;
    protected global::System.Web.UI.WebControls.Label Label9;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart2;
    protected global::Telerik.Web.UI.RadGrid RadGrid2;
    protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    protected global::Telerik.Web.UI.RadAjaxLoadingPanel LoadingPanel1;
}
