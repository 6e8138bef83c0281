/*
 * Typed argument serialized as an Args element: Type is an attribute, and XmlAnyElement captures
 * arbitrary child XML as Value.
 */
using System;
using System.Xml.Serialization;
using System.Xml;

namespace Brivalin.Pingo.Utils.UI.Matrix.Utils
{
    [XmlType("Args")]
    public class ModuleArgs
    {
        ArgsType type;
        XmlNode value;

        [XmlAttribute]
        public ArgsType Type {
            get { return type; }
            set { type = value; }
        }

        [XmlAnyElement]
        public System.Xml.XmlNode Value {
            get { return value; }
            set { this.value = value; }
        }
    }
}
