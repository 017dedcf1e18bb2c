namespace ixdavan.Utility
{
	/// <summary>
	/// 参数类型代码 (与 Access/SqlClient/OleDb/Odbc 的类型转换一致)
	/// </summary>
	public enum SqlType : int
	{
		Int = 1,
		BigInt = 2,
		NVarChar = 3,
		NText = 4,
		DateTime = 5
	}

	/// <summary>
	/// 数据提供者参数类型代码
	/// </summary>
	public enum DataType : int
	{
		/// <summary>
		/// Values are explicit; no member uses 2.
		/// </summary>
		Integer = 1,
		SplitString = 3
	}
}
