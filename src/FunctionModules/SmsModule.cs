/*
 * Stores site short messages in torralin_Message and keeps the per-user counters in torralin_User,
 * the online cache and UserControls in step. SendSms either turns an existing draft into the
 * recipient's copy or inserts a new one, then adds a send-box copy, raises the recipient's NewSms
 * and sms counts and the sender's TodaySms, skipping every later step once one affects no rows.
 * DraftSms saves or edits a draft in the sender's out box. Both commit only when every step
 * succeeded and the Sql object reports no error.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

using ixdavan.Utility;
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;

namespace ixdavan.FunctionModules
{
    public class SmsModule
    {
        /// <summary>
        /// Sends as a regular user, with a new message row and a transaction of its own.
        /// </summary>
        public static bool SendSms(string Sender, string Incept, string Topic, string Body)
        {
            return SendSms(Sender, Incept, Topic, Body, 0, false, null);
        }

        /// <summary>
        /// When DraftID is positive, that draft row is reused as the recipient's copy.
        /// </summary>
        public static bool SendSms(string Sender, string Incept, string Topic, string Body, int DraftID)
        {
            return SendSms(Sender, Incept, Topic, Body, DraftID, false, null);
        }

        /// <summary>
        /// IsSystem skips the sender's counter changes and adds 0 instead of 1 to the recipient's
        /// sms. A query already inside a transaction is joined, and commit and rollback are left to
        /// its owner, so on a false result the caller must roll back.
        /// </summary>
        public static bool SendSms(string Sender, string Incept, string Topic, string Body, int DraftID, bool IsSystem, Sql query)
        {
            // Cleared by any step whose statement reports no affected rows; each later step runs
            // only while it is still true.
            bool existSender = true;

            // Read before a transaction may be started below, so it tells whether the transaction
            // belongs to the caller.
            bool isQueryTrans = (query != null && query.IsInTrans);            

            if (query == null)//query为空，创建新的事物
            {
                query = SqlProvider.createInstance();
            }

            if (!query.IsInTrans)//不存在事物，创建新的事物
            {
                query.BeginTrans();
            }

            /*===RollBack===*/
            if (DraftID > 0)
            {
                // The draft row becomes the recipient's message by clearing IsOutBox and
                // refreshing Incept, Topic, Body and Adddate.
                if (query.query_none(
                    "UPDATE torralin_Message SET Incept=@Incept,Topic=@Topic,Body=@Body,IsOutBox=@IsOutBox,Adddate=@Adddate WHERE MessageID=@MessageID",
                    "ixdavan_Draft2InBox",
                    new object[][] { 
                        new object[]{"@Incept",SqlDbType.VarChar,Incept},
                        new object[]{"@Topic",SqlDbType.VarChar,Topic},
                        new object[]{"@Body",SqlDbType.Text,Body},
                        new object[]{"@IsOutBox",SqlDbType.Bit,false},
                        new object[]{"@Adddate",SqlDbType.SmallDateTime,DateTime.Now},
                        new object[]{"@MessageID",SqlDbType.Int,DraftID}
                    }) <= 0) existSender = false;

                if (existSender && !IsSystem)
                {
                    // Reverses the +1 that DraftSms added to the sender's sms when it saved this
                    // draft: if saving took sms from 4 to 5, sending brings it back to 4.
                    if (query.query_none(
                        "UPDATE torralin_User SET sms=sms+@sms WHERE UserName=@UserName",
                        "ixdavan_SMSUpdateSaveSender",
                        new object[][] { 
                            new object[]{"@sms",SqlDbType.Int,-1},
                            new object[]{"@UserName",SqlDbType.VarChar,Sender}
                        }) > 0)
                    {
                        new UserControls().UserSms -= 1;
                    }
                    else
                    {
                        existSender = false;
                    }
                }
            }
            else
            {
                // Without a draft, the recipient's copy is inserted with no box flag set here.
                if (query.query_none(
                    "INSERT INTO torralin_Message(Sender,Incept,Topic,Body,Adddate) VALUES(@Sender,@Incept,@Topic,@Body,@Adddate)",
                     "ixdavan_InsertSms",
                     new object[][] { 
                        new object[]{"@Sender",SqlDbType.VarChar,Sender},
                        new object[]{"@Incept",SqlDbType.VarChar,Incept},
                        new object[]{"@Topic",SqlDbType.VarChar,Topic},
                        new object[]{"@Body",SqlDbType.Text,Body},
                        new object[]{"@Adddate",SqlDbType.SmallDateTime,DateTime.Now}
                    }) <= 0) existSender = false;
            }
            /*===RollBack===*/



            /*===RollBack===*/
            if (existSender)
            {
                // A second row flagged IsSendBox is the sender's copy, written in both the draft
                // and non-draft cases.
                if (query.query_none(
                  "INSERT INTO torralin_Message(Sender,Incept,Topic,Body,IsSendBox,Adddate) VALUES(@Sender,@Incept,@Topic,@Body,@IsSendBox,@Adddate)",
                   "ixdavan_InsertSmsSendBox",
                   new object[][] { 
                        new object[]{"@Sender",SqlDbType.VarChar,Sender},
                        new object[]{"@Incept",SqlDbType.VarChar,Incept},
                        new object[]{"@Topic",SqlDbType.VarChar,Topic},
                        new object[]{"@Body",SqlDbType.Text,Body},
                        new object[]{"@IsSendBox",SqlDbType.Bit,true},
                        new object[]{"@Adddate",SqlDbType.SmallDateTime,DateTime.Now}
                    }) <= 0) existSender = false;
            }
            /*===RollBack===*/



            /*===RollBack===*/
            if (existSender)
            {
                // Matched by recipient name, so an unknown recipient affects no rows and fails the
                // whole send.
                if (query.query_none(
                    "UPDATE torralin_User SET NewSms=NewSms+1,sms=sms+@sms WHERE UserName=@UserName",
                    "ixdavan_SMSUpdateIncept",
                     new object[][] { 
                        new object[]{"@sms",SqlDbType.Int,IsSystem ? 0 : 1},
                        new object[]{"@UserName",SqlDbType.VarChar,Incept}
                    }) <= 0) existSender = false;
            }
            /*===RollBack===*/


            /*===Cache===*/
            if (existSender)
            {
                // Apostrophes are doubled so the name stays inside the quoted filter literal, e.g.
                // a'b gives UserName='a''b'.
                DataRow dr = kCache.Instance.searchRow(kCache.cacheTable.cacheOnline, null, "UserName='" + (Incept == null ? null : Incept.Replace("'", "''")) + "'", "", false);
                // Only a recipient found in the online cache has its cached NewSms raised, in the
                // row keyed by its OnlineID.
                if (dr != null)
                {
                    kCache.Instance.updateRow(kCache.cacheTable.cacheOnline, "", "", new object[][] { new object[] { "NewSms", (int)dr["NewSms"] + 1, kCache.columnType.Int32 } }, true, (long)dr["OnlineID"]);
                }
            }
            /*===Cache===*/


            /*===RollBack===*/
            if (existSender && !IsSystem)
            {
                if (query.query_none(
                    "UPDATE torralin_User SET TodaySms=TodaySms+1 WHERE UserName=@UserName",
                     "ixdavan_SMSUpdateSender",
                     new object[][] { 
                        new object[]{"@UserName",SqlDbType.VarChar,Sender},
                    }) > 0)
                {
                    new UserControls().UserTodaySms += 1;
                }
                else
                {
                    existSender = false;
                }
            }
            /*===RollBack===*/

            if (existSender == false || query.IsErr == true)
            {
                // Rollback and commit run only for a transaction this call began itself.
                if (!isQueryTrans)
                {
                    query.RollBackTrans();
                }
                return false;
            }
            else
            {
                if (!isQueryTrans)
                {
                    query.CommitTrans();
                }
            }
            return true;
        }


        public static bool DraftSms(string Sender, string Incept, string Topic, string Body)
        {
            return DraftSms(Sender, Incept, Topic, Body, 0);
        }

        /// <summary>
        /// Always opens its own transaction, since no Sql object can be passed in.
        /// </summary>
        public static bool DraftSms(string Sender, string Incept, string Topic, string Body, int DraftID)
        {           
            Sql query = SqlProvider.createInstance();//定义事物

            bool exist = true; 
            query.BeginTrans();

            /*=====存短信=====*/
            string sql = "";
            string sp_proc = "";
            object[][] param;
            // 修改草稿
            if (DraftID > 0)
            {
                // Editing changes recipient, topic, body and date but not Sender or IsOutBox, and
                // leaves the counters alone.
                sql = "UPDATE torralin_Message SET Incept=@Incept,Topic=@Topic,Body=@Body,Adddate=@Adddate WHERE MessageID=@MessageID";
                sp_proc = "ixdavan_UpdateDraft";
                param = new object[][] { 
                    new object[]{"@Incept",SqlDbType.VarChar,Incept},
                    new object[]{"@Topic",SqlDbType.VarChar,Topic},
                    new object[]{"@Body",SqlDbType.Text,Body},
                    new object[]{"@Adddate",SqlDbType.SmallDateTime,DateTime.Now},
                    new object[]{"@MessageID",SqlDbType.Int,DraftID}
                };
            }
            else // 新增
            {
                // A new draft is a row with IsOutBox true; SendSms clears that flag when it sends
                // the draft.
                sql = "INSERT INTO torralin_Message(Sender,Incept,Topic,Body,IsOutBox,Adddate) VALUES(@Sender,@Incept,@Topic,@Body,@IsOutBox,@Adddate)";
                sp_proc = "ixdavan_SaveSms";
                param = new object[][] { 
                    new object[]{"@Sender",SqlDbType.VarChar,Sender},
                    new object[]{"@Incept",SqlDbType.VarChar,Incept},
                    new object[]{"@Topic",SqlDbType.VarChar,Topic},
                    new object[]{"@Body",SqlDbType.Text,Body},
                    new object[]{"@IsOutBox",SqlDbType.Bit,true},
                    new object[]{"@Adddate",SqlDbType.SmallDateTime,DateTime.Now}
                };
            }

            // A positive DraftID matching no row affects nothing, and the transaction is rolled
            // back.
            if (query.query_none(
              sql,
               sp_proc,
               param) <= 0)
            {
                exist = false;
            }

            /*=====更新数=====*/
            if (exist && DraftID <= 0)
            {
                // Only a newly created draft raises the sender's sms by 1.
                if (query.query_none(
                    "UPDATE torralin_User SET sms=sms+@sms WHERE UserName=@UserName",
                    "ixdavan_SMSUpdateSaveSender",
                    new object[][] { 
                            new object[]{"@sms",SqlDbType.Int,1},
                            new object[]{"@UserName",SqlDbType.VarChar,Sender}
                        }) <= 0)
                {
                    exist = false;
                }
                else
                {
                    UserControls uc = new UserControls();
                    int sms = uc.UserSms + 1;
                    uc.UserSms = sms;
                }
            }

            // Either a failed step or IsErr on the Sql object rolls back every statement of this
            // transaction.
            if (!exist || query.IsErr == true)
            {
                query.RollBackTrans();//回滚
                return false;
            }
            else
            {
                query.CommitTrans();
            }


            return true;
        }
    }
}
