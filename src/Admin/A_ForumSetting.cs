/*
 * An admin page that reads forum configuration from its controls and writes it back to the config
 * table with one parameterized UPDATE. OnInit attaches the Submit handler and calls BindData only
 * on the first request. Submit_Click packs many controls into a few columns, using "|||" between
 * fields and "|" between the parts of a field. On success it also changes the in-memory skin row
 * and Config's Const_String slots, then reloads forum settings. On failure it shows the error page
 * and returns before any in-memory change.
 */
#region Using directives

#endregion

namespace ixdavan.Admin {

	public partial class A_ForumSetting : ixdavan.BaseClasses.A_BASE {
		/// <summary>
		/// Each page instance creates its own Sql object; Submit_Click is the only code here that
		/// uses it.
		/// </summary>
		private ixdavan.Utility.Sql Db = ixdavan.Utility.SqlProvider.createInstance();
		protected System.Web.UI.WebControls.Button Submit = new System.Web.UI.WebControls.Button();
		protected System.Web.UI.WebControls.TextBox Name = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Logo = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Link_Logo = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Mail = new System.Web.UI.WebControls.TextBox();
		/// <summary>
		/// The selected value is parsed with int.Parse and stored as one field of Forum_Settings.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList ForumIsClose = new System.Web.UI.WebControls.DropDownList();

