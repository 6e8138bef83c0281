// Stand-in for the Pingo common library (Brivalin.Common): the log helper and the logged-in user's
// environment (branch rule), and the controls Loading (Brivalin.UI.Loading) and BrivalinToolStrip
// (Brivalin.PowerSplitPanel).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brivalin.Common
{
    public static class LogHelper
    {
        public static void Error(object message)
        {
            Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Error(message);
        }
    }

    public class UserInfo
    {
        // "Y": the user sees only the rows of his own branch (BranchName).
        public string IsBranch { get; set; } = "N";

        public string BranchName { get; set; } = "";
    }

    public static class LocalEnv
    {
        public static UserInfo UserInfo { get; set; } = new UserInfo();
    }
}

namespace Brivalin.UI.Loading
{
    // A "Loading..." mark laid over a control while it loads.
    public class Loading
    {
        private readonly Label mark = new Label
        {
            Text = "Loading...",
            AutoSize = true,
            BackColor = SystemColors.Info,
            ForeColor = SystemColors.InfoText,
            BorderStyle = BorderStyle.FixedSingle,
            Padding = new Padding(8),
            Name = "loadingMark"
        };

        public void Show(Control control)
        {
            if (mark.Parent != control)
            {
                Hide();
                control.Controls.Add(mark);
            }
            mark.Location = new Point(Math.Max(0, (control.ClientSize.Width - mark.PreferredWidth) / 2),
                Math.Max(0, (control.ClientSize.Height - mark.PreferredHeight) / 2));
            mark.BringToFront();
            mark.Visible = true;
        }

        public void Hide()
        {
            if (mark.Parent != null)
            {
                mark.Parent.Controls.Remove(mark);
            }
        }
    }
}

namespace Brivalin.PowerSplitPanel
{
    public class BrivalinToolStrip : ToolStrip
    {
    }
}
