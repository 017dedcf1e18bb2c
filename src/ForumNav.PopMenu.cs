/*
 * Builds the quick navigation menu HTML by recursion. With parentID 0, getPopMenu walks every
 * cached class in Order and calls itself with each ClassID, which lists that class's boards. Each
 * board then gets its sub-boards from getSubBoardMenu. A negative parentID goes straight to
 * getSubBoardMenu. The entry being viewed is written as a bare <a> with no href.
 */
using System;
using System.Data;

namespace ixdavan {
	public partial class ForumNav {
		/// <summary>
		/// 快速导航菜单: parentID 为 0 时列出全部分类及其版面, 为负时列出版面 -parentID 的子版面, 为正时列出分类 parentID 的版面; 当前版面 currentID 不加链接
		/// </summary>
		private string getPopMenu(int currentID,int parentID)
		{
			string s="";
			if (parentID == 0)
			{
				DataRow[] crows = Utility.kCache.Instance.searchRows(null, Utility.kCache.cacheTable.cacheClass, "", "Order ASC", 0, 0);
				for (int I = 0; I < crows.Length; I++)
				{
					DataRow row = crows[I];
					// A class counts as current only on a class page, that is when ForumID is 0;
					// on a board page every class entry keeps its link.
					if ((int)row["ClassID"] == ClassID && ForumID == 0)
						s += "<a>"+_DataFormat[10]+row["ClassTitle"].ToString()+"</a><br />";
					else
						s += "<a href=\""+ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p="+_DataFormat[9]+"&amp;ClassID="+row["ClassID"])+"\">"+_DataFormat[10]+row["ClassTitle"].ToString()+"</a><br />";
					s += getPopMenu(currentID,(int)row["ClassID"]);
				}
				return s;
			}

			if (parentID < 0)
				return getSubBoardMenu(currentID,1,-parentID);

			DataRow[] rows = Utility.kCache.Instance.searchRows(null, Utility.kCache.cacheTable.cacheBoard, "ClassID=" + parentID.ToString(), "Order ASC", 0, 0);
			for (int I = 0; I < rows.Length; I++)
			{
				DataRow dr = rows[I];
				if ((int)dr["BoardID"] == currentID)
					s += "<a>"+_DataFormat[11]+dr["BoardTitle"].ToString()+"</a><br />";
				else
					s += "<a href=\""+ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p="+_DataFormat[2]+"&amp;ForumID="+dr["BoardID"])+"\">"+_DataFormat[11]+dr["BoardTitle"].ToString()+"</a><br />";
				s += getSubBoardMenu(currentID,1,(int)dr["BoardID"]);
			}
			return s;
		}
	}
}
