// Stand-in for System.Data.SqlClient.SqlConnection (stubs/SqlServer): SQL Server can't be had
// here, so the connection opens a SQLite file through Mono.Data.Sqlite. The connection string's
// "server" names a folder and "database" a file in it (see SqlServerFolder); logins are not
// checked. Only the members the library calls are here.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
	public sealed class SqlConnection : IDisposable
	{
		private string connectionString;
		private string server;
		private string initialDatabase;
		private string database;
		private SqliteConnection sqlite;
		private SqlTransaction transaction;

		public SqlConnection(string connectionString)
		{
			this.connectionString = connectionString;
			DbConnectionStringBuilder b = new DbConnectionStringBuilder();
			b.ConnectionString = connectionString;
			this.server = Setting(b, "server", "data source", "address") ?? ".";
			this.initialDatabase = Setting(b, "database", "initial catalog") ?? "master";
		}

		static string Setting(DbConnectionStringBuilder b, params string[] keys)
		{
			object value;
			foreach (string key in keys)
			{
				if (b.TryGetValue(key, out value) && value != null && value.ToString().Trim().Length > 0)
					return value.ToString().Trim();
			}
			return null;
		}

		public string ConnectionString
		{
			get { return connectionString; }
		}

		// The current database while open; the connection string's one while closed, as a
		// reopened connection starts there again.
		public string Database
		{
			get { return sqlite != null ? database : initialDatabase; }
		}

		public ConnectionState State
		{
			get { return sqlite != null ? ConnectionState.Open : ConnectionState.Closed; }
		}

		internal string Server
		{
			get { return server; }
		}

		internal SqliteConnection Sqlite
		{
			get { return sqlite; }
		}

		internal SqlTransaction Transaction
		{
			get { return transaction; }
			set { transaction = value; }
		}

		public void Open()
		{
			if (sqlite != null)
				throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
			sqlite = SqlServerFolder.Open(server, initialDatabase);
			database = initialDatabase;
		}

		// Closing rolls back a pending transaction.
		public void Close()
		{
			if (sqlite == null)
				return;
			transaction = null;
			sqlite.Close();
			sqlite = null;
		}

		public void Dispose()
		{
			Close();
		}

		public void ChangeDatabase(string database)
		{
			if (sqlite == null)
				throw new InvalidOperationException("Invalid operation. The connection is closed.");
			SqliteConnection next = SqlServerFolder.Open(server, database);
			Close();
			sqlite = next;
			this.database = database;
		}

		public SqlTransaction BeginTransaction()
		{
			if (sqlite == null)
				throw new InvalidOperationException("Invalid operation. The connection is closed.");
			if (transaction != null)
				throw new InvalidOperationException("SqlConnection does not support parallel transactions.");
			transaction = new SqlTransaction(this, sqlite.BeginTransaction());
			return transaction;
		}

		// SqlClient keeps closed connections in a pool that holds the database open; this
		// stand-in has no pool (Close closes the file), so there is nothing to clear.
		public static void ClearPool(SqlConnection connection)
		{
		}
	}
}
