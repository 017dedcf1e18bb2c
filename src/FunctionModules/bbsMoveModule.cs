/*
 * Moves forum threads or replies in a batch to another board. Callers set the target board ID in
 * Tagforum, which is 0 until set, queue bbsSingle entries with Add, and then call Move. For each
 * entry, Move loads its forum, thread and post IDs into one shared ForumControl before calling
 * moveMessage, and stores the outcome back on that entry.
 */
using System.Collections;
using ixdavan.BaseClasses;
using ixdavan.Components;
using ixdavan.Utility;

namespace ixdavan.FunctionModules
{
	/// <summary>
	/// 提供移动主题、回复到指定论坛的方法。
	/// </summary>
	public partial class bbsMoveModule
	{
		private ForumControl dc = new ForumControl();
		private Sql sql = SqlProvider.createInstance();
		private ArrayList boardArray = new ArrayList();
        private int tagforum = 0;
        /// <summary>
        /// 目标版面ID
        /// </summary>
        public int Tagforum
        {
            set{tagforum = value;}
            get{return tagforum;}
        }

		/// <summary>
		/// 初始化bbsMoveModule类的新实例。 
		/// </summary>
		public bbsMoveModule() 
		{
			// Errors from the shared ForumControl are ignored here, so one bad entry records its
			// result and the loop goes on to the next.
			dc.IgnoreErr = true;
		}

		/// <summary>
		/// 移动集合中各bbsSingle类对象对应的主题、回复。
		/// </summary>
		public void Move()
		{
			foreach(bbsSingle b in boardArray)
			{
				dc.ForumID	= b.forumID;
				dc.ThreadID	= b.threadID;
				dc.bbsID	= b.bbsID;
				// An entry with any ID that is zero or negative gets ErrID and moveMessage is not
				// called for it; Move itself does not check Tagforum.
				if (dc.ForumID>0 && dc.ThreadID>0 && dc.bbsID>0)
				{
                    b._result = moveMessage();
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
				// This returns the live list, not a copy, so callers read each entry's _result
				// here after Move.
				return boardArray;
			}
		}
	}
}
