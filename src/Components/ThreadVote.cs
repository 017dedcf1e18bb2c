/*
 * Models a poll attached to a thread: ThreadVote keeps the poll settings plus lists of
 * ThreadVoteOption and ThreadVoteUser entries. It checks those lists against a UserControls
 * instance, created in its constructor, to tell whether the current user has voted, may not vote,
 * or has not voted yet. Option and user entries have internal constructors, so only code in this
 * assembly can create them.
 */
using System;
using System.Collections;
using ixdavan.BaseClasses;

namespace ixdavan.Components
{
	/// <summary>
	/// 投票项
	/// </summary>
	public class ThreadVoteOption
	{
		private int optionId;
		private string optionName;
		private int optionNum;
		private float optionPercent;

		internal ThreadVoteOption()
		{
		}

		/// <summary>
		/// 投票项ID,从0开始
		/// </summary>
		public int OptionID
		{
			get{return optionId;}
			set{optionId = value;}
		}
		/// <summary>
		/// 投票项名字
		/// </summary>
		public string OptionName
		{
			get{return optionName;}
			set{optionName = value;}
		}
		/// <summary>
		/// 投票项数值
		/// </summary>
		public int OptionNum
		{
			get{return optionNum;}
			set{optionNum = value;}
		}
		/// <summary>
		/// 投票项百分比
		/// </summary>
		public float OptionPercent
		{
			get{ return optionPercent; }
			set{ optionPercent = value; }
		}
		/// <summary>
		/// 投票项的百分比字符串，0.XX格式
		/// </summary>
		public string OptionPercentStr
		{
			// Turns the fraction into a percentage and cuts it to one decimal place without
			// rounding. For example, 0.4567 gives "45.67", the dot is at index 2, and
			// Substring(0,4) yields "45.6". Zero or negative values give "0".
			get
			{
				if(this.optionPercent>0)
				{
					string tmp=(this.optionPercent*100).ToString();
					int ptr=tmp.IndexOf(".");
					if(ptr!=-1)
						tmp=tmp.Substring(0,ptr+2);
					return tmp;
				}
				else
					return "0";
			}
		}
	}

	public class ThreadVoteUser
	{
		private int userId;
		private string userName;
		private DateTime voteDate;
		private int[] voteOptions;

		internal ThreadVoteUser()
		{
		}

		/// <summary>
		/// 用户ID
		/// </summary>
		public int UserID
		{
			get{return userId;}
			set{userId = value;}
		}
		/// <summary>
		/// 用户名字
		/// </summary>
		public string UserName
		{
			get{return userName;}
			set{userName = value;}
		}
		/// <summary>
		/// 投票时间
		/// </summary>
		public DateTime VoteDate
		{
			get{return voteDate;}
			set{voteDate = value;}
		}
		/// <summary>
		/// 用户提交的选项数组
		/// </summary>
		public int[] VoteOption
		{
			get{return voteOptions;}
			set{voteOptions = value;}
		}
		/// <summary>
		/// 选项字符串：读取时以,分隔，写入时以|分隔
		/// </summary>
		public string VoteOptionStr
		{
			// Joins the options with commas and drops the trailing one, so {1,3} becomes "1,3,"
			// and then "1,3". A null or empty array gives an empty string.
			get
			{
				if(VoteOption == null || VoteOption.Length==0)
					return string.Empty;
				string tmp=string.Empty;
				foreach(int j in this.VoteOption)
					tmp+=j + ",";
				return tmp.Remove(tmp.Length-1,1);
			}
			// Splits on '|' and replaces the whole array. A piece that is not an integer becomes
			// 0, so "2|x|5" gives {2,0,5}. Null or empty input leaves the existing array
			// untouched.
			set
			{
				if(value == null || value.Length==0)
					return;
				string[] str;
				str=value.Split('|');
				this.voteOptions=new int[str.Length];
				for(int i=0;i<str.Length;i++)
				{
					try
					{
						voteOptions[i]=int.Parse(str[i]);
					}
					catch
					{
						voteOptions[i]=0;
					}
				}
			}
		}
	}


	/// <summary>
	/// 投票帖对象
	/// </summary>
	public class ThreadVote
	{
		public enum voteType:int{Single=0,Multi=1};
		public enum curUserStat:int{NoUA=-1,Joined=1,UnJoined=0};

		/// <summary>
		/// Current user context, read by CurUserJoined and CurUserState.
		/// </summary>
		private UserControls cUser;
	
		private int voteId;

		private string voteTitle;

		private voteType currentType;

		private bool isLocked;

		private int voterCount;

		private DateTime timeOut;

		/// <summary>
		/// Items are ThreadVoteOption entries.
		/// </summary>
		private ArrayList options;

		/// <summary>
		/// Items are cast to ThreadVoteUser in CurUserJoined, so any other item type throws
		/// InvalidCastException there.
		/// </summary>
		private ArrayList users;

		public ThreadVote()
		{
			options=new ArrayList();
			users=new ArrayList();
			cUser=new UserControls();
		}

		/// <summary>
		/// 投票ID
		/// </summary>
		public int VoteID
		{
			get{ return voteId; }
			set{ voteId = value; }
		}
		/// <summary>
		/// 投票标题
		/// </summary>
		public string VoteTitle
		{
			get{ return voteTitle; }
			set{ voteTitle = value; }
		}
		/// <summary>
		/// 投票类型
		/// </summary>
		public voteType VoteType
		{
			get{ return currentType; }
			set{ currentType = value; }
		}
		/// <summary>
		/// 投票是否锁定
		/// </summary>
		public bool Lock
		{
			get{ return isLocked; }
			set{ isLocked = value; }
		}
		/// <summary>
		/// 投票总人数
		/// </summary>
		public int Voters
		{
			get{ return voterCount; }
			set{ voterCount = value; }
		}
		/// <summary>
		/// 投票截止时间
		/// </summary>
		public DateTime TimeOut
		{
			get{ return timeOut; }
			set{ timeOut = value; }
		}
		/// <summary>
		/// 投票选项
		/// </summary>
		public ArrayList VoteOptions
		{
			get{ return options; }
			set{ options = value; }
		}
		/// <summary>
		/// 投票用户
		/// </summary>
		public ArrayList VoteUsers
		{
			get{ return users; }
			set{ users = value; }
		}
		/// <summary>
		/// 当前用户是否已经投票的确认，即此人在此投票中是否有记录
		/// </summary>
		public bool CurUserJoined
		{
			get
			{
				// Linear scan that matches on UserID only.
				foreach(ThreadVoteUser u in this.VoteUsers)
				{
					if(u.UserID==cUser.UserID)return true;
				}
				return false;
			}
		}
		/// <summary>
		/// 当前用户参加投票的状态：-1=禁止参加投票；0=未参加；1=已参加
		/// </summary>
		public curUserStat CurUserState
		{
			get
			{
				// The joined check comes first, so a user who has already voted reports Joined
				// even if voting permission is now denied.
				if(this.CurUserJoined)
					return curUserStat.Joined;
				else
				{
					if(!cUser.UserAllowVoteInPoll)
						return curUserStat.NoUA;
					else
						return curUserStat.UnJoined;
				}
			}
		}

		/// <summary>
		/// 判断此投票是否已经过期，true或false
		/// </summary>
		public bool IsExpired
		{
			get
			{
				// The poll counts as expired once timeOut is at or before the local current time.
				// An unset timeOut (DateTime.MinValue) is always expired.
				if(DateTime.Compare(timeOut,DateTime.Now) <=0 )
					return true;
				else
					return false;
			}
		}
	}
}
