// Stand-in for the Telerik UI library: the grid, rendering its bound rows as a plain table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class GridNeedDataSourceEventArgs : EventArgs { }

    public class GridColumn
    {
        public GridColumn()
        {
            HeaderStyle = new TableItemStyle();
        }

        public TableItemStyle HeaderStyle { get; }
    }

    public class GridTableView
    {
        readonly Dictionary<string, GridColumn> columns = new Dictionary<string, GridColumn>();

        /// <summary>
        /// For an unknown name this stub adds and returns a new column, while Telerik's GetColumn
        /// throws and GetColumnSafe returns null.
        /// </summary>
        public GridColumn GetColumn(string uniqueName)
        {
            GridColumn column;
            if (!columns.TryGetValue(uniqueName, out column)) columns[uniqueName] = column = new GridColumn();
            return column;
        }

        internal GridColumn FindColumn(string uniqueName)
        {
            GridColumn column;
            return columns.TryGetValue(uniqueName, out column) ? column : null;
        }
    }

    public class RadGrid : WebControl
    {
        bool bound;

        public RadGrid() : base(HtmlTextWriterTag.Table)
        {
            MasterTableView = new GridTableView();
        }

        public object DataSource { get; set; }
        public GridTableView MasterTableView { get; }

        public event EventHandler<GridNeedDataSourceEventArgs> NeedDataSource;
        /// <summary>
        /// Never raised in this stub; Telerik raises it when the selected row changes.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        string[] Columns
        {
            get { return (string[])ViewState["Columns"] ?? new string[0]; }
            set { ViewState["Columns"] = value; }
        }

        string[][] Rows
        {
            get { return (string[][])ViewState["Rows"]; }
            set { ViewState["Rows"] = value; }
        }

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            bound = true;
            // A DataTable is not IEnumerable, so in this stub it renders an empty grid, unlike
            // Telerik's grid, which binds a DataTable.
            IEnumerable data = DataSource as IEnumerable;
            if (data == null)
            {
                Columns = new string[0];
                Rows = new string[0][];
                return;
            }
            PropertyDescriptorCollection props = ItemProperties(data);
            Columns = props.Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
            Rows = data.Cast<object>()
                .Select(item => props.Cast<PropertyDescriptor>().Select(p => Convert.ToString(p.GetValue(item))).ToArray())
                .ToArray();
        }

        static PropertyDescriptorCollection ItemProperties(IEnumerable data)
        {
            ITypedList typed = data as ITypedList;
            if (typed != null) return typed.GetItemProperties(null);
            Type list = data.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (list != null) return TypeDescriptor.GetProperties(list.GetGenericArguments()[0]);
            object first = data.Cast<object>().FirstOrDefault();
            return first == null ? new PropertyDescriptorCollection(null) : TypeDescriptor.GetProperties(first);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!bound && Rows == null && NeedDataSource != null)
            {
                NeedDataSource(this, new GridNeedDataSourceEventArgs());
                DataBind();
            }
            base.OnPreRender(e);
        }

        /// <summary>
        /// Telerik's grid can page, sort and group; this stub renders every row in one table.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Thead);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (string name in Columns)
            {
                GridColumn column = MasterTableView.FindColumn(name);
                if (column != null) column.HeaderStyle.AddAttributesToRender(writer);
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.WriteEncodedText(name);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Tbody);
            foreach (string[] row in Rows ?? new string[0][])
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                foreach (string cell in row)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.WriteEncodedText(cell);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
