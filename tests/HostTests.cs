// The host's calls on the Matrix: loading a config (J1), the row popup and SelectedRows (J10, J11), the
// language switch (J16), the format dialog (J17), the parameter round trip (J18), the plug-in calls
// (J19) and the field maps (J20).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brivalin.Common.Format;
using Brivalin.Common.Format.Table;
using Brivalin.Frame.Language;
using Brivalin.Pingo.Utils.UI.Matrix.Link;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using DevExpress.XtraGrid.Columns;
using Xunit;
using MatrixControl = Brivalin.Pingo.Utils.UI.Matrix.Matrix;

namespace Tests
{
    /// <summary>The popup class the tests configure (MPopup ClassName "Tests.RecordingPopup,Tests").</summary>
    public class RecordingPopup : IDoubleClickPopup
    {
        /// <summary>
        /// Every popup call lands here in call order, across all matrices and tests, so a test
        /// clears it first and reads calls by index. It is a plain static list, which works because
        /// the assembly turns off parallel test runs. The overload taking only XML stores null as
        /// the map, so a null Value shows which overload ran.
        /// </summary>
        internal static readonly List<KeyValuePair<string, Dictionary<IMatrix, string>>> Calls = new List<KeyValuePair<string, Dictionary<IMatrix, string>>>();

        /// <summary>
        /// The one-argument call is stored with null in place of the linked-matrix map.
        /// </summary>
        public void OnMessage(string xml)
        {
            Calls.Add(new KeyValuePair<string, Dictionary<IMatrix, string>>(xml, null));
        }

        /// <summary>
        /// The map is kept as the same dictionary object that was passed, so its Keys can be
        /// compared with the expected matrices.
        /// </summary>
        public void OnMessage(string xml, Dictionary<IMatrix, string> dic)
        {
            Calls.Add(new KeyValuePair<string, Dictionary<IMatrix, string>>(xml, dic));
        }
    }

    public class HostTests
    {
        /// <summary>
        /// Three rows that the QueryXml.xml file feeds to the refresh. Only K3 has a NOTE, and its
        /// text stays entity-escaped, which is why Line writes an empty NOTE for the other keys.
        /// K2's QTY of 1500 is the only value of 1000 or more.
        /// </summary>
        const string Rows = "<ROWS><ROW><KEY>K1</KEY><QTY>5</QTY></ROW><ROW><KEY>K2</KEY><QTY>1500</QTY></ROW><ROW><KEY>K3</KEY><NOTE>A &lt;&amp;&gt; B</NOTE><QTY>20</QTY></ROW></ROWS>";

        /// <summary>
        /// Every object built by Object refreshes through this WebService method, taking each //ROW
        /// node as a record.
        /// </summary>
        const string Refresh = "<RefreshMethod><Source Type='WebService'><Value>Brivalin.MainStation.QueryService,Stubs:QueryXml</Value></Source>"
            + "<Updates><MUpdate RootNode='//ROW' /></Updates></RefreshMethod>";

        /// <summary>
        /// Builds one object with KEY (the key), a hidden NOTE and an integer QTY, in that order.
        /// inner is appended after the refresh method and carries a popup or field maps. attributes
        /// defaults to ImmediateRefresh='false', and passing "" drops that attribute. For example,
        /// Object("HostLoad") has the English view name "Host.HostLoad" and the Chinese one
        /// "主机HostLoad".
        /// </summary>
        static string Object(string name, string inner = "", string attributes = "ImmediateRefresh='false'")
        {
            return "<MatrixObject " + attributes + "><ViewName>Host." + name + "</ViewName><ViewNameCN>主机" + name + "</ViewNameCN><Name>" + name + "</Name><Fields>"
                + "<MField Name='KEY' ViewName='Key' ViewNameCN='键' IsKey='true' Width='60' Type='String' />"
                + "<MField Name='NOTE' ViewName='Note' ViewNameCN='备注' Visible='false' Width='50' Type='String' />"
                + "<MField Name='QTY' ViewName='Qty' ViewNameCN='数量' Width='70' Type='Integer' />"
                + "</Fields>" + Refresh + inner + "</MatrixObject>";
        }

