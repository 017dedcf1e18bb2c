/*
 * An ASP.NET user control that shows rows from a SQL query or an XML file in an inner WebControls
 * DataGrid, with sorting, paging, in-place editing, single delete, checked-row delete and optional
 * cache sync. The Literal fields are read only through their Text, as settings. On each request
 * the SQL text is prepared, the column map is parsed, one table is loaded into dataSet and bound
 * through CurrentView. Grid events either rebind through LoadData or reload, change the data and
 * rebind themselves. The isBound flag stops OnPreRender from binding twice. Sort state lives in
 * ViewState and is shared by CurrentView, Sort_Item and Item_Bind.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ixdavan
{
	/// <summary>
	///单元名称：DataGrid
	///功能说明：基础数据容器
	///</summary>
	public class DataGrid : System.Web.UI.UserControl
	{
		/// <summary>
		/// The SQL helper comes from the provider's factory; its DBHelper escapes the values placed
		/// into statement text.
		/// </summary>
		private ixdavan.Utility.Sql sqlHelper = ixdavan.Utility.SqlProvider.createInstance();
		/// <summary>
		/// Holds the single table for this request: either the paged query result or the tables
		/// read from XML_Path.
		/// </summary>
		private DataSet dataSet = new DataSet();
		private ixdavan.Utility.kCode codeHelper = new ixdavan.Utility.kCode();
		/// <summary>
		/// Parsed DataGrid_Params, one five-field entry per edited column. It starts empty, so the
		/// column loops do nothing when no map is set.
		/// </summary>
		private string[][] columnParams = new string[0][];
		/// <summary>
		/// Set after the first bind so LoadData does not load and bind again in OnPreRender.
		/// </summary>
		private bool isBound = false;

		protected System.Web.UI.WebControls.DataGrid DataGridTemplate = new System.Web.UI.WebControls.DataGrid();
		protected System.Web.UI.WebControls.Button DataGridTemplate_Delete_Checked = new System.Web.UI.WebControls.Button();
		protected Literal PageMeta = new Literal();
		protected Literal PageSize = new Literal();
		protected Literal ASC_Sorted_ColumnCss = new Literal();
		protected Literal DESC_Sorted_ColumnCss = new Literal();
		protected Literal DefaultSortExpression = new Literal();
		protected Literal SQL = new Literal();
		protected Literal SQL_Params = new Literal();
		protected Literal SQL_SP = new Literal();
		protected Literal SQL_UPDATE = new Literal();
		protected Literal SQL_UPDATE_Params = new Literal();
		protected Literal SQL_UPDATE_SP = new Literal();
		protected Literal SQL_DELETE = new Literal();
		protected Literal SQL_DELETE_Params = new Literal();
		protected Literal SQL_DELETE_SP = new Literal();
		protected Literal SQL_DELETE_Checked = new Literal();
		protected Literal SQL_DropDownList = new Literal();
		protected Literal SQL_DropDownList_Params = new Literal();
		protected Literal SQL_DropDownList_SP = new Literal();
		protected Literal DataGrid_Params = new Literal();
		protected Literal DataSource_PrimaryKeyIndex = new Literal();
		protected Literal CACHE_Relation = new Literal();
		protected Literal Value_Optital = new Literal();
		protected Literal DataSource_Filter = new Literal();
		protected Literal XML_Path = new Literal();
		protected Literal XML_Table = new Literal();
		protected Literal Plugin_ItemCommand = new Literal();
		protected Literal Plugin_ItemDataBound = new Literal();

		/// <summary>
		/// Builds the bound view from dataSet and applies sort and filter on every access. Sort
		/// state is seeded here: SortIndex defaults to "ASC" and SortField to
		/// DefaultSortExpression.
		/// </summary>
		private System.Data.DataView CurrentView
		{
			get
			{
				System.Data.DataView view;
				// An XML source picks its table by name and needs both XML_Path and XML_Table;
				// otherwise the first table is used.
				if (XML_Path.Text.Trim().Length > 0 && XML_Table.Text.Trim().Length > 0)
				{
					view = dataSet.Tables[XML_Table.Text.Trim()].DefaultView;
				}
				else
				{
					view = dataSet.Tables[0].DefaultView;
				}
				if (this.ViewState["SortIndex"] == null)
				{
					this.ViewState["SortIndex"] = "ASC";
				}
				if (this.ViewState["SortField"] == null)
				{
					this.ViewState["SortField"] = DefaultSortExpression.Text.Trim();
				}
				// An empty sort field leaves the view's Sort unset. Otherwise it gets, e.g., "Name
				// DESC".
				if (this.ViewState["SortField"].ToString().Length > 0)
				{
					view.Sort = this.ViewState["SortField"].ToString() + " " + this.ViewState["SortIndex"].ToString();
				}
				if (DataSource_Filter.Text.Trim().Length > 0)
				{
					view.RowFilter = DataSource_Filter.Text;
				}
				return view;
			}
		}
		/// <summary>
		/// Wires the grid events to this control's handlers before any postback events are raised.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			DataGridTemplate.CancelCommand += new DataGridCommandEventHandler(this.Item_Cancel);
			DataGridTemplate.EditCommand += new DataGridCommandEventHandler(this.Item_Edit);
			DataGridTemplate.ItemCommand += new DataGridCommandEventHandler(this.Item_Command);
			DataGridTemplate.ItemDataBound += new DataGridItemEventHandler(this.Item_Bind);
			DataGridTemplate.SortCommand += new DataGridSortCommandEventHandler(this.Sort_Item);
			DataGridTemplate.UpdateCommand += new DataGridCommandEventHandler(this.Item_Update);
			DataGridTemplate.DeleteCommand += new DataGridCommandEventHandler(Item_Delete);
			DataGridTemplate_Delete_Checked.Click += new EventHandler(this.Item_DeleteChecked);
			// Gives the bulk delete button a client-side confirm; declining cancels the postback.
			DataGridTemplate_Delete_Checked.Attributes.Add("onclick", string.Format("return confirm('{0}');", ixdavan.Utility.kLang.Instance["DataGrid", "DeleteSelected_Confirm"]));
		}
		/// <summary>
		/// Loads and binds unless a handler earlier in this request already did. Order matters:
		/// placeholders are filled before the column map is parsed, then the data is loaded and
		/// bound.
		/// </summary>
		private void LoadData()
		{
			if(!this.isBound)
			{
				Get_SQLQuery();
				Get_ParamsQuery();
				DataBindInfo();
				DataBindHandler();
			}
		}
		/// <summary>
		/// Binds late so the handlers for sort, edit and cancel can set state before the first
		/// bind.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			LoadData();
		}
		/// <summary>
		/// Calls the method named in plugin[0] on this control's runtime type, passing the grid
		/// event arguments. A null result ends the call. True shows plugin[1] and false shows
		/// plugin[2] through the global info or error page, and only when that text is non-empty. A
		/// non-bool result throws on the cast.
		/// </summary>
		private void RunPlugin(string[] plugin, object sender, object e)
		{
			object result = GetType().InvokeMember(plugin[0], BindingFlags.InvokeMethod, null, this, new object[] { sender, e });
			if (result == null) return;
			if ((bool)result)
			{
				if (plugin[1].Length > 0)
				{
					ixdavan.Utility.Global._INFO_Page(string.Concat("<><><>", plugin[1]));
				}
			}
			else if (plugin[2].Length > 0)
			{
				ixdavan.Utility.Global._ERR_Page(string.Concat("<><><>", plugin[2]));
			}
		}
		/// <summary>
		/// Splits DataGrid_Params on '|' into entries and each entry on '$' into: cell index,
		/// control ID, type code, skip flag, and row field index. Every entry needs at least five
		/// fields or indexing throws.
		/// </summary>
		private void Get_ParamsQuery()
		{
			if (DataGrid_Params.Text.Trim().Length > 0)
			{
				string[] columns, fields;
				columns = DataGrid_Params.Text.Trim().Split('|');
				columnParams = new string[columns.Length][];
				for (int i = 0; i < columns.Length; i++)
				{
					fields = columns[i].Split('$');
					columnParams[i] = new string[5];
					columnParams[i][0] = fields[0];
					columnParams[i][1] = fields[1];
					columnParams[i][2] = fields[2];
					columnParams[i][3] = fields[3];
					columnParams[i][4] = fields[4];
				}
			}
		}
		/// <summary>
		/// Puts the configured table name in place of "[Table]" in every SQL and parameter string.
		/// It then fills the numbered placeholders from the page controls listed in Value_Optital.
		/// </summary>
		private void Get_SQLQuery()
		{
			SQL.Text = SQL.Text.Replace("[Table]", ixdavan.Utility.Config.Instance.Const_String[24]);
			SQL_Params.Text = SQL_Params.Text.Replace("[Table]", ixdavan.Utility.Config.Instance.Const_String[24]);
			SQL_UPDATE.Text = SQL_UPDATE.Text.Replace("[Table]", ixdavan.Utility.Config.Instance.Const_String[24]);
			SQL_UPDATE_Params.Text = SQL_UPDATE_Params.Text.Replace("[Table]", ixdavan.Utility.Config.Instance.Const_String[24]);
			SQL_DELETE.Text = SQL_DELETE.Text.Replace("[Table]", ixdavan.Utility.Config.Instance.Const_String[24]);
			SQL_DELETE_Params.Text = SQL_DELETE_Params.Text.Replace("[Table]", ixdavan.Utility.Config.Instance.Const_String[24]);
			SQL_DELETE_Checked.Text = SQL_DELETE_Checked.Text.Replace("[Table]", ixdavan.Utility.Config.Instance.Const_String[24]);
			SQL_DropDownList.Text = SQL_DropDownList.Text.Replace("[Table]", ixdavan.Utility.Config.Instance.Const_String[24]);
			SQL_DropDownList_Params.Text = SQL_DropDownList_Params.Text.Replace("[Table]", ixdavan.Utility.Config.Instance.Const_String[24]);
			if (Value_Optital.Text.Trim().Length > 0)
			{
				// The control list is split on '|', and position i fills "[i]". For example, "a|b"
				// puts a's value in "[0]" and b's value in "[1]".
				string[] controls = Value_Optital.Text.Trim().Split('|');
				for (int i = 0; i < controls.Length; i++)
				{
					string value = ixdavan.Utility.Global.GetCtlValue(this.Page, controls[i]);
					//语句中的值按数据库的字符串转义（单引号成对），参数串中的值原样作为参数值
					string q = sqlHelper.DBHelper.FilterSStr(value);
					SQL.Text = SQL.Text.Replace(string.Concat("[", i, "]"), q);
					SQL_Params.Text = SQL_Params.Text.Replace(string.Concat("[", i, "]"), value);
					SQL_UPDATE.Text = SQL_UPDATE.Text.Replace(string.Concat("[", i, "]"), q);
					SQL_UPDATE_Params.Text = SQL_UPDATE_Params.Text.Replace(string.Concat("[", i, "]"), value);
					SQL_DELETE.Text = SQL_DELETE.Text.Replace(string.Concat("[", i, "]"), q);
					SQL_DELETE_Params.Text = SQL_DELETE_Params.Text.Replace(string.Concat("[", i, "]"), value);
					SQL_DropDownList.Text = SQL_DropDownList.Text.Replace(string.Concat("[", i, "]"), q);
					SQL_DropDownList_Params.Text = SQL_DropDownList_Params.Text.Replace(string.Concat("[", i, "]"), value);
					SQL_DELETE_Checked.Text = SQL_DELETE_Checked.Text.Replace(string.Concat("[", i, "]"), q);
				}
			}
		}
		private object[][] GetParams(string text)
		{
			string[] items;
			object[][] parms;
			if (text.Length <= 0)
			{
				items = new string[0];
			}
			else
			{
				items = text.Split('|');
			}
			parms = new object[items.Length][];
			for (int i = 0; i < items.Length; i++)
			{
				string[] fields = items[i].Split('$');
				parms[i] = new object[3];
				parms[i][0] = fields[0];
				parms[i][1] = Convert.ToInt32(fields[1]);
				parms[i][2] = fields[2];
			}
			return parms;
		}
		/// <summary>
		/// Reads the page number from the query string first and then from the form, keyed by
		/// PageMeta. A non-integer or a value below 1 gives page 1. PageSize must parse as an
		/// integer.
		/// </summary>
		private void DataBindInfo()
		{
			int page = 1;
			if (HttpContext.Current.Request.QueryString[PageMeta.Text.Trim()] != null)
			{
				if (ixdavan.Utility.Global.IsInteger(HttpContext.Current.Request.QueryString[PageMeta.Text.Trim()]))
				{
					page = Convert.ToInt32(HttpContext.Current.Request.QueryString[PageMeta.Text.Trim()]);
				}
			}
			else if (HttpContext.Current.Request.Form[PageMeta.Text.Trim()] != null)
			{
				page = ixdavan.Utility.Global.IsInteger(HttpContext.Current.Request.Form[PageMeta.Text.Trim()]) ? Convert.ToInt32(HttpContext.Current.Request.Form[PageMeta.Text.Trim()]) : 1;
			}
			if (page < 1) page = 1;

			// The XML source is read whole and ignores paging.
			if (XML_Path.Text.Trim().Length > 0)
			{
				dataSet.ReadXml(HttpContext.Current.Server.MapPath(XML_Path.Text.Trim()), XmlReadMode.Auto);
				return;
			}
			dataSet.Tables.Add(sqlHelper.query_multiline_DataTable(SQL.Text.Trim(), page, Convert.ToInt32(PageSize.Text.Trim()), 0, 0, GetParams(SQL_Params.Text.Trim()), SQL_SP.Text.Trim()));
		}
		/// <summary>
		/// Binding uses CurrentView, so the current sort and filter apply.
		/// </summary>
		private void DataBindHandler()
		{
			DataGridTemplate.DataSource = CurrentView;
			DataGridTemplate.DataBind();
			isBound = true;
		}
		/// <summary>
		/// Looks up the control named in the column entry's control ID inside the cell given by its
		/// cell index.
		/// </summary>
		private Control FindCellControl(DataGridItem item, int index)
		{
			return item.Cells[Convert.ToInt32(columnParams[index][0])].FindControl(columnParams[index][1]);
		}
		/// <summary>
		/// Clicking the current sort column again flips ASC and DESC. A new column keeps the
		/// current direction. It relies on SortField having been stored by CurrentView in an
		/// earlier request.
		/// </summary>
		private void Sort_Item(object sender, DataGridSortCommandEventArgs e)
		{
			if (this.ViewState["SortField"].ToString() == e.SortExpression)
			{
				if (this.ViewState["SortIndex"].ToString() == "ASC")
				{
					this.ViewState["SortIndex"] = "DESC";
				}
				else
				{
					this.ViewState["SortIndex"] = "ASC";
				}
			}
			this.ViewState["SortField"] = e.SortExpression;
			LoadData();
		}
		private void Item_Edit(object sender, DataGridCommandEventArgs e)
		{
			DataGridTemplate.EditItemIndex = e.Item.ItemIndex;
			LoadData();
		}
		private void Item_Cancel(object sender, DataGridCommandEventArgs e)
		{
			DataGridTemplate.EditItemIndex = -1;
			LoadData();
		}
		/// <summary>
		/// Reloads the data, copies the edited values into the row at the item's view index, and
		/// then saves to XML or runs SQL_UPDATE. After a successful update it can also sync the
		/// cached row. Rebinding here sets isBound, so OnPreRender does not reload.
		/// </summary>
		private void Item_Update(object sender, DataGridCommandEventArgs e)
		{
			Get_SQLQuery();
			Get_ParamsQuery();
			DataBindInfo();

			DataGridTemplate.EditItemIndex = -1;
			DataRowView row = CurrentView[e.Item.ItemIndex];
			for (int i = 0; i < columnParams.Length; i++)
			{
				// Columns whose skip flag parses as true are never written back.
				if (Convert.ToBoolean(columnParams[i][3])) continue;
				int field = Convert.ToInt32(columnParams[i][4]);
				// Without a control ID or type code, the cell's first control is read as a
				// TextBox. The "&nbsp;" text of an empty cell is stored as an empty string.
				if (columnParams[i][1].Length == 0 || columnParams[i][2].Length == 0)
				{
					string text = ((System.Web.UI.WebControls.TextBox)e.Item.Cells[Convert.ToInt32(columnParams[i][0])].Controls[0]).Text;
					row[field] = text == "&nbsp;" ? "" : text;
				}
				else
				{
					switch (columnParams[i][2])
					{
						case "1":
							row[field] = ((System.Web.UI.WebControls.CheckBox)FindCellControl(e.Item, i)).Checked ? 1 : 0;
							break;
						case "2":
						case "7":
						case "8":
							row[field] = ((DropDownList)FindCellControl(e.Item, i)).SelectedValue;
							break;
						case "3":
							row[field] = ((System.Web.UI.WebControls.TextBox)FindCellControl(e.Item, i)).Text;
							break;
						// Types 4 and 5 hash only when the box text differs from the stored value.
						// The box is filled with the stored hash, so leaving it unchanged keeps
						// the existing hash.
						case "4":
							if (row[field].ToString() != ((System.Web.UI.WebControls.TextBox)FindCellControl(e.Item, i)).Text)
							{
								row[field] = FormsAuthentication.HashPasswordForStoringInConfigFile(((System.Web.UI.WebControls.TextBox)FindCellControl(e.Item, i)).Text, "sha1");
							}
							break;
						case "5":
							if (row[field].ToString() != ((System.Web.UI.WebControls.TextBox)FindCellControl(e.Item, i)).Text)
							{
								row[field] = FormsAuthentication.HashPasswordForStoringInConfigFile(((System.Web.UI.WebControls.TextBox)FindCellControl(e.Item, i)).Text, "md5");
							}
							break;
						case "6":
							row[field] = ((ForumBrowser)FindCellControl(e.Item, i)).SelectedValue;
							break;
						case "9":
							row[field] = ((HtmlEditor)FindCellControl(e.Item, i)).Text;
							break;
					}
				}
				// Every written field is passed through kbb_HTML unless the current user may post
				// HTML, and then through kbb_UBB.
				string value;
				if (new ixdavan.BaseClasses.UserControls().UserAllowPostHtml)
				{
					value = row[field].ToString();
				}
				else
				{
					value = codeHelper.kbb_HTML(row[field].ToString(), false, false);
				}
				row[field] = codeHelper.kbb_UBB(value);
			}

			if (XML_Path.Text.Trim().Length > 0)
			{
				dataSet.WriteXml(HttpContext.Current.Server.MapPath(XML_Path.Text.Trim()), XmlWriteMode.WriteSchema);
			}
			else
			{
				// A parameter whose value text equals a column entry's cell index gets that
				// entry's row value. For example, "@id$8$0" takes the row field of the entry whose
				// cell is "0".
				object[][] parms = GetParams(SQL_UPDATE_Params.Text.Trim());
				for (int i = 0; i < parms.Length; i++)
				{
					for (int j = 0; j < columnParams.Length; j++)
					{
						if (columnParams[j][0] == parms[i][2].ToString())
						{
							parms[i][2] = row[Convert.ToInt32(columnParams[j][4])];
							break;
						}
					}
				}
				// The cache is touched only when the update changed at least one row and
				// CACHE_Relation names a cache table. The row is found by
				// "primaryKeyColumn=value".
				if (sqlHelper.query_none(SQL_UPDATE.Text.Trim(), parms, SQL_UPDATE_SP.Text.Trim()) > 0 && CACHE_Relation.Text.Trim().Length > 0)
				{
					int key = Convert.ToInt32(DataSource_PrimaryKeyIndex.Text.Trim());
					string filter = string.Concat(CurrentView.Table.Columns[key].ColumnName, "=", row[key]);
					DataRow cached = ixdavan.Utility.kCache.Instance.searchRow(ixdavan.Utility.kCache.Instance.getTableEnum(CACHE_Relation.Text.Trim()), null, filter, "", false);
					if (cached != null)
					{
						// Collects the grid columns whose names match the cached row's columns, in
						// the cached row's order.
						ArrayList columns = new ArrayList();
						for (int i = 0; i < cached.ItemArray.Length; i++)
						{
							for (int j = 0; j < row.Row.ItemArray.Length; j++)
							{
								if (row.Row.Table.Columns[j].ColumnName == cached.Table.Columns[i].ColumnName)
								{
									columns.Add(row.Row.Table.Columns[j]);
									break;
								}
							}
						}
						object[][] values = new object[columns.Count][];
						for (int i = 0; i < columns.Count; i++)
						{
							DataColumn column = (DataColumn)columns[i];
							values[i] = new object[3];
							values[i][0] = column.ColumnName;
							values[i][1] = row[column.ColumnName];
							// The cache column kind comes from the short type name. For example,
							// "System.Int32" gives "Int32".
							values[i][2] = ixdavan.Utility.kCache.Instance.getColumnEnum(column.DataType.ToString().Split('.')[1]);
						}
						ixdavan.Utility.kCache.Instance.updateRow(ixdavan.Utility.kCache.Instance.getTableEnum(CACHE_Relation.Text.Trim()), filter, "", values, true, null);
					}
				}
			}
			DataBindHandler();
		}
		/// <summary>
		/// For header rows, marks the sorted column's cell with the ASC or DESC class. For the edit
		/// row, fills each mapped control from the bound row. The ItemDataBound plugin then runs
		/// for every item type.
		/// </summary>
		private void Item_Bind(object sender, DataGridItemEventArgs e)
		{
			switch (e.Item.ItemType)
			{
				case ListItemType.Header:
					if (DESC_Sorted_ColumnCss.Text.Trim().Length > 0 || ASC_Sorted_ColumnCss.Text.Trim().Length > 0)
					{
						for (int i = 0; i < DataGridTemplate.Columns.Count; i++)
						{
							// Only the first column whose SortExpression matches gets the class.
							if (this.ViewState["SortField"].ToString() == DataGridTemplate.Columns[i].SortExpression)
							{
								if (this.ViewState["SortIndex"].ToString() == "ASC")
								{
									e.Item.Cells[i].CssClass = ASC_Sorted_ColumnCss.Text.Trim();
								}
								else if (this.ViewState["SortIndex"].ToString() == "DESC")
								{
									e.Item.Cells[i].CssClass = DESC_Sorted_ColumnCss.Text.Trim();
								}
								break;
							}
						}
					}
					break;
				case ListItemType.Item:
				case ListItemType.AlternatingItem:
					// Rows without a DataGridTemplate_Delete button throw on the cast and are
					// skipped by the empty catch.
					try
					{
						((System.Web.UI.WebControls.Button)e.Item.FindControl("DataGridTemplate_Delete")).Attributes.Add("onclick", string.Format("return confirm('{0}');", ixdavan.Utility.kLang.Instance["DataGrid", "Delete_Confirm"]));
					}
					catch { }
					break;
				case ListItemType.EditItem:
					try
					{
						((System.Web.UI.WebControls.Button)e.Item.FindControl("DataGridTemplate_Delete")).Attributes.Add("onclick", string.Format("return confirm('{0}');", ixdavan.Utility.kLang.Instance["DataGrid", "Delete_Confirm"]));
					}
					catch { }
					for (int i = 0; i < columnParams.Length; i++)
					{
						if (Convert.ToBoolean(columnParams[i][3])) continue;
						// Entries without a control ID or type code are left to the grid's own
						// edit TextBox.
						if (columnParams[i][1].Length <= 0 || columnParams[i][2].Length <= 0) continue;
						DataRowView row = (DataRowView)e.Item.DataItem;
						int field = Convert.ToInt32(columnParams[i][4]);
						switch (columnParams[i][2])
						{
							case "1":
								((System.Web.UI.WebControls.CheckBox)FindCellControl(e.Item, i)).Checked = row[field].ToString() == "1";
								break;
							case "2":
								try
								{
									((DropDownList)FindCellControl(e.Item, i)).SelectedValue = row[field].ToString();
								}
								catch { }
								break;
							case "3":
							case "4":
							case "5":
								((System.Web.UI.WebControls.TextBox)FindCellControl(e.Item, i)).Text = row[field].ToString();
								break;
							case "6":
								try
								{
									((ForumBrowser)FindCellControl(e.Item, i)).SelectedValue = row[field].ToString();
								}
								catch { }
								break;
							// Type 7 fills the list from this grid's own view, using the same
							// field for both text and value.
							case "7":
								{
									DropDownList list = (DropDownList)FindCellControl(e.Item, i);
									list.DataSource = CurrentView;
									list.DataValueField = CurrentView.Table.Columns[field].ColumnName;
									list.DataTextField = CurrentView.Table.Columns[field].ColumnName;
									list.DataBind();
									try
									{
										list.SelectedValue = row[field].ToString();
									}
									catch { }
								}
								break;
							// Type 8 reads SQL_DropDownList as '|'-separated
							// "cell$query$textFormat$valueFormat" entries. SQL_DropDownList_Params
							// and SQL_DropDownList_SP are matched by the same position j. Entries
							// whose cell equals this column's cell index are run.
							case "8":
								{
									string[] queries = SQL_DropDownList.Text.Trim().Split('|');
									string[] parms = SQL_DropDownList_Params.Text.Trim().Split('|');
									string[] names = SQL_DropDownList_SP.Text.Trim().Split('|');
									for (int j = 0; j < queries.Length; j++)
									{
										string[] query = queries[j].Split('$');
										if (query[0] == columnParams[i][0])
										{
											DataTable table = sqlHelper.query_multiline_DataTable(query[1], GetParams(parms[j]), names[j]);
											foreach (DataRow dr in table.Rows)
											{
												// A one-column result uses column 0 as the text.
												// Otherwise column 1 is the text and column 0 the
												// value, each put into its format's "{0}". For
												// example, "Item {0}" with "A" gives "Item A".
												string text = table.Columns.Count <= 1 ? dr[0].ToString() : dr[1].ToString();
												((DropDownList)FindCellControl(e.Item, i)).Items.Add(new ListItem(query[2].Replace("{0}", text), query[3].Replace("{0}", dr[0].ToString())));
											}
										}
									}
									try
									{
										((DropDownList)FindCellControl(e.Item, i)).SelectedValue = row[field].ToString();
									}
									catch { }
								}
								break;
							case "9":
								((HtmlEditor)FindCellControl(e.Item, i)).Text = row[field].ToString();
								break;
						}
					}
					break;
			}
			if (Plugin_ItemDataBound.Text.Trim().Length > 0)
			{
				RunPlugin(Plugin_ItemDataBound.Text.Trim().Split('$'), sender, e);
			}
		}
		/// <summary>
		/// Reloads the data and removes the clicked row. In XML mode it deletes from the view and
		/// rewrites the file. Otherwise it runs SQL_DELETE with parameters mapped from the row as
		/// in Item_Update.
		/// </summary>
		private void Item_Delete(object sender, DataGridCommandEventArgs e)
		{
			Get_SQLQuery();
			Get_ParamsQuery();
			DataBindInfo();
			DataGridTemplate.EditItemIndex = -1;
			if (XML_Path.Text.Trim().Length > 0)
			{
				CurrentView.Delete(e.Item.ItemIndex);
				dataSet.WriteXml(HttpContext.Current.Server.MapPath(XML_Path.Text.Trim()), XmlWriteMode.WriteSchema);
			}
			else
			{
				object[][] parms = GetParams(SQL_DELETE_Params.Text.Trim());
				for (int i = 0; i < parms.Length; i++)
				{
					for (int j = 0; j < columnParams.Length; j++)
					{
						if (columnParams[j][0] == parms[i][2].ToString())
						{
							parms[i][2] = CurrentView[e.Item.ItemIndex][System.Convert.ToInt32(columnParams[j][4])];
							break;
						}
					}
				}
				// The cache key is read from CurrentView before the row is removed from the view
				// below. Deleting first would read the next row's key.
				if (sqlHelper.query_none(SQL_DELETE.Text.Trim(), parms, SQL_DELETE_SP.Text.Trim()) > 0 && CACHE_Relation.Text.Trim().Length > 0)
				{
					ixdavan.Utility.kCache.Instance.deleteRow(ixdavan.Utility.kCache.Instance.getTableEnum(CACHE_Relation.Text.Trim()), null, string.Concat(CurrentView.Table.Columns[Convert.ToInt32(DataSource_PrimaryKeyIndex.Text.Trim())].ColumnName, "=", CurrentView[e.Item.ItemIndex][Convert.ToInt32(DataSource_PrimaryKeyIndex.Text.Trim())]));
				}
				CurrentView.Delete(e.Item.ItemIndex);
			}
			DataBindHandler();
		}
		/// <summary>
		/// Deletes every checked row. Each key is collected and the row is removed from the view,
		/// then the file is rewritten or one SQL_DELETE_Checked statement runs with "[Key]"
		/// replaced by the comma-joined keys.
		/// </summary>
		private void Item_DeleteChecked(Object sender, EventArgs e)
		{
			Get_SQLQuery();
			Get_ParamsQuery();
			DataBindInfo();
			DataGridTemplate.EditItemIndex = -1;
			String keys ="";
			int deleted = 0;
			ArrayList filters = new ArrayList();
			for (int i = 0; i < DataGridTemplate.Items.Count; i++)
			{
				System.Web.UI.WebControls.CheckBox check = DataGridTemplate.Items[i].FindControl("DataGridTemplate_Delete_Check") as System.Web.UI.WebControls.CheckBox;
				if (null == check || !check.Checked) continue;
				// Each delete shifts later rows up by one, so the view index is the item index
				// minus the rows already deleted. For example, with items 1 and 3 checked, view
				// rows 1 and then 2 are removed.
				DataRowView row = CurrentView[DataGridTemplate.Items[i].ItemIndex - deleted];
				keys += row[Convert.ToInt32(DataSource_PrimaryKeyIndex.Text.Trim())] + ",";
				filters.Add(string.Concat(CurrentView.Table.Columns[Convert.ToInt32(DataSource_PrimaryKeyIndex.Text.Trim())].ColumnName, "=", row[Convert.ToInt32(DataSource_PrimaryKeyIndex.Text.Trim())]));
				CurrentView.Delete(DataGridTemplate.Items[i].ItemIndex - deleted);
				deleted++;
			}
			// A comma is present only if at least one row was checked, so nothing is saved when
			// none was.
			if (keys.IndexOf(",") != -1)
			{
				if (XML_Path.Text.Trim().Length > 0)
				{
					dataSet.WriteXml(HttpContext.Current.Server.MapPath(XML_Path.Text.Trim()), XmlWriteMode.WriteSchema);
				}
				else
				{
					// Drops the trailing comma, so "4,9," becomes "4,9".
					keys = keys.Substring(0, keys.Length - 1);
					int count = sqlHelper.query_none(SQL_DELETE_Checked.Text.Trim().Replace("[Key]", keys), "", new object[0][]);
					// Cache rows are removed only when the statement affected rows and a cache
					// table is named.
					if (count > 0 && CACHE_Relation.Text.Trim().Length > 0)
					{
						foreach (string filter in filters)
						{
							ixdavan.Utility.kCache.Instance.deleteRow(ixdavan.Utility.kCache.Instance.getTableEnum(CACHE_Relation.Text.Trim()), null, filter);
						}
					}
				}
			}
			DataBindHandler();
		}
		/// <summary>
		/// Plugin_ItemCommand lists '|'-separated "method$info$error$match$mode" entries. Mode 0
		/// matches CommandName exactly, 1 by prefix, 2 by suffix, 3 by substring, and any other
		/// mode never matches. Only the first matching plugin runs. For example,
		/// "Approve$Done$Failed$Ap$1" runs Approve for the command "Approve".
		/// </summary>
		private void Item_Command(object sender, DataGridCommandEventArgs e)
		{
			string[] plugins;
			if (Plugin_ItemCommand.Text.Trim().Length == 0)
			{
				plugins = new string[0];
			}
			else
			{
				plugins = Plugin_ItemCommand.Text.Trim().Split('|');
			}
			for (int i = 0; i < plugins.Length; i++)
			{
				string[] plugin = plugins[i].Split('$');
				bool matched;
				if (plugin[4] == "0")
				{
					matched = plugin[3] == e.CommandName;
				}
				else if (plugin[4] == "1")
				{
					matched = e.CommandName.StartsWith(plugin[3]);
				}
				else if (plugin[4] == "2")
				{
					matched = e.CommandName.EndsWith(plugin[3]);
				}
				else if (plugin[4] == "3")
				{
					matched = e.CommandName.IndexOf(plugin[3]) != -1;
				}
				else
				{
					matched = false;
				}
				if (matched)
				{
					RunPlugin(plugin, sender, e);
					return;
				}
			}
		}
	}
}
