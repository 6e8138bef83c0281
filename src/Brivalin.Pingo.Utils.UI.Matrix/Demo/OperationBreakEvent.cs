/*
 * Column operation "BreakEvent" that multiplies the first two of exactly three arguments and
 * divides by the third, returning a double; Visible is left to the base class.
 */
using Brivalin.Pingo.Utils.UI.Matrix.InsertColumn;

namespace Brivalin.Pingo.Utils.UI.Matrix.Demo
{
    public class OperationBreakEvent : ColumnOperation
    {
        #region 数值计算方法
        /*
         * BreakEvent用的参数是BuyAvgPrice,Qty,BuyBmount
         * 计算过程如下：
         * BuyAvgPrice*Qty/BuyBmount
         */
        #endregion

        #region 表达引擎服务操作

        #region 操作属性
        public override string Name
        {
            get { return "BreakEvent"; }
        }

        public override bool DynamicArgument
        {
            get { return false; }
        }

        public override int ArgumentCount
        {
            get { return 3; }
        }
        #endregion

        public override object Operation(object[] args)
        {
            // A null or wrongly sized argument array returns null.
            if (args == null || args.Length != ArgumentCount)
            {
                return null;
            }
            else
            {
                double[] arg = ParseArgs(args);
                double result = 0;
                // A zero in the third slot counts as 1: (10, 4, 2) gives 20, and (10, 4, 0) gives
                // 40.
                if (arg[2] == 0)
                {
                    arg[2] = 1;
                }
                //BuyAvgPrice*Qty/BuyBmount
                result = arg[0] * arg[1] / arg[2];
                return result;
            }
        }
        #endregion
    }
}
