/*
 * Converts forum posts written in bracket tags such as [b], [url], [quote] and [attach] into HTML,
 * strips those tags for plain-text summaries, and expands page-template markers. Most operations
 * are chains of Replace calls using the static regexes below, so the order of the calls decides
 * which tag is seen first. Per-user rights come from a new UserControls: kbb_UBB_Filter removes
 * the tags the user's flags do not allow, kbb_UBB renders display tags, and kbb_UBB_Body checks
 * the conditional tags (money, points, posts, reply-to-view, buy-to-view) against the viewer.
 * kbb_UBB_Ubb, kbb_UBB_Query, kbb_UBB_Language, kbb_UBB_Encode and kbb_Script fill template
 * markers from the request, the kLang table and page controls. Several paths read
 * HttpContext.Current, so they need a live request.
 */
namespace ixdavan.Utility
{
	using System;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Text.RegularExpressions;
	using System.Web.Security;
	using System.Web.UI.WebControls.WebParts;
	using ixdavan.BaseClasses;

	/// 文件名 : kCode.cs
	/// 功能描述 : BBCode解析
	public class kCode
	{
		public kCode()
		{
		}
		/// <summary>
		/// Matches a run of digits inside square brackets, such as [42], and captures the digits as
		/// text.
		/// </summary>
		public readonly static Regex R_num = new Regex("\\[(?<text>[0-9]+?)\\]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// Captures the src of an HTML img tag. The quot group takes an optional opening quote, and
		/// \k&lt;quot&gt; requires the same quote to close it, so src='a.png'&gt; and src=a.png&gt;
		/// both yield a.png.
		/// </summary>
		public readonly static Regex R_pic = new Regex("<img[^>]+?src=(?<quot>['\"]?)(?<url>.+?)\\k<quot>[/]*\\>",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_pic1 = new Regex("\\s+src\\s*=\\s*\"(?<url>.+?)\"",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_gecko = new Regex("(?<=Gecko/)\\d{8}",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_checkmail = new Regex("([^(=)])((\\w)+[@]{1}((\\w)+[.]){1,3}(\\w)+)",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_js = new Regex("(?<text>[^\\\\]?)'",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_js1 = new Regex("(?<left>[^\\\\]?)\\\\(?<right>[^\\\\']?)",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_file = new Regex("\\[(?<text>[A-Za-z0-9]+?)\\]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_sql = new Regex("(@(\\w)+)",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_nbsp = new Regex("&nbsp;",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// Matches &lt;?text?&gt;. The body alternates '.' with \r\n because '.' stops at a newline
		/// without Singleline, so the text may span CRLF line breaks but not a lone \n.
		/// </summary>
		public readonly static Regex R_encode = new Regex("\\<\\?(?<text>(.|\\r\\n)*?)\\?\\>",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// Matches ${node,key}, the marker that kbb_UBB_Language swaps for a language entry. The
		/// comma separates node from key.
		/// </summary>
		public readonly static Regex R_lang = new Regex("\\$\\{(?<node>([A-Za-z0-9]|[.-_])+?),(?<key>([A-Za-z0-9]|[.-_])+?)\\}",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_query = new Regex("\\{(?<text>([A-Za-z0-9]|[.-_])+?)\\}",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// Double-brace form of R_query. kbb_UBB_Query must apply it first, because R_query alone
		/// would match the inner {x} of {{x}} and leave the outer braces in place.
		/// </summary>
		public readonly static Regex R_query1 = new Regex("\\{\\{(?<text>([A-Za-z0-9]|[.-_])+?)\\}\\}",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_form = new Regex("\\#(?<text>([A-Za-z0-9]|[.-_])+?)\\#",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// As with R_query1, ##x## must be consumed before R_form, which would otherwise match the
		/// #x# inside it and leave a stray '#' on each side.
		/// </summary>
		public readonly static Regex R_form1 = new Regex("\\#\\#(?<text>([A-Za-z0-9]|[.-_])+?)\\#\\#",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// Matches &lt;types?text?&gt;, where types is one or more letters a–n naming steps for
		/// kbb_UBB_Ubb, applied in the order written. With IgnoreCase, upper-case letters also
		/// match, but they fall to the switch default and change nothing.
		/// </summary>
		public readonly static Regex R_action = new Regex("\\<(?<type>[a-n]+?)\\?(?<text>(.|\\r\\n)*?)\\?\\>",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// This and the paired tags below use a lazy body, so the first closing tag ends the match,
		/// and (.|\r\n) lets the match cross CRLF line breaks.
		/// </summary>
		public readonly static Regex R_edit = new Regex("\\[edit](?<text>(.|\\r\\n)*?)\\[/edit]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_url = new Regex("\\[url](?<url>(.|\\r\\n)*?)\\[/url]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// The url group is lazy and ends at the first ']', so [url=a]b[/url] gives url a and name
		/// b.
		/// </summary>
		public readonly static Regex R_url1 = new Regex("\\[url=(?<url>.+?)](?<name>(.|\\r\\n)*?)\\[/url]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_email = new Regex("\\[email](?<email>(.|\\r\\n)*?)\\[/email]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_email1 = new Regex("\\[email=(?<email>.+?)](?<name>(.|\\r\\n)*?)\\[/email]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_flash = new Regex("\\[flash](?<flash>(.|\\r\\n)*?)\\[/flash]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// Width and height accept digits only; kbb_UBB copies them into attributes.
		/// </summary>
		public readonly static Regex R_flash1 = new Regex("\\[flash=(?<width>[0-9]+?),(?<height>[0-9]+?)](?<flash>(.|\\r\\n)*?)\\[/flash]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_dir = new Regex("\\[dir=(?<width>[0-9]+?),(?<height>[0-9]+?)](?<url>(.|\\r\\n)*?)\\[/dir]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_rm = new Regex("\\[rm=(?<width>[0-9]+?),(?<height>[0-9]+?)](?<url>(.|\\r\\n)*?)\\[/rm]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_mp = new Regex("\\[mp=(?<width>[0-9]+?),(?<height>[0-9]+?)](?<url>(.|\\r\\n)*?)\\[/mp]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_qt = new Regex("\\[qt=(?<width>[0-9]+?),(?<height>[0-9]+?)](?<url>(.|\\r\\n)*?)\\[/qt]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_img = new Regex("\\[img](?<img>(.|\\r\\n)*?)\\[/img]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_color = new Regex("\\[color=(?<color>.+?)](?<text>(.|\\r\\n)*?)\\[/color]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_face = new Regex("\\[face=(?<face>.+?)](?<text>(.|\\r\\n)*?)\\[/face]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_down = new Regex("\\[down=(?<file>.+?)](?<text>(.|\\r\\n)*?)\\[/down]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_align = new Regex("\\[align=(?<align>.+?)](?<text>(.|\\r\\n)*?)\\[/align]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_i = new Regex("\\[i](?<text>(.|\\r\\n)*?)\\[/i]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_u = new Regex("\\[u](?<text>(.|\\r\\n)*?)\\[/u]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_b = new Regex("\\[b](?<text>(.|\\r\\n)*?)\\[/b]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_size = new Regex("\\[size=(?<size>.+?)](?<text>(.|\\r\\n)*?)\\[/size]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_star = new Regex("\\[\\*](?<text>(.|\\r\\n)*?)\\[/\\*]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_list = new Regex("\\[list](?<text>(.|\\r\\n)*?)\\[/list]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_list1 = new Regex("\\[list=1](?<text>(.|\\r\\n)*?)\\[/list]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_list2 = new Regex("\\[list=A](?<text>(.|\\r\\n)*?)\\[/list]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_list3 = new Regex("\\[list=a](?<text>(.|\\r\\n)*?)\\[/list]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_smile = new Regex("\\[smile](?<smile>(.|\\r\\n)*?)\\[/smile]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_upload = new Regex("\\[upload=swf](?<flash>(.|\\r\\n)*?)\\[/upload]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_upload1 = new Regex("\\[upload=(?<type>(gif|jpg|jpeg|bmp|png)+)](?<name>(.|\\r\\n)*?)\\[/upload]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// Accepts any type text, so it also catches whatever the two upload patterns above leave.
		/// </summary>
		public readonly static Regex R_upload2 = new Regex("\\[upload=(?<type>.+?)](?<name>(.|\\r\\n)*?)\\[/upload]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_quote = new Regex("\\[quote](?<text>(.|\\r\\n)*?)\\[/quote]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// User and time are lazy, so the first comma separates them and any later commas stay in
		/// time.
		/// </summary>
		public readonly static Regex R_quote1 = new Regex("\\[quote=(?<user>.+?),(?<time>.+?)](?<text>(.|\\r\\n)*?)\\[/quote]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_code = new Regex("\\[code](?<code>(.|\\r\\n)*?)\\[/code]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_fly = new Regex("\\[fly](?<fly>(.|\\r\\n)*?)\\[/fly]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_move = new Regex("\\[move](?<move>(.|\\r\\n)*?)\\[/move]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// Takes three comma-separated values: digits for width, a lazy color and digits for
		/// strength, as in [glow=200,red,3].
		/// </summary>
		public readonly static Regex R_glow = new Regex("\\[glow=(?<width>[0-9]+?),(?<color>.+?),(?<strength>[0-9]+?)](?<text>(.|\\r\\n)*?)\\[/glow]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_shadow = new Regex("\\[shadow=(?<width>[0-9]+?),(?<color>.+?),(?<strength>[0-9]+?)](?<text>(.|\\r\\n)*?)\\[/shadow]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// Matches any angle-bracket tag. It serves both as a test for whether text already holds
		/// HTML and as the pattern that strips every tag.
		/// </summary>
		public readonly static Regex R_script = new Regex("<[^>]*>",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_br = new Regex("<br[^>]*>",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_p = new Regex("<p[^>]*>",RegexOptions.Multiline | RegexOptions.IgnoreCase);

		/// <summary>
		/// This and the conditional tags below carry a numeric threshold that kbb_UBB_Body reads
		/// with int.Parse. A digit run too large for int would throw OverflowException there.
		/// </summary>
		public readonly static Regex R_money = new Regex("\\[money=(?<money>[0-9]+?)](?<text>(.|\\r\\n)*?)\\[/money]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_point = new Regex("\\[point=(?<point>[0-9]+?)](?<text>(.|\\r\\n)*?)\\[/point]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_usercp = new Regex("\\[usercp=(?<usercp>[0-9]+?)](?<text>(.|\\r\\n)*?)\\[/usercp]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_post = new Regex("\\[post=(?<post>[0-9]+?)](?<text>(.|\\r\\n)*?)\\[/post]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_replyview = new Regex("\\[replyview](?<text>(.|\\r\\n)*?)\\[/replyview]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_usemoney = new Regex("\\[usemoney=(?<usemoney>[0-9]+?)](?<text>(.|\\r\\n)*?)\\[/usemoney]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		/// <summary>
		/// Because ']' must follow 'attach' directly, this never matches an [attach1] tag, which
		/// R_attach1 handles. Both patterns take only digits as the file ID.
		/// </summary>
		public readonly static Regex R_attach = new Regex("\\[attach](?<attach>[0-9]+?)\\[/attach]",RegexOptions.Multiline | RegexOptions.IgnoreCase);
		public readonly static Regex R_attach1 = new Regex("\\[attach1](?<attach>[0-9]+?)\\[/attach1]",RegexOptions.Multiline | RegexOptions.IgnoreCase);

		/// <summary>
		/// 过滤 UBB 标记
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UBB_Filter(string str)
		{
			// A new UserControls supplies the permission flags that the overload below checks.
			UserControls uc = new UserControls();
			//调用过滤
			return this.kbb_UBB_Filter(str, uc);
		}

		/// <summary>
		/// 过滤 UBB 标记
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <param name="uc"> 要过滤的UserControls </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UBB_Filter(string str, UserControls uc)
		{
			//若不支持，则应剔除
			if (!uc.UserUBBLabelSupport)
			{
				// With no tag support, the text goes through both stripping passes. These delete
				// each recognised tag together with its enclosed text, so '[b]hi[/b] there'
				// becomes ' there'.
				str = this.kbb_UnUBB(str);
				str = this.kbb_UnUBB_Body(str);
			}
			else
			{
				//不支持Flash功能
				if (!uc.UserFlashLabelSupport)
				{
					// Each disallowed feature is removed by replacing the whole tag, content
					// included, with an empty string. Tags the user may use are left untouched.
					str = R_flash.Replace(str, string.Empty);
					str = R_flash1.Replace(str, string.Empty);
					str = R_dir.Replace(str, string.Empty);
				}

				//不支持图片功能
				if (!uc.UserImgLabelSupport)
				{
					str = R_img.Replace(str, string.Empty);
				}

				//不支持Real功能
				if (!uc.UserRealLabelSupport)
				{
					str = R_rm.Replace(str, string.Empty);
				}

				//不支持QT功能
				if (!uc.UserQuickTimeLabelSupport)
				{
					str = R_qt.Replace(str, string.Empty);
				}

				//不支持WMP功能
				if (!uc.UserWindowsMediaLabelSupport)
				{
					str = R_mp.Replace(str, string.Empty);
				}

				//金钱条件限制
				if (!uc.UserMoneyPostSupport)
				{
					str = R_money.Replace(str, string.Empty);
				}

				//回复可见标记
				if (!uc.UserReplyPostSupport)
				{
					str = R_replyview.Replace(str, string.Empty);
				}

				//帖数条件限制
				if (!uc.UserArticlePostSupport)
				{
					str = R_post.Replace(str, string.Empty);
				}

				//经验条件限制
				if (!uc.UserEPPostSupport)
				{
					str = R_usercp.Replace(str, string.Empty);
				}

				//积分条件限制
				if (!uc.UserCPPostSupport)
				{
					str = R_point.Replace(str, string.Empty);
				}

				//若不支持购买功能
				if (!uc.UserBuyPostSupport)
				{
					str = R_usemoney.Replace(str, string.Empty);
				}

				//是否动态使用附件
				if (!uc.UserAttachRefSupport)
				{
					// Both attachment forms are removed together, so neither kind of ID remains
					// for kbb_getAttachment to find.
					str = R_attach.Replace(str, string.Empty);
					str = R_attach1.Replace(str, string.Empty);
				}
			}

			return str;
		}

		/// <summary>
		/// 清除所有 UBB 标签
		/// </summary>
		/// <param name="str"> 要清除的字符串 </param>
		/// <returns> 返回清除后的字符串 </returns>
		public string kbb_UnUBB(string str)
		{
			//清除编辑标签内容
			str = R_edit.Replace(str, string.Empty);

			//替换 URL 链接
			str = R_url.Replace(str, string.Empty);
			str = R_url1.Replace(str, string.Empty);

			//替换 Email链接
			str = R_email.Replace(str, string.Empty);
			str = R_email1.Replace(str, string.Empty);

			//清除 FLASH 标记
			str = R_flash.Replace(str, string.Empty);
			str = R_flash1.Replace(str, string.Empty);

			//清除 DIR 标记
			str = R_dir.Replace(str, string.Empty);

			//清除 RM 标记
			str = R_rm.Replace(str, string.Empty);

			//清除 MP 标记
			str = R_mp.Replace(str, string.Empty);

			//清除 QT 标记
			str = R_qt.Replace(str, string.Empty);

			//清除 IMG 标记
			str = R_img.Replace(str, string.Empty);

			//清除 color 标记
			str = R_color.Replace(str, string.Empty);

			//清除 face 标记
			str = R_face.Replace(str, string.Empty);

			//清除 down 标记
			str = R_down.Replace(str, string.Empty);

			//清除指定格式符
			str = R_align.Replace(str, string.Empty);
			str = R_i.Replace(str, string.Empty);
			str = R_u.Replace(str, string.Empty);
			str = R_b.Replace(str, string.Empty);
			str = R_size.Replace(str, string.Empty);

			//替换列表标记
			str = R_star.Replace(str, string.Empty);
			str = R_list.Replace(str, string.Empty);
			str = R_list1.Replace(str, string.Empty);
			str = R_list2.Replace(str, string.Empty);
			str = R_list3.Replace(str, string.Empty);

			//清除 smile 标记
			str = R_smile.Replace(str, string.Empty);

			//清除 upload 标记
			str = R_upload.Replace(str, string.Empty);
			str = R_upload1.Replace(str, string.Empty);
			str = R_upload2.Replace(str, string.Empty);

			//清除 quote 标记
			str = R_quote.Replace(str, string.Empty);
			str = R_quote1.Replace(str, string.Empty);

			//清除 code 标记
			str = R_code.Replace(str, string.Empty);

			//清除 fly 标记
			str = R_fly.Replace(str, string.Empty);

			//清除 move 标记
			str = R_move.Replace(str, string.Empty);

			//清除 glow 标记
			str = R_glow.Replace(str, string.Empty);

			//清除 shadow 标记
			str = R_shadow.Replace(str, string.Empty);

			//清除 attach 标记
			str = R_attach.Replace(str, string.Empty);
			str = R_attach1.Replace(str, string.Empty);

			return str;
		}

		/// <summary>
		/// 获取附件
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <returns> 返回获取的字符串 </returns>
		public string kbb_getAttachment(string str)
		{
			// atts collects IDs, each followed by a comma, such as '3,12,' before the final trim.
			string atts = string.Empty;
			string value = string.Empty;

			//提取附件ID，重复的不再加入附件列表
			foreach (Match m in R_attach.Matches(str))
			{
				value = m.Groups["attach"].Value + ",";
				// Prefixing both sides with a comma makes the check match whole IDs only. With
				// atts '3,12,' and value '2,', the search looks for ',2,' in ',3,12,' and fails,
				// so 2 is added rather than mistaken for the tail of 12.
				if (("," + atts).IndexOf("," + value) == -1)
				atts += value;
			}

			foreach (Match m in R_attach1.Matches(str))
			{
				value = m.Groups["attach"].Value + ",";
				if (("," + atts).IndexOf("," + value) == -1)
				atts += value;
			}
			
			// Trims the trailing comma, so '3,12,' becomes '3,12'. With no attachment tags, the
			// empty string is returned.
			if (atts.Length > 0)
			atts = atts.Remove((atts.Length-1),1);  //去除最后以个逗号

			return atts;
		}

		/// <summary>
		/// 替换附件标记：图片直接显示，其它文件为下载链接
		/// </summary>
		/// <param name="str"> 要替换的字符串 </param>
		/// <param name="files"> 本页帖子的附件表(torralin_UpFile) </param>
		/// <returns> 返回替换后的字符串 </returns>
		public string kbb_replaceAttachment(string str, System.Data.DataTable files)
		{
			// The matches come from the text as it stood when the loop began. string.Replace swaps
			// every identical tag at once, so a repeated [attach]5[/attach] is rendered on its
			// first match and later matches find nothing to replace.
			foreach (Match m in R_attach.Matches(str))
			{
				str = str.Replace(m.ToString(), this.kbb_Attachment(m.Groups["attach"].Value, files, false));
			}

			//[attach1] 为保存到本地的远程图片
			foreach (Match m in R_attach1.Matches(str))
			{
				// [attach1] IDs are always shown as images, whatever the file row says.
				str = str.Replace(m.ToString(), this.kbb_Attachment(m.Groups["attach"].Value, files, true));
			}

			return str;
		}

		private string kbb_Attachment(string id, System.Data.DataTable files, bool isImage)
		{
			// id is the digits-only group from R_attach, so the filter expression stays a plain
			// numeric comparison.
			System.Data.DataRow[] dr = files.Select("File_ID=" + id);
			// Without a matching row, the visible name falls back to the language entry that is
			// also used as the download label.
			string name = dr.Length > 0 ? System.Web.HttpUtility.HtmlEncode(dr[0]["Real_Name"].ToString()) : kLang.Instance["kCode", "DownFile"];
			// An image tag is emitted when the caller forces it or when the row's extension passes
			// Global.CheckImg. A missing row with isImage false falls through to a plain link.
			if (isImage || (dr.Length > 0 && Global.CheckImg(dr[0]["File_Ext"].ToString(), true)))
			{
				// &amp; is the HTML-escaped ampersand, so the browser requests
				// ?ViewUpfile=id&IsDownload=false relative to the current page.
				return "<img src=\"?ViewUpfile=" + id + "&amp;IsDownload=false\" alt=\"" + name + "\" />";
			}
			// Known files get a type icon named after their lower-cased extension placed after the
			// prefix in Config.Instance.Const_String[32], so 'ZIP' gives zip.gif. Unknown IDs get
			// the bare link.
			string link = "<a href=\"?ViewUpfile=" + id + "\">" + name + "</a>";
			//文件类型图标
			return dr.Length > 0 ? "<img src=\"" + Config.Instance.Const_String[32] + "/" + dr[0]["File_Ext"].ToString().ToLower() + ".gif\" alt=\"\" /> " + link : link;
		}

		/// <summary>
		/// 过滤为Text字符串形式，并过滤特定标记。用于论坛摘要功能。
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_TXT(string str)
		{
			return this.kbb_TXT(str, false);
		}

		/// <summary>
		/// 过滤为Text字符串形式，并过滤特定标记。用于论坛摘要功能。
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <param name="isBR2Blank"> 换行转化为空格 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_TXT(string str, bool isBR2Blank)
		{
			//清除引用内容
			str = R_quote.Replace(str, string.Empty);
			// Quotes and edit notes are deleted first, so quoted text never reaches the summary.
			str = R_quote1.Replace(str, string.Empty);
			str = R_edit.Replace(str, string.Empty);
			//替换换行
			if (isBR2Blank)
			{
				// Line breaks become spaces here regardless of content. kbb_UnHTML does this only
				// when tags are present.
				str = str.Replace("\r\n", " ");
			}
			// The order matters: bracket tags are stripped with their content first, then the
			// conditional tags, and finally HTML is removed and the remainder is HTML-encoded.
			str = this.kbb_UnHTML(this.kbb_UnUBB_Body(this.kbb_UnUBB(str)));

			return str;
		}

		/// <summary>
		/// 将字符串中的 HTML 标记全部去除
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UnHTML(string str)
		{
			return this.kbb_UnHTML(str, false);
		}

		/// <summary>
		/// 将字符串中的 HTML 标记全部去除
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <param name="replaceBR"> 替换Br标记 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UnHTML(string str, bool replaceBR)
		{
			return this.kbb_UnHTML(str, replaceBR, false);
		}

		/// <summary>
		/// 将字符串中的 HTML 标记全部去除
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <param name="replaceBR"> 替换Br标记 </param>
		/// <param name="ishtmlBR"> 换行替换为Br标记 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UnHTML(string str, bool replaceBR, bool ishtmlBR)
		{
			//替换 &nbsp;
			str = R_nbsp.Replace(str, " "); 
			//含有HTML标记时换行改为空格
			if (R_script.IsMatch(str))
			{
				// When tags are present, raw line breaks are flattened, so afterwards only br and
				// p tags (with replaceBR) produce line breaks.
				str = str.Replace("\r\n", " ");
			}
			
			// This must run before R_script strips every tag; otherwise br and p would be gone
			// before they could become line breaks.
			if (replaceBR)
			{
				//替换 br 标签为 	"\r\n"
				str = R_br.Replace(str, "\r\n");
				//替换 p 标签为 	"\r\n"
				str = R_p.Replace(str, "\r\n");
			}

			//清除 HTML 标记
			str = R_script.Replace(str, string.Empty);

			// Encoding comes after stripping, so the tag brackets are already gone. It needs
			// HttpContext.Current to be set, as it is during a request.
			str = System.Web.HttpContext.Current.Server.HtmlEncode(str);

			if (ishtmlBR)
			{
				// Applied after encoding, so the inserted br tags are not escaped. With both flags
				// on, '<p>a<br>b' becomes '\r\na\r\nb' and then '<br/>a<br/>b'.
				str = str.Replace("\r\n", "<br/>");
			}

			return str;
		}

		/// <summary>
		/// 替换 UBB 标记到 HTML
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UBB(string str)
		{
			// HandlerUrl is the prefix for the smiley image path built below.
			string HandlerUrl = Global.GetHandlerUrl(false);

			//不含HTML标记时转化换行符
			if (!R_script.IsMatch(str))
			{
				// Plain text has its CRLFs turned into br tags. Text that already holds any tag
				// keeps its line breaks as they are.
				str = str.Replace("\r\n", "<br/>");
			}

			//替换编辑信息
			MatchCollection edits = R_edit.Matches(str);
			for (int i = 0; i < edits.Count; i++)
			{
				char[] splitter = {'|'};
				// An edit note holds two '|'-separated values that fill {0} and {1} of the
				// EditFormat text. '[edit]x|y[/edit]' gives a div with x and y; any other number
				// of parts deletes the note.
				string[] Ubb = edits[i].Groups["text"].Value.Split(splitter);
				if (Ubb.Length == 2)
				{
					string replacement = "<div class=\"editblock\">" + kLang.Instance["kCode", "EditFormat"].Replace("{0}",Ubb[0]).Replace("{1}",Ubb[1]) + "</div>";
					// string.Replace swaps every identical note at once.
					str = str.Replace(edits[i].ToString(), replacement);
				}
				else
				{
					str = str.Replace(edits[i].ToString(), string.Empty);
				}
			}

			//替换 URL 链接
			str = R_url.Replace(str, "<a href=\"${url}\">${url}</a>");
			// The captured text goes straight into href and the link text. R_url handles
			// [url]x[/url] and R_url1 the [url=x]name[/url] form, and the two patterns do not
			// overlap.
			str = R_url1.Replace(str, "<a href=\"${url}\">${name}</a>");

			//替换email链接
			str = R_email.Replace(str, "<a href=\"mailto:${email}\">${email}</a>");
			str = R_email1.Replace(str, "<a href=\"mailto:${email}\">${name}</a>");

			//引入语言中的特定下载文件
			kLang fLang = kLang.Instance;
			//实际使用的下载链
			string RealLink = fLang["kCode", "DownFile"];

			//替换FLASH
			str = R_flash.Replace(str, "<div style=\"text-align: left;\"><a href=\"${flash}\">" + RealLink + "</a></div><OBJECT codeBase=\"http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=4,0,2,0 classid=clsid:D27CDB6E-AE6D-11cf-96B8-444553540000\" width=\"500\" height=\"400\"><PARAM NAME=\"movie\" VALUE=\"${flash}\"><PARAM NAME=\"quality\" VALUE=\"high\"><embed src=\"${flash}\" quality=\"high\" pluginspage=\"http://www.macromedia.com/shockwave/download/index.cgi?P1_Prod_Version=ShockwaveFlash\" type=\"application/x-shockwave-flash\" width=\"500\" height=\"400\">${flash}</embed></OBJECT>");
			//替换FLASH
			str = R_flash1.Replace(str, "<div style=\"text-align: left;\"><a href=\"${flash}\">" + RealLink + "</a></div><OBJECT codeBase=\"http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=4,0,2,0 classid=clsid:D27CDB6E-AE6D-11cf-96B8-444553540000\" width=\"${width}\" height=\"${height}\"><PARAM NAME=\"movie\" VALUE=\"${flash}\"><PARAM NAME=\"quality\" VALUE=\"high\"><embed src=\"${flash}\" quality=\"high\" pluginspage=\"http://www.macromedia.com/shockwave/download/index.cgi?P1_Prod_Version=ShockwaveFlash\" type=\"application/x-shockwave-flash\" width=\"${width}\" height=\"${height}\">${flash}</embed></OBJECT>");

			//替换 标记页面元素
			str = R_dir.Replace(str, "<div style=\"text-align: left;\"><a href=\"${url}\">" + RealLink + "</a></div><object classid=\"clsid:166B1BCA-3F9C-11CF-8075-444553540000\" codebase=\"http://download.macromedia.com/pub/shockwave/cabs/director/sw.cab#version=7,0,2,0\" width=\"${width}\" height=\"${height}\"><param name=\"src\" value=\"${url}\"><embed src=\"${url}\" pluginspage=\"http://www.macromedia.com/shockwave/download/\" width=\"${width}\" height=\"${height}\"></embed></object>");
			//替换 RM在线等组件
			str = R_rm.Replace(str, "<div style=\"text-align: left;\"><a href=\"${url}\">" + RealLink + "</a></div><OBJECT classid=\"clsid:CFCDAA03-8BE4-11cf-B84B-0020AFBBCCFA\" class=\"OBJECT\" id=\"RAOCX\" width=\"${width}\" height=\"${height}\"><PARAM NAME=\"SRC\" VALUE=\"${url}\"><PARAM NAME=\"CONSOLE\" VALUE=\"Clip1\"><PARAM NAME=\"CONTROLS\" VALUE=\"imagewindow\"><PARAM NAME=\"AUTOSTART\" VALUE=\"true\"></OBJECT><br /><OBJECT classid=\"CLSID:CFCDAA03-8BE4-11CF-B84B-0020AFBBCCFA\" height=\"32\" id=\"video2\" width=\"${width}\"><PARAM NAME=\"SRC\" VALUE=\"${url}\"><PARAM NAME=\"AUTOSTART\" VALUE=\"-1\"><PARAM NAME=\"CONTROLS\" VALUE=\"controlpanel\"><PARAM NAME=\"CONSOLE\" VALUE=\"Clip1\"></OBJECT>");
			//替换 MP在线等组件
			str = R_mp.Replace(str, "<div style=\"text-align: left;\"><a href=\"${url}\">" + RealLink + "</a></div><object align=\"middle\" classid=\"CLSID:22d6f312-b0f6-11d0-94ab-0080c74c7e95\" class=\"OBJECT\" id=\"MediaPlayer\" width=\"${width}\" height=\"${height}\" ><param name=\"ShowStatusBar\" value=\"-1\"><param name=\"Filename\" value=\"${url}\"><embed type=\"application/x-oleobject\" codebase=\"http://activex.microsoft.com/activex/controls/mplayer/en/nsmp2inf.cab#Version=5,1,52,701\" flename=\"mp\" src=\"${url}\" width=\"${width}\" height=\"${height}\"></embed></object>");
			//替换QT等组件
			str = R_qt.Replace(str, "<div style=\"text-align: left;\"><a href=\"${url}\">" + RealLink + "</a></div><embed src=\"${url}\" width=\"${width}\" height=\"${height}\" autoplay=\"true\" loop=\"false\" controller=\"true\" playeveryframe=\"false\" cache=\"false\" scale=\"TOFIT\" bgcolor=\"#000000\" kioskmode=\"false\" targetcache=\"false\" pluginspage=\"http://www.apple.com/quicktime/\">");

			//替换 IMG
			str = R_img.Replace(str, "<a href=\"${img}\"><img src=\"${img}\" alt=\"image\" /></a>");

			//替换 Text
			str = R_color.Replace(str, "<span style=\"color: ${color};\">${text}</span>");
			str = R_face.Replace(str, "<span style=\"font-family: ${face};\">${text}</span>");
			str = R_down.Replace(str, "<a href=\"${file}\">${text}</a>");
			str = R_align.Replace(str, "<div style=\"text-align: ${align};\">${text}</div>");
			// Each simple tag kind is replaced in turn, so different tags nest: '[b][i]x[/i][/b]'
			// first becomes '[b]<em>x</em>[/b]' and then '<strong><em>x</em></strong>'.
			str = R_i.Replace(str, "<em>${text}</em>");
			str = R_u.Replace(str, "<u>${text}</u>");
			str = R_b.Replace(str, "<strong>${text}</strong>");
			str = R_size.Replace(str, "<font size=\"${size}\">${text}</font>");

			//替换 列表
			str = R_star.Replace(str, "<li>${text}</li>");
			// R_star has already turned the [*] pairs into li items, so each list wrapper encloses
			// finished items.
			str = R_list.Replace(str, "<ul>${text}</ul>");
			str = R_list1.Replace(str, "<ol style=\"list-style-type: upper-alpha;\">${text}</ol>");
			str = R_list2.Replace(str, "<ol style=\"list-style-type: lower-alpha;\">${text}</ol>");
			str = R_list3.Replace(str, "<ol style=\"list-style-type: decimal;\">${text}</ol>");

			//替换 论坛表情
			str = R_smile.Replace(str, "<img src=\"" + HandlerUrl + Config.Instance.Const_String[15] + "/${smile}.gif\" alt=\"emot\" />");

			//清除 upload 标记
			str = R_upload.Replace(str, string.Empty);
			// All three upload forms are dropped from the rendered output.
			str = R_upload1.Replace(str, string.Empty);
			str = R_upload2.Replace(str, string.Empty);

			//替换 quote
			str = R_quote.Replace(str, "<div class=\"quotetitle\">QUOTE</div><div class=\"quotebody\">${text}</div>");
			// The user and time from [quote=user,time] appear in the title, separated by &#064;,
			// the encoded '@'.
			str = R_quote1.Replace(str, "<div class=\"quotetitle\">QUOTE(${user} &#064; ${time})</div><div class=\"quotebody\">${text}</div>");
			//替换 code
			str = R_code.Replace(str, "<div class=\"codetitle\">CODE</div><div class=\"codebody\">${code}</div>");

			//替换 文字来回移动
			str = R_fly.Replace(str, "<marquee width=\"90%\" behavior=\"alternate\" scrollamount=\"3\">${fly}</marquee>");
			//替换 文字飘动
			str = R_move.Replace(str, "<marquee scrollamount=\"3\">${move}</marquee>");
			//替换 发光字
			str = R_glow.Replace(str, "<table width=\"${width}\" style=\"filter:glow(color=${color}, strength=${strength});\">${text}</table>");
			//替换 阴影字
			str = R_shadow.Replace(str, "<table width=\"${width}\" style=\"filter:shadow(color=${color}, strength=${strength});\">${text}</table>");

			return str;
		}

		/// <summary>
		/// 转换论坛脚本脚本到标准HTML标记
		/// </summary>
		/// <param name="str"> 要转换的字符串 </param>
		/// <param name="UBB_Filter"> 过滤UBB </param>
		/// <param name="IsJS"> 过滤特定字符 </param>
		/// <returns> 返回转换的字符串 </returns>
		public string kbb_HTML(string str, bool UBB_Filter, bool IsJS)
		{
			//替换回车
			str = str.Replace("\r\n", " ");
			// CRLF is handled first, so each pair becomes one space rather than two; any remaining
			// lone CR or LF is then flattened too.
			str = str.Replace("\r", " ");
			str = str.Replace("\n", " ");

			if (IsJS)
			{
				// In JS mode, every ' and " in the text ends up as a typographic quote, so neither
				// straight quote remains after the last two replacements.
				str = str.Replace("\'", "‘");
				str = str.Replace("/>/gi", "》");
				str = str.Replace("/</gi", "《");
				str = str.Replace("/&gt;/gi", "》");
				str = str.Replace("/&lt;/gi", "《");
				str = str.Replace("/&quot;/gi", "'“'");
				str = str.Replace("/&#34/gi", "'“'");
				str = str.Replace("/&#39/gi", "‘");
				str = str.Replace("\'", "‘");
				str = str.Replace('"', '“');
			}

			// HtmlEncode leaves square brackets alone, so [color=...] tags still match below, and
			// the span inserted afterwards is not escaped.
			str = System.Web.HttpContext.Current.Server.HtmlEncode(str);

			//转化颜色
			if (UBB_Filter)
			{
				//过滤掉颜色
				str = R_color.Replace(str, "${text}");
			}
			else
			{
				str = R_color.Replace(str, "<span style=\"color: ${color}\">${text}</span>");
			}

			return str;
		}

		/// <summary>
		/// 替换 UBB 标记去除
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UnUBB_Body(string str)
		{
			//替换 金钱
			str = R_money.Replace(str, string.Empty);

			//替换 点数限制
			str = R_point.Replace(str, string.Empty);

			//替换 论坛扩展标记
			str = R_usercp.Replace(str, string.Empty);
			// As in kbb_UnUBB, each conditional tag is removed together with its hidden content.
			str = R_post.Replace(str, string.Empty);
			str = R_replyview.Replace(str, string.Empty);
			str = R_usemoney.Replace(str, string.Empty);

			return str;
		}

		/// <summary>
		/// 替换 UBB 标记到 HTML
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <param name="ThreadID"> 主题ID项目 </param>
		/// <param name="query"> 连接指针 </param>
		/// <param name="Author"> 作者域 </param>
		/// <param name="ForumID"> 版块ID项目 </param>
		/// <param name="PostBuyUser"> 购买可浏览用户 </param>
		/// <param name="PostTable"> 主题表名称 </param>
		/// <param name="bbsID"> 论坛ID项目 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UBB_Body(string str, int ThreadID, Sql query, string Author, int ForumID, string PostBuyUser, string PostTable, int bbsID)
		{
			// The viewer's identity and totals come from a new UserControls. UserState lets the
			// post's author or an admin see every conditional block.
			ixdavan.BaseClasses.UserControls uc = new ixdavan.BaseClasses.UserControls();

			//取得消费金钱项目
			int FactMoney = 0;
			// FactMoney and FactText are reused as the threshold and the body of whichever tag is
			// being checked.
			string FactText = string.Empty;
			//作者或管理员可直接浏览
			bool UserState = (Author == uc.UserName) || uc.UserIsAdmin;

			//金钱条件限制
			foreach (Match m in R_money.Matches(str))
			{
				//实际变量数值
				FactMoney = int.Parse(m.Groups["money"].Value);
				//实际字符串
				FactText = m.Groups["text"].Value;

				//验证是否符合条件
				if (uc.UserWealth < FactMoney && !UserState)
				{
					// Below the threshold, the body is replaced by the HideString text. For
					// example, [money=50]x[/money] with UserWealth 30 shows only the MinMoney
					// title with 50 and the hidden notice.
					string replacement = "<div class=\"quotetitle\">" + kLang.Instance["kCode", "MinMoney"].Replace("{0}",FactMoney.ToString())+"</div><div class=\"quotebody\">" + kLang.Instance["kCode", "HideString"] + "</div>";
					// string.Replace swaps every identical block at once.
					str = str.Replace(m.ToString(),replacement);
				}
				else
				{
					string replacement = "<div class=\"quotetitle\">" + kLang.Instance["kCode", "MinMoney"].Replace("{0}",FactMoney.ToString())+"</div><div class=\"quotebody\">" + FactText + "</div>";
					str = str.Replace(m.ToString(),replacement);
				}
			}

			//经验条件限制
			foreach (Match m in R_point.Matches(str))
			{
				//实际变量数值
				FactMoney = int.Parse(m.Groups["point"].Value);
				//实际字符串
				FactText = m.Groups["text"].Value;

				//验证是否符合条件
				if (uc.UserEP >= FactMoney || UserState)
				{
					// The point, CP and post checks use >=, so a value equal to the threshold is
					// enough: [point=10] opens for UserEP 10.
					string replacement = "<div class=\"quotetitle\">" + kLang.Instance["kCode", "MinEP"].Replace("{0}",FactMoney.ToString())+"</div><div class=\"quotebody\">" + FactText + "</div>";
					str = str.Replace(m.ToString(),replacement);
				}
				else
				{
					string replacement = "<div class=\"quotetitle\">" + kLang.Instance["kCode", "MinEP"].Replace("{0}",FactMoney.ToString())+"</div><div class=\"quotebody\">" + kLang.Instance["kCode", "HideString"] + "</div>";
					str = str.Replace(m.ToString(),replacement);
				}
			}

			//积分条件限制
			foreach (Match m in R_usercp.Matches(str))
			{
				//实际变量数值
				FactMoney = int.Parse(m.Groups["usercp"].Value);
				//实际字符串
				FactText = m.Groups["text"].Value;

				//验证是否符合条件
				if (uc.UserCP >= FactMoney || UserState)
				{
					string replacement = "<div class=\"quotetitle\">" + kLang.Instance["kCode", "MinCP"].Replace("{0}",FactMoney.ToString())+"</div><div class=\"quotebody\">" + FactText + "</div>";
					str = str.Replace(m.ToString(),replacement);
				}
				else
				{
					string replacement = "<div class=\"quotetitle\">" + kLang.Instance["kCode", "MinCP"].Replace("{0}",FactMoney.ToString())+"</div><div class=\"quotebody\">" + kLang.Instance["kCode", "HideString"] + "</div>";
					str = str.Replace(m.ToString(),replacement);
				}
			}

			//帖数条件限制
			foreach (Match m in R_post.Matches(str))
			{
				//实际变量数值
				FactMoney = int.Parse(m.Groups["post"].Value);
				//实际字符串
				FactText = m.Groups["text"].Value;

				//验证是否符合条件
				if ((uc.UserArticle + uc.UserReplay) >= FactMoney || UserState)
				{
					// Posts count topics plus replies, so 3 topics and 7 replies meet [post=10].
					string replacement = "<div class=\"quotetitle\">" + kLang.Instance["kCode", "MinArticle"].Replace("{0}",FactMoney.ToString())+"</div><div class=\"quotebody\">" + FactText + "</div>";
					str = str.Replace(m.ToString(),replacement);
				}
				else
				{
					string replacement = "<div class=\"quotetitle\">" + kLang.Instance["kCode", "MinArticle"].Replace("{0}",FactMoney.ToString())+"</div><div class=\"quotebody\">" + kLang.Instance["kCode", "HideString"] + "</div>";
					str = str.Replace(m.ToString(),replacement);
				}
			}

			//回复主题可见
			if (R_replyview.IsMatch(str))
			{
				// Values go in as parameters. Only the table name, which SQL cannot take as a
				// parameter, is spliced into the statement text.
				object[][] parms = new object[3][];
				parms[0] = new object[] { "@Table", (int)SqlType.NVarChar, PostTable };
				parms[1] = new object[] { "@RootID", (int)SqlType.Int, ThreadID };
				parms[2] = new object[] { "@AuthorID", (int)SqlType.Int, uc.UserID };

				bool Replied = false;
				//表名只允许标识符字符
				if (PostTable != null && Regex.IsMatch(PostTable, "^[A-Za-z0-9_\\.\\[\\]]+$"))
				{
					// The table name is used only when it consists of letters, digits, '_', '.',
					// '[' and ']'. Otherwise the query is skipped and Replied stays false, so only
					// the author or an admin sees the content.
					string CaStr = "SELECT COUNT(*) FROM " + PostTable + " WHERE ParentID>0 AND RootID=@RootID AND AuthorID=@AuthorID";
					// The count of this user's replies (rows with ParentID>0) in this thread comes
					// back as text, and anything other than "0" counts as having replied.
					Replied = query.query_single(CaStr, parms, "ixdavan_UbbReplay")[0] != "0";
				}

				if (Replied || UserState)
				{
					// All reply-to-view blocks in the post share this one decision.
					str = R_replyview.Replace(str, "<div class=\"quotetitle\">" + kLang.Instance["kCode", "NeedReplay"] + "</div><div class=\"quotebody\">${text}</div>");
				}
				else
				{
					//格式化显示形式
					string replacement = "<div class=\"quotetitle\">" + kLang.Instance["kCode", "NeedReplay"] + "</div><div class=\"quotebody\">" + kLang.Instance["kCode", "HideString"]+"</div>";
					str = R_replyview.Replace(str,replacement);
				}
			}

			//购买可见
			if (R_usemoney.IsMatch(str))
			{
				//已购买用户列表
				string[] content;
				// PostBuyUser is a '|'-separated list of buyer names; an empty string means no
				// buyers.
				if (PostBuyUser.Length > 0)
				{
					char[] splitter = {'|'};
					content = PostBuyUser.Split(splitter);
				}
				else
				{
					content = new string[0];
				}

				bool On = false;
				foreach(string j in content)
				{
					// The name comparison is exact and case-sensitive.
					if (j == uc.UserName)
					{
						//允许显示数据
						On = true;
						break;
					}
				}

				if (On || UserState)
				{
					str = R_usemoney.Replace(str, "<div class=\"quotetitle\">" + kLang.Instance["kCode", "NeedBuy"].Replace("{0}","${usemoney}") + "</div><div class=\"quotebody\">${text}</div>");
					// Buyers, the author and admins see every buy block with its price, and the
					// method ends here, after all other tags have already been handled.
					return str;
				}

				//需要的金钱
				FactMoney = int.Parse(R_usemoney.Match(str).Groups["usemoney"].Value);

				//当前页面文件名
				char[] pathSplitter = {'\\', '/'};
				// The form posts back to the current file: 'C:\site\topic.aspx' is split on both
				// kinds of slash and the last piece, 'topic.aspx', is kept.
				string[] StrP = System.Web.HttpContext.Current.Request.ServerVariables["PATH_TRANSLATED"].Split(pathSplitter);

				// The whole post is wrapped in one form carrying bbsID and the table name as
				// hidden fields. The price checked below comes from the first buy tag only, and
				// the message it selects is used for every buy tag.
				str = "<form action=\"" + StrP[StrP.Length - 1] +
															"\" method=\"post\"><div><input type=\"hidden\" name=\"BuyID\" value=\"" +
															bbsID + "\" /><input type=\"hidden\" name=\"BuyIDTable\" value=\"" + PostTable +
															"\" /></div>" +
															str;

				//用户未登录
				if (uc.UserID == 0)
				{
					// UserID 0 means not logged in. The kLang text's {0} becomes ${usemoney},
					// which the regex then fills with each tag's own price.
					str = R_usemoney.Replace(str, "<div class=\"quotetitle\">" + kLang.Instance["kCode", "NeedBuy"].Replace("{0}","${usemoney}") + "&nbsp;" + kLang.Instance["kCode", "NoLogin"] + "</div><div class=\"quotebody\">" + kLang.Instance["kCode", "HideString"] + "</div>");
				}
				//金钱不足
				else if (uc.UserWealth < FactMoney)
				{
					// Logged-in users who have less than the first tag's price get the NoMoney
					// note.
					str = R_usemoney.Replace(str, "<div class=\"quotetitle\">" + kLang.Instance["kCode", "NeedBuy"].Replace("{0}","${usemoney}") + "&nbsp;" + kLang.Instance["kCode", "NoMoney"] + "</div><div class=\"quotebody\">" + kLang.Instance["kCode", "HideString"] + "</div>");
				}
				else
				{
					// Otherwise a submit button posts the hidden fields, and the content itself
					// still shows HideString.
					str = R_usemoney.Replace(str, "<div class=\"quotetitle\">" + kLang.Instance["kCode", "NeedBuy"].Replace("{0}","${usemoney}") + "&nbsp;<input type=\"submit\" value=\"" + kLang.Instance["kCode", "BuyButton"] + "\" /></div><div class=\"quotebody\">" + kLang.Instance["kCode", "HideString"] + "</div>");
				}

				//退出
				str = str + "</form>";
			}

			return str;
		}

		/// <summary>
		/// URL UBB 转换为 Querystring Text
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UBB_Query(string str)
		{
			//处理{{param}}
			foreach (Match m in R_query1.Matches(str))
			{
				// Double-brace markers take the raw query-string value. A missing key yields null,
				// and string.Replace with a null replacement deletes the marker.
				str = str.Replace(m.ToString(),System.Web.HttpContext.Current.Request.QueryString[m.Groups["text"].Value]);
			}

			//处理{param}
			foreach (Match m in R_query.Matches(str))
			{
				// Single-brace markers pass the value through Global.QueryFilter first.
				str = str.Replace(m.ToString(),Global.QueryFilter(System.Web.HttpContext.Current.Request.QueryString[m.Groups["text"].Value],false,false));
			}
	
			//处理##param##
			foreach (Match m in R_form1.Matches(str))
			{
				// The form markers follow the same split: ##x## inserts the raw form value, while
				// #x# below goes through Global.QueryFilter.
				str = str.Replace(m.ToString(),System.Web.HttpContext.Current.Request.Form[m.Groups["text"].Value]);
			}
					
			//处理#param#
			foreach (Match m in R_form.Matches(str))
			{
				str = str.Replace(m.ToString(),Global.QueryFilter(System.Web.HttpContext.Current.Request.Form[m.Groups["text"].Value],false,false));
			}

			return str;
		}

		/// <summary>
		/// 过滤为URL格式的编码内容
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UBB_Encode(string str)
		{
			foreach (Match m in R_encode.Matches(str))
			{
				string mystr = m.Groups["text"].Value;
				// '<?a b?>' becomes 'a+b', since UrlEncode writes spaces as '+'.
				str = str.Replace(m.ToString(),System.Web.HttpUtility.UrlEncode(mystr));
			}

			return str;
		}

		/// <summary>
		/// 过滤为URL格式的语言连接符
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UBB_Language(string str)
		{
			foreach (Match m in R_lang.Matches(str))
			{
				string mynode = m.Groups["node"].Value;
				// '${node,key}' is swapped for the kLang entry at that node and key.
				str = str.Replace(m.ToString(),kLang.Instance[mynode,m.Groups["key"].Value]);
			}

			return str;
		}

		/// <summary>
		/// 替换 UBB 标记到 HTML
		/// </summary>
		/// <param name="str"> 要过滤的字符串 </param>
		/// <param name="p"> 指定参数Page </param>
		/// <returns> 返回过滤后的字符串 </returns>
		public string kbb_UBB_Ubb(string str,System.Web.UI.Page p)
		{
			// One Sql instance and one ForumControl are created per call; only the 'e' step uses
			// them.
			Sql query = SqlProvider.createInstance();
			ForumControl fc = new ForumControl();

			//验证标签中参数内容值
			foreach (Match mt in R_action.Matches(str))
			{
				string text = mt.Groups["text"].ToString();
				// Each letter names one step, and the steps run left to right on the same text:
				// '<hg?abc?>' uppercases to 'ABC' and then takes its length, giving '3'.
				char[] aTypes = mt.Groups["type"].ToString().ToCharArray();

				//依次执行各操作
				foreach (char aType in aTypes)
				{
					switch (aType)
					{
						//清除UBB
						case 'a' :
							text = this.kbb_UnUBB(text);
							break;
						//清除HTML
						case 'b' :
							text = this.kbb_UnHTML(text);
							break;
						//转换UBB
						case 'c' :
							text = this.kbb_UBB(text);
							break;
						//清除论坛扩展标记
						case 'd' :
							text = this.kbb_UnUBB_Body(text);
							break;
						//转换论坛扩展标记
						case 'e' :
							text = this.kbb_UBB_Body(text,fc.ThreadID,query,fc.bbsAuthor,fc.ForumID,fc.bbsPostBuyUser,fc.ThreadPostTable,fc.bbsID);
							break;
						//HTML编码
						case 'f' :
							text = System.Web.HttpUtility.HtmlEncode(text);
							break;
						//字符串长度
						case 'g' :
							text = text.Length.ToString();
							break;
						//转为大写
						case 'h' :
							text = text.ToUpper();
							break;
						//转为小写
						case 'i' :
							text = text.ToLower();
							break;
						//字符串替换，未替换时使用默认值
						case 'j' :
						{
							char[] t = {' '};
							string[] value = text.Split(t);
							// This needs at least three space-separated words: source, search and
							// replacement, so 'hello l L' gives 'heLLo'; fewer words throw
							// IndexOutOfRangeException. A fourth word is a default used when
							// nothing changed, so 'abc x y def' gives 'def'.
							string replaced = value[0].Replace(value[1], value[2]);
							if (replaced == value[0] && value.Length == 4)
							{
								text = value[3];
							}
							else
							{
								text = replaced;
							}
							break;
						}
						//取负数
						case 'k' :
							// Throws FormatException if the text is not an integer.
							text = (-int.Parse(text)).ToString();
							break;
						//整数四则运算
						case 'l' :
						{
							char[] t = {' '};
							string[] value = text.Split(t);
							int result = 0;

							// Words are read as number-operator pairs, and each number is applied
							// with the operator after it, starting from 0: '5 + 3 *' gives 0+5=5,
							// then 5*3=15.
							for (int a = 0;a < value.Length;a += 2)
							{
								// A number left at the very end has no operator and is skipped, so
								// '5 + 3' yields 5. An unknown operator also leaves the result
								// unchanged.
								if (a == (value.Length - 1))
								{
									continue;
								}

								if (value[a + 1] == "+")
								{
									result = result + int.Parse(value[a]);
								}
								else if (value[a + 1] == "-")
								{
									result = result - int.Parse(value[a]);
								}
								else if (value[a + 1] == "*")
								{
									result = result * int.Parse(value[a]);
								}
								else if (value[a + 1] == "/")
								{
									// Integer division truncates, and a zero divisor throws
									// DivideByZeroException.
									result = result / int.Parse(value[a]);
								}
							}

							text = result.ToString();
							break;
						}
						//浮点四则运算
						case 'm' :
						{
							char[] t = {' '};
							string[] value = text.Split(t);
							float result = 0;

							// Uses the same pairing as 'l' but on floats. Parsing and ToString
							// follow the current culture, and dividing by zero gives an infinity
							// or NaN instead of an exception.
							for (int a = 0;a < value.Length;a += 2)
							{
								if (a == (value.Length - 1))
								{
									continue;
								}

								if (value[a + 1] == "+")
								{
									result = result + float.Parse(value[a]);
								}
								else if (value[a + 1] == "-")
								{
									result = result - float.Parse(value[a]);
								}
								else if (value[a + 1] == "*")
								{
									result = result * float.Parse(value[a]);
								}
								else if (value[a + 1] == "/")
								{
									result = result / float.Parse(value[a]);
								}
							}

							text = result.ToString();
							break;
						}
						//取页面控件值
						case 'n' :
							// The text is taken as a control reference and replaced by what
							// Global.GetCtlValue returns for it on page p.
							text = Global.GetCtlValue(p,text);
							break;
						default :
							break;
					}
				}

				//返回值结果
				str = str.Replace(mt.ToString(),text);
			}

			return str;
		}

		/// <summary>
		/// 执行论坛脚本
		/// </summary>
		/// <param name="str"> 脚本内容 </param>
		/// <returns> 返回输出的字符串 </returns>
		public string kbb_Script(string str)
		{
			// An empty script gives empty output.
			if (str.Length <= 0)
			{
				return string.Empty;
			}

			// Each CRLF-separated line is a statement of space-separated words. Plain lines are
			// appended to output with no separator between them, so 'a b' then 'c' give 'a bc'.
			string[] lines = Global.SplitByString(str, "\r\n");
			string output = string.Empty;
			char[] splitter = {' '};

			for (int line = 0; line < lines.Length; line++)
			{
				string[] words = lines[line].Split(splitter);

				//条件语句 IF ... THEN ... ELSE ...
				if (words[0] == "IF")
				{
					// An IF line must contain ' ELSE ', ' THEN ' and 'IF '; without ELSE, parts[1]
					// is out of range. The line is cut from the end: first the ELSE words, then
					// the THEN words, then the condition.
					string[] parts = Global.SplitByString(lines[line], " ELSE ");
					string[] elseWords = parts[1].Split(splitter);
					parts = Global.SplitByString(parts[0], " THEN ");
					string[] thenWords = parts[1].Split(splitter);
					parts = Global.SplitByString(parts[0], "IF ");
					// The condition is OR groups of AND terms: 'a = 1 AND b = 2 OR c = 3' is true
					// when both of the first two terms hold or when the last one does.
					parts = Global.SplitByString(parts[1], " OR ");

					bool matched = false;
					foreach (string orPart in parts)
					{
						bool allTrue = true;
						foreach (string andPart in Global.SplitByString(orPart, " AND "))
						{
							string[] cond = andPart.Split(splitter);
							// Each term is 'left op right' and is passed to Global.Compare as (op,
							// left, right).
							if (!Global.Compare(cond[1], cond[0], cond[2]))
							{
								allTrue = false;
								break;
							}
						}

						if (allTrue)
						{
							matched = true;
							break;
						}
					}

					// The chosen branch's words are then treated as the whole line, so a branch
					// can be LINE, ECHO, INFO, ERROR or plain text.
					words = matched ? thenWords : elseWords;
				}

				if (words[0] == "LINE")
				{
					//跳转到指定行
					line = int.Parse(words[1]) - 1;
				}
				else if (words[0] == "ECHO")
				{
					// ECHO ends the script at once and returns what has been collected so far.
					return output;
				}
				else if (words[0] == "INFO")
				{
					// INFO and ERROR pass the remaining words, joined with spaces, to Global's
					// info or error page.
					Global._INFO_Page(Config.Instance.Const_String[3] + "<><><>" + string.Join(" ", words, 1, words.Length - 1));
				}
				else if (words[0] == "ERROR")
				{
					Global._ERR_Page("<><><>" + string.Join(" ", words, 1, words.Length - 1));
				}
				else
				{
					// Other lines are rebuilt from their words, so a line of only spaces adds
					// those spaces back.
					output = output + string.Join(" ", words);
				}
			}

			return output;
		}

	}
}
