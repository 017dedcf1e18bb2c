/*
 * Checks a username and activation code and, if they match, activates the account or applies a
 * pending password. OnInit wires Submit to the handler. The handler first runs Page_Verify, which
 * joins localized messages from the base indexer with "<><><>" and passes them to
 * Global._ERR_Page. It then loads the user's code, expiry, ID and pending password, and runs one
 * of two parameterized updates. The captcha text it compares is the session value that DrawImage
 * stores.
 */
namespace ixdavan
{
    using ixdavan.BaseClasses;
    using ixdavan.Utility;
    using System;
    using System.Web.UI.WebControls;

    public class ForumActiveCode : BASE
    {
        protected TextBox UserName = new TextBox();
        protected TextBox Code = new TextBox();
        protected TextBox VerifyNum = new TextBox();
		protected Button Submit = new Button();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.Submit.Click += new EventHandler(this.OnSubmitButtonClick);
        }

        private void Page_Verify()
        {
            string err = "";
            if (this.UserName.Text.Trim().Length == 0)
            {
                err = err + "<><><>" + base["UserName_NullErr"];
            }
            if (this.Code.Text.Trim().Length == 0)
            {
                err = err + "<><><>" + base["Code_NullErr"];
            }
            // The captcha check runs only while the field is shown.
            if (this.VerifyNum.Visible)
            {
                // A missing session code gives the same error as a wrong entry.
                if (kSession.getValue(kSession.cacheSession.VCode) == null)
                {
                    err = err + "<><><>" + base["VerifyNum_EqualErr"];
                }
                else if (this.VerifyNum.Text.Trim() != kSession.getValue(kSession.cacheSession.VCode).ToString())
                {
                    err = err + "<><><>" + base["VerifyNum_EqualErr"];
                }
                // The code is cleared after every check, pass or fail, so one captcha image serves
                // a single attempt.
                kSession.setValue(kSession.cacheSession.VCode, null);
            }
            if (err.Length > 0)
            {
                Global._ERR_Page(err);
            }
        }

        private void OnSubmitButtonClick(object sender, EventArgs e)
        {
            this.Page_Verify();
            Sql sql = SqlProvider.createInstance();
                object[][] parameters = new object[1][];
                parameters[0] = new object[] { "@UserName", (int)SqlType.NVarChar, Global.QueryFilter(this.UserName.Text.Trim(), false) };
                // Columns by index: [0] ActiveCode, [1] ActiveExpires, [2] UserID, [3] ActivePwd.
                string[] user = sql.query_single("SELECT ActiveCode,ActiveExpires,UserID,ActivePwd FROM torralin_User WHERE UserName=@UserName", parameters, "ixdavan_AC");
                if (user.Length <= 0)
                {
                    Global._ERR_Page("<><><>" + base["Profile_NullErr"]);
                }
                else
                {
                    // An empty stored code means the account has no activation pending.
                    if (user[0].Length == 0)
                    {
                        Global._ERR_Page("<><><>" + base["ActivedErr"]);
                        return;
                    }
                    // Ordinal, case-sensitive comparison against the untrimmed textbox text.
                    if (user[0] == Code.Text)
                    {
                        // An empty expiry means no deadline; otherwise it is parsed and compared
                        // with the server's local time.
                        if (user[1].Length > 0)
                        {
                            if (Convert.ToDateTime(user[1]) < DateTime.Now)
                            {
                                Global._ERR_Page("<><><>" + base["Code_ExpiresErr"]);
                            }
                        }
                        int updated = 0;
						// A pending ActivePwd selects the lost-password path: it is copied into
						// UserPassword, and both it and ActiveCode are cleared.
						if (user[3].Length > 0)
						{
							object[][] passParameters = new object[4][];
							passParameters[0] = new object[] { "@ActiveCode", (int)SqlType.NVarChar, string.Empty };
							passParameters[1] = new object[] { "@UserPassword", (int)SqlType.NVarChar, user[3] };
							passParameters[2] = new object[] { "@UserID", (int)SqlType.Int, user[2] };
							passParameters[3] = new object[] { "@ActivePwd", (int)SqlType.NVarChar, string.Empty };
							updated = sql.query_none("UPDATE torralin_User SET ActiveCode=@ActiveCode,UserPassword=@UserPassword,ActivePwd=@ActivePwd WHERE UserID=@UserID", passParameters, "ixdavan_ACLostPass");
						}
						else
						{
							// Registration path: clears ActiveCode and sets lockuser to 0.
							object[][] activeParameters = new object[3][];
							activeParameters[0] = new object[] { "@ActiveCode", (int)SqlType.NVarChar, string.Empty };
							activeParameters[1] = new object[] { "@lockuser", (int)SqlType.Int, 0 };
							activeParameters[2] = new object[] { "@UserID", (int)SqlType.Int, user[2] };
							updated = sql.query_none("UPDATE torralin_User SET ActiveCode=@ActiveCode,lockuser=@lockuser WHERE UserID=@UserID", activeParameters, "ixdavan_ACReg");
						}
					// A positive result from query_none counts as success; zero gives the action
					// error.
					if (updated > 0)
                        {
                            Global._INFO_Page(base["ActiveAction_SucessTitle"] + "<><><>" + base["ActiveAction_SucessBody"]);
                        }
                        else
                        {
                            Global._ERR_Page("<><><>" + base["ActiveAction_Err"]);
                        }
                    }
                    else
                    {
                        Global._ERR_Page("<><><>" + base["Code_EqualErr"]);
                    }
                }
        }
    }
}
