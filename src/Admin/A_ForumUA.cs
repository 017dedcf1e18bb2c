/*
 * Edits one forum's access settings. On the first request, LoadForumUA copies the settings from FC
 * into the controls. On submit, Submit_Click packs the control values into one comma-separated
 * string and writes it to the board row's UA column. After a successful write it also updates the
 * same column in the cached board row, then shows a confirmation. The AccessIsUA list decides
 * whether AccessUAPanel is shown, both after loading and whenever its selection changes.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using ixdavan.Utility;

namespace ixdavan.Admin
{
    public class A_ForumUA : ixdavan.BaseClasses.A_BASE
    {
        protected DropDownList AccessTimeL = new DropDownList();
        protected DropDownList AccessTimeR = new DropDownList();
        protected DropDownList AllowViewThread = new DropDownList();
        protected DropDownList AllowPostThread = new DropDownList();
        protected DropDownList AllowPostReplay = new DropDownList();
        protected DropDownList AllowPostVote = new DropDownList();
        protected DropDownList AuditMode = new DropDownList();
        protected ListBox AccessGID = new ListBox();
        protected TextBox AccessUID = new TextBox();

        protected TextBox UploadExt = new TextBox();

        protected Button Submit = new Button();
        protected PlaceHolder AccessUAPanel = new PlaceHolder();
        protected DropDownList AccessIsUA = new DropDownList();

        /// <summary>
        /// Handlers are attached on every request so that postback events fire. Controls are filled
        /// only on the first request, so posted selections are not overwritten before Submit_Click
        /// reads them.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            Submit.Click += new EventHandler(Submit_Click);
            AccessIsUA.SelectedIndexChanged += new EventHandler(AccessIsUA_SelectedIndexChanged);
            if (Page.IsPostBack == false)
            {
                LoadForumUA();
            }
        }

        private void LoadForumUA()
        {
            // A ForumID of zero or below shows the error page before any control is bound.
            if (FC.ForumID <= 0)
            {
                Global._ERR_Page("<><><>" + this["ForumUA_IDErr"]);
                return;
            }
            {
                // The group list must be bound before the selection loop below, which matches
                // stored IDs against AccessGID.Items.
                AccessGID.DataSource = kCache.Instance.searchView(kCache.cacheTable.cacheUserGroup, "", "", 0, 0);
                AccessGID.DataTextField = "UserTitle";
                AccessGID.DataValueField = "UserGroupID";
                AccessGID.DataBind();
            }
            {

                UploadExt.Text = String.Join("|", FC.ForumUploadType);
                AuditMode.SelectedValue = FC.ForumAuditMode.ToString();
            }
            {
                string[] tmp = FC.ForumAccessUserGID;
                // For each stored group ID, the first list item with an equal value is selected.
                // IDs with no matching item are skipped.
                for (int i = 0; i < tmp.Length; ++i)
                {
                    string val = tmp[i];
                    foreach (ListItem li in AccessGID.Items)
                    {
                        if(li.Value == val)			// User had selected this item
                        {
                            li.Selected = true;
                            break;
                        }
                    }
                }
            }
            {
                AccessUID.Text = String.Join("|", FC.ForumAccessUserName);
            }

            {
                AccessIsUA.SelectedValue = FC.ForumAccessIsUA ? "1" : "0";
            }

            {
                // When the stored time is empty, both lists get the default value. Otherwise the
                // string is split on '|', so "8|22" gives AccessTimeL "8" and AccessTimeR "22".
                string[] time = { "99999", "99999" };
                if (FC.ForumAccessTime != "")
                {
                    time = FC.ForumAccessTime.Split('|');
                }
                AccessTimeL.SelectedValue = time[0];
                AccessTimeR.SelectedValue = time[1];
            }
            {
                AllowViewThread.SelectedValue = FC.ForumAllowViewThread ? "1" : "0";
            }
            {
                AllowPostThread.SelectedValue = FC.ForumAllowPostThread ? "1" : "0";
            }
            {
                AllowPostReplay.SelectedValue = FC.ForumAllowPostReplay ? "1" : "0";
            }
            {
                AllowPostVote.SelectedValue = FC.ForumAllowPostVote ? "1" : "0";
            }
            // Shows or hides the panel to match the AccessIsUA value just loaded.
            ViewUAPanelShowOrHidden();
        }
        private void Submit_Click(object sender, EventArgs e)
        {
            // Joins the selected group IDs with '|' and then trims the trailing separator. For
            // example, if items 1 and 3 are selected, "1|3|" becomes "1|3". If nothing is
            // selected, the string stays empty.
            string gids = "";
            foreach (ListItem li in AccessGID.Items)
            {
                if(li.Selected == true)
                {
                    gids += li.Value + "|";
                }
            }
            if(gids.Length > 0)
            {
                gids = gids.Substring(0, gids.Length - 1);
            }
            // The fields are written in this order: time pair, view, post thread, reply, vote,
            // upload extensions, group IDs, audit mode, user names, AccessIsUA. Commas are removed
            // from the two free-text fields so they cannot add extra fields.
            string dataUA = AccessTimeL.SelectedValue + "|" + AccessTimeR.SelectedValue + ","
                    + AllowViewThread.SelectedValue + ","
                    + AllowPostThread.SelectedValue + ","
                    + AllowPostReplay.SelectedValue + ","
                    + AllowPostVote.SelectedValue + ","
                    + UploadExt.Text.Trim().Replace(",", "") + ","
                    + gids + ","
                    + AuditMode.SelectedValue + ","
                    + AccessUID.Text.Replace(",", "") + ","
                    + AccessIsUA.SelectedValue;
            Sql sql = SqlProvider.createInstance();
            object[][] param = new object[2][];
            param[0] = new object[3] { "@UA", (int)SqlType.NText, dataUA };
            param[1] = new object[3] { "@BoardID", (int)SqlType.Int, FC.ForumID };
            // If the update affects no row, the error page is shown and the cache is left
            // unchanged.
            if (sql.query_none("UPDATE torralin_Board SET UA=@UA WHERE BoardID=@BoardID", param, "ixdavan_A_ForumUAUpdate") <= 0)
            {
                Global._ERR_Page("<><><>" + this["ForumUA_UpdateErr"]);
                return;
            }
            param = new object[1][];
            // Writes the same string into the cached board row so the cache matches the saved
            // column.
            param[0] = new object[3] { "UA", dataUA, kCache.columnType.String };
            kCache.Instance.updateRow(kCache.cacheTable.cacheBoard, "",
                    "", param, true, FC.ForumID);

            JsInfo(this["jsInfo"].Replace("{0}", FC.ForumTitle));

        }

        private void AccessIsUA_SelectedIndexChanged(object sender, EventArgs e)
        {
            ViewUAPanelShowOrHidden();
        }

        private void ViewUAPanelShowOrHidden()
        {
            // The panel is hidden only for "0". Any other value shows it.
            if (AccessIsUA.SelectedValue == "0")
            {
                AccessUAPanel.Visible = false;
            }
            else
            {
                AccessUAPanel.Visible = true;
            }
        }
    }
}
