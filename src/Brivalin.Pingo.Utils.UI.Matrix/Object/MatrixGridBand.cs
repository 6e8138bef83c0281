/*
 * Band definition serialized as MGridBound, whose Value lists the band's column names separated by
 * commas; GetSubColumns splits that list and caches the result.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Brivalin.Frame.Language;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    [XmlType("MGridBound")]
    public class MatrixGridBand:LanguageObjectNew
    {
        List<string> _Columns= new List<string>();
        private bool visible=true; //需要被隐藏的列
        [XmlAttribute]
        public bool Visible {
            get { return visible; }
            set { visible = value; }
        }
        /// <summary>
        /// Public field without XmlAttribute, so XmlSerializer writes it as a child element;
        /// defaults to 0.
        /// </summary>
        public int index = 0; //默认是按隊列順序
     
        //需要匙定的構成此GridBound的列名
        string name="";
        [XmlAttribute]
        public String Name {
            get { return name; }
            set { name = value; }
        }

        string value = "";
        public String Value {
            get {
                return this.value;
            }
            set {
                this.value = value;
            }
        }



        public List<String> GetSubColumns() {

            // Only a non-empty result is cached: once columns are found, later changes to Value
            // are ignored, while an empty result is re-split on every call.
            if (_Columns == null || _Columns.Count == 0)
            {

                _Columns = new List<string>();
                // Empty entries are dropped but spaces are kept, so "A,,B" gives A and B, while
                // "A, B" gives A and " B".
                string[] columns = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String column in columns)
                {

                    _Columns.Add(column);

                }
            }
            return _Columns;
        }
    }
}
