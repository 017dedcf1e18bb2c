/*
 * Runs one page in two modes picked by the text of ShowMode: "1" is a two-step sign-up form and
 * "2" edits an existing profile filled from FC. OnInit attaches the submit handlers and calls
 * CheckRegOpen on every request. On the first load only, InitData fills the avatar list and, in
 * mode "2", the form fields. The first submit only swaps the two panels. The second submit runs
 * InitPara, then either InitUser_Email and Reg (insert a row, update the counters, send notices)
 * or the email and old-password checks and Update (write the row, then copy the new values back
 * onto FC). Error texts are joined with a "<><><>" separator and passed to Global._ERR_Page, and
 * result texts go to Global._INFO_Page.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ixdavan.Utility;
using ixdavan.FunctionModules;
using ixdavan.BaseClasses;
using FredCK.FCKeditorV2;
using System.Text.RegularExpressions;


namespace ixdavan
{
    /// <summary>
    /// The page inherits a string indexer, this[key], that supplies every title and message used
    /// below, because this class defines none of its own. Each handler reads and writes the
    /// protected control fields declared here.
    /// </summary>
    public class ForumReg : BASE
    {
        protected TextBox User_Name = new TextBox();
        protected RadioButtonList User_Sex = new RadioButtonList();
        protected TextBox User_Pass = new TextBox();
        protected TextBox User_Pass_Confirm = new TextBox();
        protected TextBox User_Question = new TextBox();
        protected TextBox User_Answer = new TextBox();
        protected TextBox User_Email = new TextBox();

        /// <summary>
        /// Filled by InitData from the files in an avatar folder. Its selected value is a path that
        /// is matched against User_Face_Url when profile data is loaded.
        /// </summary>
        protected DropDownList User_Face_List = new DropDownList();

        protected DropDownList User_Birth_Year = new DropDownList();
        protected DropDownList User_Birth_Month = new DropDownList();
        protected DropDownList User_Birth_Day = new DropDownList();

        protected TextBox User_QQ = new TextBox();
        protected TextBox User_Icq = new TextBox();
        protected TextBox User_Msn = new TextBox();
        protected TextBox User_Aim = new TextBox();
        protected TextBox User_Yim = new TextBox();

        protected TextBox User_MP = new TextBox();
        protected TextBox User_WWW = new TextBox();
        protected TextBox User_Job = new TextBox();
        protected TextBox User_Location = new TextBox();
        protected TextBox User_Interest = new TextBox();
        protected TextBox User_Underwrite = new TextBox();

        protected DropDownList User_TimeSpan = new DropDownList();

        protected PlaceHolder Panel_1 = new PlaceHolder();
        protected PlaceHolder Panel_2 = new PlaceHolder();

        protected Button Panel_1_Submit = new Button();
        protected Button Panel_2_Submit = new Button();

        /// <summary>
        /// Size and URL boxes for the avatar. Reg and Update accept a width or height only when it
        /// is a whole number up to 120, and store 64 otherwise.
        /// </summary>
        protected TextBox User_Face_Width = new TextBox();
        protected TextBox User_Face_Height = new TextBox();
        protected TextBox User_Face_Url = new TextBox();
        protected Image User_Face = new Image();

        protected TextBox User_Pass_Old = new TextBox();
        /// <summary>
        /// When checked, Update hashes and saves a new security answer. When unchecked, the stored
        /// answer is kept.
        /// </summary>
        protected CheckBox User_ChgPassA_Flag = new CheckBox();
        /// <summary>
        /// Holds the typed verification code. InitPara checks it only while the control is visible.
        /// </summary>
        protected TextBox VerifyNum = new TextBox();
        /// <summary>
        /// When non-empty after a profile update, names an upload row whose File_bbsID is set to
        /// -1.
        /// </summary>
        protected HtmlInputHidden UploadFileID = new HtmlInputHidden();

        /// <summary>
        /// Its Text picks the mode: "1" for sign-up, "2" for editing. Any other value wires only
        /// the first submit button.
        /// </summary>
        protected Literal ShowMode = new Literal();

        /// <summary>
        /// One query object is shared by every database call on this page, and is also passed to
        /// SmsModule.SendSms.
        /// </summary>
        Sql sql = SqlProvider.createInstance();

        #region 事件部分
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The handlers are attached in OnInit so they exist before postback events are raised.
            // Modes "1" and "2" wire both buttons. Any other value leaves the second button with
            // no handler, so its click does nothing.
            switch (ShowMode.Text)
            {
                case "1":
                    Panel_1_Submit.Click += new EventHandler(Panel_1_Submit_Click);
                    Panel_2_Submit.Click += new EventHandler(Panel_2_Submit_Click);
                    break;

                case "2":
                    Panel_1_Submit.Click += new EventHandler(Panel_1_Submit_Click);
                    Panel_2_Submit.Click += new EventHandler(Panel_2_Submit_Click);
                    break;

                default:
                    Panel_1_Submit.Click += new EventHandler(Panel_1_Submit_Click);
                    break;
            }
            // Runs on postbacks as well as first loads, so closed sign-up hours or a missing login
            // also block the final submit, not just the first display.
            CheckRegOpen();
            // The avatar list and the loaded field values are built only on the first request.
            // Later postbacks rely on the controls keeping their state.
            if (!Page.IsPostBack)
            {
                InitData();
            }
        }

        /// <summary>
        /// 检查注册开放时间，修改资料时检查是否登录
        /// </summary>
        private void CheckRegOpen()
        {
            switch (ShowMode.Text)
            {
                case "1":
                    string ResultErr = "";
                    // Const_String[14] is read as two hour numbers split on '|'. With "8|22", any
                    // time from 08:00 up to 22:59 passes, because only an hour above 22 fails.
                    // Values that compare equal as strings close sign-up entirely. A value with no
                    // '|' makes tRegTime[1] throw, and non-numeric parts make Convert.ToInt32
                    // throw.
                    string[] tRegTime = Config.Instance.Const_String[14].Split('|');
                    if (tRegTime[0] == tRegTime[1])
                    {
                        ResultErr += "<><><>" + this["Reg_CloseErr"];
                    }
                    else if (DateTime.Now.Hour < Convert.ToInt32(tRegTime[0]) || DateTime.Now.Hour > Convert.ToInt32(tRegTime[1]))
                    {
                        ResultErr += "<><><>" + this["Reg_TimeErr"].Replace("{0}", tRegTime[0]).Replace("{1}", tRegTime[1]);
                    }
                    if (ResultErr.Length > 0)
                    {
                        Global._ERR_Page(ResultErr);
                    }
                    break;

                case "2":
                    // A UserID of 0 on FC is treated as no login, and editing is refused.
                    if (FC.UserID == 0)
                    {
                        Global._ERR_Page("<><><>" + this["Update_CheckLoginErr"]);
                    }
                    break;
            }
        }

        /// <summary>
        /// 初始化页面数据
        /// </summary>
        private void InitData()
        {
            #region 初始头像列表
            HttpServerUtility server = HttpContext.Current.Server;
            // Lists every file in the folder mapped from Const_String[39]. Each item shows the
            // bare file name, and its value is the unmapped prefix plus "/" plus the name. For
            // example, a prefix "faces" and a file "a.gif" give the value "faces/a.gif".
            string[] files = Directory.GetFiles(server.MapPath(Config.Instance.Const_String[39]));
            foreach (string f in files)
            {
                User_Face_List.Items.Add(new ListItem(Path.GetFileName(f), Config.Instance.Const_String[39] + "/" + Path.GetFileName(f)));
            }
            // Also offers FC.UserFace as an extra item so that a custom avatar can stay selected.
            // Its text is everything after the last '/', so "up/7/me.png" shows as "me.png". When
            // there is no '/', LastIndexOf gives -1 and the whole string is used. If the path is
            // also in the folder, it appears twice.
            if (FC.UserFace.Length > 0)
            {
                User_Face_List.Items.Add(new ListItem(FC.UserFace.Substring(FC.UserFace.LastIndexOf("/") + 1), FC.UserFace));
            }
            #endregion

            #region 修改界面需要绑定数据部分
            if (ShowMode.Text == "2")
            {
                LoadData();
            }
            #endregion
        }

        /// <summary>
        /// Copies FC's profile values into the edit form. Every SelectedValue assignment sits in an
        /// empty catch because a ListControl throws when given a value that is not in its items,
        /// and such a field is simply left at its default.
        /// </summary>
        private void LoadData()
        {
            User_Name.Text = FC.UserName;
            // The user name cannot be changed in edit mode, so the box is disabled.
            User_Name.Enabled = false;
            try
            {
                User_Sex.SelectedValue = FC.UserSex;
            }
            catch
            {
            }
            // The stored FC.UserPass goes into the value attribute rather than Text, so both
            // password boxes show it even in password mode. That also makes the equality check in
            // InitPara pass when the user leaves them unchanged.
            User_Pass.Attributes["value"] = FC.UserPass;
            User_Pass_Confirm.Attributes.Add("value", FC.UserPass);
            User_Question.Text = FC.UserQuestion;
            User_Answer.Attributes.Add("value", FC.UserAnswer);
            User_Email.Text = FC.UserEmail;
            User_WWW.Text = FC.UserWWW;
            User_Face_Url.Text = FC.UserFace;
            User_Face_Width.Text = FC.UserFaceWidth.ToString();
            User_Face_Height.Text = FC.UserFaceHeight.ToString();
            try
            {
                User_Face_List.SelectedValue = User_Face_Url.Text;
            }
            catch
            {
            }
            // Birthdays are stored as "year,month,day", for example "1990,5,3", the same form that
            // Reg and Update build. Any other number of parts leaves the three lists untouched.
            string[] tBirth = FC.UserBirthday.Split(',');
            if (tBirth.Length == 3)
            {
                try
                {
                    User_Birth_Year.SelectedValue = tBirth[0];
                }
                catch
                {
                }
                try
                {
                    User_Birth_Month.SelectedValue = tBirth[1];
                }
                catch
                {
                }
                try
                {
                    User_Birth_Day.SelectedValue = tBirth[2];
                }
                catch
                {
                }
            }
            User_QQ.Text = FC.UserQQ;
            User_Icq.Text = FC.UserIcq;
            User_Msn.Text = FC.UserMsn;
            User_Aim.Text = FC.UserAim;
            User_Yim.Text = FC.UserYim;
            User_Job.Text = FC.UserJob;
            User_Location.Text = FC.UserLocation;
            User_Interest.Text = FC.UserInterest;
            User_Underwrite.Text = FC.UserUnderwrite;
            User_MP.Text = FC.UserMP;
            try
            {
                User_TimeSpan.SelectedValue = FC.UserTimeSpan.ToString();
            }
            catch
            {
            }
            if (FC.UserFace.IndexOf("http://") != -1)
            {
                User_Face.ImageUrl = FC.UserFace;
            }
            else
            {
                User_Face.ImageUrl += FC.UserFace;
            }
            User_Face.Attributes.Add("width", FC.UserFaceWidth.ToString());
            User_Face.Attributes.Add("height", FC.UserFaceHeight.ToString());
        }

        /// <summary>
        /// 进入下一页事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Panel_1_Submit_Click(object sender, EventArgs e)
        {
            // The first step does no validation. It only switches which panel is shown, and the
            // second submit posts the fields from both panels.
            Panel_1.Visible = false;
            Panel_2.Visible = true;
        }

        /// <summary>
        /// 提交内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Panel_2_Submit_Click(object sender, EventArgs e)
        {
            // Validation runs before any database lookup or write in either mode.
            InitPara();

            switch (ShowMode.Text)
            {
                case "1":
                    // Mode "1" checks both the user name and the email for duplicates.
                    InitUser_Email(true);

                    // Writes an empty UploadCount cookie before saving, in both modes.
                    Utility.kCookie.WriteCookie("UploadCount",
                       "", false, false);
                    Reg();
                    break;
                default:
                    // In edit mode the email is checked for duplicates only when it has changed,
                    // so the user's own unchanged email never matches their own row.
                    string strEmailOld = FC.UserEmail;
                    string strEmailNew = User_Email.Text.Trim();
                    if (strEmailOld != strEmailNew)
                    {
                        InitUser_Email(false);
                    }

                    string strPassOld = User_Pass_Old.Text.Trim();

                    // The old password is checked only when one was typed. A blank box means the
                    // password stays as stored, which Update also relies on.
                    if (strPassOld.Length > 0)
                    {
                        CheckOldPass();
                    }

                    Utility.kCookie.WriteCookie("UploadCount",
                       "", false, false);
                    Update();
                    break;
            }
        }
        #endregion

        #region 发送邮件
        /// <summary>
        /// 注册成功邮件
        /// </summary>
        /// <returns></returns>
        private string RegMail()
        {
            // Sends the welcome mail only when Const_Int[28] is 1, with the password placeholder
            // {1} filled by asterisks. It returns a separator-prefixed success or failure text for
            // the result page. Any exception while sending becomes the failure text. When disabled
            // it returns "", so nothing is added to the page.
            if (Config.Instance.Const_Int[28] == 1)
            {
                try
                {
                    MailSender sendmail = new MailSender(Config.Instance.Const_String[9]);
                    sendmail.send(Config.Instance.Const_String[13],
                        Config.Instance.Const_String[3],
                        User_Email.Text.Trim(),
                        User_Name.Text.Trim(),
                        this["RegMail_Title"].Trim().Replace("{0}", Config.Instance.Const_String[3]),
                        this["RegMail_Content"].Trim().Replace("{0}", User_Name.Text.Trim()).Replace("{1}", "******").Replace("{2}", Config.Instance.Const_String[3]));
                    return "<><><>" + this["RegMail_Sucess"];
                }
                catch
                {
                    return "<><><>" + this["RegMail_Err"];
                }
            }

            return "";
        }

        /// <summary>
        /// 注册时的帐户激活邮件
        /// </summary>
        /// <param name="strActiveCode">激活码</param>
        /// <returns></returns>
        private string SendActiveMail(string strActiveCode)
        {
            // Controlled by Const_Int[22], the same flag that makes Reg store lockuser 3, an
            // activation code and a seven-day expiry. The expiry in the mail is computed again
            // here, so it can differ from the stored ActiveExpires by a few moments. {3} is filled
            // from Global.GetHandlerUrl.
            if (Config.Instance.Const_Int[22] == 1)
            {
                try
                {
                    MailSender sendmail = new MailSender(Config.Instance.Const_String[9]);
                    sendmail.send(Config.Instance.Const_String[13],
                        Config.Instance.Const_String[3],
                        User_Email.Text.Trim(),
                        User_Name.Text.Trim(),
                        this["ActiveMail_Title"].Trim().Replace("{0}", Config.Instance.Const_String[3]),
                        this["ActiveMail_Content"].Trim().Replace("{0}", User_Name.Text.Trim())
                        .Replace("{1}", strActiveCode)
                        .Replace("{2}", DateTime.Now.AddDays(7.0).ToString())
                        .Replace("{3}", Global.GetHandlerUrl())
                        .Replace("{4}", Config.Instance.Const_String[3]));
                    return "<><><>" + this["ActiveMail_Sucess"];
                }
                catch
                {
                    return "<><><>" + this["ActiveMail_Err"];
                }
            }

            return "";
        }

        private string updateMail()
        {
            // Controlled by Const_Int[30] and built the same way as RegMail, but from the update
            // templates. It returns "" when disabled, or a separator-prefixed result text when
            // enabled.
            if (Config.Instance.Const_Int[30] == 1)
            {
                try
                {
                    MailSender mailSender = new MailSender(Config.Instance.Const_String[9]);
                    mailSender.send(Config.Instance.Const_String[13],
                        Config.Instance.Const_String[3],
                        User_Email.Text.Trim(),
                        User_Name.Text.Trim(),
                        this["UpdateMail_Title"].Trim().Replace("{0}", Config.Instance.Const_String[3]),
                        this["UpdateMail_Content"].Trim().Replace("{0}", User_Name.Text.Trim()).Replace("{1}", "******"));
                    return string.Format("<><><>{0}", this["UpdateMail_Sucess"]);
                }
                catch
                {
                    return string.Format("<><><>{0}", this["UpdateMail_Err"]);
                }
            }
            return "";
        }
        #endregion

        private string SmsMail()
        {
            // When Const_Int[29] is 1, sends a site message addressed to the typed user name, with
            // an empty sender and a draft ID of 0. It returns "" in every case, so it never adds
            // text to the result page.
            if (Config.Instance.Const_Int[29] == 1)
            {
                string sender = String.Empty;
                string sTitle = this["RegSms_Title"].Trim().Replace("{0}", Config.Instance.Const_String[3]);
                string sContent = this["RegSms_Content"].Trim().Replace("{0}", User_Name.Text.Trim()).Replace("{1}", "******").Replace("{2}", Config.Instance.Const_String[3]);
                int draftID = 0;
                string incept = User_Name.Text;

                SmsModule.SendSms(sender, incept, sTitle, sContent, draftID, true, sql);
            }
            return "";
        }

        private string updateSmsMail()
        {
            // The same as SmsMail but for profile updates, controlled by Const_Int[31] and built
            // from the update templates.
            if (Config.Instance.Const_Int[31] == 1)
            {
                string sender = String.Empty;
                string sTitle = this["UpdateSms_Title"].Trim().Replace("{0}", Config.Instance.Const_String[3]);
                string sContent = this["UpdateSms_Content"].Trim().Replace("{0}", User_Name.Text.Trim())
                    .Replace("{1}", "******")
                    .Replace("{2}", Config.Instance.Const_String[3]);
                int draftID = 0;
                string incept = User_Name.Text;

                SmsModule.SendSms(sender, incept, sTitle, sContent, draftID, true, sql);
            }
            return "";
        }

        #region 更新信息
        /// <summary>
        /// 注册
        /// </summary>
        private void Reg()
        {
            bbsScoreModule bbsScore = new bbsScoreModule();

            // A 10-character code is always generated, but it is stored and mailed only when
            // activation (Const_Int[22] == 1) is on.
            string activecode = Global.GetRandomString(10, false);
            string sqlCmd1 = "INSERT INTO torralin_User "
                        + "(UserName,Sex,UserEmail,UserPassword,homepage,face,face_Width,face_Height,birthday,Question,"
                        + "Answer,Oicq,icq,msn,aim,yim,UserLastIP,UserThisIP,job,location,interest,underwrite,UserMP,TimeSpan,"
                        + "lockuser,ActiveExpires,ActiveCode,UserWealth,UserEP,UserCP) "
                        + "VALUES (@UserName,@Sex,@UserEmail,@UserPassword,@homepage,@face,@face_Width,@face_Height,@birthday,"
                        + "@Question,@Answer,@Oicq,@icq,@msn,@aim,@yim,@UserLastIP,@UserThisIP,@job,@location,@interest,"
                        + "@underwrite,@UserMP,@TimeSpan,@lockuser,@ActiveExpires,@ActiveCode,@UserWealth,@UserEP,@UserCP)";

            // Each parameter is {name, SqlType as int, value}. The array has exactly 30 slots for
            // the 30 placeholders, so adding a column means growing it and filling the new slot.
            object[][] newValue1 = new object[30][];

            newValue1[0] = new object[] { "@UserName", (int)SqlType.NVarChar, Global.QueryFilter(User_Name.Text.Trim(), false) };
            newValue1[1] = new object[] { "@Sex", (int)SqlType.Int, Global.QueryFilter(User_Sex.SelectedValue, false) };
            newValue1[2] = new object[] { "@UserEmail", (int)SqlType.NVarChar, Global.QueryFilter(User_Email.Text.Trim(), false) };

            // The hash is taken from the confirm box. InitPara has already required it to equal
            // User_Pass.
            newValue1[3] = new object[] { "@UserPassword", (int)SqlType.NVarChar, FormsAuthentication.HashPasswordForStoringInConfigFile(Global.QueryFilter(User_Pass_Confirm.Text.Trim(), false), "md5") };

            newValue1[4] = new object[] { "@homepage", (int)SqlType.NVarChar, Global.QueryFilter(User_WWW.Text.Trim(), false) };
            newValue1[5] = new object[] { "@face", (int)SqlType.NVarChar, Global.QueryFilter(User_Face_Url.Text.Trim(), false) };

            // Width rule: "80" is kept, while "150", "" or "abc" all give 64. The height line
            // below uses the same limit of 120 and the same default of 64.
            newValue1[6] = new object[] { "@face_Width", (int)SqlType.Int, (User_Face_Width.Text.Trim().Length > 0 && Global.IsInteger(User_Face_Width.Text.Trim()) && Convert.ToInt32(User_Face_Width.Text.Trim()) <= 120) ? Convert.ToInt32(User_Face_Width.Text.Trim()) : 64 };
            newValue1[7] = new object[] { "@face_Height", (int)SqlType.Int, (User_Face_Height.Text.Trim().Length > 0 && Global.IsInteger(User_Face_Height.Text.Trim()) && Convert.ToInt32(User_Face_Height.Text.Trim()) <= 120) ? Convert.ToInt32(User_Face_Height.Text.Trim()) : 64 };

            // Builds "year,month,day" from the three lists, for example "1990,5,3". LoadData
            // splits this same form back on commas.
            string[] tBirthday = new string[5];
            tBirthday[0] = User_Birth_Year.SelectedValue;
            tBirthday[1] = ",";
            tBirthday[2] = User_Birth_Month.SelectedValue;
            tBirthday[3] = ",";
            tBirthday[4] = User_Birth_Day.SelectedValue;

            newValue1[8] = new object[] { "@birthday", (int)SqlType.NVarChar, Global.QueryFilter(string.Concat(tBirthday), false) };
            newValue1[9] = new object[] { "@Question", (int)SqlType.NVarChar, Global.QueryFilter(User_Question.Text.Trim(), true) };

            // The security answer is stored as an MD5 hash of the filtered, trimmed text, like the
            // password.
            newValue1[10] = new object[] { "@Answer", (int)SqlType.NVarChar, FormsAuthentication.HashPasswordForStoringInConfigFile(Global.QueryFilter(User_Answer.Text.Trim(), false), "md5") };

            newValue1[11] = new object[] { "@Oicq", (int)SqlType.NVarChar, Global.QueryFilter(User_QQ.Text.Trim(), false) };
            newValue1[12] = new object[] { "@icq", (int)SqlType.NVarChar, Global.QueryFilter(User_Icq.Text.Trim(), false) };
            newValue1[13] = new object[] { "@msn", (int)SqlType.NVarChar, Global.QueryFilter(User_Msn.Text.Trim(), false) };
            newValue1[14] = new object[] { "@aim", (int)SqlType.NVarChar, Global.QueryFilter(User_Aim.Text.Trim(), false) };
            newValue1[15] = new object[] { "@yim", (int)SqlType.NVarChar, Global.QueryFilter(User_Yim.Text.Trim(), false) };
            // The last IP and the current IP both start as the address of this request.
            newValue1[16] = new object[] { "@UserLastIP", (int)SqlType.NVarChar, Global.UserIP() };
            newValue1[17] = new object[] { "@UserThisIP", (int)SqlType.NVarChar, Global.UserIP() };
            newValue1[18] = new object[] { "@job", (int)SqlType.NVarChar, Global.QueryFilter(User_Job.Text.Trim(), true) };
            newValue1[19] = new object[] { "@location", (int)SqlType.NVarChar, Global.QueryFilter(User_Location.Text.Trim(), true) };
            newValue1[20] = new object[] { "@interest", (int)SqlType.NVarChar, Global.QueryFilter(User_Interest.Text.Trim(), true) };
            newValue1[21] = new object[] { "@underwrite", (int)SqlType.NVarChar, Global.QueryFilter(User_Underwrite.Text.Trim(), true) };
            newValue1[22] = new object[] { "@UserMP", (int)SqlType.NVarChar, Global.QueryFilter(User_MP.Text.Trim(), true) };
            newValue1[23] = new object[] { "@TimeSpan", (int)SqlType.Int, Global.QueryFilter(User_TimeSpan.SelectedValue, true) };
            // With activation on, the row is saved with lockuser 3, an expiry seven days ahead,
            // and the generated code. With it off, the values are 0, the current time, and "".
            newValue1[24] = new object[] { "@lockuser", (int)SqlType.Int, (Config.Instance.Const_Int[22] == 1) ? 3 : 0 };

            newValue1[25] = new object[] { "@ActiveExpires", (int)SqlType.DateTime, (Config.Instance.Const_Int[22] == 1) ? DateTime.Now.AddDays(7.0) : DateTime.Now };
            newValue1[26] = new object[] { "@ActiveCode", (int)SqlType.NVarChar, (Config.Instance.Const_Int[22] == 1) ? activecode : "" };

            // Starting wealth, EP and CP come from the values bbsScoreModule supplies for
            // registration.
            newValue1[27] = new object[] { "@UserWealth", (int)SqlType.Int, bbsScore.Score.R_UserWealth };
            newValue1[28] = new object[] { "@UserEP", (int)SqlType.Int, bbsScore.Score.R_UserEP };
            newValue1[29] = new object[] { "@UserCP", (int)SqlType.Int, bbsScore.Score.R_UserCP };

            // query_none returns the affected row count. Zero or less shows the error and returns
            // before any counter, cache or notice step runs.
            if (sql.query_none(sqlCmd1, newValue1, "ixdavan_Reg") <= 0)
            {
                Global._ERR_Page("<><><>" + this["Reg_AddErr"]);
                return;
            }

            //更新常量缓存
            string cmdUpdate1 = "UPDATE torralin_Config SET Forum_UserNum=Forum_UserNum+1,Forum_NewUser=@Forum_NewUser";
            object[][] newValue2 = new object[1][];
            newValue2[0] = new object[] { "@Forum_NewUser", (int)SqlType.NVarChar, Global.QueryFilter(User_Name.Text.Trim(), false) };
            // The row count from this counter update is not checked.
            sql.query_none(cmdUpdate1, newValue2, "ixdavan_RegUpdateConst");

            // Applies the same changes to the in-memory config: the counter goes up by one and the
            // newest name is set, matching the Forum_UserNum and Forum_NewUser update just
            // written.
            Config.Instance.Const_Int[16] = Config.Instance.Const_Int[16] + 1;
            Config.Instance.Const_String[28] = Global.QueryFilter(User_Name.Text.Trim(), false);

            // Receives the filtered plain password as typed, not its hash, plus a final flag that
            // is true only when activation is off.
            Global.SaveData(Global.QueryFilter(User_Name.Text.Trim(), false),
                Global.QueryFilter(User_Pass.Text.Trim(), false),
                0, 0, sql, Config.Instance.Const_Int[22] != 1);

            // 清除生日缓存
            if (User_Birth_Month.SelectedValue == DateTime.Now.Month.ToString() && User_Birth_Day.SelectedValue == DateTime.Now.Day.ToString())
            {
                // Runs only when the chosen month and day equal today's as unpadded strings, for
                // example "5" and "3". A list value such as "05" would never match.
                HttpContext.Current.Cache.Remove(Config.Instance.Const_String[10] + "_Birth");
            }

            // The result page is the title, a separator, the body, then the activation mail,
            // welcome mail and message results. Each of those is empty or starts with its own
            // separator.
            string[] results = new string[6];

            results[0] = this["RegSucess_Title"].Replace("{0}", Config.Instance.Const_String[3]);
            results[1] = "<><><>";
            results[2] = this["RegSucess_Body"];
            results[3] = SendActiveMail(activecode);
            results[4] = RegMail();
            results[5] = SmsMail();

            Global._INFO_Page(string.Join("", results));
        }

        /// <summary>
        /// 更新信息
        /// </summary>
        private void Update()
        {
            // Updates 21 columns of the row whose UserID comes from FC. The 22 parameter slots
            // below match these placeholders one for one.
            string strUpdateSql = @"UPDATE torralin_User SET UserMP=@UserMP,TimeSpan=@TimeSpan,Sex=@Sex,UserEmail=@UserEmail,homepage=@homepage,"
    + "face=@face,face_Width=@face_Width,face_Height=@face_Height,birthday=@birthday,Oicq=@Oicq,icq=@icq,msn=@msn,aim=@aim,yim=@yim,"
    + "job=@job,location=@location,interest=@interest,underwrite=@underwrite,Question=@Question,Answer=@Answer,"
    + "UserPassword=@UserPassword WHERE UserID=@UserID";
            object[][] _parameters = new object[22][];

            // The answer is rehashed only when the change box is checked. Otherwise FC.UserAnswer
            // is written back unchanged.
            string tAnswer = (User_ChgPassA_Flag.Checked) ?
               FormsAuthentication.HashPasswordForStoringInConfigFile(Global.QueryFilter(User_Answer.Text.Trim(), false), "md5") : FC.UserAnswer;

            // The condition is the same one that triggered CheckOldPass. A blank old-password box
            // keeps FC.UserPass, even if the new boxes were edited.
            string tPass = (User_Pass_Old.Text.Trim().Length > 0) ?
                FormsAuthentication.HashPasswordForStoringInConfigFile(Global.QueryFilter(User_Pass_Confirm.Text.Trim(), false), "md5") : FC.UserPass;

            _parameters[0] = new object[] { "@UserMP", (int)SqlType.NVarChar, Global.QueryFilter(User_MP.Text.Trim(), true) };
            _parameters[1] = new object[] { "@TimeSpan", (int)SqlType.Int, Global.QueryFilter(User_TimeSpan.SelectedValue, true) };
            _parameters[2] = new object[] { "@Sex", (int)SqlType.Int, Global.QueryFilter(User_Sex.SelectedValue, false) };
            _parameters[3] = new object[] { "@UserEmail", (int)SqlType.NVarChar, Global.QueryFilter(User_Email.Text.Trim(), false) };
            _parameters[4] = new object[] { "@homepage", (int)SqlType.NVarChar, Global.QueryFilter(User_WWW.Text.Trim(), false) };
            _parameters[5] = new object[] { "@face", (int)SqlType.NVarChar, Global.QueryFilter(User_Face_Url.Text.Trim(), false) };

            string[] tBirthday = new string[5];
            tBirthday[0] = User_Birth_Year.SelectedValue;
            tBirthday[1] = ",";
            tBirthday[2] = User_Birth_Month.SelectedValue;
            tBirthday[3] = ",";
            tBirthday[4] = User_Birth_Day.SelectedValue;

            // The same 120 limit and default of 64 as in Reg. The results are kept in locals so
            // the database and FC receive identical sizes.
            int _tWidth = 0;

            if (((User_Face_Width.Text.Trim().Length > 0) && (Global.IsInteger(User_Face_Width.Text.Trim()))) && (Convert.ToInt32(User_Face_Width.Text.Trim()) <= 120))
            {
                _tWidth = Convert.ToInt32(User_Face_Width.Text.Trim());
            }
            else
            {
                _tWidth = 64;
            }

            int _tHeight = 0;

            if (((User_Face_Height.Text.Trim().Length > 0) && (Global.IsInteger(User_Face_Height.Text.Trim()))) && (Convert.ToInt32(User_Face_Height.Text.Trim()) <= 120))
            {
                _tHeight = Convert.ToInt32(User_Face_Height.Text.Trim());
            }
            else
            {
                _tHeight = 64;
            }

            _parameters[6] = new object[] { "@face_Width", (int)SqlType.Int, _tWidth };
            _parameters[7] = new object[] { "@face_Height", (int)SqlType.Int, _tHeight };

            _parameters[8] = new object[] { "@birthday", (int)SqlType.NVarChar, Global.QueryFilter(string.Concat(tBirthday), false) };
            _parameters[9] = new object[] { "@Oicq", (int)SqlType.NVarChar, Global.QueryFilter(User_QQ.Text.Trim(), false) };
            _parameters[10] = new object[] { "@icq", (int)SqlType.NVarChar, Global.QueryFilter(User_Icq.Text.Trim(), false) };
            _parameters[11] = new object[] { "@msn", (int)SqlType.NVarChar, Global.QueryFilter(User_Msn.Text.Trim(), false) };
            _parameters[12] = new object[] { "@aim", (int)SqlType.NVarChar, Global.QueryFilter(User_Aim.Text.Trim(), false) };
            _parameters[13] = new object[] { "@yim", (int)SqlType.NVarChar, Global.QueryFilter(User_Yim.Text.Trim(), false) };
            _parameters[14] = new object[] { "@job", (int)SqlType.NVarChar, Global.QueryFilter(User_Job.Text.Trim(), true) };
            _parameters[15] = new object[] { "@location", (int)SqlType.NVarChar, Global.QueryFilter(User_Location.Text.Trim(), true) };
            _parameters[16] = new object[] { "@interest", (int)SqlType.NVarChar, Global.QueryFilter(User_Interest.Text.Trim(), true) };
            _parameters[17] = new object[] { "@underwrite", (int)SqlType.NVarChar, Global.QueryFilter(User_Underwrite.Text.Trim(), true) };
            _parameters[18] = new object[] { "@Question", (int)SqlType.NVarChar, Global.QueryFilter(User_Question.Text.Trim(), false) };

            _parameters[19] = new object[] { "@Answer", (int)SqlType.NVarChar, tAnswer };
            _parameters[20] = new object[] { "@UserPassword", (int)SqlType.NVarChar, tPass };

            _parameters[21] = new object[] { "@UserID", (int)SqlType.Int, FC.UserID };

            // _i is the affected row count. Zero means no row matched FC.UserID, and nothing on
            // FC, the session or the cookie is changed.
            int _i = sql.query_none(strUpdateSql, _parameters, "ixdavan_UserUpdate");

            if (_i > 0)
            {
                #region 更新Session
                // The session, and the auth cookie when VerifyUserAuthCookie is true, get the new
                // hash only when the password was changed. The hash is computed again here and
                // equals tPass.
                if (User_Pass_Old.Text.Trim().Length > 0)
                {
                    kSession.setValue(kSession.cacheSession.U_UserPass,
                            FormsAuthentication.HashPasswordForStoringInConfigFile(
                            Global.QueryFilter(User_Pass_Confirm.Text.Trim(), false), "md5"));

                    if (Utility.kCookie.VerifyUserAuthCookie)
                    {
                        Utility.kCookie.UpdateUserAuthCookie(2,
                                 FormsAuthentication.HashPasswordForStoringInConfigFile(
                            Global.QueryFilter(User_Pass_Confirm.Text.Trim(), false), "md5"));
                    }
                }
                #endregion

                // 更换头像时删除原上传的头像文件
                if (FC.UserFace != User_Face_Url.Text.Trim())
                {
                    // The old avatar file is deleted only when the avatar changed and the old path
                    // begins with Const_String[8] plus "/" at index 0. With a prefix "up",
                    // "up/1.gif" is deleted but "x/up/1.gif" is not.
                    if (FC.UserFace.IndexOf(Config.Instance.Const_String[8] + "/") == 0)
                    {
                        Global.DeleteFile(FC.UserFace);
                    }
                }

                // FC receives the same filtered values that were just written, so later reads
                // agree with the row without reloading it.
                FC.UserMP = Global.QueryFilter(User_MP.Text.Trim(), true);
                // Convert.ToInt32 throws if the selected TimeSpan value is not numeric.
                FC.UserTimeSpan = Convert.ToInt32(Global.QueryFilter(User_TimeSpan.SelectedValue, true));
                FC.UserSex = Global.QueryFilter(User_Sex.SelectedValue, false);
                FC.UserEmail = Global.QueryFilter(User_Email.Text.Trim(), false);
                FC.UserWWW = Global.QueryFilter(User_WWW.Text.Trim(), false);
                FC.UserFace = Global.QueryFilter(User_Face_Url.Text.Trim(), false);
                FC.UserFaceWidth = _tWidth;
                FC.UserFaceHeight = _tHeight;
                FC.UserBirthday = Global.QueryFilter(string.Concat(tBirthday), false);
                FC.UserQQ = Global.QueryFilter(User_QQ.Text.Trim(), false);
                FC.UserIcq = Global.QueryFilter(User_Icq.Text.Trim(), false);
                FC.UserMsn = Global.QueryFilter(User_Msn.Text.Trim(), false);
                FC.UserAim = Global.QueryFilter(User_Aim.Text.Trim(), false);
                FC.UserYim = Global.QueryFilter(User_Yim.Text.Trim(), false);
                FC.UserJob = Global.QueryFilter(User_Job.Text.Trim(), true);
                FC.UserLocation = Global.QueryFilter(User_Location.Text.Trim(), true);
                FC.UserInterest = Global.QueryFilter(User_Interest.Text.Trim(), true);
                FC.UserUnderwrite = Global.QueryFilter(User_Underwrite.Text.Trim(), true);
                FC.UserQuestion = Global.QueryFilter(User_Question.Text.Trim(), false);
                FC.UserAnswer = tAnswer;
                FC.UserPass = tPass;

                // 清除生日缓存
                if (User_Birth_Month.SelectedValue == DateTime.Now.Month.ToString() && User_Birth_Day.SelectedValue == DateTime.Now.Day.ToString())
                {
                    HttpContext.Current.Cache.Remove(Config.Instance.Const_String[10] + "_Birth");
                }

                // When an upload ID was posted, that upload row's File_bbsID is set to -1.
                if (UploadFileID.Value.Length > 0)
                {
                    object[][] _fileParameters = new object[3][];
                    _fileParameters[0] = new object[] { "@File_bbsID", (int)SqlType.Int, -1 };
                    _fileParameters[1] = new object[] { "@File_ID", (int)SqlType.NVarChar, UploadFileID.Value };
                    _fileParameters[2] = new object[] { "@Type", (int)SqlType.Int, 2 };
                    sql.query_none("UPDATE torralin_UpFile SET File_bbsID=@File_bbsID WHERE File_ID=@File_ID", _fileParameters, "ixdavan_PostFileUpdate");
                }

                // Same layout as the sign-up result: title, separator, body, then the mail and
                // message segments.
                string[] results = new string[5];
                results[0] = this["UpdateSucess_Title"];
                results[1] = "<><><>";
                results[2] = this["UpdateSucess_Body"];
                results[3] = updateMail();
                results[4] = updateSmsMail();

                //显示消息
                Global._INFO_Page(string.Concat(results));
            }
            else
            {
                // A failed update reaches only this error and leaves FC, the session and the
                // cookie as they were.
                Global._ERR_Page("<><><>" + this["Update_AddErr"]);
            }
        }
        #endregion

        #region 私有函数部分
        /// <summary>
        /// Validates the posted form in three rounds, each ending in Global._ERR_Page when any
        /// message was collected. Within a round, every problem found is reported together. The
        /// first round covers lengths, required fields and the verification code, the second the
        /// reserved name, password match and email format, and the third Global.FilterString.
        /// </summary>
        private void InitPara()
        {
            string ResultErr = "";

            // A trimmed user name must be 1 to 20 characters. Both too short and too long give the
            // same message.
            if (User_Name.Text.Trim().Length < 1)
            {
                ResultErr += "<><><>" + this["UserName_LenErr"];
            }
            else
            {
                if (User_Name.Text.Trim().Length > 20)
                {
                    ResultErr += "<><><>" + this["UserName_LenErr"];
                }
            }

            // The password must be 6 to 20 characters when signing up. In edit mode the limit
            // applies only when an old password was typed, so an unchanged stored value is not
            // rejected.
            if (User_Pass.Text.Trim().Length > 20 || User_Pass.Text.Trim().Length < 6)
            {
                if (ShowMode.Text == "1" || (ShowMode.Text == "2" && User_Pass_Old.Text.Trim().Length > 0))
                {
                    ResultErr += "<><><>" + this["UserPass_LenErr"];
                }
            }
            if (User_Pass_Confirm.Text.Trim().Length < 6 || User_Pass_Confirm.Text.Trim().Length > 20)
            {
                if (ShowMode.Text == "1" || (ShowMode.Text == "2" && User_Pass_Old.Text.Trim().Length > 0))
                {
                    ResultErr += "<><><>" + this["UserPassConfirm_LenErr"];
                }
            }
            if (User_Question.Text.Trim().Length == 0)
            {
                ResultErr += "<><><>" + this["Question_NullErr"];
            }
            if (User_Answer.Text.Trim().Length == 0)
            {
                ResultErr += "<><><>" + this["Answer_NullErr"];
            }
            if (User_Email.Text.Trim().Length == 0)
            {
                ResultErr += "<><><>" + this["Email_NullErr"];
            }
            // The stored code is cleared after one comparison, whether it matched or not, so each
            // code allows a single attempt. A missing session code always fails.
            if (VerifyNum.Visible)
            {
                if (kSession.getValue(kSession.cacheSession.VCode) == null ||
                    VerifyNum.Text.Trim() != kSession.getValue(kSession.cacheSession.VCode).ToString())
                {
                    ResultErr += "<><><>" + this["VerifyNum_EqualErr"];
                }
                kSession.setValue(kSession.cacheSession.VCode, null);
            }

            if (ResultErr.Length > 0)
            {
                Global._ERR_Page(ResultErr);
            }

            // Only an exact match with Const_String[37] is rejected as a reserved name.
            if (Config.Instance.Const_String[37] == User_Name.Text.Trim())
            {
                ResultErr += "<><><>" + this["UserName_SysErr"];
            }
            if (User_Pass.Text.Trim() != User_Pass_Confirm.Text.Trim())
            {
                ResultErr += "<><><>" + this["UserPass_EqualErr"];
            }
            Regex regEmail = kCode.R_checkmail;
            if (!regEmail.IsMatch(User_Email.Text.Trim()))
            {
                ResultErr += "<><><>" + this["Email_FormatErr"];
            }

            if (ResultErr.Length > 0)
            {
                Global._ERR_Page(ResultErr);
            }

            // Each pair holds a field value and the message to show for it. Global.FilterString
            // returns text that is appended to ResultErr, and the round fails when that text is
            // non-empty.
            string[][] _tUnAllowed = new string[6][];
            _tUnAllowed[0] = new string[2];
            _tUnAllowed[0][0] = User_Name.Text.Trim();
            _tUnAllowed[0][1] = this["UserName_UnAllowedErr"];

            _tUnAllowed[1] = new string[2];
            _tUnAllowed[1][0] = User_Pass.Text.Trim();
            _tUnAllowed[1][1] = this["UserPass_UnAllowedErr"];

            _tUnAllowed[2] = new string[2];
            _tUnAllowed[2][0] = User_Pass_Confirm.Text.Trim();
            _tUnAllowed[2][1] = this["UserPassConfirm_UnAllowedErr"];

            _tUnAllowed[3] = new string[2];
            _tUnAllowed[3][0] = User_Question.Text.Trim();
            _tUnAllowed[3][1] = this["Question_UnAllowedErr"];

            _tUnAllowed[4] = new string[2];
            _tUnAllowed[4][0] = User_Answer.Text.Trim();
            _tUnAllowed[4][1] = this["Answer_UnAllowedErr"];

            _tUnAllowed[5] = new string[2];
            _tUnAllowed[5][0] = User_Email.Text.Trim();
            _tUnAllowed[5][1] = this["Email_UnAllowedErr"];

            ResultErr += Global.FilterString(_tUnAllowed);

            if (ResultErr.Length > 0)
            {
                Global._ERR_Page(ResultErr);
            }
        }

        /// <summary>
        /// 检查用户名和Email是否已存在
        /// </summary>
        /// <param name="flag">是否同时检查用户名</param>
        private void InitUser_Email(bool flag)
        {
            // With flag true, the query matches on the name or the email. With flag false it
            // matches on the email only, and @UserName is still passed as "".
            string _ResultErr = "";

            object[][] parameters = new object[2][];

            string sqlText = "SELECT UserName,UserEmail FROM torralin_User WHERE " +
                ((flag) ? "UserName=@UserName OR " : "") +
                "UserEmail=@UserEmail";

            parameters[0] = new object[] { "@UserName", (int)SqlType.NVarChar, (flag == false) ? "" : Global.QueryFilter(User_Name.Text.Trim(), false) };
            parameters[1] = new object[] { "@UserEmail", (int)SqlType.NVarChar, Global.QueryFilter(User_Email.Text.Trim(), false) };

            // query_single gives the first matching row as {UserName, UserEmail}, or an empty
            // array when there is none. If the name matches one row and the email another, only
            // the first row returned is examined, so only one of the two errors can appear.
            string[] _tEmail = sql.query_single(sqlText, parameters, "ixdavan_ChkEmail");
            if (_tEmail.Length > 0)
            {
                // If the returned email equals the typed one, the email is reported as taken.
                // Otherwise the row must have matched on the name, which counts only in sign-up
                // mode.
                if (User_Email.Text.Trim() == _tEmail[1])
                {
                    _ResultErr += "<><><>" + this["Email_ExistErr"];
                }
                else if (flag)
                {
                    _ResultErr += "<><><>" + this["UserName_ExistErr"];
                }
            }
            if (_ResultErr.Length > 0)
            {
                Global._ERR_Page(_ResultErr);
            }
        }

        /// <summary>
        /// 检查原密码是否正确
        /// </summary>
        private void CheckOldPass()
        {
            // Hashes the typed old password with the same filter and MD5 step used when saving,
            // and compares it with the stored hash for FC.UserID. A missing row also counts as a
            // mismatch.
            string _ResultErr = "";
            object[][] parameters = new object[1][];
            parameters[0] = new object[] { "@UserID", (int)SqlType.Int, FC.UserID };
            string[] res = sql.query_single("SELECT UserPassword FROM torralin_User WHERE UserID=@UserID", parameters, "ixdavan_ChkPass");

            if (res.Length == 0 ||
                res[0] != FormsAuthentication.HashPasswordForStoringInConfigFile(Global.QueryFilter(User_Pass_Old.Text.Trim(), false), "md5"))
            {
                _ResultErr += "<><><>" + this["UserPassOld_CheckErr"];
            }
            if (_ResultErr.Length > 0)
            {
                Global._ERR_Page(_ResultErr);
            }
        }
        #endregion
    }
}
