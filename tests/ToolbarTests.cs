// Tests of the toolbar jobs (issue 4): filters (J4), the Templates menu of a multi-object config (J1),
// template files (J13), the custom option's items (J14), menu items (J15) and the Excel export (J12).
// Toolbar items are clicked as a person clicks them: PerformClick on the ToolStrip item the bars stand-in shows.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Brivalin.MQ;
using Brivalin.Pingo.Utils.Public;
using Brivalin.Pingo.Utils.UI.Matrix.InsertColumn;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using ClosedXML.Excel;
using Xunit;
using MatrixControl = Brivalin.Pingo.Utils.UI.Matrix.Matrix;

namespace Tests
{
    /// <summary>A custom option whose topic filter sends every topic to its FX desk.</summary>
    public class DeskTopicOption : CustomOption
    {
        /// <summary>
        /// Appends ".fx" to the topic it is given, so a method on "tb.option" is heard on
        /// "tb.option.fx". CustomOptionItemsComeWithTheirObjectAndGoWithIt relies on this: only the
        /// message published on the suffixed topic reaches the grid.
        /// </summary>
        public override string CustomTopicFilter(string originTopic)
        {
            return originTopic + ".fx";
        }
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor snapshots the shared data
    /// files before every test and Dispose restores them after it.
    /// </summary>
    public class ToolbarTests : IDisposable
    {
        // The data files these tests write are put back afterwards: other tests read the example's ones.
        static readonly string[] DataFiles = { "QueryXml.xml", "Items.xml", "ToolbarTemplates.xml" };
        /// <summary>
        /// Maps each data file's full path to its text before the test, or to null when the file
        /// did not exist then.
        /// </summary>
        readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        public ToolbarTests()
        {
            foreach (string name in DataFiles)
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
                // A null value records that the file was absent, so Dispose deletes it rather than
                // writing it back.
                saved[path] = File.Exists(path) ? File.ReadAllText(path) : null;
            }
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, string> file in saved)
            {
                // A file that a test created but that did not exist before is deleted, leaving the
                // folder as it was.
                if (file.Value == null) File.Delete(file.Key);
                else File.WriteAllText(file.Key, file.Value);
            }
        }

        /// <summary>
        /// Three string fields with DEALNO as the key; the order here is the column order that
        /// Columns(m) reports, "DEALNO,STATUS,DESK".
        /// </summary>
        const string Fields =
            "<Fields><MField Name='DEALNO' ViewName='Deal No' IsKey='true' Type='String' />" +
            "<MField Name='STATUS' ViewName='Status' Type='String' />" +
            "<MField Name='DESK' ViewName='Desk' Type='String' /></Fields>";
        /// <summary>
        /// The refresh source that the tests feed by writing QueryXml.xml with Host.Data; each ROW
        /// element under the root becomes one grid row.
        /// </summary>
        const string Refresh =
            "<RefreshMethod><Source Type='WebService'><Value>Brivalin.MainStation.QueryService,Stubs:QueryXml</Value></Source>" +
            "<Updates><MUpdate RootNode='//ROW' /></Updates></RefreshMethod>";
        /// <summary>
        /// Two statuses times two desks give each filter choice a known result: Valid keeps T1,T3;
        /// Valid with FX keeps T1; FX alone keeps T1,T2.
        /// </summary>
        const string Rows =
            "<ROWS><ROW><DEALNO>T1</DEALNO><STATUS>Valid</STATUS><DESK>FX</DESK></ROW>" +
            "<ROW><DEALNO>T2</DEALNO><STATUS>Pending</STATUS><DESK>FX</DESK></ROW>" +
            "<ROW><DEALNO>T3</DEALNO><STATUS>Valid</STATUS><DESK>Rates</DESK></ROW>" +
            "<ROW><DEALNO>T4</DEALNO><STATUS>Pending</STATUS><DESK>Rates</DESK></ROW></ROWS>";
        /// <summary>
        /// Items for the desk filter; its DataSource update takes each DESK element, giving FX and
        /// Rates.
        /// </summary>
        const string DeskItems = "<ROWS><ROW><DESK>FX</DESK></ROW><ROW><DESK>Rates</DESK></ROW></ROWS>";
        // Status from a String list (shown with a code the Replacement strips, its FilterMethod an MQ topic),
        // desk from the Items web service.
        const string FilterObject =
            "<MatrixObject ImmediateRefresh='false'><ViewName>Toolbar.Filters</ViewName><Name>TbFilters</Name>" + Fields + Refresh +
            "<Filters><MFilter Field='STATUS' Width='120'><Replacements><MReplace Src=' \\(.*\\)' Dest='' /></Replacements>" +
            "<DataSource><Source Type='String'><Value>Valid (V),Pending (P)</Value></Source></DataSource>" +
            "<FilterMethod><Source Type='MQ'><Value>tb.status.@STATUS!</Value></Source><Updates><MUpdate RootNode='//ROW' /></Updates></FilterMethod></MFilter>" +
            "<MFilter Field='DESK' ShowAll='false'><DataSource><Source Type='WebService'><Value>Brivalin.MainStation.QueryService,Stubs:Items</Value></Source>" +
            "<Updates><MUpdate RootNode='//DESK' /></Updates></DataSource></MFilter></Filters></MatrixObject>";

