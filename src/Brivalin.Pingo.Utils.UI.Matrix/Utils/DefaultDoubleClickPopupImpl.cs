/*
 * Modal form implementing IDoubleClickPopup that shows a message as formatted XML in a rich text
 * box filling the form with a monospace font; both OnMessage overloads end in ShowDialog.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brivalin.Frame.Utils;

namespace Brivalin.Pingo.Utils.UI.Matrix.Utils
{
    public class DefaultDoubleClickPopupImpl : DevExpress.XtraEditors.XtraForm, IDoubleClickPopup
    {
        private delegate void SetTextDel(string txt);
        private RichTextBox richTextBox1;
        private System.ComponentModel.IContainer components = null;
        
        public DefaultDoubleClickPopupImpl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Formats the XML with XmlUtil.FormatXml, fills the text box, then blocks in ShowDialog
        /// until the form closes.
        /// </summary>
        public void OnMessage(string xml)
        {
            xml = XmlUtil.FormatXml(xml);
            SetText(xml);
            ShowDialog();
        }
        private void SetText(string txt)
        {
            // The text must be set on the thread that owns the control, so calls from other
            // threads are re-sent through Invoke to this same method.
            if (this.InvokeRequired)
            {
                SetTextDel d = new SetTextDel(SetText);
                this.Invoke(d, new object[] { txt });
            }
            else
            {
                this.richTextBox1.Text = txt;
            }
        }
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
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // richTextBox1
            // 
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Font = new System.Drawing.Font("Courier New", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox1.Location = new System.Drawing.Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(518, 376);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "";
            // 
            // DefaultDoubleClickPopupImpl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(518, 376);
            this.Controls.Add(this.richTextBox1);
            this.Name = "DefaultDoubleClickPopupImpl";
            this.Text = "DefaultDoubleClickPopupImpl";
            this.ResumeLayout(false);
        }
        #region IDoubleClickPopup 成员


        /// <summary>
        /// The dictionary argument is ignored; only the XML is displayed.
        /// </summary>
        public void OnMessage(string xml, Dictionary<IMatrix, string> dic)
        {
            OnMessage(xml);
        }

        #endregion
    }
}
