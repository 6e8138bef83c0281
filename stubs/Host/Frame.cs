// Stand-in for the Pingo frame (Brivalin.Frame.Controller, Brivalin.Frame.Language): the host's handler
// registry and its language switch, with the language-aware name holders the config objects derive from.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brivalin.Frame.Controller
{
    public static class HandlerController
    {
        private static readonly Dictionary<string, object> handlers = new Dictionary<string, object>();

        public static void RegisterHandler(string name, object handler)
        {
            lock (handlers)
            {
                handlers[name] = handler;
            }
        }

        public static object GetHandler(string name)
        {
            lock (handlers)
            {
                object handler;
                return handlers.TryGetValue(name, out handler) ? handler : null;
            }
        }
    }
}

namespace Brivalin.Frame.Language
{
    public enum LanguageEnum { English, Chinese }

    public interface ILanguage
    {
        void Set(LanguageEnum language);
    }

    public class LanguageHandler
    {
        private readonly List<ILanguage> languages = new List<ILanguage>();

        public static LanguageEnum CurrentLanguage { get; private set; } = LanguageEnum.English;

        public void Registor(ILanguage language)
        {
            if (!languages.Contains(language))
            {
                languages.Add(language);
            }
        }

        // The host's switch: sets the current language and tells every registered object.
        public void SetLanguage(LanguageEnum language)
        {
            CurrentLanguage = language;
            foreach (ILanguage item in languages.ToArray())
            {
                item.Set(language);
            }
        }
    }

    // Names as XML elements (MatrixObject derives from it: <ViewName>, <ViewNameCN>).
    public class LanguageObject
    {
        public string ViewName { get; set; }

        public string ViewNameCN { get; set; }

        [XmlIgnore]
        public string DisplayName
        {
            get { return LanguageText.Pick(ViewName, ViewNameCN); }
        }
    }

    // Names as XML attributes (MField, MMenuItem, MSearchCdt, MGridBound derive from it).
    public class LanguageObjectNew
    {
        [XmlAttribute]
        public string ViewName { get; set; }

        [XmlAttribute]
        public string ViewNameCN { get; set; }

        [XmlAttribute]
        public string InnerID { get; set; }

        [XmlIgnore]
        public string DisplayName
        {
            get { return LanguageText.Pick(ViewName, ViewNameCN); }
        }
    }

    internal static class LanguageText
    {
        // Chinese shows ViewNameCN, falling back to ViewName when the config gives no Chinese name.
        internal static string Pick(string viewName, string viewNameCN)
        {
            if (LanguageHandler.CurrentLanguage == LanguageEnum.Chinese && !string.IsNullOrEmpty(viewNameCN))
            {
                return viewNameCN;
            }
            return viewName;
        }
    }
}
