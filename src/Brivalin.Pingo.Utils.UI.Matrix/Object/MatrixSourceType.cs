/*
 * Where matrix data comes from: strings, MQ, web service or URL data.
 */
using System;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
	public enum MatrixSourceType
	{
		EN_CN_String,
		String,
		MQ,
		WebService,
		UrlData
	}
}
