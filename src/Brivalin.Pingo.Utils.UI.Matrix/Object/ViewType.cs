/*
 * Input control kinds: plain or amount input, four select styles, or Empty.
 */
namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    public enum ViewType
    {
        Input,
        AmountInput,
        SimpleSelect,
        EditSelect,
        DateSelect,
        ComplexSelect,
        Empty
    }

}
