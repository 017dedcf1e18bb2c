namespace ixdavan.Components
{
	/// <summary>
	/// 版面积分设置 (AT 发主题, AR 回复, D 删除, G 精华, R 注册, L 登录)
	/// </summary>
	public class scoreSingle
	{
		/// <summary>
		/// All eighteen amounts default to 0. No setter checks sign or range, so a negative amount
		/// is stored as given.
		/// </summary>
		private int _BoardID;
		private int _AT_UserWealth;
		private int _AT_UserEP;
		private int _AT_UserCP;
		private int _AR_UserWealth;
		private int _AR_UserEP;
		private int _AR_UserCP;
		private int _D_UserWealth;
		private int _D_UserEP;
		private int _D_UserCP;
		private int _G_UserWealth;
		private int _G_UserEP;
		private int _G_UserCP;
		private int _R_UserWealth;
		private int _R_UserEP;
		private int _R_UserCP;
		private int _L_UserWealth;
		private int _L_UserEP;
		private int _L_UserCP;
		public int BoardID
		{
			get { return _BoardID; }
			set { _BoardID = value; }
		}
		public int AT_UserWealth
		{
			get { return _AT_UserWealth; }
			set { _AT_UserWealth = value; }
		}
		public int AT_UserEP
		{
			get { return _AT_UserEP; }
			set { _AT_UserEP = value; }
		}
		public int AT_UserCP
		{
			get { return _AT_UserCP; }
			set { _AT_UserCP = value; }
		}
		public int AR_UserWealth
		{
			get { return _AR_UserWealth; }
			set { _AR_UserWealth = value; }
		}
		public int AR_UserEP
		{
			get { return _AR_UserEP; }
			set { _AR_UserEP = value; }
		}
		public int AR_UserCP
		{
			get { return _AR_UserCP; }
			set { _AR_UserCP = value; }
		}
		public int D_UserWealth
		{
			get { return _D_UserWealth; }
			set { _D_UserWealth = value; }
		}
		public int D_UserEP
		{
			get { return _D_UserEP; }
			set { _D_UserEP = value; }
		}
		public int D_UserCP
		{
			get { return _D_UserCP; }
			set { _D_UserCP = value; }
		}
		public int G_UserWealth
		{
			get { return _G_UserWealth; }
			set { _G_UserWealth = value; }
		}
		public int G_UserEP
		{
			get { return _G_UserEP; }
			set { _G_UserEP = value; }
		}
		public int G_UserCP
		{
			get { return _G_UserCP; }
			set { _G_UserCP = value; }
		}
		public int R_UserWealth
		{
			get { return _R_UserWealth; }
			set { _R_UserWealth = value; }
		}
		public int R_UserEP
		{
			get { return _R_UserEP; }
			set { _R_UserEP = value; }
		}
		public int R_UserCP
		{
			get { return _R_UserCP; }
			set { _R_UserCP = value; }
		}
		public int L_UserWealth
		{
			get { return _L_UserWealth; }
			set { _L_UserWealth = value; }
		}
		public int L_UserEP
		{
			get { return _L_UserEP; }
			set { _L_UserEP = value; }
		}
		public int L_UserCP
		{
			get { return _L_UserCP; }
			set { _L_UserCP = value; }
		}
	}
}
