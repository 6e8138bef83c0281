// Stand-in for the Pingo public utilities (Brivalin.Pingo.Utils.Public.FileUtils): the save dialog, opening
// a file, and the Excel export of a grid view (shown columns, shown rows), written by ClosedXML.
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Brivalin.Pingo.Utils.Public
{
    public static class FileUtils
    {
        // When set, SaveFileDialog returns its path instead of asking (tests run without a person at the dialog).
        public static Func<string> ChooseSavePath;

        // Returns the chosen path, or "" when cancelled.
        public static string SaveFileDialog(string title, string dialogTitle, string filter)
        {
            if (ChooseSavePath != null)
            {
                return ChooseSavePath() ?? "";
            }
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = dialogTitle;
                dialog.Filter = filter;
                dialog.FileName = title;
                dialog.RestoreDirectory = true;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : "";
            }
        }

        public static void OpenFile(string path)
        {
            Process.Start(path);
        }

        // Writes the captions of the columns the grid shows and the display text of the shown rows to an .xlsx file.
        public static void ExportExcel(string title, string sheetName, GridControl grid)
        {
            string path = SaveFileDialog(title, "Export to Excel", "Excel Workbook|*.xlsx");
            if (path == "")
            {
                return;
            }
            GridView view = (GridView)grid.MainView;
            GridColumn[] columns = view.GetShownColumns().ToArray();
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add(SheetName(sheetName));
                for (int c = 0; c < columns.Length; c++)
                {
                    sheet.Cell(1, c + 1).Value = columns[c].Caption;
                    sheet.Cell(1, c + 1).Style.Font.Bold = true;
                }
                for (int r = 0; r < view.RowCount; r++)
                {
                    for (int c = 0; c < columns.Length; c++)
                    {
                        sheet.Cell(r + 2, c + 1).SetValue(view.GetRowCellDisplayText(r, columns[c]) ?? "");
                    }
                }
                workbook.SaveAs(path);
            }
        }

        // Excel's rules for a sheet name: 1 to 31 characters, none of : \ / ? * [ ].
        private static string SheetName(string name)
        {
            string clean = new string((name ?? "").Where(ch => ":\\/?*[]".IndexOf(ch) < 0).ToArray()).Trim();
            if (clean.Length > 31)
            {
                clean = clean.Substring(0, 31);
            }
            return clean.Length == 0 ? "Sheet1" : clean;
        }
    }
}
