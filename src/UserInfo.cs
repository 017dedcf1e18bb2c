/*
 * Builds a user-profile display control. Markup is collected into one format string by
 * DataFormatString and by setters gated on the viewer's role, and each of them appends to it.
 * During OnInit, GetProfileData produces 40 profile values: from the current user's own
 * properties, or from one torralin_User row found by ID or name. ReplaceProfileValues and
 * doFormatString then rewrite the format string in place. CreateChildControls emits the string as
 * a single literal. If any template was assigned, it instead adds one ForumControlUIContainer per
 * template, fills each only when the viewer's role matches, and then data-binds.
 */
namespace ixdavan
{
    using System;
    using ixdavan.BaseClasses;
    using ixdavan.Utility;
    using System.Web;
    using System.Web.UI;

    [ParseChildren(true)]
    public partial class UserInfo : ixdavan.BaseClasses.ForumControlUI
    {
        /// <summary>
        /// Each template setter appends its own name plus '|', so this field records the assigned
        /// templates in order, for example "ItemTemplate|GuestTemplate|". An empty value means no
        /// template was set, and CreateChildControls then takes the literal path.
        /// </summary>
        private string templateNames = string.Empty;
        private Control container;
        private ITemplate itemTemplate;
        private ITemplate guestTemplate;
        private ITemplate onlineTemplate;
        private ITemplate moderatorTemplate;
        private ITemplate adminTemplate;
        private ITemplate onlineAdminTemplate;
        private ITemplate allModeratorTemplate;
        /// <summary>
        /// 0 means no ID was given, and -1 forces the current user's own profile (see
        /// GetProfileData).
        /// </summary>
        private int queryUserID;
        /// <summary>
        /// Empty means no name was given; the literal "{0}" also selects the current user's own
        /// profile.
        /// </summary>
        private string queryUserName;
        private Sql sql;
        /// <summary>
        /// Starts true. GetProfileData clears it when the target resolves to the current user,
        /// which swaps the database lookup for the user's own properties.
        /// </summary>
        private bool isOtherUser;
        /// <summary>
        /// When true, GetProfileData fills empty query fields from the request's UserName and
        /// UserID values.
        /// </summary>
        private bool isQueryBinding;
        /// <summary>
        /// DataFormatString and the *Show setters only ever append to this string, and InitVars
        /// rewrites it by reference.
        /// </summary>
        private string formatString;

        public UserInfo()
        {
            this.queryUserID = 0;
            this.queryUserName = string.Empty;
            // Each control gets its own Sql instance, which is used only for the profile lookup.
            this.sql = SqlProvider.createInstance();
            this.isOtherUser = true;
            this.isQueryBinding = false;
            this.formatString = string.Empty;
        }

