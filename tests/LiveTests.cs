// J7 live updates over MQ: the MQ methods' topics are subscribed, each published message inserts new keys at
// the top or updates rows (custom keys, conditions, computed fields, method filter), updated rows are drawn in
// UpdateColor for two seconds, and the topics are unsubscribed when another object is loaded.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Brivalin.MQ;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using Xunit;
using MatrixControl = Brivalin.Pingo.Utils.UI.Matrix.Matrix;

namespace Tests
{
    /// <summary>A method filter: refuses messages holding DROP, rewrites "keep" to "kept" in the others.</summary>
    public class LiveRefuseFilter : IMethodFilter
    {
        public bool FilterMessage(ref string msg)
        {
            // Returning false drops the message. msg is passed by ref, so the rewritten text is
            // what gets applied: SRC=keep arrives as SRC=kept.
            if (msg.Contains("DROP")) return false;
            msg = msg.Replace("keep", "kept");
            return true;
        }
    }

    /// <summary>A custom option whose topic filter puts the desk into the configured topic.</summary>
    public class LiveTopicOption : CustomOption
    {
        public override string CustomTopicFilter(string originTopic)
        {
            // For example, "live.@DESK!.*" is subscribed as "live.wild.*". Topics without the
            // marker pass unchanged.
            return originTopic.Replace("@DESK!", "wild");
        }
    }

    public class LiveTests
    {
        /// <summary>
        /// MARGIN is computed by the Substract operation as PRICE minus COST. For example, PRICE
        /// 9.5 with COST 2 gives 7.5.
        /// </summary>
        const string Fields = "<Fields><MField Name='KEY' IsKey='true' Type='String' /><MField Name='SRC' Type='String' />"
            + "<MField Name='QTY' Type='Integer' /><MField Name='PRICE' Type='Double' /><MField Name='COST' Type='Double' />"
            + "<MField Name='MARGIN' Type='Double'><Operation Name='Substract'><ArgsList><string>PRICE</string><string>COST</string></ArgsList></Operation></MField></Fields>";

        /// <summary>An MQ method on the topic; inner goes into MMethod (MethodFilter), update into Updates.</summary>
        static string Method(string topic, string update = "<MUpdate RootNode='//ROW' />", string inner = "")
        {
            // topic may hold several topics separated by semicolons. By default, update applies
            // every //ROW record with no conditions or custom keys.
            return "<MMethod>" + inner + "<Source Type='MQ'><Value>" + topic + "</Value></Source><Updates>" + update + "</Updates></MMethod>";
        }

        /// <summary>An object refreshed from QueryFeed.xml (rows A, B, C) and updated by its MQ methods.</summary>
        static string Obj(string name, string methods, string option = "")
        {
            // option goes before Fields, and that slot is where the CustomOption element sits.
            return "<MatrixObject ViewType='GridView' BarVisible='true' ConditionVisible='false' ImmediateRefresh='false'><ViewName>"
                + name + "</ViewName><Name>" + name + "</Name>" + option + Fields
                + "<RefreshMethod><Source Type='WebService'><Value>Brivalin.MainStation.QueryService,Stubs:QueryFeed</Value></Source>"
                + "<Updates><MUpdate RootNode='//ROW' /></Updates></RefreshMethod><Methods>" + methods + "</Methods></MatrixObject>";
        }

        /// <summary>Starts the Matrix as the host does and waits for the refresh that follows loading.</summary>
        static MatrixControl Start(string parameter, bool wait = true)
        {
            // The file is rewritten on every Start, so each object begins with A, B and C, all
            // with QTY 5, PRICE 1 and COST 1 (MARGIN 0). A and B have SRC g1, and C has g2.
            Host.Data("QueryFeed.xml", "<ROWS>"
                + "<ROW><KEY>A</KEY><SRC>g1</SRC><QTY>5</QTY><PRICE>1</PRICE><COST>1</COST></ROW>"
                + "<ROW><KEY>B</KEY><SRC>g1</SRC><QTY>5</QTY><PRICE>1</PRICE><COST>1</COST></ROW>"
                + "<ROW><KEY>C</KEY><SRC>g2</SRC><QTY>5</QTY><PRICE>1</PRICE><COST>1</COST></ROW></ROWS>");
            MatrixControl m = Host.Start(parameter);
            // Pass wait false when no object loads at start, as with a ContentAll config whose
            // object is picked from the menu.
            if (wait) Loaded(m);
            return m;
        }

