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
            string str = "";
            if (this.UserName.Text.Trim().Length == 0)
            {
                str = str + "<><><>" + base["UserName_NullErr"];
            }
            if (this.Code.Text.Trim().Length == 0)
            {
                str = str + "<><><>" + base["Code_NullErr"];
            }
            if (this.VerifyNum.Visible)
            {
                if (kSession.getValue(kSession.cacheSession.VCode) == null)
                {
                    str = str + "<><><>" + base["VerifyNum_EqualErr"];
                }
                else if (this.VerifyNum.Text.Trim() != kSession.getValue(kSession.cacheSession.VCode).ToString())
                {
                    str = str + "<><><>" + base["VerifyNum_EqualErr"];
                }
                kSession.setValue(kSession.cacheSession.VCode, null);
            }
            if (str.Length > 0)
            {
                Global._ERR_Page(str);
            }
        }

        private void OnSubmitButtonClick(object sender, EventArgs e)
        {
            this.Page_Verify();
            Sql sql = SqlProvider.createInstance();
                object[][] obj2 = new object[1][];
                obj2[0] = new object[] { "@UserName", 3, Global.QueryFilter(this.UserName.Text.Trim(), false) };
                string[] strArray = sql.query_single("SELECT ActiveCode,ActiveExpires,UserID,ActivePwd FROM torralin_User WHERE UserName=@UserName", obj2, "ixdavan_AC");
                if (strArray.Length <= 0)
                {
                    Global._ERR_Page("<><><>" + base["Profile_NullErr"]);
                }
                else
                {
                    if (strArray[0].Length == 0)
                    {
                        Global._ERR_Page("<><><>" + base["ActivedErr"]);
                        return;
                    }
                    string str = strArray[0];
                    string str2 = Code.Text;
                    if (str == str2)
                    {
                        if (strArray[1].Length > 0)
                        {
                            DateTime time = Convert.ToDateTime(strArray[1]);
                            if (time < DateTime.Now)
                            {
                                Global._ERR_Page("<><><>" + base["Code_ExpiresErr"]);
                            }
                        }
                        int num = 0;
						string str3 = strArray[3];
						if (str3.Length > 0)
						{
							object[][] obj3 = new object[4][];
							obj3[0] = new object[] { "@ActiveCode", 3, string.Empty };
							obj3[1] = new object[] { "@UserPassword", 3, strArray[3] };
							obj3[2] = new object[] { "@UserID", 1, strArray[2] };
							obj3[3] = new object[] { "@ActivePwd", 3, string.Empty };
							num = sql.query_none("UPDATE torralin_User SET ActiveCode=@ActiveCode,UserPassword=@UserPassword,ActivePwd=@ActivePwd WHERE UserID=@UserID", obj3, "ixdavan_ACLostPass");
						}
						else
						{
							object[][] obj5 = new object[3][];
							obj5[0] = new object[] { "@ActiveCode", 3, string.Empty };
							obj5[1] = new object[] { "@lockuser", 1, 0 };
							obj5[2] = new object[] { "@UserID", 1, strArray[2] };
							num = sql.query_none("UPDATE torralin_User SET ActiveCode=@ActiveCode,lockuser=@lockuser WHERE UserID=@UserID", obj5, "ixdavan_ACReg");
						}
					if (num > 0)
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
