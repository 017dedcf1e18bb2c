/*
 * Deletes forum threads or replies in a batch. Callers queue bbsSingle entries with Add, and
 * Delete then loads each entry's forum, thread and post IDs into one shared ForumControl before
 * calling deleteMessage. Each outcome is written back onto its own entry, so results are read
 * afterwards through List.
 */
using System.Web;
using ixdavan.BaseClasses;
using ixdavan.Components;
using ixdavan.Utility;
using System.Collections;

namespace ixdavan.FunctionModules
{
	/// <summary>
	/// 提供删除主题、回复的方法。
	/// </summary>
	public partial class bbsDeleteModule
	{
		private ForumControl dc = new ForumControl();
		private Sql sql = SqlProvider.createInstance();
		private ArrayList boardArray = new ArrayList();

		/// <summary>
		/// 初始化bbsDeleteModule类的新实例。 
		/// </summary>
		public bbsDeleteModule() 
		{
			// Errors from the shared ForumControl are ignored here, so a failing entry leaves its
			// outcome in _result rather than stopping the batch.
			dc.IgnoreErr = true;
		}

		/// <summary>
		/// 删除集合中各bbsSingle类对象对应的主题、回复。
		/// </summary>
		public void Delete()
		{
			foreach(bbsSingle b in boardArray)
			{
				dc.ForumID	= b.forumID;
				dc.ThreadID	= b.threadID;
				dc.bbsID	= b.bbsID;
				// All three IDs must be positive; an entry with any zero or negative ID is marked
				// ErrID and deleteMessage is not called for it.
				if (dc.ForumID>0 && dc.ThreadID>0 && dc.bbsID>0)
				{
					b._result = deleteMessage();
				}
				else 
				{
					b._result = bbsSingle.actionResult.ErrID;
				}
			}
		}

		/// <summary>
		/// 添加一个bbsSingle类对象到boardArray中。
		/// </summary>
		/// <param name="b">要添加的bbsSingle类对象。</param>
		public void Add(bbsSingle b)
		{
			boardArray.Add(b);
		}

		/// <summary>
		/// 获取包含所有要传递主题信息的bbsSingle类对象的集合。
		/// </summary>
		public ArrayList List
		{
			get
			{
				// This is the same ArrayList that Add fills, so changing it changes what Delete
				// will process.
				return boardArray;
			}
		}
	}
}
