// Stand-in for System.Data.SqlClient.SqlDataAdapter (stubs/SqlServer): fills a DataSet from its
// SelectCommand through Mono.Data.Sqlite's adapter, so the tables get the columns' declared
// types (uniqueidentifier as Guid, bit as bool, ...). Only the members the library calls are here.
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
	public sealed class SqlDataAdapter : IDisposable
	{
		private SqlCommand selectCommand;

		public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
		{
			selectCommand = new SqlCommand(selectCommandText, selectConnection);
		}

		public SqlCommand SelectCommand
		{
			get { return selectCommand; }
		}

		public int Fill(DataSet dataSet)
		{
			return Fill(dataSet, "Table");
		}

		// As in SqlClient, Fill opens a closed connection and closes it again afterwards.
		public int Fill(DataSet dataSet, string srcTable)
		{
			SqlConnection cn = selectCommand.Connection;
			bool opened = false;
			if (cn != null && cn.State == ConnectionState.Closed)
			{
				cn.Open();
				opened = true;
			}
			try
			{
				using (SqliteCommand cmd = selectCommand.Prepare("Fill"))
				{
					if (cmd == null)
						return 0;
					using (SqliteDataAdapter da = new SqliteDataAdapter(cmd))
					{
						return da.Fill(dataSet, srcTable);
					}
				}
			}
			finally
			{
				if (opened)
					cn.Close();
			}
		}

		// The adapter holds nothing beyond its command, which the caller may still use.
		public void Dispose()
		{
		}
	}
}
