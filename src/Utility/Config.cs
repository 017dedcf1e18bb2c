/*
 * Loads forum-wide settings into two positional arrays, Const_String and Const_Int, which are read
 * by index. The shared Instance property builds one Config lazily under a lock, and construction
 * runs Initialize. Initialize first reads the skin XML through the ASP.NET cache. It then reads
 * the config row and the first two top-level user groups from the database, unpacking "|||"-joined
 * fields into fixed slots. Both steps use HttpContext.Current or the database, so a Config can
 * only be built while those are available.
 */
using System;
using System.Web;
using System.Data;
using System.Web.Caching;
using ixdavan.Configuration;

namespace ixdavan.Utility
{
	/// <summary>
	/// Config 的摘要说明。
	/// </summary>
	public sealed class Config
	{
		/// <summary>
		/// Six connection settings read from ForumConfigurationSettings when the class is first
		/// used; their order fixes the index at which each setting sits.
		/// </summary>
		public static readonly String[] DB_CONN = new String[] {
																   ForumConfigurationSettings.Instance().access_db_path,
																   ForumConfigurationSettings.Instance().access_ipdb_path,
																   ForumConfigurationSettings.Instance().c_SqlServer,
																   ForumConfigurationSettings.Instance().c_Odbc,
																   ForumConfigurationSettings.Instance().c_Oracle,
																   ForumConfigurationSettings.Instance().c_OleDb
															   };

		public static readonly DbType DB_TYPE = DbType.Access;

		/// <summary>
		/// Forty-three slots, indices 0 to 42. Slots 22, 23 and 35 start with
		/// Global.NowTimeCommon() evaluated at construction; the rest start empty until
		/// Read_SkinXML and LoadForumSetting fill them.
		/// </summary>
		public string[] Const_String = new String[]{
			"","","","","","","","","","","",
			"","","","","","","","","","","",
			Global.NowTimeCommon(), 
			Global.NowTimeCommon(),
			"","","","","","","","","","","",
			Global.NowTimeCommon(),
			"","","","","","",""
		};

		/// <summary>
		/// Thirty-four slots, indices 0 to 33, all zero until LoadForumSetting assigns them.
		/// </summary>
		public int[] Const_Int = new int[34];
		
		#region Config Instance
		private static volatile Config _instance = null;
		private static readonly object lockHelper = new object();

		public static Config Instance
		{ 
            get
            {
                // Double-checked locking. The volatile field lets the unlocked check see a fully
                // built instance, and the second check inside the lock stops two threads that both
                // saw null from each building one.
                if(_instance == null)
                {
                    lock(lockHelper)
                    {
                        if(_instance == null)
                        {
                            _instance = new Config();
                        }
                    }
                }
                return _instance;
            }
            set
            {
                // Replaces the shared instance outright without taking the lock; later getter
                // calls return this value.
                _instance = value;
            }
		}
		#endregion

		public Config()
		{
			try
			{
				Initialize();
			}
			catch(Exception ex)
			{
				// Rewraps any loading failure, keeping the inner exception and copying its full
				// text into the new message.
				throw new Exception("Initialize ForumConfiguration Error!!!\r\nMessage: " + ex.ToString(),ex);
			}
		}

		public void Initialize()
		{
			Read_SkinXML();
			LoadForumSetting();
		}

		#region 读取模板配置信息
		private void Read_SkinXML()
		{
			Const_String[10] = ForumConfigurationSettings.Instance().cookie_name;
			String CacheName;
			DataSet ds = new DataSet(); 
			// The cache key is the cookie name plus "_Skin", so each cookie name gets its own
			// cached entry.
			CacheName = Const_String[10] + "_Skin";
			String XMLPath;
			DataSet cached = (DataSet)HttpContext.Current.Cache[CacheName];
			if( cached == null )
			{
				XMLPath = HttpContext.Current.Server.MapPath(ForumConfigurationSettings.Instance().skinconfig_path);
				ds.ReadXml(XMLPath);
				// The CacheDependency on the XML file drops the cached DataSet when the file
				// changes, so the next call rereads it from disk.
				HttpContext.Current.Cache.Insert(CacheName, ds, new CacheDependency(XMLPath));
			}
			else
				ds = cached;

			// Only the first row of the first table is read, so the XML must yield at least one
			// row with DefaultSkin and AdminSkin columns.
			Const_String[11] = ds.Tables[0].Rows[0]["DefaultSkin"].ToString();
			Const_String[30] = ds.Tables[0].Rows[0]["AdminSkin"].ToString();
			//常量
			Const_String[4] = "4.0.1";	//程序版本
			Const_String[29] = "20060626";	//版本发布日期
		}
		#endregion

