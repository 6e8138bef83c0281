/*
 * Serializes as an MClass element with one ClassName attribute, which stays null when the
 * attribute is absent.
 */
using System;
using System.Xml.Serialization;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MClass")]
    public class MatrixClass
    {
        string className;
        [XmlAttribute]
        public String ClassName
        {
            get { return this.className; }
            set { this.className = value; }
        }
    }
}
