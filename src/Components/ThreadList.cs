using System;

namespace ixdavan.Components
{
	/// <summary>
	/// 帖子对象
	/// </summary>
	public class ThreadList
	{
		private string[] strValues;
		private int[] intValues;
		/// <summary>
		/// These two dates sit outside the arrays. Until assigned they read as DateTime.MinValue,
		/// which callers cannot tell apart from a real stored value.
		/// </summary>
		private DateTime threadDate;
		private DateTime authorDate;
		private bbsScores scores;

		public ThreadList()
		{
			// Every slot from 0 to 19 is already taken by a string property, and slots are not
			// assigned in declaration order. A new string property needs this size raised and an
			// unused index, or it will overwrite another field or throw IndexOutOfRangeException.
			strValues = new string[20];
			// Slots 0 to 10 are all taken by int properties, so the same rule applies as for the
			// string array. Unset counters and IDs read as 0, not as missing.
			intValues = new int[11];
			// Created here so ThreadScores is non-null on a new object. Its setter accepts null,
			// so callers can still replace it with null.
			scores = new bbsScores();
		}

		/// <summary>
		/// 主题ID
		/// </summary>
		public int ThreadID
		{
			get{ return intValues[0]; }
			set{ intValues[0] = value; }
		}
		/// <summary>
		/// 回复根ID
		/// </summary>
		public int ThreadRootID
		{
			get{ return intValues[1]; }
			set{ intValues[1] = value; }
		}
		/// <summary>
		/// 论坛ID
		/// </summary>
		public int ThreadForumID
		{
			get{ return intValues[2]; }
			set{ intValues[2] = value; }
		}
		/// <summary>
		/// 帖子机器标记
		/// </summary>
		public int ThreadTag
		{
			get{ return intValues[3]; }
			set{ intValues[3] = value; }
		}
		/// <summary>
		/// 帖位置
		/// </summary>
		public string ThreadLocation
		{
			// String slots start out null. Each getter returns null until the matching setter
			// runs, so callers must handle null for any field that was never filled.
			set{ strValues[4] = value; }
			get{ return strValues[4]; }
		}
		/// <summary>
		/// 帖子css样式
		/// </summary>
		public string ThreadCss
		{
			set{ strValues[6] = value; }
			get{ return strValues[6]; }
		}
		/// <summary>
		/// 帖子表情
		/// </summary>
		public string ThreadEmot
		{
			get{ return strValues[5]; }
			set{ strValues[5] = value; }
		}

		/// <summary>
		/// 帖子主题
		/// </summary>
		public string ThreadTopic
		{
			get{ return strValues[1]; }
			set{ strValues[1] = value; }
		}
		/// <summary>
		/// 帖子内容
		/// </summary>
		public string ThreadBody
		{
			get{ return strValues[2]; }
			set{ strValues[2] = value; }
		}
		/// <summary>
		/// 发帖日期
		/// </summary>
		public DateTime ThreadAdddate
		{
			get{ return threadDate; }
			set{ threadDate = value; }
		}
		/// <summary>
		/// 用户名
		/// </summary>
		public string ThreadAuthor
		{
			get{ return strValues[3]; }
			set{ strValues[3] = value; }
		}
		/// <summary>
		/// 发帖者IP
		/// </summary>
		public string ThreadAuthorIP
		{
			get{ return strValues[0]; }
			set{ strValues[0] = value; }
		}
		/// <summary>
		/// 帖子QQ
		/// </summary>
		public string AuthorQQ
		{
			get{ return strValues[7]; }
			set{ strValues[7] = value; }
		}
		/// <summary>
		/// 帖子ICQ
		/// </summary>
		public string AuthorIcq
		{
			get{ return strValues[8]; }
			set{ strValues[8] = value; }
		}
		/// <summary>
		/// 帖子MSN
		/// </summary>
		public string AuthorMsn
		{
			get{ return strValues[9]; }
			set{ strValues[9] = value; }
		}
		/// <summary>
		/// 帖子AIM
		/// </summary>
		public string AuthorAim
		{
			// AIM is stored in slot 13 and YIM in slot 12, the reverse of their declaration order.
			get{ return strValues[13]; }
			set{ strValues[13] = value; }
		}
		/// <summary>
		/// 帖子YIM
		/// </summary>
		public string AuthorYim
		{
			get{ return strValues[12]; }
			set{ strValues[12] = value; }
		}
		/// <summary>
		/// 作者网址
		/// </summary>
		public string AuthorWeb
		{
			get{ return strValues[10]; }
			set{ strValues[10] = value; }
		}
		/// <summary>
		/// 作者在线与否
		/// </summary>
		public string AuthorOnline
		{
			get{ return strValues[17]; }
			set{ strValues[17] = value; }
		}
		/// <summary>
		/// 作者email
		/// </summary>
		public string AuthorEmail
		{
			get{ return strValues[11]; }
			set{ strValues[11] = value; }
		}
		/// <summary>
		/// 作者头像
		/// </summary>
		public string AuthorFace
		{
			get{ return strValues[14]; }
			set{ strValues[14] = value; }
		}
		/// <summary>
		/// 作者头衔
		/// </summary>
		public string AuthorUserTitle
		{
			get{ return strValues[15]; }
			set{ strValues[15] = value; }
		}
		/// <summary>
		/// 作者头衔等级的图片
		/// </summary>
		public string AuthorRankPic
		{
			get{ return strValues[16]; }
			set{ strValues[16] = value; }
		}
		/// <summary>
		/// 作者注册日期
		/// </summary>
		public DateTime AuthorAdddate
		{
			get{ return authorDate; }
			set{ authorDate = value; }
		}
		/// <summary>
		/// 作者发帖数
		/// </summary>
		public int AuthorTopic
		{
			get{ return intValues[4]; }
			set{ intValues[4] = value; }
		}
		/// <summary>
		/// 作者所在地
		/// </summary>
		public string AuthorLocation
		{
			get{ return strValues[18]; }
			set{ strValues[18] = value; }
		}
		/// <summary>
		/// 作者回复数
		/// </summary>
		public int AuthorReplay
		{
			get{ return intValues[5]; }
			set{ intValues[5] = value; }
		}
		/// <summary>
		/// 作者帖子总数
		/// </summary>
		public int AuthorPosts
		{
			get{ return intValues[6]; }
			set{ intValues[6] = value; }
		}
		/// <summary>
		/// 作者本金
		/// </summary>
		public int AuthorWealth
		{
			get{ return intValues[7]; }
			set{ intValues[7] = value; }
		}
		/// <summary>
		/// 作者经验
		/// </summary>
		public int AuthorEP
		{
			get{ return intValues[8]; }
			set{ intValues[8] = value; }
		}
		/// <summary>
		/// 作者技巧
		/// </summary>
		public int AuthorCP
		{
			get{ return intValues[9]; }
			set{ intValues[9] = value; }
		}
		/// <summary>
		/// 作者签名
		/// </summary>
		public string AuthorSign
		{
			get{ return strValues[19]; }
			set{ strValues[19] = value; }
		}
		/// <summary>
		/// 作者ID
		/// </summary>
		public int AuthorID
		{
			get{ return intValues[10]; }
			set{ intValues[10] = value; }
		}
		/// <summary>
		/// 积分
		/// </summary>
		public bbsScores ThreadScores
		{
			get{ return scores; }
			set{ scores = value; }
		}
	}
}
