// Stand-in for the Telerik UI library: the HTML chart, a renderer; it renders each series' points as a table of label and value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI.HtmlChart;
using Telerik.Web.UI.HtmlChart.PlotArea;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Telerik's chart draws on the client with script; this stub sends no script, so the chart can
    /// be read only from the caption and rows that RenderContents writes.
    /// </summary>
    [ParseChildren(true), PersistChildren(false)]
    public class RadHtmlChart : WebControl
    {
        public RadHtmlChart() : base(HtmlTextWriterTag.Div)
        {
            PlotArea = new PlotAreaSettings();
            ChartTitle = new ChartTitle();
        }

        public object DataSource { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PlotAreaSettings PlotArea { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ChartTitle ChartTitle { get; }

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            // A DataTable is not IEnumerable, so in this stub it binds no points at all, unlike
            // Telerik's chart, which binds DataTable sources; a DataView is enumerable and does
            // bind here.
            IEnumerable data = DataSource as IEnumerable ?? new object[0];
            foreach (SeriesBase series in PlotArea.Series)
            {
                if (string.IsNullOrEmpty(series.DataFieldY)) continue;
                string labelField = series.NameField ?? PlotArea.XAxis.DataLabelsField;
                series.Points = data.Cast<object>().Select(item => new[]
                {
                    string.IsNullOrEmpty(labelField) ? "" : Convert.ToString(DataBinder.Eval(item, labelField)),
                    Format(DataBinder.Eval(item, series.DataFieldY))
                }).ToList();
            }
        }

        static string Format(object value)
        {
            return value is IFormattable ? ((IFormattable)value).ToString("0.##", CultureInfo.InvariantCulture) : Convert.ToString(value);
        }

        // Each series as its name followed by label, value pairs: the bound points, or the items added in code.
        string[][] Tables()
        {
            var tables = new List<string[]>();
            foreach (SeriesBase series in PlotArea.Series)
            {
                List<string[]> points = series.Points;
                BarSeries bars = series as BarSeries;
                if (points == null && bars != null && bars.SeriesItems.Count > 0)
                    points = bars.SeriesItems.Select((item, i) => new[]
                    {
                        i < PlotArea.XAxis.Items.Count ? PlotArea.XAxis.Items[i].LabelText : "",
                        Format(item.Y)
                    }).ToList();
                if (points != null)
                    tables.Add(new[] { series.Name ?? "" }.Concat(points.SelectMany(p => p)).ToArray());
            }
            return tables.ToArray();
        }

        protected override void OnPreRender(EventArgs e)
        {
            string[][] tables = Tables();
            if (tables.Length > 0) ViewState["Tables"] = tables;
            base.OnPreRender(e);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string[][] tables = Tables();
            foreach (string[] table in tables.Length > 0 ? tables : (string[][])ViewState["Tables"] ?? tables)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "chartSeries");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);
                writer.RenderBeginTag(HtmlTextWriterTag.Caption);
                writer.WriteEncodedText(string.IsNullOrEmpty(table[0]) ? ChartTitle.Text ?? "" : (ChartTitle.Text + " " + table[0]).Trim());
                writer.RenderEndTag();
                for (int i = 1; i + 1 < table.Length; i += 2)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                    writer.RenderBeginTag(HtmlTextWriterTag.Th);
                    writer.WriteEncodedText(table[i]);
                    writer.RenderEndTag();
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.WriteEncodedText(table[i + 1]);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }
    }

    /// <summary>
    /// AreaSeries has no SeriesItems here, and Tables reads items added in code only from
    /// BarSeries, so an area series gets points only from DataBind, unlike Telerik's AreaSeries,
    /// which also takes items added in code.
    /// </summary>
    public class AreaSeries : SeriesBase
    {
        public AreaSeries()
        {
            LabelsAppearance = new SeriesLabels();
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SeriesLabels LabelsAppearance { get; }
    }

    public class BarSeries : SeriesBase
    {
        public BarSeries()
        {
            SeriesItems = new List<CategorySeriesItem>();
        }

        public List<CategorySeriesItem> SeriesItems { get; }
    }

    /// <summary>
    /// PieSeries likewise has no SeriesItems in this stub, unlike Telerik's, so it gets points only
    /// when bound through DataFieldY, with labels from NameField.
    /// </summary>
    public class PieSeries : SeriesBase { }

    public class CategorySeriesItem
    {
        public CategorySeriesItem(decimal? y)
        {
            Y = y;
        }

        public decimal? Y { get; set; }
    }

    public class AxisItem
    {
        public AxisItem(string text)
        {
            LabelText = text;
        }

        public string LabelText { get; set; }
    }
}

namespace Telerik.Web.UI.HtmlChart
{
    public class ChartTitle
    {
        public string Text { get; set; }
    }
}

namespace Telerik.Web.UI.HtmlChart.PlotArea
{
    public class PlotAreaSettings
    {
        public PlotAreaSettings()
        {
            XAxis = new Axis();
            YAxis = new Axis();
            Series = new List<SeriesBase>();
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Axis XAxis { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Axis YAxis { get; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<SeriesBase> Series { get; }
    }

    public class Axis
    {
        public Axis()
        {
            MinorGridLines = new AxisGridLines();
            LabelsAppearance = new AxisLabels();
            Items = new List<AxisItem>();
        }

        public string DataLabelsField { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AxisGridLines MinorGridLines { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AxisLabels LabelsAppearance { get; }

        public List<AxisItem> Items { get; }
    }

    public class AxisGridLines
    {
        public bool Visible { get; set; }
    }

    public class AxisLabels
    {
        public int Step { get; set; }
        public int RotationAngle { get; set; }
    }

    public class SeriesLabels
    {
        public bool Visible { get; set; }
    }

    public abstract class SeriesBase
    {
        protected SeriesBase()
        {
            TooltipsAppearance = new Telerik.Charting.TooltipsAppearance();
        }

        public string Name { get; set; }
        public string DataFieldY { get; set; }
        public string NameField { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Telerik.Charting.TooltipsAppearance TooltipsAppearance { get; }

        internal List<string[]> Points { get; set; }
    }
}

namespace Telerik.Charting
{
    public class TooltipsAppearance
    {
        public System.Drawing.Color Color { get; set; }
    }
}
