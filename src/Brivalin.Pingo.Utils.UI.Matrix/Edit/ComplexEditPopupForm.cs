/*
 * Popup form for a ComplexEdit. It hosts a ComplexEditGrid that fills the area above the close
 * button, always shows an OK button, treats closing like OK, and reports the edit's display value
 * as its result.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.ButtonPanel;

using Brivalin.Pingo.Utils.UI.Matrix.Object;

namespace Brivalin.Pingo.Utils.UI.Matrix.Edit
{
    /// <summary>
    /// 包含复选框的Popup窗体
    /// </summary>
    public class ComplexEditPopupForm : CustomBlobPopupForm
    {
        private ComplexEditGrid editGrid;
        private ComplexEdit complexEdit;

        /// <summary>
        /// 包含复选框的Grid控件
        /// </summary>
        public ComplexEditGrid ComplexEditGrid { get { return editGrid; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="edit"></param>
        public ComplexEditPopupForm(ComplexEdit edit)
            : base(edit)
        {
            complexEdit = edit;
            editGrid = new ComplexEditGrid();
            Controls.Add(editGrid);
            this.Load += new EventHandler(ComplexEditPopupForm_Load);
        }

        /// <summary>
        /// 按CloseButton按钮时响应的事件
        /// </summary>
        protected override void OnCloseButtonClick()
        {
            // Closing the popup commits the choice the same way pressing OK does, instead of
            // discarding it.
            OnOkButtonClick();
        }

        private void ComplexEditPopupForm_Load(object sender, EventArgs e)
        {
            editGrid.Location = new System.Drawing.Point(0, 0);
            int w = Width;
            // The grid stops 5 pixels above the close button, and the anchors then keep it
            // stretched when the form resizes.
            int h = CloseButton.Location.Y - 5;
            editGrid.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right);
            editGrid.Size = new System.Drawing.Size(w, h);
        }

        /// <summary>
        /// 构建默认按钮
        /// </summary>
        protected override void SetupButtons()
        {
            base.SetupButtons();
            // Set after the base setup so that the OK button is shown regardless of what the base
            // chose.
            fShowOkButton = true;
        }

        /// <summary>
        /// 显示内容
        /// </summary>
        public override object ResultValue { get { return complexEdit.GetDisplayValue(); } }
    }
}
