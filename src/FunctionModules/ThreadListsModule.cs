/*
 * Static entry points over the data provider for thread lists and attachments, plus getText, which
 * turns one post row into display text. getText runs the raw title and body through the kCode UBB
 * pipeline and bad-word replacement, then swaps both for page texts when the author is hidden or
 * the post awaits audit, unless the viewer is an admin or a moderator.
 */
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

        /// <summary>
        /// 帖子的纯文本标题与内容(UBB、脏话过滤，作者被屏蔽或帖子待审核时为替换文字)
        /// </summary>
        public static string[] getText(PageControl pc, DataRow rows, Sql dbEngine, kCode kBB)
        {
            // The author's user group, not the viewer's, drives kbb_UBB_Filter for both title and
            // body.
            UserControls _UC = new UserControls((int)rows["UserGroupID"], null);
            string Title = Global.ReplaceBadWord(kBB.kbb_UBB(kBB.kbb_UBB_Filter(rows[1].ToString(), _UC)));
            string Body = Global.ReplaceBadWord(kBB.kbb_UBB_Body(kBB.kbb_UBB(kBB.kbb_UBB_Filter(rows[2].ToString(), _UC)), pc.ThreadID, dbEngine, rows[3].ToString(), pc.ForumID, rows[27].ToString(), pc.ThreadPostTable, (int)rows[0]));
            // Column 31 equal to Thread.ViewAble.Hide (2) replaces the post for ordinary viewers;
            // admins, super moderators and this forum's moderators still see it.
            if ((int)rows[31] == (int)Thread.ViewAble.Hide && !(pc.UserIsAdmin || pc.UserIsThisModerator || pc.UserIsSuperModerator))
            {
                Title = pc["AuthorHide_Title"];
                Body = pc["AuthorHide_Body"];
            }
            // A nonzero column 32 shows the audit texts to the same viewers; this check runs
            // second, so a row matching both shows the audit text.
            if (!((int)rows[32] == 0 || (pc.UserIsAdmin || pc.UserIsThisModerator || pc.UserIsSuperModerator)))
            {
                Title = pc["AuditTitle"];
                Body = pc["AuditBody"];
            }
            return new string[] { kBB.kbb_UnHTML(Title), kBB.kbb_UnHTML(Body, true, false) };
        }
    }
}
