/*
 * Adds an administrator account: Submit validates the form, inserts the name, an MD5 hash of the
 * password and the user name into the admin table, and then shows an alert naming the new admin.
 * A_BASE checks for an online admin during initialization.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ixdavan.Admin
{
	using ixdavan.Utility;
	using System.Web.Security;
	using ixdavan.BaseClasses;
	public class A_AddAdmin:A_BASE
	{		
		protected TextBox Admin_Name=new TextBox();
		protected TextBox Admin_Pass=new TextBox();
		protected TextBox Admin_Pass_Confirm=new TextBox();		
		protected TextBox Admin_UserName=new TextBox();
		protected Button Submit=new Button();		

		private Sql _db=SqlProvider.createInstance();

		override protected void OnInit(EventArgs e)
		{
			base.OnInit(e);

			Submit.Click+=new System.EventHandler(Submit_Click);
		}

		/// <summary>
		/// Gathers every failed rule into one string, each message behind the same marker, and
		/// calls Global._ERR_Page once if any rule failed. Passwords need 6 to 20 characters after
		/// trimming, and both entries must match.
		/// </summary>
		private void _CheckData()
		{
			string _info="";
			if (Admin_Name.Text.Trim().Length==0)
				_info+="<><><>"+this["AdminUser_NullErr"];
			if (this.Admin_UserName.Text.Trim().Length==0)
				_info+="<><><>"+this["UserName_NullErr"];
			if (Admin_Pass.Text.Trim().Length<6 || Admin_Pass.Text.Trim().Length>20)
				_info+="<><><>"+this["AdminPass_LenErr"];
			if (Admin_Pass_Confirm.Text.Trim().Length<6 || Admin_Pass_Confirm.Text.Trim().Length>20)
				_info+="<><><>"+this["AdminPassConfirm_LenErr"];
			if (Admin_Pass.Text.Trim()!=Admin_Pass_Confirm.Text.Trim())
				_info+="<><><>"+this["AdminPass_EqualErr"];
			if (_info.Length>0) Global._ERR_Page(_info);
		}
		private void Submit_Click(object sender, System.EventArgs e)
		{
			_CheckData();
			
			Object[][] SQLForUserList=new Object[3][];
			// Every path through the body ends in break, so it runs once and break acts as an
			// early exit.
			for(;;)
			{
				SQLForUserList[0]=new Object[3] {"@AdminUser",(int)SqlType.NVarChar,Admin_Name.Text.Trim()};
				// The confirm field is hashed; the equality check in _CheckData makes it the same
				// text as the password.
				SQLForUserList[1]=new Object[3] {"@AdminPass",(int)SqlType.NVarChar,FormsAuthentication.HashPasswordForStoringInConfigFile(Admin_Pass_Confirm.Text.Trim(),"md5")};
				SQLForUserList[2]=new Object[3] {"@UserName",(int)SqlType.NVarChar,Admin_UserName.Text.Trim()};
				if ( _db.query_none("INSERT INTO torralin_Admin(AdminUser,AdminPass,UserName) VALUES(@AdminUser,@AdminPass,@UserName)"
					,SQLForUserList
					,"ixdavan_A_AdminInsert")<=0)
				{
					Global._ERR_Page("<><><>"+this["Admin_AddErr"]);
					break;
				}
				JsInfo(this["jsInfo"].Replace("{0}",Admin_Name.Text.Trim()));
				break;
			}
		}
	}
}
