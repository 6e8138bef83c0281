/*
 * Serializable condition naming one field and its condition type, stored as attributes of an
 * "MCondition" XML element; they default to empty text and None.
 */
using System.Xml.Serialization;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MCondition")]
    public class MatrixCondition
    {
        private string field = "";
        private ConditionType type = ConditionType.None;

        public MatrixCondition()
        {
        }

        [XmlAttribute]
        public string Field
        {
            get { return field; }
            set { field = value; }
        }

        [XmlAttribute]
        public ConditionType Type
        {
            get { return type; }
            set { type = value; }
        }
    }
}