        static void Loaded(MatrixControl m)
        {
            Assert.True(Host.PumpUntil(() => m.GridView.RowCount == 3), "refresh did not end");
        }

        static void Publish(string topic, string fields)
        {
            // The body is a bar followed by name=value pairs separated by semicolons.
            MQManager.GetInstance().Publish(topic, "|" + fields);
        }

        static string Cell(MatrixControl m, int row, string field)
        {
            // Returns null past the last row, so checks made while an insert is under way simply
            // do not match yet. The invariant culture keeps doubles as "7.5" in any locale.
            if (row >= m.GridView.RowCount) return null;
            return Convert.ToString(m.GridView.GetRowCellValue(row, field), CultureInfo.InvariantCulture);
        }

        static int RowOf(MatrixControl m, string key)
        {
            for (int i = 0; i < m.GridView.RowCount; i++)
                if (Cell(m, i, "KEY") == key) return i;
            // -1 when no row shows the key.
            return -1;
        }

        /// <summary>Pumps until the grid shows all rows and the row of the key shows the value in the field.</summary>
        static void Expect(MatrixControl m, string key, string field, string value)
        {
            // Requiring RowCount to equal DataSource.Count keeps the check off a grid that has not
            // yet caught up with an insert.
            Assert.True(Host.PumpUntil(() => m.GridView.RowCount == m.DataSource.Count && RowOf(m, key) >= 0 && Cell(m, RowOf(m, key), field) == value),
                key + "." + field + " should become " + value + " but is " + (RowOf(m, key) < 0 ? "missing" : Cell(m, RowOf(m, key), field)));
        }

        /// <summary>Whether the broker holds a subscription for the topic.</summary>
        static bool Subscribed(string topic)
        {
            FieldInfo f = typeof(MQManager).GetField("subscriptions", BindingFlags.NonPublic | BindingFlags.Instance);
            var subs = (List<KeyValuePair<string, IMessageProcessor>>)f.GetValue(MQManager.GetInstance());
            lock (subs)
            {
                // Topics are compared exactly, so callers ask for the filtered form of a topic.
                return subs.Exists(s => s.Key == topic);
            }
        }

        [Fact]
        public void NewKeyGoesOnTopAndUpdateChangesTheRow()
        {
            Host.Run(() =>
            {
                MatrixControl m = Start(Host.Content(Obj("Live1", Method("live.rows"))));
                Publish("live.rows", "KEY=N;SRC=s;QTY=2;PRICE=1;COST=1");
                Expect(m, "N", "QTY", "2");
                // A new key is inserted at the top, moving A from row 0 to row 1.
                Assert.Equal(0, RowOf(m, "N"));
                Assert.Equal(1, RowOf(m, "A"));

                // An existing key is updated in place: the count stays at 4 and A keeps row 1.
                // MARGIN is recomputed as 9.5 - 2 = 7.5. Values come back typed, int 7 and double
                // 7.5, not as strings.
                Publish("live.rows", "KEY=A;SRC=t;QTY=7;PRICE=9.5;COST=2");
                Expect(m, "A", "QTY", "7");
                Assert.Equal(4, m.GridView.RowCount);
                Assert.Equal(1, RowOf(m, "A"));
                Assert.Equal("t", Cell(m, 1, "SRC"));
                Assert.Equal(7.5, m.GridView.GetRowCellValue(1, "MARGIN"));   // computed field follows, typed
                Assert.Equal(7, m.GridView.GetRowCellValue(1, "QTY"));
            });
        }

