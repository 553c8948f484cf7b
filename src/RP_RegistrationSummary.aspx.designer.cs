public partial class RP_RegistrationSummary {
    
    /// <summary>Control RadFormDecorator1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadFormDecorator RadFormDecorator1;
    
    /// <summary>Control RadSkinManager1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadSkinManager RadSkinManager1;
    
    /// <summary>Control Label8.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label8;
    
    /// <summary>Control Label10.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::System.Web.UI.WebControls.Label Label10;
    
    /// <summary>Control RadComboBox1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadComboBox RadComboBox1;
    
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
    
    /// <summary>Control RadAjaxManager1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    
    /// <summary>Control LoadingPanel1.</summary>
    /// <remarks>Auto-generated field.</remarks>
    protected global::Telerik.Web.UI.RadAjaxLoadingPanel LoadingPanel1;
}
