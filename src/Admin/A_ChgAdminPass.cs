/*
 * Admin page that changes the password of the administrator named in the session. CheckPwd
 * validates the three boxes first. Submit_Click then loads the stored hash and AdminID for that
 * user name, compares the MD5 hash of the old password with the stored value, and writes the hash
 * of the new password back by AdminID.
 */
using System;
using ixdavan.Utility;
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ixdavan.Admin
{
  public class A_ChgAdminPass : A_BASE
  {
    protected TextBox Admin_Pass_Old = new TextBox();
    protected TextBox Admin_Pass = new TextBox();
    protected TextBox Admin_Pass_Confirm = new TextBox();
    protected Button Submit = new Button();    
    
    /// <summary>
    /// A single query helper from SqlProvider is shared by the select and the update.
    /// </summary>
    private Sql query = SqlProvider.createInstance();

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      Submit.Click += new EventHandler(Submit_Click);
    }

    private void CheckPwd()
    {
      string info = "";

      // Each length is measured after trimming and must be 6 to 20 characters. For example, "
      // abc12  " trims to 5 and fails.
      if ( Admin_Pass_Old.Text.Trim().Length < 6 || Admin_Pass_Old.Text.Trim().Length > 20 ) 
        info = info + "<><><>" + this["AdminPassOld_LenErr"];
      if ( Admin_Pass.Text.Trim().Length < 6 || Admin_Pass.Text.Trim().Length > 20 ) 
        info = info + "<><><>" + this["AdminPassNew_LenErr"];
      if ( Admin_Pass_Confirm.Text.Trim().Length < 6 || Admin_Pass_Confirm.Text.Trim().Length > 20 ) 
        info = info + "<><><>" + this["AdminPassConfirm_LenErr"];
      if ( Admin_Pass.Text.Trim() != Admin_Pass_Confirm.Text.Trim() ) 
        info = info + "<><><>" + this["AdminPass_EqualErr"];
        
      // All failed checks are joined and reported together rather than one at a time.
      if ( info.Length>0 )
        Global._ERR_Page(info);
    }

    private void Submit_Click(object sender, EventArgs _e)
    {
      CheckPwd(); 

      object[][] para = new object[1][];
      // Each parameter is an array holding the name, the SqlType code as an int, and the value.
      para[0] = new object[] { "@UserName", (int)SqlType.NVarChar,
                               ixdavan.Utility.kSession.getValue(ixdavan.Utility.kSession.cacheSession.U_UserName).ToString() };
      
      string[] rt;
      
      rt = query.query_single("SELECT AdminPass,AdminID FROM torralin_Admin WHERE UserName=@UserName", 
                              para, "ixdavan_A_ChgAdminPass");
                              
      // rt[0] is the stored AdminPass and rt[1] the AdminID; an empty result means no such user.
      // HashPasswordForStoringInConfigFile returns uppercase hex, and the string compare is
      // case-sensitive, so the stored hash must be in that form.
      if ( !( rt.Length > 0 && rt[0] == System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(Admin_Pass_Old.Text.Trim(),"md5") ) )
      {
        Global._ERR_Page("<><><>" + this["AdminPassOld_WrongErr"]);
        return;
      }  
      
      para = new object[2][];
      // The confirmation box is hashed; CheckPwd has already required it to equal the new
      // password.
      para[0] = new object[] { "@AdminPass", (int)SqlType.NVarChar, System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(Admin_Pass_Confirm.Text.Trim(),"md5") };
      para[1] = new object[] { "@AdminID", (int)SqlType.Int, rt[1] };
      
      // The change counts as done only when at least one row was updated.
      if ( query.query_none("UPDATE torralin_Admin SET AdminPass=@AdminPass WHERE AdminID=@AdminID", 
                              para, "ixdavan_A_ChgAdminPassUpdate")>0 )
        JsInfo(this["jsInfo"]);
      else
        Global._ERR_Page("<><><>" + this["Admin_ChgPassErr"]);
    }
  }
}
