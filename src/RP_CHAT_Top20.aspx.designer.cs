public partial class RP_CHAT_Top20
{
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart1;
    protected global::Telerik.Web.UI.RadGrid RadGrid1;
}
