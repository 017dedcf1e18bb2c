/*
 * Three list controls for a forum page. ForumBrowser fills a drop-down with forum categories and
 * their boards from kCache. Each item is either a navigation URL, with a client-side redirect on
 * change, or an ID value signed according to IdMode. ForumEmot fills a radio list with image files
 * from a configured folder. ForumFiles writes the subfolders and files of an upload folder as one
 * delimited text block; a FilePath query value is used only when it lies inside that folder.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ixdavan.BaseClasses;

namespace ixdavan{
	/// <summary>
	/// torraLin论坛浏览器控件(forumbrowser)
	/// </summary>
	public partial class ForumBrowser : DropDownList{
		// 关键语句集（0:ForumPage,1:ShowTitle,2:ClassPage,3:ClassStr,4:ForumStr,5:ForumStrL,6:ForumStrS,7:ForumStrR）
		private string[] keyStrings = new string[]{"forum","","forum","\x254b","\u3000\x251c","\u3000","\xfe31","\x251c"};
		// 根(root)节点
		private int rootID = 0;
        /// <summary>
        /// When true, items carry navigation URLs, the onchange redirect is attached and the
        /// current category or board is preselected; when false, item values are bare IDs shaped by
        /// forumMode and classMode.
        /// </summary>
        private bool isBrowser = true;
		// 论坛节点标记模式
		private IdMode forumMode = IdMode.Positive;
		// 论坛分类节点标记模式
		private IdMode classMode = IdMode.Negative;
		// [torralin字符串处理工具]
		ixdavan.Utility.kCode kc = new ixdavan.Utility.kCode();
		// [当前论坛参数]
		ixdavan.BaseClasses.ForumControl forumControl = new ixdavan.BaseClasses.ForumControl();

        /// <summary>
        /// Shapes an ID in non-browser mode: Positive gives "4", Negative gives "-4", None gives an
        /// empty value. By default categories are negative and boards positive, so one value tells
        /// the two kinds apart.
        /// </summary>
        public enum IdMode
        {
            Positive = 1,
            Negative = 2,
            None = 3
        }

        /// <summary>
        /// Used as the p= page parameter in category URLs, while ForumPage is used in board URLs.
        /// </summary>
        public string ClassPage
        {
            get { return this.keyStrings[2]; }
            set { this.keyStrings[2] = value; }
        }
        public string ForumPage
        {
            get { return this.keyStrings[0]; }
            set { this.keyStrings[0] = value; }
        }
        public IdMode fMode
        {
            get { return this.forumMode; }
            set { this.forumMode = value; }
        }
        public IdMode cMode
        {
            get { return this.classMode; }
            set { this.classMode = value; }
        }
        public bool IsBrowser
        {
            get { return this.isBrowser; }
            set { this.isBrowser = value; }
        }
        public string ShowTitle
        {
            get { return this.keyStrings[1]; }
            set { this.keyStrings[1] = value; }
        }
        public string ClassStr
        {
            get { return this.keyStrings[3]; }
            set { this.keyStrings[3] = value; }
        }
        public string ForumStr
        {
            get { return this.keyStrings[4]; }
            set { this.keyStrings[4] = value; }
        }
        public string ForumStrL
        {
            get { return this.keyStrings[5]; }
            set { this.keyStrings[5] = value; }
        }
        public string ForumStrS
        {
            get { return this.keyStrings[6]; }
            set { this.keyStrings[6] = value; }
        }
        public string ForumStrR
        {
            get { return this.keyStrings[7]; }
            set { this.keyStrings[7] = value; }
        }
        /// <summary>
        /// Zero lists every category with its boards, a positive value lists only that category's
        /// boards, and a negative value is negated and passed to BrowserBoardsRecordset (for
        /// example -5 gives BrowserBoardsRecordset(1, 5)).
        /// </summary>
        public int RootID
        {
            get { return this.rootID; }
            set { this.rootID = value; }
        }

		// [ixdavan控件虚拟方法区]
		protected override void OnInit(EventArgs e){
			base.OnInit(e);	

			// keyStrings is passed by reference before the list is built, so whatever
			// doFormatString leaves in the array is what the labels and page names use.
			new ixdavan.BaseClasses.ForumControlUI().doFormatString(ref this.keyStrings);

			this.InitBrowserTree();
		}

		/// <summary>
		/// Clears and refills the items, so it can be called after RootID, the modes or the strings
		/// change.
		/// </summary>
		public void ReBind(){
			this.InitBrowserTree();
		}

        private void InitBrowserTree()
        {
            Items.Clear();

            this.BrowserBoards(rootID);
            // Preselection happens only on the first request in browser mode. A board ID takes
            // precedence over a category ID, and a category ID is negated to mark it. ClassID 3
            // with ForumID 0 gives -3 and matches a value ending "ClassID=3"; ForumID 12 gives 12
            // and matches "ForumID=12". If both are zero, nothing is selected.
            if (this.Page.IsPostBack == false && this.IsBrowser==true)
            {
                int ClassID = -this.forumControl.ClassID;
                if (this.forumControl.ForumID != 0) { ClassID = this.forumControl.ForumID; }

                for (int i = 0; i < this.Items.Count; i++)
                {
                    string ai = this.Items[i].Value;
                    if (ClassID < 0)
                    {
                        if (ai.EndsWith("ClassID=" + (-ClassID))) { this.SelectedIndex = i; break; }
                        continue;
                    }
                    if (ClassID > 0 && ai.EndsWith("ForumID=" + ClassID)) { this.SelectedIndex = i; break; }
                }
            }
        }

		// 浏览论坛分类
		private void BrowserBoards(int ClassID){
			// The script navigates to the selected option's value unless it is empty, so choosing
			// the title item does nothing.
			if(this.IsBrowser==true){
				this.Attributes.Add("onchange","if(this.options[this.selectedIndex].value!=''){location=this.options[this.selectedIndex].value;}");
			}

			// The title item has an empty value, which keeps it out of both navigation and ID use.
			if(ShowTitle.Length>0){
				this.Items.Add(new ListItem(ShowTitle,""));
			}

			if(ClassID==0){
                // Categories come in ascending Order. Each is followed by its own boards, and each
                // board by the rows added by BrowserBoardsRecordset(1, BoardID).
                System.Data.DataRow[] crows = ixdavan.Utility.kCache.Instance.searchRows(null, ixdavan.Utility.kCache.cacheTable.cacheClass, "", "Order ASC", 0, 0);
				for(int i=0;i<crows.Length;i++){
					System.Data.DataRow row = crows[i];
					string classTitle = this.ClassStr + this.kc.kbb_UnHTML(row["ClassTitle"].ToString());
					if(this.IsBrowser==true){
						Items.Add(new System.Web.UI.WebControls.ListItem(classTitle,
							ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p=" + this.ClassPage + "&ClassID=" + row["ClassID"])));
					}else{
						// In non-browser mode, ClassID 4 gives "4" under Positive, "-4" under
						// Negative and "" under None.
						string classValue = this.cMode == IdMode.Positive ? row["ClassID"].ToString() : (this.cMode == IdMode.Negative ? "-" + row["ClassID"].ToString() : "");
						Items.Add(new System.Web.UI.WebControls.ListItem(classTitle, classValue));
					}

	                System.Data.DataRow[] rows = ixdavan.Utility.kCache.Instance.searchRows(null, ixdavan.Utility.kCache.cacheTable.cacheBoard, "ClassID=" + row["ClassID"].ToString(), "Order ASC", 0, 0);
					for(int j=0;j<rows.Length;j++){
						System.Data.DataRow rr = rows[j];
						string boardTitle = this.ForumStr + this.kc.kbb_UnHTML(rr["BoardTitle"].ToString());
						if(this.IsBrowser==true){
		                    Items.Add(new System.Web.UI.WebControls.ListItem(boardTitle,
		                        ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p=" + this.keyStrings[0] + "&ForumID=" + rr["BoardID"])));
						}else{
							string boardValue = this.fMode == IdMode.Positive ? rr["BoardID"].ToString() : (this.fMode == IdMode.Negative ? "-" + rr["BoardID"].ToString() : "");
							Items.Add(new System.Web.UI.WebControls.ListItem(boardTitle, boardValue));
						}
	                    // The cast requires BoardID in the cached row to be an int.
	                    BrowserBoardsRecordset(1, (int)rr["BoardID"]);
					}
				}
				// Returning here keeps the zero case from also reaching the negative-root branch
				// at the end.
				return;
			}

			if(ClassID>0){
                System.Data.DataRow[] rows = ixdavan.Utility.kCache.Instance.searchRows(null, ixdavan.Utility.kCache.cacheTable.cacheBoard, "ClassID=" + ClassID, "Order ASC", 0, 0);
				for(int i=0;i<rows.Length;i++){
					System.Data.DataRow rr = rows[i];
					string boardTitle = this.ForumStr + this.kc.kbb_UnHTML(rr["BoardTitle"].ToString());
					if(this.IsBrowser==true){
						this.Items.Add(new System.Web.UI.WebControls.ListItem(boardTitle,
	                        ixdavan.UrlManager.ForumUrlManager.getNavigateUrl("?p=" + this.keyStrings[0] + "&ForumID=" + rr["BoardID"])));
					}else{
						string boardValue = this.fMode == IdMode.Positive ? rr["BoardID"].ToString() : (this.fMode == IdMode.Negative ? "-" + rr["BoardID"].ToString() : "");
						this.Items.Add(new System.Web.UI.WebControls.ListItem(boardTitle, boardValue));
					}
                    BrowserBoardsRecordset(1, (int)rr["BoardID"]);
				}
				return;
			}

			// Reached only for a negative root.
			BrowserBoardsRecordset(1, -ClassID);
		}
	}

	/// <summary>
	/// 论坛表情选择器
	/// </summary>
	public class ForumEmot : RadioButtonList{

		// [内连接设定项：自定义文件过滤器]
		string fileFilter = "face*.*";
		// [内连接设定项：自定义缺省选中表情]
		int defaultIndex = -1;

		public string FileFilter{
			get{ return this.fileFilter; }
			set{ this.fileFilter = value; }
		}

		public int DefaultIndex{
			get{ return this.defaultIndex; }
			set{ this.defaultIndex = value; }
		}
 
		/// <summary>
		/// The folder is read on every init, so the list matches the folder contents on each
		/// request.
		/// </summary>
		protected override void OnInit(EventArgs e){
			base.OnInit(e);

			// The folder is Const_String[15], mapped to a physical path; only names matching
			// FileFilter (default "face*.*") are listed.
			string[] files = System.IO.Directory.GetFiles(System.Web.HttpContext.Current.Server.MapPath(ixdavan.Utility.Config.Instance.Const_String[15]),FileFilter);
			for(int i=0;i<files.Length;i++){
				string file = files[i];
				// Keeps only the part after the last separator.
				int p = file.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
				string fileName = file.Substring(p+1);
				// A file is kept when its lowercase name contains ".gif", ".jpg", ".png" or ".bmp"
				// anywhere, not only at the end.
				if(fileName.ToLower().IndexOf(".gif")==-1 && 
					fileName.ToLower().IndexOf(".jpg")==-1 && fileName.ToLower().IndexOf(".png")==-1 && 
					fileName.ToLower().IndexOf(".bmp")==-1){
					continue;
				}
                // The item text is an img tag for display, and the value is the same relative path
                // without markup.
                this.Items.Add(new ListItem("<img src=\"" + ixdavan.Utility.Config.Instance.Const_String[15] + "/" + fileName + "\" alt=\"\" />", ixdavan.Utility.Config.Instance.Const_String[15] + "/" + fileName));
			}
			// 设置选中表情
			if(this.DefaultIndex>=0){
				// An index beyond the list makes SelectedIndex throw; the exception is swallowed,
				// leaving no selection.
				try{
					this.SelectedIndex = this.DefaultIndex;
				}catch{}
			}
		}
	}

	/// <summary>
	/// 论坛用户附件目录与文件列表
	/// </summary>
	public class ForumFiles : ForumControlUI{

		// 本用户上传附件路径
		string dir = "";

		public string Dir{
			get{ return this.dir; }
			set{ this.dir = value; }
		}

		protected override void OnInit(EventArgs e){
			base.OnInit(e);
			
			HttpContext hc = HttpContext.Current;
			NameValueCollection pcc = hc.Request.QueryString;
			string[] strfDir, strfFile;
			string strReturn;

			// A FilePath value replaces the folder only if it resolves inside the current folder;
			// otherwise Dir stays as set.
			if(pcc["FilePath"]!=null && HttpContext.Current.Request.QueryString["FilePath"].Trim().Length>0){
				string requested = HttpContext.Current.Request.QueryString["FilePath"];
				if(IsInsideDir(hc, this.dir, requested)){
					this.dir = requested;
				}
			}
			
			// A missing or unreadable folder gives empty arrays instead of an error.
			try{
				strfDir = Directory.GetDirectories(HttpContext.Current.Server.MapPath(this.dir));
			}catch{
				strfDir = new string[0] ;
			}

			try{
				strfFile = Directory.GetFiles(HttpContext.Current.Server.MapPath(this.dir));
			}catch{
				strfFile = new string[0] ;
			}

			// Folders are joined with "|", then "|||" separates them from files. Folders {a,b} and
			// file {c} give "a|b|||c"; an empty folder gives "|||".
			strReturn = string.Join("|",strfDir) + "|||" + string.Join("|",strfFile);
			LiteralControl li = new LiteralControl();
			li.Text = strReturn.Replace("\\","\\\\");
			Controls.Add(li);
		}

		// 判断请求的目录是否位于本用户附件目录之内
		private static bool IsInsideDir(HttpContext hc, string baseDir, string path){
			try{
				char[] seps = new char[]{ Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
				// Both paths are mapped, made absolute and stripped of trailing separators, so
				// "/up/" and "/up" compare equal.
				string root = Path.GetFullPath(hc.Server.MapPath(baseDir)).TrimEnd(seps);
				string target = Path.GetFullPath(hc.Server.MapPath(path)).TrimEnd(seps);
				// Appending the separator before StartsWith stops "/up/user1" from counting as
				// inside for "/up/user10". The comparison ignores case, and any mapping error
				// counts as outside.
				return string.Equals(target, root, StringComparison.OrdinalIgnoreCase)
					|| target.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
			}catch{
				return false;
			}
		}
	}
}
