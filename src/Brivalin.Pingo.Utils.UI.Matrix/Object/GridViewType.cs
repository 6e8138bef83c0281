/*
 * Selects between a plain grid view and a banded grid view.
 */
using System;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
	public enum GridViewType
	{
		GridView,
		BandedGridView
	}
}
