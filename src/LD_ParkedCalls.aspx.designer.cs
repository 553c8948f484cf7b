public partial class LD_ParkedCalls
{
    protected global::System.Web.UI.Timer parkTimer;
    protected global::Telerik.Web.UI.RadGrid RadGrid1;
}
