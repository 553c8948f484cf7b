public partial class RP_RegistrationSummary_Range
{
    protected global::Telerik.Web.UI.RadDatePicker RadDatePicker1;
    protected global::Telerik.Web.UI.RadDatePicker RadDatePicker2;
    protected global::Telerik.Web.UI.RadComboBox RadComboBox1;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart1;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart2;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart3;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart4;
}