        /// <summary>
        /// Returns 40 values in the column order of the SELECT below, so callers index the array
        /// the same way whichever branch built it. Resolving the name: a preset QueryUserName wins,
        /// then query-string UserName, then form UserName. An ID is read from the request only when
        /// no name was found and QueryUserID is still 0.
        /// </summary>
        private string[] GetProfileData()
        {
            string[] result;
            if (this.IsQueryBinding)
            {
                if (this.queryUserName.Length == 0)
                {
                    if ((HttpContext.Current.Request.QueryString["UserName"] != null) && (HttpContext.Current.Request.QueryString["UserName"].Length > 0))
                    {
                        this.queryUserName = Global.QueryFilter(HttpContext.Current.Request.QueryString["UserName"], false);
                    }
                }
                if (this.queryUserName.Length == 0)
                {
                    if ((HttpContext.Current.Request.Form["UserName"] != null) && (HttpContext.Current.Request.Form["UserName"].Length > 0))
                    {
                        this.queryUserName = Global.QueryFilter(HttpContext.Current.Request.Form["UserName"], false);
                    }
                }
                // A UserID that fails Global.IsInteger is ignored and the ID stays 0.
                if ((this.queryUserName.Length == 0) && (this.queryUserID == 0) && (HttpContext.Current.Request.QueryString["UserID"] != null) && (HttpContext.Current.Request.QueryString["UserID"].Length > 0) && Global.IsInteger(HttpContext.Current.Request.QueryString["UserID"]))
                {
                    this.queryUserID = System.Convert.ToInt32(HttpContext.Current.Request.QueryString["UserID"]);
                }
                if ((this.queryUserName.Length == 0) && (this.queryUserID == 0) && (HttpContext.Current.Request.Form["UserID"] != null))
                {
                    if ((HttpContext.Current.Request.Form["UserID"].Length > 0) && Global.IsInteger(HttpContext.Current.Request.Form["UserID"]))
                    {
                        this.queryUserID = System.Convert.ToInt32(HttpContext.Current.Request.Form["UserID"]);
                    }
                }
            }

            // Example with current UserID 7: ?UserID=7 gives ID 7 and no name, so the second test
            // clears isOtherUser. ?UserID=42 leaves it true and causes the lookup. No ID and no
            // name, ID -1, or name "{0}" all mean the user's own profile.
            if (((this.queryUserID == 0) && (this.queryUserName.Length == 0)) || (this.queryUserID == -1) || (this.queryUserName == "{0}"))
            {
                this.isOtherUser = false;
            }
            else if ((this.queryUserName.Length == 0) && (this.queryUserID == this.UserID))
            {
                this.isOtherUser = false;
            }
            else if ((this.queryUserID == 0) && (this.queryUserName == this.UserName))
            {
                this.isOtherUser = false;
            }

            // Viewing another user requires UserAllowViewUserProfile; the message passed to the
            // error page comes from the UAProfile_Err resource.
            if (this.isOtherUser && !this.UserAllowViewUserProfile)
            {
                Global._ERR_Page("<><><>" + this["UAProfile_Err"]);
            }

            if (this.isOtherUser)
            {
                string sqlText = "SELECT UserName,UserEmail,usertitle,Article,reann,Sex,homepage,addDate,logins,face,face_Width,face_Height,lastlogin,thislogin,birthday,Oicq,icq,msn,aim,yim,job,location,interest,underwrite,TodayUpload,UserWealth,UserEP,UserCP,UserDel,UserFav,UserMP,TodayPost,TimeSpan,lockuser,NewSms,UserID,TodaySms,sms,UserGroupID,TitlePic FROM torralin_User WHERE ";
                // A positive ID beats a name when both are set, even a name taken from the
                // request.
                if (this.queryUserID > 0)
                {
                    sqlText = sqlText + "UserID=@QueryUserID";
                }
                else if (this.queryUserName.Length > 0)
                {
                    sqlText = sqlText + "UserName=@QueryUserName";
                }
                // Both parameters are always passed, though the WHERE clause uses only one. Each
                // row holds a name, the SqlType code cast to int, and a value.
                object[][] parameters = new object[][] {
                    new object[] { "@QueryUserID", (int)SqlType.Int, this.queryUserID },
                    new object[] { "@QueryUserName", (int)SqlType.NVarChar, this.queryUserName }
                };
                result = this.sql.query_single(sqlText, parameters, "ixdavan_UserProfile");
                // An empty array means no row matched.
                if (result.Length == 0)
                {
                    Global._ERR_Page("<><><>" + this["NoProfile_Err"]);
                }
                return result;
            }

            // For the user's own profile, the current user's properties are copied in the same
            // order as the SELECT list. For example, index 33 holds UserState where the query
            // returns lockuser, and index 35 holds UserID. Keep both lists aligned when adding or
            // moving a field.
            result = new string[40];
            result[0] = this.UserName;
            result[1] = this.UserEmail;
            result[2] = this.UserTitle;
            result[3] = this.UserArticle.ToString();
            result[4] = this.UserReplay.ToString();
            result[5] = this.UserSex;
            result[6] = this.UserWWW;
            result[7] = this.UserAdddate;
            result[8] = this.UserLogins.ToString();
            result[9] = this.UserFace;
            result[10] = this.UserFaceWidth.ToString();
            result[11] = this.UserFaceHeight.ToString();
            result[12] = this.UserLastLogin;
            result[13] = this.UserThisLogin;
            result[14] = this.UserBirthday;
            result[15] = this.UserQQ;
            result[16] = this.UserIcq;
            result[17] = this.UserMsn;
            result[18] = this.UserAim;
            result[19] = this.UserYim;
            result[20] = this.UserJob;
            result[21] = this.UserLocation;
            result[22] = this.UserInterest;
            result[23] = this.UserUnderwrite;
            result[24] = this.UserTodayUpload.ToString();
            result[25] = this.UserWealth.ToString();
            result[26] = this.UserEP.ToString();
            result[27] = this.UserCP.ToString();
            result[28] = this.UserDel.ToString();
            result[29] = this.UserFav.ToString();
            result[30] = this.UserMP;
            result[31] = this.UserTodayPost.ToString();
            result[32] = this.UserTimeSpan.ToString();
            result[33] = this.UserState.ToString();
            result[34] = this.UserNewSms.ToString();
            result[35] = this.UserID.ToString();
            result[36] = this.UserTodaySms.ToString();
            result[37] = this.UserSms.ToString();
            result[38] = this.UserGroupID.ToString();
            result[39] = this.UserTitlePic;
            return result;
        }

