/*
 * Keeps several lookup tables in memory as DataTables inside one DataSet, shared through a lazily
 * created singleton. Each table gets an extra SYS_LOCK column that defaults to 0. A row is
 * soft-deleted by setting SYS_LOCK to 1 and moving its key below zero, and insertRow later reuses
 * such a row. Writers hold the ReaderWriterLock as writer and searches hold it as reader. An
 * exception inside any of them reloads the cache through Initialize, and the read-locked methods
 * first upgrade their lock. Searches normally pass their filter through exchgFilter so that
 * deleted rows stay hidden, and they page results by slicing the selected rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace ixdavan.Utility
{
    public sealed partial class kCache
    {
        #region class 单体
        /// <summary>
        /// volatile makes the double-checked test in Instance see a fully constructed object
        /// written by another thread.
        /// </summary>
        private static volatile kCache instance;
        private static object syncRoot = new object();
        /// <summary>
        /// Guards every access to ds. The methods below take it as reader for searches and as
        /// writer for changes.
        /// </summary>
        private ReaderWriterLock rwl = new ReaderWriterLock();

        /// <summary>
        /// Construction loads all tables at once, so the first call to Instance pays for the
        /// database reads.
        /// </summary>
        private kCache() { this.Initialize(); }

        public static kCache Instance
        {
            get
            {
                // The first check avoids locking once the instance exists. The second check,
                // inside the lock, stops two threads that both saw null from creating two caches.
                if (instance == null)
                {
                    lock (syncRoot) { if (instance == null) instance = new kCache(); }
                }

                return instance;
            }
            // Lets a caller replace the shared instance. Replacing it does not touch the lock or
            // tables of the old object.
            set { instance = value; }
        }
        #endregion

        //缓存集合
        private DataSet ds = new DataSet();

        //按表名取得缓存表
        public DataTable this[cacheTable table]
        {
            // Tables are stored under the enum member's name, so each cacheTable value maps to the
            // table that one of the initialize methods adds under that same name.
            get { return ds.Tables[table.ToString()]; }
        }

        //缓存初始化
        public void Initialize()
        {
            // Each step replaces its own table, so calling Initialize again rebuilds the cache
            // without duplicate-name errors.
            this.initializeTopic();
            this.initializeClass();
            this.initializeBoard();
            this.initializeOnline();
            this.initializeUserGroup();
            this.initializeAffiche();
        }

        //持有读锁时初始化：先升级为写锁，免得与其它读者同时重建
        private void InitializeFromReader()
        {
            // Called from catch blocks while a reader lock is held. Acquiring a writer lock there
            // instead would deadlock on our own reader lock. Downgrading afterwards restores the
            // reader lock that the caller's finally releases.
            LockCookie lc = this.rwl.UpgradeToWriterLock(-1);
            try { this.Initialize(); }
            finally { this.rwl.DowngradeFromWriterLock(ref lc); }
        }

        /// <summary>
        /// 初始化主题缓存
        /// </summary>
        private void initializeTopic()
        {
            // The rows come from the database. The SYS_LOCK column added next exists only in the
            // cache.
            DataTable dt = SqlProvider.createInstance().query_multiline_DataTable("SELECT BoardID,Flag FROM torralin_ThreadTop", "ixdavan_TopCache", new object[][] { });

            //增加缓存专用列
            DataColumn DefaultValueColumn = new DataColumn("SYS_LOCK", typeof(int)); DefaultValueColumn.DefaultValue = 0;
            dt.Columns.Add(DefaultValueColumn);

            //设置主键
            DataColumn[] colPrimaryKey = { dt.Columns["BoardID"] };
            // The primary key is what makes Rows.Find(key) work in the search, update and delete
            // methods.
            dt.PrimaryKey = colPrimaryKey;

            //避免重复加载出现异常
            if (ds.Tables.Contains("cacheTop")) { ds.Tables.Remove("cacheTop"); }

            dt.TableName = "cacheTop";

            ds.Tables.Add(dt);
        }

        /// <summary>
        /// 初始化分类缓存
        /// </summary>
        private void initializeClass()
        {
            DataTable dt = SqlProvider.createInstance().query_multiline_DataTable(
                    "SELECT ClassID,ClassTitle,Child,ClassMode,[Order] FROM torralin_Class"
                    , "ixdavan_ClassCache", new object[][] { });

            //增加缓存专用列
            DataColumn DefaultValueColumn = new DataColumn("SYS_LOCK", typeof(int)); DefaultValueColumn.DefaultValue = 0;
            dt.Columns.Add(DefaultValueColumn);

            //设置主键
            DataColumn[] colPrimaryKey = { dt.Columns["ClassID"] };
            dt.PrimaryKey = colPrimaryKey;

            // Same rebuild rule as the topic table: the old table is removed before the new one is
            // added.
            if (ds.Tables.Contains("cacheClass")) { ds.Tables.Remove("cacheClass"); }

            dt.TableName = "cacheClass";

            ds.Tables.Add(dt);
        }

        /// <summary>
        /// 初始化公告缓存
        /// </summary>
        private void initializeAffiche()
        {
            // Unlike the other tables, this one starts empty with only a schema, so its rows exist
            // only through insertRow.
            DataTable dt = new DataTable();

            //增加缓存专用列
            dt.Columns.Add(new DataColumn("BoardID", typeof(int)));
            dt.Columns.Add(new DataColumn("AfficheID", typeof(int)));
            dt.Columns.Add(new DataColumn("Topic", typeof(string)));
            dt.Columns.Add(new DataColumn("Adddate", typeof(DateTime)));
            DataColumn DefaultValueColumn = new DataColumn("SYS_LOCK", typeof(int)); DefaultValueColumn.DefaultValue = 0;
            dt.Columns.Add(DefaultValueColumn);

            //设置主键
            DataColumn[] colPrimaryKey = { dt.Columns["BoardID"] };
            // BoardID is the key, so the table holds at most one entry per board.
            dt.PrimaryKey = colPrimaryKey;

            //避免重复加载出现异常
            if (ds.Tables.Contains("cacheAffiche")) { ds.Tables.Remove("cacheAffiche"); }

            dt.TableName = "cacheAffiche";

            ds.Tables.Add(dt);
        }

        /// <summary>
        /// 初始化用户缓存
        /// </summary>
        private void initializeUserGroup()
        {
            // Loads the user group rows. SYS_LOCK and the UserGroupID key are added below as in
            // the other tables.
            DataTable dt = SqlProvider.createInstance().query_multiline_DataTable(
                      "SELECT UserGroupID,ParentGID,UserTitle,MinArticle,TitlePic,MiniPic,MiniTitle,MiniStyle,UA,[Order] FROM torralin_UserGroup"
                    , "ixdavan_UserGroupCache", new object[][] { });

            //增加缓存专用列
            DataColumn DefaultValueColumn = new DataColumn("SYS_LOCK", typeof(int)); DefaultValueColumn.DefaultValue = 0;
            dt.Columns.Add(DefaultValueColumn);

            //设置主键
            DataColumn[] colPrimaryKey = { dt.Columns["UserGroupID"] };
            dt.PrimaryKey = colPrimaryKey;

            //避免重复加载出现异常
            if (ds.Tables.Contains("cacheUserGroup")) { ds.Tables.Remove("cacheUserGroup"); }

            dt.TableName = "cacheUserGroup";
            ds.Tables.Add(dt);
        }

        #region 缓存表公共方法

        //表名定义
        public enum cacheTable { NULL = -1, cacheTop, cacheClass, cacheBoard, cacheOnline, cacheUserGroup, cacheAffiche };
        //数据类型定义
        public enum columnType { NULL = -1, Int32 = 1, Int64, String,DateTime }

        /// <summary>
        /// 插入新数据
        /// </summary>
        public long insertRow(cacheTable table, DataRow dr, bool autoID)
        {
            // Holds the writer lock for the whole insert, so the Max lookup and the row add cannot
            // interleave with another writer.
            this.rwl.AcquireWriterLock(-1);

            try
            {
                long id = 0;

                if (autoID)
                {
                    if (this[table].Rows.Count > 0)
                    {
                        // The new key is one above the highest live key. For example, live keys 3
                        // and 7 give 8, and an empty table gives 1. Deleted rows are excluded, and
                        // their keys are negative anyway.
                        id = long.Parse(this[table].Compute("Max(" + this[table].Columns[0].ColumnName + ")", "SYS_LOCK=0").ToString());
                    }
                    id++;
                    dr[0] = Convert.ChangeType(id, this[table].Columns[0].DataType);
                }
                else
                {
                    // Without autoID the caller's key in column 0 is returned as given.
                    id = long.Parse(dr[0].ToString());
                }

                //先查询分类已存在是否有已删除项
                DataRow[] rsa = this[table].Select("SYS_LOCK=1", this[table].Columns[0].ColumnName + " DESC");
                if (rsa.Length > 0)
                {
                    DataRow rw = rsa[0];
                    // Reuses the deleted row by copying every column, SYS_LOCK included. The row
                    // becomes live again when dr holds SYS_LOCK 0, the column default for rows
                    // made by NewRow.
                    for (int i = 0; i < dr.ItemArray.Length; i++) { rw[i] = dr[i]; }
                }
                else
                {
                    //添加一行新纪录
                    this[table].Rows.Add(dr);
                }

                // Commits the change so the cached rows stay in the Unchanged state.
                this[table].AcceptChanges();

                return id;
            }
            catch { this.Initialize(); }
            finally { this.rwl.ReleaseWriterLock(); }

            return 0;
        }

        /// <summary>
        /// 删除数据(标记为已删除)
        /// </summary>
        public bool deleteRow(cacheTable table, object key, string filterExpression)
        {
            this.rwl.AcquireWriterLock(-1);

            try
            {
                DataRow[] rs = new DataRow[0];
                if (key != null)
                {
                    // Key lookup goes through the primary key. The filter path below does not
                    // exclude rows that are already deleted.
                    DataRow dr = this[table].Rows.Find(key);
                    if (dr != null) { rs = new DataRow[] { dr }; }
                }
                else
                {
                    rs = this[table].Select(filterExpression);
                }

                if (rs.Length > 0)
                {
                    foreach (DataRow dr in rs)
                    {
                        dr["SYS_LOCK"] = 1;

                        long mid = 0;
                        if (this[table].Rows.Count > 0)
                        {
                            // Moves the deleted row's key below every existing key so its old
                            // value is free for reuse and the key stays unique. For example, keys
                            // 1, 2 and 5 give a minimum of 1, which is clamped to 0, so the row
                            // gets -1. The next delete then sees -1 and assigns -2.
                            mid = long.Parse(this[table].Compute("Min(" + dr.Table.Columns[0].ColumnName + ")", "").ToString());
                            if (mid > 0) { mid = 0; }
                        }
                        dr[0] = Convert.ChangeType(mid - 1, dr.Table.Columns[0].DataType);

                        // Committing inside the loop means the next row's Min already sees the
                        // negative key just assigned.
                        this[table].AcceptChanges();
                    }

                    return true;
                }
            }
            catch { this.Initialize(); }
            finally { this.rwl.ReleaseWriterLock(); }

            return false;
        }

        /// <summary>
        /// 更新数据 表名称，条件表达式(没有为："")，排序(没有为："")，值二维数组(从0开始,0列名或列序号1值2类型)，是否列名，KEY值对比条件
        /// </summary>
        public bool updateRow(cacheTable table, string filterExpression, string sort, object[][] setValue, bool IsColumnName, object key)
        {
            this.rwl.AcquireWriterLock(-1);

            try
            {
                DataRow dr = null;
                if (key != null)
                {
                    // Only one row is changed. A key lookup or the first filter match is used, and
                    // deleted rows are not excluded.
                    dr = this[table].Rows.Find(key);
                }
                else
                {
                    DataRow[] rs = this[table].Select(filterExpression);
                    if (rs.Length > 0) { dr = rs[0]; }//若查询结果有多个只抽取第一行数据
                }

                if (dr != null)
                {
                    for (int i = 0; i < setValue.Length; i++)
                    {
                        //类型名(Int32、Int64、String、DateTime)对应 TypeCode，其它按字符串
                        TypeCode typeCode;
                        // Each setValue entry is {column, value, type name}. A name such as
                        // "Int32" or "DateTime" parses to the matching TypeCode, and an unparsable
                        // name converts the value to a string.
                        if (!Enum.TryParse(setValue[i][2].ToString(), out typeCode)) { typeCode = TypeCode.String; }
                        if (IsColumnName)
                        {
                            dr[setValue[i][0].ToString()] = Convert.ChangeType(setValue[i][1], typeCode);
                        }
                        else
                        {
                            // Here the column entry must be a boxed int, because unboxing with
                            // (int) does not convert from other types.
                            dr[(int)(setValue[i][0])] = Convert.ChangeType(setValue[i][1], typeCode);
                        }
                    }

                    this[table].AcceptChanges();

                    return true;
                }
            }
            catch { this.Initialize(); }
            finally { this.rwl.ReleaseWriterLock(); }

            return false;
        }

        /// <summary>
        /// 重建缓存
        /// </summary>
        public void reBuild(cacheTable table)
        {
            this.rwl.AcquireWriterLock(-1);

            try
            {
                // cacheTable.NULL matches no case, so the lock is taken and released without
                // changing anything.
                switch (table)
                {
                    case cacheTable.cacheTop: { this.initializeTopic(); break; }
                    case cacheTable.cacheClass: { this.initializeClass(); break; }
                    case cacheTable.cacheBoard: { this.initializeBoard(); break; }
                    case cacheTable.cacheOnline: { this.initializeOnline(); break; }
                    case cacheTable.cacheUserGroup: { this.initializeUserGroup(); break; }
                    case cacheTable.cacheAffiche: { this.initializeAffiche(); break; }
                }
            }
            catch { this.Initialize(); }
            finally { this.rwl.ReleaseWriterLock(); }
        }

        /// <summary>
        /// Case-sensitive. Any string that is not one of these names gives NULL.
        /// </summary>
        public cacheTable getTableEnum(string table)
        {
            if (table == "cacheTop") { return cacheTable.cacheTop; }
            else if (table == "cacheClass") { return cacheTable.cacheClass; }
            else if (table == "cacheBoard") { return cacheTable.cacheBoard; }
            else if (table == "cacheOnline") { return cacheTable.cacheOnline; }
            else if (table == "cacheUserGroup") { return cacheTable.cacheUserGroup; }
            else if (table == "cacheAffiche") { return cacheTable.cacheAffiche; }

            return cacheTable.NULL;
        }

        /// <summary>
        /// Maps exact type names to columnType, and anything else gives NULL.
        /// </summary>
        public columnType getColumnEnum(string type)
        {
            if (type == "Int32") { return columnType.Int32; }
            else if (type == "Int64") { return columnType.Int64; }
            else if (type == "String") { return columnType.String; }
            else if (type == "DateTime") { return columnType.DateTime; }

            return columnType.NULL;
        }

        private string exchgFilter(string filter, string lockOther)
        {
            // An empty filter becomes just the live-row test plus any extra condition.
            if (filter.Length == 0)
            {
                filter = "SYS_LOCK=0" + lockOther;
            }
            else if (filter.ToUpper().IndexOf(" OR ") != -1)
            {
                // AND binds tighter than OR in DataTable expressions, so the test is appended to
                // each OR branch. For example, "A=1 OR B=2" becomes "A=1 AND SYS_LOCK=0 OR B=2 AND
                // SYS_LOCK=0".
                string[] splits = Global.SplitByString(filter, " OR ",true);
                for (int i = 0; i < splits.Length; i++)
                {
                    // lockOther is appended as given, so callers pass text that starts with " AND
                    // ", as searchView does.
                    splits[i] = splits[i] + " AND SYS_LOCK=0" + lockOther;
                }
                filter = string.Join(" OR ", splits);
            }
            else
            {
                filter = filter + " AND SYS_LOCK=0" + lockOther;
            }

            return filter;
        }

        /// <summary>
        /// 搜索表 表名称，定位关键字（没有为：null），条件表达式(没有为："")，排序(没有为："")，每页显示记录数(没有为：0)，当前页数(没有为：0)
        /// </summary>
        public DataTable searchTable(cacheTable table, object key, string filterExpression, string sort, int pageSize, int page)
        {
            this.rwl.AcquireReaderLock(-1);

            int startIndex = 0, endIndex = 0;
            DataRow[] result;

            try
            {
                if (key != null)
                {
                    DataRow dr = this[table].Rows.Find(key);
                    // A missing or deleted row gives a DataTable with no columns, not a clone of
                    // the schema.
                    if (dr == null || (int)(dr["SYS_LOCK"]) != 0) { return new DataTable(); }

                    // The clone copies only the schema. The row values are copied into it, so the
                    // caller gets data detached from the cache.
                    DataTable dt = this[table].Clone();
            
                    DataRow row = dt.NewRow();
                    row.ItemArray = dr.ItemArray;
                    dt.Rows.Add(row);

                    return dt;
                }

                result = this[table].Select(exchgFilter(filterExpression, ""), sort);
                startIndex = 0;
                endIndex = result.Length;
                if (pageSize > 0 && page > 0)
                {
                    // Pages are 1-based. With 25 rows and pageSize 10, page 3 covers indexes 20 to
                    // 25, and page 4 gives start 30 and end 25, which yields no rows.
                    startIndex = pageSize * (page - 1);
                    endIndex = pageSize * page > endIndex ? endIndex : pageSize * page;
                }

                if (endIndex - startIndex > 0)
                {
                    DataTable returnDt = this[table].Clone();
                    for (int i = startIndex; i < endIndex; i++)
                    {
                        DataRow row = returnDt.NewRow();
                        row.ItemArray = result[i].ItemArray;
                        returnDt.Rows.Add(row);
                    }
                    return returnDt;
                }
            }
            catch { this.InitializeFromReader(); }
            finally { this.rwl.ReleaseReaderLock(); }

            // Reached when the page is empty, or after a failure has rebuilt the cache.
            return new DataTable();
        }

        /// <summary>
        /// 搜索该行
        /// </summary>
        public DataRow searchRow(cacheTable table, object key, string filterExpression, string sort, bool includeLock)
        {
            this.rwl.AcquireReaderLock(-1);

            DataRow[] rs;
            try
            {
                if (key != null)
                {
                    DataRow dr = this[table].Rows.Find(key);
                    // Returns the cached row itself, not a copy. includeLock true also returns
                    // deleted rows.
                    if (dr != null && (includeLock || ((includeLock == false) && ((int)dr["SYS_LOCK"] == 0)))) { return dr; }
                    return null;
                }

                // With includeLock the caller's filter is used unchanged, so deleted rows can
                // match.
                rs = this[table].Select(includeLock ? filterExpression : exchgFilter(filterExpression, ""), sort);

                // Returns only the first row in sort order.
                foreach (DataRow dr in rs) { return dr; }
            }
            catch { this.InitializeFromReader(); }
            finally { this.rwl.ReleaseReaderLock(); }

            return null;
        }

        /// <summary>
        /// 搜索数据集 表名称，定位关键字（没有为：null），条件表达式(没有为：""),排序(没有为：""),每页显示记录数(没有为： 0),当前页数(没有为：0)
        /// </summary>
        public DataRow[] searchRows(object key, cacheTable table, string filterExpression, string sort, int pageSize, int page)
        {
            this.rwl.AcquireReaderLock(-1);

            int startIndex = 0, endIndex = 0, count = 0;
            DataRow[] rs, result; DataRow dr;//同时等于1时请用单条的FIND方法
            try
            {
                if (key != null)
                {
                    dr = this[table].Rows.Find(key);
                    // A deleted or missing key falls through to the empty array at the end.
                    if (dr != null && ((int)dr["SYS_LOCK"] == 0)) { return new DataRow[] { dr }; }
                }
                else
                {
                    rs = this[table].Select(exchgFilter(filterExpression, ""), sort);
                    result = rs;

                    startIndex = 0;
                    endIndex = rs.Length;
                    if (pageSize > 0 && page > 0)
                    {
                        // Same 1-based slicing as searchTable. These are the cache's own rows, not
                        // copies.
                        endIndex = pageSize * page > endIndex ? endIndex : pageSize * page;
                        startIndex = pageSize * (page - 1);
                        count = endIndex - startIndex;
                        if (count > 0)
                        {
                            result = new DataRow[count];
                            for (int i = 0; i < result.Length; i++) { result[i] = rs[startIndex + i]; }
                        }
                        else
                        {
                            result = new DataRow[0];
                        }
                    }

                    // Without paging the whole Select result is returned.
                    return result;
                }
            }
            catch { this.InitializeFromReader(); }
            finally { this.rwl.ReleaseReaderLock(); }
            return new DataRow[0];
        }

        /// <summary>
        /// 取得记录总数
        /// </summary>
        public int searchRowsCount(cacheTable table, string filterExpression, int pageSize, int page)
        {
            this.rwl.AcquireReaderLock(-1);

            int total = 0;
            int startIndex = 0, endIndex = 0;
            int result = 0;
            try
            {
                // Counts live rows matching the filter.
                result = this[table].Select(exchgFilter(filterExpression, "")).Length;

                if (pageSize > 0 && page > 0)
                {
                    startIndex = pageSize * (page - 1);

                    // With paging, only the rows on the requested page are counted. For example,
                    // 25 rows with pageSize 10 give 5 on page 3 and 0 on page 4.
                    if (startIndex < result)
                    {
                        //如果当前查询页是最后一页则显示页末记录数
                        endIndex = pageSize * page > result ? result : pageSize * page;
                        total = endIndex - startIndex;
                    }
                }
                else
                {
                    // Without paging the total match count is returned.
                    total = result;
                }
            }
            catch { this.InitializeFromReader(); }
            finally { this.rwl.ReleaseReaderLock(); }

            return total;
        }

        /// <summary>
        /// 搜索表视图 表名称,条件表达式(没有为：""),排序(没有为：""),每页显示记录数(没有为：0),当前页数(没有为：0)
        /// </summary>
        public DataView searchView(cacheTable table, string filterExpression, string sort, int pageSize, int page)
        {
            this.rwl.AcquireReaderLock(-1);

            try
            {
                //每次用表的副本建视图，不改共用的 DefaultView，释放锁后也不受其它线程改动
                DataView dv = new DataView(this[table].Copy());

                int startIndex = 0, endIndex = 0;
                if (pageSize > 0 && page > 0)
                {
                    //按本次条件取未删除的行，以主键排序分页
                    DataRow[] rs = this[table].Select(exchgFilter(filterExpression, ""), this[table].Columns[0].ColumnName);
                    int result = rs.Length;

                    startIndex = pageSize * (page - 1);
                    endIndex = pageSize * page > result ? result : pageSize * page;
                    if (endIndex <= startIndex) { return new DataView(); }

                    // Turns the page into a key range. For example, keys 3, 5, 8, 9 and 12 with
                    // pageSize 2 and page 2 give the range 8 to 9. Because exchgFilter appends
                    // this text to each OR branch, the range limits every branch.
                    object[] pageRange = new object[] { " AND ",this[table].Columns[0].ColumnName,">=",rs[startIndex][0],
                                                              " AND ",this[table].Columns[0].ColumnName,"<=",rs[endIndex-1][0]};
                    dv.RowFilter = exchgFilter(filterExpression, string.Concat(pageRange));
                }
                else
                {
                    dv.RowFilter = exchgFilter(filterExpression, "");
                }

                // Orders the rows within the filtered view. It does not change which rows fall on
                // the page.
                dv.Sort = sort;

                return dv;
            }
            catch { this.InitializeFromReader(); }
            finally { this.rwl.ReleaseReaderLock(); }
            // Returned after a failure. This view has no table attached.
            return new DataView();
        }
        #endregion
    }
}
