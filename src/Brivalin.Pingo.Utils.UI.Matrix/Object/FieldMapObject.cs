/*
 * XML-serializable mapping entry, written as a FieldMap element with Type, Value and Name as
 * attributes.
 */
using System;
using System.Xml.Serialization;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("FieldMap")]
    public class FieldMapObject
    {
        /// <summary>
        /// Type defaults to FieldMapType.Value and both strings default to empty, so an element
        /// lacking these attributes still yields empty strings rather than null.
        /// </summary>
        FieldMapType _type = FieldMapType.Value;
        [XmlAttribute]
        public FieldMapType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        string value = "";
        [XmlAttribute]
        public String Value
        {
            get { return value; }
            set { this.value = value; }
        }
        string name = "";
        [XmlAttribute]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
