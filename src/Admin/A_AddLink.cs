/*
 * Handles the admin form that adds a link. Submit_Click checks that Link, LinkWord and Object are
 * filled in and inserts a torralin_bbsLink row with the chosen Type. On success it removes the
 * cached link entry and then reports through JsInfo.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using ixdavan.BaseClasses;
using ixdavan.Utility;

namespace ixdavan.Admin
{
    public class A_AddLink : A_BASE
    {
        protected DropDownList Type = new DropDownList();

        protected TextBox Link = new TextBox();

        protected TextBox LinkWord = new TextBox();

        protected TextBox Object = new TextBox();

        protected Button Submit = new Button();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Submit.Click += new EventHandler(this.Submit_Click);
        }

        /// <summary>
        /// Each empty field adds its message after the "&lt;&gt;&lt;&gt;&lt;&gt;" separator.
        /// Global._ERR_Page is called only when at least one field is missing, and it gets all the
        /// messages at once.
        /// </summary>
        private void DataValid()
        {
            string msgbox = "";

            if (Link.Text.Trim().Length == 0)
            {
                msgbox = msgbox + "<><><>" + this["Link_NullErr"];
            }

            if (LinkWord.Text.Trim().Length == 0)
            {
                msgbox = msgbox + "<><><>" + this["LinkWord_NullErr"];
            }

            if (Object.Text.Trim().Length == 0)
            {
                msgbox = msgbox + "<><><>" + this["Object_NullErr"];
            }

            if (msgbox.Length > 0)
            {
                Global._ERR_Page(msgbox);
            }
        }

        private void Submit_Click(object sender, EventArgs e)
        {
            DataValid();

            // Each entry holds a parameter name, a SqlType code and a value, in the order the
            // INSERT names them.
            object[][] parameters = new object[4][];

            parameters[0] = new object[] { "@Type", (int)SqlType.Int, Type.SelectedValue };

            parameters[1] = new object[] { "@Object", (int)SqlType.NVarChar, Object.Text.Trim() };

            parameters[2] = new object[] { "@Link", (int)SqlType.NVarChar, Link.Text.Trim() };

            parameters[3] = new object[] { "@LinkWord", (int)SqlType.NVarChar, LinkWord.Text.Trim() };

            Sql sql = SqlProvider.createInstance();

            string sqlExecute = "INSERT INTO torralin_bbsLink(Type,[Object],Link,LinkWord)"
                                + " VALUES(@Type,@Object,@Link,@LinkWord)";

            // A result of zero or less counts as a failed insert; the error page is shown and the
            // cache is left as it is.
            if (sql.query_none(sqlExecute, parameters, "ixdavan_A_LinkInsert") <= 0)
            {
                Global._ERR_Page("<><><>" + this["Link_AddErr"]);
                return;
            }

            // The cache key is the configured prefix from Const_String[10] plus "_Link". After a
            // successful insert the cached entry is removed, so the cache no longer returns the
            // list from before this row.
            if (HttpContext.Current.Cache[Config.Instance.Const_String[10] + "_Link"] != null)
            {
                HttpContext.Current.Cache.Remove(Config.Instance.Const_String[10] + "_Link");
            }

            this.JsInfo(this["jsInfo"]);
        }
    }
}
