// Stand-in for DevExpress.XtraExport (export providers) and DevExpress.XtraGrid.Export (export links), plainest
// form: a link writes the view's header and shown cell texts into a provider, which writes its file on Commit.
// DevExpress.XtraPrinting holds nothing the Matrix calls; a placeholder keeps its using directive valid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraExport
{
    public interface IExportProvider : IDisposable
    {
        void SetCellString(int col, int row, string text);
        void Commit();
    }

    public abstract class ExportFileProvider : IExportProvider
    {
        protected ExportFileProvider(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
        protected List<List<string>> Rows { get; } = new List<List<string>>();

        public void SetCellString(int col, int row, string text)
        {
            while (Rows.Count <= row)
                Rows.Add(new List<string>());
            while (Rows[row].Count <= col)
                Rows[row].Add("");
            Rows[row][col] = text ?? "";
        }

        public void Commit()
        {
            File.WriteAllText(FileName, Render(), Encoding.UTF8);
        }

        protected abstract string Render();

        public void Dispose()
        {
        }
    }

    public class ExportTxtProvider : ExportFileProvider
    {
        public ExportTxtProvider(string fileName) : base(fileName) { }

        protected override string Render()
        {
            return String.Join("\r\n", Rows.Select(r => String.Join("\t", r))) + "\r\n";
        }
    }

    public class ExportHtmlProvider : ExportFileProvider
    {
        public ExportHtmlProvider(string fileName) : base(fileName) { }

        protected override string Render()
        {
            StringBuilder html = new StringBuilder("<html><body><table border=\"1\">\r\n");
            foreach (List<string> row in Rows)
                html.Append("<tr>").Append(String.Concat(row.Select(c => "<td>" + WebUtility.HtmlEncode(c) + "</td>"))).Append("</tr>\r\n");
            return html.Append("</table></body></html>\r\n").ToString();
        }
    }

    public class ExportXmlProvider : ExportFileProvider
    {
        public ExportXmlProvider(string fileName) : base(fileName) { }

        protected override string Render()
        {
            return new XElement("Table", Rows.Select(r => new XElement("Row", r.Select(c => new XElement("Cell", c))))).ToString();
        }
    }
}

namespace DevExpress.XtraGrid.Export
{
    using DevExpress.XtraExport;

    public abstract class BaseExportLink
    {
        public abstract void ExportTo(bool createDefaultStyles);
    }

    public class GridViewExportLink : BaseExportLink
    {
        private readonly GridView view;
        private readonly IExportProvider provider;

        public GridViewExportLink(GridView view, IExportProvider provider)
        {
            this.view = view;
            this.provider = provider;
        }

        // Grouped rows are always shown expanded here.
        public bool ExpandAll { get; set; } = true;

        /// <summary>
        /// createDefaultStyles is ignored, and only plain header and display texts are written, one
        /// line per data row with no group rows. DevExpress export links, by contrast, also write
        /// styles and write the group rows of a grouped view.
        /// </summary>
        public override void ExportTo(bool createDefaultStyles)
        {
            List<GridColumn> columns = view.GetShownColumns();
            for (int col = 0; col < columns.Count; col++)
            {
                provider.SetCellString(col, 0, view.GetHeaderText(columns[col]));
                for (int row = 0; row < view.RowCount; row++)
                    provider.SetCellString(col, row + 1, view.GetRowCellDisplayText(row, columns[col]));
            }
            provider.Commit();
        }
    }
}

namespace DevExpress.XtraPrinting
{
    internal static class NamespacePlaceholder
    {
    }
}
