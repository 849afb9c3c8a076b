// Part of the SQL Server stand-in (stubs/SqlServer): the T-SQL the library sends, made into
// SQL that SQLite runs the same way. Only what SQLite rejects or reads otherwise is rewritten:
// TOP n, DELETE without FROM, + on strings, @@IDENTITY, Col_length, getutcdate(), m/d/yyyy dates,
// ='true' on a bit, master.dbo.sysdatabases, and the DDL (dbo., [type] names, COLLATE, IDENTITY,
// CLUSTERED, WITH (...), ON [PRIMARY], multi-column ALTER TABLE ADD, ADD CONSTRAINT, datetime=0).
// Text and guid columns get COLLATE NOCASE so = ignores case like SQL Server's default collation.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
	// A command text with comments dropped, string literals masked as \u0001n\u0002 (so rewrites
	// never touch their content), parameter names checked and split into statements at ';'.
	internal sealed class TSqlText
	{
		private List<string> literals = new List<string>();
		private List<string> parameterNames = new List<string>();
		private List<string> statements = new List<string>();
		private SqlParameterCollection parameters;

		public TSqlText(string text, SqlParameterCollection parameters)
		{
			this.parameters = parameters;
			StringBuilder masked = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				char next = i + 1 < text.Length ? text[i + 1] : '\0';
				if (c == '\'')
				{
					StringBuilder lit = new StringBuilder();
					for (i++; i < text.Length; i++)
					{
						if (text[i] != '\'')
							lit.Append(text[i]);
						else if (i + 1 < text.Length && text[i + 1] == '\'')
							lit.Append(text[++i]);
						else
							break;
					}
					masked.Append(Literal(lit.ToString()));
				}
				else if (c == '-' && next == '-')
				{
					while (i + 1 < text.Length && text[i + 1] != '\n')
						i++;
				}
				else if (c == '/' && next == '*')
				{
					int end = text.IndexOf("*/", i + 2);
					i = end < 0 ? text.Length : end + 1;
					masked.Append(' ');
				}
				else
					masked.Append(c);
			}
			string sql = Regex.Replace(masked.ToString(), @"(?<![@\w])@(\w+)", m => Parameter(m.Value));
			foreach (string s in sql.Split(';'))
			{
				if (s.Trim().Length > 0)
					statements.Add(s.Trim());
			}
		}

		// Every @name must have a parameter, as SQL Server demands; the text takes the
		// parameter's own spelling because SQLite matches names with case.
		string Parameter(string name)
		{
			SqlParameter p = parameters.Find(name);
			if (p == null)
				throw new DataException("Must declare the scalar variable \"" + name + "\".");
			if (!parameterNames.Contains(p.ParameterName))
				parameterNames.Add(p.ParameterName);
			return p.ParameterName;
		}

		public List<string> Statements
		{
			get { return statements; }
		}

		public List<string> ParameterNames
		{
			get { return parameterNames; }
		}

		public string Literal(string value)
		{
			literals.Add(value);
			return "\u0001" + (literals.Count - 1) + "\u0002";
		}

		public string LiteralAt(string index)
		{
			return literals[int.Parse(index)];
		}

		public string Unmask(string sql)
		{
			return Regex.Replace(sql, "\u0001(\\d+)\u0002", m => "'" + LiteralAt(m.Groups[1].Value).Replace("'", "''") + "'");
		}

		// A name, a literal or a parameter's value, as admin statements take them.
		public string Value(string token)
		{
			Match m = Regex.Match(token, "^\u0001(\\d+)\u0002$");
			if (m.Success)
				return LiteralAt(m.Groups[1].Value);
			if (token.StartsWith("@"))
			{
				object v = parameters.Find(token).Value;
				return v == null || v is DBNull ? null : v.ToString();
			}
			return TSql.Unbracket(token);
		}
	}

	internal static class TSql
	{
		const RegexOptions CI = RegexOptions.IgnoreCase | RegexOptions.Singleline;
		const string Name = @"(?:\[(?:[^\]]|\]\])+\]|\w+)";
		const string Lit = "\u0001(\\d+)\u0002";
		const string Arg = "(?:" + Name + "|@\\w+|\u0001\\d+\u0002)";

		internal static string Unbracket(string name)
		{
			return name.StartsWith("[") ? name.Substring(1, name.Length - 2).Replace("]]", "]") : name;
		}

		internal static bool IsAdmin(string statement)
		{
			return Regex.IsMatch(statement, @"^((create|restore|backup|drop|alter)\s+database|exec(ute)?\s+sp_changedbowner)\b", CI);
		}

		// ALTER DATABASE ... SET SINGLE_USER/MULTI_USER and sp_changedbowner change user modes and
		// owners, which a folder of SQLite files does not have: they do nothing.
		internal static void RunAdmin(TSqlText text, string statement, SqlConnection cn)
		{
			string server = cn.Server;
			Match m;
			if ((m = Regex.Match(statement, @"^create\s+database\s+(" + Arg + ")", CI)).Success)
				SqlServerFolder.Create(server, text.Value(m.Groups[1].Value));
			else if ((m = Regex.Match(statement, @"^restore\s+database\s+(" + Arg + @")\s+from\s+disk\s*=\s*(" + Arg + ")", CI)).Success)
				SqlServerFolder.Restore(server, text.Value(m.Groups[1].Value), text.Value(m.Groups[2].Value));
			else if ((m = Regex.Match(statement, @"^backup\s+database\s+(" + Arg + @")\s+to\s+disk\s*=\s*(" + Arg + ")", CI)).Success)
				SqlServerFolder.Backup(server, text.Value(m.Groups[1].Value), text.Value(m.Groups[2].Value));
			else if ((m = Regex.Match(statement, @"^drop\s+database\s+(" + Arg + ")", CI)).Success)
				SqlServerFolder.Drop(server, text.Value(m.Groups[1].Value));
			else if (!Regex.IsMatch(statement, @"^(alter\s+database\s+" + Arg + @"\s+set\s|exec(ute)?\s+sp_changedbowner\b)", CI))
				throw new DataException("Incorrect syntax: " + text.Unmask(statement));
		}

		// One T-SQL statement (masked) as the SQLite statements that do its work.
		internal static List<string> Translate(TSqlText text, string statement, SqlConnection cn)
		{
			List<string> result = new List<string>();
			Match m;
			// SET options and ADD CONSTRAINT (SQLite can't add one to a table) change nothing here.
			if (Regex.IsMatch(statement, @"^set\s+\w+\s+(on|off)$|^alter\s+table\s+" + Name + @"\s+add\s+constraint\b", CI))
				return result;
			string s = Rewrite(text, statement, cn.Server);
			if ((m = Regex.Match(s, @"^create\s+table\s+(" + Name + @")\s*\(", CI)).Success)
			{
				string table = Unbracket(m.Groups[1].Value);
				int open = m.Index + m.Length - 1;
				List<string> defs = new List<string>();
				string identity = null;
				foreach (string part in SplitTop(s.Substring(open + 1, Close(s, open) - open - 1)))
				{
					if (Regex.IsMatch(part, @"^(constraint|primary|unique|check|foreign)\b", CI))
						defs.Add(CleanDdl(part));
					else
						defs.Add(Column(part, ref identity));
				}
				// What follows the column list (ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]) is dropped.
				result.Add("CREATE TABLE [" + table + "] (" + string.Join(", ", defs.ToArray()) + ")");
				if (identity != null)
					result.Add(IdentityTrigger(table, identity));
			}
			else if ((m = Regex.Match(s, @"^alter\s+table\s+(" + Name + @")\s+add\s+(column\s+)?", CI)).Success)
			{
				// T-SQL adds several columns in one ALTER TABLE; SQLite one per statement.
				string table = Unbracket(m.Groups[1].Value);
				string identity = null;
				foreach (string part in SplitTop(s.Substring(m.Length)))
					result.Add("ALTER TABLE [" + table + "] ADD COLUMN " + Column(part, ref identity));
				if (identity != null)
					result.Add(IdentityTrigger(table, identity));
			}
			else if (Regex.IsMatch(s, @"^create\s+(unique\s+)?((non)?clustered\s+)?index\b", CI))
				result.Add(CleanDdl(s));
			else if ((m = Regex.Match(s, @"^update\s+(" + Name + @")\s+set\s", CI)).Success && Regex.IsMatch(s, @"=\s*0\b"))
				result.Add(DateZero(text, s, Unbracket(m.Groups[1].Value), cn.Sqlite));
			else if (Regex.IsMatch(s, @"^dbcc\s+shrinkdatabase\b", CI))
				result.Add("VACUUM");
			else
				result.Add(s);
			return result;
		}

		// The rewrites any statement may need.
		static string Rewrite(TSqlText text, string s, string server)
		{
			s = Regex.Replace(s, @"\b(master\.)?(dbo\.|sys\.)?sys(databases|\.databases)\b", m => SysDatabases(text, server), CI);
			s = Regex.Replace(s, @"(\[dbo\]|\bdbo)\.", "", CI);
			s = Top(s);
			s = Regex.Replace(s, @"^delete\s+(?!from\b)", "delete from ", CI);
			// + next to a string is concatenation in T-SQL, || in SQLite.
			s = Regex.Replace(s, "\u0002\\s*\\+", "\u0002 ||");
			s = Regex.Replace(s, "\\+\\s*(?=\u0001)", "|| ");
			s = Regex.Replace(s, @"(?<![\w\]])[Nn](?=\u0001)", "");
			s = Regex.Replace(s, @"@@identity\b", "last_insert_rowid()", CI);
			// Col_length is NULL for a missing column; only "is there such a column" is asked.
			s = Regex.Replace(s, @"\bcol_length\s*\(\s*(" + Lit + @")\s*,\s*(" + Lit + @")\s*\)",
				m => "(select nullif(count(*),0) from pragma_table_info(" + m.Groups[1].Value + ") where name=" + m.Groups[3].Value + " collate nocase)", CI);
			s = Regex.Replace(s, @"\bgetutcdate\s*\(\s*\)", m => "strftime(" + text.Literal("%Y-%m-%d %H:%M:%f") + "," + text.Literal("now") + ")", CI);
			// 'true'/'false' against a bit, and dates written m/d/yyyy (stored as ISO text).
			s = Regex.Replace(s, @"([<>=]\s*)" + Lit, m => Compared(text, m.Groups[1].Value, text.LiteralAt(m.Groups[2].Value), m.Value));
			return s;
		}

		static string Compared(TSqlText text, string op, string value, string original)
		{
			if (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase))
				return op + "1";
			if (string.Equals(value, "false", StringComparison.OrdinalIgnoreCase))
				return op + "0";
			Match d = Regex.Match(value, @"^\s*(\d{1,2})/(\d{1,2})/(\d{4})\s*$");
			if (d.Success)
				return op + text.Literal(string.Format("{0}-{1:00}-{2:00}", d.Groups[3].Value, int.Parse(d.Groups[1].Value), int.Parse(d.Groups[2].Value)));
			return original;
		}

		// master.dbo.sysdatabases as a table of the names the server folder holds.
		static string SysDatabases(TSqlText text, string server)
		{
			List<string> rows = new List<string>();
			foreach (string name in SqlServerFolder.Databases(server))
				rows.Add("select " + text.Literal(name) + " collate nocase as name");
			return "(" + string.Join(" union all ", rows.ToArray()) + ")";
		}

		// SELECT TOP n ... becomes SELECT ... LIMIT n at the end of that select (the statement, or
		// the parenthesis that holds the subquery).
		static string Top(string s)
		{
			Match m;
			while ((m = Regex.Match(s, @"\bselect\s+(distinct\s+)?top\s*(?:\(\s*(\d+)\s*\)|(\d+))\s*", CI)).Success)
			{
				int end = m.Index + m.Length;
				for (int depth = 0; end < s.Length; end++)
				{
					if (s[end] == '(')
						depth++;
					else if (s[end] == ')' && depth-- == 0)
						break;
				}
				string n = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
				s = s.Substring(0, m.Index) + "select " + m.Groups[1].Value
					+ s.Substring(m.Index + m.Length, end - m.Index - m.Length).TrimEnd() + " limit " + n + s.Substring(end);
			}
			return s;
		}

		// One column definition: brackets off the type name, SQL Server's collation replaced by
		// NOCASE on text types and on guids (text here, so 'ABC...' and 'abc...' compare equal as
		// in SQL Server), IDENTITY left to a trigger (the column stays as declared, without
		// NOT NULL because the trigger fills it after the insert). A table constraint written
		// after the column without a comma becomes its own element.
		static string Column(string def, ref string identity)
		{
			Match m = Regex.Match(def, @"^(" + Name + @")\s+(?:\[(\w+)\]|(\w+))(\s*\([^)]*\))?(.*)$", CI);
			if (!m.Success)
				return def;
			string name = m.Groups[1].Value;
			string type = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
			string rest = m.Groups[5].Value;
			string constraint = "";
			Match c = Regex.Match(rest, @"\bconstraint\s+" + Name + @"\s+(primary\s+key|unique)\b", CI);
			if (c.Success)
			{
				constraint = ", " + CleanDdl(rest.Substring(c.Index));
				rest = rest.Substring(0, c.Index);
			}
			rest = Regex.Replace(rest, @"\s*\bcollate\s+\w+", "", CI);
			if (Regex.IsMatch(rest, @"\bidentity\b", CI))
			{
				identity = name;
				rest = Regex.Replace(rest, @"\bidentity\s*(\([^)]*\))?|\bnot\s+null\b", "", CI);
			}
			if (Regex.IsMatch(type, @"^n?(var)?char$|^n?text$|^uniqueidentifier$", CI))
				rest = " COLLATE NOCASE" + rest;
			return name + " " + type + m.Groups[4].Value + rest + constraint;
		}

		static string IdentityTrigger(string table, string column)
		{
			return "CREATE TRIGGER [" + table + "_identity] AFTER INSERT ON [" + table + "] WHEN new." + column
				+ " IS NULL BEGIN UPDATE [" + table + "] SET " + column + " = new.rowid WHERE rowid = new.rowid; END";
		}

		// Storage options SQLite has no use for.
		static string CleanDdl(string s)
		{
			s = Regex.Replace(s, @"\bwith\s*\([^()]*\)|\b(textimage_)?on\s+\[primary\]|\b(non)?clustered\b", " ", CI);
			return Regex.Replace(s, @"\s+", " ").Trim();
		}

		// In T-SQL a datetime set to (or compared with) 0 is 1900-01-01.
		static string DateZero(TSqlText text, string s, string table, SqliteConnection cn)
		{
			Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			using (SqliteCommand cmd = new SqliteCommand("select name, type from pragma_table_info(@t)", cn))
			{
				cmd.Parameters.AddWithValue("@t", table);
				using (SqliteDataReader r = cmd.ExecuteReader())
				{
					while (r.Read())
						types[r.GetString(0)] = r.GetString(1);
				}
			}
			return Regex.Replace(s, @"(?<=[\s,(])(" + Name + @")(\s*=\s*)0(?![\w.])", m =>
			{
				string type;
				if (types.TryGetValue(Unbracket(m.Groups[1].Value), out type) && type.ToLowerInvariant().Contains("date"))
					return m.Groups[1].Value + m.Groups[2].Value + text.Literal("1900-01-01 00:00:00");
				return m.Value;
			});
		}

		// The index of the parenthesis that closes the one at open.
		static int Close(string s, int open)
		{
			int depth = 0;
			for (int i = open; i < s.Length; i++)
			{
				if (s[i] == '(')
					depth++;
				else if (s[i] == ')' && --depth == 0)
					return i;
			}
			throw new DataException("Incorrect syntax: missing ')'.");
		}

		// Splits at the commas outside parentheses.
		static List<string> SplitTop(string s)
		{
			List<string> parts = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i <= s.Length; i++)
			{
				if (i == s.Length || (s[i] == ',' && depth == 0))
				{
					if (s.Substring(start, i - start).Trim().Length > 0)
						parts.Add(s.Substring(start, i - start).Trim());
					start = i + 1;
				}
				else if (s[i] == '(')
					depth++;
				else if (s[i] == ')')
					depth--;
			}
			return parts;
		}
	}
}
