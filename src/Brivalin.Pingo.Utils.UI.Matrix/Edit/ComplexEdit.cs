/*
 * A popup editor that lets the user tick several grid rows and keeps their chosen values as one
 * delimited string. When the popup opens, the grid is filled from the method's source and
 * EditValue is split on ValueSplit. Each row is then marked selected if its ValueMember value is
 * in that list. GetDisplayValue works the other way: it joins the ValueMember values of the
 * selected rows with ValueSplit. The popup form and its grid are built once in the constructor and
 * reused every time the popup opens.
 */
using DevExpress.XtraEditors;
using System;
using System.Text;
using System.Data;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;



namespace Brivalin.Pingo.Utils.UI.Matrix.Edit {
    public class ComplexEdit : PopupBaseEdit {
        private string valueMember = "";
        public string ValueMember {
            get { return valueMember; }
            set { valueMember = value; }
        }

        /// <summary>
        /// The separator is used both when EditValue is split on opening and when selected values
        /// are joined. With the default "+", an EditValue of "A+B" selects the rows whose value is
        /// A or B.
        /// </summary>
        private string valueSplit = "+";

        public string ValueSplit {
            get { return valueSplit; }
            set { valueSplit = value; }
        }

        private ComplexEditPopupForm popupForm;
        private ComplexEditGrid grid;
        private MatrixMethod method;
        public MatrixMethod Method {
            get { return method; }
            set {
                method = value;
                // ValueMember is replaced by the text before the first '@' in the first update's
                // first custom key, so "Code@x" gives "Code". At least one update with one custom
                // key must exist. A ValueMember set before Method is overwritten.
                string[] vd = method.Updates[0].CustomKeys[0].Split('@');
                valueMember = vd[0];
            }
        }

        public ComplexEdit () {
            popupForm = new ComplexEditPopupForm(this);
            grid = popupForm.ComplexEditGrid;
        }

        /// <summary>
        /// ShowPopup reloads the grid data from the source whenever this is null.
        /// </summary>
        private string dataString = null;

        internal string GetDisplayValue () {
            // The returned row indexes are used directly as positions in grid.DataTable.Rows by
            // GetValues, so the result follows their order.
            int[] rows = grid.FindSelectedRows();
            object[] vs = GetValues(rows, valueMember);
            return ArrayToString(vs, valueSplit);
        }

        public override void ShowPopup () {
            if (dataString == null) {
                SetData();
            }
            string[] vs = null;
            // A null EditValue selects no row. Empty parts, such as the middle of "A++B", are
            // dropped by RemoveEmptyEntries.
            if (EditValue == null) {
                vs = new string[0];
            }
            else {
                vs = EditValue.ToString().Split(new string[] { valueSplit }, StringSplitOptions.RemoveEmptyEntries);
            }
            SetSelectedRows(valueMember, vs);
            grid.SetColumnHeader();
            
            base.ShowPopup();
        }

        /// <summary>
        /// String and EN_CN_String sources pass Source.Value through unchanged. WebService and
        /// UrlData split it on ':' and pass the first two parts to InvokeUtil, so "svc:GetList"
        /// gives "svc" and "GetList", and a value needs at least one colon. Any other source type
        /// hands an empty string to ParseData.
        /// </summary>
        private void SetData () {
            object comboValue = "";
            switch (method.Source.Type) {
                case MatrixSourceType.String:
                    comboValue = method.Source.Value;
                    break;
                case MatrixSourceType.WebService:
                    string[] ss = method.Source.Value.Split(':');
                    comboValue = InvokeUtil.InvokeWebService(ss[0], ss[1], null);
                    break;
                case MatrixSourceType.UrlData:
                    string[] urlString = method.Source.Value.Split(':');
                    comboValue = InvokeUtil.InvokeUrlService(urlString[0], urlString[1], null);
                    break;
                case MatrixSourceType.EN_CN_String:
                    comboValue = method.Source.Value;
                    break;
            }
            grid.ParseData(comboValue, method);
        }

        /// <summary>
        /// Matching is exact, case-sensitive equality on ToString. Rows that don't match are set to
        /// false, so the new list replaces any earlier selection.
        /// </summary>
        private void SetSelectedRows (string valMember, string[] strs) {
            foreach (DataRow row in grid.DataTable.Rows) {
                object val = row[valMember];
                if (val == null) {
                    continue;
                }
                string v = val.ToString();
                bool flag = false;
                foreach (string s in strs) {
                    if (v.Equals(s)) {
                        flag = true;
                        break;
                    }
                }
                row[ComplexEditGrid.SELECT_HEADER] = flag;
            }
        }

        /// <summary>
        /// The separator goes only between items: {A, B, C} with "+" gives "A+B+C", and an empty
        /// array gives "".
        /// </summary>
        private string ArrayToString (object[] arr, string split) {
            StringBuilder sb = new StringBuilder();
            if (arr.Length > 0) {
                sb.Append(arr[0]);
            }
            for (int i = 1; i < arr.Length; i++) {
                sb.Append(split).Append(arr[i]);
            }
            return sb.ToString();
        }

        private object[] GetValues (int[] selectedIndex, string field) {
            object[] r = new object[selectedIndex.Length];
            for (int i = 0; i < selectedIndex.Length; i++) {
                r[i] = grid.DataTable.Rows[selectedIndex[i]][field];
            }
            return r;
        }

        /// <summary>
        /// Returns the shared form built in the constructor, so every popup shows the same grid.
        /// </summary>
        protected override DevExpress.XtraEditors.Popup.PopupBaseForm CreatePopupForm () {
            return popupForm;
        }
    }
    
}
