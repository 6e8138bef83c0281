/*
 * Base contract for computing an inserted column's value from argument values. Subclasses supply
 * the name used as registry key, whether the argument count varies, the fixed count, and the
 * calculation; operations are hidden from the dialog unless Visible is overridden.
 */
using System;

namespace Brivalin.Pingo.Utils.UI.Matrix.InsertColumn
{
    public abstract class ColumnOperation
    {
        public abstract string Name { get;}
        public virtual bool Visible
        {
            get
            {
                return false;
            }
        }
        public abstract bool DynamicArgument { get;}
        public abstract int ArgumentCount { get;}
        public abstract object Operation(object[] args);
        /// <summary>
        /// Each argument is parsed with double.Parse under the current culture; null or unparsable
        /// entries stay 0. For example {"3", "x", null} gives {3, 0, 0}.
        /// </summary>
        public double[] ParseArgs(object[] args)
        {
            double[] values = new double[args.Length];
            for (int i = 0; i < values.Length; i++)
            {
                try
                {
                    values[i] = double.Parse(args[i]?.ToString() ?? "");
                }
                catch
                {
                }
            }
            return values;
        }
    }
}
