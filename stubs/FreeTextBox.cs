// Stand-in for the outside control FreeTextBoxControls.FreeTextBox (FreeTextBox, assembly FreeTextBox.dll),
// used by src/old2/HtmlEditor.cs. It is a plain <textarea>: no rich editor, no script.
// ToolbarLayout and EnableHtmlMode are kept for HtmlEditor to set; a textarea has no use for them.
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace FreeTextBoxControls
{
	public class FreeTextBox : Control, IPostBackDataHandler
	{
		private string _toolbarlayout = "";
		private bool _enablehtmlmode = true;
		private string _text = "";

		/// <summary>
		/// 工具栏布局
		/// </summary>
		public string ToolbarLayout
		{
			get { return _toolbarlayout; }
			set { _toolbarlayout = value; }
		}

		/// <summary>
		/// 是否允许切换到HTML模式
		/// </summary>
		public bool EnableHtmlMode
		{
			get { return _enablehtmlmode; }
			set { _enablehtmlmode = value; }
		}

		/// <summary>
		/// 编辑的内容
		/// </summary>
		public string Text
		{
			get { return _text; }
			set { _text = (value == null ? "" : value); }
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string posted = postCollection[postDataKey];
			if (posted == null || posted == _text) return false;
			_text = posted;
			return true;
		}

		public void RaisePostDataChangedEvent()
		{
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Name, this.UniqueID);
			writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
			writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
			writer.Write("\r\n" + HttpUtility.HtmlEncode(_text));
			writer.RenderEndTag();
		}
	}
}
