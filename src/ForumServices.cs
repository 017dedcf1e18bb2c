/*
 * Provides ASMX web methods that check whether a user name or email is taken, move a user's
 * private messages into the save box or delete them, send email on the user's behalf, and list a
 * server folder for admins. Each method takes one pipe-delimited string, splits it into fields,
 * and answers with a short status string, usually "0" for refusal or failure and "1" for success.
 * The message methods build a UserControls for the current user and stop when its UserID shows no
 * user. The Sql object in a field serves every query of one service instance and is closed in
 * Dispose. Message-id lists go through SafeIdList before they are placed in IN clauses.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.IO;
using ixdavan.Utility;
using ixdavan.BaseClasses;

namespace ixdavan
{
    [WebService(Namespace = "http://www.forum.example")]
    public class ForumServices : System.Web.Services.WebService
    {
        /// <summary>
        /// Type codes that sit second in every parameter triple of name, type code and value.
        /// TextParam goes with user names and id strings, and IntParam goes with numeric ids and
        /// counters.
        /// </summary>
        private const int TextParam = 3;
        private const int IntParam = 1;

        /// <summary>
        /// Created once per service instance by this field initializer and shared by every query
        /// that instance runs.
        /// </summary>
        Sql sql = SqlProvider.createInstance();
        /// <summary>
        /// Runs the base web service cleanup and then closes the connection that the field
        /// initializer opened.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            sql.DBClose();
        }
        [WebMethod(Description = "Check User Exist", EnableSession = true)]
        public string ChkUser(string Str)
        {
            string[] chk;
            string s;
            // The input is filtered before it is split, so the name and email compared below are
            // the filtered forms.
            Str = Utility.Global.QueryFilter(Str, false);
            chk = Str.Split('|');
            s = "3";
            if (chk[0].Length == 0 || chk[1].Length == 0 || !kCode.R_checkmail.IsMatch(chk[1]))
                return "0";
            string[] res = sql.query_single("SELECT UserName,UserEmail FROM torralin_User WHERE UserName=@UserName OR UserEmail=@UserEmail"
                , new object[][] {
                    new object[] { "@UserName", TextParam, chk[0] }
                  , new object[] { "@UserEmail", TextParam, chk[1] } }, "ixdavan_ChkEmail");
            // An empty array means no user has either value. Otherwise res[1] is the UserEmail
            // column of the returned row.
            if (res.Length > 0)
            {
                if (res[1] == chk[1]) s = "2";
                else s = "1";
            }
            return s;
        }
        /// <summary>
        /// Lowers the current user's cached unread-message count by one. It changes no database row
        /// and does nothing when UserID is not positive.
        /// </summary>
        [WebMethod(Description = "ReadSms Services", EnableSession = true)]
        public void ReadSms() 
        {
            UserControls uc = new UserControls();
            if (uc.UserID >0)
                uc.UserNewSms--;
            
        }
        /// <summary>
        /// Expects "box|ids", where ids is a comma list of message ids. Box 1 selects messages the
        /// user received, box 2 the user's IsOutBox messages, box 3 the user's IsSendBox messages,
        /// and box 4 the save box. Boxes 1 to 3 move matching messages into the save box by setting
        /// IsSaveBox. Box 4 deletes saved messages. The method returns "1" only when the main
        /// update or delete touched a row, and any other box value returns "0".
        /// </summary>
        [WebMethod(Description = "DeleteSms Services", EnableSession = true)]
        public string DeleteSms(string Str)
        {
            string res="0";
            UserControls uc =new UserControls ();
            if (uc.UserID == 0) return res;
            string[] sms_id;
            int n;
            // sms_id[0] is the box code and sms_id[1] is the id list.
            sms_id = Str.Split('|');
            switch (sms_id[0])
            {
                case "1":
                    if (sql.query_none("UPDATE torralin_Message SET IsSaveBox=1 WHERE IsSaveBox=0 AND IsOutBox=0 AND IsSendBox=0 AND Incept=@Incept"
                        + " AND MessageID IN (" + SafeIdList(sms_id[1]) + ")", new object[][] { 
                             new object[] { "@Incept", TextParam, uc.UserName }
                           , new object[] { "@MessageID", TextParam, Utility.Global.QueryFilter(sms_id[1], false) }
                            }, "ixdavan_DeleteSms") > 0)
                    {
                        // This runs after the move, so it counts the unread received messages from
                        // the id list that now sit in the save box and no longer count as new. For
                        // example, 5 new messages with 2 unread ids moved gives n = 3.
                        n = uc.UserNewSms - System.Convert.ToInt32(sql.query_single("SELECT COUNT(*) FROM torralin_Message WHERE IsRead=0 AND IsSaveBox=1 AND IsOutBox=0 AND IsSendBox=0 AND"
                              + " Incept=@Incept AND MessageID IN (" + SafeIdList(sms_id[1]) + ")", new object[][] { 
                               new object[] { "@Incept", TextParam, uc.UserName }
                             , new object[] { "@MessageID", TextParam, Utility.Global.QueryFilter(sms_id[1], false) }
                             }, "ixdavan_DeleteSmsCount")[0]);
                        // Clamps at zero when the cached count is smaller than the number counted,
                        // so NewSms is never stored negative.
                        if (n < 0) n = 0;
                        sql.query_none("UPDATE torralin_User SET NewSms=@NewSms WHERE UserID=@UserID", new object[][] { 
                              new object[] { "@UserID", IntParam, uc.UserID }
                           ,  new object[] { "@NewSms", IntParam, n } }, "ixdavan_DeleteSmsUpdateUser");
                        // Keeps the cached count equal to the value just stored.
                        uc.UserNewSms = n;
                        res = "1";
                    }
                    break;
                case "2":
                    // Matches on Sender, so only messages this user sent are moved.
                    if (sql.query_none("UPDATE torralin_Message SET IsSaveBox=1 WHERE IsOutBox=1 AND IsSendBox=0 AND IsSaveBox=0"
                        + " AND Sender=@Sender AND MessageID IN (" + SafeIdList(sms_id[1]) + ")", new object[][] { 
                             new object[] { "@Sender", TextParam, uc.UserName }
                           , new object[] { "@MessageID", TextParam, Utility.Global.QueryFilter(sms_id[1], false) }
                            }, "ixdavan_DeleteSmsOutBox") > 0)
                        res = "1";
                    break;
                case "3":
                    if (sql.query_none("UPDATE torralin_Message SET IsSaveBox=1 WHERE IsSendBox=1 AND IsOutBox=0 AND IsSaveBox=0"
                        + " AND Sender=@Sender AND MessageID IN (" + SafeIdList(sms_id[1]) + ")", new object[][] { 
                             new object[] { "@Sender", TextParam, uc.UserName }
                           , new object[] { "@MessageID", TextParam, Utility.Global.QueryFilter(sms_id[1], false) }
                            }, "ixdavan_DeleteSmsSendBox") > 0)
                        res = "1";
                    break;
                case "4":
                    // Counted before the delete because the rows are gone afterward. The extra
                    // IsSendBox=0 keeps sent-box copies out of n, so only received and IsOutBox
                    // messages lower the user's sms total.
                    n = System.Convert.ToInt32(sql.query_single("SELECT COUNT(*) FROM torralin_Message WHERE (Incept=@Incept AND IsOutBox=0 AND IsSendBox=0 OR Sender=@Sender AND (IsOutBox=1 OR IsSendBox=1))"
                        + " AND IsSaveBox=1 AND IsSendBox=0 AND MessageID IN (" + SafeIdList(sms_id[1]) + ")", new object[][] { 
                            new object[] { "@Sender", TextParam, uc.UserName }
                          , new object[] { "@Incept", TextParam, uc.UserName }
                          , new object[] { "@MessageID", TextParam, Utility.Global.QueryFilter(sms_id[1], false) }
                            }, "ixdavan_DeleteSmsSaveBoxCount")[0]);
                    if (sql.query_none("DELETE FROM torralin_Message WHERE (Incept=@Incept AND IsOutBox=0 AND IsSendBox=0 OR Sender=@Sender AND (IsOutBox=1 OR IsSendBox=1))"
                        + " AND IsSaveBox=1 AND MessageID IN (" + SafeIdList(sms_id[1]) + ")", new object[][] { 
                            new object[] { "@Sender", TextParam, uc.UserName }
                          , new object[] { "@Incept", TextParam, uc.UserName }
                          , new object[] { "@MessageID", TextParam, Utility.Global.QueryFilter(sms_id[1], false) }
                            }, "ixdavan_DeleteSmsSaveBox") > 0)
                    {
                        // Subtracts n from the cached sms total with a floor of zero. For example,
                        // a total of 4 with n = 6 stores 0, and the cached value is then set to
                        // match.
                        sql.query_none("UPDATE torralin_User SET sms=@sms WHERE UserID=@UserID", new object[][] { 
                               new object[] { "@UserID", IntParam, uc.UserID }
                             , new object[] { "@sms", IntParam, (uc.UserSms - n < 0 ? 0 : uc.UserSms - n) } }, "ixdavan_DeleteSmsSaveBoxUpdateUser");
                        uc.UserSms = (uc.UserSms - n < 0 ? 0 : uc.UserSms - n);
                        res = "1";
                    }
                    break;
            }
            return res;
        }
        /// <summary>
        /// Uses the same box codes as DeleteSms, but Str is only the box number and every matching
        /// message of the user is affected, with no id list.
        /// </summary>
        [WebMethod(Description = "DeleteAllSms Services", EnableSession = true)]
        public string DeleteAllSms(string Str)
        {
            string res= "0";
            int n;
            UserControls uc =new UserControls ();
            if (uc.UserID == 0) return res;
            switch (Str)
            {
                case "1":
                    res = sql.query_none("UPDATE torralin_Message SET IsSaveBox=1 WHERE IsSaveBox=0 AND IsOutBox=0 AND IsSendBox=0"
                        + " AND Incept=@Incept", new object[][] { 
                            new object[] { "@Incept", TextParam, uc.UserName }
                          , new object[] { "@MessageID", TextParam, "" } }, "ixdavan_DeleteSms") > 0 ? "1" : "0";
                    if (res == "1")
                    {
                        // Unlike in DeleteSms, this count is not limited to the moved messages. It
                        // takes every unread received message of the user that is now in the save
                        // box.
                        n = uc.UserNewSms - System.Convert.ToInt32(sql.query_single("SELECT COUNT(*) FROM torralin_Message WHERE IsRead=0 AND IsSaveBox=1 AND IsOutBox=0 AND IsSendBox=0 AND Incept=@Incept"
                            , new object[][] { 
                                new object[] { "@Incept", TextParam, uc.UserName }
                              , new object[] { "@MessageID", TextParam, "" } }, "ixdavan_DeleteSmsCount")[0]);
                        if (n < 0) n = 0;
                        sql.query_none("UPDATE torralin_User SET NewSms=@NewSms WHERE UserID=@UserID", new object[][] { 
                            new object[] { "@UserID", IntParam, uc.UserID }
                          , new object[] { "@NewSms", IntParam, n } }, "ixdavan_DeleteSmsUpdateUser");
                        uc.UserNewSms = n;
                    }
                    break;
                case "2":
                    res = sql.query_none("UPDATE torralin_Message SET IsSaveBox=1 WHERE IsOutBox=1 AND IsSendBox=0 AND IsSaveBox=0"
                        + " AND Sender=@Sender", new object[][] { 
                            new object[] { "@Sender", TextParam, uc.UserName }
                          , new object[] { "@MessageID", TextParam, "" } }, "ixdavan_DeleteSmsOutBox") > 0 ? "1" : "0";
                    break;
                case "3":
                    res = sql.query_none("UPDATE torralin_Message SET IsSaveBox=1 WHERE IsSendBox=1 AND IsOutBox=0 AND IsSaveBox=0"
                        + " AND Sender=@Sender", new object[][] { 
                            new object[] { "@Sender", TextParam, uc.UserName }
                          , new object[] { "@MessageID", TextParam, "" } }, "ixdavan_DeleteSmsSendBox") > 0 ? "1" : "0";
                    break;
                case "4":
                    // Counted before the delete with the same IsSendBox=0 filter as DeleteSms, so
                    // n covers received and IsOutBox messages only.
                    n = System.Convert.ToInt32(sql.query_single("SELECT COUNT(*) FROM torralin_Message WHERE (Incept=@Incept AND IsOutBox=0 AND IsSendBox=0 OR Sender=@Sender AND (IsOutBox=1 OR IsSendBox=1))"
                        + " AND IsSaveBox=1 AND IsSendBox=0", new object[][] { 
                            new object[] { "@Sender", TextParam, uc.UserName }
                          , new object[] { "@Incept", TextParam, uc.UserName }
                          , new object[] { "@MessageID", TextParam, "" } }, "ixdavan_DeleteSmsSaveBoxCount")[0]);
                    if (sql.query_none("DELETE FROM torralin_Message WHERE (Incept=@Incept AND IsOutBox=0 AND IsSendBox=0 OR Sender=@Sender AND (IsOutBox=1 OR IsSendBox=1)) AND IsSaveBox=1", new object[][] { 
                            new object[] { "@Sender", TextParam, uc.UserName }
                          , new object[] { "@Incept", TextParam, uc.UserName }
                          , new object[] { "@MessageID", TextParam, "" } }, "ixdavan_DeleteSmsSaveBox") > 0)
                    {
                        sql.query_none("UPDATE torralin_User SET sms=@sms WHERE UserID=@UserID", new object[][] { 
                             new object[] { "@UserID", IntParam, uc.UserID }
                           , new object[] { "@sms", IntParam, (uc.UserSms - n < 0 ? 0 : uc.UserSms - n) } }, "ixdavan_DeleteSmsSaveBoxUpdateUser");
                        uc.UserSms = (uc.UserSms - n < 0 ? 0 : uc.UserSms - n);
                        res = "1";
                    }
                    else res = "0";
                    break;
            }
            return res;
        }
        /// <summary>
        /// Expects a pipe-delimited string whose third field is a comma-separated recipient list.
        /// The fourth to sixth fields are passed to MailSender.send after the user's email and
        /// name. Users without UserAllowEmail get "0".
        /// </summary>
        [WebMethod(Description = "SendMail Services", EnableSession = true)]
        public string SendMail(string Str)
        {
            UserControls uc =new UserControls ();
            if (!uc.UserAllowEmail )return "0";
            string[] Mailer;
            string res;
            Mailer = Str.Split('|');
            try
            {
                MailSender s = new MailSender(Utility.Config.Instance.Const_String[9]);
                // Sends once per recipient. If a later send throws, the earlier recipients have
                // already been mailed but the result is still "0".
                foreach (string mailto in Mailer[2].Split(','))
                {
                    s.send(uc.UserEmail, uc.UserName, mailto, Mailer[3], Mailer[4], Mailer[5]);
                }
                res = "1";
            }
            catch
            {
                // Any exception, including one from a Str too short to hold the needed fields, is
                // reported as "0" instead of propagating.
                res = "0";
            }
            return res;
        }
        /// <summary>
        /// For admins, maps the virtual path Str to a physical folder and lists its subfolders and
        /// files as full paths. The result is the subfolders joined by "|", then "|||", then the
        /// files joined by "|". Non-admins get "|||", the same text as an empty or unreadable
        /// folder.
        /// </summary>
        [WebMethod(Description = "IOList Services", EnableSession =true)]
        public string IOList(string Str)
        {
            UserControls uc =new UserControls ();
            if (!uc.UserIsAdmin) return "|||";
            string[] dirs = new string[0], files = new string[0];
            // The two listings are tried separately, so a failure in one leaves only that half
            // empty.
            try
            {
                dirs = Directory.GetDirectories(System.Web.HttpContext.Current.Server.MapPath (Str));
            }
            catch 
            {
            }
            try
            {
                files = Directory.GetFiles(System.Web.HttpContext.Current.Server.MapPath (Str));
            }
            catch 
            {
            }
            // For example, one subfolder and two files give "D\sub|||D\a.txt|D\b.txt", so callers
            // should split on "|||" first.
            return string.Join("|", dirs)+"|||"+string.Join("|", files);
        }
        /// <summary>
        /// Rebuilds a comma list, keeping only entries that parse as int after trimming and
        /// rewriting each in its plain form, so " 3, x,07" becomes "3,7". Values that overflow int
        /// are dropped. When nothing parses, it returns "0", so the IN clause is never empty and
        /// the statement stays valid SQL.
        /// </summary>
        private static string SafeIdList(string ids)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            foreach (string id in ids.Split(','))
            {
                int value;
                if (int.TryParse(id.Trim(), out value))
                    list.Add(value.ToString());
            }
            return list.Count > 0 ? string.Join(",", list.ToArray()) : "0";
        }
    }
}