        [Fact]
        public void WildcardAndSeveralTopicsThroughTheTopicFilter()
        {
            Host.Run(() =>
            {
                // "live.@DESK!.*;live.other.>" becomes "live.wild.*;live.other.>" through the custom option
                MatrixControl m = Start(Host.Content(Obj("Live2", Method("live.@DESK!.*;live.other.>"),
                    "<CustomOption ClassName='Tests.LiveTopicOption,Tests' />")));
                // The semicolon list is split, and each part is subscribed after the topic filter
                // has run.
                Assert.True(Subscribed("live.wild.*"));
                Assert.True(Subscribed("live.other.>"));

                // N1 sits two levels below wild, one more than * allows. N2 uses the unfiltered
                // topic, which nobody subscribed. W matches the * topic. O is expected to match
                // the > topic despite its different case. That gives 3 + W + O = 5 rows.
                Publish("live.wild.x.y", "KEY=N1;QTY=1");    // one level too many for *
                Publish("live.@DESK!.x", "KEY=N2;QTY=1");    // the unfiltered topic
                Publish("live.wild.x", "KEY=W;QTY=1");
                Publish("LIVE.Other.a.b", "KEY=O;QTY=1");
                Expect(m, "W", "QTY", "1");
                Expect(m, "O", "QTY", "1");
                Assert.Equal(5, m.GridView.RowCount);
            });
        }

        [Fact]
        public void CustomKeysAndConditionsDecideWhichRowsChange()
        {
            Host.Run(() =>
            {
                // The condition names no value. The assertions expect the message's QTY to be
                // compared with the row's QTY: 3 against 5 is refused, and 8 against 5 is applied.
                string cond = "<MUpdate RootNode='//ROW'><Conditions><MCondition Field='QTY' Type='Greater' /></Conditions></MUpdate>";
                // Only PRICE changes. The custom key GRP@SRC matches the message's GRP against
                // each row's SRC, so GRP=g1 updates A and B but not C. MARGIN follows as 4 - 1 =
                // 3, and QTY keeps 5.
                string group = "<MUpdate RootNode='//ROW'><UpdateFields><string>PRICE</string></UpdateFields><CustomKeys><string>GRP@SRC</string></CustomKeys></MUpdate>";
                MatrixControl m = Start(Host.Content(Obj("Live3", Method("live.cond", cond) + Method("live.group", group))));

                Publish("live.cond", "KEY=A;SRC=g1;QTY=3;PRICE=9;COST=1");   // QTY not greater: refused
                Publish("live.group", "GRP=g1;PRICE=4");                       // every row whose SRC is g1
                Expect(m, "B", "PRICE", "4");
                Expect(m, "A", "PRICE", "4");
                Assert.Equal("3", Cell(m, RowOf(m, "A"), "MARGIN"));
                Assert.Equal("5", Cell(m, RowOf(m, "A"), "QTY"));
                Assert.Equal("1", Cell(m, RowOf(m, "C"), "PRICE"));
                Assert.Equal(3, m.GridView.RowCount);

                // An applied message changes every field, so MARGIN becomes 6 - 1 = 5.
                Publish("live.cond", "KEY=A;SRC=g1;QTY=8;PRICE=6;COST=1");   // greater: applied
                Expect(m, "A", "QTY", "8");
                Assert.Equal("5", Cell(m, RowOf(m, "A"), "MARGIN"));
            });
        }

        [Fact]
        public void MethodFilterDropsOrRewritesTheMessage()
        {
            Host.Run(() =>
            {
                MatrixControl m = Start(Host.Content(Obj("Live4",
                    Method("live.filtered", inner: "<MethodFilter ClassName='Tests.LiveRefuseFilter,Tests' />"))));
                // The DROP message must leave A's SRC at g1. Y arrives as a new row with SRC
                // rewritten, giving 4 rows.
                Publish("live.filtered", "KEY=A;SRC=DROP;QTY=1");
                Publish("live.filtered", "KEY=Y;SRC=keep;QTY=1");
                Expect(m, "Y", "SRC", "kept");
                Assert.Equal(4, m.GridView.RowCount);
                Assert.Equal("g1", Cell(m, RowOf(m, "A"), "SRC"));
            });
        }

        [Fact]
        public void LoadingAnotherObjectUnsubscribes()
        {
            Host.Run(() =>
            {
                string config = "<Args Type='ContentAll'><Value><MatrixConfig><Objects>"
                    + Obj("LiveFirst", Method("live.un.a;live.un.b")) + Obj("LiveSecond", Method("live.un.c"))
                    + "</Objects></MatrixConfig></Value></Args>";
                // ContentAll lists both objects on the Templates menu without loading either, so
                // there are no rows to wait for yet.
                MatrixControl m = Start(config, false);   // the Templates menu loads the objects
                ClickMenu(m, "LiveFirst");
                Loaded(m);
                Assert.True(Subscribed("live.un.a") && Subscribed("live.un.b"));

                ClickMenu(m, "LiveSecond");
                // Checked straight after the click, before the new rows load: LiveFirst's topics
                // are gone and LiveSecond's is subscribed.
                Assert.False(Subscribed("live.un.a"));
                Assert.False(Subscribed("live.un.b"));
                Assert.True(Subscribed("live.un.c"));
                Loaded(m);
                // A message on a dropped topic must add no row, so the count is 3 + NEW = 4.
                Publish("live.un.a", "KEY=OLD;QTY=1");
                Publish("live.un.c", "KEY=NEW;QTY=1");
                Expect(m, "NEW", "QTY", "1");
                Assert.Equal(4, m.GridView.RowCount);
            });
        }

