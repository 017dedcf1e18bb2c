// Stand-in for the outside control FredCK.FCKeditorV2.FCKeditor (FCKeditor.Net, assembly FredCK.FCKeditorV2.dll),
// used by src/old2/HtmlEditor.cs. It is a plain <textarea>: no rich editor, no script.
// Config and ToolbarSet are kept for HtmlEditor to set; a textarea has no use for them.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace FredCK.FCKeditorV2
{
	public class FCKeditor : Control, IPostBackDataHandler
	{
		private Hashtable _config = new Hashtable();
		private string _toolbarset = "";
		private string _value = "";

		/// <summary>
		/// 编辑器配置 (Config["key"] = "value")
		/// </summary>
		public Hashtable Config
		{
			get { return _config; }
		}

		/// <summary>
		/// 工具栏名称
		/// </summary>
		public string ToolbarSet
		{
			get { return _toolbarset; }
			set { _toolbarset = value; }
		}

		/// <summary>
		/// 编辑的内容
		/// </summary>
		public string Value
		{
			get { return _value; }
			set { _value = (value == null ? "" : value); }
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string posted = postCollection[postDataKey];
			if (posted == null || posted == _value) return false;
			_value = posted;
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
			writer.Write("\r\n" + HttpUtility.HtmlEncode(_value));
			writer.RenderEndTag();
		}
	}
}
