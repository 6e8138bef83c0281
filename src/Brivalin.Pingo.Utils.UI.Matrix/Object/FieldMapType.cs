/*
 * Two ways a field's value is mapped: Value or ADBChoices.
 */
using System;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
	public enum FieldMapType
	{
		Value,
		ADBChoices
	}
}
