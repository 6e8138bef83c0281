/*
 * Match operators: equality, ordering comparisons, in and out sets, and regular expressions.
 */
using System;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    public enum Option
    {
        Equal,
        GreaterOrEqual,
        Less,
        LessOrEqual,
        In,
        Out,
        InOrEqual,
        OutOrEqual,
        Regex
    }
}
