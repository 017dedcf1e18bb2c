/*
 * Plain data holder for a forum category: its stored ID, the ID it should take after an update,
 * its name and its forum ID.
 */
namespace ixdavan.Components
{
	/// <summary>
	/// 版面的主题分类 (保存为 ID$Name$ForumID)
	/// </summary>
	public class Category
	{
		private int _ID;
		/// <summary>
		/// NewID differs from _ID only when an update is meant to renumber the category.
		/// </summary>
		private int _NewID;
		private string _Name;
		private int _ForumID;
		/// <summary>
		/// This constructor sets NewID equal to id, so the category keeps its current ID.
		/// </summary>
		public Category(int id, string name, int forumID) : this(id, id, name, forumID)
		{
		}
		public Category(int id, int newID, string name, int forumID)
		{
			_ID = id;
			_NewID = newID;
			_Name = name;
			_ForumID = forumID;
		}
		public int ID
		{
			get { return _ID; }
			set { _ID = value; }
		}
		public int NewID
		{
			get { return _NewID; }
			set { _NewID = value; }
		}
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public int ForumID
		{
			get { return _ForumID; }
			set { _ForumID = value; }
		}
	}
}
