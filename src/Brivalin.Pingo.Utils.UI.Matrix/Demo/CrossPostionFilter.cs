/*
 * Implements IMethodFilter by letting each message through or not at random and logging the
 * outcome at debug level; msg is never changed.
 */
using System;

using Brivalin.Frame.Language;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using Galvefen.Foundation.Utils.Logger;

namespace Brivalin.Pingo.Utils.UI.Matrix.Demo
{
    public class CrossPostionFilter : IMethodFilter
    {
        #region IMethodFilter 成员
        private Random rand = new Random();

        public bool FilterMessage(ref string msg)
        {
            // Next(100) returns 0 to 99, so the even values, half of them, yield true.
            bool b = rand.Next(100) % 2 == 0;
            LoggerManager.Instance().GetRootLogger().Debug("CrossPostionFilter=" + b.ToString());
            return b;
        }

        #endregion

    }
}
