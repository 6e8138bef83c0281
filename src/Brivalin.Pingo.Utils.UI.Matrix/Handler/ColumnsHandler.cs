/*
 * Builds and manages the columns of a DevExpress grid from a matrix model's field list, as either
 * a plain GridView or a BandedGridView with column bands. InitColumns picks the builder for the
 * model's view type. The builder fills name-keyed maps of grid columns and bands, and the custom
 * column-header menu and its click handlers later read those maps. The handlers record the
 * right-clicked column in menuColumnName when the menu opens and act on it when an item is
 * clicked. Layout and format state can be saved to XML strings and restored, and the menu can add
 * a computed column that is filled in across all existing data records.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml.Serialization;

using Galvefen.Foundation.Utils.Logger;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.BandedGrid;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using DevExpress.Utils;
using DevExpress.Utils.Menu;

using Brivalin.Pingo.Utils.UI.Matrix;
using Brivalin.Pingo.Utils.UI.Matrix.Data;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using Brivalin.Pingo.Utils.UI.Matrix.InsertColumn;
using Brivalin.Common.Format;
using Brivalin.Common.Format.Table;

namespace Brivalin.Pingo.Utils.UI.Matrix.Handler
{
    public class ColumnsHandler
    {
        /// <summary>
        /// Owning matrix; supplies the grid view, the MatrixObject model, the config with named
        /// formats, and the data source.
        /// </summary>
        private Matrix matrix;

        /// <summary>
        /// Maps field name to its grid column. It is filled by the Init builders and by
        /// InsertColumn, and the menu handlers look columns up here by menuColumnName.
        /// Dictionary.Add throws on a repeated key, so field names must be unique.
        /// </summary>
        private Dictionary<String, GridColumn> gridColumnDic;
        /// <summary>
        /// Maps band name to its GridBand. Only the banded builder fills it.
        /// </summary>
        private Dictionary<String, GridBand> gridBandDic;
        /// <summary>
        /// Links each "Columns" submenu check item to its field. It is rebuilt every time the
        /// column menu opens, so it only holds items from the latest menu.
        /// </summary>
        private Dictionary<DXMenuCheckItem, MatrixField> tempCheckDic;
        /// <summary>
        /// Same as tempCheckDic, but for band check items in banded views.
        /// </summary>
        private Dictionary<DXMenuCheckItem, MatrixGridBand> tempBandCheckDic;

        /// <summary>
        /// Field name of the column whose header opened the menu, or null when the menu was not
        /// opened on a column. It is set in GridView_ShowGridMenu and read by the click handlers.
        /// </summary>
        private string menuColumnName = null;

        /// <summary>
        /// Only stores the matrix and creates empty maps; InitColumns must run before the maps and
        /// the menu are usable.
        /// </summary>
        public ColumnsHandler(Matrix m)
        {
            matrix = m;
            gridColumnDic = new Dictionary<string, GridColumn>();
            tempCheckDic = new Dictionary<DXMenuCheckItem, MatrixField>();
            tempBandCheckDic = new Dictionary<DXMenuCheckItem, MatrixGridBand>();
            gridBandDic = new Dictionary<string, GridBand>();
        }

        /// <summary>
        /// The argument is a multiplier, not a point size. A 10pt row font with size 1.2 becomes
        /// 12pt, and results are clamped to the range 1 to 100.
        /// </summary>
        public void ChangeFontSize(float size)
        {
            float fSize = matrix.GridView.Appearance.Row.Font.Size * size;
            if (fSize < 1)
                fSize = 1;
            else if (fSize > 100)
                fSize = 100;
            matrix.GridView.Appearance.Row.Font = new Font(matrix.GridView.Appearance.Row.Font.FontFamily, fSize);

            // With no columns there is no header font to scale from, so only the row font changes.
            if (matrix.GridView.Columns.Count > 0)
            {
                // The first column's header size is the base for every header. For example, 90 *
                // 1.2 = 108 is clamped to 100 and then applied to all band and column headers.
                float fHeaderSize = matrix.GridView.Columns[0].AppearanceHeader.Font.Size * size;
                if (fHeaderSize < 1)
                    fHeaderSize = 1;
                else if (fHeaderSize > 100)
                    fHeaderSize = 100;
                if (matrix.GridView is BandedGridView)
                {
                    BandedGridView bandedGridView = matrix.GridView as BandedGridView;
                    foreach (GridBand band in bandedGridView.Bands)
                    {
                        band.AppearanceHeader.Font = new Font(band.AppearanceHeader.Font.FontFamily, fHeaderSize);
                    }
                    foreach (BandedGridColumn column in bandedGridView.Columns)
                    {
                        column.AppearanceHeader.Font = new Font(column.AppearanceHeader.Font.FontFamily, fHeaderSize);
                    }
                }
                else
                {
                    foreach (GridColumn column in matrix.GridView.Columns)
                    {
                        column.AppearanceHeader.Font = new Font(column.AppearanceHeader.Font.FontFamily, fHeaderSize);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the grid's selected content to the clipboard.
        /// </summary>
        public void CopyToClipboard()
        {
            matrix.GridView.CopyToClipboard();
        }

        /// <summary>
        /// Reads the grid's format properties into a FormatPropertyTable and serializes it.
        /// SetTableFormatParam takes the same string back.
        /// </summary>
        public string GetTableFormatParam()
        {
            FormatPropertyTable propertyTable = new FormatPropertyTable();
            FormatObject.GetPropertyTable(matrix.GridView, propertyTable);
            return FormatPropertyTable.Serialize(propertyTable);
        }

        /// <summary>
        /// Null or empty input is ignored. Any failure is logged to the root logger and not passed
        /// to the caller, so the grid keeps whatever state it had.
        /// </summary>
        public void SetTableFormatParam(string strFormatXml)
        {
            try
            {
                if (!String.IsNullOrEmpty(strFormatXml))
                {
                    FormatPropertyTable propertyTable = FormatPropertyTable.Deserialize(strFormatXml);
                    // A null result from deserialization is skipped instead of being applied.
                    if (propertyTable != null)
                        FormatObject.SetPropertyTable(matrix.GridView, propertyTable);
                }
            }
            catch (Exception exception)
            {
                LoggerManager.Instance().GetRootLogger().Error(exception.Message, exception);
            }
        }

        /// <summary>
        /// Gets the column view state as XML and wraps the contents of every FilterString element
        /// in a CDATA section. Replace affects every occurrence.
        /// </summary>
        public string GetTableColumnsParam()
        {
            string xml = FormatObject.GetGridColumnsViewState(matrix.GridView);
            xml = xml.Replace("<FilterString>", "<FilterString><![CDATA[");
            xml = xml.Replace("</FilterString>", "]]></FilterString>");
            return xml;
        }

        /// <summary>
        /// Counterpart of GetTableColumnsParam. Errors are logged and swallowed in the same way as
        /// in SetTableFormatParam.
        /// </summary>
        public void SetTableColumnsParam(string strColumnsXml)
        {
            try
            {
                FormatObject.SetGridColumnsViewState(strColumnsXml, matrix.GridView);
            }
            catch (Exception exception)
            {
                LoggerManager.Instance().GetRootLogger().Error(exception.Message, exception);
            }
        }

        /// <summary>
        /// Empties only the column map; the band map and the grid itself are left as they are.
        /// </summary>
        internal void Clear()
        {
            gridColumnDic.Clear();
        }

        /// <summary>
        /// Rebuilds every column of a plain grid view inside BeginInit/EndInit, so the grid is
        /// updated once for the whole batch.
        /// </summary>
        private void InitGridViewColumns(MatrixObject matrixObject)
        {
            GridView gridView = matrix.GridView;
            gridView.BeginInit();

            gridColumnDic.Clear();
            gridView.Columns.Clear();

            int columnIndex = 0;
            // Visible fields get consecutive Index values and hidden ones get -1. For example,
            // fields A (visible), B (hidden), C (visible) get 0, -1 and 1. These values become the
            // columns' VisibleIndex below.
            for (int i = 0; i < matrixObject.Fields.Count; i++)
            {
                MatrixField matrixField = matrixObject.Fields[i];

                if (matrixField.Visible)
                {
                    matrixField.Index = columnIndex;
                    columnIndex++;
                }
                else
                {
                    matrixField.Index = -1;
                }
            }

            for (int i = 0; i < matrixObject.Fields.Count; i++)
            {
                MatrixField matrixField = matrixObject.Fields[i];

                // add to GridView
                GridColumn column = new GridColumn();
                
                // A duplicate field name throws here and stops the build, leaving the grid between
                // BeginInit and EndInit.
                gridColumnDic.Add(matrixField.Name, column);
                column.Caption = matrixField.DisplayName;
                column.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                column.Visible = matrixField.Visible;
                column.OptionsColumn.ShowInCustomizationForm = matrixField.ShowInColumns;
                column.OptionsFilter.FilterPopupMode = matrixField.FilterMode;
                column.Width = matrixField.Width;
                column.FieldName = matrixField.Name;
                column.VisibleIndex = matrixField.Index;

                column.AppearanceHeader.Options.UseTextOptions = true;
                column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
                column.SortOrder = matrixField.SortOrder;

                if (!matrixField.AllowSort)
                    column.OptionsColumn.AllowSort = DefaultBoolean.False;

                if (!matrixField.AllowFilter)
                    column.OptionsFilter.AllowFilter = false;

                MatrixFormat matrixFormat = matrixField.Format;
                // Integer and Double fields start with Custom sorting. A DateTime or Numeric
                // format below switches them to Value, so a Double field with a Numeric format
                // ends up sorted by value.
                if (matrixField.Type == MatrixValueType.Integer || matrixField.Type == MatrixValueType.Double)
                {
                    column.SortMode = ColumnSortMode.Custom;
                }
                if (matrixFormat != null)
                {
                    MatrixFormat subConfig;
                    // A format that names a config-level format is replaced by that one when the
                    // config has it; otherwise the inline format is used as it is.
                    if (!String.IsNullOrEmpty(matrixFormat.Name))
                    {
                        subConfig = matrix.MatrixConfig.FormatByName(matrixFormat.Name);
                        if (subConfig != null)
                            matrixFormat = subConfig;
                    }

                    switch (matrixFormat.Type)
                    {
                        case FormatType.DateTime:
                        case FormatType.Numeric:
                            column.SortMode = ColumnSortMode.Value;
                            break;
                    }

                    // For DateTime, the type is set to Custom and the invariant culture's
                    // DateTimeFormatInfo becomes the format provider, so FormatString is applied
                    // independently of the machine's culture.
                    if (matrixFormat.Type == DevExpress.Utils.FormatType.DateTime)
                    {
                        column.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
                        column.DisplayFormat.Format = System.Globalization.DateTimeFormatInfo.InvariantInfo;
                    }
                    else
                    {
                        column.DisplayFormat.FormatType = matrixFormat.Type;
                    }
                    column.DisplayFormat.FormatString = matrixFormat.FormatString;
                    column.AppearanceCell.TextOptions.HAlignment = matrixFormat.Align;

                    // Adds a group summary on this field whenever the format asks for a summary
                    // type.
                    if (matrixFormat.SumType != DevExpress.Data.SummaryItemType.None)
                    {
                        gridView.GroupSummary.Add(matrixFormat.SumType, matrixField.Name, column, matrixFormat.SumFormat);
                    }
                }

                gridView.Columns.Add(column);
            }

            // Filters out every row whose MATRIX_VISIBLE_KEY is 'HIDE'. Because the filter panel
            // is set to Never, the user does not see this filter in the panel.
            gridView.ActiveFilterString = "(MATRIX_VISIBLE_KEY != 'HIDE')";
            gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            gridView.EndInit();

            // Rehash runs after every field has its Index value.
            matrixObject.Rehash();

            // Hooks the custom column menu.
            gridView.ShowGridMenu += new GridMenuEventHandler(GridView_ShowGridMenu);
        }

        /// <summary>
        /// Banded version of the builder: every field is kept as a column, and columns are grouped
        /// under bands named in the model.
        /// </summary>
        private void InitBandedGridViewColumns(MatrixObject matrixObject)
        {
            BandedGridView gridView = matrix.GridView as BandedGridView;
            gridView.BeginInit();

            gridColumnDic.Clear();
            gridView.Columns.Clear();

            // Unlike the plain view, each field's Index is simply its list position, whether the
            // field is visible or not.
            for (int i = 0; i < matrixObject.Fields.Count; i++)
            {
                MatrixField matrixField = matrixObject.Fields[i];
                matrixField.Index = i;
            }

            // Bands are numbered by list position in the same way.
            for (int i = 0; i < matrixObject.GridBounds.Count; i++)
            {
                MatrixGridBand matrixGridBand = matrixObject.GridBounds[i];
                matrixGridBand.index = i;
            }

            for (int i = 0; i < matrixObject.Fields.Count; i++)
            {
                BandedGridColumn column = new BandedGridColumn();
                MatrixField matrixField = matrixObject.Fields[i];

                // add to GridView
                gridColumnDic.Add(matrixField.Name, column);
                column.Caption = matrixField.DisplayName;
                column.AppearanceHeader.Options.UseTextOptions = true;
                column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
                column.Visible = matrixField.Visible;
                column.OptionsColumn.ShowInCustomizationForm = matrixField.ShowInColumns;
                column.OptionsFilter.FilterPopupMode = matrixField.FilterMode;
                column.Width = matrixField.Width;
                column.FieldName = matrixField.Name;
                column.SortOrder = matrixField.SortOrder;

                // Format handling matches the plain builder, except there is no Custom sort mode
                // for Integer and Double fields.
                MatrixFormat matrixFormat = matrixField.Format;
                if (matrixFormat != null)
                {
                    MatrixFormat subConfig;
                    if (!String.IsNullOrEmpty(matrixFormat.Name))
                    {
                        subConfig = matrix.MatrixConfig.FormatByName(matrixFormat.Name);
                        if (subConfig != null)
                            matrixFormat = subConfig;
                    }

                    switch (matrixFormat.Type)
                    {
                        case FormatType.DateTime:
                        case FormatType.Numeric:
                            column.SortMode = ColumnSortMode.Value;
                            break;
                    }

                    if (matrixFormat.Type == DevExpress.Utils.FormatType.DateTime)
                    {
                        column.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
                        column.DisplayFormat.Format = System.Globalization.DateTimeFormatInfo.InvariantInfo;
                    }
                    else
                    {
                        column.DisplayFormat.FormatType = matrixFormat.Type;
                    }
                    column.DisplayFormat.FormatString = matrixFormat.FormatString;
                    column.AppearanceCell.TextOptions.HAlignment = matrixFormat.Align;

                    if (matrixFormat.SumType != DevExpress.Data.SummaryItemType.None)
                    {
                        gridView.GroupSummary.Add(matrixFormat.SumType, matrixField.Name, column, matrixFormat.SumFormat);
                    }
                }

                gridView.Columns.Add(column);
            }

            // Bands are built only after all columns exist, because each band pulls its columns
            // from gridColumnDic.
            gridBandDic.Clear();
            gridView.Bands.Clear();

            for (int i = 0; i < matrixObject.GridBounds.Count; i++)
            {
                MatrixGridBand matrixGridBand = matrixObject.GridBounds[i];

                GridBand band = new GridBand();

                gridBandDic.Add(matrixGridBand.Name, band);

                band.Name = matrixGridBand.Name;
                band.Caption = matrixGridBand.DisplayName;
                band.Visible = matrixGridBand.Visible;
                band.AppearanceHeader.Options.UseTextOptions = true;
                band.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;

                List<String> columnNames = matrixGridBand.GetSubColumns();
                foreach (String columnName in columnNames)
                {
                    // A sub-column name with no field throws KeyNotFoundException. The null check
                    // only skips a column that is not a BandedGridColumn.
                    BandedGridColumn column = gridColumnDic[columnName] as BandedGridColumn;

                    if (column != null)
                        band.Columns.Add(column);
                }

                gridView.Bands.Add(band);
            }

            // Unlike the plain view, no hidden-row filter is set, and the filter panel is always
            // shown.
            gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.ShowAlways;
            gridView.EndInit();

            matrixObject.Rehash();

            gridView.ShowGridMenu += new GridMenuEventHandler(GridView_ShowGridMenu);
        }

        /// <summary>
        /// View types other than GridView and BandedGridView leave the grid untouched.
        /// </summary>
        internal void InitColumns()
        {
            MatrixObject matrixObject = matrix.MatrixObject;

            if (matrixObject.ViewType == GridViewType.GridView)
            {
                InitGridViewColumns(matrixObject);
            }
            else if (matrixObject.ViewType == GridViewType.BandedGridView)
            {
                InitBandedGridViewColumns(matrixObject);
            }
        }

        /// <summary>
        /// Reapplies each mapped column's caption from the field's current DisplayName. Keys that
        /// no longer match a field keep their old caption.
        /// </summary>
        internal void SetColumnsHeader()
        {
            foreach (String key in gridColumnDic.Keys)
            {
                MatrixField matrixField = matrix.MatrixObject.FieldByName(key);
                if (matrixField != null)
                {
                    gridColumnDic[key].Caption = matrixField.DisplayName;
                }
            }
        }

        /// <summary>
        /// Replaces the grid's built-in column header menu with this one each time the menu opens.
        /// Other menu types are left as they are.
        /// </summary>
        void GridView_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            MatrixObject matrixObject = matrix.MatrixObject;

            if (matrixObject==null || e.Menu==null)
                return;

            if (e.MenuType == GridMenuType.Column)
            {
                GridView gridView = matrix.GridView;

                GridViewColumnMenu columnMenu = e.Menu as GridViewColumnMenu;
                // Removes the default DevExpress items, so only the items added below appear.
                columnMenu.Items.Clear();

                DXMenuItem menuItem;


                menuItem = new DXMenuItem();
                menuItem.Caption = "Insert";
                menuItem.Click += new EventHandler(InsertColumn_Click);
                columnMenu.Items.Add(menuItem);

                menuItem = new DXMenuItem();
                menuItem.Caption = "Clear Sort";
                menuItem.Click += new EventHandler(ClearColSort_Click);
                menuItem.BeginGroup = true;
                
                columnMenu.Items.Add(menuItem);

                menuItem = new DXMenuItem();
                menuItem.Caption = "Best Fit";
                menuItem.Click += new EventHandler(BestFit_Click);
                columnMenu.Items.Add(menuItem);

                menuItem = new DXMenuItem();
                menuItem.Caption = "Group By Column";
                menuItem.Click += new EventHandler(GroupByColumn_Click);
                menuItem.BeginGroup = true;
                columnMenu.Items.Add(menuItem);

                menuItem = new DXMenuItem();
                menuItem.Caption = "Clear Grouping";
                menuItem.Click += new EventHandler(ClearGroup_Click);
                columnMenu.Items.Add(menuItem);

                DXSubMenuItem columns = new DXSubMenuItem();
                columns.Caption = "Columns";
                columns.BeginGroup = true;
                columnMenu.Items.Add(columns);

                // Check-item maps are reset so that they only refer to the items of this menu.
                tempCheckDic.Clear();
                tempBandCheckDic.Clear();

                foreach (GridColumn column in gridView.Columns)
                {
                    DXMenuCheckItem menuCheckItem = new DXMenuCheckItem();

                    menuCheckItem.Caption = column.Caption;
                    menuCheckItem.Checked = column.Visible;
                    menuCheckItem.Click += new EventHandler(ColumnVisible_Click);

                    // FieldByName is keyed by the column's FieldName, which the builders set to
                    // the field name.
                    tempCheckDic.Add(menuCheckItem, matrixObject.FieldByName(column.FieldName));

                    columns.Items.Add(menuCheckItem);
                }

                if (matrixObject.ViewType == GridViewType.BandedGridView)
                {
                    // Any exception while adding band items is swallowed, so the menu still opens
                    // with the items added so far.
                    try
                    {
                        BandedGridView bandedGridView = gridView as BandedGridView;
                        foreach (GridBand band in bandedGridView.Bands)
                        {
                            DXMenuCheckItem menuCheckItem = new DXMenuCheckItem();

                            menuCheckItem.Caption = band.Caption;
                            menuCheckItem.Checked = band.Visible;
                            menuCheckItem.Click += new EventHandler(BandedGridViewColumnVisible_Click);

                            tempBandCheckDic.Add(menuCheckItem, matrixObject.BandByName(band.Name));

                            columns.Items.Add(menuCheckItem);
                        }
                    }
                    catch
                    {
                    }
                }

                DXMenuCheckItem checkbox = new DXMenuCheckItem();
                checkbox.Checked = gridView.OptionsView.ColumnAutoWidth;
                checkbox.Caption = "Columns Auto Width";
                checkbox.Click += new EventHandler(ColumnAutoWidth_Click);
                columnMenu.Items.Add(checkbox);

                menuItem = new DXMenuItem();
                menuItem.Caption = "Best Fit (all columns)";
                menuItem.Click += new EventHandler(BestFitAll_Click);
                columnMenu.Items.Add(menuItem);

                menuItem = new DXMenuItem();
                menuItem.Caption = "Freeze(Left)";
                menuItem.BeginGroup = true;
                menuItem.Click += new EventHandler(FreezeL_Click);
                columnMenu.Items.Add(menuItem);

                menuItem = new DXMenuItem();
                menuItem.Caption = "Freeze(Right)";
                menuItem.Click += new EventHandler(FreezeR_Click);
                columnMenu.Items.Add(menuItem);

                menuItem = new DXMenuItem();
                menuItem.Caption = "UnFreeze(all columns)";
                menuItem.Click += new EventHandler(UnFreeze_Click);
                columnMenu.Items.Add(menuItem);

                // Remembered for the click handlers, which run after this method returns; null
                // when the menu was not opened on a column header.
                if (columnMenu.Column != null)
                    menuColumnName = columnMenu.Column.FieldName;
                else
                    menuColumnName = null;
            }
        }

        private void ClearGroup_Click(object sender, EventArgs e)
        {
            matrix.GridView.ClearGrouping();
        }

        /// <summary>
        /// Groups by the clicked column, then expands all groups so the rows stay visible.
        /// </summary>
        private void GroupByColumn_Click(object sender, EventArgs e)
        {
            if (menuColumnName != null)
            {
                gridColumnDic[menuColumnName].Group();
                matrix.GridView.ExpandAllGroups();
            }
        }

        /// <summary>
        /// Copies the check item's Checked state to both the field and its grid column.
        /// </summary>
        private void ColumnVisible_Click(object sender, EventArgs e)
        {
            DXMenuCheckItem item = sender as DXMenuCheckItem;
            if (item != null && tempCheckDic.ContainsKey(item))
            {
                SetColumnVisible(tempCheckDic[item], item.Checked);
                tempCheckDic[item].Visible = item.Checked;
            }
        }

        /// <summary>
        /// Same as ColumnVisible_Click, but for a band; it selects the MatrixGridBand overload of
        /// SetColumnVisible.
        /// </summary>
        private void BandedGridViewColumnVisible_Click(object sender, EventArgs e)
        {
            DXMenuCheckItem item = sender as DXMenuCheckItem;
            if (item != null && tempBandCheckDic.ContainsKey(item))
            {
                SetColumnVisible(tempBandCheckDic[item], item.Checked);
                tempBandCheckDic[item].Visible = item.Checked;
            }
        }

        /// <summary>
        /// Updates the model first; the grid column changes only if it is mapped.
        /// </summary>
        private void SetColumnVisible(MatrixField matrixField, Boolean b)
        {
            matrixField.Visible = b;
            if (gridColumnDic.ContainsKey(matrixField.Name))
            {
                gridColumnDic[matrixField.Name].Visible = b;
            }
        }

        /// <summary>
        /// Band counterpart of the field overload, using gridBandDic.
        /// </summary>
        private void SetColumnVisible(MatrixGridBand matrixGridBand, Boolean b)
        {
            matrixGridBand.Visible = b;
            if (gridBandDic.ContainsKey(matrixGridBand.Name))
            {
                gridBandDic[matrixGridBand.Name].Visible = b;
            }
        }

        void DeleteColumn_Click(object sender, EventArgs e)
        {
            
        }

        void HideColumn_Click(object sender, EventArgs e)
        {
            if (menuColumnName != null)
            {
                MatrixField matrixField = matrix.MatrixObject.FieldByName(menuColumnName);
                if (matrixField != null)
                {
                    SetColumnVisible(matrixField, false);
                }
            }
        }

        /// <summary>
        /// Removes sorting only from the clicked column; sorting on other columns stays.
        /// </summary>
        void ClearColSort_Click(object sender, EventArgs e)
        {
            if (menuColumnName != null)
            {
                gridColumnDic[menuColumnName].SortOrder = DevExpress.Data.ColumnSortOrder.None;
            }
        }

        void BestFitAll_Click(object sender, EventArgs e)
        {
            matrix.GridView.BestFitColumns();
        }

        void BestFit_Click(object sender, EventArgs e)
        {
            if (menuColumnName != null)
            {
                gridColumnDic[menuColumnName].BestFit();
            }
        }

        /// <summary>
        /// Toggles left freezing. A column fixed Left becomes None; any other state, including
        /// Right, becomes Left.
        /// </summary>
        void FreezeL_Click(object sender, EventArgs e)
        {
            if (menuColumnName != null)
            {
                if (gridColumnDic[menuColumnName].Fixed == FixedStyle.Left)
                    gridColumnDic[menuColumnName].Fixed = FixedStyle.None;
                else
                    gridColumnDic[menuColumnName].Fixed = FixedStyle.Left;
            }
        }

        /// <summary>
        /// Unfreezes every mapped column, whichever menu column was clicked.
        /// </summary>
        void UnFreeze_Click(object sender, EventArgs e)
        {
            foreach(GridColumn gc in gridColumnDic.Values)
                gc.Fixed = FixedStyle.None;
        }

        /// <summary>
        /// Mirror of FreezeL_Click for the right edge.
        /// </summary>
        void FreezeR_Click(object sender, EventArgs e)
        {
            if (menuColumnName != null)
            {
                if (gridColumnDic[menuColumnName].Fixed == FixedStyle.Right)
                    gridColumnDic[menuColumnName].Fixed = FixedStyle.None;
                else
                    gridColumnDic[menuColumnName].Fixed = FixedStyle.Right;
            }
        }

        /// <summary>
        /// Flips the auto-width option; the check item was created showing its current value.
        /// </summary>
        void ColumnAutoWidth_Click(object sender, EventArgs e)
        {
            matrix.GridView.OptionsView.ColumnAutoWidth =! matrix.GridView.OptionsView.ColumnAutoWidth;
        }

        /// <summary>
        /// Asks for a new field in a dialog, places it, gives it a unique name, then adds it to the
        /// model, the data source and the grid in that order. The column is created last, after the
        /// field exists in the data that CalFirstValue writes into.
        /// </summary>
        void InsertColumn_Click(object sender, EventArgs e)
        {
            MatrixObject matrixObject = matrix.MatrixObject;

            if (matrixObject == null)
                return;

            NewColumnDialog dialog = new NewColumnDialog(matrixObject);

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                MatrixField mf = dialog.Argument;

                // Without a clicked column, the field is appended. Otherwise it takes the clicked
                // field's position and lands before it. IndexOf gives -1 when that field is not
                // found.
                int index = matrixObject.Fields.Count;
                if (menuColumnName != null)
                {
                    MatrixField beforeMF = matrixObject.FieldByName(menuColumnName);
                    index = matrixObject.Fields.IndexOf(beforeMF);
                }

                // 保证列名的唯一性
                String testName = mf.Name;
                // An empty name falls back to "Column".
                if (String.IsNullOrEmpty(testName)) testName = "Column";
                MatrixField testMF = null;
                String nextName = testName;
                String baseName = testName;
                int suffix = 1;
                // Tries the base name, then the base name with 1, 2 and so on appended. For
                // example, with "Total" and "Total1" already present: "Total" is taken, "Total1"
                // is taken, so the field becomes "Total2".
                do
                {
                    testName = nextName;
                    testMF = matrixObject.FieldByName(testName);
                    nextName = baseName + (suffix++);
                } while (testMF != null);
                mf.Name = testName;

                // With no display name, both view names are filled with the final unique name.
                if (String.IsNullOrEmpty(mf.DisplayName))
                {
                    mf.ViewName = mf.Name;
                    mf.ViewNameCN = mf.ViewName;
                }
                Console.WriteLine("insert field: "+mf.DisplayName+","+mf.Name);

                matrixObject.InsertField(index,mf);
                matrix.DataSource.InsertField(index,mf);
                this.InsertColumn(index,mf);
            }
        }

        /// <summary>
        /// Adds and binds a grid column for a field that already exists in the model and data
        /// source, fills its values, and refreshes the view.
        /// </summary>
        private void InsertColumn(int index, MatrixField mf)
        {
            GridView gridView = this.matrix.GridView;
            GridColumn column = gridView.Columns.Add();

            column.Caption = mf.DisplayName;
            column.FieldName = mf.Name;
            gridColumnDic.Add(mf.Name, column);
            // In a banded view, the new column joins the band of the clicked column. Without a
            // clicked column, it is added without a band.
            BandedGridColumn clicked = menuColumnName == null ? null : gridColumnDic[menuColumnName] as BandedGridColumn;
            if (clicked != null && clicked.OwnerBand != null)
                clicked.OwnerBand.Columns.Add((BandedGridColumn)column);
            column.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            // Applies the field's own format directly, without looking up a named config format as
            // the builders do.
            if (mf.Format != null)
            {
                column.AppearanceCell.TextOptions.HAlignment = mf.Format.Align;
                column.DisplayFormat.FormatType = mf.Format.Type;
                column.SortMode = ColumnSortMode.Value;
                column.DisplayFormat.FormatString = mf.Format.FormatString;
            }

            column.Visible =  true;
            // An index of -1 puts the column at the end of the visible columns.
            if (index == -1)
            {
                column.VisibleIndex = gridView.Columns.Count;
            }
            else
            {
                column.VisibleIndex = index;
            }

            // Values are computed before BestFit, so the width fits the computed contents.
            this.CalFirstValue(mf);

            column.BestFit();

            matrix.RefreshView();
        }

        /// <summary>
        /// Computes the new field's value in every data record from its operation. A field with no
        /// operation is left empty.
        /// </summary>
        private void CalFirstValue(MatrixField mf)
        {
            if (mf.Operation == null)
                return;
            foreach (InnerRecord innerRecord in matrix.DataSource.Data)
            {
                // The operation is looked up by name for each record. If no operation is
                // registered under that name, nothing is written.
                ColumnOperation co = OperationHandler.OperationByKey(mf.Operation.Name);
                if (co != null)
                {
                    object[] arg = new object[mf.Operation.ArgsList.Count];
                    int i = 0;
                    foreach (String argField in mf.Operation.ArgsList)
                    {
                        // Arguments starting with "V@" are passed as literal strings; any other
                        // argument is a field name read from the record. For example, ["Price",
                        // "V@2"] gives [record["Price"], "V@2"].
                        arg[i] = argField.StartsWith("V@") ? argField : innerRecord[argField];
                        i++;
                    }
                    object insertValue = co.Operation(arg);
                    // The result is stored under the new field's unique name.
                    innerRecord[mf.Name] = insertValue;
                }
            }
        }
    }
}
