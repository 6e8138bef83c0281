/*
 * Styling rule serialized as MStyle. Its operator, comparison value, name, column name, style
 * type, value data type and fore/back choice are stored as attributes, along with a Win32 colour
 * integer that is also exposed as a ColorInt.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MStyle")]
    public class MatrixStyle
    {
        Option op = Option.Equal;
        [XmlAttribute]
        public Option Op
        {
            get { return op; }
            set { op = value; }
        }

        int _IntColor = 0;
        [XmlAttribute]
        public int IntColor
        {
            get { return _IntColor; }
            set { _IntColor = value; }
        }

        string value = "";
        [XmlAttribute]
        public String Value{
            get{return value;}
            set{this.value = value;}
        }
        string name = "";
        [XmlAttribute]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
        string colName = "";
        [XmlAttribute]
        public String ColName { 
            get{return colName;}
            set{colName = value;}
        }

        StyleType styleType = StyleType.Row;
        /// <summary>
        /// The XML attribute is spelled "StytleType", not the property name, so configuration files
        /// must use that spelling.
        /// </summary>
        [XmlAttribute("StytleType")]
        public StyleType StyleType{
            get { return styleType; }
            set { styleType = value; }
        }

        /// <summary>
        /// Built fresh from IntColor on every read and excluded from XML, so assigning its Color is
        /// not kept: the next read creates a new ColorInt.
        /// </summary>
        [XmlIgnore]
        public ColorInt ColorInt {
            get {
                return new ColorInt(_IntColor);
            }
        }

        AppColorType backOrFore = AppColorType.ForeColor;
        [XmlAttribute]
        public AppColorType BackOrFore { 
            get { return backOrFore; }
            set { backOrFore = value; }
        }

        /// <summary>
        /// No initializer, so an absent attribute leaves the enum's zero value.
        /// </summary>
        ValueDataType valueType ;
        [XmlAttribute]
        public ValueDataType ValueDataType {
            get { return valueType; }
            set { valueType = value; }
        }
    }
}
