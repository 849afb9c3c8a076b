/*
 * Runs the database lifecycle of TelvoNia through a TelvoNiaSession. It covers starting against
 * the server folder, closing and reopening with cache reloads and status roll-forward, version
 * upgrades, and creating, listing, dropping and clearing databases. It also restores backups, once
 * from inside a separately configured application domain. Each test owns its session and disposes
 * it, and most end by checking that no error reached the session's error list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TelvoNia;
using Xunit;

namespace BackEnd.Tests
{
	// The database lifecycle jobs run as the library's caller runs them (TelvoNiaSession).
	public class LifecycleTests
	{
		/// <summary>
		/// The folder under the session folder that holds the database files, each named by its
		/// dbname plus ".db".
		/// </summary>
		static string ServerFolder(TelvoNiaSession s)
		{
			return Path.Combine(s.Folder, "server");
		}

		/// <summary>
		/// Reads the stored dbname column, which differs from the display name column;
		/// OpenDatabaseByName and the file names use the dbname.
		/// </summary>
		static string DbName(TelvoNiaSession s, int ix)
		{
			return (string)s.Db.Directory.Tables["dir"].Rows[ix]["dbname"];
		}

		/// <summary>
		/// Runs a select against the open database and returns its first table.
		/// </summary>
		static DataTable Query(TelvoNiaSession s, string sql)
		{
			return s.Db.ExecuteQuery(sql, false).Tables[0];
		}

		/// <summary>
		/// Returns a goal that is already saved with its title.
		/// </summary>
		static MproGoal NewGoal(TelvoNiaSession s, string title)
		{
			MproGoal goal = new MproGoal(s.App);
			goal.Create();
			goal.Title = title;
			goal.Update();
			return goal;
		}

		[Fact]
		public void StartAddsTheRemoteColumnToAnOlderDirectoryAndAnUnusableServerFolderLeavesTheConnectionOff()
		{
			using (TelvoNiaSession s = new TelvoNiaSession(false))
			{
				// Dropping the remote column makes the directory look like an older one; Start has
				// to add the column back before IsRemote can read it.
				s.Db.ExecuteScalarDir("alter table Databases drop column remote");
				s.Start();
				Assert.True(s.Db.ConnectionOK, s.Db.LastError);
				Assert.False(s.Db.IsRemote(0));
				Assert.Empty(s.Errors);

				// Swapping the server folder for a plain file makes it unusable; the next Start
				// must leave the connection off and name that folder in LastError.
				Directory.Delete(ServerFolder(s), true);
				File.WriteAllText(ServerFolder(s), "not a folder");
				s.Start();
				Assert.False(s.Db.ConnectionOK);
				Assert.Contains(ServerFolder(s), s.Db.LastError);
			}
		}

		[Fact]
		public void SessionSettersReachTheDatabaseAndAFailingCallReachesTheErrorHandler()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				// Two fresh user ids. Whichever one is LoginUser when a record is created becomes
				// its creator and its audit user.
				Guid ann = Guid.NewGuid(), bob = Guid.NewGuid();
				s.App.LoginUser = ann;
				MproTodo annsTodo = new MproTodo(s.App);
				annsTodo.Create();
				MproTodo annsDoneTodo = new MproTodo(s.App);
				annsDoneTodo.Create();
				annsDoneTodo.Status = s.Db.TodoDoneGuid;
				annsDoneTodo.Update();
				s.App.LoginUser = bob;
				MproTodo bobsTodo = new MproTodo(s.App);
				bobsTodo.Create();
				Assert.Equal(ann, annsTodo.Creator);
				Assert.Equal(bob, (Guid)Query(s, "select userid from MproAudit where recordid='" + bobsTodo.Id + "'").Rows[0][0]);

				s.App.ActiveUser = ann;
				s.App.HideDone = true;
				DataTable todos = s.Db.GetUserTodos(s.App.ActiveUser, s.App.HideDone, MproDisplayRange.All).Tables["todo"];
				Assert.Equal(annsTodo.Id, (Guid)Assert.Single(todos.Rows.Cast<DataRow>())["guid"]);

				// A Monday-to-Friday goal; the holiday set below falls on its Wednesday.
				DateTime monday = new DateTime(2030, 1, 7);
				MproGoal goal = NewGoal(s, "Week");
				goal.Start = monday;
				goal.Due = monday.AddDays(4);
				TimeSpan fullWeek = goal.Duration;
				// Due is assigned again after the holiday list changes. The result is compared
				// with the duration read before the list existed, and it should be one 8-hour
				// working day shorter.
				s.App.Holidays = new ArrayList { MproAppEx_.ToUniversalTime(monday.AddDays(2)) };
				goal.Due = monday.AddDays(4);
				Assert.Equal(TimeSpan.FromHours(8), fullWeek - goal.Duration);
				Assert.Empty(s.Errors);

				// An index past the end of the directory makes OpenDatabase return false and sends
				// exactly one error to the handler.
				Assert.False(s.Db.OpenDatabase(s.Db.DirectoryCount + 1));
				Assert.Single(s.Errors);
			}
		}

		[Fact]
		public void OpenLoadsTheCachesTurnsLateGoalsBehindAndRollsCalendarItemsToToday()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				// ActiveDb is the directory index of the session's open database, used below to
				// reopen it.
				int ix = s.Db.ActiveDb;
				MproGoal late = NewGoal(s, "Late");
				// This goal started three days ago but still has its default status, Not Started,
				// so reopening should turn it Behind.
				late.Start = DateTime.Now.AddDays(-3);
				late.Update();
				MproGoal ahead = NewGoal(s, "Ahead");
				ahead.Start = DateTime.Now.AddDays(3);
				ahead.Update();
				// Marked On Track but due yesterday, so it is also expected to read Behind after
				// the reopen.
				MproGoal overdue = NewGoal(s, "Overdue");
				overdue.Status = (Guid)Query(s, "select guid from MproChoices where text='On Track'").Rows[0][0];
				overdue.Start = DateTime.Now.AddDays(-5);
				overdue.Due = DateTime.Now.AddDays(-1);
				overdue.Update();
				// A calendar item from 9 to 10 yesterday; opening the database is expected to move
				// its start to 9 today.
				MproCalendarItem yesterday = new MproCalendarItem(s.App);
				yesterday.Create();
				yesterday.Start = DateTime.Today.AddDays(-1).AddHours(9);
				yesterday.Due = DateTime.Today.AddDays(-1).AddHours(10);
				yesterday.Update();
				Assert.Equal("Not Started", s.Db.GetChoiceText(late.Status));

				s.Db.CloseDatabase();
				Assert.False(s.Db.IsOpen);
				Assert.Equal(Guid.Empty, s.Db.TodoDoneGuid);
				Assert.True(s.Db.OpenDatabaseByName(DbName(s, ix)));
				Assert.True(s.Db.IsOpen);
				Assert.Equal("Test", s.Db.ActiveDbName);
				Assert.NotEqual(Guid.Empty, s.Db.TodoDoneGuid);
				// Each record is reloaded so the assertions see what the open wrote to the
				// database, not the values held in memory.
				late.Load(late.Id);
				ahead.Load(ahead.Id);
				overdue.Load(overdue.Id);
				yesterday.Load(yesterday.Id);
				Assert.Equal("Behind", s.Db.GetChoiceText(late.Status));
				Assert.Equal("Not Started", s.Db.GetChoiceText(ahead.Status));
				Assert.Equal("Behind", s.Db.GetChoiceText(overdue.Status));
				Assert.Equal(DateTime.Today.AddHours(9), yesterday.Start);

				// Opening by a raw connection string instead of a directory index gives the name
				// REMOTE.
				Assert.True(s.Db.OpenDatabase(s.Db.DirectoryConnection(ix)));
				Assert.Equal("REMOTE", s.Db.ActiveDbName);
				Assert.ThrowsAny<Exception>(() => s.Db.OpenDatabase("server=" + ServerFolder(s) + ";database=NoSuch"));
				// "Test" is the display name, not the dbname, so the lookup by name finds nothing.
				Assert.False(s.Db.OpenDatabaseByName("Test"));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void OlderDatabaseIsUpgradedOnOpenAndANewerOneRaisesTheVersionError()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				int ix = s.Db.ActiveDb;
				string[] tables = { "MproAlerts", "MproAlertUsers", "MproEmails" };
				// Column signatures of the three tables at the current version, kept to compare
				// after the upgrade rebuilds them.
				Dictionary<string, string> v22 = tables.ToDictionary(t => t, t => Columns(s, t));
				// A version 18 database: without the tables and columns that steps 18 to 20 add.
				s.Db.ExecuteQuery("update TelvoNia set version=18; drop table MproAlerts; drop table MproAlertUsers; drop table MproEmails;"
					+ " alter table MproGoals drop column alerts; alter table MproCalcFields drop column field2override;"
					+ " alter table MproCalcFields drop column calcvalue", true);
				// Opening runs each upgrade step from 18 upward; afterwards the stored version is
				// 22 and the rebuilt columns match the recorded ones.
				Assert.True(s.Db.OpenDatabase(ix));
				Assert.Equal(22, (int)Query(s, "select version from TelvoNia").Rows[0][0]);
				foreach (string t in tables)
					Assert.Equal(v22[t], Columns(s, t));
				Assert.Empty(s.Errors);

				List<bool> versionErrors = new List<bool>();
				// A version above the library's makes open raise one error flagged IsDbVersion and
				// leaves the stored version untouched.
				s.App.MproAppExError += (a, e) => versionErrors.Add(e.IsDbVersion);
				s.Db.ExecuteQuery("update TelvoNia set version=99", true);
				s.Db.OpenDatabase(ix);
				Assert.Equal(new[] { true }, versionErrors);
				Assert.Equal(99, (int)Query(s, "select version from TelvoNia").Rows[0][0]);

				// A step that fails (step 19 finds MproAlertUsers there) stops the upgrade: step 20 adds no columns.
				s.Db.ExecuteQuery("update TelvoNia set version=19; alter table MproCalcFields drop column field2override;"
					+ " alter table MproCalcFields drop column calcvalue", true);
				Assert.False(s.Db.OpenDatabase(ix));
				Assert.Equal(19, (int)Query(s, "select version from TelvoNia").Rows[0][0]);
				Assert.DoesNotContain("field2override", Columns(s, "MproCalcFields"));
			}
		}

		/// <summary>
		/// Builds lower-cased name:type pairs, sorts them and joins them, so neither column order
		/// nor case affects the comparison.
		/// </summary>
		static string Columns(TelvoNiaSession s, string table)
		{
			return string.Join(",", Query(s, "select * from " + table).Columns.Cast<DataColumn>()
				.Select(c => c.ColumnName.ToLowerInvariant() + ":" + c.DataType.Name).OrderBy(c => c));
		}

		[Fact]
		public void CreatedDatabaseIsListedUnderItsNameOpensAndHoldsTheDoneChoice()
		{
			using (TelvoNiaSession s = new TelvoNiaSession(false))
			{
				// The returned value is the new entry's directory index, or -1 when creation
				// fails.
				int ix = s.Db.CreateDatabase("My Plan", "Next year");
				DataRow row = s.Db.Directory.Tables["dir"].Rows[ix];
				Assert.Equal("My Plan", row["name"]);
				// The dbname is the display name without its space, followed by eight hex digits.
				Assert.Matches("^MyPlan[0-9a-f]{8}$", (string)row["dbname"]);
				Assert.True(File.Exists(Path.Combine(ServerFolder(s), row["dbname"] + ".db")));
				Assert.True(s.Db.OpenDatabase(ix));
				// A new database is expected to hold a single Done choice under that mproid.
				Assert.Equal(1, Convert.ToInt32(Query(s, "select count(*) from MproChoices where mproid=30070 and text='Done'").Rows[0][0]));
				Assert.NotEqual(Guid.Empty, s.Db.GoalDoneGuid);
				Assert.Empty(s.Errors);

				// Points sqlprefs.xml at a template file that does not exist. After Start reloads
				// the prefs, CreateDatabase must return -1, add no directory entry and report one
				// error.
				string prefs = Path.Combine(s.Folder, "sqlprefs.xml");
				File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("Mpro7Template.sql", "Missing.sql"));
				s.Start();
				Assert.Equal(-1, s.Db.CreateDatabase("No Template", ""));
				Assert.Equal(2, s.Db.DirectoryCount);
				Assert.Single(s.Errors);
			}
		}

		[Fact]
		public void DirectoryEntriesAreAddedWithTheirOwnServerAndRemovedWithOrWithoutTheirDatabase()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				int test = s.Db.ActiveDb;
				string file = Path.Combine(ServerFolder(s), DbName(s, test) + ".db");
				s.Db.CloseDatabase();
				// A copy of the Test database file, under another name in another folder, serves
				// as a database on a second server folder.
				string other = Path.Combine(s.Folder, "other");
				Directory.CreateDirectory(other);
				File.Copy(file, Path.Combine(other, "Elsewhere.db"));

				// The remote entry carries its own server folder and credentials. The local
				// entry's server argument goes unused, so it opens the Test file from the
				// session's server folder.
				s.Db.AddDirectoryEntry("Remote", "", "Elsewhere", other, "sa", "pw", true);
				s.Db.AddDirectoryEntry("Local", "", DbName(s, test), "ignored", "", "", false);
				// The added entries count only after RefreshDirectory, and they take indexes 2 and
				// 3 after the two existing entries.
				s.Db.RefreshDirectory();
				Assert.Equal(4, s.Db.DirectoryCount);
				int remote = s.Db.GetDatabaseIndex("Elsewhere");
				Assert.True(s.Db.IsRemote(remote));
				Assert.Contains("uid=sa;pwd=pw", s.Db.DirectoryConnection(remote));
				Assert.True(s.Db.OpenDatabase(remote));
				Assert.Equal("Remote", s.Db.ActiveDbName);
				Assert.True(s.Db.OpenDatabase(3));
				Assert.Equal("Local", s.Db.ActiveDbName);
				s.Db.CloseDatabase();

				// Removing without the database flag keeps the file; removing with the flag
				// deletes the file as well.
				s.Db.RemoveDirectoryEntry(remote, false);
				Assert.Equal(3, s.Db.DirectoryCount);
				Assert.True(File.Exists(Path.Combine(other, "Elsewhere.db")));
				s.Db.RemoveDirectoryEntry(s.Db.GetDatabaseIndex(DbName(s, test)), true);
				Assert.False(File.Exists(file));
				Assert.Equal(new[] { "Sample", "Local" }, s.Db.Directory.Tables["dir"].Rows.Cast<DataRow>().Select(r => (string)r["name"]));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void DropRemovesTheOpenDatabaseWithItsEntryOrANamedOneByItsFile()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				string open = DbName(s, s.Db.ActiveDb);
				int otherIx = s.Db.CreateDatabase("Other", "");
				string other = DbName(s, otherIx);
				// With no argument, the open database is closed, its file deleted and its entry
				// removed, which leaves two entries: Sample and Other.
				s.Db.DropDatabase();
				Assert.False(s.Db.IsOpen);
				Assert.False(File.Exists(Path.Combine(ServerFolder(s), open + ".db")));
				Assert.Equal(-1, s.Db.GetDatabaseIndex(open));
				Assert.Equal(2, s.Db.DirectoryCount);

				// Given a dbname, the named database's file is removed.
				s.Db.DropDatabase(other);
				Assert.False(File.Exists(Path.Combine(ServerFolder(s), other + ".db")));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void ClearBringsTheOpenDatabaseBackToTheTemplateWithTheDoneChoice()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				// The number of live goals in the freshly opened database, kept to compare after
				// clearing.
				object goals = Query(s, "select count(*) from MproGoals where deleted=0").Rows[0][0];
				NewGoal(s, "Gone soon");
				NewGoal(s, "Gone too");
				// Clearing keeps the database open and brings back the template's goals, plus one
				// Done choice in that list.
				s.Db.ClearDatabase();
				Assert.True(s.Db.IsOpen);
				Assert.Equal(goals, Query(s, "select count(*) from MproGoals where deleted=0").Rows[0][0]);
				Assert.Equal(1, Convert.ToInt32(Query(s, "select count(*) from MproChoices where text='Done' and list='cf53a457-8d7e-412d-a6eb-13e4c0a64aeb'").Rows[0][0]));
				Assert.NotEqual(Guid.Empty, s.Db.GoalDoneGuid);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void RestoringABackupGivesTheOldTitleBackAndAMissingBackupFileReachesTheCaller()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				int ix = s.Db.ActiveDb;
				MproGoal goal = NewGoal(s, "Before");
				NewGoal(s, "Kept");
				string bak = Path.Combine(s.Folder, "a.bak");
				// The backup is taken while both goals exist and the first one is titled Before.
				s.Db.CreateSQLBackup(bak);
				Assert.True(new FileInfo(bak).Length > 0);
				goal.Title = "After";
				goal.Update();

				// A missing backup file throws to the caller, and afterwards the audit, rollup and
				// database event switches are all on.
				Assert.ThrowsAny<Exception>(() => s.Db.RestoreSQLBackup(Path.Combine(s.Folder, "missing.bak")));
				Assert.True(s.App.EnableAudit && s.App.EnableRollup && s.App.EnableDatabaseEvents);
				s.Db.RestoreSQLBackup(bak);
				// The database is reopened before reading. The goal then shows its title from the
				// backup, and the table holds just the two goals.
				Assert.True(s.Db.OpenDatabase(ix));
				goal.Load(goal.Id);
				Assert.Equal("Before", goal.Title);
				Assert.Equal(2, Convert.ToInt32(Query(s, "select count(*) from MproGoals").Rows[0][0]));
				Assert.Empty(s.Errors);
			}
		}

		// A host program whose config file holds the app settings RestoreSQLBackupEx reads; it runs in an
		// application domain of its own with that file as its configuration.
		public class ConfiguredHost : MarshalByRefObject
		{
			/// <summary>
			/// Runs inside the host domain, so its TelvoNia reads appSettings from that domain's
			/// config file. Errors raised there are collected and returned joined by newlines, or
			/// as an empty string when there are none.
			/// </summary>
			public string RestoreSQLBackupEx(string prefsFolder, string dbname, string path, string owner)
			{
				List<string> errors = new List<string>();
				TelvoNia.TelvoNia db = new TelvoNia.TelvoNia(false, prefsFolder);
				db.MproAppEx.MproAppExError += (a, e) => errors.Add(e.IsException ? e.Ex.ToString() : e.Error);
				// The application object is given its database before anything is opened.
				db.MproAppEx.Database = db;
				db.OpenDatabaseByName(dbname);
				db.RestoreSQLBackupEx(path, owner);
				return string.Join("\n", errors);
			}
		}

		[Fact]
		public void RestoreSQLBackupExRestoresThroughTheAdminConnectionOfTheHostsConfig()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				int ix = s.Db.ActiveDb;
				MproGoal goal = NewGoal(s, "Before");
				string bak = Path.Combine(s.Folder, "a.bak");
				s.Db.CreateSQLBackup(bak);
				goal.Title = "After";
				goal.Update();
				// The database is closed in this domain before the host restores over it.
				s.Db.CloseDatabase();

				string config = Path.Combine(s.Folder, "host.config");
				// The admin connection, the data path and the log path all point at the session's
				// server folder.
				File.WriteAllText(config, "<configuration><appSettings>"
					+ "<add key=\"SqlAdminConnection\" value=\"server=" + ServerFolder(s) + ";database=master;uid=sa;pwd=admin\"/>"
					+ "<add key=\"SqlDataPath\" value=\"" + ServerFolder(s) + "\"/><add key=\"SqlLogPath\" value=\"" + ServerFolder(s) + "\"/>"
					+ "</appSettings></configuration>");
				AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config };
				AppDomain host = AppDomain.CreateDomain("host", null, setup);
				try
				{
					// The host is created in the other domain and called through a proxy, since
					// the class derives from MarshalByRefObject.
					ConfiguredHost h = (ConfiguredHost)host.CreateInstanceAndUnwrap(typeof(ConfiguredHost).Assembly.FullName, typeof(ConfiguredHost).FullName);
					Assert.Equal("", h.RestoreSQLBackupEx(s.Folder, DbName(s, ix), bak, "sa"));
				}
				finally
				{
					// Unloading in finally removes the host domain even when the call or the
					// assertion throws.
					AppDomain.Unload(host);
				}
				Assert.True(s.Db.OpenDatabase(ix));
				goal.Load(goal.Id);
				Assert.Equal("Before", goal.Title);
				Assert.Empty(s.Errors);
			}
		}
	}
}
