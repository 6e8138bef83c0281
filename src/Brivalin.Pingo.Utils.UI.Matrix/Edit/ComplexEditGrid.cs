/*
 * Shows tabular choices in a DevExpress grid whose first column is a boolean check flag that is
 * toggled by clicking a row. ParseData picks a loader by the method's source type: a delimited
 * string, a web service XML reply, or a list of Hashtables. Each loader first calls
 * HandleColumnHeader to rebuild the DataTable columns from header definitions. It then appends one
 * row per record, accepts the changes and refreshes, after which BestFitWidth resizes the parent
 * form. FindSelectedRows reports the checked rows, and dtColViewInfo maps each header definition
 * to its column info across all these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraGrid;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using Brivalin.Pingo.Utils.UI.Matrix.Object;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using Brivalin.Frame.Language;
using Galvefen.Foundation.Utils.Logger;

namespace Brivalin.Pingo.Utils.UI.Matrix.Edit
{
    /// <summary>
    /// 包含复选框的Grid控件，处理MultiSelect编辑框
    /// </summary>
    public class ComplexEditGrid : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// This is the name of the boolean check column. HandleColumnHeader always re-adds it
        /// first, so it is column 0 of both the table and the view.
        /// </summary>
        public const string SELECT_HEADER = " ";
        /// <summary>
        /// Keyed by the full header definition string, not by InnerID. Entries are added once and
        /// never removed, so they persist across loads.
        /// </summary>
        private Dictionary<string, ColumnHeadViewInfo> dtColViewInfo;
        private DataView dataView;
        private DataTable dataTable;
        private GridControl gridControl1;
        private GridView gridView1;
        private System.ComponentModel.IContainer components = null;

        internal DataTable DataTable { get { return dataTable; } }
        internal GridControl GridControl { get { return gridControl1; } }
        internal GridView GridView { get { return gridView1; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ComplexEditGrid()
        {
            InitializeComponent();
            dtColViewInfo = new Dictionary<string, ColumnHeadViewInfo>();
            dataTable = new DataTable();
            // This empty view is only the initial data source; HandleColumnHeader later binds a
            // new DataView over dataTable in its place.
            dataView = new DataView();
            dataTable.Columns.Add(SELECT_HEADER, typeof(bool));
            gridControl1.DataSource = dataView;
        }

        #region auto fit form width
        /// <summary>
        /// 设置列的宽度
        /// </summary>
        private void BestFitWidth()
        {
            int colWidth = 0;

            //do once so that calcwidth will always work
            gridView1.BestFitColumns();

            //loop arround the columns and add up there calc widths.
            foreach (GridColumn col in gridView1.Columns)
            {
                colWidth += gridView1.CalcColumnBestWidth(col);
            }

            Form frm = this.Parent as Form;
            LoggerManager.Instance().GetRootLogger().Debug("complex form width: " + colWidth);
                if (frm != null)
                {
                    // Adds 30 pixels to the summed best widths, so columns of 20, 80 and 120 give
                    // a form 250 wide. Nothing is resized when the parent is not a Form.
                    frm.Width = colWidth + 30;
                }
        }
        #endregion

        #region data handle
        internal void ParseData(object valueObj, MatrixMethod method)
        {
            // valueObj is cast with as, so a value of another type arrives as null. An unknown
            // source type loads nothing but still triggers the width fit.
            switch (method.Source.Type)
            {
                case MatrixSourceType.String:
                    FromString(valueObj as string);
                    break;
                case MatrixSourceType.WebService:
                    FromWebService(valueObj as string, method);
                    break;
                case MatrixSourceType.UrlData:
                    FromUrlService(valueObj as List<Hashtable>, method);
                    break;
                default:
                    break;
            }
            // 调整列的宽度
            BestFitWidth();
        }

        #region 解析Url服务返回的Hashtable的结果集
        /// <summary>
        /// 解析Url服务返回的Hashtable的结果集
        /// </summary>
        /// <param name="values"></param>
        /// <param name="method"></param>
        private void FromUrlService(List<Hashtable> values, MatrixMethod method)
        {
            // Only the first update is read. Its CustomKeys come before its UpdateFields, and that
            // order fixes the column order.
            MatrixUpdate mUp = method.Updates[0];
            List<string> newList = new List<string>();
            newList.AddRange(mUp.CustomKeys);
            newList.AddRange(mUp.UpdateFields);
            HandleColumnHeader(newList);

            foreach (Hashtable table in values)
            {
                DataRow row = dataTable.NewRow();
                row[SELECT_HEADER] = false;
                foreach (string colKey in newList)
                {
                    ColumnHeadViewInfo info = dtColViewInfo[colKey];
                    // Each Hashtable is one row. Its value is looked up by InnerID, and anything
                    // that is not a string is read as null.
                    string text = table[info.InnerID] as string;
                    row[info.InnerID] = text;
                }

                dataTable.Rows.Add(row);
            }
            dataTable.AcceptChanges();
            gridControl1.RefreshDataSource();
        }
        #endregion

        #region  解析WebService返回的格式化数据推送到 Grid控件
        /// <summary>
        /// 解析WebService返回的格式化数据
        /// </summary>
        /// <param name="valueString"></param>
        /// <param name="method"></param>
        private void FromWebService(string valueString, MatrixMethod method)
        {
            MatrixUpdate mUp = method.Updates[0];
            List<string> newList = new List<string>();
            newList.AddRange(mUp.CustomKeys);
            newList.AddRange(mUp.UpdateFields);
            HandleColumnHeader(newList);

            // 解析结果
            XmlDocument wsDoc = new XmlDocument();
            wsDoc.LoadXml(valueString);
            // RootNode is an XPath that selects one node per row.
            XmlNodeList wsNodes = wsDoc.SelectNodes(mUp.RootNode);
            foreach (XmlNode row in wsNodes)
            {
                XmlDocument CellDoc = new XmlDocument();
                // Each row node is reloaded into its own document so that the "//" lookup below
                // searches only that row, not the whole reply.
                CellDoc.LoadXml(row.OuterXml);

                DataRow dataRow = dataTable.NewRow();
                dataRow[SELECT_HEADER] = false;
                foreach (string colKey in newList)
                {
                    ColumnHeadViewInfo info = dtColViewInfo[colKey];
                    string value = StringUtil.GetText(CellDoc, "//" + info.InnerID);
                    dataRow[info.InnerID] = value;
                }

                dataTable.Rows.Add(dataRow);
            }
            dataTable.AcceptChanges();
            gridControl1.RefreshDataSource();
        }

        // 用DataTable 保存数据 
        private void HandleColumnHeader(List<string> headList)
        {
            gridView1.BeginInit();
            gridView1.Columns.Clear();
            gridControl1.DataSource = null;
            gridControl1.RefreshDataSource();
            dataTable.BeginInit();
            // Both rows and columns are cleared before the check column is re-added, so earlier
            // data never survives a reload.
            dataTable.Rows.Clear();
            dataTable.Columns.Clear();
            dataTable.Columns.Add(SELECT_HEADER, typeof(bool));
            // 列名处理
            foreach (string header in headList)
            {
                ColumnHeadViewInfo columnHead = new ColumnHeadViewInfo();
                columnHead.LanguageObject = new LanguageObject();
                // Definitions have the form id, id@name or id@name@nameCN; for example,
                // "qty@Quantity" gives InnerID qty with both names set to Quantity. Empty pieces
                // are dropped, and more than three pieces match no case.
                string[] defines = header.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                switch (defines.Length)
                {
                    case 1:
                        columnHead.InnerID = defines[0];
                        columnHead.LanguageObject.ViewName = defines[0];
                        columnHead.LanguageObject.ViewNameCN = defines[0];
                        break;
                    case 2:
                        columnHead.InnerID = defines[0];
                        columnHead.LanguageObject.ViewName = defines[1];
                        columnHead.LanguageObject.ViewNameCN = defines[1];
                        break;
                    case 3:
                        columnHead.InnerID = defines[0];
                        columnHead.LanguageObject.ViewName = defines[1];
                        columnHead.LanguageObject.ViewNameCN = defines[2];
                        break;
                }

                // The table column is named by InnerID, so two definitions with the same id make
                // Add throw.
                dataTable.Columns.Add(columnHead.InnerID);
                // An existing entry for this definition is kept, and the newly built one is
                // discarded.
                if (!dtColViewInfo.ContainsKey(header))
                {
                    dtColViewInfo.Add(header, columnHead);
                }
            }
            dataTable.EndInit();
            gridControl1.DataSource = new DataView(dataTable);
            gridView1.EndInit();
            // Assumes the view generated its columns in table order. Index 0 is the check column,
            // hence i + 1.
            for (int i = 0; i < headList.Count; i++)
            {
                ColumnHeadViewInfo info = dtColViewInfo[headList[i]];
                info.GridColumn = gridView1.Columns[i + 1];
            }
            SetColumnHeader();
        }

        internal void SetColumnHeader()
        {
            // Walks every stored entry, including entries from earlier loads, not just the current
            // headers.
            foreach (ColumnHeadViewInfo info in dtColViewInfo.Values)
            {
                info.GridColumn.Caption = info.LanguageObject.DisplayName;
            }
        }
        #endregion

        #region  string 格式转换为 GridControl 显示
        /// <summary>
        /// 将string数据转换为 GridControl 显示
        /// </summary>
        /// <param name="str"></param>
        private void FromString(string str)
        {
            // The string holds ';'-separated records of ','-separated fields, and the first record
            // names the columns. For example, "a,b;1,2;3" gives the rows (a=1, b=2) and (a=3, b
            // unset).
            string[] rows = str.Split(new char[] { ';' });
            //first row 
            string[] columns = rows[0].Split(new char[] { ',' });
            List<string> list = new List<string>();
            list.AddRange(columns);
            HandleColumnHeader(list);

            for (int i = 1; i < rows.Length; i++)
            {
                DataRow dataRow = dataTable.NewRow();
                string[] values = rows[i].Split(new char[] { ',' });
                dataRow[SELECT_HEADER] = false;
                // Fields beyond the header count are ignored, and a trailing ';' adds a row whose
                // first cell is empty text.
                for (int j = 0; j < values.Length && j < columns.Length; j++)
                    dataRow[dtColViewInfo[columns[j]].InnerID] = values[j];

                dataTable.Rows.Add(dataRow);
            }
            dataTable.AcceptChanges();
            gridControl1.RefreshDataSource();
        }
        #endregion
        #endregion

        internal int[] FindSelectedRows()
        {
            List<int> indexes = new List<int>();
            // The indexes are positions in dataTable.Rows in table order, not grid row handles.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow row = dataTable.Rows[i];
                if ((bool)row[SELECT_HEADER])
                {
                    indexes.Add(i);
                }
            }
            return indexes.ToArray();
        }
        #region GridControl Events and menu
        /// <summary>
        /// Empties the grid's context menu so that no menu items are offered.
        /// </summary>
        private void gridView1_ShowGridMenu(object sender, DevExpress.XtraGrid.Views.Grid.GridMenuEventArgs e)
        {
            //重载右键菜单,取消左键菜单的功能
            e.Menu.Items.Clear();
        }

        private void gridControl1_MouseClick(object sender, MouseEventArgs e)
        {
            GridHitInfo hit = gridView1.CalcHitInfo(e.Location);

            if (hit.InRow == true)
            {
                // The row handle is mapped to its data-source index, which is then used directly
                // as a position in dataTable.Rows.
                int index = gridView1.GetDataSourceRowIndex(hit.RowHandle);

                // Clicking anywhere in a row flips its check flag. Cell editing is turned off in
                // InitializeComponent, so the flag is toggled here instead of through an editor.
                dataTable.Rows[index][SELECT_HEADER] = !(bool)dataTable.Rows[index][SELECT_HEADER];
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the grid fills the control, allows multi-select, and hides both the
        /// group panel and the row indicator.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridControl1 = new GridControl();
            this.gridView1 = new GridView();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl1
            // 
            this.gridControl1.Dock = DockStyle.Fill;
            this.gridControl1.EmbeddedNavigator.Name = "";
            this.gridControl1.FormsUseDefaultLookAndFeel = false;
            this.gridControl1.Location = new System.Drawing.Point(0, 0);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(360, 184);
            this.gridControl1.TabIndex = 0;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.gridControl1.MouseClick += new MouseEventHandler(this.gridControl1_MouseClick);
            // 
            // gridView1
            // 
            this.gridView1.FocusRectStyle = DrawFocusRectStyle.None;
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsCustomization.AllowColumnMoving = false;
            this.gridView1.OptionsCustomization.AllowFilter = false;
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsSelection.MultiSelect = true;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.ShowGridMenu += new GridMenuEventHandler(this.gridView1_ShowGridMenu);
            // 
            // ComplexEditGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.gridControl1);
            this.Name = "MyPopupEditControl";
            this.Size = new System.Drawing.Size(360, 184);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