        /// <summary>
        /// ItemTemplate is the only template instantiated whatever the viewer's role. Assigning it
        /// twice records its name twice, so two containers are built from the latest value.
        /// </summary>
        [TemplateContainer(typeof(ForumControlUIContainer))]
        public ITemplate ItemTemplate
        {
            get
            {
                return this.itemTemplate;
            }
            set
            {
                this.itemTemplate = value;
                this.templateNames = this.templateNames + "ItemTemplate|";
            }
        }

        /// <summary>
        /// The setter appends instead of replacing, so assigning "a" and then "b" yields "ab". Read
        /// after OnInit, the getter returns the processed text.
        /// </summary>
        public string DataFormatString
        {
            get
            {
                return this.formatString;
            }
            set
            {
                this.formatString += value;
            }
        }

        /// <summary>
        /// Profile substitution happens here. Text appended after OnInit, or QueryUserID and
        /// QueryUserName set afterwards, have no effect unless InitVars runs again.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.InitVars();
        }

        /// <summary>
        /// Fetches the profile data first, which may mean a permission check and a query. It then
        /// passes formatString by reference to ReplaceProfileValues and afterwards to
        /// doFormatString, in that order.
        /// </summary>
        public void InitVars()
        {
            this.ReplaceProfileValues(ref this.formatString, this.GetProfileData());
            this.doFormatString(ref this.formatString);
        }

