/*
 * Extends the Telerik skin manager so its skin chooser shows each skin with a preview image for
 * one named control, and so the form gets a dark CSS class under the Black skin. Setting
 * ControlName stores it in view state and refills the chooser at once. FillSkins then installs a
 * LabelTemplate that, as each item binds, looks up the embedded preview image for that skin and
 * control and uses it as the label's background. Header sets ControlName to RadWindow on load,
 * which triggers this refill.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;



namespace SkinManager
{
  public class LabelTemplate : ITemplate
  {
    private string _controlName = "";
    public LabelTemplate(string controlName)
    {
      _controlName = controlName;
    }
    public void InstantiateIn(Control container)
    {
      Label literal = new Label();
      literal.ID = "ItemLabel";
      literal.Text = "Text";
      literal.CssClass = "skinChooserItem";
      literal.DataBinding += new EventHandler(label1_DataBinding);
      container.Controls.Add(literal);
    }

    private void label1_DataBinding(object sender, EventArgs e)
    {
      Label literal = (Label)sender;
      Telerik.Web.UI.RadComboBoxItem item = (Telerik.Web.UI.RadComboBoxItem)literal.BindingContainer;
      string itemText = (string)DataBinder.Eval(item, "Text");
      // For item "Vista" and control name "Window" (RadWindow without "Rad"), the name is
      // Telerik.Web.UI.Skins.Vista.Window.Vista.gif, resolved against the Telerik assembly.
      string relativeImagePath = string.Format("Telerik.Web.UI.Skins.{0}.{1}.{0}.gif",
               itemText,
               _controlName);
      string url = item.Page.ClientScript.GetWebResourceUrl(typeof (Telerik.Web.UI.RadWebControl), relativeImagePath);
      literal.Style["background-image"] = "url('" + url + "')";
      literal.Text = itemText + " " + _controlName;
    }


  }

  public class QSFSkinManager : Telerik.Web.UI.RadSkinManager
  {
    protected override void FillSkins(Telerik.Web.UI.RadComboBox chooser)
    {
      if (chooser == null)
      {
        return;
      }

      //Save the selected index
      int oldIndex = chooser.SelectedIndex;

      //Remove all items from the combobox
      chooser.Items.Clear();

      if (ControlName != string.Empty)
      {
        // use a combobox item template to select all the skins

        chooser.ItemTemplate = new LabelTemplate(this.ControlName.Replace("Rad", ""));
        chooser.Width = Unit.Pixel(250);
        chooser.Height = Unit.Pixel(400);

        chooser.ExpandAnimation.Type = Telerik.Web.UI.AnimationType.None;
        chooser.CollapseAnimation.Type = Telerik.Web.UI.AnimationType.None;
      }
      
      //Fill the skin collection
      chooser.Skin = "Vista";

      base.FillSkins(chooser);


      //Restore the previous index
      chooser.SelectedIndex = oldIndex;
    }

    public string ControlName
    {
      get
      {
        // An unset value reads as empty, which makes FillSkins keep the default item look.
        return (string)ViewState["ControlName"] == null ? "" : (string)ViewState["ControlName"];
      }

      set
      {
        ViewState["ControlName"] = value;
        this.FillSkins(this.GetSkinChooser());
      }
    }

    protected override void OnPreRender(EventArgs e)
    {
      // Any other skin removes the form's whole class attribute, not only qsfDark.
      if (this.Skin == "Black")
      {
        this.Page.Form.Attributes.Add("class", "qsfDark");
      }
      else
      {
        this.Page.Form.Attributes.Remove("class");
      }
      
      base.OnPreRender(e);
    }
  }

  public class Header : System.Web.UI.UserControl
  {
    private void Page_Load(object sender, EventArgs e)
    {
      // FindControl searches this control's naming container; if nothing with that ID is found,
      // the skin manager keeps its defaults.
      QSFSkinManager qsm = (QSFSkinManager)FindControl("RadSkinManager1");

      if (qsm != null)
      {
        qsm.ControlName = "RadWindow";
      }
    }

    override protected void OnInit(EventArgs e)
    {
      this.Load += this.Page_Load;
      base.OnInit(e);
    }
  }
}
