/*
 * Configures one filter for XML, serialized as MFilter. The target Field, filter type, width,
 * show-all flag and empty-value key handling are attributes, while the replacement list and the
 * DataSource and FilterMethod MatrixMethod objects become child elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MFilter")]
    public class MatrixFilter
    {
        bool _IsEmptyToRemoveKey = false;
        /// <summary>
        /// 当值为空时，是否要删除Key
        /// </summary>
        [XmlAttribute]
        public bool IsEmptyToRemoveKey
        {
            get { return _IsEmptyToRemoveKey; }
            set { _IsEmptyToRemoveKey = value; }
        }
        string field = "";
        [XmlAttribute]
        public String Field {
            get { return field; }
            set { field = value; }
        }
        /// <summary>
        /// Created empty by the constructor, so Replacements is non-null after construction or
        /// deserialization unless a caller assigns null.
        /// </summary>
        List<FilterReplacement> replacements;

        FilterType filterType = FilterType.Select;
        [XmlAttribute]
        public FilterType Type {
            get { return filterType; }
            set { filterType = value; }
        }
        int width = -1;
        [XmlAttribute]
        public int Width
        {
            get { return width; }
            set
            {
                width = value;
            }
        }

        bool showAll = true;
        [XmlAttribute]
        public bool ShowAll {
            get { return showAll; }
            set { showAll = value; }
        }
        public List<FilterReplacement> Replacements {
            get { return replacements; }
            set { replacements = value; }
        }
        public MatrixFilter() {
            replacements = new List<FilterReplacement>();
        }

        MatrixMethod dataSource;
        public MatrixMethod DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// DataSource and FilterMethod are separate MatrixMethod references; both stay null until
        /// set or read from XML.
        /// </summary>
        MatrixMethod method;
        public MatrixMethod FilterMethod
        {
            get { return method; }
            set { method = value; }
        }
    }
}
