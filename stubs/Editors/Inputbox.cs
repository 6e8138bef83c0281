// Stand-in for Brivalin.Pingo.Utils.UI.Inputbox (InputBox, MdtInputDateEx, CommonBoxEx, Constant.UISeting):
// the Pingo input controls, built on the XtraEditors stand-in edits.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Brivalin.Frame.Language;
using DevExpress.XtraEditors;

namespace Brivalin.Pingo.Utils.UI.Inputbox
{
    public enum InputType { Normal, AmountInput }

    public enum DataSourceStyleEnum { Items, DataSource }

    public static class Constant
    {
        public static class UISeting
        {
            public static Font DefFont = new Font("Tahoma", 9F);
        }
    }

    /// <summary>A text input; as AmountInput it takes a number, shows it with group separators
    /// and gives it in EditValue without them (e.g. "1234567.5").</summary>
    public class InputBox : TextEdit
    {
        public InputBox()
        {
            Editor.KeyPress += Editor_KeyPress;
            Editor.Leave += delegate { FormatAmount(); };
        }

        public InputType ValueType { get; set; }

        private void Editor_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (ValueType != InputType.AmountInput || char.IsControl(e.KeyChar))
            {
                return;
            }
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != '.' && e.KeyChar != '-' && e.KeyChar != ',')
            {
                e.Handled = true;
            }
        }

        private void FormatAmount()
        {
            if (ValueType != InputType.AmountInput)
            {
                return;
            }
            decimal d;
            string plain = Editor.Text.Replace(",", "").Trim();
            if (decimal.TryParse(plain, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
            {
                Editor.Text = d.ToString("#,##0.##########", CultureInfo.InvariantCulture);
            }
        }

        protected override void ShowEditValue(object value)
        {
            base.ShowEditValue(value);
            FormatAmount();
        }

        protected override object ReadEditor()
        {
            if (ValueType != InputType.AmountInput)
            {
                return Editor.Text;
            }
            return Editor.Text.Replace(",", "").Trim();
        }
    }

    /// <summary>A date input (DateTimePicker); EditValue is the date as text "yyyy-MM-dd".</summary>
    public class MdtInputDateEx : TextEdit
    {
        public const string DateFormat = "yyyy-MM-dd";

        public MdtInputDateEx()
        {
            Picker.ValueChanged += delegate { OnEditorChanged(); };
            OnEditorChanged();
        }

        private DateTimePicker Picker { get { return (DateTimePicker)Editor; } }

        public DateTime CurrentDate
        {
            get { return Picker.Value.Date; }
            set { Picker.Value = value.Date; }
        }

        public override object EditValue
        {
            get { return base.EditValue; }
            set
            {
                base.EditValue = value;
                OnEditorChanged();
            }
        }

        protected override Control CreateEditor()
        {
            DateTimePicker picker = new DateTimePicker();
            picker.Format = DateTimePickerFormat.Custom;
            picker.CustomFormat = DateFormat;
            return picker;
        }

        protected override void ShowEditValue(object value)
        {
            DateTime date;
            if (value is DateTime)
            {
                Picker.Value = ((DateTime)value).Date;
            }
            else if (value != null && (DateTime.TryParseExact(value.ToString().Trim(), new[] { DateFormat, "yyyyMMdd", "yyyy/MM/dd" },
                CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || DateTime.TryParse(value.ToString(), out date)))
            {
                Picker.Value = date.Date;
            }
        }

        protected override object ReadEditor()
        {
            return Picker.Value.ToString(DateFormat, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A combo showing the EN or CN column of its DataTable by the current language;
    /// EditValue is the Key column (ViewMember) of the picked row. Without a data source it is a plain combo.</summary>
    public class CommonBoxEx : ComboBoxEdit
    {
        private readonly List<object> keys = new List<object>();
        private LanguageEnum shownLanguage;

        public CommonBoxEx()
        {
            ComboBox.DropDown += delegate
            {
                if (shownLanguage != LanguageHandler.CurrentLanguage)
                {
                    RefreshDataSource();
                }
            };
        }

        public string ViewMember { get; set; }
        public string ViewMemberDefault { get; set; }
        public string ViewMemberCN { get; set; }
        public DataSourceStyleEnum DataSourceStyle { get; set; }
        public object DataSource { get; set; }

        private bool UsesDataSource
        {
            get { return DataSourceStyle == DataSourceStyleEnum.DataSource && DataSource is DataTable; }
        }

        /// <summary>Fills the combo from the DataSource's rows in the current language, keeping the picked key.</summary>
        public void RefreshDataSource()
        {
            if (!UsesDataSource)
            {
                return;
            }
            object key = EditValue;
            shownLanguage = LanguageHandler.CurrentLanguage;
            string display = shownLanguage == LanguageEnum.Chinese ? ViewMemberCN : ViewMemberDefault;
            DataTable table = (DataTable)DataSource;
            ComboBox.BeginUpdate();
            ComboBox.Items.Clear();
            keys.Clear();
            foreach (DataRow row in table.Rows)
            {
                keys.Add(row[ViewMember]);
                ComboBox.Items.Add(Convert.ToString(row[display]));
            }
            ComboBox.EndUpdate();
            if (key != null)
            {
                EditValue = key;
            }
        }

        protected override void ShowEditValue(object value)
        {
            if (!UsesDataSource)
            {
                base.ShowEditValue(value);
                return;
            }
            string text = value == null ? "" : value.ToString();
            ComboBox.SelectedIndex = keys.FindIndex(k => Convert.ToString(k) == text);
        }

        protected override object ReadEditor()
        {
            if (!UsesDataSource)
            {
                return base.ReadEditor();
            }
            int i = ComboBox.SelectedIndex;
            return i >= 0 && i < keys.Count ? keys[i] : null;
        }
    }
}
