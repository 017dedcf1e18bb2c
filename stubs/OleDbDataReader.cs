// Stand-in for System.Data.OleDb.OleDbDataReader with the Microsoft.Jet.OLEDB.4.0 provider: reads the
// rows that SQLite (Mono.Data.Sqlite) returns. Whole numbers come back as Int32, as Jet's Long Integer
// does (SQLite gives Int64), unless the column is declared BIGINT; dates stored as text that is not in
// the sortable form are read with the current culture.
using System;
using System.Data;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbDataReader : IDataReader
	{
		private SqliteDataReader _r;
		private SqliteCommand _cmd;

		internal OleDbDataReader(SqliteDataReader r, SqliteCommand cmd)
		{
			_r = r;
			_cmd = cmd;
		}

		// 声明为 BIGINT 的列保留 Int64
		private bool IsWide(int i)
		{
			return _r.GetDataTypeName(i).ToUpper().IndexOf("BIGINT") >= 0;
		}

		public bool Read()
		{
			try
			{
				return _r.Read();
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
		}

		public void Close()
		{
			if (!_r.IsClosed)
				_r.Close();
			_cmd.Dispose();
		}

		public void Dispose()
		{
			Close();
		}

		public bool IsClosed
		{
			get { return _r.IsClosed; }
		}

		public int FieldCount
		{
			get { return _r.FieldCount; }
		}

		public int Depth
		{
			get { return _r.Depth; }
		}

		public int RecordsAffected
		{
			get { return _r.RecordsAffected; }
		}

		public bool NextResult()
		{
			return _r.NextResult();
		}

		public DataTable GetSchemaTable()
		{
			DataTable t = _r.GetSchemaTable();
			foreach (DataRow row in t.Rows)
			{
				if ((Type)row["DataType"] == typeof(long) && !IsWide((int)row["ColumnOrdinal"]))
					row["DataType"] = typeof(int);
			}
			return t;
		}

		public object GetValue(int i)
		{
			object v;
			try
			{
				v = _r.GetValue(i);
			}
			catch (FormatException)
			{
				// datetime 列里不是 yyyy-MM-dd HH:mm:ss 的文字
				string s = _r.GetString(i);
				DateTime d;
				if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
					return d;
				return s;
			}
			if (v is long && !IsWide(i))
			{
				long l = (long)v;
				if (l >= int.MinValue && l <= int.MaxValue)
					return (int)l;
			}
			return v;
		}

		public int GetValues(object[] values)
		{
			int n = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < n; i++)
				values[i] = GetValue(i);
			return n;
		}

		public object this[int i]
		{
			get { return GetValue(i); }
		}

		public object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		public string GetName(int i)
		{
			return _r.GetName(i);
		}

		public int GetOrdinal(string name)
		{
			return _r.GetOrdinal(name);
		}

		public string GetDataTypeName(int i)
		{
			return _r.GetDataTypeName(i);
		}

		public Type GetFieldType(int i)
		{
			Type t = _r.GetFieldType(i);
			if (t == typeof(long) && !IsWide(i))
				return typeof(int);
			return t;
		}

		public bool IsDBNull(int i)
		{
			return _r.IsDBNull(i);
		}

		public bool GetBoolean(int i)
		{
			// The typed getters here convert through Convert, so 1 gives true and a string may
			// become a number; OleDbDataReader's typed getters do no conversion and throw
			// InvalidCastException on a type mismatch.
			return Convert.ToBoolean(GetValue(i));
		}

		public byte GetByte(int i)
		{
			return Convert.ToByte(GetValue(i));
		}

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			return _r.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
		}

		public char GetChar(int i)
		{
			return Convert.ToChar(GetValue(i));
		}

		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			return _r.GetChars(i, fieldoffset, buffer, bufferoffset, length);
		}

		public IDataReader GetData(int i)
		{
			return _r.GetData(i);
		}

		public DateTime GetDateTime(int i)
		{
			return Convert.ToDateTime(GetValue(i));
		}

		public decimal GetDecimal(int i)
		{
			return Convert.ToDecimal(GetValue(i));
		}

		public double GetDouble(int i)
		{
			return Convert.ToDouble(GetValue(i));
		}

		public float GetFloat(int i)
		{
			return Convert.ToSingle(GetValue(i));
		}

		public Guid GetGuid(int i)
		{
			return _r.GetGuid(i);
		}

		public short GetInt16(int i)
		{
			return Convert.ToInt16(GetValue(i));
		}

		public int GetInt32(int i)
		{
			return Convert.ToInt32(GetValue(i));
		}

		public long GetInt64(int i)
		{
			return Convert.ToInt64(GetValue(i));
		}

		public string GetString(int i)
		{
			return Convert.ToString(GetValue(i));
		}
	}
}
