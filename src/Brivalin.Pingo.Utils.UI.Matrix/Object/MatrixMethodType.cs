/*
 * Method kind for a matrix: None or Update.
 */
using System;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
	public enum MatrixMethodType
	{
		None,
		Update
	}
}
