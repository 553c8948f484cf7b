// Stand-in for the Telerik UI library: the map, a renderer; it renders its markers (title, latitude, longitude, shape) as a table.
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI.Map;

namespace Telerik.Web.UI
{
    public class RadMap : WebControl
    {
        public RadMap() : base(HtmlTextWriterTag.Table)
        {
            LayersCollection = new List<MapLayer>();
            MarkersCollection = new MapMarkerCollection();
        }

        /// <summary>
        /// Layers are kept but never rendered in this stub; Telerik draws them as the map's
        /// background on the client.
        /// </summary>
        public List<MapLayer> LayersCollection { get; }
        public MapMarkerCollection MarkersCollection { get; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (MapMarker marker in MarkersCollection.ToArray())
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, marker.Shape ?? "");
                writer.AddAttribute(HtmlTextWriterAttribute.Title, marker.TooltipSettings.Content ?? "");
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                foreach (string cell in new[] { marker.Title, marker.LocationSettings.Latitude.ToString(CultureInfo.InvariantCulture), marker.LocationSettings.Longitude.ToString(CultureInfo.InvariantCulture), marker.Shape })
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.WriteEncodedText(cell ?? "");
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }
    }

    public class MapLayer
    {
        public LayerType Type { get; set; }
        public string Key { get; set; }
    }

    public class MapMarker
    {
        public MapMarker()
        {
            TooltipSettings = new MarkerTooltip();
            LocationSettings = new MarkerLocation();
        }

        public MarkerTooltip TooltipSettings { get; }
        public MarkerLocation LocationSettings { get; }
        public string Shape { get; set; }
        public string Title { get; set; }
    }
}

namespace Telerik.Web.UI.Map
{
    public enum LayerType { Bing, Tile }

    public class MarkerTooltip
    {
        /// <summary>
        /// Callout is ignored here, where Telerik draws the tooltip with or without a callout.
        /// </summary>
        public bool Callout { get; set; }
        public string Content { get; set; }
    }

    public class MarkerLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    // Markers are added from several threads at once.
    public class MapMarkerCollection
    {
        readonly List<MapMarker> markers = new List<MapMarker>();

        public void Add(MapMarker marker)
        {
            lock (markers) markers.Add(marker);
        }

        public void Clear()
        {
            lock (markers) markers.Clear();
        }

        public MapMarker[] ToArray()
        {
            lock (markers) return markers.ToArray();
        }
    }
}
