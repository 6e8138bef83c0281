/*
 * Adds exactly two arguments. Operation returns null unless it receives exactly argsCount values,
 * then sums them after ParseArgs, where unparsable values count as 0. For example {"2.5", "x"}
 * gives 2.5.
 */
namespace Brivalin.Pingo.Utils.UI.Matrix.InsertColumn
{
    public class OperationPlus : ColumnOperation
    {
        public override string Name
        {
            get { return "Plus"; }
        }
        public override bool Visible
        {
            get { return true; }
        }
        /// <summary>
        /// Drives both ArgumentCount and the length check in Operation, so the two stay in step.
        /// </summary>
        private int argsCount = 2;
        public override bool DynamicArgument
        {
            get { return false; }
        }

        public override int ArgumentCount
        {
            get { return this.argsCount; }
        }

        public override object Operation(object[] args)
        {
            if (args == null || args.Length != this.argsCount)
            {
                return null;
            }
            else
            {
                double[] array = this.ParseArgs(args);
                double result = 0;
                for (int i = 0; i < array.Length; i++)
                {
                    result += array[i];
                }
                return result;
            }
        }
    }
}