        /// <summary>
        /// Builds an object with the shared fields and refresh method and no immediate refresh;
        /// inner is placed after them, for menu items, methods or a custom option.
        /// </summary>
        static string Object(string viewName, string name, string inner = "")
        {
            return "<MatrixObject ImmediateRefresh='false'><ViewName>" + viewName + "</ViewName><Name>" + name + "</Name>" + Fields + Refresh + inner + "</MatrixObject>";
        }

        /// <summary>
        /// Wraps several objects in one Args config of the given type, such as "ContentAll"; the
        /// Templates menu lists each object in it.
        /// </summary>
        static string All(string type, string objects)
        {
            return "<Args Type='" + type + "'><Value><MatrixConfig><Objects>" + objects + "</Objects></MatrixConfig></Value></Args>";
        }

        /// <summary>
        /// Looks two levels deep, at the control's children and their children, and returns the
        /// first ToolStrip it finds, or null.
        /// </summary>
        static ToolStrip Strip(MatrixControl m)
        {
            foreach (Control dock in m.Controls)
                foreach (Control c in dock.Controls)
                    if (c is ToolStrip) return (ToolStrip)c;
            return null;
        }

        /// <summary>
        /// Matches by caption, so an item renamed by a menu item (Refresh shown as "Reload") must
        /// be looked up under its new text; First throws when nothing matches.
        /// </summary>
        static ToolStripItem Item(MatrixControl m, string text)
        {
            return Strip(m).Items.Cast<ToolStripItem>().First(t => t.Text == text);
        }

        static ToolStripDropDownButton Templates(MatrixControl m)
        {
            return (ToolStripDropDownButton)Item(m, "Templates");
        }

        /// <summary>
        /// Searches only the Templates drop-down, where the object names and the Load, Save and
        /// Clear entries live.
        /// </summary>
        static ToolStripItem MenuItem(MatrixControl m, string text)
        {
            return Templates(m).DropDownItems.Cast<ToolStripItem>().First(t => t.Text == text);
        }

        /// <summary>
        /// Lists only the available items in strip order; the first entry is the loaded object's
        /// caption, separators become "|" and combos "[combo]".
        /// </summary>
        static List<string> Shown(MatrixControl m)
        {
            return Strip(m).Items.Cast<ToolStripItem>().Where(t => t.Available)
                .Select(t => t is ToolStripSeparator ? "|" : t is ToolStripComboBox ? "[combo]" : t.Text).ToList();
        }

        /// <summary>
        /// Sorting the DEALNO values makes the result independent of grid order; an empty grid
        /// gives "".
        /// </summary>
        static string Keys(MatrixControl m)
        {
            List<string> keys = new List<string>();
            for (int i = 0; i < m.GridView.RowCount; i++) keys.Add(Convert.ToString(m.GridView.GetRowCellValue(i, "DEALNO")));
            keys.Sort();
            return string.Join(",", keys);
        }

        static string Columns(MatrixControl m)
        {
            // Field names in the order of the view's columns; a view without columns gives "".
            return string.Join(",", m.GridView.Columns.Cast<DevExpress.XtraGrid.Columns.GridColumn>().Select(c => c.FieldName));
        }

