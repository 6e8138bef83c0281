/*
 * Text helpers for XML strings and loose date text. GetText runs XPath on a parsed document. The
 * InnerXml/OuterXml family finds literal "<node>" and "</node>" markers by plain index search, and
 * a ref start position lets callers and the List methods walk successive matches. ParseDateTime
 * strips non-digits and parses the rest against fixed digit-only patterns.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;

namespace Brivalin.Pingo.Utils.UI.Matrix.Utils
{
    public class StringUtil
    {
        /// <summary>
        /// Digit-only patterns of 4, 6, 8, 10, 12, 14 and 17 characters; ParseDateTime accepts only
        /// input whose digit count matches one of them.
        /// </summary>
        static string []dateTimeFormats = {
            "yyyy",
            "yyyyMM",
            "yyyyMMdd",
            "yyyyMMddHH",
            "yyyyMMddHHmm",
            "yyyyMMddHHmmss",
            "yyyyMMddHHmmssfff"};
        public static String GetText(XmlDocument doc, String xpath)
        {
            // Any exception, such as an invalid XPath or a null document, is swallowed, so ""
            // means a missing node or a failure alike.
            try
            {
                XmlNode node = doc.SelectSingleNode(xpath);
                if (node != null)
                {
                    return node.InnerText;
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// 返回内部XML数据
        /// </summary>
        /// <param name="src"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static String InnerXml(string src, string node)
        {
            int start = 0;

            return InnerXml(src, node, ref start);

        }

        public static String InnerXml(string src, string node, ref int start)
        {
            // Tags are matched literally, so a start tag with attributes or extra whitespace, such
            // as <a id="1">, is not found.
            String startNode = CreateStartNode(node);
            String endNode = CreateEndNode(node);

            return InnerText(src, startNode, endNode, ref start);

        }

        /// <summary>
        /// 返回内部XML数据.
        /// </summary>
        /// <param name="src"></param>
        /// <param name="startStr"></param>
        /// <param name="endStr"></param>
        /// <param name="start">
        /// 外界传入开始查找的位置,执行完毕后指向结尾位置。
        /// 如果执行完后小于0，代表没有找到结尾标识。或者外界请求结尾位置非法（比如-1）。 
        /// </param>
        /// <returns></returns>
        public static String InnerText(string src, string startNode, string endNode, ref int start)
        {
            // IndexOf returns -1 when the marker is absent, which fails startIdx >= start for any
            // start of 0 or more.
            int startIdx = src.IndexOf(startNode, start);
            if (startIdx >= start)
            {
                startIdx += startNode.Length;

                // There is no nesting awareness: the first end marker after the start marker
                // closes it, so "<a><a>y</a></a>" gives "<a>y".
                int endIdx = src.IndexOf(endNode, startIdx);
                if (endIdx >= startIdx)
                {
                    // start is left on the end marker itself, not past it; for "<a>x</a><a>y</a>",
                    // the first call returns x with start 4, the next returns y with start 12, and
                    // the third sets -1.
                    start = endIdx;
                    return src.Substring(startIdx, endIdx - startIdx);
                }
            }

            // -1 signals no match and the List methods stop on it; passing it back in makes
            // IndexOf throw ArgumentOutOfRangeException.
            start = -1;
            return "";
        }


        /// <summary>
        /// 提取所有包含 startStr 和 endStr 之间的
        /// </summary>
        /// <param name="src"></param>
        /// <param name="startStr"></param>
        /// <param name="endStr"></param>
        /// <param name="start"></param>
        /// <returns></returns>
        public static List<string> InnerTextList(string src, string startStr, string endStr)
        {
            List<string> result = new List<string>();

            int start = 0;
            while (true)
            {
                String text = InnerText(src, startStr, endStr, ref start);

                // An empty text with start >= 0 is a real match, such as "<a></a>", so it is
                // added; only start < 0 ends the loop.
                if (start >= 0)
                {
                    result.Add(text);
                }
                else break;

            }

            return result;
        }

        private static string CreateEndNode(string node)
        {
            return "</" + node + ">";
        }
        private static string CreateStartNode(string node)
        {
            return "<" + node + ">";
        }

        /// <summary>
        /// 返回外部XML数据
        /// </summary>
        /// <param name="src"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static String OuterXml(string src, string node)
        {
            int start = 0;
            return OuterXml(src, node, ref start);

        }
        /// <summary>
        /// 返回包含node节点的文本
        /// </summary>
        /// <param name="src"></param>
        /// <param name="node"></param>
        /// <param name="start"></param>
        /// <returns></returns>
        public static String OuterXml(string src, string node, ref int start)
        {
            String startNode = CreateStartNode(node);
            String endNode = CreateEndNode(node);

            return OuterText(src, startNode, endNode, ref start);

        }

        /// <summary>
        /// 返回外部XML数据.
        /// </summary>
        /// <param name="src"></param>
        /// <param name="startStr"></param>
        /// <param name="endStr"></param>
        /// <param name="start">
        /// 外界传入开始查找的位置,执行完毕后指向结尾位置。
        /// 如果执行完后小于0，代表没有找到结尾标识。或者外界请求结尾位置非法（比如-1）。 
        /// </param>
        /// <returns></returns>
        public static String OuterText(string src, string startNode, string endNode, ref int start)
        {
            int startIdx = src.IndexOf(startNode, start);
            if (startIdx >= start)
            {
                int endIdx = src.IndexOf(endNode, startIdx);
                if (endIdx > startIdx)
                {
                    start = endIdx;
                    // The length runs from the start marker through the end of the end marker: for
                    // "<a>x</a>", startIdx 0 and endIdx 4 give Substring(0, 8).
                    return src.Substring(startIdx, endIdx + endNode.Length - startIdx);
                }
            }

            start = -1;
            return "";
        }

        /// <summary>
        /// 提取所有同标签XML
        /// </summary>
        /// <param name="src"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static List<String> OuterXmlList(string src, string node)
        {
            List<string> result = new List<string>();

            int start = 0;
            while (true)
            {
                String text = OuterXml(src, node, ref start);

                // Same loop as InnerTextList, but it collects whole elements including their tags.
                if (start >= 0)
                {
                    result.Add(text);
                }
                else break;

            }

            return result;
        }
        /// <summary>
        /// 解析非标准时间格式
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static DateTime ParseDateTime(string str){
            // Every non-digit is removed first, so separators of any kind are ignored; a value
            // with eight digits, for example, matches yyyyMMdd.
            str = Regex.Replace(str, "\\D", "");
            // ParseExact with a null provider uses the current culture and throws FormatException
            // when no pattern fits.
            DateTime time = DateTime.ParseExact(str, dateTimeFormats, null, System.Globalization.DateTimeStyles.None);
            return time;
        }
    }
}
