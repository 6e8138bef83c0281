/*
 * An operation named "Column" that takes no arguments and always returns null; it keeps the base
 * Visible of false, so the dialog does not list it.
 */
namespace Brivalin.Pingo.Utils.UI.Matrix.InsertColumn
{
    public class OperationCol : ColumnOperation
    {

        public override string Name
        {
            get { return "Column"; }
        }

        public override bool DynamicArgument
        {
            get { return false; }
        }

        public override int ArgumentCount
        {
            get { return 0; }
        }

        public override object Operation(object[] args)
        {
            return null;
        }
    }
}
