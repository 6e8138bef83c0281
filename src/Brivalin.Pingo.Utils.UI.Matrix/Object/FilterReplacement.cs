/*
 * Serializable pair of source and destination text, stored as attributes of an "MReplace" XML
 * element, with a flag saying whether the source is a regular expression.
 */
using System.Xml.Serialization;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MReplace")]
    public class FilterReplacement
    {
        private string src;
        private string dest;

        public FilterReplacement()
        {
        }

        [XmlAttribute]
        public string Src
        {
            get { return src; }
            set { src = value; }
        }

        [XmlAttribute]
        public string Dest
        {
            get { return dest; }
            set { dest = value; }
        }

        /// <summary>
        /// Defaults to true, so an element without an IsRegex attribute is read as a regex.
        /// </summary>
        private bool isRegex = true;
        [XmlAttribute]
        public bool IsRegex
        {
            get { return isRegex; }
            set { isRegex = value; }
        }
    }
}
