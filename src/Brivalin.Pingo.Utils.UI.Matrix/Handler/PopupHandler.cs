/*
 * Turns grid rows into XML text and hands it to a popup class named in the matrix definition.
 * GetSelectedRecord maps the selected view rows to data-source records. RecordToXml writes one
 * record as a Line element with a child for each defined field that has a value.
 * CreateSelectedRowsXml and HandleRecords wrap those lines in an element named after the matrix.
 * HandleRecords then creates the popup by class name and, if it implements IDoubleClickPopup,
 * passes it the XML alone or together with linked matrices looked up by name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Utils;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using Brivalin.Pingo.Utils.UI.Matrix.Link;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using Brivalin.Pingo.Utils.UI.Matrix.Data;

namespace Brivalin.Pingo.Utils.UI.Matrix.Handler
{
    public class PopupHandler
    {
        /// <summary>
        /// Element name wrapping each record.
        /// </summary>
        internal const string LINE_STRING = "Line";
        private Matrix matrix;
        public PopupHandler(Matrix m)
        {
            this.matrix = m;
        }
        /// <summary>
        /// Fields whose value is null are left out entirely. Field names become element names
        /// unescaped, and only non-date values go through SecurityElement.Escape.
        /// </summary>
        private String RecordToXml(InnerRecord record)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<").Append(LINE_STRING).Append(">");
            foreach (MatrixField mf in this.matrix.MatrixObject.Fields)
            {
                object obj = record[mf.Name];
                if (obj != null)
                {
                    sb.Append("<").Append(mf.Name).Append(">");
                    if (mf.Format != null && mf.Format.Type == FormatType.DateTime)
                    {
                        // The value must really be a DateTime when the field's format type is
                        // DateTime, or this cast throws. It is written with the field's format
                        // string under the invariant culture.
                        DateTime dt = (DateTime)obj;
                        sb.Append(dt.ToString(mf.Format.FormatString, System.Globalization.DateTimeFormatInfo.InvariantInfo));
                    }
                    else
                        sb.Append(System.Security.SecurityElement.Escape(obj.ToString()));
                    sb.Append("</").Append(mf.Name).Append(">");
                }
            }
            sb.Append("</").Append(LINE_STRING).Append(">");
            // Element names starting with '-' get the prefix N_, so field "-5" yields
            // <N_5>…</N_5>. The closing tags need the second Replace because "</-" does not
            // contain "<-".
            return sb.ToString().Replace("<-", "<N_").Replace("</-", "</N_");
        }
        internal String CreateSelectedRowsXml()
        {
            // Null when nothing is selected; the result is then just the empty root, e.g.
            // "<Stock></Stock>" for a matrix named Stock.
            InnerRecord[] records = this.GetSelectedRecord();
            StringBuilder sb = new StringBuilder();
            sb.Append("<").Append(this.matrix.MatrixObject.Name).Append(">");
            if (records != null)
            {
                foreach (InnerRecord record in records)
                {
                    if (record != null)
                        sb.Append(this.RecordToXml(record));
                }
            }
            sb.Append("</").Append(this.matrix.MatrixObject.Name).Append(">");
            return sb.ToString();
        }
        internal InnerRecord[] GetSelectedRecord()
        {
            // GetSelectedRows gives view row handles. GetDataSourceRowIndex converts each one, so
            // sorting in the view does not change which records are read.
            int[] index = this.matrix.GridView.GetSelectedRows();
            if (index == null || index.Length == 0)
                return null;
            InnerRecord[] records = new InnerRecord[index.Length];
            for (int i = 0; i < index.Length; i++)
            {
                int dsIndex = this.matrix.GridView.GetDataSourceRowIndex(index[i]);
                records[i] = this.matrix.DataSource.ObjectByIndex(dsIndex);
            }
            return records;
        }
        /// <summary>
        /// Null or empty input returns at once, without building XML or creating a popup.
        /// </summary>
        internal void HandleRecords(InnerRecord[] records)
        {
            if (records == null || records.Length == 0)
                return;
            StringBuilder sb = new StringBuilder();
            sb.Append("<").Append(this.matrix.MatrixObject.Name).Append(">");
            foreach (InnerRecord record in records)
            {
                if (record != null)
                    sb.Append(this.RecordToXml(record));
            }
            sb.Append("</").Append(this.matrix.MatrixObject.Name).Append(">");
            string val = sb.ToString();
            // Without a configured Popup the XML is built and then discarded.
            if (this.matrix.MatrixObject.Popup != null)
            {
                // A new popup instance is created from the class name on every call.
                object ri = InvokeUtil.CreateInstance(this.matrix.MatrixObject.Popup.ClassName);
                // Instances that do not implement IDoubleClickPopup are ignored.
                if (ri is IDoubleClickPopup)
                {
                    if (!String.IsNullOrEmpty(this.matrix.MatrixObject.Popup.LinkMatrix))
                    {
                        Dictionary<IMatrix, String> dic = new Dictionary<IMatrix, String>();
                        // Names are comma-separated and empty entries are dropped, so "A,,B" looks
                        // up A and B.
                        string[] names = this.matrix.MatrixObject.Popup.LinkMatrix.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string name in names)
                        {
                            // Dictionary.Add throws if the same matrix is returned under two of
                            // the listed names.
                            foreach (KeyValuePair<IMatrix, String> pair in ManagerMatrixs.Instant.getMatrixByName(name))
                                dic.Add(pair.Key, pair.Value);
                        }
                        // When link names are configured but none resolve to a matrix, the popup
                        // is not notified at all, unlike the no-link case below.
                        if (dic.Count > 0)
                            (ri as IDoubleClickPopup).OnMessage(val, dic);
                    }
                    else
                        (ri as IDoubleClickPopup).OnMessage(val);
                }
            }
        }
    }
}
