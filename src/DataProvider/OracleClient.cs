namespace ixdavan.DataProvider
{
    /// <summary>
    /// OracleClient.
    /// </summary>
    public class OracleClient
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OracleClient"/> class.
        /// </summary>
        internal OracleClient()
        {
        }
    }
}
