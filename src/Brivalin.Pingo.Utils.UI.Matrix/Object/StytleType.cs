using System;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
	public enum StytleType
	{
		Row,
		Cel,
		Colum
	}
}
