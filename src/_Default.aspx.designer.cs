public partial class _Default
{
    protected global::System.Web.UI.WebControls.Label companyLabel;
}
