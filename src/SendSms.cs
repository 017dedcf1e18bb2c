/*
 * Serves a page for composing and sending a private message. During init it checks the sender's
 * permission and daily quota. On the first request it pre-fills the form from the query string or
 * posted data. On either button click it validates the input, checks the receiver, then sends or
 * saves a draft through SmsModule. LoadMessage, VerifyData and CheckReceiver share the page's
 * controls as state, and CheckReceiver leaves the receiver row it looked up in userInfo. Each
 * failure is reported through Global._ERR_Page with a resource text taken from the page indexer.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using ixdavan.Utility;
using ixdavan.FunctionModules;

namespace ixdavan
{
	public class SendSms:ixdavan.BaseClasses.BASE
	{
		protected TextBox		SmsTo=new TextBox();
		protected DropDownList	Friend=new DropDownList();
		protected TextBox		Topic=new TextBox();
		protected TextBox		VerifyNum=new TextBox();
		protected HtmlEditor	Body=new HtmlEditor();
		protected Button		Submit=new Button();
		protected Button		Save=new Button();
		protected Literal		DraftID=new Literal();

		/// <summary>
		/// One data-access instance per page object, shared by LoadMessage and CheckReceiver.
		/// </summary>
		Sql					db=SqlProvider.createInstance();
		/// <summary>
		/// Empty until CheckReceiver fills it with the receiver's UserID, sms value and
		/// UserGroupID, in that order.
		/// </summary>
		string[]			userInfo=new string[0];

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// The permission check runs before the click handlers are wired, so a user without
			// access is stopped before any send or save.
			CheckSmsPermission();
			Submit.Click += new EventHandler(Submit_Click);
			Save.Click += new EventHandler(Save_Click);
			// The form is pre-filled only on the first request; on postback the values the user
			// typed are kept.
			if (!Page.IsPostBack)
			{
				LoadMessage();
			}
		}

		#region Permission
		private void CheckSmsPermission()
		{
			if(! FC.UserAllowSms){ Global._ERR_Page( "<><><>" + this["Send_UAErr"] );}
			
			// A daily limit of zero or less means no limit; with a limit of 10, a user whose count
			// for today is 10 is refused.
			if( FC.UserSmsDayCount > 0 )
			{
				if( FC.UserTodaySms >= FC.UserSmsDayCount )
				{
					string err="<><><>" + this["SendCount_UAErr"];
					Global._ERR_Page( err );
				}
			}
		}
		#endregion

		#region Pageload
		private void LoadMessage()
		{
			HttpRequest request=HttpContext.Current.Request;
			// Starts with one parameter slot; the draft, reply and forward branches replace it
			// with a two-slot array.
			object[][] pars={new object[3]};

			//添加好友列表
			//	Friend
			pars[0]=new object[3]{"@UserID",(int)SqlType.NVarChar,FC.UserID};
			
			DataTable dt_friend=db.query_multiline_DataTable("SELECT u.UserName FROM torralin_Friend f INNER JOIN torralin_User u ON f.FriendID=u.UserID WHERE f.UserID=@UserID",pars,"ixdavan_SMSFriend");
			// Each friend's user name is used as both the text and the value of its list item.
			foreach(DataRow dr_friend in dt_friend.Rows)
			{
				Friend.Items.Add( new ListItem( dr_friend[0].ToString() , dr_friend[0].ToString() ) );
			}

			// A SendTo value, from the query string first and then from the posted form, only sets
			// the receiver and returns, so MessageID, ReID and FwID are then ignored.
			if( request.QueryString["SendTo"] != null )
			{
				SmsTo.Text=request.QueryString["SendTo"];
				return;
			}
			else if( request.Form["SendTo"] != null )
			{
				SmsTo.Text=request.Form["SendTo"];
				return;
			}

			//-->[?OutBoxID]
			if( request.QueryString["MessageID"] != null 
				&& Global.IsInteger( request.QueryString["MessageID"] ) 
				&& Convert.ToInt32( request.QueryString["MessageID"] ) > 0)
			{
				// Only one of MessageID, ReID and FwID is used, checked in that order, and each
				// must be a positive integer. A draft loads only if the current user is its sender
				// and it is still flagged as out box with the other two box flags at 0.
				pars=new object[2][];
				pars[0]=new object[3]{"@Sender",(int)SqlType.NVarChar,FC.UserName};
				pars[1]=new object[3]{"@MessageID",(int)SqlType.Int,request.QueryString["MessageID"]};
				
				DataTable dt_draft=db.query_multiline_DataTable("SELECT Incept,Topic,Body FROM torralin_Message WHERE Sender=@Sender AND IsOutBox=1 AND IsSendBox=0 AND IsSaveBox=0 AND MessageID=@MessageID",pars,"ixdavan_SMSOutBox");
				if( dt_draft.Rows.Count > 0 )
				{
					// Keeping the draft's ID lets rDraftID pass it to SmsModule when this draft is
					// later sent or saved.
					DraftID.Text=request.QueryString["MessageID"];
					SmsTo.Text=dt_draft.Rows[0][0].ToString();
					Topic.Text=dt_draft.Rows[0][1].ToString();
					Body.Text=dt_draft.Rows[0][2].ToString();
				}
			}
			//-->[?ReID]
			else if( request.QueryString["ReID"] != null 
				&& Global.IsInteger( request.QueryString["ReID"] )
				&& Convert.ToInt32( request.QueryString["ReID"] ) > 0)
			{
				// A reply works from a message the current user received, and that message's
				// sender becomes the receiver.
				pars=new object[2][];
				pars[0]=new object[3]{"@Incept",(int)SqlType.NVarChar,FC.UserName};
				pars[1]=new object[3]{"@MessageID",(int)SqlType.Int,request.QueryString["ReID"]};
				
				DataTable dt_re=db.query_multiline_DataTable("SELECT Sender,Topic,Body,Adddate FROM torralin_Message WHERE Incept=@Incept AND IsOutBox=0 AND IsSendBox=0 AND IsSaveBox=0 AND MessageID=@MessageID",pars,"ixdavan_SMSRe");
				if( dt_re.Rows.Count > 0 )
				{
					SmsTo.Text=dt_re.Rows[0][0].ToString();
					Topic.Text="Re: " + dt_re.Rows[0][1].ToString();
					Body.Text=dt_re.Rows[0][2].ToString();
					
					// Existing quote blocks are stripped with both patterns before the body goes
					// through kbb_UBB and is wrapped in a new [quote=sender,date] block, so old
					// quotes are not carried inside the new one.
					Body.Text=kCode.R_quote.Replace( Body.Text , "" );
					Body.Text=kCode.R_quote1.Replace( Body.Text , "" );

					Body.Text="[quote=" + dt_re.Rows[0][0].ToString() + ","  + dt_re.Rows[0][3].ToString() + "]" + new kCode().kbb_UBB( Body.Text ) + "[/quote]";
				}
			}
			//-->[?FwID]
			else if( request.QueryString["FwID"] != null 
				&& Global.IsInteger( request.QueryString["FwID"] )
				&& Convert.ToInt32( request.QueryString["FwID"] ) > 0)
			{
				pars=new object[2][];
				pars[0]=new object[3]{"@Incept",(int)SqlType.NVarChar,FC.UserName};
				pars[1]=new object[3]{"@MessageID",(int)SqlType.Int,request.QueryString["FwID"]};
				
				DataTable dt_fw=db.query_multiline_DataTable("SELECT Sender,Topic,Body,Adddate FROM torralin_Message WHERE Incept=@Incept AND IsOutBox=0 AND IsSendBox=0 AND IsSaveBox=0 AND MessageID=@MessageID",pars,"ixdavan_SMSFw");
				if( dt_fw.Rows.Count > 0 )
				{
					// A forward builds the topic and quoted body like a reply but leaves the
					// receiver empty for the user to fill in.
					Topic.Text="Fw: " + dt_fw.Rows[0][1].ToString();
					Body.Text=dt_fw.Rows[0][2].ToString();
					
					Body.Text=kCode.R_quote.Replace( Body.Text , "" );
					Body.Text=kCode.R_quote1.Replace( Body.Text , "" );

					Body.Text="[quote=" + dt_fw.Rows[0][0].ToString() + ","  + dt_fw.Rows[0][3].ToString() + "]" + new kCode().kbb_UBB( Body.Text ) + "[/quote]";
				}
			}
		}
		#endregion

		#region VerifyData
		private void VerifyData()
		{
			// Errors accumulate, each after the same separator literal, so every failing field is
			// reported on one error page.
			string err="";

			//接收人
			if( SmsTo.Text.Trim().Length == 0 ){ err+="<><><>" + this["SmsTo_NullErr"];}
			//标题
			if( Topic.Text.Trim().Length == 0 ){ err+="<><><>" + this["Topic_NullErr"];}
			//内容
			string content=kCode.R_quote.Replace( Body.Text.Trim() , string.Empty );
			content=kCode.R_quote.Replace( content , string.Empty );
			// A body that is empty once quote blocks are removed counts as empty.
			if( content.Length==0 ){ err+="<><><>" + this["Body_NullErr"];}

			//验证码
			if( VerifyNum.Visible )
			{
				// The code is checked only when the VerifyNum box is visible, and a missing
				// session value counts as a mismatch. The session value is cleared after every
				// check, so each code can be tried only once.
				object kvcode=kSession.getValue( kSession.cacheSession.VCode );
				if( kvcode != null )
				{
					if( VerifyNum.Text.Trim() != kvcode.ToString() )
					{
						err+="<><><>" + this["VerifyNum_EqualErr"];
					}
				}
				else
				{
					err+="<><><>" + this["VerifyNum_EqualErr"];
				}
				//销毁Session
				kSession.setValue( kSession.cacheSession.VCode , null );
			}

			if( err.Length>0 ){ Global._ERR_Page( err );}

			// Filtering runs after validation, on values that already passed: the topic goes
			// through QueryFilter and the body through FilterScript.
			Topic.Text			= Global.QueryFilter( Topic.Text , true );
			Body.Text			= Global.FilterScript( Body.Text );

			// The body goes through kbb_UnHTML only when FC.UserAllowPostHtml is false and
			// Body.IsHtml is also false.
			if ( !FC.UserAllowPostHtml && !Body.IsHtml )
			{
				Body.Text			= new kCode().kbb_UnHTML( Body.Text );
			}
		}

		private void CheckReceiver()
		{
			object[][] pars={new object[3]};
			//-->检查用户
			pars[0]=new object[3]{"@UserName",(int)SqlType.NVarChar,Global.QueryFilter( SmsTo.Text.Trim() , false )};
			// The receiver name is trimmed and filtered before lookup; an empty result means no
			// such user.
			userInfo=db.query_single("SELECT UserID,sms,UserGroupID FROM torralin_User WHERE UserName=@UserName",pars,"ixdavan_SMSChkUser");

			if( userInfo.Length == 0 )
			{
				Global._ERR_Page( "<><><>" + this["Profile_NullErr"] );
				return;
			}

			DataRow dr=kCache.Instance.searchRow(kCache.cacheTable.cacheUserGroup, Convert.ToInt32(userInfo[2]), "", "", false);
			// The receiver group's UA value is split on commas, and its field at index 32 is the
			// limit. If that field is 50 and the receiver's sms value is 50 or more, the message
			// is refused.
			int MaxGet=Convert.ToInt32( dr["UA"].ToString().Split(new char[]{','})[32] );

			//-->检查用户收件箱是否已满
			if( Convert.ToInt32( userInfo[1] ) >= MaxGet ){ Global._ERR_Page( "<><><>" + this["SmsTo_FullErr"] );}
		}
		#endregion

		#region Return postdata
		int rDraftID()
		{
			// Empty text, as on a new message, yields 0. Text that fails to parse, including
			// values beyond int range, also yields 0 through the catch, while "12" yields 12.
			if( DraftID.Text.Length == 0 ){ return 0;}

			try
			{
				return int.Parse( DraftID.Text );
			}
			catch
			{
				return 0;
			}
		}
		#endregion

		#region ButtonClick
		private void Submit_Click(object sender , EventArgs e)
		{
			// Validation and the receiver check run before the send, so the module receives the
			// filtered topic and body.
			VerifyData();
			CheckReceiver();
			
			//-->Send
			if( ! SmsModule.SendSms( FC.UserName , SmsTo.Text , Topic.Text , Body.Text , rDraftID() ) )
			{
				Global._ERR_Page( "<><><>" + this["SendErr"] );
			}
			else
			{
				Global._INFO_Page( this["SendSucess_Title"] + "<><><>" + this["SendSucess_Body"] );
			}
		}

		private void Save_Click(object sender , EventArgs e)
		{
			// Saving a draft goes through the same checks as sending, so a draft also needs an
			// existing receiver whose count is below the limit.
			VerifyData();
			CheckReceiver();
			
			//-->Save

			if( ! SmsModule.DraftSms( FC.UserName , SmsTo.Text , Topic.Text , Body.Text , rDraftID() ) )
			{
				Global._ERR_Page( "<><><>" + this["SaveErr"] );
			}
			else
			{
				Global._INFO_Page( this["SaveSucess_Title"] + "<><><>" + this["SaveSucess_Body"] );
			}
		}
		#endregion
	}
}
