namespace Brivalin.Pingo.Utils.UI.Matrix.Utils
{
    /// <summary>
    /// Interface intended to be use by classes that need to implement notification operation for the message flows in the system.
    /// </summary>
    public interface IMethodFilter
    {
        /// <summary>
        /// Filter the passing method based on the content.
        /// </summary>
        /// <param name="msg">xml string to be notified.</param>
        /// <returns>return true, if no more processing of the method shall be done by other <see cref="IMethodFilter"/> implementations.</returns>
        bool FilterMessage(ref string msg);

    }
}
