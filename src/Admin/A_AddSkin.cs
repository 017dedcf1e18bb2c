/*
 * Handles the admin form that registers a new skin. Submit_Click first runs DataValid on the name,
 * info, path and culture text. It then passes these, together with the two dropdown selections, to
 * kSkin.addSkin. Success is reported through JsInfo with the skin name, and any exception is shown
 * as Skin_AddErr.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using ixdavan.BaseClasses;
using ixdavan.Utility;

namespace ixdavan.Admin
{
    public class A_AddSkin : A_BASE
    {
        protected TextBox Skin_Name = new TextBox();

        protected TextBox Skin_Info = new TextBox();

        protected TextBox Skin_Path = new TextBox();

        protected TextBox Skin_CultureInfo = new TextBox();

        protected DropDownList Skin_IsAdmin = new DropDownList();

        protected DropDownList Skin_IsUrlReWrite = new DropDownList();

        protected Button Submit = new Button();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Submit.Click += new EventHandler(this.Submit_Click);
        }

        /// <summary>
        /// All four text fields are required. The messages for every empty field are joined with
        /// the "&lt;&gt;&lt;&gt;&lt;&gt;" separator and sent to Global._ERR_Page together.
        /// </summary>
        private void DataValid()
        {
            string msgbox = "";

            if (this.Skin_Name.Text.Trim().Length == 0)
            {
                msgbox = msgbox + "<><><>" + this["Name_NullErr"];
            }

            if (this.Skin_Info.Text.Trim().Length == 0)
            {
                msgbox = msgbox + "<><><>" + this["Info_NullErr"];
            }

            if (this.Skin_Path.Text.Trim().Length == 0)
            {
                msgbox = msgbox + "<><><>" + this["Path_NullErr"];
            }

            if (this.Skin_CultureInfo.Text.Trim().Length == 0)
            {
                msgbox = msgbox + "<><><>" + this["CultureInfo_NullErr"];
            }

            if (msgbox.Length > 0)
            {
                Global._ERR_Page(msgbox);
            }
        }

        private void Submit_Click(object sender, EventArgs e)
        {
            this.DataValid();

            // The catch takes every exception type, so any failure while adding is reported with
            // the same general message, without its details.
            try
            {
                kSkin.addSkin(this.Skin_Name.Text.Trim(), this.Skin_Info.Text.Trim(), this.Skin_Path.Text.Trim(), string.Empty, this.Skin_IsAdmin.SelectedValue, this.Skin_CultureInfo.Text.Trim(), this.Skin_IsUrlReWrite.SelectedValue);

                this.JsInfo(this["jsInfo"].Replace("{0}", Skin_Name.Text.Trim()));
            }
            catch
            {
                Global._ERR_Page("<><><>" + this["Skin_AddErr"]);
            }
        }
    }
}
