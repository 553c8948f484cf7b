public partial class CF_HourlyStats
{
    protected global::Telerik.Web.UI.RadComboBox RadComboBox1;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart1;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart2;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart3;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart4;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart5;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart6;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart7;
}
