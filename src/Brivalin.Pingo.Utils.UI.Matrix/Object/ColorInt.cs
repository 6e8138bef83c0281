/*
 * Turns a Win32 colour integer into a System.Drawing.Color, and an explicitly assigned Color takes
 * precedence over it.
 */
using System;
using System.Drawing;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    public class ColorInt
    {
        int _intColor = 0;

        public ColorInt(int _intColor) { 
            this._intColor = _intColor;
        }
        private Color _Color;

        /// <summary>
        /// 根据输入的_IntColor返回对应颜色。
        /// </summary>
        public Color Color
        {
            get {
                // Color.Empty is the default and means nothing was assigned, so the integer is
                // translated; assigning Color.Empty brings that fallback back.
                return _Color.IsEmpty ? ColorTranslator.FromWin32(_intColor) : _Color;
            }
            set {
                _Color = value;
            }
        }
    }
}
