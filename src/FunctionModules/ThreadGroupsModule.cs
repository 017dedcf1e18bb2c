using System.Data;
using ixdavan.BaseClasses;
using ixdavan.Utility;
using ixdavan.DataProvider;

namespace ixdavan.FunctionModules
{
    public class ThreadGroupsModule
    {
        /// <summary>
        /// 获取主题组
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        public static DataTable getData(PageControl pc)
        {
            // The default lists top-for-all, top and normal groups together.
            return getData(pc, true, true, true);
        }

        /// <summary>
        /// 获取主题组
        /// </summary>
        /// <param name="pc"></param>
        /// <param name="listTopAll"></param>
        /// <param name="listTop"></param>
        /// <param name="listNormal"></param>
        /// <returns></returns>
        public static DataTable getData(PageControl pc, bool listTopAll, bool listTop, bool listNormal)
        {
            return DataProviderFactory.getDataProvider().getThreadGroups(pc, listTopAll, listTop, listNormal, string.Empty, string.Empty);
        }
    }
}
