public partial class RP_UsersTop20
{
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart1;
    protected global::Telerik.Web.UI.RadGrid RadGrid1;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart2;
    protected global::Telerik.Web.UI.RadGrid RadGrid2;
}
