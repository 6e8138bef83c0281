// Stand-in for the main station's query web service: static methods that configs name as
// "Brivalin.MainStation.QueryService,Stubs:Method" and the Matrix calls through reflection
// (InvokeUtil). They answer from data files beside the program (AppDomain base directory).
//
// Table file "<Name>.xml" (also used by the DB cache and ADB choices stand-ins):
//     <ROWS filters="FIELD1,FIELD2">             root of any name; "filters" is optional
//       <ROW><FIELD1>value</FIELD1><FIELD2>value</FIELD2>...</ROW>   one child element per row,
//       ...                                                            one grandchild per field
//     </ROWS>
//   A missing file is an empty table.
//
// Query arguments (string[] args, may be null):
//   - args[0] = "<FILTER><CRITERIA><FIELD opt='Op'>value</FIELD>...</CRITERIA></FILTER>" (the search
//     panel): a row is kept when it meets every criterion. Op: EqualTo, NotEqualTo, Like (SQL pattern,
//     % and _), LikeOrEqualTo, In, Between ("from`to", inclusive), LessThan, GreaterThan,
//     LessThanOrEqualTo, GreaterThanOrEqualTo. Several values joined by '`' (a multiple selection)
//     mean any of them (none of them for NotEqualTo). Text compares without case; comparisons are
//     numeric when both sides are numbers, by date when both are dates (yyyyMMdd or a general
//     date), otherwise textual.
//   - otherwise the toolbar filter values: args[i] must equal (without case) the row's field named
//     by the i-th name in the table's "filters" attribute; empty values do not filter.
//
// Methods (each reads the table file named after it):
//   QueryXml(string[])  -> string, the kept rows as <ROWS><ROW>..</ROW></ROWS>   (QueryXml.xml)
//   QueryFeed(string[]) -> ATSFeedMessage, header Code=0000, one component per row (QueryFeed.xml)
//   QueryRows(string[]) -> List<Hashtable> of string values                     (QueryRows.xml)
//   Items()             -> string, all rows as XML: toolbar filter / search combo / complex select
//                          lists given as WebService (Items.xml)
//   ItemRows()          -> List<Hashtable>: complex select lists given as UrlData (ItemRows.xml)
//   MatrixConfig()      -> string, the text of MatrixConfig.xml (Args Type WebService)
// Another table is one more thin method: public static string Deals(string[] a) { return Xml(Select("Deals", a)); }
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Ats.Message;

namespace Brivalin.MainStation
{
    /// <summary>A table read from a data file: rows of (field name, value) in file order.</summary>
    public class TableFile
    {
        public List<List<KeyValuePair<string, string>>> Rows { get; } = new List<List<KeyValuePair<string, string>>>();

        /// <summary>Field names of the "filters" attribute (toolbar filter order).</summary>
        public string[] Filters { get; private set; } = new string[0];

