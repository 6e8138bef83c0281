/*
 * Column operation "Unrealized" over five arguments, hidden by Visible = false. The sign of the
 * first argument decides which price is subtracted from the second; that difference is scaled by
 * the first argument and divided by the fifth.
 */
using Brivalin.Pingo.Utils.UI.Matrix.InsertColumn;

namespace Brivalin.Pingo.Utils.UI.Matrix.Demo
{
    public class OperationUnrealized : ColumnOperation
    {
        #region 数值计算方法
        /*
         * Unrealized用的参数是Qty,PresetPrice,BuyAvgPrice,SellAvgPrice,BuyBmount
         * 计算过程如下：
         * if (Qty>0) Qty*(PresetPrice-BuyAvgPrice)/BuyBmount
         * else Qty*(PresetPrice-SellAvgPrice)/BuyBmount
         */
        #endregion

        #region 表达引擎服务操作

        #region 操作属性
        public override string Name
        {
            get { return "Unrealized"; }
        }

        public override bool Visible
        {
            get { return false; }
        }

        public override bool DynamicArgument
        {
            get { return false; }
        }

        public override int ArgumentCount
        {
            get { return 5; }
        }
        #endregion

        public override object Operation(object[] args)
        {
            if (args == null || args.Length != ArgumentCount)
            {
                return null;
            }
            else
            {
                double[] arg = ParseArgs(args);
                double result = 0;
                // The fifth argument is the divisor, and zero is treated as 1.
                if (arg[4] == 0)
                {
                    arg[4] = 1;
                }

                // A strictly positive first value uses the third argument, and zero or a negative
                // value uses the fourth. With (3, 12, 10, 11, 2) the result is 3*(12-10)/2 = 3;
                // with (-3, 12, 10, 11, 2) it is -3*(12-11)/2 = -1.5.
                if (arg[0] > 0)
                {
                    result = arg[0] * (arg[1] - arg[2]) / arg[4];
                }
                else
                {
                    result = arg[0] * (arg[1] - arg[3]) / arg[4];
                }
                return result;
            }
        }
        #endregion 
    }
}
