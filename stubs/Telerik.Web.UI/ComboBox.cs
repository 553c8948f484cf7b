// Stand-in for the Telerik UI library: the combo box, rendered as a plain <select> whose selection survives postback.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum AnimationType { None }

    public class AnimationSettings
    {
        public AnimationType Type { get; set; }
    }

    public class RadComboBoxSelectedIndexChangedEventArgs : EventArgs { }

    [ParseChildren(false)]
    public class RadComboBoxItem : Control, INamingContainer
    {
        public RadComboBoxItem() { }
        public RadComboBoxItem(string text) : this(text, text) { }
        public RadComboBoxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public string Value { get; set; }
        public bool Selected { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class RadComboBox : WebControl, IPostBackDataHandler
    {
        readonly List<RadComboBoxItem> items = new List<RadComboBoxItem>();

        public RadComboBox() : base(HtmlTextWriterTag.Select)
        {
            ExpandAnimation = new AnimationSettings();
            CollapseAnimation = new AnimationSettings();
        }

        /// <summary>
        /// This is a plain List, without the FindItemByValue and FindItemByText lookups of
        /// Telerik's item collection.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<RadComboBoxItem> Items { get { return items; } }

        [TemplateContainer(typeof(RadComboBoxItem)), Browsable(false)]
        public ITemplate ItemTemplate { get; set; }

        public bool AutoPostBack { get; set; }
        /// <summary>
        /// Skin is stored but never read in this stub, whereas Telerik styles the box by it.
        /// </summary>
        public string Skin { get; set; }

        // The height of the opened list, which a plain <select> does not have: not rendered.
        public override Unit Height { get; set; }
        /// <summary>
        /// Both are kept but unused here; Telerik animates the list's opening and closing with
        /// them.
        /// </summary>
        public AnimationSettings ExpandAnimation { get; }
        public AnimationSettings CollapseAnimation { get; }

        public event EventHandler<RadComboBoxSelectedIndexChangedEventArgs> SelectedIndexChanged;

        public int SelectedIndex
        {
            get { return items.FindIndex(i => i.Selected); }
            set
            {
                for (int i = 0; i < items.Count; i++) items[i].Selected = i == value;
            }
        }

        public RadComboBoxItem SelectedItem
        {
            get { int i = SelectedIndex; return i < 0 ? null : items[i]; }
        }

        public string SelectedValue
        {
            // Read-only in this stub; Telerik's SelectedValue can also be set.
            get { RadComboBoxItem item = SelectedItem; return item == null ? "" : item.Value ?? ""; }
        }

        protected override object SaveViewState()
        {
            var state = new List<string>();
            foreach (RadComboBoxItem item in items) state.Add(item.Text + "\n" + item.Value + "\n" + item.Selected);
            return new Pair(base.SaveViewState(), state.ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            var pair = (Pair)savedState;
            base.LoadViewState(pair.First);
            items.Clear();
            foreach (string s in (string[])pair.Second)
            {
                string[] parts = s.Split('\n');
                items.Add(new RadComboBoxItem(parts[0], parts[1]) { Selected = parts[2] == "True" });
            }
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            int index = items.FindIndex(i => i.Value == posted);
            if (posted == null || index < 0 || index == SelectedIndex) return false;
            bool changed = SelectedIndex >= 0 || index > 0;
            SelectedIndex = index;
            return changed;
        }

        public void RaisePostDataChangedEvent()
        {
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, new RadComboBoxSelectedIndexChangedEventArgs());
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (ItemTemplate != null)
            {
                // The template fills the item controls, but RenderContents writes only option
                // tags, so template content never reaches the page here, unlike Telerik, which
                // shows it in the list.
                Controls.Clear();
                foreach (RadComboBoxItem item in items)
                {
                    item.Controls.Clear();
                    item.EnableViewState = false;
                    ItemTemplate.InstantiateIn(item);
                    Controls.Add(item);
                    item.DataBind();
                }
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (AutoPostBack && Page != null)
                writer.AddAttribute("onchange", Page.ClientScript.GetPostBackEventReference(this, ""));
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (RadComboBoxItem item in items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Value ?? "");
                if (item.Selected) writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(item.Text ?? "");
                writer.RenderEndTag();
            }
        }
    }
}
