/*
 * Chooses between the background and the foreground color of an element.
 */
using System;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
	public enum AppColorType
	{
		BackColor,
		ForeColor
	}
}
