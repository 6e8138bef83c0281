/*
 * Subtracts the second argument from the first, as a visible two-argument operation. Null or
 * wrong-length input returns null. For example {"10", "4"} gives 6, and an unparsable value counts
 * as 0.
 */
namespace Brivalin.Pingo.Utils.UI.Matrix.InsertColumn
{
    public class OperationSubstract : ColumnOperation
    {
        public override string Name
        {
            get { return "Substract"; }
        }
        public override bool Visible
        {
            get { return true; }
        }

        public override bool DynamicArgument
        {
            get { return false; }
        }

        public override int ArgumentCount
        {
            get { return 2; }
        }

        public override object Operation(object[] args)
        {
            if (args == null || args.Length != this.ArgumentCount)
            {
                return null;
            }
            else
            {
                double[] array = this.ParseArgs(args);
                double result = 0;

                // The length check above guarantees both indexes exist.
                result = array[0] - array[1];

                return result;
            }
        }
    }
}
