/*
 * Sends one HTML mail through SmtpClient, using UTF-8 for the subject, body and display names. The
 * constructor fixes host and port. Callers either use the six-argument send, which stores its
 * values in the fields and calls the parameterless send, or set the properties first and call
 * send() directly. Errors from address parsing or SMTP are not caught and reach the caller.
 */
using System;
using System.Net.Mail;
using System.Text;

namespace ixdavan.Utility
{
	/// <summary>
	/// 发送邮件 (通过论坛设置的SMTP服务器, HTML内容, UTF-8编码); 失败时抛出异常
	/// </summary>
	public class MailSender
	{
		/// <summary>
		/// The defaults are port 25, no recipients and no reply-to. These fields persist across
		/// sends on the same instance.
		/// </summary>
		private string _host = "";
		private int _port = 25;
		private string[] _to = new string[0];
		private string _toname = "";
		private string _from = "";
		private string _fromname = "";
		private string _replyto = "";
		private string _subject = "";
		private string _body = "";

		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="smtpServer">SMTP服务器: "主机" 或 "主机:端口"</param>
		public MailSender(string smtpServer)
		{
			string server = (smtpServer == null ? "" : smtpServer.Trim());
			// Splits at the first colon: "host:587" gives host "host" and port 587. A null or
			// blank argument leaves an empty host, and a non-numeric port makes Convert.ToInt32
			// throw.
			int i = server.IndexOf(':');
			if (i >= 0)
			{
				_host = server.Substring(0, i);
				_port = Convert.ToInt32(server.Substring(i + 1));
			}
			else
			{
				_host = server;
			}
		}

		/// <summary>
		/// 收件人地址
		/// </summary>
		public string[] To
		{
			get { return _to; }
			set { _to = value; }
		}

		/// <summary>
		/// 收件人名称
		/// </summary>
		public string ToName
		{
			get { return _toname; }
			set { _toname = value; }
		}

		/// <summary>
		/// 发件人地址
		/// </summary>
		public string From
		{
			get { return _from; }
			set { _from = value; }
		}

		/// <summary>
		/// 发件人名称
		/// </summary>
		public string FromName
		{
			get { return _fromname; }
			set { _fromname = value; }
		}

		/// <summary>
		/// 回复地址 (空时不设)
		/// </summary>
		public string ReplyTo
		{
			get { return _replyto; }
			set { _replyto = value; }
		}

		/// <summary>
		/// 标题
		/// </summary>
		public string Subject
		{
			get { return _subject; }
			set { _subject = value; }
		}

		/// <summary>
		/// 内容 (HTML)
		/// </summary>
		public string Body
		{
			get { return _body; }
			set { _body = value; }
		}

		/// <summary>
		/// 发送一封邮件
		/// </summary>
		public void send(string from, string fromName, string to, string toName, string subject, string body)
		{
			_from = from;
			_fromname = fromName;
			_to = new string[] { to };
			_toname = toName;
			_subject = subject;
			_body = body;
			send();
		}

		/// <summary>
		/// 按已设置的属性发送邮件
		/// </summary>
		public void send()
		{
			MailMessage message = new MailMessage();
			try
			{
				message.From = new MailAddress(_from, _fromname, Encoding.UTF8);
				foreach (string address in _to)
				{
					// Every recipient gets the same display name, ToName.
					message.To.Add(new MailAddress(address, _toname, Encoding.UTF8));
				}
				if (_replyto.Length > 0)
				{
					message.ReplyToList.Add(new MailAddress(_replyto));
				}
				message.Subject = _subject;
				message.SubjectEncoding = Encoding.UTF8;
				message.Body = _body;
				message.BodyEncoding = Encoding.UTF8;
				message.IsBodyHtml = true;

				using (SmtpClient client = new SmtpClient(_host, _port))
					client.Send(message);
			}
			finally
			{
				// The message is disposed whether sending succeeds or throws.
				message.Dispose();
			}
		}
	}
}
