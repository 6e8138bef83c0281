/*
 * Popup definition serialized as MPopup: Modeless is an attribute defaulting to false, while
 * ClassName and LinkMatrix are child elements that stay null when absent.
 */
using System;
using System.Xml.Serialization;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MPopup")]
    public class MatrixPopup
    {
        bool modeless = false;
        [XmlAttribute]
        public bool Modeless {
            get { return modeless; }
            set { modeless = value; }
        }
        string className;
        string linkMatrix;

        public String ClassName { 
            get{return className;}
            set{className = value;}
        }

        public String LinkMatrix
        {
            get { return linkMatrix; }
            set { linkMatrix = value; }
        }
    }
}
