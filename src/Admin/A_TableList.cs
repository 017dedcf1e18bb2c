/*
 * Lets an admin register a new data table and choose which registered table is current. OnInit
 * wires the two buttons and loads the list of registered tables into the application cache, and
 * the validation helpers read from that cached list. Submitting adds a row to the list table, runs
 * a CREATE TABLE with a fixed column layout, and then drops the cache entry so that the next
 * request reloads the list. Updating checks the query-string table name against the cached list,
 * rewrites the whole settings string with that name in one slot, and updates the in-memory config.
 */
using System;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ixdavan.Utility;

namespace ixdavan.Admin
{
	public class A_TableList : ixdavan.BaseClasses.A_BASE
	{
		protected System.Web.UI.WebControls.TextBox Table_Name = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Table_String = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.Button Submit = new System.Web.UI.WebControls.Button();
		protected System.Web.UI.WebControls.Button Update = new System.Web.UI.WebControls.Button();
		/// <summary>
		/// Both button handlers share this one instance, while OnInit builds a separate one of its
		/// own for the cache load.
		/// </summary>
		private Sql sql = SqlProvider.createInstance();
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Submit.Click += new EventHandler(btn_Submit);
            Update.Click += new EventHandler(btn_Update);
            #region 初始化缓存
            // The list is loaded only when the entry is missing, and it expires one month after
            // insertion with no sliding renewal. The handlers run after OnInit, so they can rely
            // on the entry being present.
            if (HttpContext.Current.Cache[Config.Instance.Const_String[10] + "_TableList"] == null)
            {
                DataTable _Data = SqlProvider.createInstance().query_multiline_DataTable("SELECT Table_Name,Table_String FROM torralin_TableList", "ixdavan_TableList", new object[0][]);
                HttpContext.Current.Cache.Insert(Config.Instance.Const_String[10] + "_TableList", _Data, null, DateTime.Now.AddMonths(1), TimeSpan.Zero);
            }
            #endregion
        }

