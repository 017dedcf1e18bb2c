// Stand-in for System.Data.OleDb (OleDbConnection, OleDbTransaction, OleDbException) with the
// Microsoft.Jet.OLEDB.4.0 provider: it opens the "Data Source=" file of the connection string as a
// SQLite database and hands the work to SQLite through Mono.Data.Sqlite.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbConnection : IDbConnection
	{
		private static readonly Regex R_DataSource = new Regex("(?:^|;)\\s*Data Source\\s*=\\s*(\"[^\"]*\"|[^;]*)", RegexOptions.IgnoreCase);
		private string _connectionString;
		private SqliteConnection _cn = null;

		public OleDbConnection(string connectionString)
		{
			_connectionString = connectionString;
		}

		public string ConnectionString
		{
			get { return _connectionString; }
			set
			{
				if (State == ConnectionState.Open)
					throw new InvalidOperationException("Not allowed to change the 'ConnectionString' property. The connection's current state is open.");
				_connectionString = value;
			}
		}

		/// <summary>连接串中 Data Source= 的文件</summary>
		public string DataSource
		{
			get
			{
				Match m = R_DataSource.Match(_connectionString ?? "");
				return m.Success ? m.Groups[1].Value.Trim().Trim('"') : "";
			}
		}

		public ConnectionState State
		{
			get { return (_cn != null && _cn.State == ConnectionState.Open) ? ConnectionState.Open : ConnectionState.Closed; }
		}

		internal SqliteConnection Sqlite
		{
			get { return _cn; }
		}

		public void Open()
		{
			if (State == ConnectionState.Open)
				throw new InvalidOperationException("The connection is already Open (state=Open).");
			// Only Data Source is read here and the Provider keyword is neither required nor
			// checked, whereas OleDbConnection rejects a connection string without a provider.
			string file = DataSource;
			// Jet 不会新建库文件，SQLite 会：先看文件在不在
			if (file.Length == 0 || !File.Exists(file))
				throw new OleDbException("Could not find file '" + file + "'.", null);
			SqliteConnection cn = new SqliteConnection("Data Source=" + file);
			try
			{
				cn.Open();
			}
			catch (SqliteException e)
			{
				cn.Dispose();
				throw new OleDbException(e.Message, e);
			}
			_cn = cn;
		}

		public void Close()
		{
			if (_cn != null)
			{
				_cn.Close();
				_cn.Dispose();
				_cn = null;
			}
		}

		public void Dispose()
		{
			Close();
		}

		public OleDbTransaction BeginTransaction()
		{
			return BeginTransaction(IsolationLevel.Unspecified);
		}

		public OleDbTransaction BeginTransaction(IsolationLevel il)
		{
			if (_cn == null)
				throw new InvalidOperationException("BeginTransaction requires an open and available Connection. The connection's current state is Closed.");
			try
			{
				return new OleDbTransaction(this, il == IsolationLevel.Unspecified ? _cn.BeginTransaction() : _cn.BeginTransaction(il));
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
		}

		public OleDbCommand CreateCommand()
		{
			return new OleDbCommand("", this);
		}

		public string Database
		{
			get { return _cn == null ? "" : _cn.Database; }
		}

		public int ConnectionTimeout
		{
			// Always 15 in this stub; OleDbConnection takes Connect Timeout from the connection
			// string, with 15 as the default.
			get { return 15; }
		}

		public void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException("Jet has no ChangeDatabase: open another Data Source.");
		}

		IDbTransaction IDbConnection.BeginTransaction()
		{
			return BeginTransaction();
		}

		IDbTransaction IDbConnection.BeginTransaction(IsolationLevel il)
		{
			return BeginTransaction(il);
		}

		IDbCommand IDbConnection.CreateCommand()
		{
			return CreateCommand();
		}
	}

	public sealed class OleDbTransaction : IDbTransaction
	{
		private OleDbConnection _connection;
		private SqliteTransaction _tran;

		internal OleDbTransaction(OleDbConnection connection, SqliteTransaction tran)
		{
			_connection = connection;
			_tran = tran;
		}

		internal SqliteTransaction Sqlite
		{
			get { return _tran; }
		}

		public OleDbConnection Connection
		{
			get { return _connection; }
		}

		public IsolationLevel IsolationLevel
		{
			get { return _tran.IsolationLevel; }
		}

		public void Commit()
		{
			try
			{
				_tran.Commit();
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
		}

		public void Rollback()
		{
			try
			{
				_tran.Rollback();
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
		}

		public void Dispose()
		{
			_tran.Dispose();
		}

		IDbConnection IDbTransaction.Connection
		{
			get { return _connection; }
		}
	}

	/// <summary>语句不能执行时抛出，如 Jet 的 OleDbException</summary>
	public sealed class OleDbException : DbException
	{
		internal OleDbException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
