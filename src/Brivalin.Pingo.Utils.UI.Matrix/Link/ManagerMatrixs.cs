/*
 * Keeps a shared registry that maps each live matrix instance to a name, so matrices can be found
 * later by that name. The one lazily created instance holds a dictionary keyed by the matrix
 * object itself. Registering adds or replaces an entry, cancelling removes it, and lookup scans
 * every entry and returns all matches in a new dictionary.
 */
using System.Collections.Generic;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using Ats.Foundation.Utils.Logger;

namespace Brivalin.Pingo.Utils.UI.Matrix.Link
{
    public class ManagerMatrixs
    {
        private static ManagerMatrixs _ManagerMatrixs = null;
        public static ManagerMatrixs Instant
        {
            get
            {
                // The shared instance is created on the first read of this property and reused
                // afterwards.
                if (_ManagerMatrixs == null)
                {
                    _ManagerMatrixs = new ManagerMatrixs();
                }
                return _ManagerMatrixs;
            }
        }


        /// <summary>
        /// Keyed by the matrix instance, so a matrix has one name at a time while several matrices
        /// may share a name.
        /// </summary>
        private Dictionary<IMatrix, string> _Dic = null;
        public ManagerMatrixs()
        {
            _Dic = new Dictionary<IMatrix, string>();
        }

        /// <summary>
        /// 注册矩阵到管理器中
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="name"></param>
        public void RegisterMatrix(IMatrix matrix, string name)
        {
            // Removing first lets a matrix be registered again under a new name; Add on an
            // existing key would throw.
            if (_Dic.ContainsKey(matrix))
            {
                _Dic.Remove(matrix);
            }
            LoggerManager.Instance().GetRootLogger().Debug("Add Matrix: " + name);
            _Dic.Add(matrix, name);
        }


        /// <summary>
        /// 从管理器中反注册矩阵
        /// </summary>
        /// <param name="matrix"></param>
        public void CancelMatrix(IMatrix matrix)
        {
            if (_Dic.ContainsKey(matrix))
            {
                _Dic.Remove(matrix);
            }
        }



        public Dictionary<IMatrix, string> getMatrixByName(string Name)
        {
            Dictionary<IMatrix, string> matrixList = new Dictionary<IMatrix, string>();

            foreach (KeyValuePair<IMatrix, string> kvp in _Dic)
            {
                // Both sides are trimmed but the comparison stays case-sensitive, so "Grid "
                // matches "Grid" and "grid" does not.
                if (kvp.Value.Trim() == Name.Trim())
                {
                    matrixList.Add(kvp.Key, kvp.Value);
                }
            }
            return matrixList;
        }
    }
}
