namespace ixdavan.Components
{
	/// <summary>
	/// 可选皮肤
	/// </summary>
	public class ForumSkin
	{
		private string _Name;
		private string _Info;
		private string _Path;
		/// <summary>
		/// IsNow and IsDefault are ints rather than bools, and nothing here limits them to 0 or 1.
		/// </summary>
		private int _IsNow;
		private int _IsDefault;
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public string Info
		{
			get { return _Info; }
			set { _Info = value; }
		}
		public string Path
		{
			get { return _Path; }
			set { _Path = value; }
		}
		public int IsNow
		{
			get { return _IsNow; }
			set { _IsNow = value; }
		}
		public int IsDefault
		{
			get { return _IsDefault; }
			set { _IsDefault = value; }
		}
	}

	/// <summary>
	/// 当前皮肤的可选样式 (另有所属皮肤名)
	/// </summary>
	public class ForumSkinCSS : ForumSkin
	{
		/// <summary>
		/// The other fields are inherited from ForumSkin. Only the owning skin's name is added.
		/// </summary>
		private string _SkinName;
		public string SkinName
		{
			get { return _SkinName; }
			set { _SkinName = value; }
		}
	}
}
