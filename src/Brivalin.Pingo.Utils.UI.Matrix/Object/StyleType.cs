/*
 * Scope a style applies to: Row, Cel or Colum.
 */
using System;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
	public enum StyleType
	{
		Row,
		Cel,
		Colum
	}
}
