// Refresh fills the grid (issue 3): WebService and UrlData sources, typed and computed values, the branch
// rule, RefreshMatrix(value), cell colours (status, MStyle, theme) and the column operations.
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Brivalin.Pingo.Utils.UI.Matrix;
using DevExpress.XtraGrid.Columns;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test runs on Host.Run, stages the rows a query method reads with Host.Data, starts a
    /// Matrix from XML built by the helpers below, then waits on the grid and checks cell values;
    /// tests that change shared static settings (branch user, theme) put them back in finally.
    /// </summary>
    public class RefreshTests
    {
        /// <summary>
        /// Prefix of every Source value: type and assembly, then a colon before the method name
        /// that Obj appends, so Query + "QueryXml" names the QueryXml method.
        /// </summary>
        const string Query = "Brivalin.MainStation.QueryService,Stubs:";

        /// <summary>
        /// Builds one MField whose ViewName repeats Name; extra is spliced in as raw attributes and
        /// inner as child markup, which is how Op makes a computed field. Values are concatenated
        /// as given, so they must not hold an apostrophe or markup characters.
        /// </summary>
        static string Field(string name, string type = "String", string extra = "", string inner = "")
        {
            return "<MField Name='" + name + "' ViewName='" + name + "' Type='" + type + "' " + extra + ">" + inner + "</MField>";
        }

        /// <summary>
        /// Each argument becomes one string in the ArgsList, in the given order; arguments written
        /// V@n act as constants in the operations below (V@5 adds 5), the others name fields.
        /// </summary>
        static string Op(string name, params string[] args)
        {
            return "<Operation Name='" + name + "'><ArgsList>" + string.Concat(args.Select(a => "<string>" + a + "</string>")) + "</ArgsList></Operation>";
        }

        /// <summary>
        /// Wraps fields and a refresh source into a MatrixObject; the default single MUpdate reads
        /// rows from //ROW, and extra is appended after RefreshMethod, which is where CustomOption
        /// goes.
        /// </summary>
        static string Obj(string name, string fields, string source, string method, string updates = "<MUpdate RootNode='//ROW' />", string extra = "")
        {
            return "<MatrixObject ViewType='GridView' BarVisible='true' ConditionVisible='false' ImmediateRefresh='true'>"
                + "<ViewName>" + name + "</ViewName><Name>" + name + "</Name><Fields>" + fields + "</Fields>"
                + "<RefreshMethod><Source Type='" + source + "'><Value>" + Query + method + "</Value></Source><Updates>" + updates + "</Updates></RefreshMethod>"
                + extra + "</MatrixObject>";
        }

        /// <summary>
        /// Rows("a", "b") gives
        /// &lt;ROWS&gt;&lt;ROW&gt;a&lt;/ROW&gt;&lt;ROW&gt;b&lt;/ROW&gt;&lt;/ROWS&gt;; with no
        /// arguments it gives an empty ROWS element.
        /// </summary>
        static string Rows(params string[] rows)
        {
            return "<ROWS>" + string.Concat(rows.Select(r => "<ROW>" + r + "</ROW>")) + "</ROWS>";
        }

        static object Cell(Matrix m, int row, string field)
        {
            return m.GridView.GetRowCellValue(row, field);
        }

        static string[] Keys(Matrix m, string field = "DEALNO")
        {
            // Reads the field from each view row in view order; the string cast throws on a
            // non-string value, so only string columns fit here.
            return Enumerable.Range(0, m.GridView.RowCount).Select(i => (string)Cell(m, i, field)).ToArray();
        }

        static bool Loading(Matrix m)
        {
            // The matrix counts as loading while a child control keyed loadingMark is present.
            return m.Controls.ContainsKey("loadingMark");
        }

        /// <summary>Pumps until the refresh has ended (loading mark gone) with the given row count.</summary>
        static void WaitRows(Matrix m, int count)
        {
            // All three must hold together: mark gone, view row count and data source count equal
            // to count, so a refresh that has shown some rows but not ended keeps the wait going;
            // on timeout the message shows the row count reached.
            Assert.True(Host.PumpUntil(() => !Loading(m) && m.GridView.RowCount == count && m.DataSource.Count == count),
                "rows: " + m.GridView.RowCount);
            Host.Pump(300); // the refresh thread ends (filter items enabled, refreshing flag cleared)
        }

        static ToolStripItem ToolItem(Control root, string text)
        {
            // Depth-first: the items of each ToolStrip met are matched by Text before its children
            // are searched; returns the first match or null, and callers use the result directly,
            // so a missing item ends in a NullReferenceException.
            foreach (Control c in root.Controls)
            {
                ToolStrip strip = c as ToolStrip;
                if (strip != null)
                    foreach (ToolStripItem item in strip.Items)
                        if (item.Text == text)
                            return item;
                ToolStripItem found = ToolItem(c, text);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The cell style the inner DataGridView paints the cell with (its CellFormatting, as on painting).</summary>
        static DataGridViewCellStyle Painted(Matrix m, int row, string field)
        {
            // Takes the first DataGridView inside the GridControl, which is the one that paints
            // the cells.
            DataGridView grid = m.GridControl.Controls.OfType<DataGridView>().First();
            // Each grid column carries its GridColumn in Tag, so the field name picks the column
            // index; First throws if no column has that field.
            int col = grid.Columns.Cast<DataGridViewColumn>().First(c => ((GridColumn)c.Tag).FieldName == field).Index;
            DataGridViewCellStyle style = null;
            // Keeps only the event for this cell, cloning the style so the copy holds the values
            // set during formatting.
            DataGridViewCellFormattingEventHandler h = (s, e) =>
            {
                if (e.RowIndex == row && e.ColumnIndex == col)
                    style = e.CellStyle.Clone();
            };
            grid.CellFormatting += h;
            // Reading FormattedValue raises CellFormatting for this cell; handlers run in attach
            // order, so this one, attached last, sees the style after the matrix's own handlers.
            object unused = grid.Rows[row].Cells[col].FormattedValue;
            // Detached right away so later formatting does not overwrite the captured style.
            grid.CellFormatting -= h;
            // Null here means the event never fired for this cell.
            Assert.NotNull(style);
            return style;
        }

        /// <summary>
        /// The key field every object in these tests shares; Keys reads it by default.
        /// </summary>
        const string DealFields = "<MField Name='DEALNO' ViewName='Deal' Type='String' IsKey='true' />";

        [Fact]
        public void WebServiceRefreshFillsTypedRowsAndComputedField()
        {
            Host.Run(() =>
            {
                // Row 0 gives MARGIN 10.5 - 9.75 = 0.75 and row 1 gives 3 - 4.5 = -1.5; PNL -75 is
                // a ClearSign field, expected back as 75.0, and TRADEDATE 20261203 as 3 December
                // 2026.
                Host.Data("QueryXml.xml", Rows(
                    "<DEALNO>D1</DEALNO><QTY>12</QTY><PRICE>10.5</PRICE><COST>9.75</COST><PNL>-75</PNL><TRADEDATE>20261201</TRADEDATE>",
                    "<DEALNO>D2</DEALNO><QTY>7</QTY><PRICE>3</PRICE><COST>4.5</COST><PNL>20</PNL><TRADEDATE>20261203</TRADEDATE>"));
                string fields = DealFields + Field("QTY", "Integer") + Field("PRICE", "Double") + Field("COST", "Double")
                    + Field("MARGIN", "Double", "", Op("Substract", "PRICE", "COST"))
                    + Field("PNL", "ClearSign") + Field("TRADEDATE", "DateTime");
                Matrix m = Host.Start(Host.Content(Obj("Deals", fields, "WebService", "QueryXml")));
                // Start returns while the refresh is still running, so the mark is seen before any
                // rows arrive.
                Assert.True(Loading(m), "loading mark shown while the refresh runs");
                WaitRows(m, 2);
                Assert.Equal(new[] { "D1", "D2" }, Keys(m));
                Assert.Equal(12, Cell(m, 0, "QTY"));
                Assert.Equal(10.5, Cell(m, 0, "PRICE"));
                // Computed doubles are compared to six decimal places, as the subtraction need not
                // be exact.
                Assert.Equal(0.75, (double)Cell(m, 0, "MARGIN"), 6);
                Assert.Equal(-1.5, (double)Cell(m, 1, "MARGIN"), 6);
                Assert.Equal(75.0, Cell(m, 0, "PNL"));
                Assert.Equal(new DateTime(2026, 12, 3), Cell(m, 1, "TRADEDATE"));

                // Refresh button: the rows are read again
                Host.Data("QueryXml.xml", Rows("<DEALNO>D3</DEALNO><QTY>1</QTY><PRICE>2</PRICE><COST>1</COST>",
                    "<DEALNO>D4</DEALNO><QTY>1</QTY>", "<DEALNO>D5</DEALNO>"));
                // The new rows leave out fields: D4 has no PRICE or COST and D5 only a key; just
                // D3's margin, 2 - 1 = 1.0, is checked.
                ToolItem(m, "Refresh").PerformClick();
                Assert.True(Loading(m));
                WaitRows(m, 3);
                Assert.Equal(new[] { "D3", "D4", "D5" }, Keys(m));
                Assert.Equal(1.0, (double)Cell(m, 0, "MARGIN"), 6);

                // the host's RefreshPlugin
                Host.Data("QueryXml.xml", Rows("<DEALNO>D6</DEALNO><QTY>4</QTY>"));
                // Same reload path without the toolbar: the one staged row replaces the three
                // shown.
                m.RefreshPlugin();
                WaitRows(m, 1);
                Assert.Equal(4, Cell(m, 0, "QTY"));
            });
        }

        [Fact]
        public void FeedMessageResultFillsRows()
        {
            Host.Run(() =>
            {
                // Two keyed rows read through the QueryFeed method; only their order and the
                // integer QTY are checked.
                Host.Data("QueryFeed.xml", Rows("<DEALNO>F1</DEALNO><QTY>3</QTY>", "<DEALNO>F2</DEALNO><QTY>5</QTY>"));
                Matrix m = Host.Start(Host.Content(Obj("Feed", DealFields + Field("QTY", "Integer"), "WebService", "QueryFeed")));
                WaitRows(m, 2);
                Assert.Equal(new[] { "F1", "F2" }, Keys(m));
                Assert.Equal(5, Cell(m, 1, "QTY"));
            });
        }

        [Fact]
        public void UrlDataRefreshOfManyRowsGroupsIntoChunks()
        {
            Host.Run(() =>
            {
                // 650 rows make a refresh that is split into groups; the checks at 299 and 300 and
                // at both ends assert that rows stay in source order across the groups.
                StringBuilder sb = new StringBuilder("<ROWS>");
                for (int i = 0; i < 650; i++)
                    sb.Append("<ROW><DEALNO>U" + i + "</DEALNO><QTY>" + i + "</QTY><NOTE>N" + i + "</NOTE></ROW>");
                Host.Data("QueryRows.xml", sb.Append("</ROWS>").ToString());
                // NEXT is QTY plus the constant 1, so the last row gives 649 + 1 = 650.0.
                string fields = DealFields + Field("QTY", "Integer") + Field("NEXT", "Double", "", Op("Plus", "QTY", "V@1")) + Field("NOTE");
                // two updates: each writes its own fields
                string updates = "<MUpdate><UpdateFields><string>QTY</string></UpdateFields></MUpdate><MUpdate><UpdateFields><string>NOTE</string></UpdateFields></MUpdate>";
                // These updates give no RootNode; the asserts expect QTY and NOTE both filled on
                // the same keyed row, each written by its own update.
                Matrix m = Host.Start(Host.Content(Obj("Urls", fields, "UrlData", "QueryRows", updates)));
                WaitRows(m, 650);
                string[] keys = Keys(m);
                // 650 distinct keys means no row was lost or added twice across groups.
                Assert.Equal(650, keys.Distinct().Count());
                Assert.Equal("U0", keys[0]);
                Assert.Equal("U299", keys[299]);
                Assert.Equal("U300", keys[300]);
                Assert.Equal("U649", keys[649]);
                Assert.Equal(649, Cell(m, 649, "QTY"));
                Assert.Equal(650.0, Cell(m, 649, "NEXT"));
                Assert.Equal("N649", Cell(m, 649, "NOTE"));
            });
        }

        [Fact]
        public void RefreshMatrixHandsTheValueToTheMethod()
        {
            Host.Run(() =>
            {
                Host.Data("QueryXml.xml", Rows("<DEALNO>R1</DEALNO><QTY>10</QTY>", "<DEALNO>R2</DEALNO><QTY>60</QTY>", "<DEALNO>R3</DEALNO><QTY>90</QTY>"));
                Matrix m = Host.Start(Host.Content(Obj("Criteria", DealFields + Field("QTY", "Integer"), "WebService", "QueryXml")));
                // The first refresh runs without criteria and shows all three rows.
                WaitRows(m, 3);
                // The FILTER string is handed to the query method; QTY > 50 keeps R2 (60) and R3
                // (90) and drops R1 (10).
                m.RefreshMatrix("<FILTER><CRITERIA><QTY opt='GreaterThan'>50</QTY></CRITERIA></FILTER>");
                WaitRows(m, 2);
                Assert.Equal(new[] { "R2", "R3" }, Keys(m));
            });
        }

        [Fact]
        public void BranchRuleKeepsOwnBranchAndFolders()
        {
            Host.Run(() =>
            {
                // The global cache lists folder short names F1 and F2, which the branch rule
                // treats as known folders.
                Host.Data("dbcache_global.xml", Rows("<SHORTNAME>F1</SHORTNAME>", "<SHORTNAME>F2</SHORTNAME>"));
                Host.Data("QueryXml.xml", Rows(
                    "<DEALNO>B1</DEALNO><BRANCH>SH</BRANCH>",
                    "<DEALNO>B2</DEALNO><BRANCH>BJ</BRANCH><FOLDER>F1</FOLDER>",
                    "<DEALNO>B3</DEALNO><BRANCH>SH</BRANCH><BRANCHESSHORTNAME>BJ</BRANCHESSHORTNAME>",
                    "<DEALNO>B4</DEALNO><FOLDER>F1</FOLDER>",
                    "<DEALNO>B5</DEALNO><FOLDER>F9</FOLDER>",
                    "<DEALNO>B6</DEALNO><FOLDERSHORTNAME>F9</FOLDERSHORTNAME>",
                    "<DEALNO>B7</DEALNO><FOLDERSHORTNAME>F2</FOLDERSHORTNAME>",
                    "<DEALNO>B8</DEALNO><DEALFOLDER>F9</DEALFOLDER>",
                    "<DEALNO>B9</DEALNO><DEALFOLDER>F2</DEALFOLDER>",
                    "<DEALNO>B10</DEALNO>"));
                // Static user settings shared with every other test; finally restores them even
                // when an assert fails.
                Brivalin.Common.LocalEnv.UserInfo.IsBranch = "Y";
                Brivalin.Common.LocalEnv.UserInfo.BranchName = "SH";
                try
                {
                    Matrix m = Host.Start(Host.Content(Obj("Branch", DealFields + Field("BRANCH"), "WebService", "QueryXml")));
                    WaitRows(m, 5);
                    // With branch SH: B1 is its own branch; B4, B7 and B9 name a listed folder in
                    // FOLDER, FOLDERSHORTNAME or DEALFOLDER; B10 names neither. B2 and B3 are
                    // dropped for naming BJ in BRANCH or BRANCHESSHORTNAME, despite a listed
                    // folder or an own BRANCH; B5, B6 and B8 name the unlisted F9.
                    Assert.Equal(new[] { "B1", "B4", "B7", "B9", "B10" }, Keys(m));
                }
                finally
                {
                    Brivalin.Common.LocalEnv.UserInfo.IsBranch = "N";
                    Brivalin.Common.LocalEnv.UserInfo.BranchName = "";
                }
            });
        }

        [Fact]
        public void StatusColourMStyleRuleAndThemeReachTheCell()
        {
            Host.Run(() =>
            {
                Host.Data("QueryXml.xml", Rows(
                    "<DEALNO>D1</DEALNO><TRADESTATUS_NEW>Valid</TRADESTATUS_NEW><QTY>100</QTY>",
                    "<DEALNO>D2</DEALNO><TRADESTATUS_NEW>Pending</TRADESTATUS_NEW><QTY>2500</QTY>"));
                string fields = DealFields + Field("TRADESTATUS_NEW") + Field("QTY", "Integer");
                // The rule applies when QTY >= 1000: row 1 (2500) qualifies and row 0 (100) does
                // not; the colour is given as an integer, and the test expects it painted as RGB
                // 255, 255, 192.
                string style = "<Style><MStyle Name='Large' ColName='QTY' Op='GreaterOrEqual' Value='1000' ValueDataType='Decimal' StytleType='Row' BackOrFore='BackColor' IntColor='12648447' /></Style>";
                Matrix m = Host.Start(Host.Content(Obj("DealBlotter", fields, "WebService", "QueryXml"), style));
                try
                {
                    WaitRows(m, 2);
                    // Status fore colours follow the TRADESTATUS_NEW value: Valid paints #009258
                    // and Pending #F8982E.
                    Assert.Equal(ColorTranslator.FromHtml("#009258").ToArgb(), Painted(m, 0, "TRADESTATUS_NEW").ForeColor.ToArgb());
                    Assert.Equal(ColorTranslator.FromHtml("#F8982E").ToArgb(), Painted(m, 1, "TRADESTATUS_NEW").ForeColor.ToArgb());
                    Color large = Color.FromArgb(255, 255, 192);
                    // As a Row style the back colour also reaches DEALNO, not only the QTY column
                    // the rule tests.
                    Assert.Equal(large.ToArgb(), Painted(m, 1, "DEALNO").BackColor.ToArgb());
                    Assert.Equal(large.ToArgb(), Painted(m, 1, "QTY").BackColor.ToArgb());
                    Assert.NotEqual(large.ToArgb(), Painted(m, 0, "QTY").BackColor.ToArgb());
                    Assert.Equal(Color.Black.ToArgb(), Painted(m, 0, "DEALNO").ForeColor.ToArgb());
                    // The theme is global: black turns the default fore colour white while the
                    // status colour stays; finally returns to white so other tests paint with the
                    // default.
                    Brivalin.Frame.Utils.ThemeAndMainColor.ChangeTheme("black");
                    Assert.Equal(Color.White.ToArgb(), Painted(m, 0, "DEALNO").ForeColor.ToArgb());
                    Assert.Equal(ColorTranslator.FromHtml("#009258").ToArgb(), Painted(m, 0, "TRADESTATUS_NEW").ForeColor.ToArgb());
                }
                finally
                {
                    Brivalin.Frame.Utils.ThemeAndMainColor.ChangeTheme("white");
                }
            });
        }

        [Fact]
        public void OperationsComputeWithConstantArguments()
        {
            Host.Run(() =>
            {
                // Row 0 has QTY 4, PRICE 10, COST 7.5; row 1 differs only in QTY -2, which selects
                // the other case of Unrealized.
                Host.Data("QueryXml.xml", Rows("<DEALNO>O1</DEALNO><QTY>4</QTY><PRICE>10</PRICE><COST>7.5</COST>",
                    "<DEALNO>O2</DEALNO><QTY>-2</QTY><PRICE>10</PRICE><COST>7.5</COST>"));
                // DIFF comes before DIFF2, which reads the computed DIFF: 2.5 - 1 = 1.5. Plus
                // gives 4 + 5 = 9, Sum 4 + 10 + 0.5 = 14.5, and Count over three fields gives 3.
                string fields = DealFields + Field("QTY", "Integer") + Field("PRICE", "Double") + Field("COST", "Double")
                    + Field("PLUS5", "Double", "", Op("Plus", "QTY", "V@5"))
                    + Field("SUM", "Double", "", Op("Sum", "QTY", "PRICE", "V@0.5"))
                    + Field("CNT", "Integer", "", Op("Count", "QTY", "PRICE", "COST"))
                    + Field("DIFF", "Double", "", Op("Substract", "PRICE", "COST"))
                    + Field("DIFF2", "Double", "", Op("Substract", "DIFF", "V@1"))
                    + Field("AVG", "Double", "", Op("BuySellAvgAmount", "PRICE", "QTY", "V@2"))
                    + Field("BE", "Double", "", Op("BreakEvent", "PRICE", "QTY", "V@2"))
                    + Field("PL", "Double", "", Op("PL", "PRICE", "QTY", "V@2", "COST"))
                    + Field("UNR", "Double", "", Op("Unrealized", "QTY", "PRICE", "COST", "V@9", "V@2"));
                // The custom option class is named by its assembly-qualified name and passed in
                // through Obj's extra.
                string option = "<CustomOption ClassName='Brivalin.Pingo.Utils.UI.Matrix.Demo.CrossPositonCustomOption,Brivalin.Pingo.Utils.UI.Matrix' />";
                Matrix m = Host.Start(Host.Content(Obj("Ops", fields, "WebService", "QueryXml", extra: option)));
                WaitRows(m, 2);
                Func<int, string, double> v = (r, f) => Convert.ToDouble(Cell(m, r, f));
                Assert.Equal(9.0, v(0, "PLUS5"));
                Assert.Equal(14.5, v(0, "SUM"));
                Assert.Equal(3.0, v(0, "CNT"));
                Assert.Equal(2.5, v(0, "DIFF"));
                Assert.Equal(1.5, v(0, "DIFF2"));
                Assert.Equal(-20.0, v(0, "AVG"));
                Assert.Equal(20.0, v(0, "BE"));
                Assert.Equal(27.5, v(0, "PL"));
                Assert.Equal(5.0, v(0, "UNR"));   // QTY > 0: 4 * (10 - 7.5) / 2
                Assert.Equal(-1.0, v(1, "UNR"));  // QTY <= 0: -2 * (10 - 9) / 2
            });
        }
    }
}
