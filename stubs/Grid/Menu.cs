// Stand-in for DevExpress.Utils.Menu (DXMenuItem, DXSubMenuItem, DXMenuCheckItem) and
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
}

namespace DevExpress.XtraGrid.Menu
{
    using DevExpress.Utils.Menu;
    using DevExpress.XtraGrid.Columns;

    public class GridViewMenu : DXSubMenuItem
    {
    }

    public class GridViewColumnMenu : GridViewMenu
    {
        public GridViewColumnMenu(GridColumn column)
        {
            Column = column;
        }

        public GridColumn Column { get; private set; }
    }
}
