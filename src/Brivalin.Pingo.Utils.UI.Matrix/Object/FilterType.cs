/*
 * Kinds of filter control: None, Input, Folder or Select.
 */
using System;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
	public enum FilterType
	{
		None,
		Input,
		Folder,
		Select
	}
}
