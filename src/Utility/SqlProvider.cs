/*
 * Each call returns a new data access object chosen by the configured database type; a type not
 * listed here throws NotImplementedException.
 */
using ixdavan.DataProvider;

namespace ixdavan.Utility
{
	/// <summary>
	/// SqlProvider 按 Config.DB_TYPE 创建数据库访问对象
	/// </summary>
	public class SqlProvider
	{
		public static Sql createInstance()
		{
			switch(Config.DB_TYPE)
			{
				case global::DbType.Access:
					return new Access();
				case global::DbType.SqlServer:
					return new SqlClient();
				case global::DbType.Odbc:
					return new Odbc();
				case global::DbType.OleDb:
					return new OleDb();
				default:
					throw new System.NotImplementedException();
			}
		}
	}
}
