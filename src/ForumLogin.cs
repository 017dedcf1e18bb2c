/*
 * Handles the login form post. The Submit click runs three steps in order: CheckFields validates
 * the input, checkUserLogin checks the credentials, and LoginSucess saves the login and shows a
 * success page. Each check collects its messages, each led by "<><><>", and passes them to
 * Global._ERR_Page when any exist. The three steps share the form controls and one Sql instance.
 */
namespace ixdavan {
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
  using ixdavan.BaseClasses;
  using ixdavan.Utility;
  using ixdavan.Components;
	/// <summary>
	///ForumLogin 的摘要描述
	/// </summary>
  public class ForumLogin:BASE {
    protected System.Web.UI.WebControls.TextBox Login_User = new TextBox();
    protected System.Web.UI.WebControls.TextBox Login_Pass = new TextBox();
    protected System.Web.UI.WebControls.TextBox VerifyNum = new TextBox();

    protected System.Web.UI.WebControls.Button Login_Submit = new Button();
    private Sql sql=SqlProvider.createInstance(); 
    protected System.Web.UI.WebControls.DropDownList CookieDate=new DropDownList();
    protected System.Web.UI.WebControls.DropDownList UserHide= new DropDownList();
    protected System.Web.UI.WebControls.Literal UrlReferrer=new Literal();

    protected override void OnInit(EventArgs e) {
      base.OnInit(e);
      Login_Submit.Click += new EventHandler(Login_Submit_Click);
    }
   
    private void Login_Submit_Click(object sender, System.EventArgs e) {
      CheckFields();
      checkUserLogin();
      LoginSucess();
    }
    private void checkUserLogin() {
      string ERR_Text = "";
      // User name and password are trimmed and passed through QueryFilter before checking. Codes
      // 0, 2, 3 and 4 each add one message; 1 and any unlisted code add none.
      switch (Global.ChkLogin(Global.QueryFilter(Login_User.Text.Trim() , false) , Global.QueryFilter(Login_Pass.Text.Trim() , false) , sql)) {
        case 0:
          //帳號密碼錯誤
          ERR_Text = ERR_Text + "<><><>" + this["LoginErr_Err"] ;
          break;
        // Code 1 is a successful match.
        case 1:
          break;
        case 2:
          //帳號被封鎖處分者
          ERR_Text = ERR_Text +"<><><>"+ this["LoginErr_Lock"] ;
          break;
        case 3:
          ERR_Text = ERR_Text +"<><><>" + this["LoginErr_UnAllowed"];
          break;
        case 4:
          //帳號尚未通過Email認証
          ERR_Text = ERR_Text +"<><><>" +this["LoginErr_Active"];
          break;
      }
      if (ERR_Text.Length > 0) {Global._ERR_Page ( ERR_Text );}
    }
  
    private void CheckFields() {
      string ERR_Text = "";
      if (Login_User.Text.Trim().Length==0 )		//驗證 姓名 是否為空
        ERR_Text = ERR_Text + "<><><>" + this["UserName_NullErr"];
      if (Login_Pass.Text.Trim().Length==0 )		//驗証密碼 是否為空
      {
        ERR_Text = ERR_Text +"<><><>" + this["UserPass_NullErr"];
      }
      // The code is checked only while its box is visible. The session value is cleared afterwards
      // whether or not it matched, so each code serves one attempt. For example, session "4821"
      // and input " 4821 " match after trimming.
      if(VerifyNum.Visible == true) {
        if(kSession.getValue(kSession.cacheSession.VCode) == null) {
          ERR_Text = ERR_Text + "<><><>" + this["VerifyNum_EqualErr"];
        } else {
          if(VerifyNum.Text.Trim() !=
            kSession.getValue(kSession.cacheSession.VCode).ToString()) {
            ERR_Text = ERR_Text + "<><><>" + this["VerifyNum_EqualErr"];
          }
        }
        kSession.setValue(kSession.cacheSession.VCode , null);
      }
      if (ERR_Text.Length>0) Global._ERR_Page(ERR_Text);
    }

    private void LoginSucess() {
      string szData="";
      // SaveData receives the untrimmed text, while the checks above used trimmed text. Both
      // drop-down values go through Convert.ToInt32, which throws on non-numeric input.
      Global.SaveData(
        Login_User.Text , 
        Login_Pass.Text , Convert.ToInt32(CookieDate.SelectedValue), Convert.ToInt32(UserHide.SelectedValue), sql , true );
      // The refresh meta tag sends the browser to the attribute-encoded referrer after 2 seconds.
      szData=this["LoginSucess_Body"] + "<meta http-equiv=\"refresh\" content=\"2; URL=" + HttpUtility.HtmlAttributeEncode(UrlReferrer.Text) + "\">";
      // The parts are: title with {0} replaced by Const_String[3], separator, body with redirect,
      // separator, and the referrer line with the HTML-encoded referrer.
      string[] args=new string[5];       
       args[0]=this["LoginSucess_Title"].Replace("{0}" , Config.Instance.Const_String[3]);
       args[1]="<><><>";
       args[2]=szData;   
       args[3]="<><><>";
       args[4]=this["LoginSucess_UrlReferrerBody"].Replace("{0}" , HttpUtility.HtmlEncode(UrlReferrer.Text));
      Global._INFO_Page(string.Concat(args))    ;
    }
}
}
