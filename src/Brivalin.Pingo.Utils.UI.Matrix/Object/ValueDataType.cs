namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
	/// <summary>
	/// Decimal is 0, so an unset value reads as Decimal.
	/// </summary>
	public enum ValueDataType
	{
		/// <summary>
		/// 数字格式
		/// </summary>
		Decimal,
		/// <summary>
		/// 字符串
		/// </summary>
		String
	}
}
