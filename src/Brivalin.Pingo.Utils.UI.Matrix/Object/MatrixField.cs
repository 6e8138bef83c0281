/*
 * Describes one grid column for XML configuration, serialized as an MField element. Scalar
 * settings such as sorting, filtering, key flag, visibility, width, index, value type and filter
 * popup mode are attributes, while the Format and Operation objects are written as child elements.
 * With the defaults, a bare element gives a visible, sortable, filterable String column 100 wide,
 * shown in the Columns option list, with no sort order and a list-style filter popup.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Brivalin.Frame.Language;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    /// <summary>
    /// 对列的控制
    /// </summary>
    /// 
    [XmlType("MField")]
    public class MatrixField : LanguageObjectNew
    {
        /// <summary>
        /// Format and Operation properties have no XmlAttribute, so these references serialize as
        /// nested elements named after the properties; both are null until set or read from XML.
        /// </summary>
        MatrixFormat format;
        MatrixOperation operation;
        string name = "";
         [XmlAttribute]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
         bool _allowSort = true;
         [XmlAttribute]
         public bool AllowSort
         {
             get { return _allowSort; }
             set { _allowSort = value; }
         }

         bool _allowFilter = true;
         [XmlAttribute]
         public bool AllowFilter
         {
             get { return _allowFilter; }
             set { _allowFilter = value; }
         }

         ColumnSortOrder _SortOrder = ColumnSortOrder.None;
         [XmlAttribute]
         public ColumnSortOrder SortOrder
         {
             get { return _SortOrder; }
             set { _SortOrder = value; }
         }

         bool isKey = false;
         [XmlAttribute]
         public bool IsKey {
             get { return isKey; }
             set { isKey = value; }
         }
        /// <summary>
        /// 默认顯示全部
        /// </summary>
        bool visible = true;
        [XmlAttribute]
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        int width = 100;
        [XmlAttribute]
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// This flag is independent of Visible: a column can be hidden yet still listed in the
        /// Columns option list, or visible yet left out of it.
        /// </summary>
        bool _ShowInColumns = true;
        /// <summary>
        /// 是否顯示在 Columns Option列表中
        /// </summary>
        [XmlAttribute]
        public bool ShowInColumns
        {
            get { return _ShowInColumns; }
            set { _ShowInColumns = value; }
        }
        int index=-1;
        [XmlAttribute]
        public int Index {
            get { return index; }
            set { index = value; }
        }
        MatrixValueType valueType = MatrixValueType.String;
        [XmlAttribute]
        public MatrixValueType Type {
            get { return valueType; }
            set { valueType = value; }
        }

        public MatrixFormat Format {
            get { return format; }
            set { format = value; }
        }

        public MatrixOperation Operation {
            get { return operation; }
            set { operation = value; }
        }

        FilterPopupMode filterMode = FilterPopupMode.List;
        [XmlAttribute]
        public FilterPopupMode FilterMode {
            get { return filterMode; }
            set { filterMode = value; }
        }
        /// <summary>
        /// Returns the DisplayName inherited from LanguageObjectNew rather than Name, so any
        /// control that calls ToString on a field shows that text.
        /// </summary>
        public override string ToString()
        {
            return base.DisplayName;
        }
    }
}
