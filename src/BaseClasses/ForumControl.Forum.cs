using System;
using System.Data;
using ixdavan.Utility;

namespace ixdavan.BaseClasses
{
	public partial class ForumControl
	{
		/// <summary>
		/// Loads the board row from kCache into tableForumRow, and storeCache also saves it under
		/// Cache_Forum. An unknown id leaves tableForumRow as it was and shows an error unless
		/// IgnoreErr is set.
		/// </summary>
		private void Sql_ForumID(int id,bool storeCache){
			kCache t=kCache.Instance;
			DataRow r=t.searchRow(kCache.cacheTable.cacheBoard,id,"","",false);
			if(r!=null){
				//版面权限UA:开放时间L|R,浏览,发帖,回复,投票,上传类型,允许用户组,审核模式,允许用户名,是否限制
				string[] ua=r["UA"].ToString().Split(new char[]{','});
				// ua[0] holds the opening hours as "L|R". "99999" turns L into 0 and R into 24,
				// and since Hour never reaches 24 the forum is never closed.
				string[] time=ua[0].Split(new char[]{'|'});
				//开放时间"默认"(99999)即不限时间
				int timeL=time[0]=="99999"?0:Convert.ToInt32(time[0]),timeR=time[1]=="99999"?24:Convert.ToInt32(time[1]),hour=DateTime.Now.Hour;
				// When L > R the open window wraps past midnight. For example, 22|6 marks the
				// forum closed for hours 6 through 21.
				bool isClose=timeL<=timeR?(hour<timeL || hour>=timeR):(hour<timeL && hour>=timeR);
				// The ForumControl properties read these slots by position. Slot 18 keeps the raw
				// hours string, and ua[7], ua[8] and ua[9] go to slots 20, 25 and 26.
				tableForumRow=new string[27];
				tableForumRow[0]=r["BoardID"].ToString();
				tableForumRow[1]=r["BoardTitle"].ToString();
				tableForumRow[2]=r["BoardInfo"].ToString();
				tableForumRow[3]=r["BoardMaster"].ToString();
				tableForumRow[4]=r["TodayNum"].ToString();
				tableForumRow[5]=r["TopicNum"].ToString();
				tableForumRow[6]=r["ReNum"].ToString();
				tableForumRow[7]=(Convert.ToInt32(r["TopicNum"])+Convert.ToInt32(r["ReNum"])).ToString();
				tableForumRow[8]=r["Child"].ToString();
				tableForumRow[9]=isClose?"1":"0";
				tableForumRow[10]=r["ClassID"].ToString();
				tableForumRow[11]=ua[1];
				tableForumRow[12]=ua[2];
				tableForumRow[13]=ua[3];
				tableForumRow[14]=ua[4];
				tableForumRow[15]=ua[5];
				tableForumRow[16]=ua[6];
				tableForumRow[17]=r["Lock"].ToString();
				tableForumRow[18]=ua[0];
				tableForumRow[19]=r["TopNum"].ToString();
				tableForumRow[20]=ua[7];
				tableForumRow[21]=r["ForumLastAuthor"].ToString();
				tableForumRow[22]=r["ForumLastDate"].ToString();
				tableForumRow[23]=r["ForumLastData"].ToString();
				tableForumRow[24]=r["ForumLastUrl"].ToString();
				tableForumRow[25]=ua[8];
				tableForumRow[26]=ua[9];
				if(storeCache)
					kItem.setValue(kItem.cacheItem.Cache_Forum,tableForumRow);
			}else{
				if(_IgnoreErr==false)
					Global._ERR_Page("<><><>"+kLang.Instance["ForumControl","ForumID_Err"]);
			}
		}
	}
}
