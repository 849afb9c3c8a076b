using System;
using System.Data;
using System.IO;
using System.Linq;
using TelvoNia;
using Xunit;

namespace BackEnd.Tests
{
	public class TelvoNiaStartTests
	{
		[Fact]
		public void FirstStartCreatesTheDirectoryWithItsSampleAndALaterStartReusesIt()
		{
			using (TelvoNiaSession s = new TelvoNiaSession(false))
			{
				Assert.True(s.Db.ConnectionOK, s.Db.LastError);
				DataRow sample = Assert.Single(s.Db.Directory.Tables["dir"].Rows.Cast<DataRow>());
				Assert.Equal("Sample", sample["name"]);
				Assert.True(File.Exists(Path.Combine(s.Folder, "server", sample["dbname"] + ".db")));

				// Start builds a new TelvoNia over the same Folder, so the directory and sample
				// database file from the first start are already on disk.
				s.Start();
				Assert.True(s.Db.ConnectionOK);
				Assert.Equal(1, s.Db.DirectoryCount);
				Assert.Equal(sample["dbname"], s.Db.Directory.Tables["dir"].Rows[0]["dbname"]);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void CreatedDatabaseIsListedOpensAndHoldsWhatTheItemClassesWrite()
		{
			using (TelvoNiaSession s = new TelvoNiaSession(false))
			{
				int ix = s.Db.CreateDatabase("Plan A", "");
				Assert.Equal("Plan A", s.Db.Directory.Tables["dir"].Rows[ix]["name"]);
				Assert.True(s.Db.OpenDatabase(ix));
				Assert.Equal("Plan A", s.Db.ActiveDbName);

				MproGoal goal = new MproGoal(s.App);
				goal.Create();
				goal.Title = "Launch";
				goal.Update();
				MproTodo todo = new MproTodo(s.App);
				todo.Create();
				todo.Title = "Write brief";
				todo.SetVal("goal", goal.Id);

				s.Db.CloseDatabase();
				// Closing and then reopening by the stored dbname makes the loads below read what
				// was written before closing.
				Assert.True(s.Db.OpenDatabaseByName((string)s.Db.Directory.Tables["dir"].Rows[ix]["dbname"]));
				MproGoal stored = new MproGoal(s.App);
				stored.Load(goal.Id);
				Assert.Equal("Launch", stored.Title);
				Assert.Equal(1, stored.Todos);
				MproTodo storedTodo = new MproTodo(s.App);
				storedTodo.Load(todo.Id);
				Assert.Equal(goal.Id, storedTodo.Goal);
				Assert.Empty(s.Errors);
			}
		}
	}
}
