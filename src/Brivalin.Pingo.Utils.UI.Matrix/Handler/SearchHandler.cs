/*
 * Builds a matrix view's search bar from its search conditions and turns what the user enters into
 * an XML filter string. InitControls calls AddCondition (and InitCombo for list editors) per
 * condition, records each editor in dtControls and groups conditions by name in dtConditions, then
 * lays the visible ones out two per row on the search panel and sizes it. CreateConditionString
 * reads the editors back through those two maps, so InitControls must run first. Clear disposes
 * the controls and empties both maps so InitControls can build again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using DevExpress.XtraEditors;
using Brivalin.Pingo.Utils.UI.Inputbox;
using System.Drawing;
using System.Data;
using Brivalin.Pingo.Utils.UI.Matrix.Edit;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Brivalin.Pingo.Utils.UI.Matrix.Handler
{
    public class SearchHandler
    {
        /// <summary>
        /// Joins the two bounds of a Between range and the several picks of a ComplexSelect editor
        /// in the filter text, e.g. a range is written as start`end.
        /// </summary>
        public const string FILTER_SPLIT_CHAR = "`";
        private const int EDIT_WIDTH = 150;
        private const int EDIT_HEIGHT = 21;
        private const int LABEL_HEIGHT = 21;
        private const int GAP_WIDTH = 5;
        private const int GAP_HEIGHT = 5;
        /// <summary>
        /// Horizontal space between the end of a left-column editor and the start of the
        /// right-column label.
        /// </summary>
        private const int GAP_COLUMN = 40;

        /// <summary>
        /// Supplies the search conditions through MatrixObject and the panel the controls are
        /// placed on.
        /// </summary>
        private Matrix matrix;
        //<条件，UI>
        private Dictionary<MatrixSearchCondition, TmpCdtControl> dtControls;
        //<条件名,[头尾]>
        private Dictionary<string, MatrixSearchCondition[]> dtConditions;

        public SearchHandler(Matrix m)
        {
            this.matrix = m;
            dtControls = new Dictionary<MatrixSearchCondition, TmpCdtControl>();
            dtConditions = new Dictionary<string, MatrixSearchCondition[]>();
        }

        public void SetValue(String value)
        {
            
            
        }

        /// <summary>
        /// Only conditions that reached dtControls are disposed here, which leaves out Empty ones;
        /// their labels were already disposed in AddCondition and they have no editor.
        /// </summary>
        public void Clear()
        {
            foreach (TmpCdtControl tc in this.dtControls.Values)
            {
                if (tc.Label != null && !tc.Label.IsDisposed)
                {
                    tc.Label.Dispose();
                }
                if (tc.Edit != null && !tc.Edit.IsDisposed)
                {
                    tc.Edit.Dispose();
                }
            }
            dtConditions.Clear();
            dtControls.Clear();
        }

        /// <summary>
        /// Turns a relative default such as "-7d", "3M" or "1y" into a date counted from now: the
        /// last character is the unit (day, month or year, in either case) and the rest is a signed
        /// whole number. Text shorter than two characters, an unknown unit, or an amount that does
        /// not parse all give the current time, e.g. "xd" gives now plus zero days.
        /// </summary>
        private DateTime ChangeDate(string tenor)
        {
            DateTime date = DateTime.Now;
            if (string.IsNullOrEmpty(tenor) || tenor.Trim().Length < 2)
            {
                return date;
            }
            tenor = tenor.Trim();
            string unit = tenor.Substring(tenor.Length - 1, 1);
            string amount = tenor.Substring(0, tenor.Length - 1);
            switch (unit)
            {
                case "D":
                case "d":
                    {
                        int da = 0;
                        if (!int.TryParse(amount, out da))
                        {
                            da = 0;
                        }
                        date = DateTime.Now.AddDays(da);
                        break;
                    }
                case "M":
                case "m":
                    {
                        int mon = 0;
                        if (!int.TryParse(amount, out mon))
                        {
                            mon = 0;
                        }
                        date = DateTime.Now.AddMonths(mon);
                        break;
                    }
                case "Y":
                case "y":
                    {
                        int year = 0;
                        if (!int.TryParse(amount, out year))
                        {
                            year = 0;
                        }
                        date = DateTime.Now.AddYears(year);
                        break;
                    }
            }
            return date;
        }
        /// <summary>
        /// Works in two passes: the first creates every control, registers non-Empty conditions and
        /// measures the widest label in each column; the second places the visible controls in rows
        /// of two and sizes the panel. Calling it again without Clear throws, because
        /// dtControls.Add rejects a condition that is already present.
        /// </summary>
        public void InitControls()
        {
            int maxLabelWidthLeft = 0;
            int maxLabelWidthRight = 0;
            List<TmpCdtControl> controls = new List<TmpCdtControl>();
            int panelHeight, panelWidth;
            Point point = new Point(GAP_WIDTH, GAP_HEIGHT);
            for (int i = 0; i < matrix.MatrixObject.SearchConditions.Count; i++)
            {
                MatrixSearchCondition msc = matrix.MatrixObject.SearchConditions[i];
                TmpCdtControl tmpControl = AddCondition(msc, matrix.SearchPanel);
                // A visible condition gets a layout slot even when its view is Empty, so an Empty
                // entry leaves a gap in the grid instead of shifting the later controls.
                if (msc.Visible)
                {
                    controls.Add(tmpControl);
                }
                if (msc.ViewType == ViewType.Empty)
                {
                    continue;
                }
                if (msc.Visible)
                {
                    // The parity of the visible count picks the column: the 1st, 3rd, 5th visible
                    // controls go left and the others go right, so each column's labels are sized
                    // to that column's own widest label.
                    if (controls.Count % 2 == 1)
                    {
                        if (tmpControl.Label.PreferredSize.Width > maxLabelWidthLeft)
                        {
                            maxLabelWidthLeft = tmpControl.Label.PreferredSize.Width;
                        }
                    }
                    else
                    {
                        if (tmpControl.Label.PreferredSize.Width > maxLabelWidthRight)
                        {
                            maxLabelWidthRight = tmpControl.Label.PreferredSize.Width;
                        }
                    }
                }

                // Hidden conditions are still registered, so their default values still take part
                // in CreateConditionString.
                dtControls.Add(msc, tmpControl);
                MatrixSearchCondition[] cdts = null;
                // Conditions that share a Name share one two-slot array. Slot 0 holds the start or
                // single condition and slot 1 the end of a range. A second non-range condition
                // with the same name replaces slot 0.
                if (dtConditions.ContainsKey(msc.Name))
                {
                    cdts = dtConditions[msc.Name];
                }
                else
                {
                    cdts = new MatrixSearchCondition[2];
                    dtConditions.Add(msc.Name, cdts);
                }
                //指定默认时间格式
                switch (msc.Type)
                {
                    // Range bounds are expected to use the DateSelect view because the editor is
                    // cast to MdtInputDateEx. The default value is read by ChangeDate as a
                    // relative tenor, so an empty default shows the current date.
                    case SelectConditionType.BetweenEnd:
                        cdts[1] = msc;
                        (tmpControl.Edit as MdtInputDateEx).CurrentDate = ChangeDate(msc.DefaultValue);
                        break;
                    case SelectConditionType.BetweenStart:
                        cdts[0] = msc;
                        (tmpControl.Edit as MdtInputDateEx).CurrentDate = ChangeDate(msc.DefaultValue);
                        break;
                    default:
                        cdts[0] = msc;
                        // With no default the editor keeps its own initial value, e.g. the current
                        // date that AddCondition sets on a date editor.
                        if (!string.IsNullOrEmpty(msc.DefaultValue))
                        {
                            tmpControl.Edit.EditValue = msc.DefaultValue;
                        }
                        break;
                }
            }
            panelHeight = 0;
            panelWidth = 0;
            point.X = GAP_WIDTH;
            // Each pass lays out one row: a left control, then a right control if one remains, so
            // i advances by one or two. With a left label width of 60 and a right one of 80, the
            // left label sits at x 5, the left editor at 70, the right label at 70 + 150 + 40 =
            // 260 and the right editor at 345.
            for (int i = 0; i < controls.Count;)
            {
                TmpCdtControl tmpControl = controls[i];
                if (tmpControl.Edit != null && tmpControl.Label != null)
                {
                    matrix.SearchPanel.Controls.Add(tmpControl.Label);
                    matrix.SearchPanel.Controls.Add(tmpControl.Edit);
                    // The label is set 2 pixels below its editor's top. Its width is fixed to the
                    // column maximum so that every editor in a column lines up.
                    tmpControl.Label.Location = new Point(point.X, point.Y + 2);
                    tmpControl.Label.Size = new Size(maxLabelWidthLeft, LABEL_HEIGHT);
                    point.X += maxLabelWidthLeft + GAP_WIDTH;
                    tmpControl.Edit.Location = point;
                    tmpControl.Edit.Size = new Size(EDIT_WIDTH, EDIT_HEIGHT);
                }
                else
                {
                    // An Empty slot has no controls but still advances x as if a label were there,
                    // which keeps the right column aligned.
                    point.X = point.X + maxLabelWidthLeft + GAP_WIDTH;
                }
                //下一个

                ++i;
                if (i < controls.Count)
                {
                    point.X = point.X + EDIT_WIDTH + GAP_COLUMN;
                    tmpControl = controls[i];
                    if (tmpControl.Edit != null && tmpControl.Label != null)
                    {
                        matrix.SearchPanel.Controls.Add(tmpControl.Label);
                        matrix.SearchPanel.Controls.Add(tmpControl.Edit);
                        //添加完后才得到正确的大小 
                        tmpControl.Label.Location = new Point(point.X, point.Y + 2);
                        tmpControl.Label.Size = new Size(maxLabelWidthRight, LABEL_HEIGHT);
                        point.X += maxLabelWidthRight + GAP_WIDTH;
                        tmpControl.Edit.Location = point;
                        tmpControl.Edit.Size = new Size(EDIT_WIDTH, EDIT_HEIGHT);
                    }
                    else
                    {
                        point.X += maxLabelWidthRight + GAP_WIDTH;
                    }
                    ++i;
                }
                // Only the first row (where i is at most 2) sets the panel width. With the example
                // above it is 345 + 150 + 5 = 500, and with a single control it is 70 + 150 + 5 =
                // 225.
                if (i <= 2)
                {
                    panelWidth = point.X + EDIT_WIDTH + GAP_WIDTH;
                }
                // Each row takes 26 pixels, so the final height is 5 plus 26 per row. Three
                // visible controls make two rows and a height of 57; with none, the panel gets
                // width 0 and height 5.
                point.Y += (EDIT_HEIGHT + GAP_HEIGHT);
                point.X = GAP_WIDTH;
            }
            panelHeight = point.Y;
            matrix.SearchPanel.Size = new Size(panelWidth, panelHeight);
        }

        /// <summary>
        /// Creates the label and the editor that match the condition's view type without adding
        /// them to the panel. Input and any unlisted view type get a plain TextEdit, and Empty
        /// comes back with both Label and Edit null.
        /// </summary>
        private TmpCdtControl AddCondition(MatrixSearchCondition msc, PanelControl panelControl)
        {
            TmpCdtControl tmpC = new TmpCdtControl();
            tmpC.Label = new LabelControl();
            tmpC.Label.Text = msc.DisplayName + ":";
            tmpC.Label.Appearance.Options.UseTextOptions = true;
            tmpC.Label.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            tmpC.Label.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            BaseEdit edit = null;
            switch (msc.ViewType)
            {
                case ViewType.AmountInput:
                    {
                        InputBox cdTemp = new InputBox();
                        cdTemp.ValueType = InputType.AmountInput;
                        edit = cdTemp;
                        break;
                    }
                case ViewType.ComplexSelect:
                    {
                        edit = new ComplexEdit();
                        (edit as ComplexEdit).Method = msc.DataSource;
                        break;
                    }
                case ViewType.DateSelect:
                    {
                        MdtInputDateEx cdTemp = new MdtInputDateEx();
                        cdTemp.CurrentDate = DateTime.Now;
                        cdTemp.Properties.Appearance.Font = Constant.UISeting.DefFont;
                        edit = cdTemp;
                        break;
                    }
                case ViewType.Empty:
                {
                    tmpC.Label.Dispose();
                    tmpC.Label = null;
                    break;
                }
                case ViewType.Input:
                default:
                    {
                        edit = new TextEdit();
                        break;
                    }
                case ViewType.SimpleSelect:
                    {
                        CommonBoxEx cdTemp = new CommonBoxEx();
                        // Typing is disabled so only listed values can be chosen, unlike
                        // EditSelect.
                        cdTemp.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                        edit = cdTemp;
                        break;
                    }
                case ViewType.EditSelect:
                    {
                        edit = new CommonBoxEx();
                        break;
                    }
            }
            tmpC.Edit = edit;
            // Data source strings are applied only to SimpleSelect and EditSelect combos; other
            // view types fetch them but ignore them.
            if (msc.DataSource != null && msc.ViewType != ViewType.ComplexSelect)
            {
                string[] values = FilterHandler.GetStringsFromMethod(msc.DataSource); 
                if (values != null)
                {
                    switch (msc.ViewType)
                    {
                        case ViewType.SimpleSelect:
                        case ViewType.EditSelect:
                            {
                                InitCombo(tmpC.Edit as CommonBoxEx, values, msc.ShowAll);
                                break;
                            }
                    }
                }
            }
            return tmpC;
        }
        /// <summary>
        /// Each value with exactly three parts split on ';' becomes a row with Key, EN and CN
        /// columns, and any other value becomes a plain item. For example "a;b;c" gives Key a, EN b
        /// and CN c, while "a;b" is added as the text "a;b".
        /// </summary>
        private void InitCombo(CommonBoxEx comboBoxEdit, String[] values, bool showAll)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Key");
            dt.Columns.Add("EN");
            dt.Columns.Add("CN");
            // The blank showAll row goes only into the table, so it shows up only when at least
            // one value has three parts.
            if(showAll)
            {
                 DataRow r= dt.NewRow();
                 r["Key"] = ""; r["EN"] = ""; r["CN"] = "";
                 dt.Rows.Add(r);
            }
            bool hasDs = false;
            comboBoxEdit.ViewMember = "Key";
            comboBoxEdit.ViewMemberDefault = "EN";
            comboBoxEdit.ViewMemberCN = "CN";
            foreach (string item in values)
            {
                String[] info = item.Split(';');
                if (info.Length == 3)
                {
                    DataRow r = dt.NewRow();
                    r["Key"] = info[0]; r["EN"] = info[1]; r["CN"] = info[2];
                    dt.Rows.Add(r);
                    hasDs = true;
                }
                else
                {
                    comboBoxEdit.Properties.Items.Add(item);
                }
            }
            // A single three-part value switches the whole combo to table mode, while plain items
            // added beside it stay in Properties.Items.
            if (hasDs)
            {
                comboBoxEdit.DataSourceStyle = DataSourceStyleEnum.DataSource;
                comboBoxEdit.DataSource = dt;
                comboBoxEdit.RefreshDataSource();
            }
            // Only the plain item list gets a first-item preselection.
            if (comboBoxEdit.Properties.Items.Count > 0)
            {
                comboBoxEdit.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Sets each registered label to the condition's DisplayName, without the colon that
        /// AddCondition appends. Empty conditions are not in dtControls, so every label reached
        /// here exists.
        /// </summary>
        internal void SetLabelText()
        {
            foreach (MatrixSearchCondition msc in dtControls.Keys)
            {
                dtControls[msc].Label.Text = msc.DisplayName;
            }
        }

        /// <summary>
        /// First reads each editor into dt, keeping only values that are non-blank after trimming,
        /// then converts, substitutes and XML-escapes them. It then walks the name groups in
        /// dtConditions and writes one element for each group that has a value. With no values the
        /// result is just the empty FILTER/CRITERIA wrapper.
        /// </summary>
        public String CreateConditionString()
        {
            Dictionary<MatrixSearchCondition, string> dt = new Dictionary<MatrixSearchCondition, string>();
            foreach (MatrixSearchCondition msc in dtControls.Keys)
            {
                String value = (dtControls[msc].Edit.EditValue ?? "").ToString().Trim();
                if (!string.IsNullOrEmpty(value))
                {
                    switch (msc.ViewType)
                    {
                        case ViewType.DateSelect:
                            value = Regex.Replace(value, @"\D", "");//只保留数字
                            // With a Format, the digits are read as yyyyMMdd and rewritten in that
                            // format. If they do not parse, TryParseExact leaves
                            // DateTime.MinValue, and that value is what gets formatted.
                            if (!string.IsNullOrEmpty(msc.Format))
                            {
                                DateTime transdate = DateTime.Now;
                                DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out transdate);
                                value = transdate.ToString(msc.Format, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                            }
                            break;
                        case ViewType.ComplexSelect:
                            // Multiple picks are rejoined with the backtick, so the filter uses
                            // one separator whatever the editor's own separator is.
                            string spliter = (dtControls[msc].Edit as ComplexEdit).ValueSplit;
                            value = value.Replace(spliter, FILTER_SPLIT_CHAR);
                            break;
                    }
                    // A Replace template wraps the value, and every %_Name_% in it is replaced.
                    // For example, template "%_code_%%" with name code and value AB gives "AB%",
                    // which a LikeOrEqualTo condition then sends as Like.
                    if (!string.IsNullOrEmpty(msc.Replace))
                    {
                        value = msc.Replace.Replace("%_" + msc.Name + "_%", value);
                    }
                    // Escaping &, <, >, quote and apostrophe lets the value sit inside the XML
                    // element text; the element name itself is the raw condition name.
                    dt.Add(msc, System.Security.SecurityElement.Escape(value));
                }
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<FILTER><CRITERIA>");
            // Each group is read through slot 0, so every name needs a start or single condition;
            // a group holding only a BetweenEnd would have a null slot 0.
            foreach (MatrixSearchCondition[] cs in dtConditions.Values)
            {
                SelectConditionType option = cs[0].Type;
                string startV = "";
                string endV = "";
                string name = cs[0].Name;
                switch (option)
                {
                    case SelectConditionType.BetweenStart:
                        {
                            MatrixSearchCondition start = cs[0];
                            MatrixSearchCondition end = cs[1];
                            // A range is written only when both bounds have values, e.g. <Date
                            // opt='Between'>start`end</Date>; a single filled bound is dropped.
                            if (dt.ContainsKey(start) && dt.ContainsKey(end))
                            {
                                startV = dt[start];
                                endV = dt[end];
                                sb.Append("<").Append(name).Append(" opt='Between'>");
                                sb.Append(startV).Append(FILTER_SPLIT_CHAR).Append(endV);
                                sb.Append("</").Append(name).Append(">");
                            }
                            break;
                        }
                    case SelectConditionType.LikeOrEqualTo:
                        {
                            if (dt.ContainsKey(cs[0]))
                            {
                                startV = dt[cs[0]];
                                // a value containing "%" or "_" is searched with Like, otherwise with EqualTo
                                if (startV.Contains("%")||startV.Contains("_"))
                                {
                                    option = SelectConditionType.Like;
                                }
                                else
                                {
                                    option = SelectConditionType.EqualTo;
                                }
                                sb.Append("<").Append(name).Append(" opt='").Append(option).Append("'>");
                                sb.Append(startV);
                                sb.Append("</").Append(name).Append(">");
                            }
                            break;
                        }
                    default:
                        {
                            if (dt.ContainsKey(cs[0]))
                            {
                                startV = dt[cs[0]];
                                // The opt attribute is the enum member name of the condition type,
                                // e.g. opt='EqualTo'.
                                sb.Append("<").Append(name).Append(" opt='").Append(option).Append("'>");
                                sb.Append(startV);
                                sb.Append("</").Append(name).Append(">");
                            }
                            break;
                        }
                }
            }
            sb.Append("</CRITERIA></FILTER>");
            return sb.ToString();

        }
    }
    /// <summary>
    /// Pairs a condition's label with its editor; both are null for an Empty view.
    /// </summary>
    class TmpCdtControl
    {
        private LabelControl label;
        private BaseEdit edit;
        public LabelControl Label
        {
            get { return label; }
            set { label = value; }
        }
        public BaseEdit Edit
        {
            get { return edit; }
            set { edit = value; }
        }
    }
}
