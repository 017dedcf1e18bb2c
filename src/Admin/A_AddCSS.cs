/*
 * Adds a stylesheet entry to a skin: on first load the skin list is bound from kSkin.Skin. Submit
 * validates the four fields and registers the CSS with kSkin. When the default option is "1", it
 * also rewrites the skin with this CSS as its default.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;

namespace ixdavan.Admin
{
	using ixdavan.BaseClasses;
	using ixdavan.Utility;
	public class A_AddCSS:A_BASE
	{		
		protected DropDownList Skin_Name=new DropDownList();
		protected TextBox CSS_Name=new TextBox();
		protected TextBox CSS_Info=new TextBox();
		protected TextBox CSS_Path=new TextBox();
		protected DropDownList CSS_IsDefault=new DropDownList();
		protected Button Submit=new Button();

		override protected void OnInit(EventArgs e)
		{
			base.OnInit (e);
			// Binding only on the first request keeps the user's selection from being reset on
			// postback.
			if (!Page.IsPostBack) _BindData();
			this.Submit.Click+=new System.EventHandler(this.Submit_Click);
		}

		private void _BindData()
		{
			Skin_Name.DataSource=kSkin.Skin;
			Skin_Name.DataTextField="Info";
			Skin_Name.DataValueField="Name";
			Skin_Name.DataBind();
		}
		private void _CheckData()
		{
			string _info="";
			if (Skin_Name.SelectedValue.Trim().Length==0) _info+="<><><>"+this["Skin_NullErr"];
			if (CSS_Name.Text.Trim().Length==0) _info+="<><><>"+this["Name_NullErr"];
			if (CSS_Info.Text.Trim().Length==0) _info+="<><><>"+this["Info_NullErr"];
			if (CSS_Path.Text.Trim().Length==0) _info+="<><><>"+this["Path_NullErr"];
			if (_info.Length>0)	Global._ERR_Page(_info);
		}
		

		private void Submit_Click(object sender, System.EventArgs e)
		{
			_CheckData();
			// Any exception from adding the CSS, setting the default or showing the alert is
			// reported as the single CSS_AddErr message.
			try
			{
				kSkin.addCSS(Skin_Name.SelectedValue,CSS_Name.Text.Trim(),CSS_Info.Text.Trim(),CSS_Path.Text.Trim());
				if (CSS_IsDefault.SelectedValue=="1")
				{
					// editSkin takes every skin field, so the current row is read and passed back
					// unchanged except for CSS.
					SkinConfiguration.SkinRow sr=kSkin.getSkin(Skin_Name.SelectedValue);
					sr.CSS=CSS_Name.Text.Trim();
					kSkin.editSkin(sr.Name,sr.Info,sr.Path,sr.CSS,sr.Visible,sr.CultureInfo,sr.IsUrlReWrite);
				}
				JsInfo(this["jsInfo"].Replace("{0}",CSS_Name.Text.Trim()));
			}
			catch{Global._ERR_Page("<><><>"+this["CSS_AddErr"]);}					
		}
	}
}
