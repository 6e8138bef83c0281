/*
 * Serializable "MSource" element giving a matrix method's source, with its type as an attribute
 * and its value as a child element; they default to String and empty text.
 */
using System.Xml.Serialization;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MSource")]
    public class MatrixSource
    {
        private MatrixSourceType type = MatrixSourceType.String;
        private string value = "";

        public MatrixSource()
        {
        }

        [XmlAttribute]
        public MatrixSourceType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}
