// Stand-in for the Pingo frame's utilities (Brivalin.Frame.Utils): XML (de)serialization and formatting,
// loading a class from a dll in the program folder, and the host's theme with its change event and its skin
// (grids on a dark background under the black theme).
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace Brivalin.Frame.Utils
{
    public static class XmlUtil
    {
        private static XmlWriterSettings WriterSettings()
        {
            return new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, Encoding = new UTF8Encoding(false) };
        }

        private static XmlSerializerNamespaces NoNamespaces()
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            return ns;
        }

        // The root is written bare (e.g. "<MatrixConfig>"): no XML declaration, no namespace declarations.
        public static string Serialize(object obj)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, WriterSettings()))
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj, NoNamespaces());
            }
            return sb.ToString();
        }

        public static void SerializeFile(object obj, string path)
        {
            using (XmlWriter writer = XmlWriter.Create(path, WriterSettings()))
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj, NoNamespaces());
            }
        }

        // Returns null when the text is not an XML of that type (callers check for null).
        public static object Deserialize(Type type, string xml)
        {
            try
            {
                using (StringReader reader = new StringReader(xml))
                {
                    return new XmlSerializer(type).Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Error("XmlUtil.Deserialize " + type.Name, ex);
                return null;
            }
        }

        public static object DeserializeFile(Type type, string path)
        {
            try
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    return new XmlSerializer(type).Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Error("XmlUtil.DeserializeFile " + path, ex);
                return null;
            }
        }

        // Indented form of an XML text; a text that is not XML comes back as it is.
        public static string FormatXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                return xml;
            }
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true };
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                doc.Save(writer);
            }
            return sb.ToString();
        }
    }

    public static class ClassUtil
    {
        // dllPath is relative to the program folder, with or without a leading slash ("/X.dll", "./bin/X.dll", "X.dll").
        public static object CreateInstance(string className, string dllPath)
        {
            string path = Path.Combine(Application.StartupPath, dllPath.TrimStart('/', '\\'));
            Assembly assembly = Assembly.LoadFrom(path);
            Type type = assembly.GetType(className.Trim(), true);
            return Activator.CreateInstance(type);
        }
    }

    public class StyleEventArgs : EventArgs
    {
        public StyleEventArgs(string theme)
        {
            Theme = theme;
        }

        public string Theme { get; private set; }
    }

    public static class ThemeAndMainColor
    {
        public static string Theme { get; private set; } = "white";

        public static event EventHandler<StyleEventArgs> ThemeChanged;

        // The host's theme change ("white", "black"): sets Theme, raises ThemeChanged and repaints the open windows.
        public static void ChangeTheme(string theme)
        {
            Theme = theme;
            EventHandler<StyleEventArgs> handler = ThemeChanged;
            if (handler != null)
            {
                handler(null, new StyleEventArgs(theme));
            }
            // the host repaints its windows in the new theme, its grids in its dark or light skin
            foreach (Form form in Application.OpenForms)
            {
                SetSkin(form, theme.ToLower() == "black");
                form.Invalidate(true);
            }
        }

        private static void SetSkin(Control parent, bool dark)
        {
            foreach (Control c in parent.Controls)
            {
                DevExpress.XtraGrid.GridControl grid = c as DevExpress.XtraGrid.GridControl;
                if (grid != null)
                {
                    grid.SetSkin(dark);
                }
                SetSkin(c, dark);
            }
        }
    }
}
