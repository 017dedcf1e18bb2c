using System.Data;

using ixdavan.Utility;
using ixdavan.BaseClasses;
using ixdavan.DataProvider;

namespace ixdavan.FunctionModules
{
    public class ThreadListsModule
    {
        /// <summary>
        /// 帖子作者状态(torralin_User.lockuser: 0 正常, 1 锁定, 2 屏蔽, 3 待激活)
        /// </summary>
        public class Thread { public enum ViewAble { Hide = 2 } }

        /// <summary>
        /// 获取主题
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        public static DataTable getData(PageControl pc)
        {
            IDataProvider dp = DataProviderFactory.getDataProvider();
            return dp.getThreadLists(pc);
        }


        /// <summary>
        /// 获取主题附件
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        public static DataTable getAtts(PageControl pc)
        {
            IDataProvider dp = DataProviderFactory.getDataProvider();
            return dp.getThreadAttachments(pc);
        }
    }
}
