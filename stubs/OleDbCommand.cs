// Stand-in for System.Data.OleDb (OleDbCommand, OleDbParameter, OleDbParameterCollection, OleDbType)
// with the Microsoft.Jet.OLEDB.4.0 provider: the Jet SQL of the command is turned into SQLite SQL
// (stubs/JetSql.cs) and handed to SQLite through Mono.Data.Sqlite. As Jet does, parameters are bound
// by position: the n-th parameter object fills the n-th parameter name of the SQL (names in order of
// first appearance); their own names are not looked at. Dates are bound as 'yyyy-MM-dd HH:mm:ss'.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbCommand : IDbCommand
	{
		private string _commandText;
		private CommandType _commandType = CommandType.Text;
		private int _commandTimeout = 30;
		private UpdateRowSource _updatedRowSource = UpdateRowSource.Both;
		private OleDbConnection _connection;
		private OleDbTransaction _transaction = null;
		private OleDbParameterCollection _parameters = new OleDbParameterCollection();
		private SqliteCommand _running = null;
		private OleDbDataReader _reader = null;

		public OleDbCommand(string cmdText, OleDbConnection connection)
		{
			_commandText = cmdText;
			_connection = connection;
		}

		public string CommandText
		{
			get { return _commandText; }
			set { _commandText = value; }
		}

		public CommandType CommandType
		{
			get { return _commandType; }
			set { _commandType = value; }
		}

		public int CommandTimeout
		{
			get { return _commandTimeout; }
			set { _commandTimeout = value; }
		}

		public UpdateRowSource UpdatedRowSource
		{
			get { return _updatedRowSource; }
			set { _updatedRowSource = value; }
		}

		public OleDbConnection Connection
		{
			get { return _connection; }
			set { _connection = value; }
		}

		public OleDbTransaction Transaction
		{
			get { return _transaction; }
			set { _transaction = value; }
		}

		public OleDbParameterCollection Parameters
		{
			get { return _parameters; }
		}

		/// <summary>把 Jet SQL 译成 SQLite 的命令，按次序绑定参数</summary>
		private SqliteCommand Build()
		{
			if (_connection == null || _connection.State != ConnectionState.Open)
				throw new InvalidOperationException("The command requires an open and available Connection. The connection's current state is Closed.");
			// Any CommandType but Text is refused in this stub; OleDbCommand can also run a saved
			// Jet query as StoredProcedure.
			if (_commandType != CommandType.Text)
				throw new OleDbException("The Microsoft Jet database engine cannot find the input table or query '" + _commandText + "'.  Make sure it exists and that its name is spelled correctly.", null);
			JetSql jet = new JetSql(_commandText);
			if (_parameters.Count < jet.Names.Count)
				throw new OleDbException("No value given for one or more required parameters.", null);
			SqliteCommand cmd = new SqliteCommand(jet.Sql, _connection.Sqlite);
			if (_transaction != null)
				cmd.Transaction = _transaction.Sqlite;
			cmd.CommandTimeout = _commandTimeout;
			for (int i = 0; i < jet.Names.Count; i++)
			{
				cmd.Parameters.Add(new SqliteParameter((string)jet.Names[i], _parameters[i].Bound()));
			}
			return cmd;
		}

		public int ExecuteNonQuery()
		{
			SqliteCommand cmd = Build();
			_running = cmd;
			try
			{
				return cmd.ExecuteNonQuery();
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
			finally
			{
				_running = null;
				cmd.Dispose();
			}
		}

		public OleDbDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public OleDbDataReader ExecuteReader(CommandBehavior behavior)
		{
			SqliteCommand cmd = Build();
			try
			{
				_reader = new OleDbDataReader(cmd.ExecuteReader(behavior), cmd);
			}
			catch (SqliteException e)
			{
				cmd.Dispose();
				throw new OleDbException(e.Message, e);
			}
			_running = cmd;
			return _reader;
		}

		public object ExecuteScalar()
		{
			OleDbDataReader r = ExecuteReader();
			try
			{
				if (r.Read() && r.FieldCount > 0)
					return r.GetValue(0);
				return null;
			}
			finally
			{
				r.Close();
			}
		}

		public OleDbParameter CreateParameter()
		{
			return new OleDbParameter();
		}

		// SQLite 在执行时编译语句，这里没有要先做的
		public void Prepare()
		{
		}

		public void Cancel()
		{
			if (_running != null)
				_running.Cancel();
		}

		// 读完没关的 reader 一并关掉，免得 SQLite 的语句一直占着库
		public void Dispose()
		{
			if (_reader != null && !_reader.IsClosed)
				_reader.Close();
			_reader = null;
			_running = null;
		}

		IDbConnection IDbCommand.Connection
		{
			get { return _connection; }
			set { _connection = (OleDbConnection)value; }
		}

		IDbTransaction IDbCommand.Transaction
		{
			get { return _transaction; }
			set { _transaction = (OleDbTransaction)value; }
		}

		IDataParameterCollection IDbCommand.Parameters
		{
			get { return _parameters; }
		}

		IDbDataParameter IDbCommand.CreateParameter()
		{
			return CreateParameter();
		}

		IDataReader IDbCommand.ExecuteReader()
		{
			return ExecuteReader();
		}

		IDataReader IDbCommand.ExecuteReader(CommandBehavior behavior)
		{
			return ExecuteReader(behavior);
		}
	}

	public sealed class OleDbParameter : IDbDataParameter
	{
		private string _parameterName = "";
		private OleDbType _oleDbType = OleDbType.VarWChar;
		private object _value = null;
		private ParameterDirection _direction = ParameterDirection.Input;
		private bool _isNullable = false;
		private string _sourceColumn = "";
		private DataRowVersion _sourceVersion = DataRowVersion.Current;
		private byte _precision = 0;
		private byte _scale = 0;
		private int _size = 0;

		public OleDbParameter()
		{
		}

		public OleDbParameter(string name, OleDbType dataType)
		{
			_parameterName = name;
			_oleDbType = dataType;
		}

		public string ParameterName
		{
			get { return _parameterName; }
			set { _parameterName = value; }
		}

		public OleDbType OleDbType
		{
			get { return _oleDbType; }
			set { _oleDbType = value; }
		}

		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public DbType DbType
		{
			get
			{
				switch (_oleDbType)
				{
					case OleDbType.Integer:
						return DbType.Int32;
					case OleDbType.BigInt:
						return DbType.Int64;
					case OleDbType.Date:
						return DbType.DateTime;
					default:
						return DbType.String;
				}
			}
			set
			{
				switch (value)
				{
					case DbType.Int32:
						_oleDbType = OleDbType.Integer;
						break;
					case DbType.Int64:
						_oleDbType = OleDbType.BigInt;
						break;
					case DbType.DateTime:
						_oleDbType = OleDbType.Date;
						break;
					case DbType.String:
						_oleDbType = OleDbType.VarWChar;
						break;
					// Only these four DbTypes are accepted here; OleDbParameter maps most other
					// DbType values, such as Boolean, Double and Decimal, to an OleDbType instead
					// of throwing.
					default:
						throw new ArgumentOutOfRangeException("value", value, "No OleDbType here for this DbType.");
				}
			}
		}

		public ParameterDirection Direction
		{
			get { return _direction; }
			set { _direction = value; }
		}

		public bool IsNullable
		{
			get { return _isNullable; }
			set { _isNullable = value; }
		}

		public string SourceColumn
		{
			get { return _sourceColumn; }
			set { _sourceColumn = value; }
		}

		public DataRowVersion SourceVersion
		{
			get { return _sourceVersion; }
			set { _sourceVersion = value; }
		}

		public byte Precision
		{
			get { return _precision; }
			set { _precision = value; }
		}

		public byte Scale
		{
			get { return _scale; }
			set { _scale = value; }
		}

		public int Size
		{
			get { return _size; }
			set { _size = value; }
		}

		/// <summary>交给 SQLite 的值：日期一律写成 yyyy-MM-dd HH:mm:ss，其余照原样</summary>
		internal object Bound()
		{
			object v = _value;
			if (v == null)
				throw new OleDbException("Parameter " + _parameterName + " has no default value.", null);
			if (_oleDbType == OleDbType.Date && v is string)
			{
				// OleDb 按当前区域设置把文字转成日期
				DateTime d;
				if (!DateTime.TryParse((string)v, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
					throw new OleDbException("Data type mismatch in criteria expression.", null);
				v = d;
			}
			if (v is DateTime)
				return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			return v;
		}
	}

	public sealed class OleDbParameterCollection : CollectionBase, IDataParameterCollection
	{
		internal OleDbParameterCollection()
		{
		}

		/// <summary>
		/// Only this Add overload exists in this stub; OleDbParameterCollection also offers
		/// Add(OleDbParameter) and AddWithValue.
		/// </summary>
		public OleDbParameter Add(string parameterName, OleDbType oleDbType)
		{
			OleDbParameter p = new OleDbParameter(parameterName, oleDbType);
			InnerList.Add(p);
			return p;
		}

		public OleDbParameter this[int index]
		{
			get { return (OleDbParameter)InnerList[index]; }
		}

		public OleDbParameter this[string parameterName]
		{
			get
			{
				int i = IndexOf(parameterName);
				if (i < 0)
					throw new IndexOutOfRangeException("An OleDbParameter with ParameterName '" + parameterName + "' is not contained by this OleDbParameterCollection.");
				return this[i];
			}
		}

		// 名字先按原样找，再不分大小写找，如 OleDb
		public int IndexOf(string parameterName)
		{
			for (int i = 0; i < InnerList.Count; i++)
			{
				if (this[i].ParameterName == parameterName)
					return i;
			}
			for (int i = 0; i < InnerList.Count; i++)
			{
				if (string.Compare(this[i].ParameterName, parameterName, StringComparison.OrdinalIgnoreCase) == 0)
					return i;
			}
			return -1;
		}

		public bool Contains(string parameterName)
		{
			return IndexOf(parameterName) >= 0;
		}

		public void RemoveAt(string parameterName)
		{
			RemoveAt(IndexOf(parameterName));
		}

		object IDataParameterCollection.this[string parameterName]
		{
			get { return this[parameterName]; }
			set { InnerList[IndexOf(parameterName)] = value; }
		}
	}

	/// <summary>Jet 参数类型（数值与 OleDb 的相同）</summary>
	public enum OleDbType
	{
		/// <summary>
		/// This stub has only four members; OleDbType has many more, such as Boolean, Double and
		/// Currency, and these four carry the same numbers there.
		/// </summary>
		Integer = 3,
		Date = 7,
		BigInt = 20,
		VarWChar = 202
	}
}
