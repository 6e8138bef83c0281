// Stand-in for the Pingo plug-in base (Brivalin.Plugin, Brivalin.Plugin.Imp): the UserControl a plug-in
// derives from, with the parameter the host hands over, and the format object the host passes to SetFormat.
using System.Drawing;
using System.Windows.Forms;

namespace Brivalin.Plugin
{
    public class FormateObject
    {
    }
}

namespace Brivalin.Plugin.Imp
{
    public class IPluginDevImpl : UserControl
    {
        private string parameter = "";

        public virtual string Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        // Whether the host shows its own toolbar for this plug-in.
        public bool ToolbarVisible { get; set; } = true;

        public virtual void ShowMenu(Point screenLocation)
        {
        }
    }
}
