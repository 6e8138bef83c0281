/*
 * Dialog that defines a computed column. The user types a header, picks a value type, chooses one
 * of the visible operations registered in OperationHandler, and picks matrix fields as its
 * arguments. The constructor builds five argument rows (the designer row plus four cloned below
 * it) and fills each with the matrix's fields. For fixed-count operations only the needed rows
 * stay enabled. On OK, CheckArgsOK validates the choice and CreateOpArgument builds the
 * MatrixField exposed through Argument; Cancel closes with Argument left null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using DevExpress.Utils;

namespace Brivalin.Pingo.Utils.UI.Matrix.InsertColumn
{
    public class NewColumnDialog : DevExpress.XtraEditors.XtraForm
    {

        /// <summary>
        /// Row 0 is the designer's label and combo; later rows are created at runtime beneath it.
        /// </summary>
        private System.Collections.Generic.List<InnerValueControl> valueControls;
        private MatrixObject mobj;
        /// <summary>
        /// Set by SetOperationArgs and read by validation and argument building; it decides how
        /// many rows count.
        /// </summary>
        private ColumnOperation curColOp;
        /// <summary>
        /// Null until OK passes validation.
        /// </summary>
        private MatrixField argument;
        public MatrixField Argument
        {
            get { return argument; }
        }
        private LabelControl labelControl1;
        private TextEdit textEdit1;
        private ListBoxControl listBoxControl1;
        private GroupControl groupControl1;
        private SimpleButton okButton;
        private SimpleButton cancelButton;
        private LabelControl valueLabel;
        private ComboBox valueComboBox;
        private ComboBox typeCombo;
        private LabelControl labelControl2;
        private GroupControl groupControl2;
        private System.ComponentModel.IContainer components = null;
        public NewColumnDialog(MatrixObject mobj)
        {
            this.mobj = mobj;
            this.InitializeComponent();
            valueControls = new List<InnerValueControl>();
            valueControls.Add(new InnerValueControl(this.valueLabel, this.valueComboBox));
            // Drops the item texts added in InitializeComponent, so the list shows only registered
            // visible operation keys.
            listBoxControl1.Items.Clear();
            List<string> opKeys = OperationHandler.Keys;
            foreach (string key in opKeys)
            {
                ColumnOperation cop = OperationHandler.OperationByKey(key);
                if (cop.Visible)
                {
                    listBoxControl1.Items.Add(key);
                }
            }
            this.InitValueControl();
            this.InitTypeCombo();
            this.Disposed += new EventHandler(NewColumnDialog_Disposed);

            // The initial operation is the first registered key, even when it is hidden and absent
            // from the list; the list itself starts with no selection.
            if (opKeys.Count > 0)
            {
                this.SetOperationArgs(OperationHandler.OperationByKey(opKeys[0]));
            }
        }

        /// <summary>
        /// Adds four rows, five in all, before filling combos, so every row receives the same field
        /// list.
        /// </summary>
        private void InitValueControl()
        {
            for (int i = 0; i < 4; i++)
            {
                this.CreateValueControl();
            }
            foreach (InnerValueControl ivc in this.valueControls)
            {
                this.InitComboItems(ivc);
            }
        }
        /// <summary>
        /// Lists every MatrixValueType name and preselects Double.
        /// </summary>
        private void InitTypeCombo()
        {
            string[] names = Enum.GetNames(typeof(MatrixValueType));
            foreach (string name in names)
            {
                typeCombo.Items.Add(name);
            }
            if (names.Length > 0)
            {
                typeCombo.SelectedItem = MatrixValueType.Double.ToString();
            }
        }
        private void InitComboItems(InnerValueControl ivc)
        {
            foreach (MatrixField mf in this.mobj.Fields)
            {
                // The MatrixField objects themselves are the items; CreateOpArgument casts
                // SelectedItem back to MatrixField to read its Name.
                ivc.ComboBox.Items.Add(mf);
            }
        }
        private InnerValueControl CreateValueControl()
        {
            InnerValueControl ivc = new InnerValueControl();
            ivc.Label = new DevExpress.XtraEditors.LabelControl();
            // The number is derived from the row count, so the "1" in "Value1:" becomes 2 for the
            // second row and 5 for the fifth.
            ivc.Label.Text = this.valueLabel.Text.Replace("1", (this.valueControls.Count + 1).ToString());

            ivc.ComboBox = new ComboBox();
            ivc.ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            ivc.ComboBox.Font = this.valueComboBox.Font;
            // Copies the last row's bounds, then shifts down by the label height plus 12, with the
            // combo 3 pixels above the label as in the designer row. With label height 14, row 2
            // gets label y 27+14+12=53 and combo y 50.
            InnerValueControl last = this.valueControls[this.valueControls.Count - 1];
            ivc.Label.Bounds = last.Label.Bounds;
            ivc.ComboBox.Bounds = last.ComboBox.Bounds;
            ivc.Label.Location = new System.Drawing.Point(ivc.Label.Location.X, ivc.Label.Location.Y + ivc.Label.Height + 12);
            ivc.ComboBox.Location = new System.Drawing.Point(ivc.ComboBox.Location.X, ivc.Label.Location.Y - 3);
            this.groupControl1.Controls.Add(ivc.Label);
            this.groupControl1.Controls.Add(ivc.ComboBox);

            this.valueControls.Add(ivc);
            return ivc;
        }
        /// <summary>
        /// The rows are children of groupControl1 and may already be disposed along with it; the
        /// IsDisposed checks skip those.
        /// </summary>
        private void NewColumnDialog_Disposed(object sender, EventArgs e)
        {
            foreach (InnerValueControl ivc in this.valueControls)
            {
                if (!ivc.Label.IsDisposed) ivc.Label.Dispose();
                if (!ivc.ComboBox.IsDisposed) ivc.ComboBox.Dispose();
            }
        }
        private void listBoxControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            string item = this.listBoxControl1.SelectedItem as string;
            ColumnOperation cop = OperationHandler.OperationByKey(item);
            this.SetOperationArgs(cop);
        }
        /// <summary>
        /// All rows are re-enabled first, so switching from a two-argument operation to a dynamic
        /// one restores rows 3 to 5. For fixed operations, rows from ArgumentCount onward are
        /// disabled; a count of 0 disables all of them. Selections in disabled rows are kept but
        /// never read.
        /// </summary>
        private void SetOperationArgs(ColumnOperation cop)
        {
            this.curColOp = cop;
            foreach (InnerValueControl ivc in this.valueControls)
            {
                ivc.Label.Enabled = true;
                ivc.ComboBox.Enabled = true;
            }
            if (!cop.DynamicArgument)
            {
                int maxCount = cop.ArgumentCount;
                for (int i = maxCount; i < this.valueControls.Count; i++)
                {
                    this.valueControls[i].Label.Enabled = false;
                    this.valueControls[i].ComboBox.Enabled = false;
                }
            }
        }

        /// <summary>
        /// On failed validation the dialog stays open so the user can complete the arguments.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (this.CreateOpArgument())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show("select all arguments!");
            }
        }
        private bool CreateOpArgument()
        {
            if (this.CheckArgsOK())
            {
                this.argument = new MatrixField();
                this.argument.ViewName = this.textEdit1.Text;
                this.argument.ViewNameCN = this.argument.ViewName;
                this.argument.Name = this.argument.DisplayName;
                // Parsed case-insensitively from the combo, which only holds enum names.
                this.argument.Type = (MatrixValueType)Enum.Parse(
                typeof(MatrixValueType), this.typeCombo.SelectedItem?.ToString() ?? "", true);
                this.argument.Operation = new MatrixOperation();
                // The list item text is the registry key, and therefore the operation's Name; it
                // is empty when nothing is selected in the list.
                this.argument.Operation.Name = this.listBoxControl1.SelectedItem?.ToString() ?? "";
                this.argument.Format = new MatrixFormat();
                this.argument.Format.Align = HorzAlignment.Far;
                // Double and Integer both get numeric "n2" and DateTime gets a fixed pattern;
                // other types keep only the right alignment.
                switch (this.argument.Type)
                {
                    case MatrixValueType.Double:
                    case MatrixValueType.Integer:
                        this.argument.Format.Type = FormatType.Numeric;
                        this.argument.Format.FormatString = "n2";
                        break;
                    case MatrixValueType.DateTime:
                        this.argument.Format.Type = FormatType.DateTime;
                        this.argument.Format.FormatString = "yyyy/MM/dd HH:mm:ss";
                        break;
                }
                // Dynamic operations take every row with a selection in top-to-bottom order,
                // skipping gaps, so picks in rows 1 and 3 give two names. Fixed operations take
                // exactly the first ArgumentCount rows, which CheckArgsOK has required to be set.
                if (this.curColOp.DynamicArgument)
                {
                    foreach (InnerValueControl ivc in this.valueControls)
                    {
                        if (ivc.ComboBox.SelectedIndex >= 0)
                        {
                            this.argument.Operation.ArgsList.Add((ivc.ComboBox.SelectedItem as MatrixField).Name);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < this.curColOp.ArgumentCount; i++)
                    {
                        this.argument.Operation.ArgsList.Add((this.valueControls[i].ComboBox.SelectedItem as MatrixField).Name);
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Dynamic operations need at least one selected row. Fixed ones need every row below
        /// ArgumentCount selected, so a count of 0 always passes.
        /// </summary>
        private bool CheckArgsOK()
        {
            if (this.curColOp.DynamicArgument)
            {
                foreach (InnerValueControl ivc in this.valueControls)
                {
                    if (ivc.ComboBox.SelectedIndex >= 0) return true;
                }
                return false;
            }
            else
            {
                int maxCount = this.curColOp.ArgumentCount;
                for (int i = 0; i < maxCount; i++)
                {
                    if (this.valueControls[i].ComboBox.SelectedIndex < 0) return false;
                }
                return true;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.textEdit1 = new DevExpress.XtraEditors.TextEdit();
            this.listBoxControl1 = new DevExpress.XtraEditors.ListBoxControl();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.valueComboBox = new System.Windows.Forms.ComboBox();
            this.valueLabel = new DevExpress.XtraEditors.LabelControl();
            this.okButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.typeCombo = new System.Windows.Forms.ComboBox();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.groupControl2 = new DevExpress.XtraEditors.GroupControl();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).BeginInit();
            this.groupControl2.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(12, 15);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(43, 14);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = "Header:";
            // 
            // textEdit1
            // 
            this.textEdit1.EditValue = "";
            this.textEdit1.Location = new System.Drawing.Point(61, 12);
            this.textEdit1.Name = "textEdit1";
            this.textEdit1.Size = new System.Drawing.Size(144, 21);
            this.textEdit1.TabIndex = 1;
            // 
            // listBoxControl1
            // 
            this.listBoxControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.listBoxControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxControl1.Items.AddRange(new object[] {
            "Count",
            "Max",
            "Min",
            "Sum",
            "Average"});
            this.listBoxControl1.LeftCoord = 0;
            this.listBoxControl1.Location = new System.Drawing.Point(2, 21);
            this.listBoxControl1.Name = "listBoxControl1";
            this.listBoxControl1.Size = new System.Drawing.Size(113, 131);
            this.listBoxControl1.TabIndex = 2;
            this.listBoxControl1.SelectedIndexChanged += new System.EventHandler(this.listBoxControl1_SelectedIndexChanged);
            // 
            // groupControl1
            // 
            this.groupControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.groupControl1.Controls.Add(this.valueComboBox);
            this.groupControl1.Controls.Add(this.valueLabel);
            this.groupControl1.Location = new System.Drawing.Point(135, 39);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(200, 154);
            this.groupControl1.TabIndex = 3;
            this.groupControl1.Text = "Arguments";
            // 
            // valueComboBox
            // 
            this.valueComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.valueComboBox.Font = new System.Drawing.Font("Tahoma", 9F);
            this.valueComboBox.FormattingEnabled = true;
            this.valueComboBox.Location = new System.Drawing.Point(52, 24);
            this.valueComboBox.Name = "valueComboBox";
            this.valueComboBox.Size = new System.Drawing.Size(143, 22);
            this.valueComboBox.TabIndex = 1;
            // 
            // valueLabel
            // 
            this.valueLabel.Location = new System.Drawing.Point(5, 27);
            this.valueLabel.Name = "valueLabel";
            this.valueLabel.Size = new System.Drawing.Size(41, 14);
            this.valueLabel.TabIndex = 0;
            this.valueLabel.Text = "Value1:";
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(179, 199);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(260, 199);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // typeCombo
            // 
            this.typeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.typeCombo.FormattingEnabled = true;
            this.typeCombo.Location = new System.Drawing.Point(249, 12);
            this.typeCombo.Name = "typeCombo";
            this.typeCombo.Size = new System.Drawing.Size(86, 20);
            this.typeCombo.TabIndex = 6;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(211, 15);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(32, 14);
            this.labelControl2.TabIndex = 7;
            this.labelControl2.Text = "Type:";
            // 
            // groupControl2
            // 
            this.groupControl2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.groupControl2.Controls.Add(this.listBoxControl1);
            this.groupControl2.Location = new System.Drawing.Point(12, 39);
            this.groupControl2.Name = "groupControl2";
            this.groupControl2.Size = new System.Drawing.Size(117, 154);
            this.groupControl2.TabIndex = 8;
            this.groupControl2.Text = "Methods";
            // 
            // NewColumnDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(347, 230);
            this.Controls.Add(this.groupControl2);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.typeCombo);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.groupControl1);
            this.Controls.Add(this.textEdit1);
            this.Controls.Add(this.labelControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewColumnDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Insert Column";
            ((System.ComponentModel.ISupportInitialize)(this.textEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.groupControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).EndInit();
            this.groupControl2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