		#region 读取论坛配置参数
		public void LoadForumSetting()
		{
			Sql SqlHelper = SqlProvider.createInstance();
			SqlHelper.EnableLog = false;

			//论坛信息
            String[] ss = SqlHelper.query_single(@"SELECT Forum_Info,Forum_Settings,Forum_Folders,Forum_Ad_1,Forum_Ad_2,Forum_Ad_3,Forum_Ad_4,Forum_Ad_5,Maxpost_Date,Maxpost_Num,Maxonline_Date,Maxonline_Num,BadWords,BadWords_Replace,Install_Date,Forum_PostNum,Forum_ThreadNum,Forum_UserNum,Forum_UploadNum,Forum_TodayNum,Forum_YesterdayNum,Forum_NewUser,Forum_FavNum,Forum_TopNum FROM torralin_Config","ixdavan_Config");

			//用户组
			String[][] UG = SqlHelper.query_multiline("SELECT TOP 2 UserGroupID,UserTitle,UA FROM torralin_UserGroup WHERE ParentGID=0 ORDER BY [Order] ASC","ixdavan_Config1");
			// Rows 0 and 1 are read unconditionally, so at least two groups with ParentGID=0 must
			// exist; they are taken in ascending [Order].
			Const_Int[26] = int.Parse(UG[0][0]);
			Const_Int[27] = int.Parse(UG[1][0]);
			Const_String[31] = UG[0][2];
			Const_String[37] = UG[0][1];

            // ss is read by position in the order of the SELECT list: ss[0] is Forum_Info and
            // ss[23] is Forum_TopNum.
            String[] ST;

			//论坛信息
			ST = Global.SplitByString(ss[0], "|||");
			// Each packed column is split on "|||" and each piece goes by position to a fixed
			// slot, so a missing or reordered stored value shifts every slot after it.
			Const_String[1] = ST[0];
			Const_String[2]	= ST[1];
			Const_String[3] = ST[2];
			Const_String[13] = ST[3];

			//论坛设置
			ST = Global.SplitByString(ss[1], "|||");
			Const_Int[3] = System.Convert.ToInt32(ST[0]);
			Const_Int[10] = System.Convert.ToInt32(ST[1]);
			Const_Int[9] = System.Convert.ToInt32(ST[2]);
			Const_Int[4] = System.Convert.ToInt32(ST[3]);
			Const_Int[5] = System.Convert.ToInt32(ST[4]);
			Const_Int[6] = System.Convert.ToInt32(ST[5]);
			Const_Int[7] = System.Convert.ToInt32(ST[6]);
			Const_Int[8] = System.Convert.ToInt32(ST[7]);
			Const_String[9] = ST[8];
			Const_String[14] = ST[9];
			Const_Int[24] = System.Convert.ToInt32(ST[10]);
			Const_String[24] = ST[11];
			Const_Int[20] = System.Convert.ToInt32(ST[12]);
			Const_Int[21] = System.Convert.ToInt32(ST[13]);
			Const_String[33] = ST[14];
			Const_Int[18] = System.Convert.ToInt32(ST[15]);
			Const_Int[22] = System.Convert.ToInt32(ST[16]);
			Const_Int[23] = System.Convert.ToInt32(ST[17]);
			Const_String[12] = ST[18];
			Const_Int[25] = Convert.ToInt32(ST[19]);
			Const_String[0] = ST[20];
			Const_String[42] = ST[21];
			// The stored value is multiplied by 1024, so "200" becomes 204800.
			Const_Int[0] = Convert.ToInt32(ST[22]) * 1024;
			// Forum_Settings must hold at least 29 pieces, ST[0] to ST[28], and the numeric ones
			// must parse as integers.
			Const_Int[28] = int.Parse(ST[23]);
			Const_Int[29] = int.Parse(ST[24]);
			Const_Int[30] = int.Parse(ST[25]);
			Const_Int[31] = int.Parse(ST[26]);
			Const_Int[32] = int.Parse(ST[27]);
			Const_Int[33] = int.Parse(ST[28]);

			//论坛目录
			ST = Global.SplitByString(ss[2], "|||");
			Const_String[7] = ST[0];
			Const_String[8] = ST[1];
			Const_String[15] = ST[2];
			Const_String[32] = ST[3];
			Const_String[39] = ST[4];
			Const_String[40] = ST[5];
			Const_String[41] = ST[6];

			//最高发帖
			DateTime d;
			// Dates are parsed with the current thread culture and rewritten as "yyyy-M-d
			// H:mm:ss", which drops leading zeros on month, day and hour.
			d = DateTime.Parse(ss[8], System.Threading.Thread.CurrentThread.CurrentCulture);
			Const_String[5] = d.ToString("yyyy-M-d H:mm:ss");
			Const_Int[1] = System.Convert.ToInt32(ss[9]);

			//最高在线
			d = DateTime.Parse(ss[10], System.Threading.Thread.CurrentThread.CurrentCulture);
			Const_String[6] = d.ToString("yyyy-M-d H:mm:ss");
			Const_Int[2] = System.Convert.ToInt32(ss[11]);

			//论坛广告
			Const_String[17] = ss[3];
			Const_String[18] = ss[4];
			Const_String[19] = ss[5];
			Const_String[20] = ss[6];
			Const_String[21] = ss[7];

			//过滤词
			Global._badwords = ss[12].Split(new char[]{'|'});
			Global._replacements = ss[13].Split(new char[]{'|'});

			//安装日期
			d = DateTime.Parse(ss[14], System.Threading.Thread.CurrentThread.CurrentCulture);
			Const_String[25] = d.ToString("yyyy-M-d H:mm:ss");

			//论坛统计
			Const_Int[11] = System.Convert.ToInt32(ss[15]);
			Const_Int[12] = System.Convert.ToInt32(ss[16]);
			Const_Int[16] = System.Convert.ToInt32(ss[17]);
			Const_Int[13] = System.Convert.ToInt32(ss[18]);
			Const_Int[14] = System.Convert.ToInt32(ss[19]);
			Const_Int[15] = System.Convert.ToInt32(ss[20]);
			Const_String[28] = ss[21];
			Const_Int[17] = System.Convert.ToInt32(ss[22]);
			Const_Int[19] = System.Convert.ToInt32(ss[23]);
		}
		#endregion
	}
}
