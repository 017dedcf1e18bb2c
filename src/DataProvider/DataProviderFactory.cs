/*
 * Picks the data provider implementation from Config.DB_TYPE and creates a new instance on every
 * call.
 */
namespace ixdavan.DataProvider
{
	/// <summary>
	/// DataProviderFactory 创建不同的数据库的DataProvider 的类
	/// </summary>
	public class DataProviderFactory
	{
		public static IDataProvider getDataProvider()
		{
			IDataProvider ret=null;

			switch(ixdavan.Utility.Config.DB_TYPE)
			{
				case global::DbType.Access:
					ret = new AccessProvider();
					break;
				case global::DbType.SqlServer:
					ret = new SqlServerProvider();
					break;
				// Any other database type throws here, so callers never receive the null starting
				// value.
				default:
					throw new System.NotImplementedException();
			}
			return ret;
		}

	}
}
