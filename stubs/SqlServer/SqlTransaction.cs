// Stand-in for System.Data.SqlClient.SqlTransaction (stubs/SqlServer): a SQLite transaction on
// the connection's database file. Only the members the library calls are here.
using System;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
	public sealed class SqlTransaction : IDisposable
	{
		private SqlConnection connection;
		private SqliteTransaction sqlite;

		internal SqlTransaction(SqlConnection connection, SqliteTransaction sqlite)
		{
			this.connection = connection;
			this.sqlite = sqlite;
		}

		// A transaction ends with Commit or Rollback, or when its connection closes or changes
		// database.
		bool Pending
		{
			get { return sqlite != null && connection.Transaction == this; }
		}

		public void Commit()
		{
			if (!Pending)
				throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
			sqlite.Commit();
			End();
		}

		public void Rollback()
		{
			if (!Pending)
				throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
			sqlite.Rollback();
			End();
		}

		// Disposing a pending transaction rolls it back.
		public void Dispose()
		{
			if (Pending)
				sqlite.Rollback();
			End();
		}

		void End()
		{
			if (connection.Transaction == this)
				connection.Transaction = null;
			sqlite = null;
		}
	}
}
