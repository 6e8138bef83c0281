/*
 * Holds the matrix's objects, formats and styles as lists, and looks formats up by name through a
 * dictionary built lazily from the Formats list.
 */
using System;
using System.Collections.Generic;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    public class MatrixConfig
    {
        /// <summary>
        /// Built on the first FormatByName call and not refreshed when Formats changes afterwards,
        /// unless InitFormatDic runs again.
        /// </summary>
        Dictionary<string, MatrixFormat> formatDic;
        List<MatrixObject> objects;
        public List<MatrixObject> Objects
        {
            get { return objects; }
            set { objects = value; }
        }

        List<MatrixFormat> formats;
        public List<MatrixFormat> Formats
        {
            get { return formats; }
            set { formats = value; }
        }

        List<MatrixStyle> style;
        public List<MatrixStyle> Style
        {
            get { return style; }
            set { style = value; }
        }

        public MatrixConfig()
        {
            objects = new List<MatrixObject>();
            formats = new List<MatrixFormat>();
            style = new List<MatrixStyle>();
        }
        public MatrixFormat FormatByName(string name) {
            if(formatDic == null){
                InitFormatDic();
            }
            if(formatDic.ContainsKey(name)){
                return formatDic[name];
            }
            
            // Unknown names give null rather than an exception.
            return null;
        }
        internal void InitFormatDic() {
            formatDic = new Dictionary<string, MatrixFormat>();
            foreach (MatrixFormat mf in formats) {
                // Dictionary.Add throws ArgumentException on a duplicate Name, so format names
                // within Formats must be unique.
                formatDic.Add(mf.Name, mf);
            }
        }
    }
}
