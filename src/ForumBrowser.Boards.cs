using System;
using System.Data;
using System.Web.UI.WebControls;

namespace ixdavan{
	public partial class ForumBrowser{
		// 浏览子版面(ClassID=-parentBoardID), 逐级缩进并递归
		private void BrowserBoardsRecordset(int level, int parentBoardID){
			// Each level adds one ForumStrS, and the title is prefixed with ForumStrL + indent +
			// ForumStrR.
			string indent = "";
			for(int i=0;i<level;i++){
				indent += this.ForumStrS;
			}

			System.Data.DataRow[] rows = ixdavan.Utility.kCache.Instance.searchRows(null, ixdavan.Utility.kCache.cacheTable.cacheBoard, "ClassID=-" + parentBoardID.ToString(), "Order ASC", 0, 0);
			for(int j=0;j<rows.Length;j++){
				System.Data.DataRow rr = rows[j];
				string boardTitle = this.ForumStrL + indent + this.ForumStrR + this.kc.kbb_UnHTML(rr["BoardTitle"].ToString());
				if(this.IsBrowser==true){
					this.Items.Add(new ListItem(boardTitle,
						ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p=" + this.keyStrings[0] + "&ForumID=" + rr["BoardID"])));
				}else{
					// Outside browse mode the value is the board ID, negated for IdMode.Negative
					// and empty for IdMode.None.
					string boardValue = this.fMode == IdMode.Positive ? rr["BoardID"].ToString() : (this.fMode == IdMode.Negative ? "-" + rr["BoardID"].ToString() : "");
					this.Items.Add(new ListItem(boardTitle, boardValue));
				}
				BrowserBoardsRecordset(level + 1, (int)rr["BoardID"]);
			}
		}
	}
}
