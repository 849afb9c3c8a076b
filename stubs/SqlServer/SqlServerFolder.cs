// Stand-in for the SQL Server instance itself (stubs/SqlServer): SQL Server can't be had here.
// A server is a folder (the connection string's "server="), a database is one SQLite file in it
// named <database>.db, opened through Mono.Data.Sqlite. This class keeps those files: it opens
// them and carries out CREATE, RESTORE, BACKUP and DROP DATABASE; "master" is the catalogue.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
	internal static class SqlServerFolder
	{
		const string Extension = ".db";

		internal static bool IsMaster(string database)
		{
			return string.Equals(database, "master", StringComparison.OrdinalIgnoreCase);
		}

		// The file of an existing database, found without regard to case as SQL Server names
		// are; null when there is none.
		internal static string DatabaseFile(string server, string database)
		{
			string file = Path.Combine(server, database + Extension);
			if (File.Exists(file))
				return file;
			if (Directory.Exists(server))
			{
				foreach (string f in Directory.GetFiles(server, "*" + Extension))
				{
					if (string.Equals(Path.GetFileName(f), database + Extension, StringComparison.OrdinalIgnoreCase))
						return f;
				}
			}
			return null;
		}

		// The names master.dbo.sysdatabases lists: master and one per database file.
		internal static List<string> Databases(string server)
		{
			List<string> names = new List<string>();
			names.Add("master");
			if (Directory.Exists(server))
			{
				foreach (string f in Directory.GetFiles(server, "*" + Extension))
					names.Add(Path.GetFileNameWithoutExtension(f));
			}
			return names;
		}

		// Opens a database: guids as lowercase text, WAL so a second connection can read while
		// the first writes, and a busy timeout so writers wait for each other. master holds no
		// tables of its own and lives in memory.
		internal static SqliteConnection Open(string server, string database)
		{
			string file;
			if (IsMaster(database))
			{
				Directory.CreateDirectory(server);
				file = ":memory:";
			}
			else
			{
				file = DatabaseFile(server, database);
				if (file == null)
					throw new DataException("Cannot open database \"" + database + "\" requested by the login. The login failed.");
			}
			return OpenFile(file, true);
		}

		static SqliteConnection OpenFile(string file, bool mustExist)
		{
			DbConnectionStringBuilder b = new DbConnectionStringBuilder();
			b["Data Source"] = file;
			b["BinaryGUID"] = "False";
			b["FailIfMissing"] = (mustExist && file != ":memory:").ToString();
			b["Journal Mode"] = "WAL";
			SqliteConnection cn = new SqliteConnection(b.ToString());
			cn.Open();
			using (SqliteCommand cmd = new SqliteCommand("PRAGMA busy_timeout=30000", cn))
			{
				cmd.ExecuteNonQuery();
			}
			return cn;
		}

		internal static void Create(string server, string database)
		{
			if (IsMaster(database) || DatabaseFile(server, database) != null)
				throw new DataException("Database '" + database + "' already exists. Choose a different database name.");
			Directory.CreateDirectory(server);
			OpenFile(Path.Combine(server, database + Extension), false).Close();
		}

		internal static void Drop(string server, string database)
		{
			string file = DatabaseFile(server, database);
			if (file == null)
				throw new DataException("Cannot drop the database '" + database + "', because it does not exist or you do not have permission.");
			DeleteFiles(file);
		}

		// BACKUP writes a consistent copy of the database (VACUUM INTO reads one snapshot, WAL
		// included); WITH INIT or not, the backup file is written anew.
		internal static void Backup(string server, string database, string path)
		{
			string file = DatabaseFile(server, database);
			if (file == null)
				throw new DataException("Database '" + database + "' does not exist. Make sure that the name is entered correctly.\r\nBACKUP DATABASE is terminating abnormally.");
			path = Path.GetFullPath(path);
			if (File.Exists(path))
				File.Delete(path);
			using (SqliteConnection cn = OpenFile(file, true))
			{
				using (SqliteCommand cmd = new SqliteCommand("VACUUM INTO @path", cn))
				{
					cmd.Parameters.AddWithValue("@path", path);
					cmd.ExecuteNonQuery();
				}
			}
		}

		// RESTORE fills the database from a file made by BACKUP (a SQLite file: copied) or from a
		// T-SQL script (any other file: run batch by batch, batches split by lines holding only
		// GO, through the same translation as every command). The database is made when missing.
		internal static void Restore(string server, string database, string path)
		{
			if (path == null || !File.Exists(path))
				throw new DataException("Cannot open backup device '" + path + "'. Operating system error 2(The system cannot find the file specified.).\r\nRESTORE DATABASE is terminating abnormally.");
			string file = DatabaseFile(server, database) ?? Path.Combine(server, database + Extension);
			DeleteFiles(file);
			if (IsSqliteFile(path))
			{
				File.Copy(path, file);
				return;
			}
			Create(server, database);
			try
			{
				RunScript(server, database, File.ReadAllText(path));
			}
			catch (Exception e)
			{
				DeleteFiles(file);
				throw new DataException("RESTORE DATABASE " + database + " from '" + path + "' failed: " + e.Message, e);
			}
		}

		static void RunScript(string server, string database, string script)
		{
			DbConnectionStringBuilder b = new DbConnectionStringBuilder();
			b["server"] = server;
			b["database"] = database;
			using (SqlConnection cn = new SqlConnection(b.ConnectionString))
			{
				cn.Open();
				using (SqlTransaction tr = cn.BeginTransaction())
				{
					foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
					{
						if (batch.Trim().Length == 0)
							continue;
						using (SqlCommand cmd = new SqlCommand(batch, cn, tr))
						{
							cmd.ExecuteNonQuery();
						}
					}
					tr.Commit();
				}
			}
		}

		static bool IsSqliteFile(string path)
		{
			byte[] head = new byte[16];
			using (FileStream fs = File.OpenRead(path))
			{
				if (fs.Read(head, 0, 16) < 16)
					return false;
			}
			return Encoding.ASCII.GetString(head) == "SQLite format 3\0";
		}

		static void DeleteFiles(string file)
		{
			foreach (string suffix in new string[] { "", "-wal", "-shm", "-journal" })
			{
				if (File.Exists(file + suffix))
					File.Delete(file + suffix);
			}
		}
	}
}
