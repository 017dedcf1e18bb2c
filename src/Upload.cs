/*
 * Serves an upload page. On the first request it deletes the current user's stale upload records
 * and their files, then builds a drop-down that shows the allowed file types along with size and
 * count limits, and saves the remaining counts in view state. On postback it passes the posted
 * files and those counts to FileUploadModule. Its OnUploaded callback turns the result code into
 * alert scripts and, on success, into a call to the client function UpClientJS plus refreshed
 * counters. OnInit must run before OnLoad because it computes PagePath and creates UserControl,
 * which every later stage uses.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ixdavan.Utility;
using ixdavan.FunctionModules;
using ixdavan.BaseClasses;

namespace ixdavan
{
	/// <summary>
	/// 文件上传处理类
	/// </summary>
	public class Upload : System.Web.UI.Page
	{
		/// <summary>
		/// One Sql instance serves the whole request: the cleanup queries use it, FileUploadModule
		/// receives it, and OnUnload closes it.
		/// </summary>
		Sql sql = SqlProvider.createInstance();

		protected DropDownList up_filter = new DropDownList();
		protected HtmlInputFile up_file = new HtmlInputFile();
        protected DropDownList up_thumbnailSize = new DropDownList();

		protected HtmlInputButton up_submit = new HtmlInputButton();
		protected HtmlForm up_form = new HtmlForm();

		protected Literal FilePath = new Literal();
		protected Literal Options = new Literal();
        protected Literal Thumbnail = new Literal();

		/// <summary>
		/// Relative prefix leading back to the application root, made of one "../" for each folder
		/// level; language lookups and file delete paths start with it.
		/// </summary>
		string PagePath = "";
        private ForumControl UserControl;

		override protected void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Skin name and path are copied from cookies into kItem before any other setup in the
			// request.
			kItem.setValue(kItem.cacheItem.Skin_Name, kCookie.getValue("SkinName"));
			kItem.setValue(kItem.cacheItem.Skin_Path, kCookie.getValue("SkinPath"));
			kItem.setValue(kItem.cacheItem.Page_Dir, "");

			// Strips the application's physical root from the page's physical path and turns
			// backslashes into slashes, so the depth equals the number of '/' characters left. If
			// the root ends with a separator, a page at the root gives depth 0 and an empty
			// prefix, while "sub/Upload.aspx" gives depth 1 and "../".
			PagePath = Request.ServerVariables["PATH_TRANSLATED"].Replace(Request.ServerVariables["APPL_PHYSICAL_PATH"], "").Replace("\\", "/");
			int i_depth = PagePath.Split(new char[] { '/' }).Length - 1;
			// Only the depth is kept; the prefix is rebuilt from it.
			PagePath = "";
			int d;
			for ( d = 0; d < i_depth; d++ )
				PagePath = PagePath + "../";

			UserControl = new ForumControl();

			up_submit.Value = kLang.Instance["Upload", PagePath, "up_submit"];
			FilePath.Text = kLang.Instance["Upload", PagePath, "FilePath"];
			Thumbnail.Text = kLang.Instance["Upload", PagePath, "Thumbnail"];
			Options.Text = kLang.Instance["Upload", PagePath, "Options"];
			// Relabels the first existing item of the thumbnail list, so that list must already
			// hold at least one item when OnInit runs.
			up_thumbnailSize.Items[0].Text = kLang.Instance["Upload", PagePath, "noThumb"];

			// Cleanup runs only on the first request, not on postbacks.
			if ( !Page.IsPostBack )
			{
				//删除过时文件
				Object[][] runSql;
				runSql = new Object[ 1 ][];
				runSql[0] = new Object[3] {"@File_UploaderID", (int)SqlType.Int, UserControl.UserID};
                // The database helper builds the date test from the day unit, the ">1" condition
                // and File_Adddate, which limits the query to old rows.
                string olderThanOneDay = sql.DBHelper.DATEDIFF("d", ">1", "File_Adddate", "");
                // Each row returns name, ID and board ID, in the order the loop reads them at
                // indexes 0, 1 and 2; only rows with File_bbsID 0 that belong to this user are
                // selected.
                string[][] oldFiles = sql.query_multiline("SELECT File_Name,File_ID,File_BoardID FROM torralin_UpFile WHERE File_bbsID=0 AND File_UploaderID=@File_UploaderID AND " + olderThanOneDay, runSql, "ixdavan_UploadDeleteFile");
				int i;
				for ( i = 0; i < oldFiles.Length; i++ )
				{
					string filepath;
					// A positive board ID picks the folder at Const_String index 7; zero or below
					// picks index 8.
					if ( int.Parse(oldFiles[i][2]) > 0 )
						filepath = Config.Instance.Const_String[7];
					else
						filepath = Config.Instance.Const_String[8];
					// The row is deleted only when the file delete reports success, so a row whose
					// file could not be removed stays and is found again on a later first visit.
					if ( Global.DeleteFile(PagePath + filepath + "/" + oldFiles[i][0]) )
					{
						runSql = new Object[ 1 ][];
						runSql[0] = new Object[3] {"@File_ID", (int)SqlType.Int, oldFiles[i][1]};
						sql.query_none("DELETE FROM torralin_UpFile WHERE File_ID=@File_ID", runSql, "ixdavan_UploadDeleteAction");
					}
				}
			}
		}

		override protected void OnUnload(EventArgs e)
		{
			base.OnUnload (e);

			sql.DBClose();
		}

		#region 获得允许上传的类型
		/// <summary>
		/// 获得允许上传的类型
		/// </summary>
		string[] getPostType()
		{
			// When the user accepts forum settings, the result keeps only the user's types that
			// also appear in the forum's list, compared case-insensitively, in the user's order
			// and spelling. For example, user {"JPG","zip"} and forum {"jpg"} give {"JPG"}.
			// Otherwise the user's list is returned unchanged.
			if ( UserControl.UserAcceptForumSetting )
			{
				//如果同时定义了本版块和本用户的类型
				ArrayList s_List = new ArrayList();

				foreach ( string s in UserControl.UserUploadType )
				{
					// Each user entry is tested separately, so a type listed twice for the user
					// appears twice in the result.
					bool i_IsTrue = false;
					foreach ( string si in UserControl.ForumUploadType )
					{
						if ( si.ToLower() == s.ToLower() )
							i_IsTrue = true;
					}
					if ( i_IsTrue )
						s_List.Add(s);
				}
				string[] s_Types = new string[s_List.Count];
				int i;
				for ( i = 0; i < s_Types.Length; i++ )
					s_Types[i] = s_List[i].ToString();
				return s_Types;
			}
			else
				return UserControl.UserUploadType;
		}
		#endregion

		override protected void OnLoad(EventArgs e)
		{
			// Defaults to 1; only a positive integer in the up_type query string replaces it, so
			// blanks, non-numbers, zero and negatives all keep 1.
			int up_TYPE = 1;

			#region 设置显示选项
			if ( Request.QueryString["up_type"] != null )
			{
				if ( Request.QueryString["up_type"].Trim().Length > 0 )
				{
					if ( Global.IsInteger(Request.QueryString["up_type"]) )
					{
                        if (Convert.ToInt32(Request.QueryString["up_type"]) > 0)
                            up_TYPE = Convert.ToInt32(Request.QueryString["up_type"]);
					}
				}
			}
			#endregion

			#region 表单设置
			// A postback processes the upload with the counts saved in view state; the form setup
			// below runs only on the first request.
			if ( this.Page.IsPostBack )
				upfile(up_TYPE);
			else
			{
				int i_this_can_upload,
					i_can_upload,
                    i_upload_size;

				#region 设置表格选项
				i_can_upload = 0;
				i_this_can_upload = 0;
				i_upload_size = 0;
				// Type 1 uses the user's size limit and allowed types, and type 2 uses a
				// configured size and four image extensions. Any other positive type leaves the
				// type list empty and the size at 0.
				if ( up_TYPE == 1 )
				{
                    i_upload_size = UserControl.UserUploadSize;
					up_filter.DataSource = getPostType();
					up_filter.DataBind();
				}
				else if ( up_TYPE == 2 )
				{
					i_upload_size = Config.Instance.Const_Int[9];
					up_filter.Items.Add("gif");
					up_filter.Items.Add("jpg");
					up_filter.Items.Add("png");
					up_filter.Items.Add("bmp");
				}
				#endregion

				// Frames the type entries with a label at index 0 and a separator at index 1, then
				// appends a separator and the size text. The two count lines added later must stay
				// last because the success handler removes the final two items.
				up_filter.Items.Insert(0, kLang.Instance["Upload", PagePath, "DropDownList_Type"]);
				up_filter.Items.Insert(1, "--------------");
				up_filter.Items.Insert(up_filter.Items.Count, "--------------");
				up_filter.Items.Insert(up_filter.Items.Count, kLang.Instance["Upload", PagePath, "DropDownList_Size"].Replace("{0}", i_upload_size.ToString()));

				#region 设置权限
				// Uploads are refused only when both limits are zero or below; if just one is, the
				// remaining counts are still computed from both.
				if ( UserControl.UserUploadOnceCount <= 0 && UserControl.UserUploadDayCount <= 0 )
				{
					// 用户被禁止上传
					//
					i_this_can_upload = 0;
					i_can_upload = 0;
				}
				else
				{
					// 用户上传允许
					//

					#region 今天该用户可以上传总数
					i_can_upload = UserControl.UserUploadDayCount - UserControl.UserTodayUpload;
					if ( i_can_upload < 0 )
						i_can_upload = 0;
					#endregion

					#region 本次可以上传总数
					// The count for this session is the once limit minus the UploadCount cookie,
					// clamped to 0 and then to the day's remainder. Example: day limit 10 with 9
					// uploaded today leaves 1, and once limit 5 with cookie 2 gives 3, which is
					// clamped to 1.
					i_this_can_upload = UserControl.UserUploadOnceCount - Convert.ToInt32(kCookie.getValue("UploadCount"));

					if ( i_this_can_upload < 0 )
                        i_this_can_upload = 0;
					if ( i_this_can_upload > i_can_upload )
						i_this_can_upload = i_can_upload;
					#endregion
				}
				#endregion

				up_filter.Items.Insert(up_filter.Items.Count, kLang.Instance["Upload", PagePath, "DropDownList_OnceCount"].Replace("{0}", i_this_can_upload.ToString()));
				up_filter.Items.Insert(up_filter.Items.Count, kLang.Instance["Upload", PagePath, "DropDownList_DayCount"].Replace("{0}", i_can_upload.ToString()));

				// Saved for the postback, where upfile casts both values back to int.
				ViewState["upload_count"] = i_can_upload;
				ViewState["this_upload_count"] = i_this_can_upload;
			}
			#endregion

			base.OnLoad (e);
		}

		/// <summary>
		/// 上传操作
		/// </summary>
		/// <param name="upType">0:还没有用户明列为贵宾 1:为初始上传页面的表单 2:已经可以贵宾会员的表单</param>
		private void upfile(int upType)
		{
            // Counts come from view state, set either on the first request or by the last
            // successful upload. The module also receives the current allowed types, the user's
            // size limit whatever the upType, and the chosen thumbnail size.
            int i_can_upload = (int)ViewState["upload_count"];
            int i_this_can_upload = (int)ViewState["this_upload_count"];
            FileUploadModule fum = new FileUploadModule(
                Request.Files          ,
                upType          ,
                i_can_upload      ,
                i_this_can_upload      ,
                getPostType()         ,
                UserControl.UserUploadSize,
                PagePath          ,
                UserControl       ,
                sql                ,
                up_thumbnailSize.SelectedValue,
                0);
            // The outcome comes back only through OnUploaded, so the handler is attached before
            // Upload is called.
            fum.OnUploaded += new UploadEventHandler(fum_OnUploaded);
            fum.Upload();
		}
        void fum_OnUploaded(object sender, UploadEventArgs e)
        {
            FileUploadModule fum = (FileUploadModule)sender;
            #region 结果讨论

            // Code 1 means success, and codes -1 to -5 and 0 each map to one alert; any other code
            // registers no script.
            if (e.ResultCode == 1)
            {
                #region 成功上传
                // Images are referenced by file name and other files by a ViewUpfile query with
                // the identity; type 2 then prefixes the module's folder, giving
                // "folder/?ViewUpfile=id" for a non-image.
                string up_path = e.FileName;//快速选择地址
                if (!e.IsImg)
                    up_path = "?ViewUpfile=" + e.Identity;
                if (fum.Up_Type == 2)
                    up_path = fum.Up_Folder + "/" + up_path;

                #region REGISTER_SUCCESS_SRIPT
                // Values from the upload and the user go through JsEncode before they are placed
                // inside single-quoted JavaScript strings.
                Page.RegisterStartupScript(
                    "uploadSucess",
                    "<script type=\"text/javascript\">\n<!--\n" +
                    "alert('" + kLang.Instance["Upload", PagePath, "UpLoadSucess_Title"] +
                    "\\n_______________________________________________________________\\n\\n- " +
                    kLang.Instance["Upload", PagePath, "UploadSucess_Body_Size"] + e.FileSize + " Bytes\\n- " +
                    kLang.Instance["Upload", PagePath, "UploadSucess_Body_Type"] + JsEncode(e.FileType) +
                    "\\n- " + kLang.Instance["Upload", PagePath, "UploadSucess_Body_Time"] + DateTime.Now.ToString() +
                    "\\n- " + kLang.Instance["Upload", PagePath, "UploadSucess_Body_Uploader"] + JsEncode(UserControl.UserName) +
                    "');\n" +
                    "//-->\n</script>\n");
                #endregion
                Page.RegisterStartupScript(
                    "writeClient",
                    "<script type=\"text/javascript\">\n<!--\n" +
                    "UpClientJS(" + fum.Up_Type + ",'" + JsEncode(up_path) + "','" + JsEncode(e.Identity) + "','" + JsEncode(e.FileExt.ToLower()) + "'," + e.ImgWidth + "," + e.ImgHeight + ");\n" +
                    "//-->\n</script>");
                #endregion

                #region 因为没有错误，所以将上传计数器更新
                // Drops the last two items, the once and day count lines added on first load, and
                // appends the module's updated counts in the same order.
                up_filter.Items.Remove(up_filter.Items[up_filter.Items.Count - 1]);
                up_filter.Items.Remove(up_filter.Items[up_filter.Items.Count - 1]);
                up_filter.Items.Add(kLang.Instance["Upload", PagePath, "DropDownList_OnceCount"].Replace("{0}", fum.This_Upload_Count.ToString()));
                up_filter.Items.Add(kLang.Instance["Upload", PagePath, "DropDownList_DayCount"].Replace("{0}", fum.Upload_Count.ToString()));

                // Stored so the next postback starts from the updated counts rather than the
                // first-load values.
                ViewState["upload_count"] = fum.Upload_Count;
                ViewState["this_upload_count"] = fum.This_Upload_Count;
                #endregion
            }
            else if (e.ResultCode == -1)
            {
                // Every error branch registers under the key "uploadErr"; each event takes only
                // one branch, so only one error alert is registered.
                Page.RegisterStartupScript(
                    "uploadErr",
                    "<script type=\"text/javascript\">\n<!--\nalert('" +
                    kLang.Instance["Upload", PagePath, "UploadErr_NoFile"] + "');\n//-->\n</script>");
            }
            else if (e.ResultCode == -2)
            {
                #region 该用户权限设置不允许
                Page.RegisterStartupScript(

                    "uploadErr",

                    "<script type=\"text/javascript\">\n<!--\nalert('" +
                    kLang.Instance["Upload", PagePath, "UploadErr_NoType"].Replace("{0}", String.Join(", ", fum.Set_Filter)) + "');\n//-->\n</script>\n" + "" +
                    "");
                #endregion
            }
            else if (e.ResultCode == -3)
            {
                #region 该用户权限设置不允许
                Page.RegisterStartupScript(
                    "uploadErr",
                    "<script type=\"text/javascript\">\n<!--\nalert('" +
                    kLang.Instance["Upload", PagePath, "UploadErr_NoSize"].Replace("{0}", String.Format("{0}", fum.Set_Size)) + "');\n//-->\n</script>\n" + "" +
                    "");
                #endregion
            }
            else if (e.ResultCode == -4)
            {
                #region 上传总数超出限制
                // The alert shows the configured once limit, not the remaining count.
                int i_Over = UserControl.UserUploadOnceCount;

                Page.RegisterStartupScript(
                    "uploadErr",
                    "<script type=\"text/javascript\">\n<!--\nalert('" +
                    kLang.Instance["Upload", PagePath, "UploadErr_NoOnceCount"].Replace("{0}", String.Format("{0}", i_Over)) + "');\n//-->\n</script>\n" + "" +
                    "");
                #endregion
            }
            else if (e.ResultCode == -5)
            {
                #region 上传总数超出限制
                Page.RegisterStartupScript(
                    "uploadErr",
                    "<script type=\"text/javascript\">\n<!--\nalert('" +
                    kLang.Instance["Upload", PagePath, "UploadErr_NoDayCount"].Replace("{0}", UserControl.UserUploadDayCount.ToString()) + "');\n//-->\n</script>\n" + "" +
                    "");
                #endregion
            }
            else if (e.ResultCode == 0)
            {
                Page.RegisterStartupScript(
                    "uploadErr",
                    "<script type=\"text/javascript\">\n<!--\n" +
                    "alert('" + kLang.Instance["Upload", PagePath, "UploadErr_Other"] + "');\n//-->\n</script>\n" +
                    "");
            }

            #endregion
        }

        private static string JsEncode(object value)
        {
            string s = Convert.ToString(value);
            if (s == null)
                return "";
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    default:
                        // The Unicode line and paragraph separators are escaped because a raw one
                        // would end the string literal in older JavaScript engines.
                        if (c < 0x20 || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
	}
}
