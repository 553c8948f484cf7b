public partial class RP_IMList_Range
{
    protected global::Telerik.Web.UI.RadDatePicker RadDatePicker1;
    protected global::Telerik.Web.UI.RadDatePicker RadDatePicker2;
    protected global::Telerik.Web.UI.RadGrid RadGrid1;
}
