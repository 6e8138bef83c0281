/*
 * Static, process-wide registry that maps an operation's Name to one ColumnOperation instance. The
 * insert-column dialog lists its keys and looks operations up by key. Register returns false for
 * null or for a name already present, so the first registration of a name wins. Keys returns a
 * fresh copy each call.
 */
using System.Collections.Generic;

namespace Brivalin.Pingo.Utils.UI.Matrix.InsertColumn
{
    public class OperationHandler
    {
        private static Dictionary<string, ColumnOperation> opDic = new Dictionary<string, ColumnOperation>();
        public static bool Register(ColumnOperation cop)
        {
            if (cop == null)
            {
                return false;
            }
            else
            {
                string name = cop.Name;
                if (opDic.ContainsKey(name))
                {
                    return false;
                }
                else
                {
                    opDic.Add(name, cop);
                    return true;
                }
            }
        }
        public static List<string> Keys
        {
            get
            {
                List<string> keys = new List<string>();
                keys.AddRange(opDic.Keys);
                return keys;
            }
        }
        /// <summary>
        /// Unknown keys give null. A null key throws from ContainsKey instead.
        /// </summary>
        public static ColumnOperation OperationByKey(string key)
        {
            if (opDic.ContainsKey(key))
            {
                return opDic[key];
            }
            else
                return null;
        }
    }
}