        static void Call(object target, string method, params object[] args)
        {
            // The method is chosen by the runtime types of args, so the argument's type selects
            // the overload. A null argument throws in GetType, and an unmatched signature throws
            // on Invoke because GetMethod returns null.
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
        }

        /// <summary>The shown toolbar or menu item with this text, searched in the control's tool strips.</summary>
        static ToolStripItem ShownItem(Control root, string text)
        {
            // Controls walks every descendant depth first, so strips nested inside panels are
            // searched too. The first strip holding a match wins.
            foreach (ToolStrip strip in Controls(root).OfType<ToolStrip>())
            {
                // Matching is by exact Text, so the caption looked for depends on the language in
                // force.
                ToolStripItem found = Items(strip.Items).FirstOrDefault(i => i.Text == text);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Pre-order: an item is yielded before its drop-down entries, at any depth.
        /// </summary>
        static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                    foreach (ToolStripItem sub in Items(dropDown.DropDownItems)) yield return sub;
            }
        }

        /// <summary>
        /// Yields every descendant of root, but not root itself, each parent before its children.
        /// </summary>
        static IEnumerable<Control> Controls(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in Controls(c)) yield return d;
            }
        }

        static DataGridView Grid(MatrixControl m)
        {
            // The GridControl wraps a WinForms DataGridView. Tests reach it to set selections,
            // read cell rectangles and measure row heights. First throws if none is found.
            return Controls(m.GridControl).OfType<DataGridView>().First();
        }

        static MatrixControl StartWithRows(string obj)
        {
            // The caller must have written QueryXml.xml beforehand, or the three rows never come
            // and the assertion fails.
            MatrixControl m = Host.Start(Host.Content(obj));
            Assert.True(Host.PumpUntil(() => m.GridView.RowCount == 3), "rows loaded");
            // Settle waits until no refresh is running, so later selections and clicks act on a
            // grid that is no longer being refilled.
            Host.Settle(m);
            return m;
        }

        static void Select(MatrixControl m, params int[] rows)
        {
            // The selection is replaced, not extended. With no row indexes, nothing stays
            // selected.
            DataGridView grid = Grid(m);
            grid.ClearSelection();
            foreach (int r in rows) grid.Rows[r].Selected = true;
        }

        static string Line(MatrixControl m, int row)
        {
            // The expected XML of one record: fields in config order, NOTE empty except for K3,
            // and K3's text still escaped. The key is read back from the grid rather than assumed
            // by position. For example, the row showing K2 gives
            // <Line><KEY>K2</KEY><NOTE></NOTE><QTY>1500</QTY></Line>.
            string note = m.GridView.GetRowCellValue(row, "KEY").Equals("K3") ? "A &lt;&amp;&gt; B" : "";
            return "<Line><KEY>" + m.GridView.GetRowCellValue(row, "KEY") + "</KEY><NOTE>" + note + "</NOTE><QTY>" + m.GridView.GetRowCellValue(row, "QTY") + "</QTY></Line>";
        }

        [Fact]
        public void LoadsSingleObjectFromContentFileAndWebService()
        {
            Host.Run(() =>
            {
                MatrixControl m = Host.Start(Host.Content(Object("HostLoad")));
                Assert.Equal(new[] { "Key", "Note", "Qty" }, m.GridView.Columns.Cast<GridColumn>().Select(c => c.Caption));
                Assert.Equal(new[] { true, false, true }, m.GridView.Columns.Cast<GridColumn>().Select(c => c.Visible));
                // The hidden NOTE has index -1 and QTY gets 1, so visible indexes count visible
                // columns only.
                Assert.Equal(new[] { 0, -1, 1 }, m.GridView.Columns.Cast<GridColumn>().Select(c => c.VisibleIndex));
                Assert.Equal("Host.HostLoad", Host.Field<DevExpress.XtraBars.BarItem>(m, "tblName").Caption);
                Assert.NotNull(ShownItem(m, "Host.HostLoad"));
                // The manager's lookup by object name must return exactly this matrix as its only
                // key.
                Assert.Equal(new IMatrix[] { m }, ManagerMatrixs.Instant.getMatrixByName("HostLoad").Keys);

                // A File parameter names a file relative to the program's base directory, which is
                // where Host.Data writes.
                Host.Data("hostcalls_config.xml", "<MatrixConfig><Objects>" + Object("HostFile") + "</Objects></MatrixConfig>");
                MatrixControl file = Host.Start("<Args Type='File'><Value>hostcalls_config.xml</Value></Args>");
                Assert.Equal("HostFile", file.MatrixObject.Name);
                Assert.Equal(3, file.GridView.Columns.Count);
                Assert.Equal(new IMatrix[] { file }, ManagerMatrixs.Instant.getMatrixByName("HostFile").Keys);
                // Pointing at a file that does not exist must leave the loaded object in place.
                file.SetParameter("<Args Type='File'><Value>hostcalls_missing.xml</Value></Args>");
                Assert.Equal("HostFile", file.MatrixObject.Name);

                // The expected names come from the config that this service method returns.
                // Settling lets its refresh end inside the test body.
                MatrixControl service = Host.Start("<Args Type='WebService'><Value>Brivalin.MainStation.QueryService,Stubs:MatrixConfig</Value></Args>");
                Assert.Equal("DealBlotter", service.MatrixObject.Name);
                Assert.Equal("Deal No", service.GridView.Columns[0].Caption);
                Assert.NotNull(ShownItem(service, "Blotter.Deals"));
                Host.Settle(service);
            });
        }

        [Fact]
        public void RowPopupHandsRecordsToPopupClassAndLinkedMatrices()
        {
            Host.Run(() =>
            {
                Host.Data("QueryXml.xml", Rows);
                // Indexes 0 to 2 below count only this test's calls, which is why the list is
                // emptied first.
                RecordingPopup.Calls.Clear();
                // {0} receives the LinkMatrix element. HostNobody matches no started matrix, and
                // the expected map holds only the target.
                string popup = "<Popup><ClassName>Tests.RecordingPopup,Tests</ClassName>{0}</Popup>";
                MatrixControl target = StartWithRows(Object("HostTarget", string.Format(popup, ""), ""));
                MatrixControl source = StartWithRows(Object("HostSource", string.Format(popup, "<LinkMatrix>HostTarget,HostNobody</LinkMatrix>"), ""));

                // Double-click on the second row: the GridControl raises it with the inner grid's coordinates.
                DataGridView grid = Grid(source);
                // Column 0 of row 1, in grid client coordinates. Clicking 5 pixels inside keeps
                // the point within the cell.
                Rectangle cell = grid.GetCellDisplayRectangle(0, 1, false);
                // OnMouseDoubleClick is protected, so it is reached by reflection. The
                // MouseEventArgs runtime type picks the matching overload.
                Call(grid, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, cell.X + 5, cell.Y + 5, 0));
                Assert.Single(RecordingPopup.Calls);
                Assert.Equal("<HostSource>" + Line(source, 1) + "</HostSource>", RecordingPopup.Calls[0].Key);
                Assert.Equal(new IMatrix[] { target }, RecordingPopup.Calls[0].Value.Keys);

                // SelectedRows and the Popup button: the selected records.
                Select(source, 0, 2);
                string selected = "<HostSource>" + Line(source, 0) + Line(source, 2) + "</HostSource>";
                // SelectedRows wraps the selected records, in row order, in an element named after
                // the object.
                Assert.Equal(selected, source.SelectedRows);
                ShownItem(source, "Popup").PerformClick();
                Assert.Equal(selected, RecordingPopup.Calls[1].Key);

                // No LinkMatrix: the plain call; no selection: no call.
                Select(target, 2);
                ShownItem(target, "Popup").PerformClick();
                Assert.Equal("<HostTarget>" + Line(target, 2) + "</HostTarget>", RecordingPopup.Calls[2].Key);
                // Without a LinkMatrix, the one-argument overload is expected, recorded with a
                // null map.
                Assert.Null(RecordingPopup.Calls[2].Value);
                Select(target);
                // With nothing selected, SelectedRows still returns the empty wrapper, yet the
                // button must make no call, so the count stays at 3.
                Assert.Equal("<HostTarget></HostTarget>", target.SelectedRows);
                ShownItem(target, "Popup").PerformClick();
                Assert.Equal(3, RecordingPopup.Calls.Count);

                // The default popup class with LinkMatrix shows the records in its modal form.
                MatrixControl plain = StartWithRows(Object("HostDefault", "<Popup><ClassName>" + typeof(DefaultDoubleClickPopupImpl).FullName
                    + ",Brivalin.Pingo.Utils.UI.Matrix</ClassName><LinkMatrix>HostTarget</LinkMatrix></Popup>", ""));
                string shown = null;
                // The default popup shows a modal form, so PerformClick below does not return
                // until that form closes. This WinForms timer ticks inside the modal loop, reads
                // the text box and closes the form. It disposes itself on the first tick that
                // finds the form.
                Timer timer = new Timer { Interval = 30 };
                timer.Tick += (s, e) =>
                {
                    DefaultDoubleClickPopupImpl form = Application.OpenForms.OfType<DefaultDoubleClickPopupImpl>().FirstOrDefault();
                    if (form == null) return;
                    timer.Dispose();
                    shown = Host.Field<RichTextBox>(form, "richTextBox1").Text;
                    form.Close();
                };
                timer.Start();
                Select(plain, 1);
                ShownItem(plain, "Popup").PerformClick();
                // If the form never appeared, shown is still null and this check fails.
                Assert.Contains("<KEY>" + plain.GridView.GetRowCellValue(1, "KEY") + "</KEY>", shown);
            });
        }

        [Fact]
        public void LanguageSwitchRetitlesToolbarColumnsAndName()
        {
            Host.Run(() =>
            {
                // The language handler is shared by every test, so finally restores English even
                // when an assertion fails.
                try
                {
                    MatrixControl m = Host.Start(Host.Content(Object("HostLanguage")));
                    Host.Languages.SetLanguage(LanguageEnum.Chinese);
                    Host.Pump(50);
                    Assert.NotNull(ShownItem(m, "刷新"));
                    Assert.NotNull(ShownItem(m, "格式"));
                    // In Chinese, the toolbar caption comes from ViewNameCN, and each column
                    // caption from its field's ViewNameCN.
                    Assert.NotNull(ShownItem(m, "主机HostLanguage"));
                    Assert.Equal(new[] { "键", "备注", "数量" }, m.GridView.Columns.Cast<GridColumn>().Select(c => c.Caption));

                    // A matrix loaded while Chinese is on starts in Chinese.
                    MatrixControl later = Host.Start(Host.Content(Object("HostLater")));
                    // A matrix started after the switch must come up in Chinese without a further
                    // language change.
                    Assert.NotNull(ShownItem(later, "主机HostLater"));
                    Assert.Equal("键", later.GridView.Columns[0].Caption);

                    Host.Languages.SetLanguage(LanguageEnum.English);
                    Host.Pump(50);
                    Assert.NotNull(ShownItem(m, "Refresh"));
                    Assert.NotNull(ShownItem(m, "Host.HostLanguage"));
                    // Switching back must retitle every started matrix, including the one that
                    // started in Chinese.
                    Assert.Equal("Key", later.GridView.Columns[0].Caption);
                }
                finally
                {
                    Host.Languages.SetLanguage(LanguageEnum.English);
                }
            });
        }

        /// <summary>Runs the call that opens the format dialog; once it shows, edits its table and presses OK.</summary>
        static void InFormatDialog(Action open, Action<FormatPropertyTable> edit)
        {
            // done keeps a later tick from handling the dialog twice. The Visible filter skips
            // dialog forms that are open but hidden.
            bool done = false;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                FormatObject dialog = Application.OpenForms.OfType<FormatObject>().FirstOrDefault(f => f.Visible);
                if (dialog == null || done) return;
                done = true;
                // The timer is stopped before editing, because pressing OK can take longer than
                // one interval.
                timer.Stop();
                // The edit works on the FormatPropertyTable shown in the dialog's PropertyGrid.
                // Pressing OK is what applies it to the grid.
                edit((FormatPropertyTable)Controls(dialog).OfType<PropertyGrid>().First().SelectedObject);
                Controls(dialog).OfType<Button>().First(b => b.Text == "OK").PerformClick();
            };
            timer.Start();
            open();
            // open returns only after the dialog has closed, or at once if it never opened. The
            // timer is disposed either way, and done tells which case happened.
            timer.Dispose();
            Assert.True(done, "format dialog shown");
        }

        [Fact]
        public void FormatDialogReadsAndAppliesTheGridTable()
        {
            Host.Run(() =>
            {
                MatrixControl m = Host.Start(Host.Content(Object("HostFormat")));
                Color shown = Color.Empty;
                // SetFormat(null) opens the dialog on the grid's current table. The default row
                // fore color is expected to read as black, and the LightYellow set in the dialog
                // must reach the grid's row appearance.
                InFormatDialog(() => m.SetFormat(null), t => { shown = t.RowForeColor; t.RowBackColor = Color.LightYellow; });
                Assert.Equal(Color.Black, shown);
                Assert.Equal(Color.LightYellow, m.GridView.Appearance.Row.BackColor);

                // The toolbar's Format button must open the dialog with the LightYellow applied
                // above, so the dialog reads the grid's current state rather than a fresh default.
                InFormatDialog(() => ShownItem(m, "Format").PerformClick(), t => { shown = t.RowBackColor; t.RowForeColor = Color.Navy; });
                Assert.Equal(Color.LightYellow, shown);
                Assert.Equal(Color.Navy, m.GridView.Appearance.Row.ForeColor);
            });
        }

        [Fact]
        public void ParameterRoundTripRestoresColumnsFormatToolbarAndConfig()
        {
            Host.Run(() =>
            {
                // Each entry reads code, English text, Chinese text, so K1 maps to One.
                string maps = "<FieldMaps><FieldMap Name='KEY' Value='K1,One,一' /></FieldMaps>";
                // A row style for QTY of 1000 or more. Here it is checked only for its presence in
                // the saved parameter.
                string style = "<Style><MStyle Name='Large' ColName='QTY' Op='GreaterOrEqual' Value='1000' ValueDataType='Decimal' StytleType='Row' BackOrFore='BackColor' IntColor='12648447' /></Style>";
                MatrixControl m = Host.Start(Host.Content(Object("HostRound", maps), style));
                // KEY moves to visible index 1 with width 123, and NOTE is shown at index 0. QTY
                // therefore ends at 2, giving the expected 1, 0, 2.
                m.GridView.Columns[0].VisibleIndex = 1;
                m.GridView.Columns[0].Width = 123;
                m.GridView.Columns[1].Visible = true;
                m.GridView.Columns[1].VisibleIndex = 0;
                m.SetFormatTable(new FormatPropertyTable { RowBackColor = Color.Honeydew });
                Host.Field<DevExpress.XtraBars.Bar>(m, "toolbar").Visible = false;

                // The saved string must carry the layout, the format table, toolbar visibility,
                // field maps and styles, which the copy started from it checks one by one.
                string parameter = m.Parameter;
                Assert.Equal(parameter, m.GetParameter());
                MatrixControl copy = Host.Start(parameter);
                Assert.Equal("HostRound", copy.MatrixObject.Name);
                Assert.Equal(new[] { 1, 0, 2 }, copy.GridView.Columns.Cast<GridColumn>().Select(c => c.VisibleIndex));
                Assert.Equal(123, copy.GridView.Columns[0].Width);
                Assert.Equal(Color.Honeydew, copy.GridView.Appearance.Row.BackColor);
                Assert.False(Host.Field<DevExpress.XtraBars.Bar>(copy, "toolbar").Visible);
                string value = "";
                Assert.True(copy.MatrixObject.GetValueFromFieldMaps("KEY", "K1", ref value));
                Assert.Equal("One", value);
                // Saved attributes use double quotes, although the input config used single
                // quotes.
                Assert.Contains("Name=\"Large\" ColName=\"QTY\"", copy.GetParameter());
            });
        }

        [Fact]
        public void PluginCallsStartStopCopyFontAndEscape()
        {
            Host.Run(() =>
            {
                Host.Data("QueryXml.xml", Rows);
                MatrixControl m = StartWithRows(Object("HostCalls", "", ""));
                Assert.True(m.IsStarted());
                m.Stop();
                // After Stop, the Matrix still reports that it exists.
                Assert.False(m.IsStarted());
                Assert.True(m.IsExist());
                Assert.Equal("Brivalin.Pingo.Utils.UI.Matrix.Matrix", m.GetClassName());
                Assert.Equal("Matrix", m.GetUID());

                Select(m, 0, 1);
                // Copy takes the visible columns only, KEY and QTY but not the hidden NOTE, in
                // display text. Cells are joined by a tab, and each row ends with CRLF.
                m.Copy();
                Assert.Equal(m.GridView.GetRowCellDisplayText(0, m.GridView.Columns[0]) + "\t" + m.GridView.GetRowCellDisplayText(0, m.GridView.Columns[2]) + "\r\n"
                    + m.GridView.GetRowCellDisplayText(1, m.GridView.Columns[0]) + "\t" + m.GridView.GetRowCellDisplayText(1, m.GridView.Columns[2]) + "\r\n",
                    Clipboard.GetText());

                int height = Grid(m).Rows[0].Height;
                float row = m.GridView.Appearance.Row.Font.Size, header = m.GridView.Columns[2].AppearanceHeader.Font.Size;
                // A factor of 1.5 scales both the row font and the header font. The taller rows
                // show that row heights follow.
                m.ChangeFontSize(1.5f);
                Assert.Equal(row * 1.5f, m.GridView.Appearance.Row.Font.Size);
                Assert.True(Grid(m).Rows[0].Height > height, "rows grow with the font");
                Assert.Equal(header * 1.5f, m.GridView.Columns[2].AppearanceHeader.Font.Size);
                // The row font is expected to be exactly 100, not 100 times the current size.
                m.ChangeFontSize(100f);
                Assert.Equal(100f, m.GridView.Appearance.Row.Font.Size);

                // Escape typed while the Matrix has the focus: WinForms hands the key message to the focused control.
                Assert.Equal(2, m.GridView.GetSelectedRows().Length);
                // 0x100 is WM_KEYDOWN, with Escape as wParam. WndProc is protected, so the message
                // goes through reflection straight to the Matrix, which is expected to clear the
                // two selected rows.
                object[] key = { Message.Create(m.Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero) };
                typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m, key);
                Assert.Empty(m.GridView.GetSelectedRows());

                // Disposing the grid control's parent must turn IsExist false.
                m.GridControl.Parent.Dispose();
                Assert.False(m.IsExist());
            });
        }

        [Fact]
        public void FieldMapsGiveTheDisplayNameByLanguage()
        {
            Host.Run(() =>
            {
                // The file name pairs the ADBChoices map type with its Value, hoststatus. Its one
                // row gives internal value S the display name Settled.
                Host.Data("adbchoices_hoststatus.xml", "<ROWS><ROW><ITEMDISPLAYNAME>Settled</ITEMDISPLAYNAME><INTERNALVALUE>S</INTERNALVALUE></ROW></ROWS>");
                // Entries are separated by semicolons. X has no Chinese text, and the trailing
                // semicolon leaves an empty entry. The lookup of X is expected to fail.
                string maps = "<FieldMaps><FieldMap Name='SIDE' Value='B,Buy,买;S,Sell,卖;X,Unknown;' /><FieldMap Name='STATUS' Type='ADBChoices' Value='hoststatus' /></FieldMaps>";
                MatrixControl m = Host.Start(Host.Content(Object("HostMaps", maps)));
                string value = null;
                try
                {
                    Assert.True(m.MatrixObject.GetValueFromFieldMaps("SIDE", "S", ref value));
                    Assert.Equal("Sell", value);
                    Assert.True(m.MatrixObject.GetValueFromFieldMaps("STATUS", "S", ref value));
                    Assert.Equal("Settled", value);
                    // The lookup follows the switch with no pump, so the expected Chinese text
                    // shows that the current language is read at call time.
                    Host.Languages.SetLanguage(LanguageEnum.Chinese);
                    Assert.True(m.MatrixObject.GetValueFromFieldMaps("SIDE", "B", ref value));
                    Assert.Equal("买", value);
                }
                finally
                {
                    Host.Languages.SetLanguage(LanguageEnum.English);
                }
                // A failed lookup still writes "" into value. NONE has no map at all.
                Assert.False(m.MatrixObject.GetValueFromFieldMaps("SIDE", "X", ref value));
                Assert.Equal("", value);
                Assert.False(m.MatrixObject.GetValueFromFieldMaps("NONE", "B", ref value));
            });
        }
    }
}
