public partial class RP_RGS_MissedCalls_Range
{
    protected global::Telerik.Web.UI.RadFormDecorator RadFormDecorator1;
    protected global::Telerik.Web.UI.RadSkinManager RadSkinManager1;
    protected global::Telerik.Web.UI.RadDatePicker RadDatePicker1;
    protected global::System.Web.UI.WebControls.Label Label13;
    protected global::Telerik.Web.UI.RadDatePicker RadDatePicker2;
    protected global::System.Web.UI.WebControls.Label Label7;
    protected global::Telerik.Web.UI.RadGrid RadGrid1;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart1;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart2;
    protected global::Telerik.Web.UI.RadMap RadMap1;
    protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    protected global::Telerik.Web.UI.RadAjaxLoadingPanel LoadingPanel1;
}
