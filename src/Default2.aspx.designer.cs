public partial class Default2
{
    protected global::System.Web.UI.Timer callsTimer;
    protected global::Telerik.Web.UI.RadGrid RadGrid1;
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart1;
}
