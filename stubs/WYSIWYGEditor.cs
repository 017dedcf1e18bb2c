// Stand-in for the outside control InnovaStudio.WYSIWYGEditor (InnovaStudio WYSIWYG Editor for ASP.NET, assembly WYSIWYGEditor.dll),
// used by src/old2/HtmlEditor.cs. It is a plain <textarea>: no rich editor, no script.
// ButtonFeatures is kept for HtmlEditor to set; a textarea has no use for it.
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace InnovaStudio
{
	public class WYSIWYGEditor : Control, IPostBackDataHandler
	{
		private string _buttonfeatures = "";
		private string _content = "";

		/// <summary>
		/// 工具栏按钮
		/// </summary>
		public string ButtonFeatures
		{
			get { return _buttonfeatures; }
			set { _buttonfeatures = value; }
		}

		/// <summary>
		/// 编辑的内容
		/// </summary>
		public string Content
		{
			get { return _content; }
			set { _content = (value == null ? "" : value); }
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string posted = postCollection[postDataKey];
			if (posted == null || posted == _content) return false;
			_content = posted;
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
			writer.Write("\r\n" + HttpUtility.HtmlEncode(_content));
			writer.RenderEndTag();
		}
	}
}
