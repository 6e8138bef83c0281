// The example host: what the Pingo host does with the Matrix plug-in. It registers the host's
// LanguageHandler, creates a form with the Matrix docked, hands it the <Args> parameter read from
// the file named on the command line (by default parameter.xml beside the program), starts it and
// offers the host's own calls in a menu (Save parameter writes GetParameter to saved.xml, to be named on
// the next start).
using System;
using System.IO;
using System.Windows.Forms;
using Brivalin.Frame.Controller;
using Brivalin.Frame.Language;
using Brivalin.Frame.Utils;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The handler is registered under the key "LanguageHandler" before the Matrix is
            // built. The English and 中文 menu items switch language through this same instance.
            LanguageHandler languages = new LanguageHandler();
            HandlerController.RegisterHandler("LanguageHandler", languages);

            Form form = new Form { Text = "Matrix", Width = 1000, Height = 600 };
            Brivalin.Pingo.Utils.UI.Matrix.Matrix matrix = new Brivalin.Pingo.Utils.UI.Matrix.Matrix { Dock = DockStyle.Fill };
            form.Controls.Add(matrix);

            // The first command-line argument names the parameter file. Without one, parameter.xml
            // in the program folder is used, and a missing file makes ReadAllText throw before the
            // form appears.
            string file = args.Length > 0 ? args[0] : Path.Combine(Application.StartupPath, "parameter.xml");
            // The parameter is set before Start is called.
            matrix.Parameter = File.ReadAllText(file);
            matrix.Start();

            MenuStrip host = new MenuStrip();
            host.Items.Add("English", null, (s, e) => languages.SetLanguage(LanguageEnum.English));
            host.Items.Add("中文", null, (s, e) => languages.SetLanguage(LanguageEnum.Chinese));
            host.Items.Add("Black", null, (s, e) => ThemeAndMainColor.ChangeTheme("black"));
            host.Items.Add("White", null, (s, e) => ThemeAndMainColor.ChangeTheme("white"));
            host.Items.Add("Refresh", null, (s, e) => matrix.RefreshPlugin());
            host.Items.Add("Format", null, (s, e) => matrix.SetFormat(null));
            host.Items.Add("Copy", null, (s, e) => matrix.Copy());
            host.Items.Add("Font+", null, (s, e) => matrix.ChangeFontSize(1.1f));
            // saved.xml is written beside the program. Name it as the first argument on the next
            // start to load it again.
            string saved = Path.Combine(Application.StartupPath, "saved.xml");
            host.Items.Add("Save parameter", null, (s, e) => File.WriteAllText(saved, matrix.GetParameter()));
            form.Controls.Add(host);

            Application.Run(form);
        }
    }
}
