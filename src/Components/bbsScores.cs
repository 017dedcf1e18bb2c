using System;
using System.Collections;
using System.Text;

namespace ixdavan.Components
{
	/// <summary>
	/// 帖子的一条评分: UserName$Time$Wealth$EP$CP$Memo
	/// </summary>
	public class bbsScore
	{
		private string _UserName;
		private string _Time;
		private int _Wealth;
		private int _EP;
		private int _CP;
		private string _Memo;
		public bbsScore(string userName, string time, int wealth, int ep, int cp, string memo)
		{
			_UserName = userName;
			_Time = time;
			_Wealth = wealth;
			_EP = ep;
			_CP = cp;
			_Memo = memo;
		}
		public string UserName
		{
			get { return _UserName; }
		}
		public string Time
		{
			get { return _Time; }
		}
		public int Wealth
		{
			get { return _Wealth; }
		}
		public int EP
		{
			get { return _EP; }
		}
		public int CP
		{
			get { return _CP; }
		}
		public string Memo
		{
			get { return _Memo; }
		}
		public string WealthStr
		{
			// The sign is shown except at zero: 5 gives "+5", -3 gives "-3", 0 gives "0".
			get { return _Wealth.ToString("+0;-0;0"); }
		}
		public string EPStr
		{
			get { return _EP.ToString("+0;-0;0"); }
		}
		public string CPStr
		{
			get { return _CP.ToString("+0;-0;0"); }
		}
		public override string ToString()
		{
			// The field order must match Parse, and no value may contain '$' or '|'.
			return _UserName + "$" + _Time + "$" + _Wealth + "$" + _EP + "$" + _CP + "$" + _Memo;
		}
	}

	/// <summary>
	/// 帖子的全部评分, 以 | 分隔保存在 Score 字段
	/// </summary>
	public class bbsScores : CollectionBase
	{
		public static bbsScores Parse(string str)
		{
			bbsScores scores = new bbsScores();
			// Null gives an empty set. An empty string does too, because its single item has fewer
			// than six fields.
			if (str == null) return scores;
			foreach (string item in str.Split('|'))
			{
				string[] f = item.Split('$');
				if (f.Length < 6) continue;
				try
				{
					// A non-numeric amount skips only that item. An out-of-range number raises
					// OverflowException, which is not caught here.
					scores.List.Add(new bbsScore(f[0], f[1], int.Parse(f[2]), int.Parse(f[3]), int.Parse(f[4]), f[5]));
				}
				catch (FormatException) { }
			}
			return scores;
		}

		public void Update(string userName, int wealth, int ep, int cp, string memo)
		{
			// Removing first leaves exactly one score for this user. The new score goes last,
			// stamped with the current time.
			RemoveByName(userName);
			List.Add(new bbsScore(userName, ixdavan.Utility.Global.NowTimeCommon(), wealth, ep, cp, memo));
		}

		public void RemoveByName(string userName)
		{
			// The loop walks backwards so that RemoveAt does not shift entries not yet checked.
			for (int i = Count - 1; i >= 0; i--)
			{
				if (((bbsScore)List[i]).UserName == userName) RemoveAt(i);
			}
		}

		public int TotalWealth
		{
			get { int t = 0; foreach (bbsScore s in List) t += s.Wealth; return t; }
		}
		public int TotalEP
		{
			get { int t = 0; foreach (bbsScore s in List) t += s.EP; return t; }
		}
		public int TotalCP
		{
			get { int t = 0; foreach (bbsScore s in List) t += s.CP; return t; }
		}

		public string OutString
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (bbsScore s in List)
				{
					// The separator goes only between items, so an empty set gives "".
					if (sb.Length > 0) sb.Append('|');
					sb.Append(s.ToString());
				}
				return sb.ToString();
			}
		}
	}
}
