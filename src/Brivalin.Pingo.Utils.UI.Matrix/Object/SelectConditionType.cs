/*
 * Query condition operators: equality, like, between bounds, in, and the less-than and
 * greater-than comparisons.
 */
using System;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
	public enum SelectConditionType
	{
		LikeOrEqualTo,
		EqualTo,
		NotEqualTo,
		Like,
		BetweenStart,
		BetweenEnd,
		In,
		LessThan,
		GreaterThan,
		LessThanOrEqualTo,
		GreaterThanOrEqualTo
	}
}
