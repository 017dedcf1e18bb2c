/*
 * Handles the admin form that adds either a top-level class or a board, depending on whether a
 * parent is picked in ParentCID. Submit_Click validates the inputs through DataValid and inserts
 * the row through Sql. It then reads the new ID back and puts a matching row into the kCache
 * table, so the cache and the database hold the same entry. For a board it also raises the Child
 * count of its root class and, when the parent is itself a board, of that board too, both in the
 * database and in the cache.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using ixdavan.BaseClasses;
using ixdavan.Utility;

namespace ixdavan.Admin
{
    public class A_AddForum : A_BASE
    {
        protected TextBox Name = new TextBox();

        protected HtmlEditor Info = new HtmlEditor();

        protected ForumBrowser ParentCID = new ForumBrowser();

        protected TextBox Moderator = new TextBox();

        protected DropDownList ClassMode = new DropDownList();

        protected TextBox Order = new TextBox();

        protected TextBox Pic = new TextBox();

        protected Button Submit = new Button();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The handler is attached in OnInit so it is in place before ASP.NET raises postback
            // events such as the button click.
            Submit.Click += new EventHandler(this.Submit_Click);
        }

        /// <summary>
        /// Gathers every failed check into one message, each item after the
        /// "&lt;&gt;&lt;&gt;&lt;&gt;" separator, and calls Global._ERR_Page only if at least one
        /// check failed. isValidInfo makes the description required only for boards, so a class can
        /// be saved without Info.
        /// </summary>
        private void DataValid(bool isValidInfo)
        {
            string msgbox = "";

            if (this.Name.Text.Trim().Length == 0)
            {
                msgbox = msgbox + "<><><>" + this["BoardTitle_NullErr"];
            }

            if (isValidInfo && this.Info.Text.Trim().Length == 0)
            {
                msgbox = msgbox + "<><><>" + this["BoardInfo_NullErr"];
            }

            // Order has to be an integer because both branches later pass it to int.Parse for the
            // cache row.
            if (!Global.IsInteger(this.Order.Text.Trim()))
            {
                msgbox = msgbox + "<><><>" + this["Order_NumErr"];
            }

            if (msgbox.Length > 0)
            {
                Global._ERR_Page(msgbox);
            }
        }

        private void Submit_Click(object sender, EventArgs e)
        {
            // An empty selection means there is no parent, so a class is created. Any value means
            // a board under that parent, and in that case Info is also required.
            bool isBoard = this.ParentCID.SelectedValue.Length > 0;
            DataValid(isBoard);

            Sql sql = SqlProvider.createInstance();
            object[][] sqlParams;

            if (!isBoard)
            {
                sqlParams = new object[3][];
                sqlParams[0] = new object[] { "@ClassTitle", (int)SqlType.NVarChar, Name.Text.Trim() };
                sqlParams[1] = new object[] { "@Order", (int)SqlType.Int, Order.Text.Trim() };
                sqlParams[2] = new object[] { "@ClassMode", (int)SqlType.Int, ClassMode.SelectedValue };

                string classInsert = "INSERT INTO torralin_Class(ClassTitle,[Order],ClassMode) VALUES(@ClassTitle,@Order,@ClassMode)";
                if (sql.query_none(classInsert, sqlParams, "ixdavan_A_ClassInsert") <= 0)
                {
                    Global._ERR_Page("<><><>" + this["Class_AddErr"]);
                    return;
                }

                DataRow classRow = kCache.Instance[kCache.cacheTable.cacheClass].NewRow();
                // The insert does not return the new ClassID, so the highest ClassID is read back
                // and used as the ID of the row just written.
                string[] newClass = sql.query_single("SELECT TOP 1 ClassID FROM torralin_Class ORDER BY ClassID DESC", "ixdavan_A_NewClassID", new object[0][]);

                classRow["ClassID"] = int.Parse(newClass[0]);
                classRow["ClassTitle"] = this.Name.Text.Trim();
                // A new class starts with no boards; its Child count is raised later as boards are
                // added under it.
                classRow["Child"] = 0;
                classRow["Order"] = int.Parse(this.Order.Text.Trim());
                classRow["ClassMode"] = int.Parse(this.ClassMode.SelectedValue);

                kCache.Instance.insertRow(kCache.cacheTable.cacheClass, classRow, false);

                // The picker is rebound after the cache insert so it can offer the new entry as a
                // parent.
                this.ParentCID.ReBind();

                this.JsInfo(this["jsInfoClass"].Replace("{0}", Name.Text.Trim()));

                return;
            }

            // These are the starting UA and LastPost values for a new board. The same UA string is
            // stored in the cache row below, so the database and the cache hold matching values.
            string userAccess = "0|24,1,1,1,1,gif|jpg|jpeg|png|bmp|zip|rar,,0,,0";
            string lastPost = "$$$";

            string rootCID;
            // ParentCID holds two kinds of parent. A non-negative value is a class ID, and that
            // class is the root. A negative value is a board ID with a minus sign. For example,
            // "5" gives rootCID "5", while "-7" looks up board 7 in the cache and takes its
            // RootCID, say 3.
            if (Convert.ToInt32(ParentCID.SelectedValue) >= 0)
            {
                rootCID = ParentCID.SelectedValue;
            }
            else
            {
                DataRow parentRow = kCache.Instance.searchRow(kCache.cacheTable.cacheBoard, Convert.ToInt32(ParentCID.SelectedValue.Replace("-", "")), "", "", false);
                rootCID = parentRow["RootCID"].ToString();
            }

            string boardInsert = "INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,BoardMaster,BoardPic,[Order],ClassMode,UA,LastPost)" + 
                                    " VALUES(@ClassID,@RootCID,@BoardTitle,@BoardInfo,@BoardMaster,@BoardPic,@Order,@ClassMode,@UA,@LastPost)";
            
            sqlParams = new object[10][];
            // ClassID keeps the raw, possibly negative selection, so a board under board 7 is
            // stored with ClassID -7.
            sqlParams[0] = new object[] { "@ClassID", (int)SqlType.Int, ParentCID.SelectedValue };
            sqlParams[1] = new object[] { "@RootCID", (int)SqlType.Int, rootCID };
            sqlParams[2] = new object[] { "@BoardTitle", (int)SqlType.NVarChar, Name.Text.Trim() };
            sqlParams[3] = new object[] { "@BoardInfo", (int)SqlType.NVarChar, Info.Text.Trim() };
            sqlParams[4] = new object[] { "@BoardMaster", (int)SqlType.NVarChar, Moderator.Text.Trim() };
            sqlParams[5] = new object[] { "@BoardPic", (int)SqlType.NVarChar, Pic.Text.Trim() };
            sqlParams[6] = new object[] { "@Order", (int)SqlType.Int, Order.Text.Trim() };
            sqlParams[7] = new object[] { "@ClassMode", (int)SqlType.Int, ClassMode.SelectedValue };
            sqlParams[8] = new object[] { "@UA", (int)SqlType.NVarChar, userAccess };
            sqlParams[9] = new object[] { "@LastPost", (int)SqlType.NVarChar, lastPost };

            if (sql.query_none(boardInsert, sqlParams, "ixdavan_A_BoardInsert") <= 0)
            {
                Global._ERR_Page("<><><>" + this["Board_AddErr"]);
                return;
            }

            DataRow cacheRow = null;

            sqlParams = new object[1][];
            sqlParams[0] = new object[] { "@ClassID", (int)SqlType.Int, rootCID };
            // The root class's Child count is raised in the database first and then in its cached
            // row, if that class is in the cache. For "-7" with root 3, this is class 3.
            sql.query_none("UPDATE torralin_Class SET Child=Child+1 WHERE ClassID=@ClassID", sqlParams, "ixdavan_A_BoardInsertClassUpdate");

            cacheRow = kCache.Instance.searchRow(kCache.cacheTable.cacheClass, int.Parse(rootCID), "", "", false);
            if (cacheRow != null)
            {
                // The cached row is raised in place, and the new value is also handed to
                // updateRow. Both copies then show one more child than before.
                cacheRow["Child"] = (int)cacheRow["Child"] + 1;

                sqlParams = new object[1][];
                sqlParams[0] = new object[] { "Child", (int)cacheRow["Child"], kCache.columnType.Int32 };
                kCache.Instance.updateRow(kCache.cacheTable.cacheClass, "", "", sqlParams, true, int.Parse(rootCID));
            }

            // rootCID differs from the selection only for a negative value, so this block runs
            // only when the parent is a board. For "-7", board 7's Child count is raised as well;
            // for "5" the block is skipped.
            if (rootCID != ParentCID.SelectedValue)
            {
                sqlParams = new object[1][];
                sqlParams[0] = new object[] { "@BoardID", (int)SqlType.Int, ParentCID.SelectedValue.Replace("-", "") };
                sql.query_none("UPDATE torralin_Board SET Child=Child+1 WHERE BoardID=@BoardID", sqlParams, "ixdavan_A_BoardInsertBoardUpdate");

                cacheRow = kCache.Instance.searchRow(kCache.cacheTable.cacheBoard, int.Parse(ParentCID.SelectedValue.Replace("-", "")), "", "", false);
                if (cacheRow != null)
                {
                    cacheRow["Child"] = (int)cacheRow["Child"] + 1;

                    sqlParams = new object[1][];
                    sqlParams[0] = new object[] { "Child", (int)cacheRow["Child"], kCache.columnType.Int32 };
                    kCache.Instance.updateRow(kCache.cacheTable.cacheBoard, "", "", sqlParams, true, int.Parse(ParentCID.SelectedValue.Replace("-", "")));
                }
            }

            DataRow boardRow = kCache.Instance[kCache.cacheTable.cacheBoard].NewRow();
            // As in the class branch, the highest BoardID after the insert is taken as the new
            // board's ID.
            string[] newBoard = sql.query_single("SELECT TOP 1 BoardID FROM torralin_Board ORDER BY BoardID DESC", "ixdavan_A_NewBoardID", new object[0][]);

            boardRow["BoardID"] = int.Parse(newBoard[0]);
            // The cache row keeps the same signed ClassID that was written to the database.
            boardRow["ClassID"] = int.Parse(ParentCID.SelectedValue);
            boardRow["BoardTitle"] = Name.Text.Trim();
            // Child, the counters and the last-post fields start at zero or empty, as for a board
            // with no topics yet.
            boardRow["Child"] = 0;
            boardRow["ClassMode"] = int.Parse(ClassMode.SelectedValue);
            boardRow["BoardInfo"] = Info.Text.Trim();
            boardRow["BoardPic"] = Pic.Text.Trim();
            boardRow["BoardMaster"] = this.Moderator.Text.Trim();
            boardRow["TopicNum"] = 0;
            boardRow["ReNum"] = 0;
            boardRow["TodayNum"] = 0;
            boardRow["Lock"] = 0;
            boardRow["ForumLastAuthor"] = "";
            boardRow["ForumLastDate"] = "";
            boardRow["ForumLastData"] = "";
            boardRow["ForumLastUrl"] = "";
            boardRow["UA"] = userAccess;
            boardRow["Order"] = int.Parse(Order.Text.Trim());
            boardRow["RootCID"] = int.Parse(rootCID);
            boardRow["TopNum"] = 0;

            kCache.Instance.insertRow(kCache.cacheTable.cacheBoard, boardRow, false);

            this.ParentCID.ReBind();

            this.JsInfo(this["jsInfoBoard"].Replace("{0}", Name.Text.Trim()));
        }
    }
}
