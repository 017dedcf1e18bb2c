// Stand-in for the outside control InnovaStudio.WYSIWYGEditor (InnovaStudio WYSIWYG Editor for ASP.NET, assembly WYSIWYGEditor.dll),
// used by src/HtmlEditor.cs. It is a plain <textarea> (stubs/TextAreaEditor.cs): no rich editor, no script.
// ButtonFeatures is kept for HtmlEditor to set; a textarea has no use for it.
namespace InnovaStudio
{
	public class WYSIWYGEditor : ixdavan.Stubs.TextAreaEditor
	{
		private string _buttonfeatures = "";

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
			get { return EditorText; }
			set { EditorText = value; }
		}
	}
}
