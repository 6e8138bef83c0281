// Stand-in for DevExpress XtraBars links (BarItemLink, LinkPersistInfo, LinksInfo, BarItemLinkCollection):
// a bar or a sub menu keeps its links in LinksPersistInfo order and shows them as ToolStrip items.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// Only the PaintStyle flag exists in this stub, and BarItemLink.PaintStyle is the only place a
    /// user define is read; the library's flags cover other link settings too.
    /// </summary>
    [Flags]
    public enum BarLinkUserDefines { PaintStyle = 4 }

    public class LinkPersistInfo
    {
        private bool beginGroup;

        public LinkPersistInfo(BarItem item) : this(item, false)
        {
        }

        public LinkPersistInfo(BarItem item, bool beginGroup)
        {
            Item = item;
            this.beginGroup = beginGroup;
        }

        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, BarItemPaintStyle paintStyle) : this(item, false)
        {
            UserDefine = userDefine;
            PaintStyle = paintStyle;
        }

        public BarItem Item { get; private set; }
        public BarLinkUserDefines UserDefine { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }

        // The link made by the bar or sub menu this info was added to.
        public BarItemLink Link { get; internal set; }

        public bool BeginGroup
        {
            get { return beginGroup; }
            set
            {
                beginGroup = value;
                if (Link != null)
                    Link.Host.Sync(Link.Host.Rebuild);
            }
        }
    }

    public class BarItemLink : IDisposable
    {
        private ToolStripItem toolItem;

        internal BarItemLink(BarItem item, LinkHost host, LinkPersistInfo info)
        {
            Item = item;
            Host = host;
            Info = info;
        }

        public BarItem Item { get; private set; }
        internal LinkHost Host { get; private set; }
        internal LinkPersistInfo Info { get; private set; }
        internal ToolStripSeparator Separator { get; private set; }

        internal ToolStripItem ToolItem
        {
            get
            {
                if (toolItem == null)
                {
                    toolItem = Item.CreateToolItem(this, Host.IsMenu);
                    toolItem.Click += delegate { Item.PerformClick(); };
                    Separator = new ToolStripSeparator();
                }
                return toolItem;
            }
        }

        internal BarItemPaintStyle PaintStyle
        {
            get
            {
                if ((Info.UserDefine & BarLinkUserDefines.PaintStyle) != 0)
                    return Info.PaintStyle;
                return Item.PaintStyle;
            }
        }

        // Shows the item's current state (UI thread).
        internal void Refresh()
        {
            ToolStripItem t = ToolItem;
            Item.ApplyTo(t, this);
            Separator.Available = t.Available;
            Separator.Alignment = t.Alignment;
        }

        public void Dispose()
        {
            Host.Sync(delegate
            {
                if (Host.Infos.Contains(Info))
                    Host.Infos.Remove(Info);
                Item.Links.Remove(this);
                if (toolItem != null)
                {
                    toolItem.Dispose();
                    Separator.Dispose();
                }
            });
        }
    }

    // The links of a bar or a sub menu, in order: each added info gets its link.
    public class LinksInfo : Collection<LinkPersistInfo>
    {
        private readonly LinkHost host;

        internal LinksInfo(LinkHost host)
        {
            this.host = host;
        }

        public void AddRange(LinkPersistInfo[] infos)
        {
            foreach (LinkPersistInfo info in infos)
                Add(info);
        }

        protected override void InsertItem(int index, LinkPersistInfo info)
        {
            host.Sync(delegate
            {
                base.InsertItem(index, info);
                if (info.Link == null)
                {
                    info.Link = new BarItemLink(info.Item, host, info);
                    info.Item.Links.Add(info.Link);
                }
                host.Rebuild();
            });
        }

        protected override void RemoveItem(int index)
        {
            host.Sync(delegate
            {
                base.RemoveItem(index);
                host.Rebuild();
            });
        }
    }

    // The links seen through LinksPersistInfo: the same order and indexes.
    public class BarItemLinkCollection
    {
        private readonly LinkHost host;

        internal BarItemLinkCollection(LinkHost host)
        {
            this.host = host;
        }

        public int Count
        {
            get { return host.Infos.Count; }
        }

        public int IndexOf(BarItemLink link)
        {
            for (int i = 0; i < host.Infos.Count; i++)
            {
                if (host.Infos[i].Link == link)
                    return i;
            }
            return -1;
        }

        public BarItemLink Insert(int index, BarItem item)
        {
            LinkPersistInfo info = new LinkPersistInfo(item);
            host.Infos.Insert(index, info);
            return info.Link;
        }

        // Puts the item before the given link (at the end when the link is not here).
        public BarItemLink Insert(BarItemLink beforeLink, BarItem item)
        {
            int index = IndexOf(beforeLink);
            return Insert(index < 0 ? Count : index, item);
        }
    }

    // What a bar and a sub menu share: the links and the ToolStrip (or drop-down) that shows them.
    internal class LinkHost
    {
        private readonly Func<BarManager> manager;

        internal LinkHost(ToolStrip strip, bool isMenu, Func<BarManager> manager)
        {
            Strip = strip;
            IsMenu = isMenu;
            this.manager = manager;
            Infos = new LinksInfo(this);
            Links = new BarItemLinkCollection(this);
        }

        internal ToolStrip Strip { get; private set; }
        internal bool IsMenu { get; private set; }
        internal LinksInfo Infos { get; private set; }
        internal BarItemLinkCollection Links { get; private set; }

        internal BarManager Manager
        {
            get { return manager(); }
        }

        internal void Sync(MethodInvoker action)
        {
            BarManager m = Manager;
            if (m != null)
                m.Sync(action);
            else
                action();
        }

        // Fills the ToolStrip from the links: left ones in order, right-aligned ones pushed to the right.
        internal void Rebuild()
        {
            Strip.SuspendLayout();
            Strip.Items.Clear();
            List<ToolStripItem> right = new List<ToolStripItem>();
            for (int i = 0; i < Infos.Count; i++)
            {
                BarItemLink link = Infos[i].Link;
                link.Refresh();
                bool separator = Infos[i].BeginGroup && i > 0;
                if (!IsMenu && link.Item.Alignment == BarItemLinkAlignment.Right)
                {
                    // right-aligned items are laid out from the right edge: add them reversed
                    right.Insert(0, link.ToolItem);
                    if (separator)
                        right.Insert(1, link.Separator);
                }
                else
                {
                    if (separator)
                        Strip.Items.Add(link.Separator);
                    Strip.Items.Add(link.ToolItem);
                }
            }
            foreach (ToolStripItem t in right)
                Strip.Items.Add(t);
            Strip.ResumeLayout();
        }
    }
}
