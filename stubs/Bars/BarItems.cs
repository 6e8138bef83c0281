// Stand-in for DevExpress XtraBars items (BarItem, BarButtonItem, BarStaticItem, BarCheckItem, BarSubItem,
// BarEditItem) and their options: each link of an item is a ToolStrip item that follows the item's properties.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// Only Always and Never exist in this stub; the library's BarItemVisibility also has
    /// OnlyInRuntime and OnlyInCustomizing.
    /// </summary>
    public enum BarItemVisibility { Always, Never }
    /// <summary>
    /// This stub has only Default and Right; the library's link alignment also has Left.
    /// </summary>
    public enum BarItemLinkAlignment { Default, Right }
    public enum BarItemPaintStyle { Standard, Caption, CaptionGlyph }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; private set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItemAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Disabled { get; } = new AppearanceObject();
    }

    /// <summary>
    /// Only an image index is kept in this stub; the library's image options also hold directly
    /// assigned images.
    /// </summary>
    public class BarItemImageOptions
    {
        private readonly BarItem owner;
        private int imageIndex = -1;

        internal BarItemImageOptions(BarItem owner)
        {
            this.owner = owner;
        }

        public int ImageIndex
        {
            get { return imageIndex; }
            set
            {
                imageIndex = value;
                owner.Changed();
            }
        }
    }

    public class BarItem : Component
    {
        private string caption = "";
        private bool enabled = true;
        private BarItemVisibility visibility = BarItemVisibility.Always;
        private BarItemLinkAlignment alignment = BarItemLinkAlignment.Default;
        private BarItemPaintStyle paintStyle = BarItemPaintStyle.Standard;

        public BarItem()
        {
            Links = new List<BarItemLink>();
            ImageOptions = new BarItemImageOptions(this);
            ItemAppearance = new BarItemAppearances();
            Appearance = new AppearanceObject();
        }

        public event ItemClickEventHandler ItemClick;

        internal List<BarItemLink> Links { get; private set; }
        public BarManager Manager { get; internal set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public BarItemImageOptions ImageOptions { get; private set; }
        public BarItemAppearances ItemAppearance { get; private set; }
        public AppearanceObject Appearance { get; private set; }

        public string Caption
        {
            get { return caption; }
            set { caption = value; Changed(); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; Changed(); }
        }

        public BarItemVisibility Visibility
        {
            get { return visibility; }
            set { visibility = value; Changed(); }
        }

        public BarItemPaintStyle PaintStyle
        {
            get { return paintStyle; }
            set { paintStyle = value; Changed(); }
        }

        public int ImageIndex
        {
            get { return ImageOptions.ImageIndex; }
            set { ImageOptions.ImageIndex = value; }
        }

        public BarItemLinkAlignment Alignment
        {
            get { return alignment; }
            set
            {
                alignment = value;
                foreach (BarItemLink link in Links.ToArray())
                    link.Host.Sync(link.Host.Rebuild);
            }
        }

        // Shows a changed property in every link, on the form's thread.
        internal void Changed()
        {
            foreach (BarItemLink link in Links.ToArray())
                link.Host.Sync(link.Refresh);
        }

        internal virtual ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
        {
            if (inMenu)
                return new ToolStripMenuItem();
            return new ToolStripButton();
        }

        internal virtual void ApplyTo(ToolStripItem t, BarItemLink link)
        {
            t.Text = Caption;
            t.Enabled = Enabled;
            t.Available = Visibility != BarItemVisibility.Never;
            t.Alignment = Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;

            Image image = null;
            BarManager m = link.Host.Manager;
            if (m != null && m.Images != null && ImageIndex >= 0 && ImageIndex < m.Images.Images.Count)
                image = m.Images.Images[ImageIndex];
            t.Image = image;
            if (image == null || link.PaintStyle == BarItemPaintStyle.Caption)
                t.DisplayStyle = ToolStripItemDisplayStyle.Text;
            else
                t.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;

            Color fore = Color.Empty;
            if (!Enabled && !ItemAppearance.Disabled.ForeColor.IsEmpty)
                fore = ItemAppearance.Disabled.ForeColor;
            else if (!Appearance.ForeColor.IsEmpty)
                fore = Appearance.ForeColor;
            else if (!ItemAppearance.Normal.ForeColor.IsEmpty)
                fore = ItemAppearance.Normal.ForeColor;
            t.ForeColor = fore;

            if (Appearance.Options.UseFont)
                t.Font = Appearance.Font;
            else if (ItemAppearance.Normal.Options.UseFont)
                t.Font = ItemAppearance.Normal.Font;
        }

        internal virtual void PerformClick()
        {
            if (!Enabled)
                return;
            ItemClickEventHandler h = ItemClick;
            if (h != null)
                h(this, new ItemClickEventArgs(this));
        }

        // Takes the item's links out of their bars and the item out of its manager.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (BarItemLink link in Links.ToArray())
                    link.Dispose();
                if (Manager != null)
                    Manager.Items.Remove(this);
            }
            base.Dispose(disposing);
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarStaticItem : BarItem
    {
        /// <summary>
        /// Border is only stored in this stub, since no ApplyTo reads it, while the library draws
        /// the chosen border around a static item.
        /// </summary>
        public BorderStyles Border { get; set; }

        internal override ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
        {
            if (inMenu)
                return new ToolStripMenuItem();
            return new ToolStripLabel();
        }

        internal override void ApplyTo(ToolStripItem t, BarItemLink link)
        {
            base.ApplyTo(t, link);
            // a label does nothing: a disabled one shows in its Disabled colour when it has one
            if (t is ToolStripLabel && !Enabled && !ItemAppearance.Disabled.ForeColor.IsEmpty)
                t.Enabled = true;
        }
    }

    public class BarCheckItem : BarItem
    {
        private bool isChecked;

        public bool Checked
        {
            get { return isChecked; }
            set { isChecked = value; Changed(); }
        }

        internal override void ApplyTo(ToolStripItem t, BarItemLink link)
        {
            base.ApplyTo(t, link);
            ToolStripButton b = t as ToolStripButton;
            if (b != null)
                b.Checked = Checked;
            ToolStripMenuItem m = t as ToolStripMenuItem;
            if (m != null)
                m.Checked = Checked;
        }

        // A click toggles Checked, then raises ItemClick.
        internal override void PerformClick()
        {
            if (!Enabled)
                return;
            Checked = !Checked;
            base.PerformClick();
        }
    }

    // A drop-down of its own links.
    public class BarSubItem : BarItem
    {
        private readonly ToolStripDropDownMenu menu;

        public BarSubItem()
        {
            menu = new ToolStripDropDownMenu();
            Host = new LinkHost(menu, true, OwnerManager);
        }

        internal LinkHost Host { get; private set; }

        public LinksInfo LinksPersistInfo
        {
            get { return Host.Infos; }
        }

        public BarItemLinkCollection ItemLinks
        {
            get { return Host.Links; }
        }

        private BarManager OwnerManager()
        {
            if (Manager != null)
                return Manager;
            foreach (BarItemLink link in Links)
            {
                if (link.Host.Manager != null)
                    return link.Host.Manager;
            }
            return null;
        }

        internal override ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
        {
            ToolStripDropDownItem t;
            if (inMenu)
                t = new ToolStripMenuItem();
            else
                t = new ToolStripDropDownButton();
            t.DropDown = menu;
            return t;
        }

        internal override void PerformClick()
        {
        }
    }

    // An editor in the bar: a combo (RepositoryItemComboBox) whose text is EditValue.
    public class BarEditItem : BarItem
    {
        private RepositoryItem edit;
        private object editValue;
        private int width;
        private bool filling;

        public event EventHandler EditValueChanged;

        public RepositoryItem Edit
        {
            get { return edit; }
            set
            {
                if (edit != null)
                    edit.Changed -= Edit_Changed;
                edit = value;
                if (edit != null)
                    edit.Changed += Edit_Changed;
                Changed();
            }
        }

        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value))
                    return;
                editValue = value;
                Changed();
                EventHandler h = EditValueChanged;
                if (h != null)
                    h(this, EventArgs.Empty);
            }
        }

        public int Width
        {
            get { return width; }
            set { width = value; Changed(); }
        }

        private void Edit_Changed(object sender, EventArgs e)
        {
            Changed();
        }

        /// <summary>
        /// This stub always builds a combo box, whatever Edit holds, while the library builds the
        /// editor of the assigned repository item; here only a RepositoryItemComboBox has its items
        /// and text style copied, in ApplyTo.
        /// </summary>
        internal override ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
        {
            ToolStripComboBox combo = new ToolStripComboBox();
            combo.SelectedIndexChanged += Combo_Changed;
            combo.TextChanged += Combo_Changed;
            return combo;
        }

        private void Combo_Changed(object sender, EventArgs e)
        {
            if (filling)
                return;
            ToolStripComboBox combo = (ToolStripComboBox)sender;
            EditValue = combo.SelectedItem != null ? combo.SelectedItem : combo.Text;
        }

        internal override void ApplyTo(ToolStripItem t, BarItemLink link)
        {
            ToolStripComboBox combo = t as ToolStripComboBox;
            if (combo == null)
            {
                base.ApplyTo(t, link);
                return;
            }
            filling = true;
            try
            {
                combo.Enabled = Enabled;
                combo.Available = Visibility != BarItemVisibility.Never;
                combo.Alignment = Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
                if (Width > 0)
                    combo.Width = Width;
                RepositoryItemComboBox repository = Edit as RepositoryItemComboBox;
                if (repository != null)
                {
                    combo.DropDownStyle = repository.TextEditStyle == TextEditStyles.Standard
                        ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                    if (!SameItems(combo, repository.Items))
                    {
                        combo.Items.Clear();
                        foreach (object o in repository.Items)
                            combo.Items.Add(o);
                    }
                }
                int index = EditValue == null ? -1 : combo.Items.IndexOf(EditValue);
                if (index >= 0)
                    combo.SelectedIndex = index;
                else if (combo.DropDownStyle == ComboBoxStyle.DropDownList)
                    combo.SelectedIndex = -1;
                else
                    combo.Text = EditValue == null ? "" : EditValue.ToString();
            }
            finally
            {
                filling = false;
            }
        }

        private static bool SameItems(ToolStripComboBox combo, ComboBoxItemCollection items)
        {
            if (combo.Items.Count != items.Count)
                return false;
            for (int i = 0; i < items.Count; i++)
            {
                if (!Equals(combo.Items[i], items[i]))
                    return false;
            }
            return true;
        }

        internal override void PerformClick()
        {
        }
    }
}
