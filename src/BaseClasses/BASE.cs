/*
 * Base user controls: BASE resolves localized strings by control name and runs an access check at
 * init unless RemoveUA says true. A_BASE's check demands an online admin.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ixdavan.BaseClasses
{
	public class BASE : System.Web.UI.UserControl
	{
		protected ForumControl FC=new ForumControl();

		private string controlName;//当前控件		

		public string this[string key]
		{
			get
			{
				return Utility.kLang.Instance[controlName,key];
			}
		}
		
		protected Literal RemoveUA=new Literal();

		override  protected void OnInit(EventArgs e)
		{
			base.OnInit(e);
			
			// Uses the parent of the runtime type, so a control generated from A_AddAdmin looks up
			// its strings under A_AddAdmin.
			controlName=base.GetType().BaseType.Name;
			// Boolean.Parse throws on any text other than true or false.
			if (RemoveUA.Text.Length==0 || !Boolean.Parse(RemoveUA.Text))
				CheckUA();
		}

		protected virtual void CheckUA()
		{
		}

		protected void JsInfo(string info)
		{
			if (info.Trim().Length>0)
			{
				info=Utility.kCode.R_js.Replace(info,"${text}\\'");
				info=Utility.kCode.R_js1.Replace(info,"${left}\\\\${right}");
				// A lone trailing backslash is doubled so it cannot escape the closing quote of
				// alert('...').
				if (info.Substring(info.Length-1)=="\\" && info.Substring(info.Length-2,1)!="\\")
					info+="\\";
				this.Page.RegisterStartupScript("Info","\r\n"+"<script type=\"text/javascript\">\r\n"+"<!--\r\n"+"alert('"+info+"');\r\n"+"//-->\r\n"+"</script>\r\n");
			}
		}

		
	}
	public class A_BASE : BASE
	{
		protected override void CheckUA()
		{
			base.CheckUA ();
			if (FC.UserIsOnlineAdmin==false)
				Utility.Global._ERR_Page("<><><>"+Utility.kLang.Instance["A_BASE","A_UAErr"]);
		}
	}
}