		/// <summary>
		/// Each of these numeric boxes goes through int.Parse on save, so empty or non-numeric text
		/// throws FormatException before the UPDATE runs.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox Session_Timeout = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Active_Online = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Uploadface_Size = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_Num = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox User_Num = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Vote_Num = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Query_Num = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox View_Num = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Smtp = new System.Web.UI.WebControls.TextBox();
		/// <summary>
		/// Reg_Start and Reg_End are stored as a single field joined by one "|", for example "1|3".
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList Reg_Start = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.DropDownList Reg_End = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.DropDownList Default_Skin = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.DropDownList Admin_Skin = new System.Web.UI.WebControls.DropDownList();
		/// <summary>
		/// Its SelectedValue is stored as it is, without parsing.
		/// </summary>
		protected ForumTableList BBS_Table = new ForumTableList();
		protected System.Web.UI.WebControls.TextBox Hot_Num = new System.Web.UI.WebControls.TextBox();
		/// <summary>
		/// This is parsed with float.Parse, so a fractional value such as "0.5" is kept. Inside
		/// this class the name hides System.TimeSpan.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList TimeSpan = new System.Web.UI.WebControls.DropDownList();
		/// <summary>
		/// WM_Add, WM_Pic and WM_Location make one field in that order, for example "1|wm.gif|2".
		/// WM_Pic is written unparsed.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList WM_Add = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.DropDownList WM_Location = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.TextBox WM_Pic = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.DropDownList ShowIPLocation = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.DropDownList Reg_EmailActive = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.DropDownList LostPass_EmailActive = new System.Web.UI.WebControls.DropDownList();
		/// <summary>
		/// DownIMG_Down and DownIMG_NoDomain are joined by "|". An empty NoDomain is written as a
		/// single space, so that part is never blank.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList DownIMG_Down = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.TextBox DownIMG_NoDomain = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.DropDownList SqlDebug = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.TextBox DownAtt_SpeedLimit = new System.Web.UI.WebControls.TextBox();
		/// <summary>
		/// These six values are stored unparsed as the last six fields of Forum_Settings.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList UserRegMail = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.DropDownList UserRegSms = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.DropDownList UserUpdateMail = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.DropDownList UserUpdateSms = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.DropDownList ReplyMail = new System.Web.UI.WebControls.DropDownList();
		protected System.Web.UI.WebControls.DropDownList ReplySms = new System.Web.UI.WebControls.DropDownList();
		/// <summary>
		/// The folder fields are saved in the order Upload, Uploadface, Emot, Ext, Face, INC, PIC,
		/// which differs from the order they are declared in here.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox Upload_Folder = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Uploadface_Folder = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Ext_Folder = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Face_Folder = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox INC_Folder = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox PIC_Folder = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Emot_Folder = new System.Web.UI.WebControls.TextBox();
		/// <summary>
		/// Each ad box goes into its own NText column and does not share a packed string.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox Forum_AD_1 = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_AD_2 = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_AD_3 = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_AD_4 = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_AD_5 = new System.Web.UI.WebControls.TextBox();
		/// <summary>
		/// These date and count boxes are passed as trimmed strings, tagged DateTime, Int or
		/// NVarChar. Conversion to those types happens past this page.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox Install_Date = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Maxpost_Date = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Maxpost_Num = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Maxonline_Date = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Maxonline_Num = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_PostNum = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_ThreadNum = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_UserNum = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_UploadNum = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_TodayNum = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_YesterdayNum = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_NewUser = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_FavNum = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox Forum_TopNum = new System.Web.UI.WebControls.TextBox();
		/// <summary>
		/// Base initialization runs before the click handler is attached and the controls are
		/// bound.
		/// </summary>
		protected override void OnInit(System.EventArgs e) {
			base.OnInit(e);
			// The handler is attached on every request, so the Submit click on a postback reaches
			// Submit_Click.
			this.Submit.Click += new System.EventHandler(Submit_Click);
			// BindData runs only on the first request. On postbacks the controls keep the
			// submitted values for Submit_Click to read.
			if (!this.Page.IsPostBack) {
				this.BindData();
			}
		}
		/// <summary>
		/// Every parse happens while sqlInfo is being built. A single bad number aborts the handler
		/// before the database is touched, and Submit_Click does not catch the exception.
		/// </summary>
		private void Submit_Click(object sender, System.EventArgs e) {
			// The UPDATE has no WHERE clause, so it writes every row of torralin_Config.
			string str = "UPDATE torralin_Config SET Forum_Info=@Forum_Info,Forum_Settings=@Forum_Settings,Forum_Folders=@Forum_Folders,Forum_Ad_1=@Forum_Ad_1,Forum_Ad_2=@Forum_Ad_2,Forum_Ad_3=@Forum_Ad_3,Forum_Ad_4=@Forum_Ad_4,Forum_Ad_5=@Forum_Ad_5,Maxpost_Date=@Maxpost_Date,Maxpost_Num=@Maxpost_Num,Maxonline_Date=@Maxonline_Date,Maxonline_Num=@Maxonline_Num,Install_Date=@Install_Date,Forum_PostNum=@Forum_PostNum,Forum_ThreadNum=@Forum_ThreadNum,Forum_UserNum=@Forum_UserNum,Forum_UploadNum=@Forum_UploadNum,Forum_TodayNum=@Forum_TodayNum,Forum_YesterdayNum=@Forum_YesterdayNum,Forum_NewUser=@Forum_NewUser,Forum_FavNum=@Forum_FavNum,Forum_TopNum=@Forum_TopNum";
			// Each entry is {parameter name, SqlType cast to int, value}. Forum_Settings is built
			// in a fixed field order that the code reading it must match. That order is
			// Session_Timeout, Active_Online, Uploadface_Size, Forum_Num, User_Num, Vote_Num,
			// Query_Num, View_Num, Smtp, Reg_Start|Reg_End, ForumIsClose, BBS_Table, TimeSpan,
			// Hot_Num, the WM triple, ShowIPLocation, Reg_EmailActive, LostPass_EmailActive, the
			// DownIMG pair, SqlDebug, Const_String[0], Const_String[42], DownAtt_SpeedLimit and
			// the six notification values. Const_String[0] and [42] are copied from the current
			// config, so those two fields keep their values on each save.
			object[][] sqlInfo = new object[][]{
					new object[]{"@Forum_Info", (int)ixdavan.Utility.SqlType.NVarChar, Logo.Text.Trim() + "|||" + Link_Logo.Text.Trim() + "|||" + Name.Text.Trim() + "|||" + Mail.Text.Trim()}, 
					new object[]{"@Forum_Settings", (int)ixdavan.Utility.SqlType.NText, int.Parse(Session_Timeout.Text.Trim()) + "|||" + int.Parse(Active_Online.Text.Trim()) + "|||" + int.Parse(Uploadface_Size.Text.Trim()) + "|||" + int.Parse(Forum_Num.Text.Trim()) + "|||" + int.Parse(User_Num.Text.Trim()) + "|||" + int.Parse(Vote_Num.Text.Trim()) + "|||" + int.Parse(Query_Num.Text.Trim()) + "|||" + int.Parse(View_Num.Text.Trim()) + "|||" + Smtp.Text.Trim() + "|||" + int.Parse(Reg_Start.SelectedValue) + "|" + int.Parse(Reg_End.SelectedValue) + "|||" + int.Parse(ForumIsClose.SelectedValue) + "|||" + BBS_Table.SelectedValue + "|||" + float.Parse(TimeSpan.SelectedValue) + "|||" + int.Parse(Hot_Num.Text.Trim()) + "|||" + int.Parse(WM_Add.SelectedValue) + "|" + WM_Pic.Text.Trim() + "|" + int.Parse(WM_Location.SelectedValue) + "|||" + int.Parse(ShowIPLocation.SelectedValue) + "|||" + int.Parse(Reg_EmailActive.SelectedValue) + "|||" + int.Parse(LostPass_EmailActive.SelectedValue) + "|||" + int.Parse(DownIMG_Down.SelectedValue) + "|" + (DownIMG_NoDomain.Text.Trim().Length > 0 ? DownIMG_NoDomain.Text.Trim() : " ") + "|||" + int.Parse(SqlDebug.SelectedValue) + "|||" + ixdavan.Utility.Config.Instance.Const_String[0] + "|||" + ixdavan.Utility.Config.Instance.Const_String[42] + "|||" + int.Parse(DownAtt_SpeedLimit.Text.Trim()) + "|||" + UserRegMail.SelectedValue + "|||" + UserRegSms.SelectedValue + "|||" + UserUpdateMail.SelectedValue + "|||" + UserUpdateSms.SelectedValue + "|||" + ReplyMail.SelectedValue + "|||" + ReplySms.SelectedValue}, 
					new object[]{"@Forum_Folders", (int)ixdavan.Utility.SqlType.NVarChar, Upload_Folder.Text.Trim() + "|||" + Uploadface_Folder.Text.Trim() + "|||" + Emot_Folder.Text.Trim() + "|||" + Ext_Folder.Text.Trim() + "|||" + Face_Folder.Text.Trim() + "|||" + INC_Folder.Text.Trim() + "|||" + PIC_Folder.Text.Trim()}, 
					new object[]{"@Forum_Ad_1", (int)ixdavan.Utility.SqlType.NText, Forum_AD_1.Text.Trim()}, 
					new object[]{"@Forum_Ad_2", (int)ixdavan.Utility.SqlType.NText, Forum_AD_2.Text.Trim()}, 
					new object[]{"@Forum_Ad_3", (int)ixdavan.Utility.SqlType.NText, Forum_AD_3.Text.Trim()}, 
					new object[]{"@Forum_Ad_4", (int)ixdavan.Utility.SqlType.NText, Forum_AD_4.Text.Trim()}, 
					new object[]{"@Forum_Ad_5", (int)ixdavan.Utility.SqlType.NText, Forum_AD_5.Text.Trim()}, 
					new object[]{"@Maxpost_Date", (int)ixdavan.Utility.SqlType.DateTime, Maxpost_Date.Text.Trim()}, 
					new object[]{"@Maxpost_Num", (int)ixdavan.Utility.SqlType.Int, Maxpost_Num.Text.Trim()}, 
					new object[]{"@Maxonline_Date", (int)ixdavan.Utility.SqlType.DateTime, Maxonline_Date.Text.Trim()}, 
					new object[]{"@Maxonline_Num", (int)ixdavan.Utility.SqlType.Int, Maxonline_Num.Text.Trim()}, 
					new object[]{"@Install_Date", (int)ixdavan.Utility.SqlType.DateTime, Install_Date.Text.Trim()}, 
					new object[]{"@Forum_PostNum", (int)ixdavan.Utility.SqlType.Int, Forum_PostNum.Text.Trim()}, 
					new object[]{"@Forum_ThreadNum", (int)ixdavan.Utility.SqlType.Int, Forum_ThreadNum.Text.Trim()}, 
					new object[]{"@Forum_UserNum", (int)ixdavan.Utility.SqlType.Int, Forum_UserNum.Text.Trim()}, 
					new object[]{"@Forum_UploadNum", (int)ixdavan.Utility.SqlType.Int, Forum_UploadNum.Text.Trim()}, 
					new object[]{"@Forum_TodayNum", (int)ixdavan.Utility.SqlType.Int, Forum_TodayNum.Text.Trim()}, 
					new object[]{"@Forum_YesterdayNum", (int)ixdavan.Utility.SqlType.Int, Forum_YesterdayNum.Text.Trim()}, 
					new object[]{"@Forum_NewUser", (int)ixdavan.Utility.SqlType.NVarChar, Forum_NewUser.Text.Trim()}, 
					new object[]{"@Forum_FavNum", (int)ixdavan.Utility.SqlType.Int, Forum_FavNum.Text.Trim()}, 
					new object[]{"@Forum_TopNum", (int)ixdavan.Utility.SqlType.Int, Forum_TopNum.Text.Trim()}
				};
			// A result of zero or less counts as failure. The localized message is shown and the
			// method returns, so the skin row and Const_String keep their old values.
			if (this.Db.query_none(str, sqlInfo, "ixdavan_A_ConfigUpdate") <= 0) {
				ixdavan.Utility.Global._ERR_Page("<><><>" + this["ForumSetting_UpdateErr"]);
				return;
			}
			// Only the first row of the skins table is changed. Both columns are set before
			// resetXml is called.
			System.Data.DataRow r = ixdavan.Utility.kSkin.Skins.Rows[0];
			r["DefaultSkin"] = Default_Skin.SelectedValue;
			r["AdminSkin"] = Admin_Skin.SelectedValue;
			ixdavan.Utility.kSkin.resetXml();
			// Slots 11 and 30 receive the same skin values as the skin row. They are set before
			// LoadForumSetting runs.
			ixdavan.Utility.Config.Instance.Const_String[11] = Default_Skin.SelectedValue;
			ixdavan.Utility.Config.Instance.Const_String[30] = Admin_Skin.SelectedValue;
			ixdavan.Utility.Config.Instance.LoadForumSetting();
			// The localized "jsInfo" message is passed to JsInfo only after the update and the
			// in-memory changes have all finished.
			this.JsInfo(this["jsInfo"]);
		}
	}

}
