// Stand-in for DevExpress.XtraEditors.Popup (PopupBaseForm, CustomBlobPopupForm) and DevExpress.XtraEditors.ButtonPanel:
// a borderless Windows Forms form shown under its PopupBaseEdit, with OK and Close buttons at the bottom right.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.ButtonPanel
{
    /// <summary>Lays buttons out in a row at the bottom right corner of their parent, anchored there.</summary>
    public static class ButtonPanelLayout
    {
        public const int Gap = 4;

        public static void ArrangeBottomRight(Control parent, params Control[] buttons)
        {
            int x = parent.ClientSize.Width - Gap;
            foreach (Control b in buttons)
            {
                x -= b.Width;
                b.Location = new Point(x, parent.ClientSize.Height - Gap - b.Height);
                b.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                x -= Gap;
            }
        }
    }
}

namespace DevExpress.XtraEditors.Popup
{
    /// <summary>The form a PopupBaseEdit shows under itself; closing it hides it (to be shown again).</summary>
    public class PopupBaseForm : Form
    {
        private readonly PopupBaseEdit ownerEdit;

        public PopupBaseForm(PopupBaseEdit ownerEdit)
        {
            this.ownerEdit = ownerEdit;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }

        public PopupBaseEdit OwnerEdit { get { return ownerEdit; } }

        /// <summary>The value OK puts into the owner edit.</summary>
        public virtual object ResultValue { get { return ownerEdit.EditValue; } }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                ownerEdit.ClosePopup();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
        }
    }

    /// <summary>A popup form with OK and Close buttons: OK puts ResultValue into the owner edit's EditValue.</summary>
    public class CustomBlobPopupForm : PopupBaseForm
    {
        protected bool fShowOkButton;
        private readonly SimpleButton okButton;
        private readonly SimpleButton closeButton;

        public CustomBlobPopupForm(PopupBaseEdit ownerEdit)
            : base(ownerEdit)
        {
            ClientSize = new Size(300, 240);
            MinimumSize = new Size(170, 100);
            SetupButtons();
            okButton = new SimpleButton();
            okButton.Text = "OK";
            okButton.Size = new Size(75, 23);
            okButton.Visible = fShowOkButton;
            okButton.Click += delegate { OnOkButtonClick(); };
            closeButton = new SimpleButton();
            closeButton.Text = "Close";
            closeButton.Size = new Size(75, 23);
            closeButton.Click += delegate { OnCloseButtonClick(); };
            Controls.Add(okButton);
            Controls.Add(closeButton);
            if (fShowOkButton)
            {
                ButtonPanel.ButtonPanelLayout.ArrangeBottomRight(this, closeButton, okButton);
            }
            else
            {
                ButtonPanel.ButtonPanelLayout.ArrangeBottomRight(this, closeButton);
            }
        }

        public SimpleButton OkButton { get { return okButton; } }

        public SimpleButton CloseButton { get { return closeButton; } }

        /// <summary>Sets which buttons are shown (fShowOkButton); called while the form is built.</summary>
        protected virtual void SetupButtons()
        {
            fShowOkButton = false;
        }

        protected virtual void OnOkButtonClick()
        {
            OwnerEdit.EditValue = ResultValue;
            OwnerEdit.ClosePopup();
        }

        protected virtual void OnCloseButtonClick()
        {
            OwnerEdit.ClosePopup();
        }
    }
}
