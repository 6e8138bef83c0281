// Stand-in for DevExpress.XtraEditors (basic controls: XtraForm, XtraUserControl, PanelControl, SplitterControl,
// LabelControl, GroupControl, SimpleButton, ListBoxControl) and DevExpress.XtraEditors.Controls (TextEditStyles):
// each a plain Windows Forms control of the same kind.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BorderStyles = DevExpress.XtraEditors.Controls.BorderStyles;

namespace DevExpress.XtraEditors.Controls
{
    public enum TextEditStyles { Standard, DisableTextEditor }
}

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public class XtraUserControl : UserControl
    {
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles borderStyle = BorderStyles.Default;

        public PanelControl()
        {
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = EditorsAppearance.ToWinForms(value);
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SplitterControl : Splitter
    {
    }

    public class SimpleButton : Button
    {
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LabelControl : Label
    {
        private readonly DevExpress.Utils.AppearanceObject appearance = new DevExpress.Utils.AppearanceObject();

        public LabelControl()
        {
            AutoSize = true;
        }

        public DevExpress.Utils.AppearanceObject Appearance { get { return appearance; } }

        /// <summary>
        /// Appearance is copied to the label only when its parent changes or its handle is created,
        /// so later changes to it show only at the next of these; a DevExpress label repaints as
        /// soon as its appearance changes.
        /// </summary>
        protected override void OnParentChanged(System.EventArgs e)
        {
            EditorsAppearance.Apply(appearance, this);
            base.OnParentChanged(e);
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            EditorsAppearance.Apply(appearance, this);
            base.OnHandleCreated(e);
        }
    }

    /// <summary>A ListBox that selects its first item when it is shown with items and nothing selected.</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        private BorderStyles borderStyle = BorderStyles.Default;

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = EditorsAppearance.ToWinForms(value);
            }
        }

        /// <summary>Horizontal scroll offset (kept as set).</summary>
        public int LeftCoord { get; set; }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            if (SelectedIndex < 0 && Items.Count > 0)
            {
                SelectedIndex = 0;
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Applies the plain appearance holders to Windows Forms controls.</summary>
    internal static class EditorsAppearance
    {
        /// <summary>
        /// Only NoBorder and Style3D get their own Windows Forms border; every other style, Default
        /// included, becomes a single line, while the DevExpress controls paint each style in its
        /// own way.
        /// </summary>
        internal static System.Windows.Forms.BorderStyle ToWinForms(BorderStyles style)
        {
            switch (style)
            {
                case BorderStyles.NoBorder:
                    return System.Windows.Forms.BorderStyle.None;
                case BorderStyles.Style3D:
                    return System.Windows.Forms.BorderStyle.Fixed3D;
                default:
                    return System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        internal static void Apply(DevExpress.Utils.AppearanceObject a, Control c)
        {
            if (a.Options.UseFont || (a.Font != null && !a.Font.Equals(Control.DefaultFont)))
            {
                c.Font = a.Font;
            }
            if (!a.ForeColor.IsEmpty)
            {
                c.ForeColor = a.ForeColor;
            }
            if (!a.BackColor.IsEmpty)
            {
                c.BackColor = a.BackColor;
            }
            Label label = c as Label;
            if (label != null && a.Options.UseTextOptions)
            {
                label.TextAlign = ToContentAlignment(a.TextOptions.HAlignment, a.TextOptions.VAlignment);
            }
        }

        private static ContentAlignment ToContentAlignment(DevExpress.Utils.HorzAlignment h, DevExpress.Utils.VertAlignment v)
        {
            int col = h == DevExpress.Utils.HorzAlignment.Center ? 1 : (h == DevExpress.Utils.HorzAlignment.Far ? 2 : 0);
            int row = v == DevExpress.Utils.VertAlignment.Top ? 0 : (v == DevExpress.Utils.VertAlignment.Bottom ? 2 : 1);
            ContentAlignment[] all =
            {
                ContentAlignment.TopLeft, ContentAlignment.TopCenter, ContentAlignment.TopRight,
                ContentAlignment.MiddleLeft, ContentAlignment.MiddleCenter, ContentAlignment.MiddleRight,
                ContentAlignment.BottomLeft, ContentAlignment.BottomCenter, ContentAlignment.BottomRight
            };
            return all[row * 3 + col];
        }
    }
}
