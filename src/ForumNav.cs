/*
 * Renders a forum breadcrumb trail as one LiteralControl: an optional icon, a home link, the chain
 * of categories and boards above the current forum, an optional thread link and a trailing string.
 * CreateChildControls prepares the 16-slot _DataFormat settings array. The parameterless
 * getForumNav then builds the home link and calls the recursive getForumNav overload, which walks
 * from the current forum up through parent boards until it reaches a category. In popup mode each
 * crumb also emits a script variable holding menu markup from getPopMenu, escaped by
 * EscapeJsString and wired to showmenu/delayhidemenu handlers. The public properties are thin
 * views over slots of _DataFormat and controlbool.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ixdavan {
	public partial class ForumNav : ixdavan.BaseClasses.ForumControlUI {
		/// <summary>
		/// Settings slots read by the builders: 0 trailing text, 1 icon URL, 2 forum page, 3 forum
		/// page key, 4 thread page, 5 separator placed before every crumb, 6 link CSS class, 8
		/// output template, 9 class page, 12–14 submenu prefixes. Slots 7 and 15 feed the current
		/// forum URL and have no property here.
		/// </summary>
		private string[] _DataFormat = new string[16];
		/// <summary>
		/// Index 0 backs ShowPopMenu and index 1 backs ShowThread; both start false.
		/// </summary>
		private bool[] controlbool=new bool[2]{false,false};

        protected override void CreateChildControls()
        {
			base.CreateChildControls ();
            // Runs before any slot is read, and receives the settings array by reference so it can
            // change its contents.
            doFormatString (ref _DataFormat);
			// Plain Replace rather than String.Format, so other braces in the template pass
			// through untouched. The template slot is overwritten, so afterwards DataFormatString
			// returns the rendered markup.
			_DataFormat[8] = _DataFormat[8].Replace("{0}", getForumNav());
            	this.Controls.Add(new LiteralControl(_DataFormat[8]));
        }

		private string getForumNav()
		{
			string s = "";
			if (_DataFormat[1].Length > 0)
				s += "<img src=\""+_DataFormat[1]+"\" alt=\"\" /> ";
			// Popup mode uses mode 2 of the recursive builder plus a ___top variable for the home
			// link's menu; otherwise mode 1 builds plain links. The walk starts from ForumCID when
			// ForumID is positive, otherwise from ClassID.
			if (controlbool[0])
			{
				s += "\n<script type=\"text/javascript\">\n<!--\nvar ___top='";
				s += EscapeJsString(getPopMenu(ForumID,0));
				s += "';\n//-->\n</script>\n<a onmouseover=\"showmenu(event,___top,0);\" onmouseout=\"delayhidemenu();\" href=\"";
				s += ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?");
				s += "\"";
				if (_DataFormat[6].Length > 0)
					s += " class=\""+_DataFormat[6] + "\"";
				s += ">"+Utility.Config.Instance.Const_String[3]+"</a>";
				s += getForumNav(2,ForumID,(ForumID > 0) ? ForumCID : ClassID,0);
			}
			else
			{
				s += "<a href=\""+ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?");
				s += "\"";
				if (_DataFormat[6].Length > 0)
					s += " class=\""+_DataFormat[6] + "\"";
				s += ">"+Utility.Config.Instance.Const_String[3]+"</a>";
				s += getForumNav(1,ForumID,(ForumID > 0) ? ForumCID : ClassID,0);
			}
			// The thread crumb needs both a nonzero ThreadID and ShowThread. The topic passes
			// through kbb_UBB and then ReplaceBadWord before becoming link text.
			if (ThreadID != 0 && controlbool[1])
			{
				s += _DataFormat[5]+"<a href=\""+ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p="+_DataFormat[4]+"&amp;ThreadID="+ThreadID);
				s += "\"";
				if (_DataFormat[6].Length > 0)
					s += " class=\""+_DataFormat[6] + "\"";
				s +=">"+Utility.Global.ReplaceBadWord(new Utility.kCode().kbb_UBB(ThreadTopic))+"</a>";
			}
			if (_DataFormat[0].Length > 0)
				s += _DataFormat[5]+_DataFormat[0];
			return s;
		}

		/// <summary>
		/// Builds the trail right to left: each call prepends its crumb to s, and the recursion
		/// prepends the ancestors. A negative parentID names a board whose id is the negated value,
		/// a positive one names a category, and zero ends the walk. Example in mode 1: ForumID 7,
		/// parentID -3, and board 3 has parent 5. Floor 0 makes the forum 7 link, board 3 is
		/// prepended, and the call with 5 at floor 1 prepends category 5, giving sep Category5 sep
		/// Board3 sep Forum7.
		/// </summary>
		private string getForumNav(int mode,int currentID,int parentID,int floor)
		{
			string s="";
			string s1="";
			// Only the first call adds the current forum, and only when ForumID is nonzero; deeper
			// calls add just ancestors.
			if (floor == 0 && ForumID != 0)
			{
				string url = "?p="+_DataFormat[2]+"&amp;ForumID="+ForumID
					+((_DataFormat[7] != "1") ? "&amp;"+_DataFormat[3]+"="+_DataFormat[7] : "")
					+((_DataFormat[15] != "0") ? "&amp;CategoryID="+_DataFormat[15] : "");
				switch (mode)
				{
					case 0:
						s = _DataFormat[5]+ForumTitle;
						break;
					case 1:
						s = _DataFormat[5]+"<a href=\""+ixdavan.UrlManager.ForumUrlManager.getNavigateUrl(url);
						s += "\"";
						if (_DataFormat[6].Length > 0)
							s += " class=\""+_DataFormat[6] + "\"";
						s += ">"+ForumTitle+"</a>";
						break;
					case 2:
						s = "\n<script type=\"text/javascript\">\n<!--\nvar ___foot='";
						s += EscapeJsString(getPopMenu(ForumID,-ForumID));
						s += "';\n//-->\n</script>\n";
						s += _DataFormat[5]+"<a href=\""+ixdavan.UrlManager.ForumUrlManager.getNavigateUrl(url);
						s += "\" onmouseover=\"showmenu(event,___foot,0);\" onmouseout=\"delayhidemenu();\"";
						if (_DataFormat[6].Length > 0)
							s += " class=\""+_DataFormat[6] + "\"";
						s += ">"+ForumTitle+"</a>";
						break;
				}
			}

			if (parentID < 0)
			{
				//板块
				DataRow dr = Utility.kCache.Instance.searchRow(Utility.kCache.cacheTable.cacheBoard,-parentID,"","",false);
				// An unknown board stops the walk and keeps whatever was built so far.
				if (dr == null)
					return s;
				switch (mode)
				{
					case 0:
						s = _DataFormat[5]+dr[2].ToString()+s;
						break;
					case 1:
						s1 = _DataFormat[5]+"<a href=\""+ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p="+_DataFormat[2]+"&amp;ForumID="+(-parentID));
						s1 += "\"";
						if (_DataFormat[6].Length > 0)
							s1 += " class=\""+_DataFormat[6] + "\"";
						s = s1+">"+dr[2].ToString()+"</a>"+s;
						break;
					case 2:
						// Board menus use ___nav plus the id and category menus use ___nav_ plus
						// the id, so a board and a category sharing a number get separate
						// variables.
						s1 = _DataFormat[5]+"\n<script type=\"text/javascript\">\n<!--\nvar ___nav"+(-parentID)+"='";
						s1 += EscapeJsString(getPopMenu(currentID,parentID));
						s1 += "'\n//-->\n</script>\n<a href=\""+ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p="+_DataFormat[2]+"&amp;ForumID="+(-parentID));
						s1 += "\" onmouseover=\"showmenu(event,___nav"+(-parentID)+",0);\" onmouseout=\"delayhidemenu();\"";
						if (_DataFormat[6].Length > 0)
							s1 += " class=\""+_DataFormat[6] + "\"";
						s = s1+">"+dr[2].ToString()+"</a>"+s;
						break;
					default:
						return s;
				}
				// dr[1] is the board's parent, again negative for a board or positive for a
				// category.
				return getForumNav(mode,currentID,(int)dr[1],floor+1)+s;
			}

			// Reached with zero, where the trail already holds every crumb.
			if (parentID <= 0)
				return s;

			//分类
			DataRow row = Utility.kCache.Instance.searchRow(Utility.kCache.cacheTable.cacheClass,parentID,"","",false);
			if (row == null)
				return s;
			// A category ends the walk, and no further parent is looked up. A mode outside 0–2
			// returns s unchanged.
			switch (mode)
			{
				case 0:
					s = _DataFormat[5]+row[1].ToString()+s;
					break;
				case 1:
					s1 = _DataFormat[5]+"<a href=\""+ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p="+_DataFormat[9]+"&amp;ClassID="+parentID);
					s1 += "\"";
					if (_DataFormat[6].Length > 0)
						s1 += " class=\""+_DataFormat[6] + "\"";
					s = s1+">"+row[1].ToString()+"</a>"+s;
					break;
				case 2:
					s1 = _DataFormat[5]+"\n<script type=\"text/javascript\">\n<!--\nvar ___nav_"+parentID+"='";
					s1 += EscapeJsString(getPopMenu(currentID,parentID));
					s1 += "'\n//-->\n</script>\n<a href=\""+ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p="+_DataFormat[9]+"&amp;ClassID="+parentID);
					s1 += "\" onmouseover=\"showmenu(event,___nav_"+parentID+",0);\" onmouseout=\"delayhidemenu();\"";
					if (_DataFormat[6].Length > 0)
						s1 += " class=\""+_DataFormat[6] + "\"";
					s = s1+">"+row[1].ToString()+"</a>"+s;
					break;
			}
			return s;
		}

		private static string EscapeJsString(string value)
		{
			if (value == null)
				return "";
			System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
			foreach (char c in value)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\'': sb.Append("\\'"); break;
					case '"': sb.Append("\\\""); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '<': sb.Append("\\u003C"); break;
					case '>': sb.Append("\\u003E"); break;
					case '\u2028': sb.Append("\\u2028"); break;
					case '\u2029': sb.Append("\\u2029"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Lists the boards under a parent board as an indented tree; the children of board N are
		/// the rows whose ClassID is -N, sorted by Order. Each level repeats _DataFormat[13] once
		/// more, so depth 2 puts two copies between slots 12 and 14. The current board becomes an
		/// anchor without href, and the recursion ends at boards with no children.
		/// </summary>
		private string getSubBoardMenu(int currentID,int depth,int classID)
		{
			string s="";
			string s1="";
            int I;
            for (I = 0; I < depth; I++)
				s1 += _DataFormat[13];
            DataRow[] rows = Utility.kCache.Instance.searchRows(null, Utility.kCache.cacheTable.cacheBoard, "ClassID=-" + classID.ToString(), "Order ASC", 0, 0);
            DataRow dr;
            for (I = 0; I < rows.Length; I++)
            {
                dr = rows[I];
				if ((int)dr["BoardID"] == currentID)
					s += "<a>"+_DataFormat[12]+s1+_DataFormat[14]+dr["BoardTitle"].ToString()+"</a><br />";
				else
					s += "<a href=\""+ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p="+_DataFormat[2]+"&amp;ForumID="+dr["BoardID"])+"\">"+_DataFormat[12]+s1+_DataFormat[14]+dr["BoardTitle"].ToString()+"</a><br />";
				s += getSubBoardMenu(currentID,depth+1,(int)dr["BoardID"]);
			}

			return s;
		}
		/// <summary>
		/// 显示快速导航菜单
		/// </summary>
		public bool ShowPopMenu {
			get
			{
				return controlbool[0];
			}
			set
			{
				controlbool[0]=value;
			}
		}
		/// <summary>
		/// 显示主题
		/// </summary>
		public bool ShowThread {
			get
			{
				return controlbool[1];
			}
			set
			{
				controlbool[1]=value;
			}
		}
		/// <summary>
		/// 导航图标
		/// </summary>
		public string NavPic
		{
			get
			{
				return _DataFormat[1];
			}
			set
			{
				_DataFormat[1]=value;
			}
		}
		/// <summary>
		/// 末尾显示的字符串
		/// </summary>
		public string ShowString {
			get
			{
				return _DataFormat[0];
			}
			set
			{
				_DataFormat[0]=value;
			}
		}
		/// <summary>
		/// 链接的样式
		/// </summary>
		public string LinkCss {
			get
			{
				return _DataFormat[6];
			}
			set
			{
				_DataFormat[6]=value;
			}
		}
		/// <summary>
		/// 分类页
		/// </summary>
		public string ClassPage {
			get
			{
				return _DataFormat[9];
			}
			set
			{
				_DataFormat[9]=value;
			}
		}
		/// <summary>
		/// 版块页面名称
		/// </summary>
		public string ForumPage {
			get
			{
				return _DataFormat[2];
			}
			set
			{
				_DataFormat[2]=value;
			}
		}
		/// <summary>
		/// ForumPage 页联系字符。
		/// </summary>
		public string ForumPageMeta {
			get
			{
				return _DataFormat[3];
			}
			set
			{
				_DataFormat[3]=value;
			}
		}
		/// <summary>
		/// 主题页面名称
		/// </summary>
		public string ThreadPage {
			get
			{
				return _DataFormat[4];
			}
			set
			{
				_DataFormat[4]=value;
			}
		}

		/// <summary>
		/// 版块之间的分隔字符串
		/// </summary>
		public string SplitString {
			get
			{
				return this._DataFormat[5];
			}
			set
			{
				this._DataFormat[5]=value;
			}
		}
		/// <summary>
		/// 输出模式
		/// </summary>
		public string DataFormatString
		{
			get
			{
				// Expected to contain {0}, where CreateChildControls puts the trail.
				return this._DataFormat[8];
			}
			set
			{
				this._DataFormat[8]=value;
			}
		}

		/// <summary>
		/// 分类开头符
		/// </summary>
		public string ClassStr {
			get
			{
				return this._DataFormat[10];
			}
			set
			{
				this._DataFormat[10]=value;
			}
		}

		/// <summary>
		/// 版块开头符
		/// </summary>
		public string ForumStr {
			get
			{
				return this._DataFormat[11];
			}
			set
			{
				this._DataFormat[11]=value;
			}
		}
		/// <summary>
		/// 大区开头符
		/// </summary>
		public string ForumStrL {
			get
			{
				return this._DataFormat[12];
			}
			set
			{
				this._DataFormat[12]=value;
			}
		}
		/// <summary>
		/// 小区开头符
		/// </summary>
		public string ForumStrS {
			get
			{
				return this._DataFormat[13];
			}
			set
			{
				this._DataFormat[13]=value;
			}
		}
		/// <summary>
		/// 小区开头符
		/// </summary>
		public string ForumStrR {
			get
			{
				return this._DataFormat[14];
			}
			set
			{
				this._DataFormat[14]=value;
			}
		}
	}
}
