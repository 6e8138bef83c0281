/*
 * Named operation with a list of string arguments. It has no XmlType, so it keeps its class name
 * as XML type, with Name as an attribute and ArgsList as a child list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    /// <summary>
    /// 表达式剧医
    /// </summary>
    public class MatrixOperation
    {

        string name = "";
        [XmlAttribute]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
        List<String> argsList;
        public List<String> ArgsList {
            get { return argsList; }
            set { argsList = value; }
        }
        public MatrixOperation() {
            argsList = new List<string>();
        }
    }
}
