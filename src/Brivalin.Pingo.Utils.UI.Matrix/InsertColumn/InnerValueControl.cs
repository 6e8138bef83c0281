/*
 * Pairs a label with the combo box that picks one matrix field as an operation argument, so the
 * insert-column dialog can place, enable and dispose each argument row as a unit.
 */
using DevExpress.XtraEditors;

namespace Brivalin.Pingo.Utils.UI.Matrix.InsertColumn
{
    public class InnerValueControl
    {
        private LabelControl label;
        private System.Windows.Forms.ComboBox comboBox;

        public LabelControl Label
        {
            get { return label; }
            set { label = value; }
        }
        public System.Windows.Forms.ComboBox ComboBox
        {
            get { return comboBox; }
            set { comboBox = value; }
        }
        /// <summary>
        /// Leaves both controls null; CreateValueControl assigns them right after.
        /// </summary>
        public InnerValueControl() { }
        public InnerValueControl(LabelControl lc, System.Windows.Forms.ComboBox cb)
        {
            this.label = lc;
            this.comboBox = cb;
        }
    }
}
