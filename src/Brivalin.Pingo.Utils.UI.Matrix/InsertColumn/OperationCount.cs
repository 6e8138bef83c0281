/*
 * Counts its arguments. This visible operation named "Count" takes a variable number of arguments
 * and returns how many were passed, or 0 for null, without reading their values.
 */
namespace Brivalin.Pingo.Utils.UI.Matrix.InsertColumn
{
    public class OperationCount : ColumnOperation
    {
        public override string Name
        {
            get { return "Count"; }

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
            // -1 only marks "no fixed count"; the dialog reads ArgumentCount only when
            // DynamicArgument is false.
            get { return -1; }
        }

        public override object Operation(object[] args)
        {
            if (args != null)
                return args.Length;
            return 0;
        }
    }
}
