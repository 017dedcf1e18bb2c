namespace ixdavan.Components
{
	/// <summary>
	/// 今日生日的会员
	/// </summary>
	public class ForumBirth
	{
		/// <summary>
		/// All fields keep their defaults (0 or null) until the caller sets them.
		/// </summary>
		private int _ID;
		private int _Year;
		private string _Name;
		public int ID
		{
			get { return _ID; }
			set { _ID = value; }
		}
		public int Year
		{
			get { return _Year; }
			set { _Year = value; }
		}
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
	}
}
