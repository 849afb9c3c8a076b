// Stand-in for System.Data.SqlClient.SqlCommand (stubs/SqlServer): runs T-SQL against the
// connection's SQLite file. The text is checked and translated when the command runs (TSql),
// admin statements act on the server folder (SqlServerFolder), the rest goes to SQLite with the
// parameters bound. Only the members the library calls are here.
using System;
using System.Data;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
	public sealed class SqlCommand : IDisposable
	{
		private string commandText;
		private SqlConnection connection;
		private SqlTransaction transaction;
		private int commandTimeout = 30;
		private SqlParameterCollection parameters = new SqlParameterCollection();

		public SqlCommand(string cmdText, SqlConnection connection)
		{
			this.commandText = cmdText;
			this.connection = connection;
		}

		public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction)
			: this(cmdText, connection)
		{
			this.transaction = transaction;
		}

		public string CommandText
		{
			get { return commandText; }
			set { commandText = value; }
		}

		// Kept for the callers; SQLite statements here run to the end.
		public int CommandTimeout
		{
			get { return commandTimeout; }
			set { commandTimeout = value; }
		}

		public SqlConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		// SQLite runs every statement of a connection inside its pending transaction.
		public SqlTransaction Transaction
		{
			get { return transaction; }
			set { transaction = value; }
		}

		public SqlParameterCollection Parameters
		{
			get { return parameters; }
		}

		public int ExecuteNonQuery()
		{
			using (SqliteCommand cmd = Prepare("ExecuteNonQuery"))
			{
				return cmd == null ? -1 : cmd.ExecuteNonQuery();
			}
		}

		// SQLite gives every integer expression (count, Coalesce, Col_length) as Int64; SQL Server
		// types those int, so a value with no declared column type that fits an int comes back as
		// one. A column's own value keeps its declared type (bigint stays Int64).
		public object ExecuteScalar()
		{
			using (SqliteCommand cmd = Prepare("ExecuteScalar"))
			{
				if (cmd == null)
					return null;
				using (SqliteDataReader reader = cmd.ExecuteReader())
				{
					if (!reader.Read())
						return null;
					object value = reader.GetValue(0);
					if (value is long && string.IsNullOrEmpty(reader.GetDataTypeName(0)) && (long)value >= int.MinValue && (long)value <= int.MaxValue)
						return (int)(long)value;
					return value;
				}
			}
		}

		public SqlDataReader ExecuteReader()
		{
			return new SqlDataReader(Prepare("ExecuteReader"));
		}

		public void Dispose()
		{
		}

		// Checks and translates the text, runs its admin statements (and what comes before each)
		// and returns a SQLite command for the rest, or null when nothing is left.
		internal SqliteCommand Prepare(string method)
		{
			if (connection == null)
				throw new InvalidOperationException(method + ": Connection property has not been initialized.");
			if (connection.State != ConnectionState.Open)
				throw new InvalidOperationException(method + " requires an open and available Connection. The connection's current state is closed.");
			TSqlText text = new TSqlText(commandText ?? "", parameters);
			StringBuilder pending = new StringBuilder();
			foreach (string statement in text.Statements)
			{
				if (TSql.IsAdmin(statement))
				{
					if (pending.Length > 0)
					{
						using (SqliteCommand cmd = Bind(pending.ToString(), text))
						{
							cmd.ExecuteNonQuery();
						}
						pending.Length = 0;
					}
					TSql.RunAdmin(text, statement, connection);
					continue;
				}
				foreach (string s in TSql.Translate(text, statement, connection))
					pending.Append(text.Unmask(s)).Append(";\n");
			}
			return pending.Length == 0 ? null : Bind(pending.ToString(), text);
		}

		SqliteCommand Bind(string sql, TSqlText text)
		{
			SqliteCommand cmd = new SqliteCommand(sql, connection.Sqlite);
			foreach (string name in text.ParameterNames)
				cmd.Parameters.AddWithValue(name, SqliteValue(parameters.Find(name).Value));
			return cmd;
		}

		// Guids go in as lowercase text (the form BinaryGUID=False stores and reads), an enum as
		// its underlying integer (as SqlClient sends it), bool as 1/0 and null as NULL.
		static object SqliteValue(object value)
		{
			if (value == null)
				return DBNull.Value;
			if (value is Guid)
				return ((Guid)value).ToString();
			if (value is Enum)
				return Convert.ToInt64(value);
			if (value is bool)
				return (bool)value ? 1L : 0L;
			return value;
		}
	}
}