        /// <summary>
        /// Every recorded name gets its own container built from the same formatString. The
        /// container is added even when the role check skips instantiation, so it may be empty.
        /// Example: "ItemTemplate|GuestTemplate|" for a logged-in viewer yields two containers, and
        /// the second one is empty.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (this.templateNames.Length <= 0)
            {
                this.Controls.Add(new LiteralControl(this.formatString));
                return;
            }
            // Drops the trailing '|' so Split returns no empty final entry.
            this.templateNames = this.templateNames.Substring(0, this.templateNames.Length - 1);
            string[] names = this.templateNames.Split(new char[] { '|' });
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                this.container = new ForumControlUIContainer(this.formatString);
                if (name == "ItemTemplate")
                {
                    this.itemTemplate.InstantiateIn(this.container);
                }
                if ((name == "GuestTemplate") && (this.UserID == 0))
                {
                    this.guestTemplate.InstantiateIn(this.container);
                }
                if ((name == "OnlineTemplate") && (this.UserID > 0))
                {
                    this.onlineTemplate.InstantiateIn(this.container);
                }
                if ((name == "ModeratorTemplate") && (this.UserIsSuperModerator || this.UserIsThisModerator))
                {
                    this.moderatorTemplate.InstantiateIn(this.container);
                }
                if ((name == "AdminTemplate") && this.UserIsAdmin)
                {
                    this.adminTemplate.InstantiateIn(this.container);
                }
                if ((name == "OnlineAdminTemplate") && Global.ChkOnlineAdmin())
                {
                    this.onlineAdminTemplate.InstantiateIn(this.container);
                }
                if ((name == "AllModeratorTemplate") && (this.UserIsSuperModerator || this.UserIsModerator))
                {
                    this.allModeratorTemplate.InstantiateIn(this.container);
                }
                this.Controls.Add(this.container);
            }
            // Binds once, after all containers are added, so binding expressions inside every
            // instantiated template are evaluated.
            this.DataBind();
        }

        /// <summary>
        /// Instantiated only for a guest, meaning UserID is 0.
        /// </summary>
        [TemplateContainer(typeof(ForumControlUIContainer))]
        public ITemplate GuestTemplate
        {
            get
            {
                return this.guestTemplate;
            }
            set
            {
                this.guestTemplate = value;
                this.templateNames = this.templateNames + "GuestTemplate|";
            }
        }

        /// <summary>
        /// Write-only. The text is appended only if the viewer is a guest (UserID 0) when the
        /// property is set; otherwise it is dropped. The other *Show setters likewise test the role
        /// at set time.
        /// </summary>
        public string GuestShow
        {
            set
            {
                if (this.UserID == 0)
                {
                    this.formatString += value;
                }
            }
        }

        /// <summary>
        /// Instantiated only when UserID is above 0.
        /// </summary>
        [TemplateContainer(typeof(ForumControlUIContainer))]
        public ITemplate OnlineTemplate
        {
            get
            {
                return this.onlineTemplate;
            }
            set
            {
                this.onlineTemplate = value;
                this.templateNames = this.templateNames + "OnlineTemplate|";
            }
        }

        /// <summary>
        /// Appended only for a logged-in viewer, meaning UserID is above 0.
        /// </summary>
        public string OnlineShow
        {
            set
            {
                if (this.UserID > 0)
                {
                    this.formatString += value;
                }
            }
        }

        /// <summary>
        /// Uses the same role test as ModeratorShow: super moderator or UserIsThisModerator.
        /// </summary>
        [TemplateContainer(typeof(ForumControlUIContainer))]
        public ITemplate ModeratorTemplate
        {
            get
            {
                return this.moderatorTemplate;
            }
            set
            {
                this.moderatorTemplate = value;
                this.templateNames = this.templateNames + "ModeratorTemplate|";
            }
        }

        /// <summary>
        /// Appended only when the viewer is a super moderator or UserIsThisModerator holds.
        /// </summary>
        public string ModeratorShow
        {
            set
            {
                if (this.UserIsSuperModerator || this.UserIsThisModerator)
                {
                    this.formatString += value;
                }
            }
        }

        [TemplateContainer(typeof(ForumControlUIContainer))]
        public ITemplate AdminTemplate
        {
            get
            {
                return this.adminTemplate;
            }
            set
            {
                this.adminTemplate = value;
                this.templateNames = this.templateNames + "AdminTemplate|";
            }
        }

        /// <summary>
        /// Appended only when UserIsAdmin holds, the same test as AdminTemplate.
        /// </summary>
        public string AdminShow
        {
            set
            {
                if (this.UserIsAdmin)
                {
                    this.formatString += value;
                }
            }
        }

        [TemplateContainer(typeof(ForumControlUIContainer))]
        public ITemplate OnlineAdminTemplate
        {
            get
            {
                return this.onlineAdminTemplate;
            }
            set
            {
                this.onlineAdminTemplate = value;
                this.templateNames = this.templateNames + "OnlineAdminTemplate|";
            }
        }

        /// <summary>
        /// Appended only when Global.ChkOnlineAdmin() returns true, the same test as
        /// OnlineAdminTemplate.
        /// </summary>
        public string OnlineAdminShow
        {
            set
            {
                if (Global.ChkOnlineAdmin())
                {
                    this.formatString += value;
                }
            }
        }

        [TemplateContainer(typeof(ForumControlUIContainer))]
        public ITemplate AllModeratorTemplate
        {
            get
            {
                return this.allModeratorTemplate;
            }
            set
            {
                this.allModeratorTemplate = value;
                this.templateNames = this.templateNames + "AllModeratorTemplate|";
            }
        }

        /// <summary>
        /// Used in the SQL whenever it is above 0; -1 forces the user's own profile. It must be set
        /// before OnInit to take effect.
        /// </summary>
        public int QueryUserID
        {
            get
            {
                return this.queryUserID;
            }
            set
            {
                this.queryUserID = value;
            }
        }

        public string QueryUserName
        {
            get
            {
                return this.queryUserName;
            }
            set
            {
                this.queryUserName = value;
            }
        }

        /// <summary>
        /// Must be true for the request's UserName and UserID values to be read.
        /// </summary>
        public bool IsQueryBinding
        {
            get
            {
                return this.isQueryBinding;
            }
            set
            {
                this.isQueryBinding = value;
            }
        }

        /// <summary>
        /// Tests UserIsModerator rather than UserIsThisModerator, the same test as
        /// AllModeratorTemplate.
        /// </summary>
        public string AllModeratorShow
        {
            set
            {
                if (this.UserIsSuperModerator || this.UserIsModerator)
                {
                    this.formatString += value;
                }
            }
        }
    }
}
