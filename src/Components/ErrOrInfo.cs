namespace ixdavan.Components
{
	/// <summary>
	/// 错误/信息页的一行消息
	/// </summary>
	public class ErrOrInfo
	{
		/// <summary>
		/// There is no constructor, so Index stays 0 and Msg stays null until the caller sets them.
		/// </summary>
		private int _Index;
		private string _Msg;
		public int Index
		{
			get { return _Index; }
			set { _Index = value; }
		}
		public string Msg
		{
			get { return _Msg; }
			set { _Msg = value; }
		}
	}

	/// <summary>
	/// 管理员调试用的一条 SQL 记录
	/// </summary>
	public class sqlLog
	{
		private int _Index;
		private string _Sql;
		public int Index
		{
			get { return _Index; }
			set { _Index = value; }
		}
		public string Sql
		{
			get { return _Sql; }
			set { _Sql = value; }
		}
	}
}
