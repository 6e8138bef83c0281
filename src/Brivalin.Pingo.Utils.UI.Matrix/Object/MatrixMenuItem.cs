/*
 * Menu item definition serialized as MMenuItem, with its name, visibility, group start, colour
 * flag and image index all stored as attributes.
 */
using System;
using System.Xml.Serialization;
using Brivalin.Frame.Language;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MMenuItem")]
    public class MatrixMenuItem:LanguageObjectNew
    {
        string name;
        /// <summary>
        /// Visible has no initializer and starts false, so an element that omits the attribute
        /// deserializes with Visible false.
        /// </summary>
        bool visible;
        bool beginGroup;
        bool color;
        int imageIndex = -1;
        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlAttribute]
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        [XmlAttribute]
        public bool BeginGroup
        {
            get { return beginGroup; }
            set { beginGroup = value; }
        }
        [XmlAttribute]
        public bool Color
        {
            get { return color; }
            set { color = value; }
        }

        [XmlAttribute]
        public int ImageIndex
        {
            get { return imageIndex; }
            set { imageIndex = value; }
        }
        
    }
}
