// Stand-in for the Telerik UI library: managers, decorators and the skin manager, rendering plain HTML.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadWebControl : WebControl { }

    // Field-only controls: they render their children, if any, and nothing of their own.
    public class RadFormDecorator : Control { }
    /// <summary>
    /// No AJAX happens in this stub: RadAjaxManager and RadAjaxPanel leave every request a full
    /// postback, where Telerik turns them into partial page updates.
    /// </summary>
    public class RadAjaxManager : Control { }
    public class RadAjaxLoadingPanel : Control { }
    public class RadAjaxPanel : Panel { }
    public class RadScriptManager : ScriptManager { }
    public class RadStyleSheetManager : Control { }
    public class RadMenu : Control { }

    public class SkinChangedEventArgs : EventArgs { }

    // Keeps the chosen skin for the session; with ShowChooser it renders a combo box of the skins.
    public class RadSkinManager : Control, INamingContainer
    {
        const string SessionKey = "RadSkinManager.Skin";
        static readonly string[] Skins = { "Default", "Black", "Glow", "Metro", "Office2007", "Silk", "Simple", "Sunset", "Telerik", "Vista", "Web20", "WebBlue", "Windows7" };
        RadComboBox chooser;

        public bool ShowChooser { get; set; }

        public event EventHandler<SkinChangedEventArgs> SkinChanged;

        /// <summary>
        /// The skin is only stored and reported here; Telerik's skin manager applies it to the
        /// Telerik controls on the page.
        /// </summary>
        public string Skin
        {
            get
            {
                string chosen = Context != null && Context.Session != null ? Context.Session[SessionKey] as string : null;
                return chosen ?? (string)ViewState["Skin"] ?? "Default";
            }
            set { ViewState["Skin"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            if (ShowChooser)
            {
                chooser = new RadComboBox { ID = "SkinChooser", AutoPostBack = true };
                chooser.SelectedIndexChanged += (s, a) =>
                {
                    if (Context.Session != null) Context.Session[SessionKey] = chooser.SelectedValue;
                    else ViewState["Skin"] = chooser.SelectedValue;
                };
                Controls.Add(chooser);
                FillSkins(chooser);
            }
            base.OnInit(e);
        }

        protected virtual void FillSkins(RadComboBox chooser)
        {
            if (chooser == null) return;
            chooser.Items.Clear();
            foreach (string skin in Skins) chooser.Items.Add(new RadComboBoxItem(skin, skin));
        }

        protected RadComboBox GetSkinChooser()
        {
            return chooser;
        }

        protected override void OnPreRender(EventArgs e)
        {
            string skin = Skin;
            string shown = (string)ViewState["Shown"];
            if (shown != null && shown != skin && SkinChanged != null) SkinChanged(this, new SkinChangedEventArgs());
            ViewState["Shown"] = skin;
            if (chooser != null) chooser.SelectedIndex = Array.IndexOf(Skins, skin);
            base.OnPreRender(e);
        }
    }
}
