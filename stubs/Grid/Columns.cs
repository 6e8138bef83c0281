// Stand-in for DevExpress.XtraGrid.Columns (GridColumn, GridColumnCollection, FixedStyle, FilterPopupMode,
// column options): plain holders; every change re-shows the owning view in its GridControl.
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// Only Value and Custom are defined, and Value is the default; DevExpress also has DisplayText
    /// and Default, and Default is its default.
    /// </summary>
    public enum ColumnSortMode { Value, Custom }
}

namespace DevExpress.XtraGrid.Columns
{
    public enum FixedStyle { None, Left, Right }

    /// <summary>
    /// Only List is defined in this stub; DevExpress has further modes, such as Default and
    /// CheckedList.
    /// </summary>
    public enum FilterPopupMode { List }

    public class OptionsColumn
    {
        public bool ShowInCustomizationForm { get; set; } = true;
        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;
    }

    public class OptionsColumnFilter
    {
        public FilterPopupMode FilterPopupMode { get; set; }
        public bool AllowFilter { get; set; } = true;
    }

    public class GridColumn
    {
        private string caption = "";
        private bool visible;
        private int visibleIndex = -1;
        private int width = 75;
        private FixedStyle fixedStyle = FixedStyle.None;
        private ColumnSortOrder sortOrder = ColumnSortOrder.None;
        private int groupIndex = -1;

        public string Name { get; set; } = "";
        public string FieldName { get; set; } = "";
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public ColumnSortMode SortMode { get; set; }
        public GridView View { get; internal set; }

        public GridColumn()
        {
            AppearanceHeader.FontChanged = Changed;
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; Changed(); }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (!value)
                    visibleIndex = -1;
                else if (visibleIndex < 0)
                    visibleIndex = View != null ? View.Columns.Count : 100000;
                Changed();
            }
        }

        public int VisibleIndex
        {
            get { return visibleIndex; }
            set
            {
                if (value < 0)
                {
                    visible = false;
                    visibleIndex = -1;
                }
                else
                {
                    visible = true;
                    if (View != null && !View.IsInitializing)
                    {
                        foreach (GridColumn other in View.Columns)
                        {
                            if (other != this && other.visibleIndex >= value)
                                other.visibleIndex++;
                        }
                    }
                    visibleIndex = value;
                }
                Changed();
            }
        }

        public int Width
        {
            get { return width; }
            set { width = value; Changed(); }
        }

        public FixedStyle Fixed
        {
            get { return fixedStyle; }
            set { fixedStyle = value; Changed(); }
        }

        public ColumnSortOrder SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; Changed(); }
        }

        public int GroupIndex
        {
            get { return groupIndex; }
            set { groupIndex = value; Changed(); }
        }

        public void Group()
        {
            if (View == null)
            {
                GroupIndex = 0;
                return;
            }
            int next = 0;
            foreach (GridColumn column in View.Columns)
            {
                if (column != this && column.groupIndex >= next)
                    next = column.groupIndex + 1;
            }
            GroupIndex = next;
            View.RaiseEndGrouping();
        }

        public void BestFit()
        {
            if (View != null)
                Width = View.CalcColumnBestWidth(this);
        }

        // Set by the grid itself (user resize, user reorder, re-numbering): no re-show.
        internal void SetWidthSilently(int value) { width = value; }
        internal void SetVisibleIndexSilently(int value) { visibleIndex = value; }
        internal void SetSortOrderSilently(ColumnSortOrder value) { sortOrder = value; }
        internal void SetGroupIndexSilently(int value) { groupIndex = value; }

        private void Changed()
        {
            if (View != null)
                View.LayoutChanged();
        }

        public override string ToString()
        {
            return Caption;
        }
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> list = new List<GridColumn>();
        private readonly GridView view;

        public GridColumnCollection(GridView view)
        {
            this.view = view;
        }

        public int Count { get { return list.Count; } }

        public GridColumn this[int index] { get { return list[index]; } }

        public GridColumn this[string fieldName] { get { return list.Find(c => c.FieldName == fieldName); } }

        public GridColumn Add()
        {
            GridColumn column = view.CreateColumn();
            Add(column);
            return column;
        }

        public void Add(GridColumn column)
        {
            column.View = view;
            list.Add(column);
            view.LayoutChanged();
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (GridColumn column in columns)
            {
                column.View = view;
                list.Add(column);
            }
            view.LayoutChanged();
        }

        public void Clear()
        {
            foreach (GridColumn column in list)
                column.View = null;
            list.Clear();
            view.LayoutChanged();
        }

        public int IndexOf(GridColumn column) { return list.IndexOf(column); }

        public bool Contains(GridColumn column) { return list.Contains(column); }

        public IEnumerator<GridColumn> GetEnumerator() { return list.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }
}
