/*
 * Search condition definition serialized as MSearchCdt. Name, view type, component type, show-all
 * flag, default value, visibility, replacement and format are attributes, and DataSource is a
 * MatrixMethod child element.
 */
using System;
using System.Xml.Serialization;
using Brivalin.Frame.Language;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MSearchCdt")]
    public class MatrixSearchCondition:LanguageObjectNew
    {

        //搜索条件名称
        string name;
        [XmlAttribute]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// ViewType and Type have no initializer, so without attributes they take each enum's zero
        /// value.
        /// </summary>
        ViewType viewType;
        [XmlAttribute]
        public ViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }



        /// <summary>
        /// 搜索条件组件类型
        /// </summary>
        SelectConditionType type;
        [XmlAttribute]
        public SelectConditionType Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// ShowAll and Visible default to true, and DefaultValue defaults to empty.
        /// </summary>
        bool showAll=true;
        [XmlAttribute]
        public bool ShowAll {
            get { return showAll; }
            set { showAll = value; }
        }

        string defaultValue="";
        [XmlAttribute]
        public String DefaultValue {
            get { return defaultValue; }
            set { defaultValue = value; }
        }
        bool visible = true;
        [XmlAttribute]
        public Boolean Visible {
            get { return visible; }
            set { visible = value; }
        }
        MatrixMethod dataSource;
        public MatrixMethod DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// Replace and Format default to null rather than empty, so XmlSerializer leaves them out
        /// on output while unset, and readers of these properties see null.
        /// </summary>
        string replace = null;
        [XmlAttribute]
        public string Replace {
            get { return replace; }
            set { replace = value; }
        }

        string format; 
        [XmlAttribute]
        public String Format {
            get { return format; }
            set { format = value; }
        }

    }
}
