/*
 * Display format definition serialized as MFormat. It holds a name, a format type and format
 * string, a horizontal alignment, and a summary type with its own format string.
 */
using System;
using DevExpress.Data;
using DevExpress.Utils;
using System.Xml.Serialization;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    /// <summary>
    /// 数据显示格式
    /// </summary>
    [XmlType("MFormat")]
    public class MatrixFormat
    {
        /// <summary>
        /// Name is the key that MatrixConfig.FormatByName looks up, so it must be unique within
        /// MatrixConfig.Formats.
        /// </summary>
        string name = "";
        [XmlAttribute]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
        FormatType formatType = FormatType.None;

        [XmlAttribute]
        public FormatType Type
        {
            get { return formatType; }
            set { formatType = value; }
        }

        /// <summary>
        /// FormatString and SumFormat have no XmlAttribute, so they serialize as child elements
        /// rather than attributes.
        /// </summary>
        string formatString = "";
        public String FormatString
        {
            get { return formatString; }
            set { formatString = value; }
        }
        HorzAlignment alignment = HorzAlignment.Default;
        [XmlAttribute]
        public HorzAlignment Align
        {
            get { return alignment; }
            set { alignment = value; }
        }
        SummaryItemType sumType = SummaryItemType.None;
        [XmlAttribute]
        public SummaryItemType SumType
        {
            get { return sumType; }
            set { sumType = value; }
        }

        string sumFormat = "";
        public String SumFormat {
            get { return sumFormat; }
            set { sumFormat = value; }
        }
    }
}
