// Stand-in for the outside control FreeTextBoxControls.FreeTextBox (FreeTextBox, assembly FreeTextBox.dll),
// used by src/HtmlEditor.cs. It is a plain <textarea> (stubs/TextAreaEditor.cs): no rich editor, no script.
// ToolbarLayout and EnableHtmlMode are kept for HtmlEditor to set; a textarea has no use for them.
namespace FreeTextBoxControls
{
	public class FreeTextBox : ixdavan.Stubs.TextAreaEditor
	{
		private string _toolbarlayout = "";
		private bool _enablehtmlmode = true;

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
			get { return EditorText; }
			set { EditorText = value; }
		}
	}
}
