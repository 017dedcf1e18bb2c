// Shared part of the three editor stand-ins in stubs/ (FCKeditor.cs, FreeTextBox.cs, WYSIWYGEditor.cs),
// which replace outside rich-text editor controls used by src/HtmlEditor.cs:
// a plain <textarea> that renders its text and takes the posted text back.
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace ixdavan.Stubs
{
	public class TextAreaEditor : Control, IPostBackDataHandler
	{
		private string _text = "";

		/// <summary>
		/// 编辑的内容
		/// </summary>
		protected string EditorText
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
