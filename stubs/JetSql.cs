// Stand-in for the Jet SQL dialect of System.Data.OleDb / Microsoft.Jet.OLEDB.4.0: turns the Jet SQL
// that the forum sends into SQLite SQL, so that the OleDb stand-in (stubs/OleDb*.cs) can hand the work
// to SQLite through Mono.Data.Sqlite. What it turns: SELECT TOP n (also nested), Now(), DATEDIFF('d',..),
// Mid/Len/Month/Day, the CREATE TABLE of the post tables, and @name parameters, which Jet binds
// by order of first appearance (one parameter per name, names compared without case).
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
	internal sealed class JetSql
	{
		// 字符串常量 '...' / "..." 先换成占位符 \u0001n\u0002，翻译完再换回
		private static readonly Regex R_Literal = new Regex("'(?:[^']|'')*'|\"(?:[^\"]|\"\")*\"");
		private static readonly Regex R_Placeholder = new Regex("\u0001(\\d+)\u0002");
		private static readonly Regex R_Param = new Regex("@\\w+");
		private static readonly Regex R_Func = new Regex("\\b(NOW|MID|LEN|MONTH|DAY|DATEDIFF)\\s*\\(", RegexOptions.IgnoreCase);
		private static readonly Regex R_Top = new Regex("\\bSELECT\\s+TOP\\s+(\\d+)\\s+", RegexOptions.IgnoreCase);
		private static readonly Regex R_Create = new Regex("^\\s*CREATE\\s+TABLE\\s+(\\[[^\\]]+\\]|[\\w\\.]+)\\s*\\(", RegexOptions.IgnoreCase);
		private static readonly Regex R_Column = new Regex("^(\\s*)(\\w+)\\s+(\\w+)(\\s*\\([\\d\\s,]*\\))?(.*)$", RegexOptions.Singleline);
		private static readonly Regex R_Default = new Regex("\\bDEFAULT\\s+(\\w+\\s*\\([^()]*\\))", RegexOptions.IgnoreCase);

		private ArrayList _literals = new ArrayList();
		private ArrayList _names = new ArrayList();
		private string _sql;

		public JetSql(string jet)
		{
			string s = R_Literal.Replace(jet, new MatchEvaluator(Mask));
			s = R_Param.Replace(s, new MatchEvaluator(Name));
			s = CreateTable(s);
			s = Functions(s);
			s = Top(s);
			_sql = R_Placeholder.Replace(s, new MatchEvaluator(Unmask));
		}

		/// <summary>译成 SQLite 的语句</summary>
		public string Sql
		{
			get { return _sql; }
		}

		/// <summary>语句里的参数名，按第一次出现的先后，每个名字一次</summary>
		public ArrayList Names
		{
			get { return _names; }
		}

		private string Mask(Match m)
		{
			_literals.Add(m.Value);
			return "\u0001" + (_literals.Count - 1) + "\u0002";
		}

		private string Unmask(Match m)
		{
			return (string)_literals[int.Parse(m.Groups[1].Value)];
		}

		// Jet 不分大小写：同名参数写成第一次出现时的写法，SQLite 才当作同一个
		private string Name(Match m)
		{
			for (int i = 0; i < _names.Count; i++)
			{
				if (string.Compare((string)_names[i], m.Value, StringComparison.OrdinalIgnoreCase) == 0)
					return (string)_names[i];
			}
			_names.Add(m.Value);
			return m.Value;
		}

		#region 括号
		// open 处是 '('，返回与之配对的 ')' 的位置；找不到返回 -1
		private static int Close(string s, int open)
		{
			int depth = 0;
			for (int i = open; i < s.Length; i++)
			{
				if (s[i] == '(')
					depth++;
				else if (s[i] == ')')
				{
					depth--;
					if (depth == 0)
						return i;
				}
			}
			return -1;
		}

		// 从 start 起，本层结束处：第一个多出来的 ')'、本层的 ';'，或语句末尾
		private static int ScopeEnd(string s, int start)
		{
			int depth = 0;
			for (int i = start; i < s.Length; i++)
			{
				if (s[i] == '(')
					depth++;
				else if (s[i] == ')')
				{
					if (depth == 0)
						return i;
					depth--;
				}
				else if (s[i] == ';' && depth == 0)
					return i;
			}
			return s.Length;
		}

		// 按本层的逗号分开
		private static ArrayList Split(string s)
		{
			ArrayList parts = new ArrayList();
			int depth = 0, from = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '(')
					depth++;
				else if (s[i] == ')')
					depth--;
				else if (s[i] == ',' && depth == 0)
				{
					parts.Add(s.Substring(from, i - from));
					from = i + 1;
				}
			}
			parts.Add(s.Substring(from));
			return parts;
		}
		#endregion

		#region SELECT TOP n -> LIMIT n
		// 从最后一个（最里层的）TOP 往前改：去掉 TOP n，在同一个 SELECT 的末尾加 LIMIT n
		private static string Top(string s)
		{
			MatchCollection ms = R_Top.Matches(s);
			for (int k = ms.Count - 1; k >= 0; k--)
			{
				Match m = ms[k];
				int body = m.Index + m.Length;
				int end = ScopeEnd(s, body);
				// LIMIT n gives exactly n rows; Jet's TOP n also returns every row tied with the
				// last one on the ORDER BY, so ties can give more rows there than here.
				s = string.Concat(s.Substring(0, m.Index), "SELECT ", s.Substring(body, end - body).TrimEnd(), " LIMIT ", m.Groups[1].Value, s.Substring(end));
			}
			return s;
		}
		#endregion

		#region 函数
		private string Functions(string s)
		{
			StringBuilder sb = new StringBuilder();
			int pos = 0;
			Match m = R_Func.Match(s, pos);
			while (m.Success)
			{
				int open = m.Index + m.Length - 1;
				int close = Close(s, open);
				if (close < 0)
					break;
				ArrayList args = Split(s.Substring(open + 1, close - open - 1));
				for (int i = 0; i < args.Count; i++)
					args[i] = Functions((string)args[i]);
				sb.Append(s, pos, m.Index - pos);
				sb.Append(Call(m.Groups[1].Value.ToUpper(), args));
				pos = close + 1;
				m = R_Func.Match(s, pos);
			}
			sb.Append(s.Substring(pos));
			return sb.ToString();
		}

		private string Call(string name, ArrayList a)
		{
			switch (name)
			{
				case "NOW":
					return "datetime('now','localtime')";
				case "MID":
					return "substr(" + string.Join(",", (string[])a.ToArray(typeof(string))) + ")";
				case "LEN":
					return "length(" + a[0] + ")";
				case "MONTH":
					return Part("%m", (string)a[0]);
				case "DAY":
					return Part("%d", (string)a[0]);
				default:
					// Only days are counted in this stub: the first argument, the interval, is
					// never read, whereas Jet's DATEDIFF honours it ('m', 'yyyy' and so on).
					if (a.Count != 3)
						throw new OleDbException("Wrong number of arguments used with function in query expression 'DATEDIFF'.", null);
					//DATEDIFF('d',a,b): 两者之间跨过的日界数
					return "CAST(julianday(date(" + a[2] + "))-julianday(date(" + a[1] + ")) AS INTEGER)";
			}
		}

		// CAST(... AS INTEGER) 带整数亲和性：与 Mid() 的文字比较时 SQLite 会把文字当数比，如 Jet
		private static string Part(string f, string x)
		{
			return "CAST(strftime('" + f + "'," + x + ") AS INTEGER)";
		}
		#endregion

		#region CREATE TABLE
		// Jet 的列定义译成 SQLite 的：IDENTITY/COUNTER 为自增主键，文字列不分大小写，默认值的函数加括号
		private static string CreateTable(string s)
		{
			Match m = R_Create.Match(s);
			if (!m.Success)
				return s;
			int open = m.Index + m.Length - 1;
			int close = Close(s, open);
			if (close < 0)
				return s;
			ArrayList cols = Split(s.Substring(open + 1, close - open - 1));
			for (int i = 0; i < cols.Count; i++)
				cols[i] = Column((string)cols[i]);
			return string.Concat(s.Substring(0, open + 1), string.Join(",", (string[])cols.ToArray(typeof(string))), s.Substring(close));
		}

		private static string Column(string c)
		{
			Match m = R_Column.Match(c);
			if (!m.Success)
				return c;
			string name = m.Groups[2].Value;
			string type = m.Groups[3].Value.ToUpper();
			string rest = R_Default.Replace(m.Groups[5].Value, "DEFAULT ($1)");
			// Here an IDENTITY column always becomes the primary key and the rest of its
			// definition is dropped; in Jet an identity column is a primary key only when declared
			// as one.
			if (Regex.IsMatch(rest, "\\bIDENTITY\\b", RegexOptions.IgnoreCase))
				return m.Groups[1].Value + name + " INTEGER PRIMARY KEY AUTOINCREMENT";
			string def = m.Groups[3].Value + m.Groups[4].Value;
			if (type == "NTEXT" || type == "NVARCHAR")
				def += " COLLATE NOCASE";
			return m.Groups[1].Value + name + " " + def + rest;
		}
		#endregion
	}
}
