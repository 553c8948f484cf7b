public partial class RP_UsersTop20_Range
{
    protected global::Telerik.Web.UI.RadDatePicker RadDatePicker1;
    protected global::Telerik.Web.UI.RadDatePicker RadDatePicker2;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart1;
    protected global::Telerik.Web.UI.RadGrid RadGrid1;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart2;
    protected global::Telerik.Web.UI.RadGrid RadGrid2;
}
