/*
 * Builds two tables in the shared DataSet ds. One is the board cache, loaded from torralin_Board;
 * the other is an empty online-users table. The board table's $-joined last-post field is split
 * into four string columns. Both tables get a SYS_LOCK int column that defaults to 0, and a
 * primary key. Each method first removes any table with the same name, so calling it again
 * rebuilds that cache instead of failing on a duplicate table name.
 */
using System;
using System.Data;

namespace ixdavan.Utility
{
    public sealed partial class kCache
    {
        /// <summary>
        /// 初始化版面缓存
        /// </summary>
        private void initializeBoard()
        {
            // Rows arrive sorted by [Order], so the table keeps the forum's display order, and no
            // parameters are passed with the query.
            DataTable dt = SqlProvider.createInstance().query_multiline_DataTable(
                    "SELECT BoardID,ClassID,BoardTitle,Child,ClassMode,BoardInfo,BoardPic,BoardMaster,TopicNum,ReNum,TodayNum,[Lock],LastPost,UA,[Order],RootCID,TopNum FROM torralin_Board ORDER BY [Order]"
                    , "ixdavan_BoardCache", new object[][] { });

            //最后发表(作者$时间$内容$地址)拆为四列
            string[] lastColumns = { "ForumLastAuthor", "ForumLastDate", "ForumLastData", "ForumLastUrl" };
            // LastPost is column 12 of the select list (BoardID is 0), so SetOrdinal(12 + i) puts
            // the four new columns at 12–15 and pushes LastPost to 16; if the select list changes,
            // these positions move with it.
            for (int i = 0; i < lastColumns.Length; i++) { dt.Columns.Add(lastColumns[i], typeof(string)).SetOrdinal(12 + i); }
            foreach (DataRow dr in dt.Rows)
            {
                // An empty or DBNull LastPost gives ToString() "" and so a single empty piece,
                // which leaves all four columns empty.
                string[] lastPost = dr["LastPost"].ToString().Split('$');
                // Missing pieces become "" and pieces beyond the fourth are dropped: for example
                // "a$b" gives author "a", date "b", and empty content and URL.
                for (int i = 0; i < lastColumns.Length; i++) { dr[lastColumns[i]] = i < lastPost.Length ? lastPost[i] : ""; }
            }
            // LastPost is dropped only after the loop, because the loop reads it from every row.
            dt.Columns.Remove("LastPost");

            //增加缓存专用列
            DataColumn DefaultValueColumn = new DataColumn("SYS_LOCK", typeof(int)); DefaultValueColumn.DefaultValue = 0;
            dt.Columns.Add(DefaultValueColumn);

            //设置主键
            DataColumn[] colPrimaryKey = { dt.Columns["BoardID"] };
            // With BoardID as the key, Rows.Find can look a board up by its id, and a second row
            // with the same BoardID is rejected.
            dt.PrimaryKey = colPrimaryKey;

            //避免重复加载出现异常
            if (ds.Tables.Contains("cacheBoard")) { ds.Tables.Remove("cacheBoard"); }

            dt.TableName = "cacheBoard";

            ds.Tables.Add(dt);
        }

        /// <summary>
        /// 初始化在线缓存
        /// </summary>
        private void initializeOnline()
        {
            // The table starts with no rows; it only sets the schema that online rows are later
            // added into.
            DataTable dt = new DataTable();

            //增加缓存专用列(列序与 kOnline.insertRow 一致)
            dt.Columns.Add(new DataColumn("OnlineID", typeof(long)));
            dt.Columns.Add(new DataColumn("UserID", typeof(int)));
            dt.Columns.Add(new DataColumn("UserName", typeof(string)));
            dt.Columns.Add(new DataColumn("UserGroupID", typeof(int)));
            dt.Columns.Add(new DataColumn("UserIP", typeof(string)));
            dt.Columns.Add(new DataColumn("Location1", typeof(int)));
            dt.Columns.Add(new DataColumn("Location2", typeof(int)));
            dt.Columns.Add(new DataColumn("StartTime", typeof(DateTime)));
            dt.Columns.Add(new DataColumn("ActiveTime", typeof(DateTime)));
            dt.Columns.Add(new DataColumn("Browser", typeof(string)));
            dt.Columns.Add(new DataColumn("OS", typeof(string)));
            dt.Columns.Add(new DataColumn("MiniTitle", typeof(string)));
            dt.Columns.Add(new DataColumn("MiniPic", typeof(string)));
            dt.Columns.Add(new DataColumn("MiniStyle", typeof(string)));
            dt.Columns.Add(new DataColumn("IPAddress", typeof(string)));
            dt.Columns.Add(new DataColumn("UserHide", typeof(int)));
            dt.Columns.Add(new DataColumn("LocationInfo", typeof(string)));
            dt.Columns.Add(new DataColumn("NewSms", typeof(int)));
            dt.Columns.Add(new DataColumn("Remark", typeof(string)));
            dt.Columns.Add(new DataColumn("ActiveTicks", typeof(long)));
            DataColumn DefaultValueColumn = new DataColumn("SYS_LOCK", typeof(int)); DefaultValueColumn.DefaultValue = 0;
            dt.Columns.Add(DefaultValueColumn);

            //设置主键
            DataColumn[] colPrimaryKey = { dt.Columns["OnlineID"] };
            // OnlineID is the key, so each online entry needs a distinct id, and adding a second
            // row with the same id throws.
            dt.PrimaryKey = colPrimaryKey;

            //避免重复加载出现异常
            if (ds.Tables.Contains("cacheOnline")) { ds.Tables.Remove("cacheOnline"); }

            dt.TableName = "cacheOnline";

            ds.Tables.Add(dt);
        }
    }
}
