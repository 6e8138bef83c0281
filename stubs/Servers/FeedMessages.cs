// Stand-in for the feed message libraries (Ats.Message: ATSFeedMessage, IField; Galvefen.Message:
// GALVEFENFeedMessage): one plain message made of header fields and components of fields, with one
// text form ("ani string") shared by both and an XML rendering for the Matrix's DataHandler.
//
// Ani string:
//     ani       := header ( '|' component )*
//     header    := fields              (may be empty: a message without header starts with '|')
//     component := fields              (every non-empty '|'-separated part after the header is one component)
//     fields    := field ( ';' field )*
//     field     := NAME '=' value      (the first unescaped '=' separates name and value)
//   A backslash takes the next character literally (\\ \| \; \=), and \n, \r stand for line breaks.
//   Example: Code=0000;Name=deals|DEALNO=1;CCY=USD|DEALNO=2;CCY=E\;UR
//
// XML (ToXML), one element per component so that a config's RootNode "//ROW" addresses each one and
// "//FIELDNAME" reads a field inside it; names that are not valid XML names are encoded with
// XmlConvert.EncodeLocalName:
//     <MESSAGE>
//       <HEADER><Code>0000</Code><Name>deals</Name></HEADER>
//       <ROWS>
//         <ROW><DEALNO>1</DEALNO><CCY>USD</CCY></ROW>
//         <ROW><DEALNO>2</DEALNO><CCY>E;UR</CCY></ROW>
//       </ROWS>
//     </MESSAGE>
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Ats.Message
{
    public interface IField
    {
        string GetFieldName();
        string GetFieldValue();
    }

    public class FeedField : IField
    {
        private readonly string name;
        private readonly string value;

        public FeedField(string name, string value)
        {
            this.name = name ?? "";
            this.value = value ?? "";
        }

        public string GetFieldName()
        {
            return name;
        }

        public string GetFieldValue()
        {
            return value;
        }
    }

    /// <summary>One component of a feed message: its fields in order.</summary>
    public class FeedComponent
    {
        public List<IField> Fields { get; } = new List<IField>();

        public FeedComponent Add(string name, string value)
        {
            Fields.Add(new FeedField(name, value));
            return this;
        }
    }

    /// <summary>The message shared by the ATS and Galvefen stand-ins.</summary>
    public class FeedMessage
    {
        private int componentIndex = -1;
        private int fieldIndex = 0;

        public List<IField> HeaderFields { get; } = new List<IField>();

        public List<FeedComponent> Components { get; } = new List<FeedComponent>();

        public void SetHeaderField(string name, string value)
        {
            for (int i = 0; i < HeaderFields.Count; i++)
            {
                if (HeaderFields[i].GetFieldName() == name)
                {
                    HeaderFields[i] = new FeedField(name, value);
                    return;
                }
            }
            HeaderFields.Add(new FeedField(name, value));
        }

        /// <summary>The header field of that name, or null.</summary>
        public IField GetHeaderField(string name)
        {
            foreach (IField f in HeaderFields)
            {
                if (f.GetFieldName() == name)
                {
                    return f;
                }
            }
            return null;
        }

        public FeedComponent AddComponent()
        {
            FeedComponent c = new FeedComponent();
            Components.Add(c);
            return c;
        }

        /// <summary>Moves to the next component (null after the last one); Next then walks its fields.</summary>
        public FeedComponent NextComponent()
        {
            if (componentIndex < Components.Count)
            {
                componentIndex++;
            }
            fieldIndex = 0;
            return componentIndex < Components.Count ? Components[componentIndex] : null;
        }

        /// <summary>The next field of the current component, or null.</summary>
        public IField Next()
        {
            if (componentIndex < 0 || componentIndex >= Components.Count)
            {
                return null;
            }
            List<IField> fields = Components[componentIndex].Fields;
            return fieldIndex < fields.Count ? fields[fieldIndex++] : null;
        }

        /// <summary>Starts the component walk again.</summary>
        public void Reset()
        {
            componentIndex = -1;
            fieldIndex = 0;
        }

        public void FromAniString(string text)
        {
            HeaderFields.Clear();
            Components.Clear();
            Reset();

            List<List<IField>> parts = new List<List<IField>>();
            List<IField> current = new List<IField>();
            StringBuilder name = new StringBuilder();
            StringBuilder value = null;
            text = text ?? "";
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char e = text[++i];
                    (value ?? name).Append(e == 'n' ? '\n' : e == 'r' ? '\r' : e);
                }
                else if (c == '=' && value == null)
                {
                    value = new StringBuilder();
                }
                else if (c == ';' || c == '|')
                {
                    EndField(current, name, ref value);
                    if (c == '|')
                    {
                        parts.Add(current);
                        current = new List<IField>();
                    }
                }
                else
                {
                    (value ?? name).Append(c);
                }
            }
            EndField(current, name, ref value);
            parts.Add(current);

            HeaderFields.AddRange(parts[0]);
            for (int i = 1; i < parts.Count; i++)
            {
                if (parts[i].Count == 0)
                {
                    continue;
                }
                FeedComponent comp = AddComponent();
                comp.Fields.AddRange(parts[i]);
            }
        }

        private static void EndField(List<IField> fields, StringBuilder name, ref StringBuilder value)
        {
            if (name.Length > 0 || value != null)
            {
                fields.Add(new FeedField(name.ToString(), value == null ? "" : value.ToString()));
            }
            name.Length = 0;
            value = null;
        }

        public string ToAniString()
        {
            StringBuilder sb = new StringBuilder();
            AppendFields(sb, HeaderFields);
            foreach (FeedComponent c in Components)
            {
                sb.Append('|');
                AppendFields(sb, c.Fields);
            }
            return sb.ToString();
        }

        private static void AppendFields(StringBuilder sb, List<IField> fields)
        {
            for (int i = 0; i < fields.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(';');
                }
                sb.Append(Escape(fields[i].GetFieldName())).Append('=').Append(Escape(fields[i].GetFieldValue()));
            }
        }

        private static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': case '|': case ';': case '=':
                        sb.Append('\\').Append(c);
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        public string ToXML()
        {
            StringWriter sw = new StringWriter();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            using (XmlWriter w = XmlWriter.Create(sw, settings))
            {
                w.WriteStartElement("MESSAGE");
                w.WriteStartElement("HEADER");
                WriteFields(w, HeaderFields);
                w.WriteEndElement();
                w.WriteStartElement("ROWS");
                foreach (FeedComponent c in Components)
                {
                    w.WriteStartElement("ROW");
                    WriteFields(w, c.Fields);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return sw.ToString();
        }

        private static void WriteFields(XmlWriter w, List<IField> fields)
        {
            foreach (IField f in fields)
            {
                if (f.GetFieldName().Length > 0)
                {
                    w.WriteElementString(XmlConvert.EncodeLocalName(f.GetFieldName()), f.GetFieldValue());
                }
            }
        }

        public override string ToString()
        {
            return ToAniString();
        }
    }

    public class ATSFeedMessage : FeedMessage
    {
    }
}

namespace Galvefen.Message
{
    public class GALVEFENFeedMessage : Ats.Message.FeedMessage
    {
    }
}
