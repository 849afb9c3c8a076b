// Stand-in for System.Data.SqlClient.SqlDataReader (stubs/SqlServer): reads the rows of a
// SQLite query. Only the members the library calls are here.
using System;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
	public sealed class SqlDataReader : IDisposable
	{
		private SqliteCommand command;
		private SqliteDataReader reader;

		// A command with nothing left to run after the admin statements gives no rows.
		internal SqlDataReader(SqliteCommand command)
		{
			this.command = command;
			if (command != null)
				this.reader = command.ExecuteReader();
		}

		public bool Read()
		{
			return reader != null && reader.Read();
		}

		public Guid GetGuid(int i)
		{
			return reader.GetGuid(i);
		}

		public int GetInt32(int i)
		{
			return reader.GetInt32(i);
		}

		public string GetString(int i)
		{
			return reader.GetString(i);
		}

		public decimal GetDecimal(int i)
		{
			return reader.GetDecimal(i);
		}

		public void Close()
		{
			if (reader != null)
				reader.Close();
			if (command != null)
				command.Dispose();
			reader = null;
			command = null;
		}

		public void Dispose()
		{
			Close();
		}
	}
}
