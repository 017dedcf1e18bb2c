/*
 * Runs SQL over an ODBC connection and returns results as string arrays, DataTables, a live reader
 * or an affected-row count. The connection is shared per web request through
 * HttpContext.Current.Items, or held by this instance when IsThis is true, and _ConnectionOpen
 * creates and opens it before each query. PrepareCommand builds each command, binds named
 * parameters found in the SQL text and attaches the current transaction, so BeginTrans must run
 * before the statements it should cover. On failure each query either rolls back and hands
 * RedirectPageErr to the error-page routine, or appends an HTML-formatted report to Err. The paged
 * overloads rewrite the SQL with SELECT TOP and skip the rows of earlier pages.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;

namespace ixdavan.DataProvider
{
	/// <summary>
	/// Odbc 數據訪問類
	/// </summary>
	public sealed class Odbc : ixdavan.Utility.Sql
	{		
		/// <summary>
		/// Fixes DbType to Odbc and installs the ODBC type-conversion helper, so callers get a
		/// ready provider.
		/// </summary>
		internal Odbc() 
		{
			this.DbType = DbType.Odbc;
			DBHelper = new ixdavan.Utility.OdbcHelper();
		}

		#region --- 變量或屬性 ---

		private DbType _DbType;
		private AcDb _AcDb = AcDb.Main;
		public AcDb AcDb
		{
			get { return _AcDb; }
			set { _AcDb = value; }
		}

		/// <summary>
		/// 數據源(MDB,MSSQL,ODBC)
		/// </summary>
		public DbType DbType     
		{
			get 
			{
				return _DbType;
			}
			set 
			{
				_DbType=value;
			}
		}

		private ixdavan.Utility.DBHelper _DBHelper;
		/// <summary>
		/// 數據類型轉換Helper
		/// </summary>
		public ixdavan.Utility.DBHelper DBHelper
		{
			get 
			{
				return _DBHelper;
			}
			set 
			{
				_DBHelper=value;
			}
		}
		


		/// <summary>
		/// Backing store for Err, Info and RedirectPageErr at indexes 0, 1 and 2. All start as
		/// empty strings because IsErr and every catch block read .Length on them, so these values
		/// must stay non-null.
		/// </summary>
		private string[] Tips=new string[3]{"","",""};
		/// <summary>
		/// SQL錯誤信息
		/// </summary>
		public string Err 
		{
			get 
			{
				return Tips[0];
			}
			set 
			{
				Tips[0]=value;
			}
		}


		/// <summary>
		/// 是否捕獲到SQL錯誤
		/// </summary>
		public bool IsErr 
		{
			get 
			{
				// Nothing in this class clears Err, so once a message is stored IsErr stays true
				// until the caller resets Err to an empty string.
				if(Tips[0].Length==0)
					return false;
				else
					return true;
			}
		}

		/// <summary>
		/// 成功操作提示
		/// </summary>
		public string Info 
		{
			get 
			{
				return Tips[1];
			}
			set 
			{
				Tips[1]=value;
			}
		}


		/// <summary>
		/// 錯誤跳轉的頁面
		/// </summary>
		public string RedirectPageErr 
		{
			get 
			{
				return Tips[2];
			}
			set 
			{
				Tips[2]=value;
			}
		}


		private Boolean _EnableLog=true;
		/// <summary>
		/// 是否記錄SQL語句
		/// </summary>
		public Boolean EnableLog 
		{
			get 
			{
				return _EnableLog;
			}
			set 
			{
				_EnableLog=value;
			}
		}

		/// <summary>
		/// Chooses where the connection lives: false shares one connection per request through
		/// HttpContext.Current.Items; true keeps a private connection in _Connection.
		/// </summary>
		private Boolean _IsThis=false;
		/// <summary>
		/// 是否乾淨資料庫連結 雙資料庫必須設置為true(但是效能會有稍微的幅度降低)
		/// </summary>
		public Boolean IsThis 
		{
			get 
			{
				return _IsThis;
			}
			set 
			{
				_IsThis=value;
			}
		}

		#endregion

		#region --- 內部方法 ---

		private OdbcConnection Connection
		{
            get
            {
                // In shared mode the connection is read from the request under the key
                // "DbConnection", so every instance with IsThis false in the same request uses the
                // same connection; this needs a current HttpContext. Returns null until
                // _ConnectionOpen has created it.
                if (!IsThis)
                {
                    if (!HttpContext.Current.Items.Contains("DbConnection"))
                        return null;
                    else
                        return (OdbcConnection)HttpContext.Current.Items[@"DbConnection"];
                }
                else
                    return _Connection;
            }
		}

		private OdbcConnection _Connection = null;

		private OdbcTransaction _Transaction = null;

		private OdbcCommand cmd = null;

		/// <summary>
		/// Lazily creates the connection from the fourth entry of Config.DB_CONN, storing it either
		/// in the request items or in _Connection, then opens it.
		/// </summary>
		private void _ConnectionOpen()
		{
            if (Connection == null)
                if (!IsThis)
                    HttpContext.Current.Items.Add(@"DbConnection", new OdbcConnection(ixdavan.Utility.Config.DB_CONN[3]));
                else
                    _Connection = new OdbcConnection(ixdavan.Utility.Config.DB_CONN[3]);
            // Only a state of exactly "Closed" triggers Open; any other state, such as Open, is
            // left as it is.
            if (Connection.State.ToString() == @"Closed") Connection.Open();
		}

		/// <summary>
		/// Closes and disposes the connection only when its state is "Open". In shared mode it also
		/// removes the request entry, so the next _ConnectionOpen creates a new connection.
		/// </summary>
		public void DBClose()
		{
			if(Connection != null)
			{
				if(Connection.State.ToString () == @"Open")
				{
					Connection.Close();
					Connection.Dispose();
					if(!IsThis)
						HttpContext.Current.Items.Remove ("DbConnection");
				}
			}
		}



		/// <summary>
		/// 根據參數類型代碼轉換成OdbcType
		/// </summary>
		/// <param name="typeCode">參數類型代碼</param>
		/// <returns>System.Data.Odbc.OdbcType</returns>
		private OdbcType ChangeType(int typeCode)
		{
			// Maps the numeric type code in a parameter entry to an OdbcType: 1 Int, 2 BigInt, 3
			// and 4 NVarChar, 5 DateTime. Any other code falls back to Int, so 9 binds as Int.
			switch(typeCode)
			{
				case 1 :
					return OdbcType.Int;
				case 2 :
					return OdbcType.BigInt;
				case 3 :
					return OdbcType.NVarChar;
				case 4 :					
					return OdbcType.NVarChar;
				case 5 :
					return OdbcType.DateTime;
			}
			return OdbcType.Int;
		}

		/// <summary>
		/// Creates a new text command on the current connection and binds parameters. Each cmdParms
		/// entry is {name, type code, value}. Placeholders are found in cmdText with the
		/// kCode.R_sql regex, and each match is paired with the first entry whose name equals it
		/// exactly. Parameters are added in the order of their first appearance in the SQL. A
		/// placeholder that is already bound is skipped, so a repeated name is added once. A
		/// placeholder with no matching entry gets no parameter.
		/// </summary>
		private void PrepareCommand(ref OdbcCommand command,string cmdText,object[][] cmdParms,string StoredProcedure)
		{

			command = new OdbcCommand(cmdText,Connection);
			
			if(cmdParms != null && cmdParms.Length > 0)
			{
				MatchCollection myMc = ixdavan.Utility.kCode.R_sql.Matches(cmdText);
				for(int i=0;i<myMc.Count;i++)
				{
					if(command.Parameters.Contains(myMc[i].ToString()))
						continue;
					for(int j=0;j<cmdParms.Length;j++)
					{
						if(cmdParms[j][0].ToString ()==myMc[i].ToString())
						{
							OdbcParameterCollection Parameters = command.Parameters;
							// The type code must be a boxed int; any other type makes the cast
							// throw. The caller's catch block then handles the error.
							Parameters.Add(cmdParms[j][0].ToString(),ChangeType((int)cmdParms[j][1])).Value = cmdParms[j][2];
							break;
						}
					}
				}				
			}
			command.CommandType = CommandType.Text;
			// Null outside BeginTrans/CommitTrans, so the command then runs without a transaction.
			command.Transaction=_Transaction;
		}


		/// <summary>
		/// 返回單行結果 字串陣列
		/// </summary>
		/// <param name="sql">SQL語句 select top 1</param>		
		/// <param name="Parameter">傳入的參數</param>
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <returns></returns>
		public string[] query_single(string sql,object[][] Parameter,string StoredProcedure)
		{
			// Returns the first row's columns as strings, with DBNull becoming an empty string.
			// The result is an empty array when there are no rows or when an error occurs.
			_ConnectionOpen();
			string[] SinglePage=new string[0];

			OdbcDataReader dr=null;
			
			try
			{
				PrepareCommand(ref cmd,sql,Parameter,StoredProcedure);
				dr = cmd.ExecuteReader();				
				if(dr.Read())
				{
					SinglePage=new string[dr.FieldCount];
					for(int i=0;i<SinglePage.Length;i++)
						SinglePage[i]=dr[i].ToString();
				}
				dr.Close();
				// The SQL is logged only after a successful read, so statements that fail are not
				// written to the log.
				if(EnableLog)	ixdavan.Utility.Global.WriteSQL(cmd);				
			}
			catch (Exception ex)
			{
				
				SinglePage=new string[]{};
				
				// With a redirect page set, the transaction is rolled back and control goes to the
				// error page, and Err is left unchanged. Otherwise a report is built instead.
				if(RedirectPageErr.Length>0)
					RollBack();
				else
				{
					string tip=Err;
					// The previous Err text is kept after the method tag, so reports accumulate.
					// For example, two failures give "query_single @ query_none @ ...".
					Err="query_single @ "+tip+"<br /><strong>Datetime:</strong><br />"+DateTime.Now.ToString()+"<hr size=1><strong>Sql:</strong><br />"+sql+"<br /><strong>Message:</strong><br />"+ex.ToString()+"<br /><br />";
				}
			}
			
			cmd.Dispose();
			return SinglePage;
		}

		/// <summary>
		/// 返回單行結果 字串陣列
		/// </summary>
		/// <param name="sql">SQL語句 select top 1</param>		
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <param name="Parameter">傳入的參數</param>
		/// <returns></returns>
		public string[] query_single(string sql,string StoredProcedure,params object[][] Parameter)
		{
			// Overload that puts StoredProcedure before Parameter so parameter entries can be
			// listed inline; it forwards to the main overload.
			return query_single(sql,Parameter,StoredProcedure);
		}


		/// <summary>
		/// 使用傳入的參數執行Insert,Update,Delete語句
		/// </summary>
		/// <param name="sql">SQL語句</param>
		/// <param name="Parameter">傳入的參數</param>
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <returns>成功返回影響行數 失敗返回-1</returns>
		public int query_none(string sql,object[][] Parameter,string StoredProcedure)
		{
			// Returns the affected-row count from ExecuteNonQuery, or -1 when the statement
			// throws.
			_ConnectionOpen();
			int Lnt=0;
			
			try
			{
				PrepareCommand(ref cmd,sql,Parameter,StoredProcedure);
				Lnt=cmd.ExecuteNonQuery();
				if(EnableLog) ixdavan.Utility.Global.WriteSQL(cmd);
			}
			catch (Exception ex)
			{
				Lnt=-1;
								
				if(RedirectPageErr.Length>0)
					RollBack();
				else
				{
					string tip=Err;
					Err="query_none @ "+tip+"<br /><strong>Datetime:</strong><br />"+DateTime.Now.ToString()+"<hr size=1><strong>Sql:</strong><br />"+sql+"<br /><strong>Message:</strong><br />"+ex.ToString()+"<br /><br />";
				}
			}
			
			cmd.Dispose();
			return Lnt;
		}

		/// <summary>
		/// 使用傳入的參數執行Insert,Update,Delete語句
		/// </summary>
		/// <param name="sql">SQL語句</param>
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <param name="Parameter">傳入的參數</param>
		/// <returns>影響行數</returns>
		public int query_none(string sql,string StoredProcedure,params object[][] Parameter)
		{
			return query_none(sql,Parameter,StoredProcedure);
		}


		/// <summary>
		/// 返回DataReader
		/// </summary>
		/// <param name="sql">SQL語句</param>
		/// <param name="Parameter">傳入的參數</param>
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <returns>返回的結果集</returns>
		public IDataReader query_reader(string sql,object[][] Parameter,string StoredProcedure)
		{
			// Returns the open reader, so the caller must close it. On success the method returns
			// inside the try block, so the shared cmd is not disposed there. On error it returns
			// null after the usual error handling.
			_ConnectionOpen();
			OdbcDataReader dr=null;
			
			try
			{
				PrepareCommand(ref cmd,sql,Parameter,StoredProcedure);
				dr = cmd.ExecuteReader();
				if(EnableLog)	ixdavan.Utility.Global.WriteSQL(cmd);
				return dr;
				
			}
			catch (Exception ex)
			{
				if(RedirectPageErr.Length>0)
					RollBack();
				else
				{
					string tip=Err;
					Err="query_reader @ "+tip+"<br /><strong>Datetime:</strong><br />"+DateTime.Now.ToString()+"<hr size=1><strong>Sql:</strong><br />"+sql+"<br /><strong>Message:</strong><br />"+ex.ToString()+"<br /><br />";
				}
			}
			
			cmd.Dispose();
			return null;
		}

		/// <summary>
		/// 返回DataReader
		/// </summary>
		/// <param name="sql">SQL語句</param>
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <param name="Parameter">傳入的參數</param>
		/// <returns>返回的結果集</returns>
		public IDataReader query_reader(string sql,string StoredProcedure,params object[][] Parameter)
		{
			return query_reader(sql,Parameter,StoredProcedure);
		}


		/// <summary>
		/// Rolls back any open transaction first, then passes RedirectPageErr, with a fixed prefix,
		/// to Global._ERR_Page.
		/// </summary>
		private void RollBack()
		{
			this.RollBackTrans();
			ixdavan.Utility.Global._ERR_Page("<><><>"+RedirectPageErr);
		}

		/// <summary>
		/// 啟用事物處理
		/// </summary>
		public void BeginTrans()
		{
			// The connection is opened first because BeginTransaction needs an open connection.
			// The transaction is kept in _Transaction, and every later PrepareCommand attaches it.
			_ConnectionOpen();
			_Transaction=Connection.BeginTransaction();
		}

		/// <summary>
		/// 提交事物
		/// </summary>
		public void CommitTrans()
		{
			// Does nothing when no transaction is open. _Transaction is always cleared, so later
			// commands run outside a transaction.
			if(_Transaction!=null)
				_Transaction.Commit();
			_Transaction=null;
		}

		/// <summary>
		/// 回滾事物
		/// </summary>
		public void RollBackTrans()
		{
			if(_Transaction != null)
				_Transaction.Rollback();
			_Transaction=null;
		}

		/// <summary>
		/// 是否啟用事務處理
		/// </summary>
		public Boolean IsInTrans 
		{
			get 
			{
				if(_Transaction==null)
					return false;
				else
					return true;
			}
		}

		/// <summary>
		/// 返回多行結果 DataTable
		/// </summary>
		/// <param name="sql">SQL語句</param>		
		/// <param name="Parameter">傳入的參數</param>
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <returns>返回的DataTable結果集</returns>
		public DataTable query_multiline_DataTable(string sql,object[][] Parameter,string StoredProcedure)
		{
			// Builds the table columns from the reader's schema, using each ColumnName and the
			// DataType type name resolved with Type.GetType, then copies each row by column name.
			// A result with duplicate column names makes Columns.Add throw, which returns an empty
			// table.
			_ConnectionOpen();

			OdbcDataReader dr=null;
			DataTable dt=new DataTable ();
			DataTable Schema=new DataTable ();

			try
			{
				PrepareCommand(ref cmd,sql,Parameter,StoredProcedure);
				dr=cmd.ExecuteReader();
				Schema=dr.GetSchemaTable();
				foreach (DataRow r in Schema.Rows)
				{
					string ColumnName=r["ColumnName"].ToString();
					string DataType=r["DataType"].ToString();
					dt.Columns.Add(new DataColumn(ColumnName,Type.GetType (DataType)));
				}

				// A new row is created after each Add, because a DataRow that is already in the
				// table cannot be added again.
				DataRow Da_r=dt.NewRow();
				while(dr.Read())
				{
					foreach (DataRow r in Schema.Rows)
					{
						string ColumnName=r["ColumnName"].ToString();
						Da_r[ColumnName]=dr[ColumnName];
					}
					dt.Rows.Add (Da_r);					
					Da_r=dt.NewRow ();
				}
				dr.Close();
				if(EnableLog)	ixdavan.Utility.Global.WriteSQL(cmd);
			}
			catch (Exception ex)
			{
				
				dt=new DataTable ();
				
				if(RedirectPageErr.Length>0)
					RollBack();
				else
				{
					string tip=Err;
					Err="query_multiline_DataTable @ "+tip+"<br /><strong>Datetime:</strong><br />"+DateTime.Now.ToString()+"<hr size=1><strong>Sql:</strong><br />"+sql+"<br /><strong>Message:</strong><br />"+ex.ToString()+"<br /><br />";
				}
			}

			cmd.Dispose();
			return dt;
		}

		/// <summary>
		/// 返回多行結果 DataTable
		/// </summary>
		/// <param name="sql">SQL語句</param>		
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <param name="Parameter">傳入的參數</param>
		/// <returns>返回的DataTable結果集</returns>
		public DataTable query_multiline_DataTable(string sql,string StoredProcedure,params object[][] Parameter)
		{
			return query_multiline_DataTable(sql,Parameter,StoredProcedure);
		}

		
		/// <summary>
		/// 返回二維陣列的結果集
		/// </summary>
		/// <param name="sql">SQL語句</param>		
		/// <param name="Parameter">傳入的參數</param>
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <returns>返回的結果集(string[][])</returns>
		public string[][] query_multiline(string sql,object[][] Parameter,string StoredProcedure)
		{
			// Rows are first collected as object arrays, because the row count is unknown until
			// the reader ends. They are then converted to strings, with DBNull becoming "". The
			// result is an empty jagged array when there are no rows or when an error occurs.
			_ConnectionOpen();

			ArrayList list=new ArrayList ();
			string[][] Data=new string[0][];
			
			OdbcDataReader dr=null;
			
			try
			{
				PrepareCommand(ref cmd,sql,Parameter,StoredProcedure);
				dr=cmd.ExecuteReader();
				while(dr.Read())
				{
					object[] values=new object[dr.FieldCount];
					dr.GetValues(values);
					list.Add(values);
				}
                
				dr.Close();

				Data=new string[list.Count][];

				for(int i=0;i<Data.Length;i++)
				{
					object[] tmp=(object[])list[i];

					Data[i]=new string[tmp.Length];
					for (int j=0;j<tmp.Length;j++)
						Data[i][j]=tmp[j].ToString();
				}
				if(EnableLog)	ixdavan.Utility.Global.WriteSQL(cmd);
			}
			catch (Exception ex)
			{
				Data=new string[0][];

				if(RedirectPageErr.Length>0)
					RollBack();
				else
				{
					string tip=Err;
					Err="query_multiline @ "+tip+"<br /><strong>Datetime:</strong><br />"+DateTime.Now.ToString()+"<hr size=1><strong>Sql:</strong><br />"+sql+"<br /><strong>Message:</strong><br />"+ex.ToString()+"<br /><br />";
				}
				
			}
						
			cmd.Dispose();
			return Data;
		}

		/// <summary>
		/// 返回二維陣列的結果集
		/// </summary>
		/// <param name="sql">SQL語句</param>		
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <param name="Parameter">傳入的參數</param>
		/// <returns>返回的結果集(string[][])</returns>
		public string[][] query_multiline(string sql,string StoredProcedure,params object[][] Parameter)
		{
			return query_multiline(sql,Parameter,StoredProcedure);
		}


		

		/// <summary>
		/// 返回多行結果 DataTable
		/// </summary>
		/// <param name="sql">SQL語句</param>	
		/// <param name="page">第幾頁</param>
		/// <param name="pagesize">每頁幾條記錄</param>
		/// <param name="Tag">精度調整 等於0則顯示分頁數內的記錄 等於1則顯示分頁數之前的記錄</param>
		/// <param name="EndTag">精度調整 等於0則不顯示多餘顯示該分頁數的記錄 大於0則顯示比該分頁數大幾的記錄</param>
		/// <param name="Parameter">傳入的參數</param>
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <returns>返回的DataTable結果集</returns>
		public DataTable query_multiline_DataTable(string sql,int page,int pagesize,int Tag,int EndTag,object[][] Parameter,string StoredProcedure)
		{
			_ConnectionOpen();

			Boolean OB;
			OdbcDataReader dr=null;
			DataTable dt=new DataTable ();
			DataTable Schema=new DataTable ();
			
			// The loop body always runs exactly once and ends at the break.
			while(true)
			{
				if(page>0 && pagesize>0)
					OB=true;
				else
					OB=false;
			
				// Paging applies only when page and pagesize are both positive. For SQL of at
				// least 15 characters, the first six characters are replaced by "SELECT TOP n"
				// with n = page*pagesize. For example, page 3, pagesize 10 turns "SELECT id FROM
				// t" into "SELECT TOP 30 id FROM t"; the kept text begins with the space after
				// SELECT.
				if(OB && sql.Length>=15)
				{
					string tsql=sql.Remove(0,6);
					int ts=page*pagesize;
					sql="SELECT TOP "+ts+tsql;
				}
				break;
			}

			try
			{
				PrepareCommand(ref cmd,sql,Parameter,StoredProcedure);
				dr=cmd.ExecuteReader();
				Schema=dr.GetSchemaTable();
				foreach (DataRow r in Schema.Rows)
				{
					string ColumnName=r["ColumnName"].ToString();
					string DataType=r["DataType"].ToString();
					dt.Columns.Add(new DataColumn(ColumnName,Type.GetType (DataType)));
				}

				// Skips the earlier pages' rows unless a stored procedure name is given. For page
				// 3 and pagesize 10 it skips 20 rows with Tag 0, or 19 with Tag 1, so the last row
				// of the previous page is included.
				if (OB && StoredProcedure.Length==0)
					for (int i=0;i<(page-1)*pagesize-Tag;i++)
						dr.Read();
				
				DataRow Da_r=dt.NewRow();
				while(dr.Read())
				{
					foreach (DataRow r in Schema.Rows)
					{
						string ColumnName=r["ColumnName"].ToString();
						Da_r[ColumnName]=dr[ColumnName];
					}
					dt.Rows.Add (Da_r);

					// Stops once the table holds pagesize+EndTag rows. The TOP limit still
					// applies, so with page 3, size 10, Tag 1 and EndTag 1, 19 rows are skipped
					// and at most 11 are returned.
					if (OB && ((dt.Rows.Count>=pagesize+EndTag)))
						break;
					
					Da_r=dt.NewRow ();
				}
				dr.Close();
				if(EnableLog)	ixdavan.Utility.Global.WriteSQL(cmd);
			}
			catch (Exception ex)
			{
				dt=new DataTable ();
				
				if(RedirectPageErr.Length>0)
					RollBack();
				else
				{
					string tip=Err;
					Err="query_multiline_DataTable @ "+tip+"<br /><strong>Datetime:</strong><br />"+DateTime.Now.ToString()+"<hr size=1><strong>Sql:</strong><br />"+sql+"<br /><strong>Message:</strong><br />"+ex.ToString()+"<br /><br />";
				}
			}

			cmd.Dispose();
			return dt;

		}

		

		/// <summary>
		/// 返回多行結果 DataTable
		/// </summary>
		/// <param name="sql">SQL語句</param>	
		/// <param name="page">第幾頁</param>
		/// <param name="pagesize">每頁幾條記錄</param>
		/// <param name="Tag">精度調整 等於0則顯示分頁數內的記錄 等於1則顯示分頁數之前的記錄</param>
		/// <param name="EndTag">精度調整 等於0則不顯示多餘顯示該分頁數的記錄 大於0則顯示比該分頁數大幾的記錄</param>
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <param name="Parameter">傳入的參數</param>
		/// <returns>返回的DataTable結果集</returns>
		public DataTable query_multiline_DataTable(string sql,int page,int pagesize,int Tag,int EndTag,string StoredProcedure,params object[][] Parameter)
		{
			return query_multiline_DataTable(sql,page,pagesize,Tag,EndTag,Parameter,StoredProcedure);
		}

		/// <summary>
		/// 返回二維陣列的結果集
		/// </summary>
		/// <param name="sql">SQL語句</param>	
		/// <param name="page">第幾頁</param>
		/// <param name="pagesize">每頁幾條記錄</param>
		/// <param name="Tag">精度調整 等於0則顯示分頁數內的記錄 等於1則顯示分頁數之前的記錄</param>
		/// <param name="EndTag">未使用</param>
		/// <param name="Parameter">傳入的參數</param>
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <returns>返回的結果集(string[][])</returns>
		public string[][] query_multiline(string sql,int page,int pagesize,int Tag,int EndTag,object[][] Parameter,string StoredProcedure)
		{
			// Same SQL rewrite and row skipping as the paged DataTable overload. It then reads
			// every remaining row without a per-page cap and does not read EndTag, so the TOP
			// clause alone limits the result. SQL shorter than 15 characters is not rewritten, so
			// everything after the skipped rows is returned.
			_ConnectionOpen();

			Boolean OB;
			ArrayList list=new ArrayList ();
			string[][] Data=new string[0][];
			
			while(true)
			{
				if(page>0 && pagesize>0)
					OB=true;
				else
					OB=false;
			
				if(OB && sql.Length>=15)
				{
					string tsql=sql.Remove(0,6);
					int ts=page*pagesize;
					sql="SELECT TOP "+ts+tsql;
				}
				break;
			}
			
			OdbcDataReader dr=null;
			
			try
			{
				PrepareCommand(ref cmd,sql,Parameter,StoredProcedure);
				dr=cmd.ExecuteReader();
				if (OB && StoredProcedure.Length==0)
					for (int i=0;i<(page-1)*pagesize-Tag;i++)
						dr.Read();
				

				while(dr.Read())
				{
					object[] values=new object[dr.FieldCount];
					dr.GetValues(values);
					list.Add(values);
				}
                
				dr.Close();

				Data=new string[list.Count][];

				for(int i=0;i<Data.Length;i++)
				{
					object[] tmp=(object[])list[i];
					Data[i]=new string[tmp.Length];
					for (int j=0;j<tmp.Length;j++)
						Data[i][j]=tmp[j].ToString();
				}
				if(EnableLog)	ixdavan.Utility.Global.WriteSQL(cmd);
			}
			catch (Exception ex)
			{
				Data=new string[0][];
				
				if(RedirectPageErr.Length>0)
					RollBack();
				else
				{
					string tip=Err;
					Err="query_multiline @ "+tip+"<br /><strong>Datetime:</strong><br />"+DateTime.Now.ToString()+"<hr size=1><strong>Sql:</strong><br />"+sql+"<br /><strong>Message:</strong><br />"+ex.ToString()+"<br /><br />";
				}
				
			}
						
			cmd.Dispose();
			return Data;
		}

		/// <summary>
		/// 返回二維陣列的結果集
		/// </summary>
		/// <param name="sql">SQL語句</param>
		/// <param name="page">第幾頁</param>
		/// <param name="pagesize">每頁幾條記錄</param>
		/// <param name="Tag">精度調整 等於0則顯示分頁數內的記錄 等於1則顯示分頁數之前的記錄</param>
		/// <param name="EndTag">未使用</param>
		/// <param name="StoredProcedure">使用的存儲過程名稱不使用存儲過程設置為空</param>
		/// <param name="Parameter">傳入的參數</param>
		/// <returns>返回的結果集(string[][])</returns>
		public string[][] query_multiline(string sql,int page,int pagesize,int Tag,int EndTag,string StoredProcedure,params object[][] Parameter)
		{
			// Overload that puts StoredProcedure before Parameter so parameter entries can be
			// listed inline; it forwards to the main paged overload.
			return query_multiline(sql,page,pagesize,Tag,EndTag,Parameter,StoredProcedure);
		}

		
		#endregion
	}
}
