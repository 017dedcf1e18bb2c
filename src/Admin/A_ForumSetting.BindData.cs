namespace ixdavan.Admin {

	public partial class A_ForumSetting {
		/// <summary>
		/// 首次加载时用当前论坛设置填充表单(与Submit_Click写入的顺序相反)
		/// </summary>
		private void BindData() {
			// Each control reads a fixed slot of Const_String or Const_Int; Submit_Click packs
			// these same controls back into the config fields.
			ixdavan.Utility.Config cfg = ixdavan.Utility.Config.Instance;
			string[] s;

			//论坛信息 Forum_Info
			Logo.Text = cfg.Const_String[1];
			Link_Logo.Text = cfg.Const_String[2];
			Name.Text = cfg.Const_String[3];
			Mail.Text = cfg.Const_String[13];

			//论坛设置 Forum_Settings
			Session_Timeout.Text = cfg.Const_Int[3].ToString();
			Active_Online.Text = cfg.Const_Int[10].ToString();
			Uploadface_Size.Text = cfg.Const_Int[9].ToString();
			Forum_Num.Text = cfg.Const_Int[4].ToString();
			User_Num.Text = cfg.Const_Int[5].ToString();
			Vote_Num.Text = cfg.Const_Int[6].ToString();
			Query_Num.Text = cfg.Const_Int[7].ToString();
			View_Num.Text = cfg.Const_Int[8].ToString();
			Smtp.Text = cfg.Const_String[9];
			// Const_String[14] must hold two values joined by '|', start then end; without a '|'
			// reading s[1] throws IndexOutOfRangeException.
			s = cfg.Const_String[14].Split('|');
			// Each SelectedValue assigned here must match an item of its list, or the DropDownList
			// throws.
			Reg_Start.SelectedValue = s[0];
			Reg_End.SelectedValue = s[1];
			ForumIsClose.SelectedValue = cfg.Const_Int[24].ToString();
			BBS_Table.SelectedValue = cfg.Const_String[24];
			TimeSpan.SelectedValue = cfg.Const_Int[20].ToString();
			Hot_Num.Text = cfg.Const_Int[21].ToString();
			// Three '|' parts: add setting, picture, location.
			s = cfg.Const_String[33].Split('|');
			WM_Add.SelectedValue = s[0];
			WM_Pic.Text = s[1];
			WM_Location.SelectedValue = s[2];
			ShowIPLocation.SelectedValue = cfg.Const_Int[18].ToString();
			Reg_EmailActive.SelectedValue = cfg.Const_Int[22].ToString();
			LostPass_EmailActive.SelectedValue = cfg.Const_Int[23].ToString();
			// Two '|' parts: download setting and the no-domain text.
			s = cfg.Const_String[12].Split('|');
			DownIMG_Down.SelectedValue = s[0];
			DownIMG_NoDomain.Text = s[1];
			SqlDebug.SelectedValue = cfg.Const_Int[25].ToString();
			// Example: 51200 in Const_Int[0] is shown as 50.
			DownAtt_SpeedLimit.Text = (cfg.Const_Int[0] / 1024).ToString();	//Config.cs读入时已乘1024
			UserRegMail.SelectedValue = cfg.Const_Int[28].ToString();
			UserRegSms.SelectedValue = cfg.Const_Int[29].ToString();
			UserUpdateMail.SelectedValue = cfg.Const_Int[30].ToString();
			UserUpdateSms.SelectedValue = cfg.Const_Int[31].ToString();
			ReplyMail.SelectedValue = cfg.Const_Int[32].ToString();
			ReplySms.SelectedValue = cfg.Const_Int[33].ToString();

			//论坛目录 Forum_Folders
			Upload_Folder.Text = cfg.Const_String[7];
			Uploadface_Folder.Text = cfg.Const_String[8];
			Emot_Folder.Text = cfg.Const_String[15];
			Ext_Folder.Text = cfg.Const_String[32];
			Face_Folder.Text = cfg.Const_String[39];
			INC_Folder.Text = cfg.Const_String[40];
			PIC_Folder.Text = cfg.Const_String[41];

			//论坛广告
			Forum_AD_1.Text = cfg.Const_String[17];
			Forum_AD_2.Text = cfg.Const_String[18];
			Forum_AD_3.Text = cfg.Const_String[19];
			Forum_AD_4.Text = cfg.Const_String[20];
			Forum_AD_5.Text = cfg.Const_String[21];

			//最高发帖、最高在线、安装日期
			Maxpost_Date.Text = cfg.Const_String[5];
			Maxpost_Num.Text = cfg.Const_Int[1].ToString();
			Maxonline_Date.Text = cfg.Const_String[6];
			Maxonline_Num.Text = cfg.Const_Int[2].ToString();
			Install_Date.Text = cfg.Const_String[25];

			//论坛统计
			Forum_PostNum.Text = cfg.Const_Int[11].ToString();
			Forum_ThreadNum.Text = cfg.Const_Int[12].ToString();
			Forum_UserNum.Text = cfg.Const_Int[16].ToString();
			Forum_UploadNum.Text = cfg.Const_Int[13].ToString();
			Forum_TodayNum.Text = cfg.Const_Int[14].ToString();
			Forum_YesterdayNum.Text = cfg.Const_Int[15].ToString();
			Forum_NewUser.Text = cfg.Const_String[28];
			Forum_FavNum.Text = cfg.Const_Int[17].ToString();
			Forum_TopNum.Text = cfg.Const_Int[19].ToString();

			//默认风格与后台风格
			Default_Skin.DataSource = ixdavan.Utility.kSkin.Skin;
			Default_Skin.DataTextField = "Info";
			Default_Skin.DataValueField = "Name";
			Default_Skin.DataBind();
			// SelectedValue is set after DataBind, so the stored skin name must be one of the
			// bound names or the DropDownList throws.
			Default_Skin.SelectedValue = cfg.Const_String[11];
			Admin_Skin.DataSource = ixdavan.Utility.kSkin.Skin;
			Admin_Skin.DataTextField = "Info";
			Admin_Skin.DataValueField = "Name";
			Admin_Skin.DataBind();
			Admin_Skin.SelectedValue = cfg.Const_String[30];
		}
	}

}
