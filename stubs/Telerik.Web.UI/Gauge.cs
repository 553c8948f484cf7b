// Stand-in for the Telerik UI library: the linear gauge, a renderer; it renders its pointer value and its ranges.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    [ParseChildren(true), PersistChildren(false)]
    public class RadLinearGauge : WebControl
    {
        public RadLinearGauge() : base(HtmlTextWriterTag.Div)
        {
            Scale = new GaugeScale();
            Pointer = new GaugePointer();
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GaugeScale Scale { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GaugePointer Pointer { get; }

        /// <summary>
        /// Telerik draws the gauge on the client with script; this stub writes only the value and
        /// ranges as text, so no scale or bar shows.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "gaugeValue");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.WriteEncodedText(Pointer.Value.ToString("0.##", CultureInfo.InvariantCulture));
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (GaugeRange range in Scale.Ranges)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Color, ColorTranslator.ToHtml(range.Color));
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                writer.WriteEncodedText(range.Color.Name + " " + range.From.ToString("0.##", CultureInfo.InvariantCulture) + "-" + range.To.ToString("0.##", CultureInfo.InvariantCulture));
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }

    public class GaugeScale
    {
        public GaugeScale()
        {
            Ranges = new List<GaugeRange>();
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<GaugeRange> Ranges { get; }
    }

    public class GaugePointer
    {
        public decimal Value { get; set; }
    }

    public class GaugeRange
    {
        public Color Color { get; set; }
        public decimal From { get; set; }
        public decimal To { get; set; }
    }
}
