public partial class RP_WebApp_JoinLauncher {
    
    /// <summary>Control RadFormDecorator1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadFormDecorator RadFormDecorator1;
    
    /// <summary>Control RadSkinManager1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadSkinManager RadSkinManager1;
    
    /// <summary>Control Label7.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label7;
    
    /// <summary>Control RadGrid1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadGrid RadGrid1;
    
    /// <summary>Control Label8.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label8;
    
    /// <summary>Control RadGrid2.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadGrid RadGrid2;
    
    /// <summary>Control RadAjaxManager1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    
    /// <summary>Control LoadingPanel1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadAjaxLoadingPanel LoadingPanel1;
}