        // Answers the file dialog titled so, once it shows: types the path as the file name and presses its OK button.
        // A dialog still open five seconds later is closed, so that a failure does not hang the run.
        static void AnswerFileDialog(string title, string path)
        {
            // Mono's file dialog opens in the last folder it used (kept in ~/.mono/mwf_config): one since removed stalls it
            typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("SetValue").Invoke(null, new object[] { "FileDialog", "LastFolder", Path.GetDirectoryName(path) });
            // A Windows Forms timer ticks on the UI thread, so it can find and fill the dialog
            // while the click that opened it is still running.
            Timer timer = new Timer { Interval = 100 };
            bool answered = false;
            int waited = 0;
            // Before the dialog shows, each tick does nothing; at its first sight it is answered
            // once; once gone after an answer, the timer is disposed; if it stays, after 50 more
            // ticks of 100 ms it is closed.
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
                if (dialog == null)
                {
                    if (answered) timer.Dispose();
                }
                else if (!answered)
                {
                    answered = true;
                    // The editable combo (DropDown style) is the file-name box of the dialog.
                    dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    // The confirming button is captioned "Open" or "Save" depending on the dialog.
                    dialog.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
                }
                else if (++waited > 50)
                {
                    dialog.Close();
                }
            };
            timer.Start();
        }

        // Waits until the last refresh has finished (its loading mark gone, Refresh enabled again): a test that
        // ends earlier leaves the refresh thread waiting for a UI thread that is gone.
        static void Settle(MatrixControl m, string refresh = "Refresh")
        {
            // Both conditions are needed: the loading mark goes away and the Refresh item is
            // enabled again. The caption can be passed in when a menu item renamed it.
            Assert.True(Host.PumpUntil(() => !m.Controls.ContainsKey("loadingMark") && Item(m, refresh).Enabled));
        }

        static string TempFile(string name)
        {
            // A Guid in "N" form (32 hex digits) keeps names from colliding between runs; the file
            // is not created here.
            string path = Path.Combine(Path.GetTempPath(), "toolbar-" + Guid.NewGuid().ToString("N") + "-" + name);
            return path;
        }

        [Fact]
        public void FiltersFillTheirCombosThenKeepTheChosenRows()
        {
            Host.Run(() =>
            {
                // Refresh rows and desk items are written before the control starts, as both are
                // read during loading.
                Host.Data("QueryXml.xml", Rows);
                Host.Data("Items.xml", DeskItems);
                MatrixControl m = Host.Start(Host.Content(FilterObject));

                // all filters filled: one refresh although the object does not refresh at once
                ToolStripComboBox[] combos = Strip(m).Items.OfType<ToolStripComboBox>().ToArray();
                // Waits for both: all four rows loaded and both combos enabled, that is, their
                // items are in.
                Assert.True(Host.PumpUntil(() => Keys(m) == "T1,T2,T3,T4" && combos.All(c => c.Enabled)));
                // Caption, then a label and a combo per filter, a separator and Refresh; items
                // after the seventh are not checked.
                Assert.Equal(new[] { "Toolbar.Filters", "Status", "[combo]", "Desk", "[combo]", "|", "Refresh" }, Shown(m).Take(7));
                // Each combo starts with an empty item; the status items keep their codes, since
                // the Replacement changes only the value used for filtering.
                Assert.Equal(new object[] { "", "Valid (V)", "Pending (P)" }, combos[0].Items.Cast<object>());
                Assert.Equal(new object[] { "", "FX", "Rates" }, combos[1].Items.Cast<object>());
                // The Width attribute of the STATUS filter sets the combo width.
                Assert.Equal(120, combos[0].Width);

                // each choice refreshes; the Replacement makes "Valid (V)" the value "Valid"
                combos[0].SelectedItem = "Valid (V)";
                // Valid keeps T1 and T3; waiting for the other combo to be enabled again waits for
                // the refresh to end.
                Assert.True(Host.PumpUntil(() => Keys(m) == "T1,T3" && combos[1].Enabled));
                combos[1].SelectedItem = "FX";
                // Valid with FX keeps only T1.
                Assert.True(Host.PumpUntil(() => Keys(m) == "T1" && combos[0].Enabled));
                combos[0].SelectedItem = "";
                // The empty item drops the status condition, leaving FX: T1 and T2.
                Assert.True(Host.PumpUntil(() => Keys(m) == "T1,T2"));
                Settle(m);

                // an Input filter (no combo) beside them: the refresh starts once the combos are filled
                MatrixControl input = Host.Start(Host.Content(FilterObject.Replace("TbFilters", "TbInput").Replace("<Filters>", "<Filters><MFilter Field='DEALNO' Type='Input' />")));
                Assert.True(Host.PumpUntil(() => Keys(input) == "T1,T2,T3,T4"), "refresh with an Input filter");
                Settle(input);
            });
        }

        [Fact]
        public void FilterMethodSubscribesItsTopicWithTheFilterValue()
        {
            Host.Run(() =>
            {
                // An empty refresh result means every row seen later came from an MQ message.
                Host.Data("QueryXml.xml", "<ROWS />");
                Host.Data("Items.xml", DeskItems);
                MatrixControl m = Host.Start(Host.Content(FilterObject));
                ToolStripComboBox[] combos = null;
                // The assignment inside the lambda keeps the last array read; 3 items are the
                // empty item plus two values.
                Assert.True(Host.PumpUntil(() => (combos = Strip(m).Items.OfType<ToolStripComboBox>().ToArray()).All(c => c.Enabled && c.Items.Count == 3)));
                MQManager mq = MQManager.GetInstance();

                // no status chosen: "@STATUS!" is "*"
                mq.Publish("tb.status.Cancelled", "Code=0000|DEALNO=M1;STATUS=Cancelled;DESK=FX");
                Assert.True(Host.PumpUntil(() => Keys(m) == "M1"));

                // "Valid (V)" chosen: the topic takes the replaced value, the old one is left
                combos[0].SelectedItem = "Valid (V)";
                // The choice refreshes from the empty source, clearing M1 before the new topic is
                // used.
                Assert.True(Host.PumpUntil(() => Keys(m) == "" && combos[0].Enabled));
                // Published on the old topic, M2 must not arrive, showing that topic was dropped.
                mq.Publish("tb.status.Cancelled", "Code=0000|DEALNO=M2;STATUS=Valid;DESK=FX");
                // On the new topic but Pending, M3 is left out by the status filter.
                mq.Publish("tb.status.Valid", "Code=0000|DEALNO=M3;STATUS=Pending;DESK=FX");
                mq.Publish("tb.status.Valid", "Code=0000|DEALNO=M4;STATUS=Valid;DESK=FX");
                Assert.True(Host.PumpUntil(() => Keys(m) == "M4"));

                // the desk filter keeps only its own rows of the messages
                combos[1].SelectedItem = "Rates";
                Assert.True(Host.PumpUntil(() => Keys(m) == "" && combos[1].Enabled));
                mq.Publish("tb.status.Valid", "Code=0000|DEALNO=M5;STATUS=Valid;DESK=FX");
                mq.Publish("tb.status.Valid", "Code=0000|DEALNO=M6;STATUS=Valid;DESK=Rates");
                // With Rates also chosen, M5 (FX) is dropped and M6 kept, so message rows pass
                // through both filters.
                Assert.True(Host.PumpUntil(() => Keys(m) == "M6"));
                Settle(m);
            });
        }

        [Fact]
        public void TemplatesMenuListsTheObjectsAndAClickLoadsOne()
        {
            Host.Run(() =>
            {
                Host.Data("QueryXml.xml", Rows);
                Host.Data("Items.xml", DeskItems);
                // The data that the UrlData objects below read.
                Host.Data("QueryRows.xml", Rows);
                // A second object using a UrlData source on QueryRows and only two fields.
                string other = "<MatrixObject><ViewName>Toolbar.Other</ViewName><Name>TbOther</Name>" +
                    "<Fields><MField Name='DEALNO' ViewName='Deal No' IsKey='true' /><MField Name='DESK' ViewName='Desk' /></Fields>" +
                    Refresh.Replace("WebService", "UrlData").Replace("QueryXml", "QueryRows") + "</MatrixObject>";
                // a second UrlData object, with the status colours of its name
                string statuses = other.Replace("Toolbar.Other</ViewName><Name>TbOther", "Toolbar.Statuses</ViewName><Name>TradeEventBlotter")
                    .Replace("DESK' ViewName='Desk", "STATUS' ViewName='Status");
                // Three objects in one config: the filter object, other and statuses.
                MatrixControl m = Host.Start(All("ContentAll", FilterObject + other + statuses));

                // filled from a pool thread once the control is loaded
                Assert.True(Host.PumpUntil(() => Templates(m).DropDownItems.Count == 7));
                Assert.Equal(new[] { "Toolbar.Filters", "Toolbar.Other", "Toolbar.Statuses", "", "&Load", "&Save", "&Clear" },
                    Templates(m).DropDownItems.Cast<ToolStripItem>().Select(t => t.Text));
                Assert.True(Templates(m).Available && Templates(m).Enabled);

                // Loading an object replaces caption and columns and fetches its rows.
                MenuItem(m, "Toolbar.Other").PerformClick();
                Assert.Equal("Toolbar.Other", Shown(m)[0]);
                Assert.Equal("DEALNO,DESK", Columns(m));
                Assert.True(Host.PumpUntil(() => Keys(m) == "T1,T2,T3,T4"));

                // the filter combos of the loaded object stay disabled until their items are there
                MenuItem(m, "Toolbar.Filters").PerformClick();
                ToolStripComboBox[] combos = Strip(m).Items.OfType<ToolStripComboBox>().ToArray();
                Assert.Equal(2, combos.Length);
                // Right after the click the combos are empty and disabled; they fill and enable
                // later.
                Assert.True(combos.All(c => !c.Enabled && c.Items.Count == 0));
                Assert.True(Host.PumpUntil(() => combos.All(c => c.Enabled && c.Items.Count == 3)));
                Assert.Equal("Toolbar.Filters", Shown(m)[0]);
                Assert.Equal("DEALNO,STATUS,DESK", Columns(m));
                Settle(m);

                MenuItem(m, "Toolbar.Statuses").PerformClick();
                Assert.True(Host.PumpUntil(() => Keys(m) == "T1,T2,T3,T4"));
                Color valid = Color.Empty;
                // Records the foreground colour given to any cell whose value is "Valid".
                m.GridView.RowCellStyle += (s, e) => { if ("Valid".Equals(e.CellValue)) valid = e.Appearance.ForeColor; };
                // Refreshing the grid repaints it, raising RowCellStyle until a colour is
                // captured.
                Assert.True(Host.PumpUntil(() => { m.GridControl.Refresh(); return !valid.IsEmpty; }));
                // Compared as ARGB values because Color equality also compares whether a colour is
                // named.
                Assert.Equal(ColorTranslator.FromHtml("#009258").ToArgb(), valid.ToArgb());
                Settle(m);
            });
        }

        [Fact]
        public void TemplateFilesAreSavedLoadedAndCleared()
        {
            Host.Run(() =>
            {
                Host.Data("QueryXml.xml", Rows);
                // A template file with one object; FileAll below points the control at it.
                Host.Data("ToolbarTemplates.xml", "<MatrixConfig><Objects>" + Object("Toolbar.Saved", "TbSaved") + "</Objects></MatrixConfig>");
                MatrixControl m = Host.Start("<Args Type='FileAll'><Value>ToolbarTemplates.xml</Value></Args>");
                // Five entries: one object, a separator, Load, Save and Clear.
                Assert.True(Host.PumpUntil(() => Templates(m).DropDownItems.Count == 5));
                MenuItem(m, "Toolbar.Saved").PerformClick();

                string savedFile = TempFile("saved.xml");
                string other = TempFile("other.xml");
                try
                {
                    // The answerer is started before the click, because the file is expected to
                    // exist as soon as the click returns.
                    AnswerFileDialog("Save Template", savedFile);
                    MenuItem(m, "&Save").PerformClick();
                    Assert.True(File.Exists(savedFile));
                    // The saved file's root is the object itself, with its Name and Fields
                    // children.
                    XDocument doc = XDocument.Load(savedFile);
                    Assert.Equal("TbSaved", (string)doc.Root.Element("Name"));
                    Assert.Equal(new[] { "DEALNO", "STATUS", "DESK" }, doc.Root.Element("Fields").Elements().Select(f => (string)f.Attribute("Name")));

                    // a saved object loads back: here with another name and one column less
                    doc.Root.Element("ViewName").Value = "Toolbar.Loaded";
                    doc.Root.Element("Name").Value = "TbLoaded";
                    doc.Root.Element("Fields").Elements().First(f => (string)f.Attribute("Name") == "STATUS").Remove();
                    doc.Save(other);
                    AnswerFileDialog("Load Template", other);
                    MenuItem(m, "&Load").PerformClick();
                    Assert.Equal("Toolbar.Loaded", Shown(m)[0]);
                    Assert.Equal("TbLoaded", m.MatrixObject.Name);
                    Assert.Equal("DEALNO,DESK", Columns(m));

                    // Clear empties the name, the columns and the caption.
                    MenuItem(m, "&Clear").PerformClick();
                    Assert.Equal("", m.MatrixObject.Name);
                    Assert.Equal("", Columns(m));
                    Assert.True(string.IsNullOrEmpty(Shown(m)[0]));
                }
                finally
                {
                    // File.Delete does not throw for a missing file, so this works even when a
                    // step above failed.
                    File.Delete(savedFile);
                    File.Delete(other);
                }
                // Run after the files are removed, as the control still has a refresh under way.
                Settle(m);
            });
        }

        [Fact]
        public void CustomOptionItemsComeWithTheirObjectAndGoWithIt()
        {
            Host.Run(() =>
            {
                Host.Data("QueryXml.xml", "<ROWS />");
                // The custom option is given by an assembly-qualified class name in the XML.
                string demo = Object("Toolbar.Option", "TbOption",
                    "<CustomOption ClassName='Brivalin.Pingo.Utils.UI.Matrix.Demo.CrossPositonCustomOption,Brivalin.Pingo.Utils.UI.Matrix' />");
                // Listens on "tb.option"; DeskTopicOption turns that topic into "tb.option.fx".
                string desk = Object("Toolbar.Desk", "TbDesk",
                    "<Methods><MMethod><Source Type='MQ'><Value>tb.option</Value></Source><Updates><MUpdate RootNode='//ROW' /></Updates></MMethod></Methods>" +
                    "<CustomOption ClassName='Tests.DeskTopicOption,Tests' />");
                MatrixControl m = Host.Start(All("ContentAll", demo + desk));
                // Six entries: two objects, a separator, Load, Save and Clear.
                Assert.True(Host.PumpUntil(() => Templates(m).DropDownItems.Count == 6));
                // Kept to check that loading an object with its own icons leaves the built-in icon
                // in place.
                Image refreshIcon = Item(m, "Refresh").Image;
                Assert.NotNull(refreshIcon);
                // The strip before any object is loaded, used to check that the option's items are
                // removed again.
                List<string> before = Shown(m);

                MenuItem(m, "Toolbar.Option").PerformClick();
                // its Popup button after the built-in items, before Templates, in a group of its own, with its icon
                List<string> shown = Shown(m);
                // The first two entries are skipped; the option's Popup comes after a separator,
                // after the built-in Popup.
                Assert.Equal(new[] { "Refresh", "Export", "Popup", "|", "Popup", "Style", "Templates" }, shown.Skip(2));
                // Last picks the option's Popup, as the built-in one comes first.
                ToolStripItem popup = Strip(m).Items.Cast<ToolStripItem>().Last(t => t.Text == "Popup");
                Assert.Same(m.MatrixObject.Option.Icons[0], popup.Image);
                Assert.Same(refreshIcon, Item(m, "Refresh").Image);
                // Loading the option must have registered these four operation names among
                // OperationHandler.Keys.
                Assert.Subset(new HashSet<string>(OperationHandler.Keys), new HashSet<string> { "BuySellAvgAmount", "BreakEvent", "PL", "Unrealized" });

                // another object: the Popup button is gone, the built-in icons stay; that object's topic filter applies
                MenuItem(m, "Toolbar.Desk").PerformClick();
                // Apart from the caption, the strip is again as before the option was loaded.
                Assert.Equal(before.Skip(1), Shown(m).Skip(1));
                Assert.Same(refreshIcon, Item(m, "Refresh").Image);
                Settle(m);
                MQManager.GetInstance().Publish("tb.option", "Code=0000|DEALNO=O1;STATUS=Valid;DESK=Rates");
                MQManager.GetInstance().Publish("tb.option.fx", "Code=0000|DEALNO=O2;STATUS=Valid;DESK=FX");
                // Only O2, published on the filtered topic, reaches the grid, since the refresh
                // source is empty.
                Assert.True(Host.PumpUntil(() => Keys(m) == "O2"));
                Settle(m);
            });
        }

        [Fact]
        public void MenuItemsSetCaptionVisibilityColourImageAndGroup()
        {
            Host.Run(() =>
            {
                Host.Data("QueryXml.xml", "<ROWS />");
                // Renames, hides, colours, sets images and starts groups on four built-in items.
                MatrixControl m = Host.Start(Host.Content(Object("Toolbar.Menu", "TbMenu",
                    "<MenuItems>" +
                    "<MMenuItem Name='exportButton' ViewName='To Excel' ViewNameCN='导出Excel' Visible='true' Color='true' ImageIndex='4' BeginGroup='true' />" +
                    "<MMenuItem Name='popupButton' ViewName='Popup' Visible='false' />" +
                    "<MMenuItem Name='refreshButton' ViewName='Reload' Visible='true' ImageIndex='-1' />" +
                    "<MMenuItem Name='theFirst200Button' ViewName='First 200' Visible='true' BeginGroup='true' />" +
                    "</MenuItems>")));

                List<string> shown = Shown(m);
                // Refresh is renamed "Reload", Popup hidden, and BeginGroup puts a separator
                // before "To Excel".
                Assert.Equal(new[] { "Toolbar.Menu", "Reload", "|", "To Excel", "Style", "First 200", "|" }, shown);
                ToolStripItem export = Item(m, "To Excel");
                // Color='true' gives the item a red caption.
                Assert.Equal(Color.Red, export.ForeColor);
                Assert.NotNull(export.Image);
                // ImageIndex 4 sets an image; -1 leaves Reload without one.
                Assert.Null(Item(m, "Reload").Image);

                // Switching to Chinese shows ViewNameCN; English is restored in finally, as later
                // tests look items up by their English text.
                Host.Languages.SetLanguage(Brivalin.Frame.Language.LanguageEnum.Chinese);
                try
                {
                    Assert.Equal("导出Excel", export.Text);
                }
                finally
                {
                    Host.Languages.SetLanguage(Brivalin.Frame.Language.LanguageEnum.English);
                }
                // The refresh item carries its new caption here.
                Settle(m, "Reload");
            });
        }

        [Fact]
        public void ExportWritesTheVisibleColumnsAndRowsToAnExcelFile()
        {
            Host.Run(() =>
            {
                Host.Data("QueryXml.xml", Rows);
                // DEALNO sorts descending and STATUS is hidden; the export must follow both.
                MatrixControl m = Host.Start(Host.Content(
                    "<MatrixObject><ViewName>Blotter.Toolbar.Export</ViewName><Name>TbExport</Name>" +
                    "<Fields><MField Name='DEALNO' ViewName='Deal No' IsKey='true' SortOrder='Descending' />" +
                    "<MField Name='STATUS' ViewName='Status' Visible='false' /><MField Name='DESK' ViewName='Desk' /></Fields>" + Refresh + "</MatrixObject>"));
                // All four rows loaded before exporting.
                Assert.True(Host.PumpUntil(() => m.GridView.RowCount == 4));

                string path = TempFile("export.xlsx");
                // Replaces the save-path prompt, so Export writes to the temp file without a
                // dialog; reset in finally.
                FileUtils.ChooseSavePath = () => path;
                try
                {
                    Item(m, "Export").PerformClick();
                    using (XLWorkbook book = new XLWorkbook(path))
                    {
                        IXLWorksheet sheet = book.Worksheets.Single();
                        Assert.Equal("Export", sheet.Name);
                        // Each used row becomes the strings of its used cells; the header is row
                        // 0.
                        string[][] cells = sheet.RowsUsed().Select(r => r.CellsUsed().Select(c => c.GetString()).ToArray()).ToArray();
                        // Only the visible columns are exported, under their view names.
                        Assert.Equal(new[] { "Deal No", "Desk" }, cells[0]);
                        // Descending order puts T4 first and T1 last; five rows are the header
                        // plus four data rows.
                        Assert.Equal(new[] { "T4", "Rates" }, cells[1]);
                        Assert.Equal(new[] { "T1", "FX" }, cells[4]);
                        Assert.Equal(5, cells.Length);
                    }
                }
                finally
                {
                    FileUtils.ChooseSavePath = null;
                    File.Delete(path);
                }
                Settle(m);
            });
        }
    }
}
