public partial class RP_CDRSearch
{
    protected global::System.Web.UI.WebControls.TextBox TextBox1;
    protected global::Telerik.Web.UI.RadGrid RadGrid1;
}
