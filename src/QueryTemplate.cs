/*
 * A page control that fills SQL and cache-filter templates with form control values, then acts
 * according to ShowMode: Control mode reads rows and binds them into a loaded user control, Query
 * mode runs a write statement or cache update, and the Clear modes rebuild caches.
 * CreateChildControls calls InitializeTemplate when IsActive is true. InitializeTemplate passes
 * _PC through doFormatString, fills placeholders in CreateQL, and computes page totals. It then
 * runs the mode branch and finally emits a JavaScript variable, chains to another QueryTemplate
 * and shows a message, all keyed on ThisCount. Every string setting lives in the shared _PC array
 * at a fixed index per property. On unload, a non-empty RssConfig replaces the whole response with
 * an RSS 2.0 feed built from the returned rows.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using ixdavan.Utility;

namespace ixdavan
{
	public class QueryTemplate : BaseClasses.PageControl
	{
		// 建構區
		public QueryTemplate()
		{
			// Every slot starts as an empty string, so the Length checks and Replace calls
			// elsewhere in the class never meet null.
			_PC = new string[17];
			_PC[0] = "";
			_PC[1] = "";
			_PC[2] = "";
			_PC[3] = "";
			_PC[4] = "";
			_PC[5] = "";
			_PC[6] = "";
			_PC[7] = "";
			_PC[8] = "";
			_PC[9] = "";
			_PC[10] = "";
			_PC[11] = "";
			_PC[12] = "";
			_PC[13] = "";
			_PC[14] = "";
			_PC[15] = "";
			_PC[16] = "";
		}

		// 模式類別
		public enum Mode
		{
			/// <summary>
			/// Control reads and binds rows, Query runs a statement or cache update, and each Clear
			/// value rebuilds one cache.
			/// </summary>
			Control = 1, Query = 2,
			ClearUC = 3, ClearFC = 4, ClearAC = 5,
			ClearCC = 6, ClearUG = 7
		};

		// 成員區
		private Mode _ShowMode = Mode.Control;
		private bool _IsActive = true;
		private bool _IsPagination = false;
		private kCache.cacheTable _CacheTable = kCache.cacheTable.NULL;
		/// <summary>
		/// Stays an empty view unless Control mode replaces it, so RSS output in other modes has no
		/// items.
		/// </summary>
		private DataView _ReturnValue = new DataView();
		private string[] _PC;

		// 屬性區

		// 取值控制項清單
		public string ValueOptital
		{
			// A pipe-separated list of control names; the value of the i-th name replaces the
			// placeholder [i] in CreateQL.
			get { return _PC[3]; }
			set { _PC[3] = value; }
		}
		// SQL語法 
		public string Sql
		{
			get { return _PC[0]; }
			set { _PC[0] = value; }
		}
		// 計數SQL語法
		public string SqlCount
		{
			get { return _PC[1]; }
			set { _PC[1] = value; }
		}
		// 使用的模版檔案
		public string Template
		{
			get { return _PC[2]; }
			set { _PC[2] = value; }
		}
		// 計數語法的額外參數
		public string SPCount
		{
			get { return _PC[4]; }
			set { _PC[4] = value; }
		}
		// 計數語法的參數值
		public string PCount
		{
			// Parsed by Create_SP_Value as pipe-separated "name$int$value" items; SPCount is
			// passed alongside it to query_single.
			get { return _PC[5]; }
			set { _PC[5] = value; }
		}
		// 查詢語法的額外參數
		public string SPQuery
		{
			get { return _PC[6]; }
			set { _PC[6] = value; }
		}
		// 查詢語法的參數值
		public string PQuery
		{
			get { return _PC[7]; }
			set { _PC[7] = value; }
		}
		// 使用中
		public bool IsActive
		{
			get { return _IsActive; }
			set { _IsActive = value; }
		}
		// 使用分頁功能
		public bool IsPagination
		{
			get { return _IsPagination; }
			set { _IsPagination = value; }
		}
		// 有資料時執行的 QueryTemplate
		public string ActiveTo
		{
			get { return _PC[8]; }
			set { _PC[8] = value; }
		}
		// 輸出Javeascript 值
		public string ValueJS
		{
			get { return _PC[9]; }
			set { _PC[9] = value; }
		}
		// 無資料時執行的 QueryTemplate
		public string SleepTo
		{
			get { return _PC[10]; }
			set { _PC[10] = value; }
		}
		// QueryTempate模式
		public Mode ShowMode
		{
			get { return _ShowMode; }
			set { _ShowMode = value; }
		}
		// 傳回值
		public DataRow ReturnValue
		{
			// Valid only when at least one row was returned, because it indexes row 0 of the view.
			get { return _ReturnValue[0].Row; }
		}
		// rss輸出設定
		public string RssConfig
		{
			get { return _PC[11]; }
			set { _PC[11] = value; }
		}
		// 快取檢查參數
		public kCache.cacheTable CacheTable
		{
			get { return _CacheTable; }
			set { _CacheTable = value; }
		}
		// 快取檢查的條件式
		public string CacheTableFILTER
		{
			get { return _PC[12]; }
			set { _PC[12] = value; }
		}
		// 快取檢查的排序子句
		public string CacheTableORDER
		{
			get { return _PC[13]; }
			set { _PC[13] = value; }
		}
		// 快取檢查的更新欄位
		public string CacheTableUPDATE
		{
			get { return _PC[14]; }
			set { _PC[14] = value; }
		}
		// 有資料時顯示的訊息
		public string ActiveInfo
		{
			get { return _PC[15]; }
			set { _PC[15] = value; }
		}
		// 無資料時顯示的訊息
		public string SleepInfo
		{
			get { return _PC[16]; }
			set { _PC[16] = value; }
		}

		// 覆載區
		protected override void OnUnload(EventArgs e)
		{
			base.OnUnload(e);

			// RssConfig fields are: 0 channel title, 1 title column, 2 link template, 3 author
			// column, 4 date column, 5 description column, 6 a column put before the author; field
			// 6 must exist whenever field 3 is set.
			if (_PC[11].Length > 0) //輸出RSS
			{
				// This base is put in front of every item link.
				string link = Global.GetHandlerUrl(false);
				kCode code = new kCode();
				string[] rss = _PC[11].Split('|');

				StringBuilder nsNews = new StringBuilder();

				foreach(DataRowView drow in _ReturnValue)
				{
					//解析 <a>
					string itemLink = rss[2];
					if (itemLink.Length > 0)
					{
						MatchCollection mc = kCode.R_num.Matches(itemLink);
						for(int i=0;i<mc.Count;i++)
						{
							// Each regex match is swapped for the row value at the column number
							// held in its "text" group; Replace handles every copy of the same
							// token at once.
							itemLink = itemLink.Replace(mc[i].ToString(),drow[Int32.Parse(mc[i].Groups["text"].Value)].ToString());
						}
					}

					string title;
					if (rss[1].Length > 0)
						title = code.kbb_UnHTML(code.kbb_UBB(drow[Convert.ToInt32(rss[1])].ToString()));
					else
						title = "";

					// With fields 3 = "2" and 6 = "1", author becomes row[1] + " (" + row[2] +
					// ")".
					string author;
					if (rss[3].Length > 0)
						author = drow[Convert.ToInt32(rss[6])] + " (" + drow[Convert.ToInt32(rss[3])] + ")";
					else
						author = "";

					// The date column must hold a DateTime; format "r" gives the RFC 1123 form
					// used by RSS pubDate.
					string date;
					if (rss[4].Length > 0)
						date = ((DateTime)drow[Convert.ToInt32(rss[4])]).ToString("r");
					else
						date = "";

					string des;
					if (rss[5].Length > 0)
						des = code.kbb_UBB(code.kbb_UnUBB_Body(drow[Convert.ToInt32(rss[5])].ToString()));
					else
						des = "";

					nsNews.Append("\r\n  <item>\r\n    <title>" 
						+ HttpContext.Current.Server.HtmlEncode(title)
						+ "</title> \r\n    <link>"
						+ HttpContext.Current.Server.HtmlEncode(link+itemLink)
						+ "</link> \r\n    <author>"
						+ HttpContext.Current.Server.HtmlEncode(author)
						+ "</author> \r\n    <pubDate>"
						+ date
						+ "</pubDate> \r\n    <description>"
						+ HttpContext.Current.Server.HtmlEncode(des)
						+ "</description>\r\n  </item>" );
				}

				// Clearing first drops any page output already buffered, so the response holds
				// only the feed.
				HttpContext.Current.Response.Clear();
				HttpContext.Current.Response.ContentType = "text/xml";
				HttpContext.Current.Response.Write(   "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + "\r\n"
													+ "<rss version=\"2.0\">" + "\r\n"
													+ "<channel>" + "\r\n"
													+ "  <title>" + HttpContext.Current.Server.HtmlEncode(Config.Instance.Const_String[3]+"-" + code.kbb_UnHTML(code.kbb_UBB(rss[0]))) + "</title> \r\n"
													+ "  <link>" + HttpContext.Current.Server.HtmlEncode(Global.GetOriginalUrl().ToString()) + "</link> \r\n"
													+ "  <language>" + HttpContext.Current.Server.HtmlEncode(kItem.getValue(kItem.cacheItem.Skin_CultureInfo).ToString()) + "</language> \r\n"
													+ "  <description>" + HttpContext.Current.Server.HtmlEncode(Config.Instance.Const_String[3]) + "</description> \r\n"
													+ "  <webMaster>" + HttpContext.Current.Server.HtmlEncode(Config.Instance.Const_String[13])+"</webMaster>"
													+ nsNews.ToString() + "\r\n"
													+ "</channel>" + "\r\n"
													+ "</rss>");

				kItem.setValue(kItem.cacheItem.Cache_FLAG , true);
				
			}
		}

		protected override	void CreateChildControls()
		{
			base.CreateChildControls();

			// 啟動模式
			if (_IsActive)
			{
				// Inactive templates do nothing here but can still be run from another template's
				// RunNextTemplate.
				InitializeTemplate();
			}
		}

		// 建置時使用
		private void CreateQL(Sql sql)
		{
			// [Table] is replaced before any control values, in the SQL, the count SQL and both
			// parameter-value strings.
			_PC[0] = _PC[0].Replace("[Table]", Config.Instance.Const_String[24]);
			_PC[1] = _PC[1].Replace("[Table]", Config.Instance.Const_String[24]);
			_PC[5] = _PC[5].Replace("[Table]", Config.Instance.Const_String[24]);
			_PC[7] = _PC[7].Replace("[Table]", Config.Instance.Const_String[24]);

			// With no control list, only the [Table] substitution takes place.
			if (_PC[3].Trim().Length <= 0)
				return;

			string[] controls = _PC[3].Trim().Split('|');
			for (int i = 0; i <= controls.Length-1; i++)
			{
				string tmp;
				tmp = Global.GetCtlValue(Page, controls[i]);
				// 語法與快取篩選條件中的值按字串轉義（單引號成對），其餘字串中的值原樣帶入
				string quoted = sql.DBHelper.FilterSStr(tmp);
				// With ValueOptital "txtName|ddlType", [0] gets txtName's value and [1] gets
				// ddlType's, each in every target string.
				_PC[0] = _PC[0].Replace("[" + i + "]", quoted);
				_PC[1] = _PC[1].Replace("[" + i + "]", quoted);
				_PC[5] = _PC[5].Replace("[" + i + "]", tmp);
				_PC[7] = _PC[7].Replace("[" + i + "]", tmp);
				_PC[12] = _PC[12].Replace("[" + i + "]", quoted);
				_PC[13] = _PC[13].Replace("[" + i + "]", tmp);
				_PC[14] = _PC[14].Replace("[" + i + "]", tmp);
				_PC[3] = _PC[3].Replace(controls[i], "");
			}
		}

		private object[][] Create_SP_Value(string text)
		{
			// 轉換傳入的參數字串為要送出的二維陣列型態
			if (text.Length <= 0)
			{
				// 預設要先傳回[空]的陣列
				return (new object[0][]);
			}
			else
			{
				string[] items = text.Split('|');
				object[][] parms = new object[items.Length][];
				for (int i = 0; i <= parms.Length-1; i++)
				{
					string[] fields = items[i].Split('$');
					parms[i] = new object[3] {fields[0], Convert.ToInt32(fields[1]), fields[2]};
				}
				return parms;
			}
		}

		// 初始化模版語法
		public void InitializeTemplate()
		{
			DataTable table;
			string[] strA;

			doFormatString(ref _PC);

			// 產生連線物件
			Sql sql = SqlProvider.createInstance();

			// 建置QL參數
			CreateQL(sql);

			// 計算回傳總數
			if (PageSize > 0)
			{
				// Totals are counted only when PageSize > 0: from the first value of the count
				// query, or from the cache row count under filter _PC[12]. If the query returns
				// nothing, TotalCount keeps its earlier value.
				if (_CacheTable == kCache.cacheTable.NULL)
				{
					strA = sql.query_single(_PC[1],Create_SP_Value(_PC[5]),_PC[4]);
					if (strA.Length > 0)
						TotalCount = Convert.ToInt32(strA[0]);
				}
				else
					TotalCount = kCache.Instance.searchRowsCount(_CacheTable, _PC[12], 0, 0);
				// Ceiling division: 45 rows at 10 per page leave remainder 5, so (45-5)/10+1 = 5
				// pages; 40 rows give 4, and 0 rows give 0.
				if ((TotalCount % PageSize) != 0)
				{
					TotalPage = (TotalCount - (TotalCount % PageSize)) / PageSize + 1;
				}
				else
				{
					TotalPage = TotalCount / PageSize;
				}
			}

			// 執行查詢語法產生資料集
			if (_ShowMode == Mode.Control)
			{
				// 判斷使用快取
				if (_CacheTable == kCache.cacheTable.NULL)
				{
					// 判斷是否使用為封存模式
					if (!_IsPagination)
					{
						// 回填一般sql
						table = sql.query_multiline_DataTable(_PC[0],ThisPage,PageSize,0,0,Create_SP_Value(_PC[7]),_PC[6]);
					}
					else
					{
						// 產生封存的SQL Server分頁語法
						string[] parts = _PC[0].Split('|');
						// In pagination mode Sql holds five pipe-separated parts for
						// SqlPagination, and the fourth must parse as a bool; the other branch
						// instead passes ThisPage and PageSize to the query call.
						string StandardSQL = sql.DBHelper.SqlPagination(PageSize, ThisPage, parts[0],parts[1],parts[2],bool.Parse(parts[3]),parts[4]);
						// 回填分頁Sql
						table = sql.query_multiline_DataTable(StandardSQL,Create_SP_Value(_PC[7]),_PC[6]);
					}
					_ReturnValue = table.DefaultView;
				}
				else
				{
					// The cache path applies filter _PC[12] and order _PC[13] with the same page
					// size and page number.
					_ReturnValue = kCache.Instance.searchView(_CacheTable,_PC[12],_PC[13],PageSize,ThisPage);
				}
				ThisCount = _ReturnValue.Count;
				// Bounded is only ever set true here, never reset.
				if (ThisCount > 0) Bounded = true;

				// 透過Control方式
				if (_PC[2].Length > 0)
				{
					// Template names a control loaded at run time. It may hold a RepeaterPlus with
					// ID "QueryTemplate" and Literals for the four counts; each is optional, but a
					// control with the repeater's ID must be a RepeaterPlus.
					Control C = ControlLoader.LoadControl(_PC[2], Page);
					RepeaterPlus R = (RepeaterPlus)C.FindControl("QueryTemplate");
					// 連結到Control
					if (R != null)
					{
						R.DataSource = _ReturnValue;
						R.DataBind();
					}

					//回填頁數參數
					Literal LC;

					LC = (Literal)C.FindControl("QueryTemplate_ThisCount");
					if (LC != null)
					{
						LC.Text = ThisCount.ToString();
					}
					LC = (Literal)C.FindControl("QueryTemplate_TotalCount");
					if (LC != null)
					{
						LC.Text = TotalCount.ToString();
					}
					LC = (Literal)C.FindControl("QueryTemplate_ThisPage");
					if (LC != null)
					{
						LC.Text = ThisPage.ToString();
					}
					LC = (Literal)C.FindControl("QueryTemplate_TotalPage");
					if (LC != null)
					{
						LC.Text = TotalPage.ToString();
					}

					// Adding the loaded control as a child makes it render in this control's
					// place; with no Template, rows are still counted but nothing renders.
					Controls.Add(C);
				}
			}
			else if (_ShowMode == Mode.Query)
			{
				if (_CacheTable == kCache.cacheTable.NULL)
				{
					// Without a cache, ThisCount takes whatever query_none returns for the
					// statement.
					ThisCount = sql.query_none(_PC[0],Create_SP_Value(_PC[7]),_PC[6]);
				}
				else
				{
					// 更新快取資料
					object[][] UpdateValue = new object[0][];
					if (_PC[14].Trim().Length > 0)
					{
						ArrayList list = new ArrayList();
						// Update specs are "$"-separated triples of "a|b|c"; "x|y|z$bad" keeps
						// only x|y|z, whose third field is mapped by getColumnEnum.
						string[] items = _PC[14].Trim().Split('$');
						for (int i = 0; i < items.Length; i++)
						{
							string item = items[i];
							if (item.Trim().Length > 0)
							{
								string[] col = item.Trim().Split('|');
								if (col.Length == 3)
									list.Add(col);
							}
						}
						UpdateValue = new object[list.Count][];
						for (int i = 0; i < list.Count; i++)
						{
							string[] col = (string[])list[i];
							UpdateValue[i] = new object[3] {col[0], col[1], kCache.Instance.getColumnEnum(col[2])};
						}
					}
					// The cache update's bool result becomes a count of 1 or 0, so the follow-up
					// steps can branch on it.
					ThisCount = kCache.Instance.updateRow(_CacheTable, _PC[12], _PC[13], UpdateValue, true, null) ? 1 : 0;
				}
			}
			else if (_ShowMode == Mode.ClearUC)
			{
				//清除使用者快取
				kSession.removeKey(kSession.cacheSession.Cache_User);
				kItem.removeKey(kItem.cacheItem.Cache_User);
				// The instance is not kept; only its constructor's effects matter.
				new BaseClasses.UserControls();
			}
			else if (_ShowMode == Mode.ClearFC)
			{
				//清除論壇快取
				kCache.Instance.reBuild(kCache.cacheTable.cacheBoard);
				kItem.removeKey(kItem.cacheItem.Cache_Forum);
				new BaseClasses.ForumControl();
			}
			else if (_ShowMode == Mode.ClearAC)
			{
				//清除公告快取
				kCache.Instance.reBuild(kCache.cacheTable.cacheAffiche);
			}
			else if (_ShowMode == Mode.ClearCC)
			{
				//清除分類快取
				kCache.Instance.reBuild(kCache.cacheTable.cacheClass);
				kItem.removeKey(kItem.cacheItem.Cache_Class);
				new BaseClasses.ForumControl();
			}
			else if (_ShowMode == Mode.ClearUG)
			{
				//清除用戶組快取
				kCache.Instance.reBuild(kCache.cacheTable.cacheUserGroup);
			}

			// All three follow-ups get ThisCount; the Clear modes do not set it in this method, so
			// they get the value already held.
			WriteValueJS(ThisCount);
			RunNextTemplate(ThisCount);
			ShowMessage(ThisCount);
		}

		// 依資料筆數執行下一個模版
		private void RunNextTemplate(int count)
		{
			Control c = null;
			// A count above zero picks ActiveTo and zero or less picks SleepTo; the named control
			// must be a QueryTemplate, which then runs its own full InitializeTemplate, including
			// its own chaining.
			if (count > 0)
			{
				if ( _PC[8].Length > 0 )
				{
					c = Global.GetCtl(Page,_PC[8]);
				}
			}
			else
			{
				if ( _PC[10].Length > 0)
				{
					c = Global.GetCtl(Page,_PC[10]);
				}
			}
			if (c != null)
			{
				((QueryTemplate)c).InitializeTemplate();
			}
		}

		// 依資料筆數顯示訊息
		private void ShowMessage(int count)
		{
			if (count > 0)
			{
				if (_PC[15].Length > 0)
				{
					// The success page gets the site string Const_String[3] before the "<><><>"
					// separator, while the error page gets only the separator and message.
					Global._INFO_Page(Config.Instance.Const_String[3] + "<><><>" + _PC[15]);
				}
			}
			else
			{
				if (_PC[16].Length > 0)
				{
					Global._ERR_Page("<><><>" + _PC[16]);
				}
			}
		}

		// 輸出Javascript 值
		private void WriteValueJS(int count)
		{
			// With ValueOptional unrelated, a ValueJS of "hits" and a count of 3 emit "var hits =
			// 3;" inside a script block.
			if (_PC[9].Length > 0)
			{
				Controls.Add(
					new LiteralControl(
					"\r\n" + "<script type=\"text/javascript\">" + "\r\n"
					+ "<!--" + "\r\n" + "var " 
					+ _PC[9] + " = " 
					+ count.ToString() 
					+ ";\r\n" + "//-->"+ "\r\n" + "</script>" + "\r\n"));
			}
		}
	}
}