        [Fact]
        public void UpdatedRowsAreDrawnInUpdateColorForTwoSeconds()
        {
            Host.Run(() =>
            {
                MatrixControl m = Start(Host.Content(Obj("Live5", Method("live.color"))));
                Dictionary<int, Color> drawn = new Dictionary<int, Color>();
                // Each row handle maps to the fore color it was last drawn with. Because this
                // handler is added after the Matrix's own, it sees the color that handler chose.
                m.GridView.RowStyle += (s, e) => drawn[e.RowHandle] = e.Appearance.ForeColor;   // after the Matrix's own handler
                // Forgetting the row, repainting and pumping means a stale color is never
                // returned. Empty means the row was not drawn.
                Func<int, Color> colorOf = row =>
                {
                    drawn.Remove(row);
                    m.GridControl.Refresh();
                    Application.DoEvents();
                    return drawn.ContainsKey(row) ? drawn[row] : Color.Empty;
                };
                Assert.Equal(Color.Black, colorOf(0));      // refreshed rows are not marked

                Publish("live.color", "KEY=N;QTY=1");       // new top row, A moves to the second row
                Expect(m, "N", "QTY", "1");
                Assert.Equal(Color.Red, colorOf(0));
                Assert.Equal(Color.Black, colorOf(1));
                // The red must fade back to black within five seconds, but not within the first
                // second.
                DateTime start = DateTime.Now;
                Assert.True(Host.PumpUntil(() => colorOf(0) == Color.Black, 5000));
                Assert.True((DateTime.Now - start).TotalMilliseconds > 1000);

                Publish("live.color", "KEY=A;QTY=2");       // only A's row is marked
                Expect(m, "A", "QTY", "2");
                Assert.Equal(Color.Red, colorOf(1));
                Assert.Equal(Color.Black, colorOf(0));

                // ViewType becomes BandedGridView. colorOf captures the variable m, so from here
                // on it repaints the new matrix.
                m = Start(Host.Content(Obj("Live5b", Method("live.banded")).Replace("'GridView'", "'BandedGridView'")));
                m.GridView.RowStyle += (s, e) => drawn[e.RowHandle] = e.Appearance.ForeColor;
                Publish("live.banded", "KEY=B;QTY=2");      // a BandedGridView object's rows too
                Expect(m, "B", "QTY", "2");
                Assert.Equal(Color.Red, colorOf(RowOf(m, "B")));
            });
        }

        /// <summary>Clicks the Templates menu entry with the caption, as a user's click does.</summary>
        static void ClickMenu(MatrixControl m, string caption)
        {
            ToolStripItem item = null;
            // Menu entries can appear only after loading, so the search is repeated while pumping.
            Assert.True(Host.PumpUntil(() => (item = Find(m, caption)) != null), "no menu item " + caption);
            item.PerformClick();
            Host.Pump(100);
        }

        static ToolStripItem Find(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                ToolStrip strip = c as ToolStrip;
                // Items are searched only inside ToolStrips. Any other control is searched through
                // its children.
                ToolStripItem found = strip != null ? Find(strip.Items, text) : Find(c, text);
                if (found != null) return found;
            }
            return null;
        }

        static ToolStripItem Find(ToolStripItemCollection items, string text)
        {
            foreach (ToolStripItem i in items)
            {
                if (i.Text == text) return i;
                ToolStripDropDownItem d = i as ToolStripDropDownItem;
                // Drop-down entries are searched depth first, so nested menu entries are found
                // too.
                ToolStripItem found = d != null ? Find(d.DropDownItems, text) : null;
                if (found != null) return found;
            }
            return null;
        }
    }
}