        public static string PathOf(string fileName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        /// <summary>Reads the table file, or null when it is not there.</summary>
        public static TableFile Read(string fileName)
        {
            string path = PathOf(fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            TableFile table = new TableFile();
            XmlElement root = doc.DocumentElement;
            if (root.HasAttribute("filters"))
            {
                table.Filters = root.GetAttribute("filters").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < table.Filters.Length; i++)
                {
                    table.Filters[i] = table.Filters[i].Trim();
                }
            }
            foreach (XmlNode rowNode in root.ChildNodes)
            {
                if (rowNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                List<KeyValuePair<string, string>> row = new List<KeyValuePair<string, string>>();
                foreach (XmlNode f in rowNode.ChildNodes)
                {
                    if (f.NodeType == XmlNodeType.Element)
                    {
                        row.Add(new KeyValuePair<string, string>(XmlConvert.DecodeName(f.LocalName), f.InnerText));
                    }
                }
                table.Rows.Add(row);
            }
            return table;
        }

        public static string Get(List<KeyValuePair<string, string>> row, string name)
        {
            foreach (KeyValuePair<string, string> p in row)
            {
                if (p.Key == name)
                {
                    return p.Value;
                }
            }
            return "";
        }

        /// <summary>The rows as a feed message's components.</summary>
        public static void AddComponents(FeedMessage msg, List<List<KeyValuePair<string, string>>> rows)
        {
            foreach (List<KeyValuePair<string, string>> row in rows)
            {
                FeedComponent c = msg.AddComponent();
                foreach (KeyValuePair<string, string> p in row)
                {
                    c.Add(p.Key, p.Value);
                }
            }
        }
    }

    public static class QueryService
    {
        public static string QueryXml(string[] args)
        {
            return Xml(Select("QueryXml", args));
        }

        public static ATSFeedMessage QueryFeed(string[] args)
        {
            ATSFeedMessage msg = new ATSFeedMessage();
            msg.SetHeaderField("Code", "0000");
            TableFile.AddComponents(msg, Select("QueryFeed", args));
            return msg;
        }

        public static List<Hashtable> QueryRows(string[] args)
        {
            return Hashtables(Select("QueryRows", args));
        }

        public static string Items()
        {
            return Xml(Select("Items", null));
        }

        public static List<Hashtable> ItemRows()
        {
            return Hashtables(Select("ItemRows", null));
        }

        public static string MatrixConfig()
        {
            string path = TableFile.PathOf("MatrixConfig.xml");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>The rows of table file "name.xml" that meet the query arguments.</summary>
        public static List<List<KeyValuePair<string, string>>> Select(string name, string[] args)
        {
            List<List<KeyValuePair<string, string>>> result = new List<List<KeyValuePair<string, string>>>();
            TableFile table = TableFile.Read(name + ".xml");
            if (table == null)
            {
                return result;
            }
            XmlNodeList criteria = null;
            if (args != null && args.Length > 0 && args[0] != null && args[0].TrimStart().StartsWith("<FILTER"))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(args[0]);
                criteria = doc.SelectNodes("/FILTER/CRITERIA/*");
            }
            foreach (List<KeyValuePair<string, string>> row in table.Rows)
            {
                bool keep = true;
                if (criteria != null)
                {
                    foreach (XmlElement c in criteria)
                    {
                        string opt = c.HasAttribute("opt") ? c.GetAttribute("opt") : "EqualTo";
                        if (!Meets(TableFile.Get(row, XmlConvert.DecodeName(c.LocalName)), opt, c.InnerText))
                        {
                            keep = false;
                            break;
                        }
                    }
                }
                else if (args != null)
                {
                    for (int i = 0; i < args.Length && i < table.Filters.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(args[i])
                            && !string.Equals(TableFile.Get(row, table.Filters[i]), args[i], StringComparison.OrdinalIgnoreCase))
                        {
                            keep = false;
                            break;
                        }
                    }
                }
                if (keep)
                {
                    result.Add(row);
                }
            }
            return result;
        }

        public static string Xml(List<List<KeyValuePair<string, string>>> rows)
        {
            StringBuilder sb = new StringBuilder("<ROWS>");
            foreach (List<KeyValuePair<string, string>> row in rows)
            {
                sb.Append("<ROW>");
                foreach (KeyValuePair<string, string> p in row)
                {
                    string tag = XmlConvert.EncodeLocalName(p.Key);
                    sb.Append('<').Append(tag).Append('>');
                    sb.Append(System.Security.SecurityElement.Escape(p.Value));
                    sb.Append("</").Append(tag).Append('>');
                }
                sb.Append("</ROW>");
            }
            return sb.Append("</ROWS>").ToString();
        }

        public static List<Hashtable> Hashtables(List<List<KeyValuePair<string, string>>> rows)
        {
            List<Hashtable> list = new List<Hashtable>();
            foreach (List<KeyValuePair<string, string>> row in rows)
            {
                Hashtable h = new Hashtable();
                foreach (KeyValuePair<string, string> p in row)
                {
                    h[p.Key] = p.Value;
                }
                list.Add(h);
            }
            return list;
        }

        private static bool Meets(string v, string opt, string arg)
        {
            string[] values = arg.Split('`');
            switch (opt)
            {
                case "Between":
                    return Compare(v, values[0]) >= 0 && (values.Length < 2 || Compare(v, values[1]) <= 0);
                case "LessThan":
                    return Compare(v, arg) < 0;
                case "GreaterThan":
                    return Compare(v, arg) > 0;
                case "LessThanOrEqualTo":
                    return Compare(v, arg) <= 0;
                case "GreaterThanOrEqualTo":
                    return Compare(v, arg) >= 0;
                case "NotEqualTo":
                    foreach (string s in values)
                    {
                        if (string.Equals(v, s, StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                    }
                    return true;
                default: // EqualTo, In, Like, LikeOrEqualTo
                    bool like = opt == "Like" || (opt == "LikeOrEqualTo" && (arg.Contains("%") || arg.Contains("_")));
                    foreach (string s in values)
                    {
                        if (like ? IsLike(v, s) : string.Equals(v, s, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                    return false;
            }
        }

        private static bool IsLike(string v, string pattern)
        {
            string re = "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
            return Regex.IsMatch(v, re, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private static int Compare(string a, string b)
        {
            decimal x, y;
            if (decimal.TryParse(a, NumberStyles.Any, CultureInfo.InvariantCulture, out x)
                && decimal.TryParse(b, NumberStyles.Any, CultureInfo.InvariantCulture, out y))
            {
                return x.CompareTo(y);
            }
            DateTime d1, d2;
            if (ParseDate(a, out d1) && ParseDate(b, out d2))
            {
                return d1.CompareTo(d2);
            }
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool ParseDate(string s, out DateTime d)
        {
            s = s.Trim();
            return DateTime.TryParseExact(s, new string[] { "yyyyMMdd", "yyyyMMddHHmmss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
        }
    }
}
