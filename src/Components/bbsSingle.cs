namespace ixdavan.Components
{
	/// <summary>
	/// 一个要移动或删除的帖子 (meta 格式: 版面ID,主题ID,帖子ID; 多个之间用 $ 分隔) 及其处理结果
	/// </summary>
	public class bbsSingle
	{
		public enum actionResult
		{
			Success,
			ErrUA,
			ErrLock,
			ErrID,
			ErrFID,
			ErrOther
		}

		public int forumID;
		public int threadID;
		public int bbsID;
		/// <summary>
		/// The result stays ErrOther until an action sets it.
		/// </summary>
		public actionResult _result = actionResult.ErrOther;

		public bbsSingle(string meta)
		{
			string[] ids = meta.Split(',');
			// Exactly three comma fields are required. Any id that is not a number makes int.Parse
			// throw.
			if (ids.Length != 3) throw new System.FormatException(meta);
			forumID = int.Parse(ids[0]);
			threadID = int.Parse(ids[1]);
			bbsID = int.Parse(ids[2]);
		}

		public bbsSingle(int forumID, int threadID, int bbsID)
		{
			this.forumID = forumID;
			this.threadID = threadID;
			this.bbsID = bbsID;
		}
	}
}
