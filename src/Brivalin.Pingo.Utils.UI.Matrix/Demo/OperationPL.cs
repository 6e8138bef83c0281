/*
 * Column operation "PL" over exactly four arguments that returns first * second / third, plus the
 * fourth, as a double.
 */
using Brivalin.Pingo.Utils.UI.Matrix.InsertColumn;

namespace Brivalin.Pingo.Utils.UI.Matrix.Demo
{
    public class OperationPL : ColumnOperation
    {
        #region 数值计算方法
        /*
         * Profit/Loss用的参数是SettlePrice,Qty,BuyBmount,ClearProfit
         * 计算过程如下：
         * SettlePrice*Qty/BuyBmount+ClearProfit
         */
        #endregion

        #region 表达引擎服务操作

        #region 操作属性
        public override string Name
        {
            get { return "PL"; }
        }

        public override bool DynamicArgument
        {
            get { return false; }
        }

        public override int ArgumentCount
        {
            get { return 4; }
        }
        #endregion

        public override object Operation(object[] args)
        {
            // Null, or any argument count other than four, returns null.
            if (args == null || args.Length != ArgumentCount)
            {
                return null;
            }
            else
            {
                double[] arg = ParseArgs(args);
                double result = 0;
                // Only the divisor is guarded, and zero becomes 1. For example, (5, 6, 3, 100)
                // gives 5*6/3+100 = 110, and (5, 6, 0, 100) gives 130.
                if (arg[2] == 0)
                {
                    arg[2] = 1;
                }
                //SettlePrice*Qty/BuyBmount+ClearProfit
                result = arg[0] * arg[1] / arg[2] + arg[3];
                return result;
            }
        }
        #endregion

    }
}
