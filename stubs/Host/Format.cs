// Stand-in for the Pingo format library (Brivalin.Common.Format, .Imp, .Table): the format dialog that edits
// a grid's appearance table through its listener, reading and applying that table on a grid view, and
// saving and restoring the grid columns' state. Table and column state are written on one line each.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Brivalin.Common.Format.Imp;
using Brivalin.Common.Format.Table;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Brivalin.Common.Format.Imp
{
    public interface FormatListener
    {
        FormatPropertyTable GetFormatTable();

        void SetFormatTable(FormatPropertyTable table);
    }
}

namespace Brivalin.Common.Format.Table
{
    // The grid rows' appearance: fore colour, back colour and font.
    [XmlRoot("Table")]
    public class FormatPropertyTable
    {
        [XmlIgnore]
        public Color RowForeColor { get; set; } = Color.Empty;

        [XmlIgnore]
        public Color RowBackColor { get; set; } = Color.Empty;

        [XmlIgnore]
        public Font RowFont { get; set; }

        [Browsable(false), XmlElement("RowForeColor")]
        public string RowForeColorText
        {
            get { return ColorTranslator.ToHtml(RowForeColor); }
            set { RowForeColor = string.IsNullOrEmpty(value) ? Color.Empty : ColorTranslator.FromHtml(value); }
        }

        [Browsable(false), XmlElement("RowBackColor")]
        public string RowBackColorText
        {
            get { return ColorTranslator.ToHtml(RowBackColor); }
            set { RowBackColor = string.IsNullOrEmpty(value) ? Color.Empty : ColorTranslator.FromHtml(value); }
        }

        // "Name;Size;Style", e.g. "Tahoma;9;Bold".
        [Browsable(false), XmlElement("RowFont")]
        public string RowFontText
        {
            get
            {
                if (RowFont == null)
                {
                    return "";
                }
                return RowFont.Name + ";" + RowFont.Size.ToString(CultureInfo.InvariantCulture) + ";" + RowFont.Style;
            }
            set
            {
                string[] parts = (value ?? "").Split(';');
                if (parts.Length < 3)
                {
                    RowFont = null;
                    return;
                }
                RowFont = new Font(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture),
                    (FontStyle)Enum.Parse(typeof(FontStyle), parts[2]));
            }
        }

        // "<Table>…</Table>" on one line.
        public static string Serialize(FormatPropertyTable table)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false };
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                new XmlSerializer(typeof(FormatPropertyTable)).Serialize(writer, table, ns);
            }
            return sb.ToString();
        }

        public static FormatPropertyTable Deserialize(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return new XmlSerializer(typeof(FormatPropertyTable)).Deserialize(reader) as FormatPropertyTable;
            }
        }
    }
}

namespace Brivalin.Common.Format
{
    // The format dialog: edits the table its listener gives and hands it back on OK.
    public class FormatObject : Form
    {
        private readonly List<FormatListener> listeners = new List<FormatListener>();
        private readonly PropertyGrid propertyGrid;
        private FormatPropertyTable table;

        public FormatObject()
        {
            Text = "Format";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 300);
            MinimizeBox = false;
            MaximizeBox = false;

