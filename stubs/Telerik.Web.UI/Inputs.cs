// Stand-in for the Telerik UI library: input controls and text helpers, rendering plain HTML.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadTextBox : TextBox { }

    public class RadButton : Button { }

    public class RadListBox : ListBox { }

    // A date input whose value (yyyy-MM-dd) is kept across postbacks; with AutoPostBack a change posts the form back.
    public class RadDatePicker : WebControl, IPostBackDataHandler
    {
        public RadDatePicker() : base(HtmlTextWriterTag.Input) { }

        public bool AutoPostBack { get; set; }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)ViewState["SelectedDate"]; }
            set { ViewState["SelectedDate"] = value; }
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null) return false;
            DateTime date;
            if (DateTime.TryParseExact(posted, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || DateTime.TryParse(posted, out date))
                SelectedDate = date.Date;
            else
                SelectedDate = null;
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "date");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedDate.HasValue ? SelectedDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "");
            if (AutoPostBack && Page != null)
                writer.AddAttribute("onchange", Page.ClientScript.GetPostBackEventReference(this, ""));
            base.AddAttributesToRender(writer);
        }
    }

    // Holds HTML content and gives it back as plain text.
    public class RadEditor
    {
        public string Content { get; set; }

        public string Text
        {
            get
            {
                string text = Regex.Replace(Content ?? "", @"<(br|/p|/div)\s*/?>", "\n", RegexOptions.IgnoreCase);
                return HttpUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")).Trim();
            }
        }
    }

    // A rating shown in a grid cell as stars and its value.
    public class RadRating
    {
        public decimal Value { get; set; }

        public override string ToString()
        {
            int stars = (int)Math.Round(Value);
            return new string('\u2605', stars) + new string('\u2606', Math.Max(0, 5 - stars)) + " " + Value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
