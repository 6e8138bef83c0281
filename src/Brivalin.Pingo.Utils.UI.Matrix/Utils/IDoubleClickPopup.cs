/*
 * Receives an XML message, optionally with a string for each IMatrix alongside it.
 */
using System.Collections.Generic;
namespace Brivalin.Pingo.Utils.UI.Matrix.Utils
{
    public interface IDoubleClickPopup
    {
        void OnMessage(string xml); 
        void OnMessage(string xml, Dictionary<IMatrix, string> dic); 
    }
}
