/*
 * Sums any number of arguments as the visible operation "Sum". Null input returns null and an
 * empty array returns 0. Values are parsed by ParseArgs, so {"1", "2", "abc"} gives 3.
 */
namespace Brivalin.Pingo.Utils.UI.Matrix.InsertColumn
{
    public class OperationSummary : ColumnOperation
    {
        public override string Name
        {
            get { return "Sum"; }
        }
        public override bool Visible
        {
            get { return true; }
        }
        public override bool DynamicArgument
        {
            get { return true; }
        }

        public override int ArgumentCount
        {
            get { return -1; }
        }

        public override object Operation(object[] args)
        {
            if (args == null)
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
