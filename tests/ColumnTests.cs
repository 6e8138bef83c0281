// Tests of the column header menu (J9: ColumnsHandler, NewColumnDialog, InnerDataSource.InsertField) and of
// the bands of a BandedGridView (J1). The menu is raised as the grid stand-in raises it on a right click of a
// header of its DataGridView, and its items are clicked as a user clicks them; the modal Insert Column dialog
// is driven by a timer running inside its message loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brivalin.Pingo.Utils.UI.Matrix;
using Brivalin.Pingo.Utils.UI.Matrix.InsertColumn;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test runs its steps inside Host.Run, and the menu and dialog helpers act on the
    /// controls the way a user would.
    /// </summary>
    public class ColumnTests
    {
        /// <summary>
        /// Price plus Cost per row is 11.5 for A, 22 for B and 8 for C; Cost minus Price is 8.5, 18
        /// and 2. The Insert test expects these values.
        /// </summary>
        const string Rows = "<ROWS>"
            + "<ROW><ID>A</ID><KIND>x</KIND><P>1.5</P><C>10</C></ROW>"
            + "<ROW><ID>B</ID><KIND>y</KIND><P>2</P><C>20</C></ROW>"
            + "<ROW><ID>C</ID><KIND>x</KIND><P>3</P><C>5</C></ROW>"
            + "</ROWS>";

        /// <summary>
        /// P's SortOrder='Descending' puts the rows in the order C, B, A (P is 3, 2, 1.5). Several
        /// asserts depend on that order.
        /// </summary>
        static string Config(string viewType = "GridView", string bands = "")
        {
            return Host.Content("<MatrixObject ViewType='" + viewType + "' BarVisible='true' ConditionVisible='false' ImmediateRefresh='true'>"
                + "<ViewName>Cols</ViewName><ViewNameCN>列</ViewNameCN><Name>ColumnTests</Name><Fields>"
                + "<MField Name='ID' ViewName='Id' ViewNameCN='编号' IsKey='true' Width='60' Type='String' />"
                + "<MField Name='KIND' ViewName='Kind' ViewNameCN='类' Width='60' Type='String' />"
                + "<MField Name='P' ViewName='Price' ViewNameCN='价' Width='60' Type='Double' SortOrder='Descending' />"
                + "<MField Name='C' ViewName='Cost' ViewNameCN='本' Width='60' Type='Double'>"
                + "<Format Type='Numeric' Align='Far'><FormatString>n2</FormatString></Format></MField>"
                + "</Fields>" + bands
                + "<RefreshMethod><Source Type='UrlData'><Value>Brivalin.MainStation.QueryService,Stubs:QueryRows</Value></Source>"
                + "<Updates><MUpdate RootNode='//ROW' /></Updates></RefreshMethod>"
                + "</MatrixObject>");
        }

        /// <summary>
        /// The hidden-band test finds Main by the text 交易' Visible='true', so these attributes must
        /// stay in this order.
        /// </summary>
        const string Bands = "<GridBounds>"
            + "<MGridBound Name='Main' ViewName='Deal' ViewNameCN='交易' Visible='true'><Value>ID,KIND</Value></MGridBound>"
            + "<MGridBound Name='Money' ViewName='Amounts' ViewNameCN='金额' Visible='true'><Value>P,C</Value></MGridBound>"
            + "</GridBounds>";

        static Matrix Start(string parameter)
        {
            // The data file is written before the start, so the first refresh already reads these
            // three rows.
            Host.Data("QueryRows.xml", Rows);
            Matrix m = Host.Start(parameter);
            Assert.True(Host.PumpUntil(() => m.GridView.RowCount == 3 && Refreshed(m)));
            return m;
        }

        // The refresh has ended (it enables the Refresh button last): a test must not end while it still calls the form.
        static bool Refreshed(Matrix m)
        {
            return Field<DevExpress.XtraBars.BarItem>(m, "tbiRefresh").Enabled;
        }

        static DataGridView Inner(Matrix m)
        {
            return m.GridControl.Controls.OfType<DataGridView>().Single();
        }

        static List<DataGridViewColumn> Shown(Matrix m)
        {
            // Ordered by DisplayIndex, so freezing, which moves a column, shows up here in screen
            // order and not in creation order.
            return Inner(m).Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).ToList();
        }

        static string Headers(Matrix m)
        {
            return String.Join("|", Shown(m).Select(c => c.HeaderText));
        }

        // The text the inner grid shows in the field's column, top row first.
        static string Cells(Matrix m, string field)
        {
            DataGridView grid = Inner(m);
            // Index is the column's place in the Cells collection, which differs from its display
            // position once columns move.
            int column = Shown(m).First(c => ((GridColumn)c.Tag).FieldName == field).Index;
            // FormattedValue is the text as shown, so the n2 format gives values such as "8.00".
            return String.Join("|", Enumerable.Range(0, grid.RowCount).Select(r => grid.Rows[r].Cells[column].FormattedValue));
        }

        // A right click on the header of the field's column as the DataGridView raises it; the menu the grid then shows.
        static ContextMenuStrip RightClick(Matrix m, string field)
        {
            DataGridView grid = Inner(m);
            DataGridViewColumn column = grid.Columns.Cast<DataGridViewColumn>().First(c => ((GridColumn)c.Tag).FieldName == field);
            // The handler is protected. Raising it by reflection with row -1 (the header row) runs
            // the grid's own right-click path without a real mouse.
            MethodInfo raise = typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
            raise.Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(column.Index, -1, 5, 5, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0)) });
            ContextMenuStrip menu = Field<ContextMenuStrip>(m.GridControl, "menuStrip");
            Assert.True(menu.Visible);
            return menu;
        }

        static string Captions(ToolStripItemCollection items)
        {
            // Separators read "-" and checked items end in "*"; any other kind of item would fail
            // the cast.
            return String.Join("|", items.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-"
                : i.Text + (((ToolStripMenuItem)i).Checked ? "*" : "")));
        }

        // Right-clicks the field's header and clicks the menu item at the caption path (a sub-menu item after its parent).
        static void Click(Matrix m, string field, params string[] path)
        {
            ToolStripItemCollection items = RightClick(m, field).Items;
            ToolStripMenuItem item = null;
            foreach (string caption in path)
            {
                // Single throws when a caption is missing or appears twice, so a renamed menu item
                // fails here.
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == caption);
                items = item.DropDownItems;
            }
            // The path must name at least one caption; with none, item stays null.
            item.PerformClick();
            // Queued messages run before the caller checks the grid.
            Host.Pump(30);
        }

        static T Field<T>(object o, string name)
        {
            // Only private instance fields declared on the object's own type are found; a base
            // class's private field gives null, and the cast then throws.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        // Once a form of type T is shown (a modal dialog), runs the action on it from its own message loop.
        static void OnShown<T>(Action<T> act) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread, so it keeps ticking inside the
            // dialog's modal loop while Click is blocked.
            Timer timer = new Timer { Interval = 30 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                // Disposed on the first hit, so the action runs once. Until then it polls every
                // tick until the form is visible.
                timer.Dispose();
                // The action is posted rather than run in the tick handler, so it starts from the
                // dialog's loop after the timer is gone. It may open nested modal boxes.
                form.BeginInvoke(new Action(() => act(form)));
            };
            timer.Start();
        }

        // Fills the Insert Column dialog (header, operation, argument fields in order) and clicks OK.
        static void FillAndOk(NewColumnDialog d, string header, string operation, params string[] args)
        {
            Field<Control>(d, "textEdit1").Text = header;
            // Choosing the operation changes how many argument combos are enabled (five before,
            // two for Plus), so it must happen before the arguments are set.
            Field<ListBox>(d, "listBoxControl1").SelectedItem = operation;
            List<ComboBox> combos = ArgumentCombos(d);
            for (int i = 0; i < args.Length; i++)
                combos[i].SelectedItem = combos[i].Items.Cast<MatrixField>().First(f => f.Name == args[i]);
            Field<Button>(d, "okButton").PerformClick();
        }

        static List<ComboBox> ArgumentCombos(NewColumnDialog d)
        {
            // Sorted by Top, so the order is the order on screen, whatever the order of the
            // Controls collection.
            return Field<Control>(d, "groupControl1").Controls.OfType<ComboBox>().OrderBy(c => c.Top).ToList();
        }

        // J9: the column menu ColumnsHandler builds, for a grid and for a banded grid (a check per field and per band).
        [Fact]
        public void ColumnMenu_ItemsOfGridAndOfBandedGrid()
        {
            Host.Run(() =>
            {
                Matrix m = Start(Config());
                ContextMenuStrip menu = RightClick(m, "P");
                Assert.Equal("Insert|-|Clear Sort|Best Fit|-|Group By Column|Clear Grouping|-|Columns|Columns Auto Width|Best Fit (all columns)|-|Freeze(Left)|Freeze(Right)|UnFreeze(all columns)",
                    Captions(menu.Items));
                // Items[8] is Columns: Insert, -, Clear Sort, Best Fit, -, Group By Column, Clear
                // Grouping, - come before it.
                Assert.Equal("Id*|Kind*|Price*|Cost*", Captions(((ToolStripMenuItem)menu.Items[8]).DropDownItems));
                menu.Close();

                Matrix banded = Start(Config("BandedGridView", Bands));
                menu = RightClick(banded, "C");
                // A banded grid lists one entry per band after the fields.
                Assert.Equal("Id*|Kind*|Price*|Cost*|Deal*|Amounts*", Captions(((ToolStripMenuItem)menu.Items[8]).DropDownItems));
                menu.Close();
            });
        }

        // J1 (banded): the bands' captions over their columns; hiding a band from the menu hides its columns; a band
        // configured hidden is hidden, a field's sort order applies.
        [Fact]
        public void BandedView_BandsOverTheirColumns_HiddenBandHidesThem()
        {
            Host.Run(() =>
            {
                Matrix m = Start(Config("BandedGridView", Bands));
                BandedGridView view = (BandedGridView)m.GridView;
                Assert.Equal("Deal,Amounts", String.Join(",", view.Bands.Select(b => b.Caption)));
                // In a banded grid the header reads "band / field".
                Assert.Equal("Deal / Id|Deal / Kind|Amounts / Price|Amounts / Cost", Headers(m));

                Click(m, "ID", "Columns", "Deal");
                Assert.False(m.MatrixObject.BandByName("Main").Visible);
                Assert.Equal("Amounts / Price|Amounts / Cost", Headers(m));

                // While Deal is hidden, ID has no column in the inner grid, so the menu is raised
                // on P.
                Click(m, "P", "Columns", "Deal");
                Assert.True(m.MatrixObject.BandByName("Main").Visible);
                Assert.Equal("Deal / Id|Deal / Kind|Amounts / Price|Amounts / Cost", Headers(m));
                // The descending sort on P survives hiding and showing the band.
                Assert.Equal("C|B|A", Cells(m, "ID"));   // the banded field's SortOrder

                Matrix hidden = Start(Config("BandedGridView", Bands.Replace("交易' Visible='true'", "交易' Visible='false'")));
                Assert.Equal("Amounts / Price|Amounts / Cost", Headers(hidden));
            });
        }

        // J9: Freeze(Left)/(Right) toggle a column's place, UnFreeze frees all; Columns hides and shows a field;
        // Group By Column orders the rows by the column, Clear Grouping ends it.
        [Fact]
        public void ColumnMenu_FreezeHideAndGroupReachTheColumns()
        {
            Host.Run(() =>
            {
                Matrix m = Start(Config());
                GridColumn cost = m.GridView.Columns["C"], id = m.GridView.Columns["ID"];

                Click(m, "C", "Freeze(Left)");
                Assert.Equal(FixedStyle.Left, cost.Fixed);
                // Freeze(Left) moves Cost to the front.
                Assert.Equal("Cost|Id|Kind|Price", Headers(m));
                Assert.True(Shown(m)[0].Frozen);
                Click(m, "ID", "Freeze(Right)");
                Assert.Equal(FixedStyle.Right, id.Fixed);
                Assert.Equal("Cost|Kind|Price|Id", Headers(m));
                // Clicking Freeze(Left) again on a frozen column unfreezes it.
                Click(m, "C", "Freeze(Left)");
                Assert.Equal(FixedStyle.None, cost.Fixed);
                Assert.False(Shown(m)[0].Frozen);
                Click(m, "C", "Freeze(Left)");
                // UnFreeze(all columns) works from a column that is not frozen.
                Click(m, "KIND", "UnFreeze(all columns)");
                Assert.True(m.GridView.Columns.All(c => c.Fixed == FixedStyle.None));
                Assert.False(Shown(m).Any(c => c.Frozen));

                Click(m, "ID", "Columns", "Kind");
                Assert.False(m.MatrixObject.FieldByName("KIND").Visible);
                Assert.Equal(3, Shown(m).Count);
                Assert.DoesNotContain("Kind", Headers(m));
                // The hidden field loses its check mark.
                Assert.Equal("Id*|Kind|Price*|Cost*", Captions(((ToolStripMenuItem)RightClick(m, "ID").Items[8]).DropDownItems));
                Click(m, "ID", "Columns", "Kind");
                Assert.True(m.MatrixObject.FieldByName("KIND").Visible);
                Assert.Contains("Kind", Headers(m));

                Click(m, "KIND", "Group By Column");
                Assert.Equal(0, m.GridView.Columns["KIND"].GroupIndex);
                // Sorted rows C(x), B(y), A(x) are grouped as C, A, B.
                Assert.Equal("x|x|y", Cells(m, "KIND"));
                Click(m, "KIND", "Clear Grouping");
                Assert.Equal(-1, m.GridView.Columns["KIND"].GroupIndex);
                // Without grouping the order falls back to the P sort, C, B, A.
                Assert.Equal("x|y|x", Cells(m, "KIND"));
            });
        }

        // J9: Clear Sort ends the column's sort order; Best Fit and Best Fit (all columns) fit the widths to the
        // text; Columns Auto Width toggles filling the grid's width.
        [Fact]
        public void ColumnMenu_SortFitAndAutoWidthReachTheGrid()
        {
            Host.Run(() =>
            {
                Matrix m = Start(Config());
                GridColumn price = m.GridView.Columns["P"], kind = m.GridView.Columns["KIND"];
                Assert.Equal("C|B|A", Cells(m, "ID"));
                Click(m, "P", "Clear Sort");
                Assert.Equal(ColumnSortOrder.None, price.SortOrder);
                // With no sort the rows keep their data file order.
                Assert.Equal("A|B|C", Cells(m, "ID"));
                // Shown(m)[2] is Price's inner column.
                Assert.Equal(SortOrder.None, Shown(m)[2].HeaderCell.SortGlyphDirection);

                // The Kind column is assumed to start at its best-fit width, so Best Fit must
                // bring it back to this value.
                int fitted = kind.Width;
                kind.Width = 300;
                price.Width = 300;
                Click(m, "KIND", "Best Fit");
                Assert.Equal(fitted, kind.Width);
                Assert.Equal(fitted, Shown(m)[1].Width);
                // Best Fit changes only the clicked column.
                Assert.Equal(300, price.Width);
                kind.Width = 300;
                Click(m, "KIND", "Best Fit (all columns)");
                Assert.Equal(fitted, kind.Width);
                Assert.True(price.Width < 300);

                Assert.False(m.GridView.OptionsView.ColumnAutoWidth);
                Click(m, "KIND", "Columns Auto Width");
                Assert.True(m.GridView.OptionsView.ColumnAutoWidth);
                Assert.Equal(DataGridViewAutoSizeColumnsMode.Fill, Inner(m).AutoSizeColumnsMode);
                Assert.Contains("Columns Auto Width*", Captions(RightClick(m, "KIND").Items));
                Click(m, "KIND", "Columns Auto Width");
                Assert.False(m.GridView.OptionsView.ColumnAutoWidth);
            });
        }

        // J9: Insert opens NewColumnDialog; OK puts the computed column before the clicked one with its values for the
        // rows there; a second column of the same header gets a unique name; a refresh computes the column again;
        // in a banded grid the column goes into the clicked column's band.
        [Fact]
        public void Insert_ComputedColumnBeforeTheClickedOne()
        {
            Host.Run(() =>
            {
                Matrix m = Start(Config());
                // Set up before Click, because the dialog is modal and Click does not return until
                // it closes.
                OnShown<NewColumnDialog>(d => FillAndOk(d, "Total", "Plus", "P", "C"));
                Click(m, "C", "Insert");
                // The new column goes in before Cost, the clicked column.
                Assert.Equal("Id|Kind|Price|Total|Cost", Headers(m));
                // 3+5, 2+20 and 1.5+10, in row order C, B, A.
                Assert.Equal("8.00|22.00|11.50", Cells(m, "Total"));
                MatrixField total = m.MatrixObject.FieldByName("Total");
                // Fields order: ID, KIND, P, Total, C.
                Assert.Equal(3, m.MatrixObject.Fields.IndexOf(total));

                OnShown<NewColumnDialog>(d => FillAndOk(d, "Total", "Substract", "C", "P"));
                Click(m, "ID", "Insert");
                // The header stays "Total", but the field name gets a 1 to keep it unique.
                Assert.NotNull(m.MatrixObject.FieldByName("Total1"));
                Assert.Equal("Total|Id|Kind|Price|Total|Cost", Headers(m));
                // 5-3, 20-2 and 10-1.5.
                Assert.Equal("2.00|18.00|8.50", Cells(m, "Total1"));

                // B's Price becomes 4, so the order changes to B, C, A. B's Total becomes 24 and
                // its Total1 becomes 16.
                Host.Data("QueryRows.xml", Rows.Replace("<P>2</P>", "<P>4</P>"));
                m.RefreshPlugin();
                // Waiting on the new order shows the new data has arrived before the computed
                // cells are checked.
                Assert.True(Host.PumpUntil(() => Cells(m, "ID") == "B|C|A" && Refreshed(m)));
                Assert.Equal("24.00|8.00|11.50", Cells(m, "Total"));
                Assert.Equal("16.00|2.00|8.50", Cells(m, "Total1"));

                Matrix banded = Start(Config("BandedGridView", Bands));
                OnShown<NewColumnDialog>(d => FillAndOk(d, "Total", "Plus", "P", "C"));
                Click(banded, "C", "Insert");
                Assert.Equal("Deal / Id|Deal / Kind|Amounts / Price|Amounts / Total|Amounts / Cost", Headers(banded));
            });
        }

        // J9: the dialog offers the visible operations and enables as many argument combos as the operation takes;
        // OK with a missing argument says so and keeps the dialog open; Cancel inserts nothing.
        [Fact]
        public void InsertDialog_RefusesMissingArguments()
        {
            Host.Run(() =>
            {
                Matrix m = Start(Config());
                string message = null, enabled = "";
                DialogResult afterOk = DialogResult.Cancel;
                OnShown<NewColumnDialog>(d =>
                {
                    Assert.Equal("Sum|Count|Plus|Substract", String.Join("|", Field<ListBox>(d, "listBoxControl1").Items.Cast<string>().Take(4)));
                    // Builds "enabled combos before choosing, then after Plus", expected to be
                    // "5,2".
                    enabled += ArgumentCombos(d).Count(c => c.Enabled);
                    Field<ListBox>(d, "listBoxControl1").SelectedItem = "Plus";
                    enabled += "," + ArgumentCombos(d).Count(c => c.Enabled);
                    // OK with a missing argument opens a modal message box. This second timer runs
                    // inside that box's loop, reads the text and closes the box so FillAndOk can
                    // return.
                    Timer timer = new Timer { Interval = 30 };
                    timer.Tick += (s, e) =>
                    {
                        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                        if (box == null) return;
                        timer.Dispose();
                        message = Field<string>(box, "msgbox_text");
                        box.Close();
                    };
                    timer.Start();
                    // Plus takes two arguments, and only one is given.
                    FillAndOk(d, "Half", "Plus", "P");
                    // DialogResult stays None while the dialog is still open.
                    afterOk = d.DialogResult;
                    // Cancel closes the dialog so Click returns, and nothing is inserted.
                    Field<Button>(d, "cancelButton").PerformClick();
                });
                Click(m, "C", "Insert");
                Assert.Equal("5,2", enabled);
                Assert.Equal("select all arguments!", message);
                Assert.Equal(DialogResult.None, afterOk);
                Assert.Equal("Id|Kind|Price|Cost", Headers(m));
                Assert.Null(m.MatrixObject.FieldByName("Half"));
            });
        }
    }
}
