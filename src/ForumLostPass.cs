/*
 * Runs a three-step lost-password flow on one page by showing one of three placeholders at a time.
 * Step one looks up the account by user name, stores the row in Session["LostPass_User"] and shows
 * the security question. Step two hashes the typed answer with MD5 and compares it with the stored
 * answer. Step three checks the new password and, depending on a configuration flag, either saves
 * its hash with a mailed activation code or writes it straight into UserPassword. Steps two and
 * three read the session array that step one saves, so the steps only work in order.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using ixdavan.Utility;
using ixdavan.BaseClasses;

namespace ixdavan {
    /// <summary>
    /// Page whose three panels share this instance's controls and SQL helper across postbacks.
    /// </summary>
    public class ForumLostPass : BASE {
        protected PlaceHolder Panel_1 = new PlaceHolder();
        protected TextBox Panel_1_UserName = new TextBox();
        protected TextBox Panel_1_VerifyNum = new TextBox();
        protected Button Panel_1_Submit = new Button();

        protected PlaceHolder Panel_2 = new PlaceHolder();
        protected Literal Panel_2_Question = new Literal();
        protected TextBox Panel_2_Answer = new TextBox();
        protected TextBox Panel_2_VerifyNum = new TextBox();
        protected Button Panel_2_Submit = new Button();

        protected PlaceHolder Panel_3 = new PlaceHolder();
        protected Literal Panel_3_Question = new Literal();
        protected Literal Panel_3_Answer = new Literal();
        protected TextBox Panel_3_UserPass = new TextBox();
        protected TextBox Panel_3_UserPassConfirm = new TextBox();
        protected Button Panel_3_Submit = new Button();

        protected Literal UserActiveMail = new Literal();

        /// <summary>
        /// One helper instance serves the lookup and both update statements.
        /// </summary>
        private Sql sql = SqlProvider.createInstance();

        /// <summary>
        /// Handlers are attached on every request so that a postback click reaches the matching
        /// step handler.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            Panel_1_Submit.Click += new EventHandler(Panel_1_Submit_Click);
            Panel_2_Submit.Click += new EventHandler(Panel_2_Submit_Click);
            Panel_3_Submit.Click += new EventHandler(Panel_3_Submit_Click);
        }

        #region

        /// <summary>
        /// Collects every step-one error into one string prefixed per message, then passes the
        /// whole string to the error page at once.
        /// </summary>
        private void FormVerifyPanel_1() {
            string strError = "";
            if (Panel_1_UserName.Text.Trim().Length == 0) {
                strError += "<><><>" + this["UserName_NullErr"];
            }
            if (this.Panel_1_VerifyNum.Visible) {
                // The null test comes first so ToString is never called on a missing code; the
                // short-circuit OR skips the comparison.
                if (kSession.getValue(kSession.cacheSession.VCode) == null || Panel_1_VerifyNum.Text.Trim() != kSession.getValue(kSession.cacheSession.VCode).ToString()) {
                    strError += "<><><>" + this["VerifyNum_EqualErr"];
                }
                // The stored code is cleared after every comparison, match or not, so the next
                // submission needs a fresh code.
                kSession.setValue(kSession.cacheSession.VCode, null);
            }
            if (strError.Length > 0) {
                Global._ERR_Page(strError);
            }
        }
        /// <summary>
        /// Builds a single parameter row of name, SQL type and filtered value for the user-name
        /// lookup.
        /// </summary>
        private void Panel_1_Submit_Click(object sender, EventArgs e) {
            FormVerifyPanel_1();

            object[][] objValues = new object[1][];

            objValues[0] = new object[3];
            objValues[0][0] = "@UserName";
            objValues[0][1] = (int)SqlType.NVarChar;
            objValues[0][2] = Global.QueryFilter(Panel_1_UserName.Text.Trim(), false);
            // The returned array is read by position in SELECT order: 0 UserID, 1 Question, 2
            // Answer, 3 UserEmail.
            string[] userInfo = sql.query_single("SELECT UserID,Question,Answer,UserEmail FROM torralin_User WHERE UserName=@UserName", objValues, "ixdavan_LPUser");
            // An empty array means no account matched the name.
            if (userInfo.Length > 0) {
                Panel_2_Question.Text = userInfo[1];
                // The whole row is kept in session because the later steps run on separate
                // postbacks and need the ID, answer and e-mail.
                Session["LostPass_User"] = userInfo;
                this.Panel_1.Visible = false;
                this.Panel_2.Visible = true;
            } else {
                Global._ERR_Page("<><><>" + this["Profile_NullErr"]);
            }
        }
        #endregion

        #region

        /// <summary>
        /// Same pattern as step one, but the missing-code and wrong-code cases are tested in
        /// separate branches that add the same message.
        /// </summary>
        private void FormVerifyPanel_2() {
            string strError = "";
            if (Panel_2_Answer.Text.Trim().Length == 0) {
                strError += "<><><>" + this["Answer_NullErr"];
            }
            
            if (this.Panel_2_VerifyNum.Visible) {
                if (kSession.getValue(kSession.cacheSession.VCode) == null) {
                    strError += "<><><>" + this["VerifyNum_EqualErr"];
                } else {
                    if (Panel_2_VerifyNum.Text.Trim() != kSession.getValue(kSession.cacheSession.VCode).ToString()) {
                        strError += "<><><>" + this["VerifyNum_EqualErr"];
                    }
                }
                kSession.setValue(kSession.cacheSession.VCode, null);
            }

            if (strError.Length > 0) {
                Global._ERR_Page(strError);
            }
        }
        /// <summary>
        /// Runs the step-two checks, then reads the row saved in step one.
        /// </summary>
        private void Panel_2_Submit_Click(object sender, EventArgs e) {
            FormVerifyPanel_2();
            string[] userInfo = (string[])Session["LostPass_User"];
            if (userInfo == null) Global._ERR_Page("<><><>" + this["Profile_NullErr"]);

            // The trimmed answer is hashed to an uppercase hex MD5 string and compared
            // case-sensitively, so the Answer column must hold the hash in that same form.
            if (userInfo[2] == FormsAuthentication.HashPasswordForStoringInConfigFile(Panel_2_Answer.Text.Trim(), "md5")) {
                this.Panel_2.Visible = false;
                this.Panel_3.Visible = true;
                Panel_3_Question.Text = userInfo[1];
                Panel_3_Answer.Text = userInfo[2];
            } else {
                Global._ERR_Page("<><><>" + this["Answer_EqualErr"]);
            }
        }
        #endregion

        #region
        /// <summary>
        /// Password rules: each box must be 6 to 20 characters after trimming, both must match
        /// exactly, and both values go through Global.FilterString.
        /// </summary>
        private void FormVerifyPanel_3() {
            string strError = "";
            // Each row pairs a typed value with the message to use for it; FilterString's result
            // becomes the starting error text.
            string[][] strArrUnAllowedPassword = new string[2][];
            strArrUnAllowedPassword[0] = new string[2];
            strArrUnAllowedPassword[0][0] = this.Panel_3_UserPassConfirm.Text.Trim();
            strArrUnAllowedPassword[0][1] = this["UserPassConfirm_UnAllowedErr"];
            strArrUnAllowedPassword[1] = new string[2];
            strArrUnAllowedPassword[1][0] = this.Panel_3_UserPass.Text.Trim();
            strArrUnAllowedPassword[1][1] = this["UserPass_UnAllowedErr"];
            strError = Global.FilterString(strArrUnAllowedPassword);

            // Example: "abc12" has length 5 and fails, and a 21-character value also fails; both
            // give the same length message.
            if (Panel_3_UserPass.Text.Trim().Length < 6) {
                strError += "<><><>" + this["UserPass_LenErr"];
            } else if (Panel_3_UserPass.Text.Trim().Length > 20) {
                strError += "<><><>" + this["UserPass_LenErr"];
            }
            if (Panel_3_UserPassConfirm.Text.Trim().Length < 6) {
                strError += "<><><>" + this["UserPassConfirm_LenErr"];
            } else if (Panel_3_UserPassConfirm.Text.Trim().Length > 20) {
                strError += "<><><>" + this["UserPassConfirm_LenErr"];
            }
            // Filter and length errors are reported before the equality test runs.
            if (strError.Length > 0) {
                Global._ERR_Page(strError);
            }
            // This comparison uses the untrimmed text, so "secret1 " and "secret1" differ even
            // though both passed the trimmed length checks.
            if (Panel_3_UserPass.Text != Panel_3_UserPassConfirm.Text) {
                strError += "<><><>" + this["UserPass_EqualErr"];
            }
            if (strError.Length > 0) {
                Global._ERR_Page(strError);
            }
        }
        /// <summary>
        /// After the checks, the hash of the trimmed confirmation value is what gets stored in
        /// either branch.
        /// </summary>
        private void Panel_3_Submit_Click(object sender, EventArgs e) {
            FormVerifyPanel_3();
            string[] userInfo = (string[])Session["LostPass_User"];
            if (userInfo == null) Global._ERR_Page("<><><>" + this["Profile_NullErr"]);
            // When configuration integer 23 is 1, the new password waits for mail activation;
            // otherwise it takes effect at once.
            if (Config.Instance.Const_Int[23] == 1) {
                //生成临时查询码及过期时间
                string cacheCode = Global.GetRandomString(10, false);
                try {
                    MailSender mSender = new MailSender(Config.Instance.Const_String[9]);
                    string[] strConfig = Config.Instance.Const_String;
                    string strMailTo = userInfo[3];
                    // The activation code expires seven days after the current server time.
                    DateTime expireDate = DateTime.Now; expireDate = expireDate.AddDays(7);
                    string strTitle = this["ActiveMail_Title"].Trim().Replace("{0}", Config.Instance.Const_String[3]);
                    // Template slots: {0} user name, {1} activation code, {2} expiry, {3} handler
                    // URL, {4} configuration string 3.
                    string strBody = this["ActiveMail_Content"].Trim().Replace("{0}", Panel_1_UserName.Text.Trim()).Replace("{1}", cacheCode).Replace("{2}", expireDate.ToString()).Replace("{3}",Global.GetHandlerUrl()).Replace("{4}",Config.Instance.Const_String[3]);

                    // The mail is sent before the database update, so a send failure leaves the
                    // row unchanged.
                    mSender.send(strConfig[13], strConfig[3], strMailTo, Panel_1_UserName.Text.Trim(), strTitle, strBody);

                    //设置取回密码缓存码
                    object[][] objValues = new object[4][];
                    objValues[0] = new object[3];
                    objValues[0][0] = "@ActivePwd";
                    objValues[0][1] = (int)SqlType.NVarChar;
                    objValues[0][2] = FormsAuthentication.HashPasswordForStoringInConfigFile(Panel_3_UserPassConfirm.Text.Trim(), "md5");
                    objValues[1] = new object[3];
                    objValues[1][0] = "@ActiveCode";
                    objValues[1][1] = (int)SqlType.NVarChar;
                    objValues[1][2] = cacheCode;
                    objValues[2] = new object[3];
                    objValues[2][0] = "@ActiveExpires";
                    objValues[2][1] = (int)SqlType.DateTime;
                    objValues[2][2] = expireDate;
                    objValues[3] = new object[3];
                    objValues[3][0] = "@UserID";
                    objValues[3][1] = (int)SqlType.Int;
                    objValues[3][2] = userInfo[0];
                    // The new hash goes into ActivePwd with the code and expiry, not into
                    // UserPassword; zero affected rows counts as a failed update.
                    if (sql.query_none("UPDATE torralin_User SET ActivePwd=@ActivePwd,ActiveCode=@ActiveCode,ActiveExpires=@ActiveExpires WHERE UserID=@UserID", objValues, "ixdavan_LPUserActiveCode") <= 0) {
                        Global._ERR_Page("<><><>" + this["Update_Err"]);
                    }
                } catch {
                    Global._ERR_Page("<><><>" + this["SendMail_Err"]);
                }
            } else {
                object[][] objValues2 = new object[2][];
                objValues2[0] = new object[3];
                objValues2[0][0] = "@UserID";
                objValues2[0][1] = (int)SqlType.Int;
                objValues2[0][2] = userInfo[0];

                objValues2[1] = new object[3];
                objValues2[1][0] = "@UserPassword";
                objValues2[1][1] = (int)SqlType.NVarChar;
                objValues2[1][2] = FormsAuthentication.HashPasswordForStoringInConfigFile(Panel_3_UserPassConfirm.Text.Trim(), "md5");

                // Direct path: overwrites the stored password hash for the UserID saved in
                // session.
                if (sql.query_none("UPDATE torralin_User SET UserPassword=@UserPassword WHERE UserID=@UserID", objValues2, "ixdavan_LPUserActivePass") <= 0) {
                    Global._ERR_Page("<><><>" + this["Update_Err"]);
                }
            }
            // The success text uses the same flag as the branch above, so the mail wording appears
            // only when activation mail was used.
            Global._INFO_Page(this["Sucess_Title"] + "<><><>" + ((Config.Instance.Const_Int[23] == 1) ? this["SucessMail_Body"] : this["Sucess_Body"]));
        }
        #endregion
    }
}
