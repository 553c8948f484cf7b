public partial class RP_FailureSummary {
    
    /// <summary>Control RadFormDecorator1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadFormDecorator RadFormDecorator1;
    
    /// <summary>Control RadSkinManager1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadSkinManager RadSkinManager1;
    
    /// <summary>Control Label8.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label8;
    
    /// <summary>Control Label9.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label9;
    
    /// <summary>Control RadHtmlChart1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart1;
    
    /// <summary>Control Label11.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label11;
    
    /// <summary>Control RadHtmlChart2.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart2;
    
    /// <summary>Control Label12.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label12;
    
    /// <summary>Control RadHtmlChart3.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart3;
    
    /// <summary>Control Label13.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label13;
    
    /// <summary>Control RadHtmlChart4.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart4;
    
    /// <summary>Control Label16.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label16;
    
    /// <summary>Control RadHtmlChart7.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart7;
    
    /// <summary>Control Label17.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label17;
    
    /// <summary>Control RadHtmlChart8.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart8;
    
    /// <summary>Control Label18.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label18;
    
    /// <summary>Control RadHtmlChart9.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart9;
    
    /// <summary>Control Label19.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label19;
    
    /// <summary>Control RadHtmlChart10.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadHtmlChart RadHtmlChart10;
    
    /// <summary>Control RadAjaxManager1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    
    /// <summary>Control LoadingPanel1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadAjaxLoadingPanel LoadingPanel1;
}