            propertyGrid = new PropertyGrid { Name = "propertyGrid", Dock = DockStyle.Fill, ToolbarVisible = false };
            Button okButton = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK };
            Button cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                Height = okButton.Height + 12
            };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            Controls.Add(propertyGrid);
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            okButton.Click += OkButton_Click;
        }

        public void AddFormatListener(FormatListener listener)
        {
            listeners.Add(listener);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                table = listeners.Count > 0 ? listeners[0].GetFormatTable() : new FormatPropertyTable();
                propertyGrid.SelectedObject = table;
            }
            base.OnVisibleChanged(e);
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            foreach (FormatListener listener in listeners)
            {
                listener.SetFormatTable(table);
            }
        }

        public static void GetPropertyTable(GridView view, FormatPropertyTable table)
        {
            table.RowForeColor = view.Appearance.Row.ForeColor;
            table.RowBackColor = view.Appearance.Row.BackColor;
            table.RowFont = view.Appearance.Row.Font;
        }

        public static void SetPropertyTable(GridView view, FormatPropertyTable table)
        {
            view.Appearance.Row.ForeColor = table.RowForeColor;
            view.Appearance.Row.Options.UseForeColor = !table.RowForeColor.IsEmpty;
            view.Appearance.Row.BackColor = table.RowBackColor;
            view.Appearance.Row.Options.UseBackColor = !table.RowBackColor.IsEmpty;
            if (table.RowFont != null)
            {
                view.Appearance.Row.Font = table.RowFont;
                view.Appearance.Row.Options.UseFont = true;
            }
            view.LayoutChanged();
        }

        // "<ColumnsViews><Column …/>…<FilterString>…</FilterString></ColumnsViews>" on one line. The filter text
        // is written as it is: the caller wraps it in CDATA.
        public static string GetGridColumnsViewState(GridView view)
        {
            StringBuilder sb = new StringBuilder("<ColumnsViews>");
            foreach (GridColumn column in view.Columns)
            {
                sb.Append("<Column");
                sb.Append(" FieldName=\"").Append(SecurityElement.Escape(column.FieldName ?? "")).Append('"');
                sb.Append(" Visible=\"").Append(column.Visible).Append('"');
                sb.Append(" VisibleIndex=\"").Append(column.VisibleIndex).Append('"');
                sb.Append(" Width=\"").Append(column.Width).Append('"');
                sb.Append(" SortOrder=\"").Append(column.SortOrder).Append('"');
                sb.Append(" Fixed=\"").Append(column.Fixed).Append('"');
                sb.Append(" GroupIndex=\"").Append(column.GroupIndex).Append('"');
                sb.Append(" />");
            }
            sb.Append("<FilterString>").Append(view.ActiveFilterString ?? "").Append("</FilterString>");
            sb.Append("</ColumnsViews>");
            return sb.ToString().Replace("\r", " ").Replace("\n", " ");
        }

        public static void SetGridColumnsViewState(string xml, GridView view)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            List<KeyValuePair<GridColumn, int>> shown = new List<KeyValuePair<GridColumn, int>>();
            foreach (XmlElement element in doc.DocumentElement.SelectNodes("Column"))
            {
                string fieldName = element.GetAttribute("FieldName");
                GridColumn column = view.Columns.Cast<GridColumn>().FirstOrDefault(c => c.FieldName == fieldName);
                if (column == null)
                {
                    continue;
                }
                column.Width = int.Parse(element.GetAttribute("Width"), CultureInfo.InvariantCulture);
                column.Fixed = (FixedStyle)Enum.Parse(typeof(FixedStyle), element.GetAttribute("Fixed"));
                column.SortOrder = (ColumnSortOrder)Enum.Parse(typeof(ColumnSortOrder), element.GetAttribute("SortOrder"));
                column.GroupIndex = int.Parse(element.GetAttribute("GroupIndex"), CultureInfo.InvariantCulture);
                column.Visible = bool.Parse(element.GetAttribute("Visible"));
                if (column.Visible)
                {
                    shown.Add(new KeyValuePair<GridColumn, int>(column, int.Parse(element.GetAttribute("VisibleIndex"), CultureInfo.InvariantCulture)));
                }
            }
            // Visible indexes are set in ascending order so that each column lands in its place.
            foreach (KeyValuePair<GridColumn, int> pair in shown.OrderBy(p => p.Value))
            {
                pair.Key.VisibleIndex = pair.Value;
            }
            XmlNode filter = doc.DocumentElement.SelectSingleNode("FilterString");
            if (filter != null)
            {
                view.ActiveFilterString = filter.InnerText;
            }
            view.LayoutChanged();
        }
    }
}
