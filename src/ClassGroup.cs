namespace ixdavan
{
	/// <summary>
	/// 首页分类 (ClassID 为负时是作为分类显示的版面)
	/// </summary>
	public class ClassGroup
	{
		private int _ClassID;
		private int _ClassMode;
		private int _ClassChildLevel1;
		private string _ClassModeLink;
		private int _ClassModeNow;
		private string _ClassTitle;
		private string _ClassTitleText;
		/// <summary>
		/// Only the ID, title and mode are set here. ClassChildLevel1 and ClassModeNow stay 0, and
		/// ClassModeLink and ClassTitleText stay null, until assigned.
		/// </summary>
		public ClassGroup(int classID, string classTitle, int classMode)
		{
			_ClassID = classID;
			_ClassTitle = classTitle;
			_ClassMode = classMode;
		}
		public int ClassID
		{
			get { return _ClassID; }
			set { _ClassID = value; }
		}
		public int ClassMode
		{
			get { return _ClassMode; }
			set { _ClassMode = value; }
		}
		public int ClassChildLevel1
		{
			get { return _ClassChildLevel1; }
			set { _ClassChildLevel1 = value; }
		}
		public string ClassModeLink
		{
			get { return _ClassModeLink; }
			set { _ClassModeLink = value; }
		}
		public int ClassModeNow
		{
			get { return _ClassModeNow; }
			set { _ClassModeNow = value; }
		}
		public string ClassTitle
		{
			get { return _ClassTitle; }
			set { _ClassTitle = value; }
		}
		public string ClassTitleText
		{
			get { return _ClassTitleText; }
			set { _ClassTitleText = value; }
		}
	}
}
