// Stand-in for DevExpress.XtraEditors edits (BaseEdit, TextEdit, PopupBaseEdit, ComboBoxEdit): a control holding a
// Windows Forms TextBox or ComboBox; EditValue follows what the user types or picks and raises EditValueChanged.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class BaseEdit : Control
    {
        private readonly Control editor;
        private object editValue;
        private bool showing;

        public BaseEdit()
        {
            editor = CreateEditor();
            editor.Dock = DockStyle.Fill;
            editor.TextChanged += delegate { OnEditorChanged(); };
            Controls.Add(editor);
        }

        public event EventHandler EditValueChanged;

        /// <summary>The Windows Forms control that does the editing.</summary>
        protected Control Editor { get { return editor; } }

        protected override Size DefaultSize { get { return new Size(100, 21); } }

        public virtual object EditValue
        {
            get { return editValue; }
            set
            {
                showing = true;
                try
                {
                    ShowEditValue(value);
                }
                finally
                {
                    showing = false;
                }
                SetEditValue(value);
            }
        }

        public override string Text
        {
            get { return editor == null ? base.Text : editor.Text; }
            set
            {
                if (editor == null)
                {
                    base.Text = value;
                }
                else
                {
                    editor.Text = value;
                }
            }
        }

        protected virtual Control CreateEditor()
        {
            return new TextBox();
        }

        /// <summary>Shows a value in the editor.</summary>
        protected virtual void ShowEditValue(object value)
        {
            editor.Text = value == null ? "" : value.ToString();
        }

        /// <summary>The value the editor holds now.</summary>
        protected virtual object ReadEditor()
        {
            return editor.Text;
        }

        /// <summary>Called when the user changes the editor: EditValue takes its value.</summary>
        protected void OnEditorChanged()
        {
            OnTextChanged(EventArgs.Empty);
            if (!showing)
            {
                SetEditValue(ReadEditor());
            }
        }

        private void SetEditValue(object value)
        {
            if (Equals(editValue, value))
            {
                return;
            }
            editValue = value;
            OnEditValueChanged(EventArgs.Empty);
        }

        protected virtual void OnEditValueChanged(EventArgs e)
        {
            EventHandler h = EditValueChanged;
            if (h != null)
            {
                h(this, e);
            }
        }
    }

    public class TextEdit : BaseEdit
    {
        private readonly RepositoryItemTextEdit properties;

        public TextEdit()
        {
            properties = CreateRepositoryItem();
        }

        public RepositoryItemTextEdit Properties { get { return properties; } }

        protected virtual RepositoryItemTextEdit CreateRepositoryItem()
        {
            return new RepositoryItemTextEdit();
        }

        /// <summary>
        /// As in LabelControl, Properties.Appearance reaches the inner editor only when the handle
        /// is created, and later changes to it are not shown; in DevExpress they show at once.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            EditorsAppearance.Apply(properties.Appearance, Editor);
            base.OnHandleCreated(e);
        }
    }

    /// <summary>A TextEdit with a drop-down button that shows CreatePopupForm() under the edit.</summary>
    public class PopupBaseEdit : TextEdit
    {
        private readonly Button popupButton;
        private Popup.PopupBaseForm popupForm;
        private OutsideClickFilter outsideClickFilter;

        public PopupBaseEdit()
        {
            popupButton = new Button();
            popupButton.Paint += delegate(object sender, PaintEventArgs e)
            {
                ControlPaint.DrawComboButton(e.Graphics, popupButton.ClientRectangle, ButtonState.Normal);
            };
            popupButton.Dock = DockStyle.Right;
            popupButton.Width = 20;
            popupButton.TabStop = false;
            popupButton.Click += delegate
            {
                if (IsPopupOpen)
                {
                    ClosePopup();
                }
                else
                {
                    ShowPopup();
                }
            };
            Controls.Add(popupButton);
            Editor.BringToFront();
        }

        public bool IsPopupOpen { get { return popupForm != null && popupForm.Visible; } }

        protected virtual Popup.PopupBaseForm CreatePopupForm()
        {
            return null;
        }

        public virtual void ShowPopup()
        {
            Popup.PopupBaseForm form = CreatePopupForm();
            if (form == null)
            {
                return;
            }
            popupForm = form;
            form.StartPosition = FormStartPosition.Manual;
            if (form.Width < Width)
            {
                form.Width = Width;
            }
            form.Location = PointToScreen(new Point(0, Height));
            if (!form.Visible)
            {
                Form owner = FindForm();
                if (owner != null && form.Owner != owner)
                {
                    form.Owner = owner;
                }
                form.Show();
            }
            form.Activate();
            if (outsideClickFilter == null)
            {
                outsideClickFilter = new OutsideClickFilter(this);
                Application.AddMessageFilter(outsideClickFilter);
            }
        }

        public virtual void ClosePopup()
        {
            if (outsideClickFilter != null)
            {
                Application.RemoveMessageFilter(outsideClickFilter);
                outsideClickFilter = null;
            }
            if (popupForm != null && popupForm.Visible)
            {
                popupForm.Hide();
            }
        }

        /// <summary>Closes the popup when the mouse is pressed on a window outside it (and outside the drop-down button).</summary>
        private class OutsideClickFilter : IMessageFilter
        {
            private const int WM_LBUTTONDOWN = 0x0201;
            private const int WM_RBUTTONDOWN = 0x0204;
            private const int WM_NCLBUTTONDOWN = 0x00A1;
            private readonly PopupBaseEdit edit;

            public OutsideClickFilter(PopupBaseEdit edit)
            {
                this.edit = edit;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg != WM_LBUTTONDOWN && m.Msg != WM_RBUTTONDOWN && m.Msg != WM_NCLBUTTONDOWN)
                {
                    return false;
                }
                Control c = Control.FromChildHandle(m.HWnd);
                if (c != null && c != edit.popupButton && c.FindForm() != edit.popupForm && edit.IsHandleCreated)
                {
                    // closed after the message: the filter list may not change while the filters run
                    edit.BeginInvoke((MethodInvoker)edit.ClosePopup);
                }
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && popupForm != null && !popupForm.IsDisposed)
            {
                ClosePopup();
                popupForm.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A ComboBox edit: EditValue is the picked item (or the typed text when the text editor is enabled).</summary>
    public class ComboBoxEdit : TextEdit
    {
        public ComboBoxEdit()
        {
            ComboBox.SelectedIndexChanged += delegate { OnEditorChanged(); };
        }

        protected ComboBox ComboBox { get { return (ComboBox)Editor; } }

        /// <summary>
        /// Properties here is a RepositoryItemComboBoxEdit whose Items is the inner ComboBox's own
        /// ObjectCollection; in DevExpress, ComboBoxEdit.Properties is a RepositoryItemComboBox
        /// with a ComboBoxItemCollection.
        /// </summary>
        public new RepositoryItemComboBoxEdit Properties { get { return (RepositoryItemComboBoxEdit)base.Properties; } }

        public int SelectedIndex
        {
            get { return ComboBox.SelectedIndex; }
            set { ComboBox.SelectedIndex = value; }
        }

        protected override Control CreateEditor()
        {
            return new ComboBox();
        }

        protected override RepositoryItemTextEdit CreateRepositoryItem()
        {
            return new RepositoryItemComboBoxEdit((ComboBox)Editor);
        }

        /// <summary>
        /// When the text editor is disabled, a value that matches no item clears the selection, so
        /// nothing is shown while EditValue still keeps that value; a DevExpress ComboBoxEdit shows
        /// the value's text whether or not it is among the items.
        /// </summary>
        protected override void ShowEditValue(object value)
        {
            string text = value == null ? "" : value.ToString();
            for (int i = 0; i < ComboBox.Items.Count; i++)
            {
                if (Convert.ToString(ComboBox.Items[i]) == text)
                {
                    ComboBox.SelectedIndex = i;
                    return;
                }
            }
            if (ComboBox.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                ComboBox.SelectedIndex = -1;
            }
            else
            {
                ComboBox.Text = text;
            }
        }
    }
}
