/*
 * Serializable "MUpdate" element describing one update: a root node name as an attribute, plus
 * lists of field names to update, custom key names and conditions. All three lists start empty and
 * can be replaced whole through their setters or by the XML serializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MUpdate")]
    public class MatrixUpdate
    {
        /// <summary>
        /// Empty text when the RootNode attribute is absent.
        /// </summary>
        private string rootNode = "";
        private List<string> updateFields;
        private List<string> customKeys;
        private List<MatrixCondition> conditions;

        public MatrixUpdate()
        {
            updateFields = new List<string>();
            customKeys = new List<string>();
            conditions = new List<MatrixCondition>();
        }

        [XmlAttribute]
        public string RootNode
        {
            get { return rootNode; }
            set { rootNode = value; }
        }

        public List<string> UpdateFields
        {
            get { return updateFields; }
            set { updateFields = value; }
        }

        public List<string> CustomKeys
        {
            get { return customKeys; }
            set { customKeys = value; }
        }

        public List<MatrixCondition> Conditions
        {
            get { return conditions; }
            set { conditions = value; }
        }
    }
}
