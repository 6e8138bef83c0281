// Stand-in for DevExpress (DevExpress.Utils, DevExpress.XtraEditors.Controls): the appearance holders
// and enums that the grid, bars and editors stand-ins share. Plain holders, applied by the controls.
using System.Drawing;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum DefaultBoolean { True, False, Default }

    public partial class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
    }

    public partial class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public partial class AppearanceObject
    {
        public Color ForeColor { get; set; } = Color.Empty;
        public Color BackColor { get; set; } = Color.Empty;
        private Font font = System.Windows.Forms.Control.DefaultFont;

        // Set by the owner that shows this appearance (grid view rows, column headers): a new font is shown at once.
        internal System.Action FontChanged;

        public Font Font
        {
            get { return font; }
            set { font = value; if (FontChanged != null) FontChanged(); }
        }
        public TextOptions TextOptions { get; } = new TextOptions();
        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public void Assign(AppearanceObject source)
        {
            ForeColor = source.ForeColor;
            BackColor = source.BackColor;
            Font = source.Font;
            TextOptions.HAlignment = source.TextOptions.HAlignment;
            TextOptions.VAlignment = source.TextOptions.VAlignment;
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
}
