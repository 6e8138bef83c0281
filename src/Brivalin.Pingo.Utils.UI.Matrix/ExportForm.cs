/*
 * A small fixed wait window filled by a centred "Exporting..." label. It opens in the middle of
 * the screen, stays above other windows, and has no close box and no taskbar button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Brivalin.Pingo.Utils.UI.Matrix
{
    /// <summary>
    /// The wait form shown while the grid is exported (Matrix.StartExport).
    /// </summary>
    public class ExportForm : DevExpress.XtraEditors.XtraForm
    {
        public ExportForm()
        {
            DevExpress.XtraEditors.LabelControl label = new DevExpress.XtraEditors.LabelControl();
            // AutoSize is off so that the docked label stretches over the whole 200×60 client
            // area, which lets MiddleCenter place the text in the middle of the window.
            label.AutoSize = false;
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Text = "Exporting...";
            Controls.Add(label);
            ClientSize = new Size(200, 60);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Text = "Export";
        }
    }
}
