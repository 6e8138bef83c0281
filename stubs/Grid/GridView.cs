// Stand-in for DevExpress.XtraGrid.Views.Base (BaseView), .Views.Grid (GridView, its options, appearances,
// events and event args) and .Views.Grid.ViewInfo (GridHitInfo). The view holds columns, row order
// (sorting and grouping) and reads the data source through its property descriptors; its GridControl
// shows it in a DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraExport;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Export;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowFilterPanelMode { ShowAlways, Never }

    public abstract class BaseView : Component, ISupportInitialize
    {
        private int initCount;

        public string Name { get; set; } = "";
        public GridControl GridControl { get; set; }

        public bool IsInitializing { get { return initCount > 0; } }

        public virtual void BeginInit()
        {
            initCount++;
        }

        public virtual void EndInit()
        {
            if (initCount > 0)
                initCount--;
            if (initCount == 0)
                RefreshData();
        }

        // Re-reads the rows and values of the data source and re-shows them.
        public abstract void RefreshData();

        internal virtual void OnDataSourceSet() { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    using DevExpress.XtraGrid.Columns;

    public class GridHitInfo
    {
        public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
        public bool InRow { get; internal set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public enum DrawFocusRectStyle { None }

    public enum GridMenuType { Column }

    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);
    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle, AppearanceObject appearance)
        {
            RowHandle = rowHandle;
            Appearance = appearance;
        }

        public int RowHandle { get; private set; }
        public AppearanceObject Appearance { get; private set; }
    }

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, object cellValue, AppearanceObject appearance)
        {
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
            Appearance = appearance;
        }

        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object CellValue { get; private set; }
        public AppearanceObject Appearance { get; private set; }
    }

    public class GridMenuEventArgs : EventArgs
    {
        public GridMenuEventArgs(GridMenuType menuType, GridViewMenu menu)
        {
            MenuType = menuType;
            Menu = menu;
        }

        public GridMenuType MenuType { get; private set; }
        public GridViewMenu Menu { get; private set; }
    }

    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
    }

    public abstract class ViewOptionsBase
    {
        internal GridView View;

        protected void Changed()
        {
            if (View != null)
                View.LayoutChanged();
        }
    }

    public class GridOptionsBehavior : ViewOptionsBase
    {
        /// <summary>
        /// Stored only: the stub's DataGridView is always read-only, so cells cannot be edited even
        /// when this is true. In DevExpress, a true Editable (the default) lets users open cell
        /// editors.
        /// </summary>
        public bool Editable { get; set; } = true;
    }

    public class GridOptionsCustomization : ViewOptionsBase
    {
        private bool allowColumnMoving = true;

        public bool AllowColumnMoving
        {
            get { return allowColumnMoving; }
            set { allowColumnMoving = value; Changed(); }
        }

        /// <summary>
        /// AllowFilter and AllowGroup are stored only: this stub gives users no column filtering
        /// and no grouping by dragging headers, which DevExpress allows when these are true.
        /// </summary>
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
    }

    public class GridOptionsSelection : ViewOptionsBase
    {
        private bool multiSelect;

        public bool MultiSelect
        {
            get { return multiSelect; }
            set { multiSelect = value; Changed(); }
        }

        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class GridOptionsView : ViewOptionsBase
    {
        private bool columnAutoWidth = true;
        private bool showIndicator = true;

        public bool ColumnAutoWidth
        {
            get { return columnAutoWidth; }
            set { columnAutoWidth = value; Changed(); }
        }

        public bool ShowIndicator
        {
            get { return showIndicator; }
            set { showIndicator = value; Changed(); }
        }

        /// <summary>
        /// Stored only: no group panel is drawn above the rows and no filter panel below them,
        /// whereas DevExpress shows these panels as ShowGroupPanel and ShowFilterPanelMode ask.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
    }

    public class GridOptionsPrint : ViewOptionsBase
    {
        public bool AutoWidth { get; set; } = true;
    }

    // Kept for the calls only: nothing reads group summaries.
    public class GridGroupSummaryItemCollection
    {
        public void Add(SummaryItemType summaryType, string fieldName, GridColumn showInGroupColumnFooter, string displayFormat)
        {
        }
    }

    public class GridView : BaseView
    {
        private IList list;
        private PropertyDescriptorCollection properties = PropertyDescriptorCollection.Empty;
        private int[] rowOrder = new int[0];

        public GridView()
        {
            Columns = new GridColumnCollection(this);
            OptionsBehavior.View = this;
            OptionsCustomization.View = this;
            OptionsSelection.View = this;
            OptionsView.View = this;
            OptionsPrint.View = this;
            Appearance.Row.FontChanged = LayoutChanged;
        }

        public GridColumnCollection Columns { get; private set; }
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();
        public GridGroupSummaryItemCollection GroupSummary { get; } = new GridGroupSummaryItemCollection();
        public DrawFocusRectStyle FocusRectStyle { get; set; }

        // Kept for the view state only: rows are not filtered with it.
        public string ActiveFilterString { get; set; } = "";

        public event RowStyleEventHandler RowStyle;
        public event RowCellStyleEventHandler RowCellStyle;
        public event GridMenuEventHandler ShowGridMenu;
        public event EventHandler EndGrouping;

        // Shown rows.
        public int RowCount { get { return rowOrder.Length; } }

        internal bool IsShown
        {
            get { return GridControl != null && GridControl.MainView == this; }
        }

        internal virtual GridColumn CreateColumn()
        {
            return new GridColumn();
        }

        public override void RefreshData()
        {
            object source = IsShown ? GridControl.DataSource : null;
            IListSource listSource = source as IListSource;
            list = listSource != null ? listSource.GetList() : source as IList;
            ITypedList typed = list as ITypedList;
            if (typed != null)
                properties = typed.GetItemProperties(null);
            else if (list != null)
                properties = ListBindingHelper.GetListItemProperties(list);
            else
                properties = PropertyDescriptorCollection.Empty;
            LayoutChanged();
        }

        // Re-shows the columns (after property changes).
        public void LayoutChanged()
        {
            if (IsInitializing || !IsShown)
                return;
            rowOrder = BuildRowOrder();
            GridControl.ShowView(this);
        }

        // Without columns the view makes one per property of the data source.
        internal override void OnDataSourceSet()
        {
            RefreshData();
            if (Columns.Count > 0 || properties.Count == 0)
                return;
            BeginInit();
            for (int i = 0; i < properties.Count; i++)
            {
                GridColumn column = CreateColumn();
                column.FieldName = properties[i].Name;
                column.Caption = properties[i].DisplayName;
                column.VisibleIndex = i;
                Columns.Add(column);
            }
            EndInit();
        }

        internal Type GetFieldType(string fieldName)
        {
            PropertyDescriptor property = properties.Find(fieldName, false);
            return property == null ? typeof(object) : property.PropertyType;
        }

        private object GetSourceValue(int sourceIndex, PropertyDescriptor property)
        {
            if (list == null || property == null || sourceIndex < 0 || sourceIndex >= list.Count)
                return null;
            return property.GetValue(list[sourceIndex]);
        }

        /// <summary>
        /// Grouped columns only become the leading sort keys, ordered by GroupIndex. No group rows
        /// are made, so every row handle is a data row and RowCount counts data rows only. In
        /// DevExpress, a grouped view also has group rows with negative handles, and RowCount
        /// includes them.
        /// </summary>
        private int[] BuildRowOrder()
        {
            int count = list == null ? 0 : list.Count;
            IEnumerable<int> rows = Enumerable.Range(0, count);
            List<GridColumn> keys = Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
            keys.AddRange(Columns.Where(c => c.GroupIndex < 0 && c.SortOrder != ColumnSortOrder.None));
            IOrderedEnumerable<int> ordered = null;
            foreach (GridColumn column in keys)
            {
                PropertyDescriptor property = properties.Find(column.FieldName, false);
                if (property == null)
                    continue;
                Func<int, object> key = i => GetSourceValue(i, property);
                bool descending = column.SortOrder == ColumnSortOrder.Descending;
                if (ordered == null)
                    ordered = descending ? rows.OrderByDescending(key, ValueComparer.Instance) : rows.OrderBy(key, ValueComparer.Instance);
                else
                    ordered = descending ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance);
            }
            return (ordered ?? rows).ToArray();
        }

        private class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                bool xNull = x == null || x is DBNull;
                bool yNull = y == null || y is DBNull;
                if (xNull || yNull)
                    return xNull == yNull ? 0 : (xNull ? -1 : 1);
                if (x.GetType() == y.GetType() && x is IComparable)
                    return ((IComparable)x).CompareTo(y);
                return String.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
            }
        }

        // The shown columns in their shown order: left-fixed first, right-fixed last.
        internal virtual List<GridColumn> GetShownColumns()
        {
            return Columns.Where(c => c.Visible)
                .OrderBy(c => c.Fixed == FixedStyle.Left ? 0 : (c.Fixed == FixedStyle.Right ? 2 : 1))
                .ThenBy(c => c.VisibleIndex)
                .ThenBy(c => Columns.IndexOf(c))
                .ToList();
        }

        internal virtual string GetHeaderText(GridColumn column)
        {
            return String.IsNullOrEmpty(column.Caption) ? column.FieldName : column.Caption;
        }

        public int GetDataSourceRowIndex(int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= rowOrder.Length)
                return -1;
            return rowOrder[rowHandle];
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            return GetSourceValue(GetDataSourceRowIndex(rowHandle), properties.Find(fieldName, false));
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            return GetRowCellValue(rowHandle, column.FieldName);
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            return column.DisplayFormat.GetDisplayText(GetRowCellValue(rowHandle, column.FieldName));
        }

        public GridHitInfo CalcHitInfo(Point point)
        {
            GridHitInfo info = new GridHitInfo();
            if (IsShown)
                GridControl.CalcHitInfo(point, info);
            return info;
        }

        public int[] GetSelectedRows()
        {
            return IsShown ? GridControl.GetSelectedRowHandles() : new int[0];
        }

        public void ClearSelection()
        {
            if (IsShown)
                GridControl.ClearGridSelection();
        }

        // Selected rows, shown columns, shown text: tab-separated lines.
        public void CopyToClipboard()
        {
            int[] rows = GetSelectedRows();
            if (rows.Length == 0)
                return;
            List<GridColumn> columns = GetShownColumns();
            StringBuilder text = new StringBuilder();
            foreach (int row in rows)
                text.Append(String.Join("\t", columns.Select(c => GetRowCellDisplayText(row, c)))).Append("\r\n");
            Clipboard.SetText(text.ToString());
        }

        // Widest of the header and the longest shown text of the column, measured with the fonts in use.
        public int CalcColumnBestWidth(GridColumn column)
        {
            int width = TextRenderer.MeasureText(GetHeaderText(column), column.AppearanceHeader.Font).Width + 24;
            string longest = "";
            for (int i = 0; i < rowOrder.Length; i++)
            {
                string text = GetRowCellDisplayText(i, column);
                if (text.Length > longest.Length)
                    longest = text;
            }
            if (longest.Length > 0)
                width = Math.Max(width, TextRenderer.MeasureText(longest, Appearance.Row.Font).Width + 12);
            return width;
        }

        public void BestFitColumns()
        {
            foreach (GridColumn column in Columns)
            {
                if (column.Visible)
                    column.SetWidthSilently(CalcColumnBestWidth(column));
            }
            LayoutChanged();
        }

        public void ClearGrouping()
        {
            foreach (GridColumn column in Columns)
                column.SetGroupIndexSilently(-1);
            LayoutChanged();
            RaiseEndGrouping();
        }

        // Grouped rows are always shown: nothing to expand.
        public void ExpandAllGroups()
        {
        }

        public BaseExportLink CreateExportLink(IExportProvider provider)
        {
            return new GridViewExportLink(this, provider);
        }

        internal void RaiseEndGrouping()
        {
            if (EndGrouping != null)
                EndGrouping(this, EventArgs.Empty);
        }

        internal void RaiseRowStyle(RowStyleEventArgs e)
        {
            if (RowStyle != null)
                RowStyle(this, e);
        }

        internal void RaiseRowCellStyle(RowCellStyleEventArgs e)
        {
            if (RowCellStyle != null)
                RowCellStyle(this, e);
        }

        // A right click on a column header: ShowGridMenu fills the menu, then the grid shows it.
        internal GridViewMenu RaiseShowColumnMenu(GridColumn column)
        {
            GridViewColumnMenu menu = new GridViewColumnMenu(column);
            GridMenuEventArgs e = new GridMenuEventArgs(GridMenuType.Column, menu);
            if (ShowGridMenu != null)
                ShowGridMenu(this, e);
            return menu;
        }
    }
}
