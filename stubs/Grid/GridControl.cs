// Stand-in for DevExpress.XtraGrid GridControl (with GridLevelNode, GridLevelTree, ViewRepositoryCollection,
// GridControlNavigator): a UserControl showing its MainView in a virtual-mode DataGridView. Cell text comes
// from the view (formatted), colours from the view's RowStyle/RowCellStyle; the inner grid's mouse events are
// raised by the GridControl; a right click on a column header shows the view's column menu.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public class GridControlNavigator
    {
        public string Name { get; set; } = "";
    }

    /// <summary>
    /// Level nodes are only stored here: nothing in this stub reads LevelTree, so a LevelTemplate
    /// never appears as a detail view. In DevExpress, a node shows its LevelTemplate as the detail
    /// of a master row for the named relation.
    /// </summary>
    public class GridLevelNode
    {
        public BaseView LevelTemplate { get; set; }
        public string RelationName { get; set; } = "";
    }

    public class GridLevelNodeCollection : List<GridLevelNode>
    {
    }

    public class GridLevelTree
    {
        public GridLevelNodeCollection Nodes { get; } = new GridLevelNodeCollection();
    }

    public class ViewRepositoryCollection : List<BaseView>
    {
        private readonly GridControl owner;

        public ViewRepositoryCollection(GridControl owner)
        {
            this.owner = owner;
        }

        public new void AddRange(IEnumerable<BaseView> views)
        {
            foreach (BaseView view in views)
            {
                view.GridControl = owner;
                Add(view);
            }
        }
    }

    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;

        private readonly DataGridView grid;
        private readonly ContextMenuStrip menuStrip = new ContextMenuStrip();
        private BaseView mainView;
        private object dataSource;
        private IBindingList boundList;
        private int initCount;
        private bool applying;

        public GridControl()
        {
            grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.VirtualMode = true;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.BackgroundColor = SystemColors.Window;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grid.CellValueNeeded += Grid_CellValueNeeded;
            grid.CellFormatting += Grid_CellFormatting;
            grid.ColumnHeaderMouseClick += Grid_ColumnHeaderMouseClick;
            grid.ColumnWidthChanged += Grid_ColumnWidthChanged;
            grid.ColumnDisplayIndexChanged += Grid_ColumnDisplayIndexChanged;
            grid.MouseClick += (s, e) => OnMouseClick(ToOwner(e));
            grid.MouseDoubleClick += (s, e) => OnMouseDoubleClick(ToOwner(e));
            grid.MouseDown += (s, e) => OnMouseDown(ToOwner(e));
            grid.MouseUp += (s, e) => OnMouseUp(ToOwner(e));
            Controls.Add(grid);
            ViewCollection = new ViewRepositoryCollection(this);
        }

        public GridControlNavigator EmbeddedNavigator { get; } = new GridControlNavigator();
        public bool FormsUseDefaultLookAndFeel { get; set; }
        public ViewRepositoryCollection ViewCollection { get; private set; }
        public GridLevelTree LevelTree { get; } = new GridLevelTree();

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (value == null)
                    return;
                value.GridControl = this;
                grid.Columns.Clear();
                value.RefreshData();
            }
        }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                if (boundList != null)
                    boundList.ListChanged -= BoundList_ListChanged;
                dataSource = value;
                IListSource listSource = value as IListSource;
                boundList = (listSource != null ? listSource.GetList() : value) as IBindingList;
                if (boundList != null)
                    boundList.ListChanged += BoundList_ListChanged;
                if (mainView != null)
                    mainView.OnDataSourceSet();
            }
        }

        public void RefreshDataSource()
        {
            if (mainView != null)
                mainView.RefreshData();
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0)
                initCount--;
            if (initCount == 0 && mainView != null)
                mainView.RefreshData();
        }

        private void BoundList_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (grid.InvokeRequired)
                return;
            if (e.ListChangedType == ListChangedType.ItemChanged)
                grid.Invalidate();
            else
                RefreshDataSource();
        }

        private GridView ShownView { get { return mainView as GridView; } }

        private static GridColumn ColumnOf(DataGridViewColumn column)
        {
            return column.Tag as GridColumn;
        }

        // Puts the view's shown columns and rows into the DataGridView (in place when the columns are the same).
        internal void ShowView(GridView view)
        {
            if (initCount > 0 || view != mainView)
                return;
            applying = true;
            try
            {
                List<GridColumn> shown = view.GetShownColumns();
                List<DataGridViewColumn> current = grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).ToList();
                if (current.Count != shown.Count || current.Where((c, i) => ColumnOf(c) != shown[i]).Any())
                {
                    grid.Columns.Clear();
                    foreach (GridColumn column in shown)
                    {
                        DataGridViewColumn gridColumn = view.GetFieldType(column.FieldName) == typeof(bool)
                            ? (DataGridViewColumn)new DataGridViewCheckBoxColumn()
                            : new DataGridViewTextBoxColumn();
                        gridColumn.Tag = column;
                        gridColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
                        grid.Columns.Add(gridColumn);
                    }
                }
                foreach (DataGridViewColumn gridColumn in grid.Columns)
                    gridColumn.Frozen = false;
                grid.AutoSizeColumnsMode = view.OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
                for (int i = 0; i < shown.Count; i++)
                {
                    GridColumn column = shown[i];
                    DataGridViewColumn gridColumn = grid.Columns.Cast<DataGridViewColumn>().First(c => ColumnOf(c) == column);
                    column.SetVisibleIndexSilently(i);
                    gridColumn.DisplayIndex = i;
                    gridColumn.HeaderText = view.GetHeaderText(column);
                    gridColumn.HeaderCell.Style.Font = column.AppearanceHeader.Font;
                    gridColumn.HeaderCell.Style.Alignment = ToAlignment(column.AppearanceHeader.TextOptions.HAlignment, false);
                    gridColumn.HeaderCell.SortGlyphDirection = column.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending
                        : column.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
                    gridColumn.AutoSizeMode = column.Fixed == FixedStyle.Left ? DataGridViewAutoSizeColumnMode.None : DataGridViewAutoSizeColumnMode.NotSet;
                    gridColumn.FillWeight = Math.Max(1, column.Width);
                    if (!view.OptionsView.ColumnAutoWidth || column.Fixed == FixedStyle.Left)
                        gridColumn.Width = Math.Min(Math.Max(column.Width, gridColumn.MinimumWidth), 65535);
                }
                // Only left-fixed columns are frozen in this stub. Right-fixed columns are placed
                // last but scroll with the rest, unlike DevExpress, which keeps them anchored at
                // the grid's right edge.
                foreach (DataGridViewColumn gridColumn in grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex))
                    gridColumn.Frozen = ColumnOf(gridColumn).Fixed == FixedStyle.Left;
                grid.MultiSelect = view.OptionsSelection.MultiSelect;
                grid.RowHeadersVisible = view.OptionsView.ShowIndicator;
                grid.AllowUserToOrderColumns = view.OptionsCustomization.AllowColumnMoving;
                int rowHeight = view.Appearance.Row.Font.Height + 7;
                if (grid.RowTemplate.Height != rowHeight)
                {
                    grid.RowTemplate.Height = rowHeight;
                    foreach (DataGridViewRow row in grid.Rows)
                        row.Height = rowHeight;
                }
                if (grid.Columns.Count > 0 && grid.RowCount != view.RowCount)
                    grid.RowCount = view.RowCount;
                grid.PerformLayout();   // fills the width at once in auto width mode
                grid.Invalidate();
            }
            finally
            {
                applying = false;
            }
        }

        // The host's skin: the rows on a dark or a light background, repainted at once.
        internal void SetSkin(bool dark)
        {
            grid.BackgroundColor = dark ? Color.FromArgb(45, 45, 48) : SystemColors.Window;
            grid.DefaultCellStyle.BackColor = grid.BackgroundColor;
            grid.Refresh();
        }

        private static DataGridViewContentAlignment ToAlignment(HorzAlignment alignment, bool number)
        {
            switch (alignment)
            {
                case HorzAlignment.Near:
                    return DataGridViewContentAlignment.MiddleLeft;
                case HorzAlignment.Center:
                    return DataGridViewContentAlignment.MiddleCenter;
                case HorzAlignment.Far:
                    return DataGridViewContentAlignment.MiddleRight;
                default:
                    return number ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;
            }
        }

        private void Grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            GridView view = ShownView;
            GridColumn column = ColumnOf(grid.Columns[e.ColumnIndex]);
            if (view == null || column == null)
                return;
            if (grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
                e.Value = view.GetRowCellValue(e.RowIndex, column) is bool ? view.GetRowCellValue(e.RowIndex, column) : false;
            else
                e.Value = view.GetRowCellDisplayText(e.RowIndex, column);
        }

        // Row appearance, then the column's cell appearance, then RowStyle and RowCellStyle decide the colours.
        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            GridView view = ShownView;
            if (view == null || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            GridColumn column = ColumnOf(grid.Columns[e.ColumnIndex]);
            object value = view.GetRowCellValue(e.RowIndex, column);
            AppearanceObject appearance = new AppearanceObject();
            appearance.Assign(view.Appearance.Row);
            if (!column.AppearanceCell.ForeColor.IsEmpty)
                appearance.ForeColor = column.AppearanceCell.ForeColor;
            if (!column.AppearanceCell.BackColor.IsEmpty)
                appearance.BackColor = column.AppearanceCell.BackColor;
            appearance.TextOptions.HAlignment = column.AppearanceCell.TextOptions.HAlignment;
            view.RaiseRowStyle(new RowStyleEventArgs(e.RowIndex, appearance));
            view.RaiseRowCellStyle(new RowCellStyleEventArgs(e.RowIndex, column, value, appearance));
            if (!appearance.ForeColor.IsEmpty)
                e.CellStyle.ForeColor = appearance.ForeColor;
            if (!appearance.BackColor.IsEmpty)
                e.CellStyle.BackColor = appearance.BackColor;
            e.CellStyle.Font = appearance.Font;
            bool number = value is int || value is long || value is double || value is decimal || value is float;
            e.CellStyle.Alignment = ToAlignment(appearance.TextOptions.HAlignment, number);
        }

        /// <summary>
        /// Any left click sorts by this one column alone, switching between ascending and
        /// descending, because every other column's sort is cleared first. DevExpress also lets
        /// Shift add a column to the sort and Ctrl clear it.
        /// </summary>
        private void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            GridView view = ShownView;
            GridColumn column = ColumnOf(grid.Columns[e.ColumnIndex]);
            if (view == null || column == null)
                return;
            if (e.Button == MouseButtons.Right)
            {
                Rectangle header = grid.GetCellDisplayRectangle(e.ColumnIndex, -1, false);
                ShowMenu(view.RaiseShowColumnMenu(column), new Point(header.X + e.X, header.Y + e.Y));
            }
            else if (e.Button == MouseButtons.Left && column.OptionsColumn.AllowSort != DefaultBoolean.False)
            {
                ColumnSortOrder order = column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
                foreach (GridColumn other in view.Columns)
                    other.SetSortOrderSilently(ColumnSortOrder.None);
                column.SortOrder = order;
            }
        }

        private void ShowMenu(DXSubMenuItem menu, Point location)
        {
            menuStrip.Items.Clear();
            AddMenuItems(menuStrip.Items, menu.Items);
            if (menuStrip.Items.Count > 0)
                menuStrip.Show(grid, location);
        }

        private static void AddMenuItems(ToolStripItemCollection target, DXMenuItemCollection items)
        {
            foreach (DXMenuItem item in items)
            {
                if (item.BeginGroup && target.Count > 0)
                    target.Add(new ToolStripSeparator());
                ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Caption);
                DXSubMenuItem subMenu = item as DXSubMenuItem;
                DXMenuCheckItem checkItem = item as DXMenuCheckItem;
                if (subMenu != null)
                {
                    AddMenuItems(menuItem.DropDownItems, subMenu.Items);
                }
                else
                {
                    if (checkItem != null)
                        menuItem.Checked = checkItem.Checked;
                    DXMenuItem clicked = item;
                    menuItem.Click += (s, e) => clicked.PerformClick();
                }
                target.Add(menuItem);
            }
        }

        private void Grid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            GridColumn column = ColumnOf(e.Column);
            if (!applying && column != null)
                column.SetWidthSilently(e.Column.Width);
        }

        private void Grid_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (applying)
                return;
            foreach (DataGridViewColumn gridColumn in grid.Columns)
            {
                if (ColumnOf(gridColumn) != null)
                    ColumnOf(gridColumn).SetVisibleIndexSilently(gridColumn.DisplayIndex);
            }
        }

        private MouseEventArgs ToOwner(MouseEventArgs e)
        {
            return new MouseEventArgs(e.Button, e.Clicks, e.X + grid.Left, e.Y + grid.Top, e.Delta);
        }

        /// <summary>
        /// Only row cells and row headers are recognised here; a point on a column header or
        /// elsewhere leaves RowHandle at InvalidRowHandle and InRow false. DevExpress's GridHitInfo
        /// also reports column and header hits.
        /// </summary>
        internal void CalcHitInfo(Point point, GridHitInfo info)
        {
            DataGridView.HitTestInfo hit = grid.HitTest(point.X - grid.Left, point.Y - grid.Top);
            if (hit.RowIndex >= 0 && (hit.Type == DataGridViewHitTestType.Cell || hit.Type == DataGridViewHitTestType.RowHeader))
            {
                info.RowHandle = hit.RowIndex;
                info.InRow = true;
            }
        }

        internal int[] GetSelectedRowHandles()
        {
            return grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();
        }

        internal void ClearGridSelection()
        {
            grid.ClearSelection();
        }
    }
}
