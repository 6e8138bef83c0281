// Test helpers: each test runs on its own UI thread with a form hosting the Matrix, joined as the
// example host joins it (LanguageHandler registered, Parameter set before the form shows, Start).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Brivalin.Frame.Controller;
using Brivalin.Frame.Language;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class Host
    {
        internal static readonly LanguageHandler Languages = new LanguageHandler();

        /// <summary>
        /// Each test thread gets its own list, and Run fills it on that thread before the body
        /// runs. Start called outside Run finds the list null and throws.
        /// </summary>
        [ThreadStatic]
        static List<Brivalin.Pingo.Utils.UI.Matrix.Matrix> started;

        /// <summary>
        /// Runs once per process, before any Host member is used. Every test shares the one
        /// registered LanguageHandler, so tests that switch language must switch back.
        /// </summary>
        static Host()
        {
            HandlerController.RegisterHandler("LanguageHandler", Languages);
        }

        /// <summary>Runs the body on a new STA thread, as the host's UI thread, and rethrows its failure.</summary>
        internal static void Run(Action body)
        {
            ExceptionDispatchInfo error = null;
            // The failure is captured on the test thread and rethrown on the calling thread,
            // keeping its original stack trace.
            Thread t = new Thread(() =>
            {
                started = new List<Brivalin.Pingo.Utils.UI.Matrix.Matrix>();
                try { body(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally
                {
                    // a refresh still running ends by invoking onto this thread: let it end before the thread does
                    foreach (var m in started) if (!m.IsDisposed) Settle(m);
                    // OpenForms returns a copy because disposing a form removes it from
                    // Application.OpenForms, which would change the collection while it is being
                    // walked.
                    foreach (Form f in OpenForms()) f.Dispose();
                }
            });
            // WinForms controls and the clipboard used by the copy test need a single-threaded
            // apartment.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // The limit is two minutes. On timeout the assertion fails, but the thread is left
            // running.
            Assert.True(t.Join(120000), "test timed out");
            if (error != null) error.Throw();
        }

        static Form[] OpenForms()
        {
            Form[] result = new Form[Application.OpenForms.Count];
            for (int i = 0; i < result.Length; i++) result[i] = Application.OpenForms[i];
            return result;
        }

        /// <summary>Creates the form with the Matrix docked, hands it the parameter, starts it and shows it.</summary>
        internal static Brivalin.Pingo.Utils.UI.Matrix.Matrix Start(string parameter)
        {
            Form form = new Form { Width = 900, Height = 500 };
            Brivalin.Pingo.Utils.UI.Matrix.Matrix matrix = new Brivalin.Pingo.Utils.UI.Matrix.Matrix { Dock = DockStyle.Fill };
            form.Controls.Add(matrix);
            // The Matrix is recorded before Start and Show, so the finally in Run settles it even
            // when either of them throws.
            started.Add(matrix);
            // The parameter must be set before Start and before the form shows, the same order the
            // host uses.
            matrix.Parameter = parameter;
            matrix.Start();
            form.Show();
            Pump(200);
            return matrix;
        }

        /// <summary>The Args parameter of an inline MatrixConfig holding the given objects.</summary>
        internal static string Content(string objects, string formatsAndStyles = "")
        {
            return "<Args Type='Content'><Value><MatrixConfig><Objects>" + objects + "</Objects>" + formatsAndStyles + "</MatrixConfig></Value></Args>";
        }

        /// <summary>Pumps the message loop until the condition holds (or the time is out).</summary>
        internal static bool PumpUntil(Func<bool> condition, int ms = 15000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                // On timeout this returns false rather than throwing, and callers assert on the
                // result.
                if (sw.ElapsedMilliseconds > ms) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>Pumps until the Matrix's refresh has ended (its timer is off and no refresh runs).</summary>
        internal static void Settle(Brivalin.Pingo.Utils.UI.Matrix.Matrix m)
        {
            object data = Field<object>(m, "dataHandler");
            System.Timers.Timer timer = Field<System.Timers.Timer>(data, "refreshDataTimer");
            Func<bool> idle = () => !timer.Enabled && !Field<bool>(data, "isRefreshing");
            // Idle has to hold and then stay for 100 ms. The inner call returns true if a refresh
            // begins within that window, and then the outer loop keeps pumping. For example, a
            // timer re-enabled 50 ms after a refresh ends is still waited for.
            Assert.True(PumpUntil(() => idle() && !PumpUntil(() => !idle(), 100)), "refresh ended");
        }

        internal static T Field<T>(object owner, string name)
        {
            // This searches the runtime type only. A private field declared in a base class is not
            // found, and the null FieldInfo then throws.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        internal static void Pump(int ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Writes a data file beside the program (the stand-in servers read them there).</summary>
        internal static void Data(string name, string text)
        {
            // Each call overwrites the file. Tests run one at a time, so one test's file cannot
            // change under another.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), text);
        }
    }
}
