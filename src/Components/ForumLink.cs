namespace ixdavan.Components
{
	/// <summary>
	/// 友情链接
	/// </summary>
	public class ForumLink
	{
		private string _Url;
		private string _Obj;
		private string _Info;
		/// <summary>
		/// Type is a plain int, and nothing here limits its range.
		/// </summary>
		private int _Type;
		public string Url
		{
			get { return _Url; }
			set { _Url = value; }
		}
		public string Obj
		{
			get { return _Obj; }
			set { _Obj = value; }
		}
		public string Info
		{
			get { return _Info; }
			set { _Info = value; }
		}
		public int Type
		{
			get { return _Type; }
			set { _Type = value; }
		}
	}
}
