// Stand-in for DevExpress.XtraGrid.Views.BandedGrid (BandedGridView, GridBand, BandedGridColumn): a GridView
// whose shown columns are those of its visible bands, in band order; headers show "Band / Column".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridColumn : GridColumn
    {
        public GridBand OwnerBand { get; internal set; }
    }

    /// <summary>
    /// Bands in this stub hold columns only; DevExpress bands can also hold child bands through
    /// their Children collection.
    /// </summary>
    public class GridBand
    {
        private string caption = "";
        private bool visible = true;

        public GridBand()
        {
            Columns = new GridBandColumnCollection(this);
        }

        public string Name { get; set; } = "";
        public int VisibleIndex { get; set; }
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public GridBandColumnCollection Columns { get; private set; }
        public BandedGridView View { get; internal set; }

        public string Caption
        {
            get { return caption; }
            set { caption = value; Changed(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Changed(); }
        }

        internal void Changed()
        {
            if (View != null)
                View.LayoutChanged();
        }
    }

    public class GridBandColumnCollection : IEnumerable<BandedGridColumn>
    {
        private readonly List<BandedGridColumn> list = new List<BandedGridColumn>();
        private readonly GridBand band;

        public GridBandColumnCollection(GridBand band)
        {
            this.band = band;
        }

        public void Add(BandedGridColumn column)
        {
            if (column.OwnerBand != null)
                column.OwnerBand.Columns.list.Remove(column);
            column.OwnerBand = band;
            list.Add(column);
            band.Changed();
        }

        public int IndexOf(BandedGridColumn column) { return list.IndexOf(column); }

        public IEnumerator<BandedGridColumn> GetEnumerator() { return list.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public class GridBandCollection : IEnumerable<GridBand>
    {
        private readonly List<GridBand> list = new List<GridBand>();
        private readonly BandedGridView view;

        public GridBandCollection(BandedGridView view)
        {
            this.view = view;
        }

        public int Count { get { return list.Count; } }

        public GridBand Add(GridBand band)
        {
            band.View = view;
            list.Add(band);
            view.LayoutChanged();
            return band;
        }

        public void AddRange(GridBand[] bands)
        {
            foreach (GridBand band in bands)
            {
                band.View = view;
                list.Add(band);
            }
            view.LayoutChanged();
        }

        public void Clear()
        {
            foreach (GridBand band in list)
                band.View = null;
            list.Clear();
            view.LayoutChanged();
        }

        public IEnumerator<GridBand> GetEnumerator() { return list.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public class BandedGridView : GridView
    {
        public BandedGridView()
        {
            Bands = new GridBandCollection(this);
        }

        public GridBandCollection Bands { get; private set; }

        internal override GridColumn CreateColumn()
        {
            return new BandedGridColumn();
        }

        // Without bands all visible columns show; with bands, the visible columns of the visible bands.
        internal override List<GridColumn> GetShownColumns()
        {
            if (Bands.Count == 0)
                return base.GetShownColumns();
            List<GridColumn> shown = new List<GridColumn>();
            foreach (GridBand band in Bands)
            {
                if (!band.Visible)
                    continue;
                shown.AddRange(band.Columns.Where(c => c.Visible && Columns.Contains(c))
                    .OrderBy(c => c.VisibleIndex).ThenBy(c => band.Columns.IndexOf(c)).Cast<GridColumn>());
            }
            return shown;
        }

        /// <summary>
        /// The band caption is put in front of each column header text; DevExpress draws band
        /// headers as their own row above the column headers.
        /// </summary>
        internal override string GetHeaderText(GridColumn column)
        {
            string text = base.GetHeaderText(column);
            BandedGridColumn banded = column as BandedGridColumn;
            if (banded != null && banded.OwnerBand != null && !String.IsNullOrEmpty(banded.OwnerBand.Caption))
                text = banded.OwnerBand.Caption + " / " + text;
            return text;
        }
    }
}
