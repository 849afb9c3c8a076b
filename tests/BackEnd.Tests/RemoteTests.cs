/*
 * Starts a service process through RemoteService, opens library clients against it, runs a job
 * through each client and compares the result with what the SQL-mode session r.Sql reads from the
 * same database. Open sets the build number and checks that the open succeeds. Make creates each
 * test item with Create, a setter and Update. Guids reduces a result set to its sorted guid
 * column, so the two modes' rows compare without regard to order. ServerSideTests calls the
 * server's "Ex" methods directly through RemoteService.Server, with no service process. Every test
 * ends by asserting that the error lists filled by the subscribed error events are empty.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Threading;
using TelvoNia;
using Xunit;

namespace BackEnd.Tests
{
	// The remote mode: the library's start with Mpro7Smart.XML enabled, against the web service's stand-in serving a
	// database made through the library; each job's result compared with what SQL mode gives on the same database.
	public class RemoteTests
	{
		static RemoteClient Open(RemoteService r)
		{
			// BuildNumber is static and is set before every open: the service process logs it on
			// the session line, and it is checked against the service's minbuild.
			MproAppEx_.BuildNumber = 7;
			RemoteClient c = r.Client();
			// On failure the message joins the client's errors with the service log, so the reason
			// shows from either side.
			Assert.True(c.Db.OpenDatabase(0), string.Join("\n", c.Errors.Concat(r.ServiceLog)));
			return c;
		}

		/// <summary>
		/// Activator calls a constructor taking the app, so T needs one. Create comes before the
		/// setter and Update after it, so the set values are written in one update and the returned
		/// item is already stored.
		/// </summary>
		internal static T Make<T>(MproAppEx_ app, Action<T> set) where T : MproItem
		{
			T item = (T)Activator.CreateInstance(typeof(T), app);
			item.Create();
			set(item);
			item.Update();
			return item;
		}

		static Guid[] Guids(DataSet ds)
		{
			// The cast fails on a row whose guid is DBNull. Sorting makes the remote and SQL-mode
			// arrays equal whenever they hold the same rows, in any order.
			return ds.Tables[0].Rows.Cast<DataRow>().Select(row => (Guid)row["guid"]).OrderBy(g => g).ToArray();
		}

		[Fact]
		public void OpenCreatesTheRemoteSessionLoadsTheCachesAndCloseDestroysIt()
		{
			using (RemoteService r = new RemoteService())
			{
				RemoteClient c = Open(r);
				Assert.True(c.Db.UseMpro7Net);
				Assert.Equal("MPro7Net", c.Db.ActiveDbName);
				// The session line shows that the open reached the service with the build set in
				// Open and with a machine name.
				Assert.Contains(r.ServiceLog, l => l.StartsWith("session ") && l.EndsWith(" build 7") && l.Contains(" machine "));
				Assert.NotEqual(Guid.Empty, c.Db.GoalDoneGuid);
				// Guids and user values loaded into the caches at open must equal those the
				// SQL-mode session loads from the same database.
				Assert.Equal(r.Sql.Db.GoalDoneGuid, c.Db.GoalDoneGuid);
				Assert.Equal(r.Sql.Db.GetListGuid(30), c.Db.GetListGuid(30));
				Assert.Equal(r.Sql.Db.SystemAllUser, c.Db.SystemAllUser);
				Assert.Empty(c.Errors);

				c.Db.CloseDatabase();
				// Once CloseDatabase has run, polling fails with "No session", which shows that
				// the close ended the server session.
				Assert.Contains("No session", Assert.ThrowsAny<Exception>(() => c.Db.PollMpro7Net()).Message);
			}
		}

		[Fact]
		public void AServiceDemandingANewerBuildFailsTheOpenWithBuildError()
		{
			// The service demands build 8 while Open's build number is 7, so the open must fail on
			// the build check alone, with exactly one error.
			using (RemoteService r = new RemoteService(8))
			{
				MproAppEx_.BuildNumber = 7;
				RemoteClient c = r.Client();
				Assert.False(c.Db.OpenDatabase(0));
				Assert.True(c.Db.BuildError);
				Assert.Contains("You must have build 8 or later", Assert.Single(c.Errors));
			}
		}

		[Fact]
		public void PollRaisesTheServiceMessageAndTheSyncNotificationOfAnotherSessionsChange()
		{
			using (RemoteService r = new RemoteService())
			{
				RemoteClient a = Open(r);
				RemoteClient b = Open(r);
				// A first poll with nothing pending must raise neither a message nor a sync
				// notification.
				b.Db.PollMpro7Net();
				Assert.Empty(b.Messages);
				Assert.Empty(b.SyncNotifications);

				// The line goes to the service's standard input and is read there asynchronously,
				// so the loop below polls up to 100 times at 50 ms intervals, about 5 s, until the
				// message arrives.
				r.Say("shutdown Maintenance|The server stops at noon");
				for (int i = 0; i < 100 && b.Messages.Count == 0; i++)
				{
					Thread.Sleep(50);
					b.Db.PollMpro7Net();
				}
				// Messages are recorded as caption|text|IsShutDown. The last part is True because
				// the operator line began with "shutdown".
				Assert.Equal("Maintenance|The server stops at noon|True", Assert.Single(b.Messages));

				// Both changes come from client a, and b polls after each one. A new item gives
				// ConfigSynced false and a configuration write gives true, hence the order false,
				// true. Client a is never notified of its own changes.
				MproGoal goal = new MproGoal(a.App);
				goal.Create();
				b.Db.PollMpro7Net();
				a.Db.PutConfig("layout", "*", "*", "<layout/>");
				b.Db.PollMpro7Net();
				Assert.Equal(new[] { false, true }, b.SyncNotifications);
				Assert.Empty(a.SyncNotifications);
				Assert.Empty(a.Errors.Concat(b.Errors));
			}
		}

		[Fact]
		public void GoalsCreatedUpdatedMovedAndListedRemotelyAreTheSqlModesGoals()
		{
			using (RemoteService r = new RemoteService())
			{
				RemoteClient c = Open(r);
				// A fixed Due value lets the SQL-mode read below compare it exactly.
				Func<MproAppEx_, string, MproGoal> make = (app, title) => Make<MproGoal>(app, g => { g.Title = title; g.Due = new DateTime(2030, 5, 1); });
				MproGoal g1 = make(c.App, "G1");
				MproGoal g2 = make(c.App, "G2");
				// g2 is demoted under g1, and sqlGoal is demoted under it further down, so g1 ends
				// up as the only top-level goal.
				g2.Demote(g1.Id);
				MproGoal sqlGoal = make(r.Sql.App, "S1");

				MproGoal stored = new MproGoal(r.Sql.App);
				stored.Load(g1.Id);
				Assert.Equal("G1", stored.Title);
				Assert.Equal(new DateTime(2030, 5, 1), stored.Due);
				// Audit rows are reduced to sorted "type col" strings, so a goal written remotely
				// can be compared with one written in SQL mode.
				Func<Guid, string[]> audit = g => r.Sql.Db.GetItemAudit(g).Tables[0].Rows.Cast<DataRow>()
					.Select(row => row["type"] + " " + row["col"]).OrderBy(t => t).ToArray();
				Assert.Contains("Update title", audit(g1.Id));
				Assert.Equal(audit(sqlGoal.Id), audit(g1.Id));
				sqlGoal.Demote(g1.Id);
				Assert.Equal(new[] { g1.Id }, Guids(c.Db.GetTopLevelGoals(false, false)));
				Assert.Equal(Guids(r.Sql.Db.GetTopLevelGoals(false, false)), Guids(c.Db.GetTopLevelGoals(false, false)));
				Assert.Equal(Guids(r.Sql.Db.GetSubGoals(g1.Id, false, false)), Guids(c.Db.GetSubGoals(g1.Id, false, false)));
				Assert.Contains(g2.Id, Guids(c.Db.GetSubGoals(g1.Id, false, false)));
				Assert.Empty(c.Errors);
			}
		}

		[Fact]
		public void ProgressAndToDosAddedRemotelyReachTheirGoalAsInSqlMode()
		{
			using (RemoteService r = new RemoteService())
			{
				RemoteClient c = Open(r);
				Func<MproAppEx_, MproGoal> job = app =>
				{
					MproGoal goal = Make<MproGoal>(app, g => g.Title = "Launch");
					Make<MproProgress>(app, p => { p.Goal = goal.Id; p.UserNum5 = 50; });
					Make<MproTodo>(app, t => t.Title = "Write brief").SetVal("goal", goal.Id);
					goal.Load(goal.Id);
					return goal;
				};
				MproGoal remote = job(c.App);
				MproGoal sql = job(r.Sql.App);

				Assert.Equal(1, remote.Todos);
				Assert.Equal(new[] { sql.Todos, sql.Progs }, new[] { remote.Todos, remote.Progs });
				Assert.Equal(sql.PercentComplete, remote.PercentComplete);
				Assert.Single(c.Db.GetRelatedProgress(remote.Id).Tables[0].Rows);
				Assert.Equal(Guids(r.Sql.Db.GetRelatedTodos(remote.Id, false)), Guids(c.Db.GetRelatedTodos(remote.Id, false)));
				Assert.Empty(c.Errors);
			}
		}

		[Fact]
		public void PeopleAndConfigurationWrittenRemotelyReadTheSameInSqlMode()
		{
			using (RemoteService r = new RemoteService())
			{
				RemoteClient c = Open(r);
				// A person written remotely must be found by initials through both modes, and a
				// configuration row written remotely must read back unchanged in SQL mode.
				MproResource person = Make<MproResource>(c.App, p => p.Initials = "AB");
				c.Db.PutConfig("goalfields", "*", "*", "<fields/>");

				Assert.Equal(person.Id, c.Db.GetResourceGuidFromInitials("AB"));
				Assert.Equal(person.Id, r.Sql.Db.GetResourceGuidFromInitials("AB"));
				Assert.Equal("<fields/>", r.Sql.Db.GetConfig("goalfields", "*", "*"));
				Assert.Empty(c.Errors);
			}
		}

		[Fact]
		public void SearchAndAuditReadRemotelyGiveTheSqlModesRows()
		{
			using (RemoteService r = new RemoteService())
			{
				RemoteClient c = Open(r);
				foreach (string title in new[] { "Budget 2024", "Hiring" })
					Make<MproGoal>(c.App, g => g.Title = title);
				MproTodo todo = Make<MproTodo>(c.App, t => t.Title = "Call X");
				Guid login = Guid.NewGuid();
				c.App.LoginUser = login;
				c.App.ActiveUser = Guid.NewGuid();
				todo.Title = "Call Y";
				todo.Update();

				// Both apps get the same access type, so the two searches compare rows read under
				// the same access type.
				c.App.LoginAccessType = MproUserAccessType.EnterpriseManager;
				r.Sql.App.LoginAccessType = MproUserAccessType.EnterpriseManager;
				Func<TelvoNia.TelvoNia, DataSet> search = db => db.SearchAllGoals(new ArrayList { "title" }, new[] { "budget" },
					MproKeywordOption.Any, true, false, Guid.Empty, Guid.Empty, db.SystemAllUser, db.SystemAllGroup, false);
				Assert.Equal(new[] { "Budget 2024" }, search(c.Db).Tables[0].Rows.Cast<DataRow>().Select(row => (string)row["title"]));
				Assert.Equal(Guids(search(r.Sql.Db)), Guids(search(c.Db)));
				DataSet audit = c.Db.GetFieldAudit(MproDataType.Todo, todo.Id, "title");
				// Field audit lists the newest value first: the update to "Call Y" comes before
				// the original "Call X".
				Assert.Equal(new[] { "Call Y", "Call X" }, audit.Tables[0].Rows.Cast<DataRow>().Select(row => (string)row["data"]));
				Assert.Equal(login, audit.Tables[0].Rows[0]["userid"]);
				Func<TelvoNia.TelvoNia, int[]> ids = db => db.GetItemAudit(todo.Id).Tables[0].Rows.Cast<DataRow>().Select(row => (int)row["id"]).ToArray();
				// The item audit's row ids must match across modes in the same order, not just as
				// sets.
				Assert.Equal(ids(r.Sql.Db), ids(c.Db));
				Assert.Empty(c.Errors);
			}
		}

		[Fact]
		public void AGoalTreeCachedToTwoLevelsRemotelyGivesTheSqlModesSubGoalsAndExpandedGoals()
		{
			using (RemoteService r = new RemoteService())
			{
				RemoteClient c = Open(r);
				Func<string, Guid, MproGoal> make = (title, parent) =>
				{
					MproGoal goal = Make<MproGoal>(c.App, g => g.Title = title);
					if (parent != Guid.Empty)
						goal.Demote(parent);
					return goal;
				};
				// The tree is P with children A and B, and A with child A1. The cache call asks
				// for two levels below P.
				MproGoal p = make("P", Guid.Empty), a = make("A", p.Id), b = make("B", p.Id), a1 = make("A1", a.Id);
				foreach (TelvoNia.TelvoNia db in new[] { c.Db, r.Sql.Db })
				{
					db.MproAppEx.ActiveUser = db.SystemAllUser;
					db.MproAppEx.ActiveGroup = db.SystemAllGroup;
					ArrayList parents = new ArrayList { p.Id };
					db.CacheSubGoalsToLevelEx(ref parents, false, null, null, Guid.Empty, "2", true, Guid.Empty, "guid,parent,idx,subs,title");
					Assert.Equal(new[] { a.Id, b.Id }.OrderBy(g => g), Guids(db.GetCachedSubGoals(p.Id)));
					Assert.Equal(new[] { a1.Id }, Guids(db.GetCachedSubGoals(a.Id)));
					// After the call the ref list holds P and then A: B and A1 are not added, and
					// both have no sub goals.
					Assert.Equal(new[] { p.Id, a.Id }, parents.Cast<Guid>());
				}
				Assert.Empty(c.Errors);
			}
		}

		[Fact]
		public void ARecipientListReadRemotelyKeepsTheUsersToDosAsInSqlMode()
		{
			using (RemoteService r = new RemoteService())
			{
				RemoteClient c = Open(r);
				Guid ann = Guid.NewGuid();
				// The Who field holds a guid string. GetTodoList keeps only the listed ids whose
				// Who contains the given user, so "Other" drops out.
				MproTodo mine = Make<MproTodo>(c.App, t => { t.Title = "Mine"; t.Who = ann.ToString(); });
				MproTodo other = Make<MproTodo>(c.App, t => { t.Title = "Other"; t.Who = Guid.NewGuid().ToString(); });
				ArrayList ids = new ArrayList { mine.Id, other.Id };
				Assert.Equal(new[] { mine.Id }, Guids(c.Db.GetTodoList(ann, ids, false)));
				Assert.Equal(Guids(r.Sql.Db.GetTodoList(ann, ids, false)), Guids(c.Db.GetTodoList(ann, ids, false)));
				Assert.Empty(c.Errors);
			}
		}

		[Fact]
		public void SyncIdsKeptRemotelyAreFoundInSqlMode()
		{
			using (RemoteService r = new RemoteService())
			{
				RemoteClient c = Open(r);
				MproTodo todo = Make<MproTodo>(c.App, t => t.Title = "Call X");
				Guid user = c.Db.SystemAllUser;
				c.Db.UpdateSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, todo.Id, "GW123");

				Assert.Equal(todo.Id, c.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, "GW123"));
				Assert.Equal(todo.Id, r.Sql.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, "GW123"));
				Assert.Equal(r.Sql.Db.GetAllGuids(MproDataType.Todo, user).Cast<object>(), c.Db.GetAllGuids(MproDataType.Todo, user).Cast<object>());
				Assert.Empty(c.Errors);
			}
		}
	}

	// The server side of the web service: the flat "Ex" methods the stand-in calls, each on its own through
	// new TelvoNia(true) + OpenDatabase(connection string) on a database made through the library (no service).
	public class ServerSideTests
	{
		/// <summary>
		/// The Ex methods take a list of values and a list of FieldInfo, paired by position.
		/// </summary>
		static FieldInfo Field(FieldInfo.FieldDataType type, string name)
		{
			return new FieldInfo(type, name);
		}

		[Fact]
		public void LoadItemExReadsTheRowOfTheGivenTypeAndGuid()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal goal = RemoteTests.Make<MproGoal>(s.App, g => g.Title = "G");
				TelvoNia.TelvoNia server = RemoteService.Server(s);
				Assert.Equal("G", server.LoadItemEx(MproDataType.Goal, goal.Id).Tables[0].Rows[0]["title"]);
				Assert.Empty(server.LoadItemEx(MproDataType.Todo, goal.Id).Tables[0].Rows);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void InsertItemExWritesTheRowUnderTheGivenGuidWithItsInsertAudit()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				TelvoNia.TelvoNia server = RemoteService.Server(s);
				Guid id = Guid.NewGuid();
				// The row is stored under the guid the caller passes, and the call returns it
				// together with a first audit row of type Insert.
				Assert.Equal(id, server.InsertItemEx(new MproTodo(server.MproAppEx), id).Tables[0].Rows[0]["guid"]);
				Assert.True(s.Db.Exists(MproDataType.Todo, id));
				Assert.Equal("Insert", s.Db.GetItemAudit(id).Tables[0].Rows[0]["type"].ToString());
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void UpdateItemExWritesTheValuesWithAnAuditRowPerField()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproTodo todo = RemoteTests.Make<MproTodo>(s.App, t => t.Title = "Old");
				// "New" goes to title and 3m to commonnum1, by position. Each of the two fields
				// then has its own audit row.
				RemoteService.Server(s).UpdateItemEx(MproDataType.Todo, new ArrayList { "New", 3m },
					new ArrayList { Field(FieldInfo.FieldDataType.String, "title"), Field(FieldInfo.FieldDataType.Decimal, "commonnum1") }, todo.Id);
				MproTodo stored = new MproTodo(s.App);
				stored.Load(todo.Id);
				Assert.Equal("New", stored.Title);
				Assert.Equal(3m, stored.CommonNum1);
				Assert.Equal("New", s.Db.GetFieldAudit(MproDataType.Todo, todo.Id, "title").Tables[0].Rows[0]["data"]);
				Assert.Single(s.Db.GetFieldAudit(MproDataType.Todo, todo.Id, "commonnum1").Tables[0].Rows);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void UpdateGoalExWritesTheGoalWithItsAudit()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal goal = RemoteTests.Make<MproGoal>(s.App, g => g.Title = "G1");
				RemoteService.Server(s).UpdateGoalEx(new ArrayList { "G2" }, new ArrayList { Field(FieldInfo.FieldDataType.String, "title") }, goal.Id);
				MproGoal stored = new MproGoal(s.App);
				stored.Load(goal.Id);
				Assert.Equal("G2", stored.Title);
				Assert.Equal("G2", s.Db.GetFieldAudit(MproDataType.Goal, goal.Id, "title").Tables[0].Rows[0]["data"]);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void UpdateProgressExSetsTheValuesThroughTheProgressItemAndRollsThemIntoItsGoal()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal goal = RemoteTests.Make<MproGoal>(s.App, g => g.Title = "G");
				MproProgress prog = RemoteTests.Make<MproProgress>(s.App, p => p.Comment = "First");
				// The progress is made with no goal, and the Ex call sets its goal and usernum5 to
				// 50. The goal must then count one progress item and show 50 percent, so the
				// values are rolled into the goal as well as stored.
				RemoteService.Server(s).UpdateProgressEx(new ArrayList { goal.Id, 50m },
					new ArrayList { Field(FieldInfo.FieldDataType.GUID, "goal"), Field(FieldInfo.FieldDataType.Decimal, "usernum5") }, prog.Id);
				prog.Load(prog.Id);
				goal.Load(goal.Id);
				Assert.Equal(new object[] { goal.Id, 50m }, new object[] { prog.Goal, prog.UserNum5 });
				Assert.Equal(new object[] { 1, 50m }, new object[] { goal.Progs, goal.PercentComplete });
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void UpdateTimeCardExMovingACardRefreshesTheHoursOfTheOldAndTheNewGoal()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal a = RemoteTests.Make<MproGoal>(s.App, g => g.Title = "A");
				MproGoal b = RemoteTests.Make<MproGoal>(s.App, g => g.Title = "B");
				MproTimeCard card = RemoteTests.Make<MproTimeCard>(s.App, t => { t.Goal = a.Id; t.Hours = 2.5m; });
				// The card's 2.5 hours move from A to B: A drops to 0 and B rises to 2.5, so both
				// goals are recomputed.
				RemoteService.Server(s).UpdateTimeCardEx(new ArrayList { b.Id }, new ArrayList { Field(FieldInfo.FieldDataType.GUID, "goal") }, card.Id);
				a.Load(a.Id);
				b.Load(b.Id);
				Assert.Equal(0m, a.HoursActual);
				Assert.Equal(2.5m, b.HoursActual);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void AuditListExWritesOneUpdateRowPerField()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproTodo todo = RemoteTests.Make<MproTodo>(s.App, t => t.Title = "T");
				// The argument order here is fields, values, guid, data type, unlike the
				// values-first order of the update methods.
				RemoteService.Server(s).AuditListEx(new ArrayList { Field(FieldInfo.FieldDataType.String, "title"), Field(FieldInfo.FieldDataType.Decimal, "commonnum1") },
					new ArrayList { "Noted", 4m }, todo.Id, MproDataType.Todo);
				Assert.Equal("Noted", s.Db.GetFieldAudit(MproDataType.Todo, todo.Id, "title").Tables[0].Rows[0]["data"]);
				Assert.Equal("Update", s.Db.GetFieldAudit(MproDataType.Todo, todo.Id, "commonnum1").Tables[0].Rows[0]["type"].ToString());
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void LoadFiltersExListsTheFilters()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproFilter filter = RemoteTests.Make<MproFilter>(s.App, f => f.Title = "Mine");
				DataSet ds = RemoteService.Server(s).LoadFiltersEx();
				Assert.Contains(ds.Tables["filter"].Rows.Cast<DataRow>(), row => (Guid)row["guid"] == filter.Id && (string)row["title"] == "Mine");
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void SetGoalParentExMovesTheGoalAndReturnsItsRow()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal a = RemoteTests.Make<MproGoal>(s.App, g => g.Title = "A");
				MproGoal b = RemoteTests.Make<MproGoal>(s.App, g => g.Title = "B");
				TelvoNia.TelvoNia server = RemoteService.Server(s);
				MproGoal moved = new MproGoal(server.MproAppEx);
				moved.Load(b.Id);
				// The position argument is 0. The returned row already carries the new parent, and
				// SQL mode then lists B under A.
				Assert.Equal(a.Id, server.SetGoalParentEx(moved, a.Id, 0).Tables[0].Rows[0]["parent"]);
				Assert.Equal(b.Id, s.Db.GetSubGoals(a.Id, false, false).Tables[0].Rows[0]["guid"]);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void GetReportsExListsTheReportsOfADataType()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproReport report = RemoteTests.Make<MproReport>(s.App, rp => { rp.Title = "Status"; rp.ReportDataType = MproDataType.Todo; });
				TelvoNia.TelvoNia server = RemoteService.Server(s);
				Assert.Equal(new object[] { report.Id }, server.GetReportsEx(MproDataType.Todo).Tables["rep"].Rows.Cast<DataRow>().Select(row => row["guid"]));
				Assert.DoesNotContain(server.GetReportsEx(MproDataType.Goal).Tables["rep"].Rows.Cast<DataRow>(), row => (Guid)row["guid"] == report.Id);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void GetBinaryConfigExReadsTheBinaryDataOfAConfigRow()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				TelvoNia.TelvoNia server = RemoteService.Server(s);
				// With no configuration row the call gives null. The text 'AB' inserted directly
				// then comes back as the bytes 65 and 66.
				Assert.Null(server.GetBinaryConfigEx("goaldetails", "*", "*"));
				s.Db.ExecuteQuery("insert into MproConfig (type,userid,groupid,bdata) values ('goaldetails','*','*','AB')", true);
				Assert.Equal(new byte[] { 65, 66 }, server.GetBinaryConfigEx("goaldetails", "*", "*"));
				Assert.Empty(s.Errors);
			}
		}
	}
}
