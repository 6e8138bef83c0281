// Stand-in for DevExpress.Utils.Menu (DXMenuItem, DXSubMenuItem, DXMenuCheckItem, DXPopupMenu) and
// DevExpress.XtraGrid.Menu (GridViewMenu, GridViewColumnMenu): plain menu holders that the GridControl
// shows as a ContextMenuStrip.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public string Caption { get; set; } = "";
        public bool BeginGroup { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }

        public event EventHandler Click;

        internal virtual void PerformClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    public class DXMenuCheckItem : DXMenuItem
    {
        public bool Checked { get; set; }

        internal override void PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
        }
    }

    public class DXMenuItemCollection : Collection<DXMenuItem>
    {
    }

    public class DXSubMenuItem : DXMenuItem
    {
        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();
    }

    public class DXPopupMenu : DXSubMenuItem
    {
    }
}

namespace DevExpress.XtraGrid.Menu
{
    using DevExpress.Utils.Menu;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Grid;

    public class GridViewMenu : DXPopupMenu
    {
        public GridViewMenu(GridView view)
        {
            View = view;
        }

        public GridView View { get; private set; }
    }

    public class GridViewColumnMenu : GridViewMenu
    {
        public GridViewColumnMenu(GridView view, GridColumn column) : base(view)
        {
            Column = column;
        }

        public GridColumn Column { get; private set; }
    }
}
