// Stand-in for the outside control FredCK.FCKeditorV2.FCKeditor (FCKeditor.Net, assembly FredCK.FCKeditorV2.dll),
// used by src/HtmlEditor.cs. It is a plain <textarea> (stubs/TextAreaEditor.cs): no rich editor, no script.
// Config and ToolbarSet are kept for HtmlEditor to set; a textarea has no use for them.
using System.Collections;

namespace FredCK.FCKeditorV2
{
	public class FCKeditor : ixdavan.Stubs.TextAreaEditor
	{
		private Hashtable _config = new Hashtable();
		private string _toolbarset = "";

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
			get { return EditorText; }
			set { EditorText = value; }
		}
	}
}
