/*
 * A mail form page that blocks access when FC.UserAllowEmail is false, fills its fields from the
 * request on the first load and sends the message on submit. Page_Load copies non-blank query
 * string values and then form values, so a posted value replaces a query value. Page_Submit_Click
 * runs Checkform and builds a Utility.MailSender from the fields and FC's address and name. It
 * reports success with JsInfo and any failure through _ERR_Page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ixdavan
{
	/// <summary>
	/// 發送郵件
	/// </summary>

	public class SendMail : BaseClasses.BASE
	{
		/// <summary>
		/// Send_From and Send_FromName are only filled in; the sender used on submit comes from FC.
		/// </summary>
		protected TextBox Send_From = new TextBox();
		protected TextBox Send_FromName = new TextBox();
		protected TextBox Send_ReplayTo = new TextBox();
		protected TextBox Send_To = new TextBox();
		protected TextBox Send_ToName = new TextBox();
		protected TextBox Send_Subject = new TextBox();
		protected HtmlEditor Send_Body = new HtmlEditor();
		protected Button Send_Submit = new Button();

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			Send_Submit.Click += new EventHandler(this.Page_Submit_Click);

			// This check runs on every request, postbacks included, before any fields are filled.
			if(!FC.UserAllowEmail)
				Utility.Global._ERR_Page("<><><>" + this["Send_UAErr"]);

			// Fields are filled only on the first request; on postback the boxes keep the
			// submitted text.
			if(!Page.IsPostBack){
				Page_Load();
			}
		}
		/// <summary>
		/// Collects every missing-field message, each with the same prefix, so both problems are
		/// passed to _ERR_Page in a single call.
		/// </summary>
		private void Checkform(){
			string MessageStr = "";
			if(Send_To.Text.Trim().Length==0){
				MessageStr += "<><><>" + this["To_NullErr"];
			}
			if(Send_Body.Text.Trim().Length==0){
				MessageStr += "<><><>" + this["Body_NullErr"];
			}
			if(MessageStr.Length > 0){ Utility.Global._ERR_Page(MessageStr); }
		}
		private void Page_Submit_Click(Object sender, EventArgs e){
			// Checkform is called outside the try, so the catch below handles only errors from
			// building or sending the mail.
			Checkform();
			try{
				Utility.MailSender MailSender = new Utility.MailSender(Utility.Config.Instance.Const_String[9]);
				// The mail has exactly one recipient, the trimmed text of Send_To.
				MailSender.To = new string[]{Send_To.Text.Trim()};
				MailSender.ToName = Send_ToName.Text.Trim();
					MailSender.From = FC.UserEmail;
					MailSender.FromName = FC.UserName;
				MailSender.ReplyTo = Send_ReplayTo.Text.Trim();
				MailSender.Subject = Send_Subject.Text.Trim();
				MailSender.Body = Send_Body.Text.Trim();
				MailSender.send();

				JsInfo(this["jsInfo"]);

			}catch{
				// Any exception from building or sending ends in the single Send_Err message, with
				// no details.
				Utility.Global._ERR_Page("<><><>" + this["Send_Err"]);
			}
		}		
		/// <summary>
		/// Each field is read from QueryString and then Form, and is taken only when it is
		/// non-blank after trimming, though the stored text itself is not trimmed.
		/// </summary>
		private void Page_Load(){
			if(HttpContext.Current.Request.QueryString["To"]!=null && HttpContext.Current.Request.QueryString["To"].Trim().Length>0)
				Send_To.Text = HttpContext.Current.Request.QueryString["To"];
			if(HttpContext.Current.Request.Form["To"]!=null && HttpContext.Current.Request.Form["To"].Trim().Length>0)
				Send_To.Text = HttpContext.Current.Request.Form["To"];
			if(HttpContext.Current.Request.QueryString["ToName"]!=null){
				if(HttpContext.Current.Request.QueryString["ToName"].Trim().Length>0){
					Send_ToName.Text = HttpContext.Current.Request.QueryString["ToName"];
				}
			}
			if(HttpContext.Current.Request.Form["ToName"]!=null){
				if(HttpContext.Current.Request.Form["ToName"].Trim().Length>0){
					Send_ToName.Text = HttpContext.Current.Request.Form["ToName"];
				}
			}
			if(HttpContext.Current.Request.QueryString["FromName"]!=null && HttpContext.Current.Request.QueryString["FromName"].Trim().Length>0){
					Send_FromName.Text = HttpContext.Current.Request.QueryString["FromName"];
			}
			if(HttpContext.Current.Request.Form["FromName"]!=null){
				if(HttpContext.Current.Request.Form["FromName"].Trim().Length>0){
					Send_FromName.Text = HttpContext.Current.Request.Form["FromName"];
				}
			}
			if(HttpContext.Current.Request.QueryString["From"]!=null){
				if(HttpContext.Current.Request.QueryString["From"].Trim().Length>0){
					Send_From.Text = HttpContext.Current.Request.QueryString["From"];
				}
			}
			if(HttpContext.Current.Request.Form["From"]!=null){
				if(HttpContext.Current.Request.Form["From"].Trim().Length>0){
					Send_From.Text = HttpContext.Current.Request.Form["From"];
				}
			}
			if(HttpContext.Current.Request.QueryString["ReplayTo"]!=null){
				if(HttpContext.Current.Request.QueryString["ReplayTo"].Trim().Length>0){
					Send_ReplayTo.Text = HttpContext.Current.Request.QueryString["ReplayTo"];
				}
			}
			if(HttpContext.Current.Request.Form["ReplayTo"]!=null){
				if(HttpContext.Current.Request.Form["ReplayTo"].Trim().Length>0){
					Send_ReplayTo.Text = HttpContext.Current.Request.Form["ReplayTo"];
				}
			}

			if(HttpContext.Current.Request.QueryString["Subject"]!=null){
				if(HttpContext.Current.Request.QueryString["Subject"].Trim().Length >0)
					Send_Subject.Text = HttpContext.Current.Request.QueryString["Subject"];
			}
			if(HttpContext.Current.Request.Form["Subject"]!=null){
				if(HttpContext.Current.Request.Form["Subject"].Trim().Length >0)
					Send_Subject.Text = HttpContext.Current.Request.Form["Subject"];
			}

			if(HttpContext.Current.Request.QueryString["Body"]!=null){
				if(HttpContext.Current.Request.QueryString["Body"].Trim().Length >0)
					Send_Body.Text = HttpContext.Current.Request.QueryString["Body"];
			}
			if(HttpContext.Current.Request.Form["Body"]!=null){
				if(HttpContext.Current.Request.Form["Body"].Trim().Length >0)
					Send_Body.Text = HttpContext.Current.Request.Form["Body"];
			}
		}
	}
}
