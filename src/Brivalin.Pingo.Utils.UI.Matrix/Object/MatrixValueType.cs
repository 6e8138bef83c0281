namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
	/// <summary>
	/// 列值的类型
	/// </summary>
	public enum MatrixValueType
	{
		/// <summary>
		/// 字符串类型
		/// </summary>
		String,
		/// <summary>
		/// 整数类型
		/// </summary>
		Integer,
		/// <summary>
		/// 双精度类型
		/// </summary>
		Double,
		/// <summary>
		/// 日期类型
		/// </summary>
		DateTime,
		/// <summary>
		/// 清分符
		/// </summary>
		ClearSign

	}
}
