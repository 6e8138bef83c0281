// Stand-in for DevExpress.XtraEditors.Controls.TextEditStyles (the combo's text-edit style). The editors area
// declares the same enum: keep one of the two when merging.
namespace DevExpress.XtraEditors.Controls
{
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
}
