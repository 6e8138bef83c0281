// Stand-in for DevExpress.XtraEditors.Repository (the Properties objects of TextEdit and ComboBoxEdit):
// plain holders bound to the Windows Forms editor inside the edit.
using System.ComponentModel;
using System.Windows.Forms;
using TextEditStyles = DevExpress.XtraEditors.Controls.TextEditStyles;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Properties of a TextEdit: its appearance, applied to the inner editor when the edit is created.</summary>
    public class RepositoryItemTextEdit : ISupportInitialize
    {
        private readonly DevExpress.Utils.AppearanceObject appearance = new DevExpress.Utils.AppearanceObject();

        public DevExpress.Utils.AppearanceObject Appearance { get { return appearance; } }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Properties of a ComboBoxEdit: the items and the text edit style of its ComboBox.</summary>
    public class RepositoryItemComboBoxEdit : RepositoryItemTextEdit
    {
        private readonly ComboBox comboBox;
        private TextEditStyles textEditStyle = TextEditStyles.Standard;

        public RepositoryItemComboBoxEdit(ComboBox comboBox)
        {
            this.comboBox = comboBox;
        }

        public ComboBox.ObjectCollection Items { get { return comboBox.Items; } }

        public TextEditStyles TextEditStyle
        {
            get { return textEditStyle; }
            set
            {
                textEditStyle = value;
                comboBox.DropDownStyle = value == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            }
        }
    }
}
