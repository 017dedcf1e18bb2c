/*
 * An empty Oracle provider class that only code in its own assembly can construct.
 */
namespace ixdavan.DataProvider
{
	public class OracleProvider
	{
		internal OracleProvider()
		{
		}
	}
}
