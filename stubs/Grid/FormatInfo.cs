// Stand-in for DevExpress.Utils FormatInfo (a column's DisplayFormat): formats a cell value as shown text.
using System;

namespace DevExpress.Utils
{
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";
        public IFormatProvider Format { get; set; }

        public string GetDisplayText(object value)
        {
            if (value == null || value is DBNull)
                return "";
            IFormattable formattable = value as IFormattable;
            if (FormatType == FormatType.None || formattable == null || String.IsNullOrEmpty(FormatString))
                return Convert.ToString(value, Format);
            if (FormatString.Contains("{"))
                return String.Format(Format, FormatString, value);
            return formattable.ToString(FormatString, Format);
        }
    }
}
