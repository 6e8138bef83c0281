// J5 search panel (SearchHandler) and J6 ComplexSelect popup (ComplexEdit, ComplexEditPopupForm, ComplexEditGrid),
// driven as the host drives the Matrix: parameter, toolbar clicks, typed values, clicks in the popup's grid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brivalin.MainStation;
using Brivalin.Pingo.Utils.UI.Inputbox;
using Brivalin.Pingo.Utils.UI.Matrix.Edit;
using DevExpress.XtraEditors;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test stages the trades table, starts a search matrix with its conditions, sets values
    /// in the panel's edits or the popup grid, then presses Refresh and checks either the criteria
    /// the query method received or the rows shown.
    /// </summary>
    public class SearchTests
    {
        /// <summary>
        /// TODAY and OLD are placeholders that WriteTrades replaces: D001 to D003 are dated today,
        /// E004 thirty days back.
        /// </summary>
        const string Trades =
            "<ROWS>" +
            "<ROW><DEALNO>D001</DEALNO><STATUS>Valid</STATUS><QTY>100</QTY><TRADER>T1</TRADER><TRADEDATE>TODAY</TRADEDATE></ROW>" +
            "<ROW><DEALNO>D002</DEALNO><STATUS>Pending</STATUS><QTY>2500</QTY><TRADER>T2</TRADER><TRADEDATE>TODAY</TRADEDATE></ROW>" +
            "<ROW><DEALNO>D003</DEALNO><STATUS>Valid</STATUS><QTY>4000</QTY><TRADER>T3</TRADER><TRADEDATE>TODAY</TRADEDATE></ROW>" +
            "<ROW><DEALNO>E004</DEALNO><STATUS>Valid</STATUS><QTY>5000</QTY><TRADER>T1</TRADER><TRADEDATE>OLD</TRADEDATE></ROW>" +
            "</ROWS>";

        /// <summary>The refresh method of the search objects: the trades table; keeps the criteria it was given.</summary>
        public static string SearchTrades(string[] args)
        {
            // The method is reached by name from the source string, so the first argument is
            // handed back to the tests through an AppDomain slot; null args store null.
            AppDomain.CurrentDomain.SetData("SearchTests.Criteria", args == null ? null : args[0]);
            return QueryService.Xml(QueryService.Select("SearchTrades", args));
        }

        /// <summary>The lists of the ComplexSelect sources (WebService and UrlData).</summary>
        public static string Traders() { return QueryService.Xml(QueryService.Select("SearchTraders", null)); }

        /// <summary>
        /// The UrlData source takes rows as a list of hashtables, while the WebService source takes
        /// the same table as an XML string.
        /// </summary>
        public static List<Hashtable> TraderRows() { return QueryService.Hashtables(QueryService.Select("SearchTraders", null)); }

        static string Criteria { get { return AppDomain.CurrentDomain.GetData("SearchTests.Criteria") as string; } }

        static string Source(string type, string value, string keys = "", string fields = "", string root = "")
        {
            // keys and fields are comma lists turned into CustomKeys and UpdateFields; an empty
            // list leaves its element out, and root defaults to an empty RootNode.
            return "<Source Type='" + type + "'><Value>" + value + "</Value></Source><Updates><MUpdate RootNode='" + root + "'>"
                + (keys == "" ? "" : "<CustomKeys>" + string.Join("", keys.Split(',').Select(k => "<string>" + k + "</string>")) + "</CustomKeys>")
                + (fields == "" ? "" : "<UpdateFields>" + string.Join("", fields.Split(',').Select(k => "<string>" + k + "</string>")) + "</UpdateFields>")
                + "</MUpdate></Updates>";
        }

        static string SearchObject(string conditions)
        {
            // A fresh GUID in Name gives each started object a distinct name;
            // ConditionVisible='true' builds the search panel shown.
            return Host.Content(
                "<MatrixObject ViewType='GridView' BarVisible='true' ConditionVisible='true' ImmediateRefresh='false'>" +
                "<ViewName>Search</ViewName><ViewNameCN>查询</ViewNameCN><Name>Search" + Guid.NewGuid().ToString("N") + "</Name>" +
                "<Fields><MField Name='DEALNO' ViewName='Deal No' IsKey='true' Type='String' />" +
                "<MField Name='STATUS' ViewName='Status' Type='String' /><MField Name='QTY' ViewName='Qty' Type='Integer' />" +
                "<MField Name='TRADER' ViewName='Trader' Type='String' /><MField Name='TRADEDATE' ViewName='Date' Type='String' /></Fields>" +
                "<RefreshMethod>" + Source("WebService", "Tests.SearchTests,Tests:SearchTrades", root: "//ROW") + "</RefreshMethod>" +
                "<SearchConditions>" + conditions + "</SearchConditions>" +
                "</MatrixObject>");
        }

        static Control Panel(Control matrix)
        {
            // Searches all descendants; indexing [0] throws if no panel was built.
            return matrix.Controls.Find("pcSearchCondition", true)[0];
        }

        static ToolStripItem ToolItem(Control matrix, string text)
        {
            return Descendants(matrix).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).First(i => i.Text == text);
        }

        static IEnumerable<Control> Descendants(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in Descendants(child)) yield return d;
            }
        }

        /// <summary>The panel's edits by their label text, in panel order.</summary>
        static Dictionary<string, BaseEdit> Edits(Control panel)
        {
            Dictionary<string, BaseEdit> result = new Dictionary<string, BaseEdit>();
            Control[] cs = panel.Controls.Cast<Control>().ToArray();
            // Relies on the panel's children alternating label then edit; the label text without a
            // trailing colon is the key, a trailing unpaired control is skipped, and Add throws if
            // two labels read the same.
            for (int i = 0; i + 1 < cs.Length; i += 2)
            {
                result.Add(((LabelControl)cs[i]).Text.TrimEnd(':'), (BaseEdit)cs[i + 1]);
            }
            return result;
        }

        static string[] Deals(Brivalin.Pingo.Utils.UI.Matrix.Matrix matrix)
        {
            var view = matrix.GridView;
            // Sorted, so asserts compare the set of deals and not the view's row order.
            return Enumerable.Range(0, view.RowCount).Select(i => Convert.ToString(view.GetRowCellValue(i, "DEALNO"))).OrderBy(s => s).ToArray();
        }

        static void Refresh(Brivalin.Pingo.Utils.UI.Matrix.Matrix matrix)
        {
            // Clearing the slot first means the wait ends only after a new call of SearchTrades,
            // not on the criteria of an earlier refresh.
            AppDomain.CurrentDomain.SetData("SearchTests.Criteria", null);
            ToolItem(matrix, "Refresh").PerformClick();
            // The Refresh item being enabled again marks the end of the refresh.
            Assert.True(Host.PumpUntil(() => Criteria != null && ToolItem(matrix, "Refresh").Enabled), "no refresh");
            Host.Pump(100);
        }

        static void WriteTrades()
        {
            // Dates are written as yyyyMMdd from today, so a range of 7 days back to a month ahead
            // covers D001 to D003 and leaves out E004.
            Host.Data("SearchTrades.xml", Trades.Replace("TODAY", DateTime.Today.ToString("yyyyMMdd")).Replace("OLD", DateTime.Today.AddDays(-30).ToString("yyyyMMdd")));
        }

        [Fact]
        public void SearchPanel_ShowsConditionControls_PanelButtonToggles_RefreshQueriesWithEnteredValues()
        {
            Host.Run(() =>
            {
                WriteTrades();
                var matrix = Host.Start(SearchObject(
                    "<MSearchCdt Name='DEALNO' ViewName='Deal' ViewType='Input' Type='LikeOrEqualTo' />" +
                    "<MSearchCdt Name='STATUS' ViewName='Status' ViewType='SimpleSelect' Type='EqualTo' DefaultValue='Valid'><DataSource>" +
                        Source("String", "Valid;Valid;有效,Pending;Pending;待定") + "</DataSource></MSearchCdt>" +
                    "<MSearchCdt Name='QTY' ViewName='Min Qty' ViewType='AmountInput' Type='GreaterThanOrEqualTo' />" +
                    "<MSearchCdt Name='GAP' ViewType='Empty' />" +
                    "<MSearchCdt Name='TRADEDATE' ViewName='From' ViewType='DateSelect' Type='BetweenStart' DefaultValue='-7D' />" +
                    "<MSearchCdt Name='TRADEDATE' ViewName='To' ViewType='DateSelect' Type='BetweenEnd' DefaultValue='1M' />" +
                    "<MSearchCdt Name='TRADER' ViewName='Trader' ViewType='ComplexSelect' Type='EqualTo'><DataSource>" +
                        Source("String", "ID,NAME;T1,Tom;T2,Ann;T3,Joe", keys: "ID") + "</DataSource></MSearchCdt>"));

                Control panel = Panel(matrix);
                Assert.True(panel.Visible);
                var edits = Edits(panel);
                // The Empty GAP condition gets no label and edit, so six keys remain in condition
                // order.
                Assert.Equal(new[] { "Deal", "Status", "Min Qty", "From", "To", "Trader" }, edits.Keys.ToArray());
                Assert.IsType<TextEdit>(edits["Deal"]);
                var status = Assert.IsType<CommonBoxEx>(edits["Status"]);
                // DefaultValue sets Valid, and DropDownList limits the SimpleSelect to its listed
                // items.
                Assert.Equal("Valid", status.EditValue);
                Assert.Equal(ComboBoxStyle.DropDownList, status.Controls.OfType<ComboBox>().Single().DropDownStyle);
                Assert.IsType<InputBox>(edits["Min Qty"]);
                // -7D counts seven days back from today and 1M one month ahead.
                Assert.Equal(DateTime.Today.AddDays(-7), Assert.IsType<MdtInputDateEx>(edits["From"]).CurrentDate);
                Assert.Equal(DateTime.Today.AddMonths(1), ((MdtInputDateEx)edits["To"]).CurrentDate);
                Assert.IsType<ComplexEdit>(edits["Trader"]);
                // two columns: Deal | Status, Min Qty | (gap), From | To, Trader
                Assert.Equal(edits["Deal"].Top, edits["Status"].Top);
                Assert.True(edits["Status"].Left > edits["Deal"].Right);
                Assert.Equal(edits["Deal"].Left, edits["Min Qty"].Left);
                Assert.True(edits["Min Qty"].Top > edits["Deal"].Top);
                Assert.Equal(edits["Status"].Left, edits["To"].Left);
                // The gap takes the right slot beside Min Qty, so From starts the next row on the
                // left with To beside it.
                Assert.Equal(edits["Deal"].Left, edits["From"].Left);
                Assert.Equal(edits["From"].Top, edits["To"].Top);
                Assert.True(edits["From"].Top > edits["Min Qty"].Top);

                // Each click of Panel flips the panel's visibility.
                ToolItem(matrix, "Panel").PerformClick();
                Assert.False(panel.Visible);
                ToolItem(matrix, "Panel").PerformClick();
                Assert.True(panel.Visible);

                // Status stays Valid and the dates cover today. D001 fails on QTY 100 < 2000, D002
                // is Pending with trader T2, E004 fails D% and the date range, leaving D003 (T3,
                // 4000).
                edits["Deal"].Text = "D%";
                edits["Min Qty"].Text = "2000";
                edits["Trader"].EditValue = "T1+T3";
                Refresh(matrix);
                Assert.Equal(new[] { "D003" }, Deals(matrix));
            });
        }
    

        [Fact]
        public void CriteriaString_BetweenPairs_LikeOrEqualTo_ReplaceTemplate_DateFormat_ComplexSplit()
        {
            Host.Run(() =>
            {
                WriteTrades();
                var matrix = Host.Start(SearchObject(
                    "<MSearchCdt Name='DEALNO' ViewName='Deal' ViewType='Input' Type='LikeOrEqualTo' />" +
                    "<MSearchCdt Name='STATUS' ViewName='Status' ViewType='Input' Type='NotEqualTo' Replace='%_STATUS_%ed' />" +
                    "<MSearchCdt Name='TRADEDATE' ViewName='From' ViewType='DateSelect' Type='BetweenStart' Format='yyyy/MM/dd' />" +
                    "<MSearchCdt Name='TRADEDATE' ViewName='To' ViewType='DateSelect' Type='BetweenEnd' Format='yyyy/MM/dd' />" +
                    "<MSearchCdt Name='SETTLE' ViewName='Settle' ViewType='DateSelect' Type='LessThan' />" +
                    "<MSearchCdt Name='TRADER' ViewName='Trader' ViewType='ComplexSelect' Type='In'><DataSource>" +
                        Source("String", "ID,NAME;T1,Tom;T2,Ann", keys: "ID") + "</DataSource></MSearchCdt>"));
                var edits = Edits(Panel(matrix));
                // D_0% holds both wildcards, so DEALNO goes out as Like; the Status text is
                // trimmed and put in place of _STATUS_ in the Replace template, giving Cancelled.
                edits["Deal"].Text = "D_0%";
                edits["Status"].Text = " Cancell ";
                // BetweenStart and BetweenEnd on one field join into one Between, the two dates in
                // their Format split by a backtick; Settle has no Format and goes out as yyyyMMdd.
                edits["From"].EditValue = "2026-12-01";
                edits["To"].EditValue = "2026-12-31";
                edits["Settle"].EditValue = "2027-01-05";
                // For In, the plus-joined keys are sent split by a backtick: T1+T2 becomes T1`T2.
                edits["Trader"].EditValue = "T1+T2";
                Refresh(matrix);
                Assert.Equal("<FILTER><CRITERIA><DEALNO opt='Like'>D_0%</DEALNO><STATUS opt='NotEqualTo'>Cancelled</STATUS>"
                    + "<TRADEDATE opt='Between'>2026/12/01`2026/12/31</TRADEDATE><SETTLE opt='LessThan'>20270105</SETTLE>"
                    + "<TRADER opt='In'>T1`T2</TRADER></CRITERIA></FILTER>", Criteria);

                // a value without % or _ is EqualTo; empty values are left out
                edits["Deal"].Text = "D001";
                // Empty values leave their elements out; the dates keep the values set above.
                edits["Status"].Text = "";
                edits["Trader"].EditValue = "";
                Refresh(matrix);
                Assert.Equal("<FILTER><CRITERIA><DEALNO opt='EqualTo'>D001</DEALNO><TRADEDATE opt='Between'>2026/12/01`2026/12/31</TRADEDATE>"
                    + "<SETTLE opt='LessThan'>20270105</SETTLE></CRITERIA></FILTER>", Criteria);

                // markup typed into a value stays text in the criteria
                edits["Deal"].Text = "A<B>&C";
                Refresh(matrix);
                // <, > and & are escaped, so typed text cannot add elements to the FILTER.
                Assert.StartsWith("<FILTER><CRITERIA><DEALNO opt='EqualTo'>A&lt;B&gt;&amp;C</DEALNO>", Criteria);
            });
        }

        static Form PopupForm()
        {
            // The one visible popup, or null when none is shown; SingleOrDefault throws if two are
            // visible.
            return Application.OpenForms.Cast<Form>().OfType<ComplexEditPopupForm>().SingleOrDefault(f => f.Visible);
        }

        static DataGridView PopupGrid()
        {
            return Descendants(PopupForm()).OfType<DataGridView>().Single();
        }

        static void OpenPopup(ComplexEdit edit)
        {
            // The edit's only Button opens the popup; the wait pumps messages until it is visible.
            edit.Controls.OfType<Button>().Single().PerformClick();
            Assert.True(Host.PumpUntil(() => PopupForm() != null), "popup not shown");
        }

        static void ClickRow(DataGridView grid, int row)
        {
            // Column 1 is the first data column, column 0 holds the checks; the click lands 3
            // pixels inside the cell.
            Rectangle cell = grid.GetCellDisplayRectangle(1, row, false);
            // OnMouseClick is protected, so it is called by reflection to raise the grid's click
            // handling as a real click would.
            var onClick = typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            onClick.Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, cell.X + 3, cell.Y + 3, 0) });
        }

        static bool[] Checks(DataGridView grid)
        {
            // Repaints the grid, then reads column 0 of each row; the bool cast throws if a check
            // cell holds null.
            grid.Refresh();
            return Enumerable.Range(0, grid.RowCount).Select(i => (bool)grid.Rows[i].Cells[0].Value).ToArray();
        }

        [Fact]
        public void ComplexSelect_ClickChecksRows_OkPutsKeysJoinedByPlus_ReopenChecksCurrent()
        {
            Host.Run(() =>
            {
                WriteTrades();
                var matrix = Host.Start(SearchObject(
                    "<MSearchCdt Name='TRADER' ViewName='Trader' ViewType='ComplexSelect' Type='EqualTo'><DataSource>" +
                        Source("String", "ID@Id,NAME@Name@名字;T1,Tom;T2,Ann;T3,Joe", keys: "ID@Id") + "</DataSource></MSearchCdt>"));
                var edit = (ComplexEdit)Edits(Panel(matrix))["Trader"];
                OpenPopup(edit);
                DataGridView grid = PopupGrid();
                Assert.Equal(new[] { "", "Id", "Name" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText.Trim()).ToArray());
                Assert.Equal(new[] { false, false, false }, Checks(grid));
                // Each click toggles its row: row 1 is clicked twice and ends unchecked, leaving
                // rows 0 and 2 checked.
                ClickRow(grid, 0);
                ClickRow(grid, 2);
                ClickRow(grid, 1);
                ClickRow(grid, 1);
                Assert.Equal(new[] { true, false, true }, Checks(grid));
                ((ComplexEditPopupForm)PopupForm()).OkButton.PerformClick();
                Assert.Null(PopupForm());
                // OK joined the checked rows' keys with plus in row order, T1+T3, and closed the
                // popup.
                Assert.Equal("T1+T3", edit.EditValue);

                // Reopening checks the rows whose keys are in the current value, here only row 1.
                edit.EditValue = "T2";
                OpenPopup(edit);
                Assert.Equal(new[] { false, true, false }, Checks(PopupGrid()));
                ((ComplexEditPopupForm)PopupForm()).CloseButton.PerformClick();
                // Close leaves the value as it was.
                Assert.Equal("T2", edit.EditValue);

                // EqualTo T2 is the only condition, so only D002 matches.
                Refresh(matrix);
                Assert.Equal(new[] { "D002" }, Deals(matrix));
            });
        }

        [Fact]
        public void ComplexSelect_FillsFromWebServiceAndUrlData_ColumnsFromCustomKeysAndUpdateFields()
        {
            Host.Run(() =>
            {
                const string items = "<ROWS><ROW><CODE>T1</CODE><NAME>Tom</NAME><DESK>FX</DESK></ROW><ROW><CODE>T2</CODE><NAME>Ann</NAME><DESK>MM</DESK></ROW></ROWS>";
                // Both popups read this table: the WebService one as XML under //ROW, the UrlData
                // one as hashtables.
                Host.Data("SearchTraders.xml", items);
                var matrix = Host.Start(SearchObject(
                    "<MSearchCdt Name='TRADER' ViewName='Web' ViewType='ComplexSelect' Type='EqualTo'><DataSource>" +
                        Source("WebService", "Tests.SearchTests,Tests:Traders", "CODE@Code@代码", "NAME@Name@名字,DESK", "//ROW") + "</DataSource></MSearchCdt>" +
                    "<MSearchCdt Name='DESK' ViewName='Url' ViewType='ComplexSelect' Type='EqualTo'><DataSource>" +
                        Source("UrlData", "Tests.SearchTests,Tests:TraderRows", "DESK@Desk", "NAME@Name@名字") + "</DataSource></MSearchCdt>"));
                var edits = Edits(Panel(matrix));

                OpenPopup((ComplexEdit)edits["Web"]);
                DataGridView grid = PopupGrid();
                // Columns come from CustomKeys, then UpdateFields; DESK has no caption, so its
                // header is the field name.
                Assert.Equal(new[] { "", "Code", "Name", "DESK" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText.Trim()).ToArray());
                Assert.Equal("Ann", grid.Rows[1].Cells[2].Value);
                ClickRow(grid, 1);
                ((ComplexEditPopupForm)PopupForm()).OkButton.PerformClick();
                // Row 1 is Ann with code T2, which becomes the value.
                Assert.Equal("T2", edits["Web"].EditValue);

                OpenPopup((ComplexEdit)edits["Url"]);
                grid = PopupGrid();
                Assert.Equal(new[] { "", "Desk", "Name" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText.Trim()).ToArray());
                ClickRow(grid, 0);
                ClickRow(grid, 1);
                ((ComplexEditPopupForm)PopupForm()).OkButton.PerformClick();
                // Both rows checked give their DESK keys joined: FX+MM.
                Assert.Equal("FX+MM", edits["Url"].EditValue);
            });
        }

        [Fact]
        public void EditSelect_WithDataSource_LoadsItsItems_PickedOneQueries()
        {
            Host.Run(() =>
            {
                WriteTrades();
                var matrix = Host.Start(SearchObject(
                    "<MSearchCdt Name='STATUS' ViewName='Status' ViewType='EditSelect' Type='EqualTo' ShowAll='false'><DataSource>" +
                        Source("String", "Valid;Valid;有效,Pending;Pending;待定") + "</DataSource></MSearchCdt>"));
                var status = Assert.IsType<CommonBoxEx>(Edits(Panel(matrix))["Status"]);
                ComboBox combo = status.Controls.OfType<ComboBox>().Single();
                Assert.Equal(new[] { "Valid", "Pending" }, combo.Items.Cast<object>().Select(Convert.ToString).ToArray());
                // Unlike the SimpleSelect above, EditSelect leaves the box editable.
                Assert.NotEqual(ComboBoxStyle.DropDownList, combo.DropDownStyle);
                // Index 1 is Pending, which only D002 has.
                combo.SelectedIndex = 1;
                Refresh(matrix);
                Assert.Equal(new[] { "D002" }, Deals(matrix));
            });
        }
    }
}