        #region 辅助方法
        /// <summary>
        /// Every failed check adds its own message, each prefixed with "&lt;&gt;&lt;&gt;&lt;&gt;",
        /// so one error page shows them all. For example, an empty name and an empty string give
        /// two segments. The existence check runs even when the name is empty.
        /// </summary>
        void checkInputValid()
        {
            string _Err = "";
            if (Table_Name.Text.Trim().Length == 0)
            {
                _Err = _Err + "<><><>" + this["TableName_NullErr"];
            }
            if (Table_String.Text.Trim().Length == 0)
            {
                _Err = _Err + "<><><>" + this["TableString_NullErr"];
            }
            if (Table_Name.Text.Trim().Length > 0 && !isValidTableName(Table_Name.Text.Trim()))
            {
                _Err = _Err + "<><><>" + this["Table_AddErr"];
            }
            if (checkTableName(Table_Name.Text.Trim()) > 0)
            {
                _Err = _Err + "<><><>" + this["AddTable_ExistErr"];
            }
            if (_Err.Length > 0)
            {
                Global._ERR_Page(_Err);
            }
        }
        /// <summary>
        /// Counts the rows of the cached list whose Table_Name equals TName, using a
        /// DataTable.Select filter. Single quotes are doubled, so O'Brien becomes 'O''Brien' and
        /// stays one literal, and null is treated as an empty string. This expects the cache entry
        /// that OnInit sets.
        /// </summary>
        int checkTableName(string TName)
        {
            DataTable _Table = (DataTable)HttpContext.Current.Cache[Config.Instance.Const_String[10] + "_TableList"];
            string _SQLStr = "Table_Name='" + (TName ?? "").Replace("'", "''") + "'";
            DataRow[] _Rows = _Table.Select(_SQLStr, "");
            return _Rows.Length;
        }
        /// <summary>
        /// The first character must be a letter or an underscore, and the rest letters, digits or
        /// underscores. For example, "_posts2" passes while "2posts" and "my-table" fail.
        /// char.IsLetter also accepts non-ASCII letters.
        /// </summary>
        private static bool isValidTableName(string TName)
        {
            if (string.IsNullOrEmpty(TName) || !(char.IsLetter(TName[0]) || TName[0] == '_'))
            {
                return false;
            }
            foreach (char c in TName)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
        #region 初始化按钮
        private void btn_Submit(object sender, EventArgs e)
        {
            checkInputValid();
            // The name is concatenated directly into the CREATE TABLE text below, so an invalid
            // name leaves the handler here before any database call.
            if (!isValidTableName(Table_Name.Text.Trim()))
            {
                return;
            }
            object[][] _SQLParams = new object[2][];
            _SQLParams[0] = new object[] { "@Table_Name", (int)SqlType.NVarChar, Table_Name.Text.Trim() };
            _SQLParams[1] = new object[] { "@Table_String", (int)SqlType.NVarChar, Table_String.Text.Trim() };
            // The physical table is created only when the insert into the list reports at least
            // one affected row. Otherwise the add error is shown.
            if (this.sql.query_none("INSERT INTO torralin_TableList(Table_Name,Table_String) VALUES(@Table_Name,@Table_String)", _SQLParams, "ixdavan_A_TableInsert") > 0)
            {
                #region 建表SQL
                string CreateTable_SQL = "";
                // The pieces are joined in array order. The Adddate default is whatever
                // DBHelper.NOW() returns as a default expression for the database in use.
                string[] _CreateTable_SQLs = new string[]
                {
                    "\r\nCREATE TABLE "
                     ,Table_Name.Text.Trim()
                     ," (\r\n\tID int IDENTITY (1, 1) NOT NULL CONSTRAINT PrimaryKey PRIMARY KEY,\r\n\tBoardID int Default 0 ,\r\n\tParentID int Default 0 ,\r\n\tRootID int Default 0 ,\r\n\tTopic nvarchar (255) NULL ,\r\n\tBody ntext NULL ,\r\n\tAuthor nvarchar (100) NULL ,\r\n\tAuthorID int Default 0 ,\r\n\tAuthorIP nvarchar (100) NULL ,\r\n\tAdddate datetime Default "
                     ,this.sql.DBHelper.NOW()
                     ," ,\r\n\tEmailFlag int Default 0 ,\r\n\tSmsFlag int Default 0 ,\r\n\tSignFlag int Default 0 ,\r\n\tEmot nvarchar (100) NULL ,\r\n\tPostBuyUser ntext NULL ,\r\n\tLength int Default 0 ,\r\n\tFlag int Default 0 ,\r\n    AuditFlag int Default 0 ,\r\n    Score nvarchar(255) NULL\r\n)"
                };
                for (int i = 0; i < _CreateTable_SQLs.Length; i++)
                {
                    CreateTable_SQL += _CreateTable_SQLs[i];
                }
                #endregion
                // Besides being the command text, the same statement also goes in as an @Sql
                // parameter with type code 3.
                object[][] CreateTable_SQLParams = new object[1][];
                object[] param = new object[3];
                param[0] = "@Sql";
                param[1] = 3;
                param[2] = CreateTable_SQL;
                CreateTable_SQLParams[0] = param;
                sql.query_none(CreateTable_SQL, CreateTable_SQLParams, "ixdavan_A_DataTableInsert");
                // Removing the cached list makes the next OnInit reload it with the new name
                // included, so a later checkTableName sees that name as existing.
                if (HttpContext.Current.Cache[Config.Instance.Const_String[10] + "_TableList"] != null)
                {
                    HttpContext.Current.Cache.Remove(Config.Instance.Const_String[10] + "_TableList");
                }
                // The {0} in the message template is replaced by the new table's name.
                string _JsInfo = this["jsInfoAdd"];
                JsInfo(_JsInfo.Replace("{0}", Table_Name.Text.Trim()));
            }
            else
            {
                string _Err = "<><><>" + this["Table_AddErr"];
                Global._ERR_Page(_Err);
            }
        }

        #endregion
        #region 修改参数按钮
        private void btn_Update(object sender, EventArgs e)
        {
            // The target name comes from the query string, not the text boxes. A name that is not
            // in the cached list ends the handler with an error.
            if (checkTableName(HttpContext.Current.Request.QueryString["Table_Name"]) == 0)
            {
                string _Err = "<><><>" + this["SetTable_ExistErr"];
                Global._ERR_Page(_Err);
                return;
            }
            #region 重写配置表
            object[][] _SQLParams = new object[1][];
            // The settings are config values joined by "|||" in a fixed order, and position is
            // what gives each value its meaning. The chosen table name sits in the twelfth slot,
            // and every other slot is rewritten from the current config. Const_Int[0] is stored
            // after integer division by 1024, so 2048000 is written as 2000.
            _SQLParams[0] = new object[] { "@Forum_Settings", (int)SqlType.NText, "" + Config.Instance.Const_Int[3] + "|||" + Config.Instance.Const_Int[10] + "|||" + Config.Instance.Const_Int[9] + "|||" + Config.Instance.Const_Int[4] + "|||" + Config.Instance.Const_Int[5] + "|||" + Config.Instance.Const_Int[6] + "|||" + Config.Instance.Const_Int[7] + "|||" + Config.Instance.Const_Int[8] + "|||" + Config.Instance.Const_String[9] + "|||" + Config.Instance.Const_String[14] + "|||" + Config.Instance.Const_Int[24] + "|||" + HttpContext.Current.Request.QueryString["Table_Name"] + "|||" + Config.Instance.Const_Int[20] + "|||" + Config.Instance.Const_Int[21] + "|||" + Config.Instance.Const_String[33] + "|||" + Config.Instance.Const_Int[18] + "|||" + Config.Instance.Const_Int[22] + "|||" + Config.Instance.Const_Int[23] + "|||" + Config.Instance.Const_String[12] + "|||" + Config.Instance.Const_Int[25] + "|||" + Config.Instance.Const_String[0] + "|||" + Config.Instance.Const_String[42] + "|||" + ixdavan.Utility.Config.Instance.Const_Int[0] / 1024 + "|||" + ixdavan.Utility.Config.Instance.Const_Int[28] + "|||" + ixdavan.Utility.Config.Instance.Const_Int[29] + "|||" + ixdavan.Utility.Config.Instance.Const_Int[30] + "|||" + ixdavan.Utility.Config.Instance.Const_Int[31] + "|||" + ixdavan.Utility.Config.Instance.Const_Int[32] + "|||" + ixdavan.Utility.Config.Instance.Const_Int[33] };
            if (sql.query_none("UPDATE torralin_Config SET Forum_Settings=@Forum_Settings", _SQLParams, "ixdavan_A_ChgTableConst") > 0)
            {
                // The in-memory value changes only after the UPDATE reports affected rows, so
                // memory and the stored settings stay in step.
                ixdavan.Utility.Config.Instance.Const_String[24] = HttpContext.Current.Request.QueryString["Table_Name"];
                string _JsInfo = this["jsInfoSet"];
                JsInfo(_JsInfo.Replace("{0}", HttpContext.Current.Request.QueryString["Table_Name"]));
            }
            else
            {
                string _Err = "<><><>" + this["Table_SetErr"];
                Global._ERR_Page(_Err);
            }
            #endregion
        }
        #endregion
	}
}
