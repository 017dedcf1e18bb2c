/*
 * Loads a server-side text file into an edit box and writes the edited text back. OnInit fills
 * placeholders in the path from the query string, then LoadFile rejects files that are missing or
 * too large, detects the file's encoding and stores its header name in Code. Submit_Click later
 * reuses Code and TextPath to save Data with that same encoding.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using ixdavan.Utility;

namespace ixdavan.Admin
{
	public class A_FILE : ixdavan.BaseClasses.A_BASE
	{
		#region 控件

		protected TextBox Code = new TextBox();
		protected TextBox Data = new TextBox();
		protected Button Submit = new Button();
		protected Literal TextPath = new Literal();
		protected Literal TextSize = new Literal();
		#endregion
		//事件处理

		#region OnInit

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			this.Submit.Click +=new EventHandler(Submit_Click);

			//替换路径中的参数
			MatchCollection theMatches = kCode.R_file.Matches(TextPath.Text);
			for (int i=0; i<theMatches.Count; i++)
			{
				Match theMatch = theMatches[i];
				TextPath.Text = TextPath.Text.Replace(theMatch.ToString(),
					HttpContext.Current.Request.QueryString[theMatches[i].Groups["text"].Value]);
			}

			// Runs only after substitution, because MapPath needs the final path.
			LoadFile();
		}
		#endregion

		#region LoadFile
		private void LoadFile()
		{
			string strPath = HttpContext.Current.Server.MapPath(TextPath.Text.Trim());

			if (!File.Exists(strPath))
			{
				Global._ERR_Page("<><><>"+this["noFile"].Replace("{0}", TextPath.Text.Trim()));
				return;
			}

			FileInfo theFile = new FileInfo(strPath);

			//允许编辑的最大字节数
			long lMaxSize = TextSize.Text.Trim().Length==0
				? 512000L
				: 1024L*Convert.ToInt64(TextSize.Text.Trim());

			if (theFile.Length>=lMaxSize)
			{
				Global._ERR_Page("<><><>"+this["noSize"]
					.Replace("{0}", Convert.ToString(theFile.Length/1024L))
					.Replace("{1}", Convert.ToString(lMaxSize/1024L)));
				return;
			}

			//识别文件编码
			IdentifyEncoding theIdentify = new IdentifyEncoding();
			string strEncoding = theIdentify.GetEncodingString(theFile);
			// GetEncoding throws on an unknown name, so the empty catch keeps UTF-8 as the
			// fallback.
			Encoding theEncoding = Encoding.UTF8;
			try
			{
				theEncoding = Encoding.GetEncoding(strEncoding);
			}
			catch
			{
			}
			Code.Text = theEncoding.HeaderName;

			StreamReader sr = new StreamReader(strPath, theEncoding);
			Data.Text = sr.ReadToEnd();
			sr.Close();
		}
		#endregion

		#region Submit_Click
		private void Submit_Click(object sender, EventArgs e)
		{
			try
			{
				HttpServerUtility Server = HttpContext.Current.Server;
				string strPath = Server.MapPath(TextPath.Text.Trim());

				Encoding theEncoding = Encoding.UTF8;
				try
				{
					theEncoding = Encoding.GetEncoding(Code.Text);
				}
				catch
				{
				}

				// false overwrites the file, and the text is trimmed first.
				StreamWriter sw = new StreamWriter(strPath, false, theEncoding);
				sw.Write(Data.Text.Trim());
				sw.Close();

				//Js提示
				JsInfo(this["jsInfo"].Replace("{0}", TextPath.Text.Trim()));
			}
			catch
			{
				Global._ERR_Page("<><><>"+this["editErr"].Replace("{0}", TextPath.Text.Trim()));
			}
		}
		#endregion
	}
}
