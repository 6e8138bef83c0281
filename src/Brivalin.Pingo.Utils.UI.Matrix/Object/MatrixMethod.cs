/*
 * Describes one matrix method for XML: its type, data source, optional filter class, and the
 * replacement and update lists it carries. The filter object itself is not serialized. It is
 * created on first read from the class name in MethodFilter and cached.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using Ats.Foundation.Utils.Logger;


namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MMethod")]
    public class MatrixMethod
    {
        private MatrixMethodType methodType = MatrixMethodType.None;
        private MatrixSource source = null;
        private MatrixClass methodFilter = null;
        private IMethodFilter filter = null;
        private List<FilterReplacement> replacements;
        private List<MatrixUpdate> updates;

        public MatrixMethod()
        {
            // Both lists start empty so callers can add to them without null checks; the setters
            // or the XML serializer may replace them whole.
            updates = new List<MatrixUpdate>();
            replacements = new List<FilterReplacement>();
        }

        [XmlAttribute]
        public MatrixMethodType Type
        {
            get { return methodType; }
            set { methodType = value; }
        }

        public MatrixSource Source
        {
            get { return source; }
            set { source = value; }
        }

        public MatrixClass MethodFilter
        {
            get { return methodFilter; }
            set { methodFilter = value; }
        }

        [XmlIgnore]
        public IMethodFilter Filter
        {
            get
            {
                // A failed creation, or an object that is not an IMethodFilter, leaves filter
                // null, so the error is only logged and the next read tries again.
                if (filter == null)
                {
                    if (methodFilter != null)
                    {
                        try
                        {
                            filter = InvokeUtil.CreateInstance(methodFilter.ClassName) as IMethodFilter;
                        }
                        catch (Exception ex)
                        {
                            LoggerManager.Instance().GetRootLogger().Error(ex, ex);
                        }
                    }
                }
                return filter;
            }
        }

        public List<FilterReplacement> Replacements
        {
            get { return replacements; }
            set { replacements = value; }
        }

        public List<MatrixUpdate> Updates
        {
            get { return updates; }
            set
            {
                updates = value;
            }
        }
    }
}
