// Stand-in for DevExpress XtraBars (BarManager, Bar, BarDockControl, links): a plain Windows Forms version.
// Each Bar is a ToolStrip shown in the BarDockControl docked on its side; its links follow LinksPersistInfo.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// Only Top exists in this stub; the library's BarDockStyle also has the other sides, None and
    /// Standalone.
    /// </summary>
    public enum BarDockStyle { Top }

    public class BarManager : Component, ISupportInitialize
    {
        private DevExpress.Utils.ImageCollection images;

        public BarManager(IContainer container)
        {
            Bars = new Bars(this);
            DockControls = new BarDockControls(this);
            Items = new BarManagerItems(this);
            container.Add(this);
        }

        public Bars Bars { get; private set; }
        public BarDockControls DockControls { get; private set; }
        public BarManagerItems Items { get; private set; }
        public Control Form { get; set; }
        public int MaxItemId { get; set; }

        public DevExpress.Utils.ImageCollection Images
        {
            get { return images; }
            set
            {
                if (images != null)
                    images.Images.Changed -= Images_Changed;
                images = value;
                if (images != null)
                    images.Images.Changed += Images_Changed;
                RefreshBars();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            LayoutBars();
        }

        private void Images_Changed(object sender, EventArgs e)
        {
            RefreshBars();
        }

        private void RefreshBars()
        {
            foreach (Bar bar in Bars)
                bar.Host.Rebuild();
        }

        // Runs a change of the toolbar on the thread of the form once it has a handle.
        internal void Sync(MethodInvoker action)
        {
            Control c = Form;
            if (c != null && c.IsHandleCreated && c.InvokeRequired)
                c.Invoke(action);
            else
                action();
        }

        // Puts each bar's ToolStrip into the dock control at the top (the only side the bars use).
        internal void LayoutBars()
        {
            foreach (Bar bar in Bars)
            {
                // Every bar goes to the first top dock control, in Bars order, whatever its
                // DockStyle, DockRow and DockCol hold, while the library places bars by those
                // properties.
                BarDockControl dock = TopDockControl();
                if (dock != null && bar.Strip.Parent != dock)
                {
                    dock.Controls.Add(bar.Strip);
                    dock.UpdateSize();
                }
            }
        }

        private BarDockControl TopDockControl()
        {
            foreach (BarDockControl c in DockControls)
            {
                if (c.Dock == DockStyle.Top)
                    return c;
            }
            return null;
        }
    }

    public class Bars : Collection<Bar>
    {
        private readonly BarManager manager;

        internal Bars(BarManager manager)
        {
            this.manager = manager;
        }

        public void AddRange(Bar[] bars)
        {
            foreach (Bar b in bars)
                Add(b);
        }

        protected override void InsertItem(int index, Bar item)
        {
            base.InsertItem(index, item);
            item.Manager = manager;
            manager.LayoutBars();
        }
    }

    public class BarDockControls : Collection<BarDockControl>
    {
        private readonly BarManager manager;

        internal BarDockControls(BarManager manager)
        {
            this.manager = manager;
        }

        protected override void InsertItem(int index, BarDockControl item)
        {
            base.InsertItem(index, item);
            item.Manager = manager;
        }
    }

    public class BarManagerItems : Collection<BarItem>
    {
        private readonly BarManager manager;

        internal BarManagerItems(BarManager manager)
        {
            this.manager = manager;
        }

        public void AddRange(BarItem[] items)
        {
            foreach (BarItem b in items)
                Add(b);
        }

        protected override void InsertItem(int index, BarItem item)
        {
            base.InsertItem(index, item);
            item.Manager = manager;
        }

        protected override void RemoveItem(int index)
        {
            this[index].Manager = null;
            base.RemoveItem(index);
        }
    }

    // The control docked on a side of the form that holds the bars of that side.
    public class BarDockControl : Control
    {
        private BarManager manager;

        public BarManager Manager
        {
            get { return manager; }
            set
            {
                manager = value;
                if (manager != null)
                {
                    if (!manager.DockControls.Contains(this))
                        manager.DockControls.Add(this);
                    manager.LayoutBars();
                }
            }
        }

        // A top or bottom dock control is as high as its shown bars.
        internal void UpdateSize()
        {
            if (Dock != DockStyle.Top && Dock != DockStyle.Bottom)
                return;
            int h = 0;
            foreach (Control c in Controls)
            {
                Bar bar = c.Tag as Bar;
                if (bar != null && bar.Visible)
                    h += c.Height;
            }
            Height = h;
        }
    }

    /// <summary>
    /// These options are only stored in this stub and nothing reads them, while in the library they
    /// change how the bar looks and behaves.
    /// </summary>
    public class OptionsBar
    {
        public bool AllowQuickCustomization { get; set; }
        public bool DisableClose { get; set; }
        public bool DisableCustomization { get; set; }
        public bool DrawDragBorder { get; set; }
        public bool UseWholeRow { get; set; }
    }

    public class Bar : Component
    {
        private bool visible = true;

        public Bar()
        {
            Strip = new ToolStrip();
            Strip.GripStyle = ToolStripGripStyle.Hidden;
            Strip.Dock = System.Windows.Forms.DockStyle.Top;
            Strip.Tag = this;
            Strip.SizeChanged += Strip_SizeChanged;
            Host = new LinkHost(Strip, false, () => Manager);
            OptionsBar = new OptionsBar();
        }

        internal ToolStrip Strip { get; private set; }
        internal LinkHost Host { get; private set; }
        public BarManager Manager { get; internal set; }

        public string BarName { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public OptionsBar OptionsBar { get; private set; }

        public LinksInfo LinksPersistInfo
        {
            get { return Host.Infos; }
        }

        public BarItemLinkCollection ItemLinks
        {
            get { return Host.Links; }
        }

        public string Text
        {
            get { return Strip.Text; }
            set { Strip.Text = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                Host.Sync(delegate
                {
                    Strip.Visible = value;
                    BarDockControl dock = Strip.Parent as BarDockControl;
                    if (dock != null)
                        dock.UpdateSize();
                });
            }
        }

        public BarItemLink InsertItem(BarItemLink beforeLink, BarItem item)
        {
            return Host.Links.Insert(beforeLink, item);
        }

        private void Strip_SizeChanged(object sender, EventArgs e)
        {
            BarDockControl dock = Strip.Parent as BarDockControl;
            if (dock != null)
                dock.UpdateSize();
        }
    }
}
