using System;
using System.Drawing;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    public class ClolorInt
    {
        int _intColor = 0;

        public ClolorInt(int _intColor) { 
            this._intColor = _intColor;
        }
        private Color _Color;

        /// <summary>
        /// 根据输入的_IntColor返回对应颜色。
        /// </summary>
        public Color Color
        {
            get {
                return ColorTranslator.FromWin32(_intColor);
            }
            set {
                _Color = value;
            }
        }
    }
}
