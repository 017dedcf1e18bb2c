/*
 * Signs a forum user into the admin area with a second username and password. OnInit sends users
 * whose FC.UserIsAdmin is false to the error page. A Logout=1 request from a signed-in admin
 * clears the OnlineAdmin session flag, and an already signed-in admin is sent straight to the
 * redirect URL. On submit, Admin_Login_Chk validates the fields and verification code. The admin
 * credentials are then matched against torralin_Admin for the current forum user; a match sets
 * OnlineAdmin, stamps the last login time and IP, and redirects.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using ixdavan.Utility;
using ixdavan.BaseClasses;

namespace ixdavan.Admin
{
	/// <summary>
	///		A_Login 的摘要描述。
	/// </summary>
	public class A_Login : BASE
	{
        protected TextBox Admin_Login_User = new TextBox();
        protected TextBox Admin_Login_Pass = new TextBox();
        protected TextBox Admin_Login_VerifyNum = new TextBox();
        protected Button Admin_Login_Submit = new Button();
        protected Literal Admin_Login_RedirectURL = new Literal();
        /// <summary>
        /// One Sql instance per page, shared by the lookup and the follow-up update in the submit
        /// handler.
        /// </summary>
        private Sql sql = SqlProvider.createInstance();
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="e">参数</param>
        protected override void OnInit( EventArgs e )
        {
            base.OnInit( e );
            if ( !this.FC.UserIsAdmin )
            {
                Global._ERR_Page( "<><><>" + this[ "Admin_UAErr" ] );
            }
            bool isOnlineAdmin = Global.ChkOnlineAdmin();
            // Logout applies only to an admin who is currently signed in; otherwise the request
            // falls through to the normal login handling.
            if ( Request.QueryString[ "Logout" ] == "1" && isOnlineAdmin )
            {
                kSession.removeKey( kSession.cacheSession.OnlineAdmin );
                Global.RedirectPage( "?" );
            }
            if ( isOnlineAdmin )
            {
                // The redirect target is a template held in Admin_Login_RedirectURL: {0} becomes
                // Const_String[30] and {1} the _Skin query value. The submit handler builds the
                // same URL.
                Global.RedirectPage( this.Admin_Login_RedirectURL.Text.Replace( "{0}", ixdavan.Utility.Config.Instance.Const_String[ 30 ] ).Replace( "{1}", Request.QueryString["_Skin"] ) );
            }
            this.Admin_Login_Submit.Click += new EventHandler( this.Admin_Login_Submit_Click );
        }
        /// <summary>
        /// 检查登陆资料正确性
        /// </summary>
        private void Admin_Login_Chk()
        {
            string errMsg = "";
            if( this.Admin_Login_User.Text.Trim().Length == 0 )
            {
                errMsg += "<><><>" + this[ "AdminUser_NullErr" ];
            }
            if( this.Admin_Login_Pass.Text.Trim().Length == 0 )
            {
                errMsg += "<><><>" + this[ "AdminPass_NullErr" ];
            }
            // The code comparison runs only when the verification box is visible on the page.
            if ( this.Admin_Login_VerifyNum.Visible)
            {
                if ( ( kSession.getValue( kSession.cacheSession.VCode ) == null ) || ( this.Admin_Login_VerifyNum.Text.Trim() != kSession.getValue(kSession.cacheSession.VCode).ToString() ) )
                {
                    errMsg += "<><><>" + this[ "VerifyNum_EqualErr" ];
                }

                // The stored code is cleared whether or not it matched, so a code can be compared
                // only once; a later attempt finds null and fails until a new code is stored.
                kSession.setValue(kSession.cacheSession.VCode, null);
            }
            if ( errMsg.Length > 0 )
            {
                Global._ERR_Page( errMsg );
            }
        }
        private void Admin_Login_Submit_Click(Object Src, EventArgs E)
        {
            this.Admin_Login_Chk();

            object[][] sqlParams = new object[ 3 ][];

            // The row must match the session's U_UserName as well as the entered admin name, tying
            // each admin account to a forum user.
            sqlParams[ 0 ] = new Object[ 3 ] { "@UserName", (int)SqlType.NVarChar, kSession.getValue(kSession.cacheSession.U_UserName).ToString() };
            sqlParams[ 1 ] = new Object[ 3 ] { "@AdminUser", (int)SqlType.NVarChar, this.Admin_Login_User.Text.Trim() };
            // The password is compared as its MD5 hash in the hex string form FormsAuthentication
            // produces, so AdminPass values must be stored in that same form.
            sqlParams[ 2 ] = new Object[ 3 ] { "@AdminPass", (int)SqlType.NVarChar, FormsAuthentication.HashPasswordForStoringInConfigFile( this.Admin_Login_Pass.Text.Trim(), "md5" ) };
            string[] ary = this.sql.query_single(
                "SELECT AdminID FROM torralin_Admin WHERE UserName=@UserName AND AdminUser=@AdminUser AND AdminPass=@AdminPass"
                , sqlParams, "ixdavan_A_LoginUser" );

            // Any returned row counts as a match; its first column, AdminID, keys the update of
            // LastLogin and LastLoginIP.
            if (ary.Length > 0)
            {
                kSession.setValue(kSession.cacheSession.OnlineAdmin, true);
                sqlParams = new object[ 3 ][];
                sqlParams[ 0 ] = new Object[ 3 ] { "@LastLogin", (int)SqlType.DateTime, System.DateTime.Now.ToString() };
                sqlParams[ 1 ] = new Object[ 3 ] { "@LastLoginIP", (int)SqlType.NVarChar,   Global.UserIP() };
                sqlParams[ 2 ] = new Object[ 3 ] { "@AdminID", (int)SqlType.Int,            ary[0] };
                this.sql.query_none(
                        "UPDATE torralin_Admin SET LastLogin=@LastLogin,LastLoginIP=@LastLoginIP WHERE AdminID=@AdminID"
                        , sqlParams, "ixdavan_A_LoginUserUpdate" );
            }
            else
            {
                Global._ERR_Page("<><><>" + this["Admin_CheckErr"]);
            }
            // After the attempt, sends the user to the same templated URL that OnInit uses for an
            // already signed-in admin.
            Global.RedirectPage( this.Admin_Login_RedirectURL.Text.Replace( "{0}", ixdavan.Utility.Config.Instance.Const_String[ 30 ] ).Replace( "{1}", Request.QueryString["_Skin"] ) );
        }
    }
}
