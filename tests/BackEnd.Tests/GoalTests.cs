/*
 * Drives the goal side of the TelvoNia library end to end through a live session and asserts on
 * the stored rows, audit records, raised events and query results. The Goal, Person, Row and
 * Titles helpers build records and read rows back the way the program does. Each test opens its
 * own session inside a using block and ends by asserting that the session logged no errors. One
 * test uses Restarted so that it can subscribe to item events before opening a fresh database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using TelvoNia;
using Xunit;

namespace BackEnd.Tests
{
	// The goal jobs, run through the library as its caller does.
	public class GoalTests
	{
		/// <summary>
		/// Score bands shared by the scoring tests: red below 50, yellow from 50 and green from 80.
		/// A score of 55 therefore lands in yellow.
		/// </summary>
		const string Bands = "<red operator=\"LT\" expression=\"50\"/><yellow operator=\"GE\" expression=\"50\"/><green operator=\"GE\" expression=\"80\"/>";

		// A goal as the program makes one: created, titled, placed last under its parent.
		static MproGoal Goal(TelvoNiaSession s, string title, string who = null, Guid parent = default(Guid))
		{
			// Index takes the next free top-level index before Update stores the goal, and only
			// then does SetParent move it under a parent.
			MproGoal g = new MproGoal(s.App);
			g.Create();
			g.Title = title;
			g.Index = s.Db.GetNextGoalIndex(Guid.Empty);
			if (who != null)
				g.Who = who;
			g.Update();
			if (parent != Guid.Empty)
				g.SetParent(parent, -1);
			return g;
		}

		/// <summary>
		/// A resource with only a first name. A meeting flag of true makes it a meeting that goals
		/// can list on an agenda.
		/// </summary>
		static MproResource Person(TelvoNiaSession s, string name, bool meeting = false)
		{
			MproResource r = new MproResource(s.App);
			r.Create();
			r.FirstName = name;
			r.Meeting = meeting;
			r.Update();
			return r;
		}

		/// <summary>
		/// The goal's stored row, taken as the first row of the first table that LoadItemEx
		/// returns.
		/// </summary>
		static DataRow Row(TelvoNiaSession s, Guid goal)
		{
			return s.Db.LoadItemEx(MproDataType.Goal, goal).Tables[0].Rows[0];
		}

		/// <summary>
		/// Titles are joined by single spaces, in query order unless sorted is set. An empty result
		/// gives "", which several asserts rely on.
		/// </summary>
		static string Titles(DataSet ds, bool sorted = false)
		{
			IEnumerable<string> titles = ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["title"]);
			return string.Join(" ", sorted ? titles.OrderBy(t => t) : titles);
		}

		// A later start of the library (events stay off after the first start imports its reports),
		// with a database of its own.
		static TelvoNiaSession Restarted(List<string> events)
		{
			TelvoNiaSession s = new TelvoNiaSession(false);
			s.Start();
			// Each event is recorded as a string such as "Updated Goal <id>", which the tests
			// compare or search for directly.
			s.Db.MproItemUpdated += (db, e) => events.Add("Updated " + e.Update.DataType + " " + e.Update.Id);
			s.Db.MproItemDeleted += (db, e) => events.Add("Deleted " + e.Update.DataType + " " + e.Update.Id);
			s.Db.OpenDatabase(s.Db.CreateDatabase("Goals", ""));
			return s;
		}

		[Fact]
		public void CreatedGoalIsUpdatedAuditedLoadedFoundAndCloned()
		{
			List<string> events = new List<string>();
			using (TelvoNiaSession s = Restarted(events))
			{
				MproGoal g = new MproGoal(s.App);
				g.Create();
				// A freshly created goal has no timestamp until its first Update writes it.
				Assert.Equal(DBNull.Value, Row(s, g.Id)["timestamp"]);
				g.Title = "G1";
				g.Due = new DateTime(2026, 3, 2);
				// The changed fields are taken before Update, because the audit assert expects one
				// Update row for each of them after the single Insert row.
				string[] changed = g.Changed.Cast<FieldInfo>().Select(f => f.FieldName).ToArray();
				g.Update();

				DataRow row = Row(s, g.Id);
				Assert.Equal("G1", row["title"]);
				Assert.Equal(MproAppEx_.ToUniversalTime(new DateTime(2026, 3, 2)), row["due"]);
				long stamp = (long)row["timestamp"];
				Assert.Contains("Updated Goal " + g.Id, events);
				DataTable audit = s.Db.ExecuteQuery("select type,col from MproAudit where recordid='" + g.Id + "' order by id", false).Tables[0];
				Assert.Equal(new[] { "Insert " }.Concat(changed.Select(c => "Update " + c)),
					audit.Rows.Cast<DataRow>().Select(r => r["type"] + " " + r["col"]));
				Assert.Contains("title", changed);
				Assert.Contains("due", changed);

				MproGoal loaded = new MproGoal(s.App);
				loaded.Load(g.Id);
				Assert.Equal("G1", loaded.Title);
				loaded.Title = "G1 renamed";
				loaded.Update();
				// Saving through a second loaded instance must raise the stored timestamp above
				// the first save's value.
				Assert.True((long)Row(s, g.Id)["timestamp"] > stamp);
				Assert.Equal(g.Id, s.Db.FindGoal("title", "G1 renamed", FieldInfo.FieldDataType.String));

				// The index is read before cloning because the clone is expected to take exactly
				// this next top-level index.
				int next = s.Db.GetNextGoalIndex(Guid.Empty);
				MproGoal copy = loaded.Clone();
				Assert.NotEqual(g.Id, copy.Id);
				Assert.Equal("G1 renamed", Row(s, copy.Id)["title"]);
				Assert.Equal(next, Row(s, copy.Id)["idx"]);
				Assert.Equal(row["due"], Row(s, copy.Id)["due"]);
				Assert.Equal("G1 renamed", s.Db.GetGoalTitle(copy.Id));

				// nothing changed: nothing written, no event; unknown goals give empty answers
				events.Clear();
				int audits = s.Db.ExecuteQuery("select id from MproAudit", false).Tables[0].Rows.Count;
				loaded.Update();
				Assert.Empty(events);
				Assert.Equal(audits, s.Db.ExecuteQuery("select id from MproAudit", false).Tables[0].Rows.Count);
				Assert.Equal("", s.Db.GetGoalTitle(Guid.NewGuid()));
				Assert.Equal(Guid.Empty, s.Db.FindGoal("title", "G2", FieldInfo.FieldDataType.String));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void DeletingAToDoLowersItsGoalsCountOnceAndDeletedViewsComeBack()
		{
			List<string> events = new List<string>();
			using (TelvoNiaSession s = Restarted(events))
			{
				MproGoal g = Goal(s, "G");
				MproTodo[] todos = new MproTodo[2];
				for (int i = 0; i < 2; i++)
				{
					todos[i] = new MproTodo(s.App);
					todos[i].Create();
					todos[i].SetVal("goal", g.Id);
				}
				Assert.Equal(2, Row(s, g.Id)["todos"]);

				events.Clear();
				s.Db.DeleteRecord(MproDataType.Todo, todos[0].Id);
				// The second delete of the same to-do must not lower the goal's count again, raise
				// another event or write another audit row.
				s.Db.DeleteRecord(MproDataType.Todo, todos[0].Id);
				// Deletion only flags the row, so it still loads with deleted set to true.
				Assert.Equal(true, s.Db.LoadItemEx(MproDataType.Todo, todos[0].Id).Tables[0].Rows[0]["deleted"]);
				Assert.Equal(1, Row(s, g.Id)["todos"]);
				Assert.Equal(new[] { "Deleted Todo " + todos[0].Id }, events);
				Assert.Single(s.Db.ExecuteQuery("select id from MproAudit where type='Delete' and recordid='" + todos[0].Id + "'", false).Tables[0].Rows.Cast<DataRow>());

				MproView[] views = new MproView[2];
				for (int i = 0; i < 2; i++)
				{
					views[i] = new MproView(s.App);
					views[i].Create();
					views[i].Title = "V" + i;
					views[i].SetVal("parentviewtype", MproViewType.Tree);
					views[i].Update();
					s.Db.DeleteRecord(MproDataType.View, views[i].Id);
				}
				// Deleted views are listed per parent view type. Both views were made with the
				// Tree type, so Gantt lists none.
				Assert.Equal("V0 V1", Titles(s.Db.GetDeletedViews(MproViewType.Tree), true));
				s.Db.UndeleteView(views[0].Id);
				Assert.Equal("V1", Titles(s.Db.GetDeletedViews(MproViewType.Tree)));
				Assert.Equal("", Titles(s.Db.GetDeletedViews(MproViewType.Gantt)));
				Assert.Single(s.Db.ExecuteQuery("select id from MproAudit where type='Undelete' and recordid='" + views[0].Id + "'", false).Tables[0].Rows.Cast<DataRow>());
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void DeletingAMiddleGoalHandsItsSubGoalsWithTheirValuesAndTeamToItsParent()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproResource ann = Person(s, "Ann"), bob = Person(s, "Bob");
				// The chain is A, then B under A, then C under B. B and C are held by different
				// people so that the team hand-over can be checked.
				MproGoal a = Goal(s, "A", ann.Id + ","), b = Goal(s, "B", ann.Id + ",", a.Id), c = Goal(s, "C", bob.Id + ",", b.Id);
				c.Weight = 100;
				c.PercentComplete = 50;
				c.Update();

				// Deleting B moves C up to A. A then counts one sub-goal, and its percent complete
				// becomes C's 50, since C carries weight 100.
				s.Db.DeleteRecord(MproDataType.Goal, b.Id);
				Assert.Equal("C", Titles(s.Db.GetSubGoals(a.Id, false, false)));
				Assert.Equal(1, Row(s, a.Id)["subs"]);
				Assert.Equal(50M, Row(s, a.Id)["percentcomplete"]);
				// Bob holds only C, but A is listed too because it is now C's parent.
				Assert.Equal("A C", Titles(s.Db.GetVisibleGoals(bob.Id, false), true));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void DemotePromoteIndexAndSortKeepParentsAndSiblingIndexesInStep()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				// The goals are created in the order C, A, B, D, so their top-level indexes start
				// as C:0, A:1, B:2, D:3.
				MproGoal c = Goal(s, "C"), a = Goal(s, "A"), b = Goal(s, "B"), d = Goal(s, "D");
				b.Demote(a.Id);
				d.Demote(a.Id);
				c.Demote(a.Id);
				Func<Guid, string> level = p => string.Join(" ", s.Db.GetSubGoals(p, false, false).Tables[0].Rows.Cast<DataRow>().Select(r => r["title"] + ":" + r["idx"]));
				Assert.Equal("A:0", level(Guid.Empty));
				// Each demoted goal goes last under A, and the top level closes up to A:0.
				Assert.Equal("B:0 D:1 C:2", level(a.Id));
				Assert.Equal(a.Id, b.Parent);
				Assert.Equal(3, Row(s, a.Id)["subs"]);

				// Setting Index on a goal shifts its siblings to keep their indexes contiguous,
				// giving C:0 B:1 D:2.
				c.Index = 0;
				Assert.Equal("C:0 B:1 D:2", level(a.Id));
				d.Promote();
				// The promoted goal D is expected straight after its former parent A, and the
				// indexes under A close up.
				Assert.Equal("A:0 D:1", level(Guid.Empty));
				Assert.Equal("C:0 B:1", level(a.Id));
				Assert.Equal(2, Row(s, a.Id)["subs"]);
				// Sorting from the top level also reorders A's sub-goals, so C and B become B:0
				// C:1.
				s.Db.SortGoalsByTitle(Guid.Empty);
				Assert.Equal("B:0 C:1", level(a.Id));
				// The next index under a parent equals its number of sub-goals: 2 under A and 0
				// under the childless B.
				Assert.Equal(2, s.Db.GetNextGoalIndex(a.Id));
				Assert.Equal(0, s.Db.GetNextGoalIndex(b.Id));
				// Goal ids are passed as a comma-separated list. The answer is true when one of
				// them has sub-goals, as A does here.
				Assert.True(s.Db.GoalsHaveSubGoals(d.Id + "," + a.Id));
				Assert.False(s.Db.GoalsHaveSubGoals(d.Id + "," + b.Id));
				b.Demote(c.Id);
				// The tree lists a goal before its descendants: A, then C, then B now under C.
				Assert.Equal("A C B", Titles(s.Db.GetGoalTree(a.Id)));
				Assert.Equal("", s.Db.GetGoalPositionKey(Guid.NewGuid()));

				// an empty parent is ignored; a goal under itself is refused and rolled back
				b.Demote(Guid.Empty);
				Assert.Equal(c.Id, b.Parent);
				Assert.Empty(s.Errors);
				// Making C its own parent is expected to log exactly one error and leave C under
				// A. A keeps a count of 1, because B now sits under C.
				c.SetParent(c.Id, 0);
				Assert.Single(s.Errors);
				Assert.Equal(a.Id, Row(s, c.Id)["parent"]);
				Assert.Equal(1, Row(s, a.Id)["subs"]);
			}
		}

		[Fact]
		public void AUserSeesTheGoalsTheirTeamHoldsAndDoneGoalsDropOutWhenHidden()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproResource ann = Person(s, "Ann"), bob = Person(s, "Bob");
				MproGoal g1 = Goal(s, "G1", ann.Id + ",");
				Goal(s, "G2", bob.Id + ",");
				MproGoal g3 = Goal(s, "G3", bob.Id + ",");
				// G31 is Ann's, but it sits under Bob's G3, so G3 also becomes visible to Ann.
				MproGoal g31 = Goal(s, "G31", ann.Id + ",", g3.Id);
				s.App.ActiveUser = ann.Id;

				Assert.Equal("G1 G3 G31", Titles(s.Db.GetVisibleGoals(ann.Id, false), true));
				Assert.Equal("G2 G3", Titles(s.Db.GetVisibleGoals(bob.Id, false), true));
				Assert.Equal("G1 G2 G3", Titles(s.Db.GetTopLevelGoals(false, false)));
				// With its first argument true, the top-level list keeps only the goals visible to
				// the active user Ann, so Bob's G2 drops out.
				Assert.Equal("G1 G3", Titles(s.Db.GetTopLevelGoals(true, false)));
				Assert.Equal("G1 G3", Titles(s.Db.LoadTreeData(true, false, null, null, Guid.Empty, Guid.Empty)));
				Assert.Equal("G31", Titles(s.Db.GetSubGoals(g3.Id, true, false)));
				Assert.Equal("G31", Titles(s.Db.GetFilteredSubGoals(g3.Id, false, null, null, Guid.Empty, Guid.Empty)));
				DataSet levels = new DataSet();
				int depth = 2;
				// The levels data set is filled from the top down to depth 2, which reaches G31
				// under G3.
				s.Db.GetFilteredSubGoalsToLevel(ref levels, Guid.Empty, false, null, null, Guid.Empty, ref depth, Guid.Empty);
				Assert.Equal("G1 G3 G31", Titles(levels));
				// GetAllGoals(true) gives only the goals Ann holds herself, not ancestors such as
				// G3 that she only sees.
				Assert.Equal("G1 G31", Titles(s.Db.GetAllGoals(true), true));
				Assert.Equal("G1 G2 G3 G31", Titles(s.Db.LoadListData(Guid.Empty, false, null, null, Guid.Empty), true));
				Assert.Equal("G1 G31", Titles(s.Db.LoadListData(ann.Id, false, null, null, Guid.Empty), true));
				Assert.Equal("G2 G3", Titles(s.Db.GetAssignedGoals(bob.Id, false), true));
				Assert.Equal("G2 G3", Titles(s.Db.GetUserGoalsEx(bob.Id, false, false), true));

				g1.Status = s.Db.GoalDoneGuid;
				g1.Update();
				// With done goals hidden, G1 drops out once its status is the done status. The
				// listing that does not hide done goals still shows it.
				Assert.Equal("G3 G31", Titles(s.Db.GetVisibleGoals(ann.Id, true), true));
				Assert.Equal("G1 G3 G31", Titles(s.Db.GetVisibleGoals(ann.Id, false), true));
				Assert.Equal("G31", Titles(s.Db.GetAssignedGoals(ann.Id, true)));
				Assert.Equal("G3", Titles(s.Db.GetTopLevelGoals(true, true)));
				// An unknown user sees nothing, and no error is logged.
				Assert.Equal("", Titles(s.Db.GetVisibleGoals(Guid.NewGuid(), false), true));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void AStrategicGoalCountsItsLinksUntilItIsRemoved()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal g = Goal(s, "G"), h = Goal(s, "H");
				g.Strategic = true;
				g.Update();
				h.StrategicLink = g.Id;
				h.Update();
				// H links to the strategic goal G, so G counts one link and lists H.
				Assert.Equal(1, s.Db.GetStrategicLinkCount(g.Id));
				Assert.Equal("H", Titles(s.Db.GetStrategicLinkGoals(g.Id)));
				Assert.Equal("G", Titles(s.Db.GetStrategicGoals(s.Db.SystemAllUser, false)));
				Assert.Equal("G H", Titles(s.Db.LoadTreeData(false, false, null, null, Guid.Empty, g.Id)));

				// Removing the strategic flag also clears every link to the goal, so H's link
				// becomes Guid.Empty and the count drops to 0.
				s.Db.RemoveStrategicGoal(g.Id);
				Assert.Equal(false, Row(s, g.Id)["strategic"]);
				Assert.Equal(Guid.Empty, Row(s, h.Id)["strategiclink"]);
				Assert.Equal(0, s.Db.GetStrategicLinkCount(g.Id));
				Assert.Equal(0, s.Db.GetStrategicLinkCount(Guid.NewGuid()));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void AMeetingInAGoalsTeamListsThatGoalOnItsAgenda()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproResource ann = Person(s, "Ann"), bob = Person(s, "Bob"), weekly = Person(s, "Weekly", true);
				Goal(s, "G1", ann.Id + ",");
				Goal(s, "G2", bob.Id + "," + weekly.Id + ",");
				Goal(s, "G3", ann.Id + "," + weekly.Id + ",");

				// Every goal whose team includes the meeting resource is on its agenda. Passing
				// Bob narrows the list to the goals Bob also holds.
				Assert.Equal("G2 G3", Titles(s.Db.GetMeetingGoals(weekly.Id, false, Guid.Empty)));
				Assert.Equal("G2", Titles(s.Db.GetMeetingGoals(weekly.Id, false, bob.Id)));
				Assert.Equal("G3", Titles(s.Db.LoadAgendaData(weekly.Id, ann.Id, false, null, null, Guid.Empty)));
				// Only resources flagged as meetings come back in the resource table.
				Assert.Equal(new[] { weekly.Id }, s.Db.GetAllMeetings(false, true).Tables["resource"].Rows.Cast<DataRow>().Select(r => (Guid)r["guid"]));
				Assert.True(s.Db.IsMeetingVisible(weekly.Id));
				Assert.False(s.Db.IsMeetingVisible(ann.Id));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void RollupsScoresAndTrendsFollowTheSubGoalsAndProgress()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal p = Goal(s, "P"), c1 = Goal(s, "C1", null, p.Id), c2 = Goal(s, "C2", null, p.Id);
				c1.Weight = 50;
				c1.PercentComplete = 20;
				c1.Update();
				c2.Weight = 50;
				c2.PercentComplete = 60;
				c2.Update();
				FieldInfo percent = new FieldInfo(FieldInfo.FieldDataType.Decimal, "percentcomplete", FieldInfo.FieldRollType.Weighted);
				// Weighted rollup: (50×20 + 50×60) / (50+50) = 40. A goal with no sub-goals rolls
				// up to 0.
				Assert.Equal(40M, s.Db.GetRollupValue(p.Id, percent));
				Assert.Equal(0M, s.Db.GetRollupValue(c1.Id, percent));
				Assert.Equal(40M, Row(s, p.Id)["percentcomplete"]);
				// The stored value is corrupted on purpose, and RefreshRollups must restore the
				// computed 40.
				s.Db.ExecuteQuery("update MproGoals set percentcomplete=7 where guid='" + p.Id + "'", true);
				s.Db.RefreshRollups(MproGoal.GetRollupFields());
				Assert.Equal(40M, Row(s, p.Id)["percentcomplete"]);

				// The score is based on results, with baseline 0 and target 100. The latest result
				// of 55 then scores 55, which falls in the yellow band.
				c1.XData = "<goal><score scorebasis=\"Results\" baseline=\"0\" weight=\"2\">" + Bands + "<trend type=\"Last2Updates\"/></score></goal>";
				c1.Target = 100;
				c1.Update();
				foreach (decimal result in new[] { 40M, 55M })
				{
					MproProgress u = new MproProgress(s.App);
					u.Create();
					u.Goal = c1.Id;
					// The result of 40 is dated two days back and 55 one day back, so the last two
					// updates rise from 40 to 55.
					u.Date = DateTime.Now.AddDays(result == 40M ? -2 : -1);
					u.Results = result;
					u.Update();
				}
				c1.Load(c1.Id);
				Assert.Equal(55M, c1.Score);
				Assert.Equal(Color.Yellow, MproGoal.GetScoreColor(c1.Score, c1.XData));
				// Passing the goal's real progress count gives YellowUp from the rising last two
				// updates.
				Assert.Equal(MproGoal.MproTrendIndicator.YellowUp, MproGoal.GetTrendIndicator(c1.Id, c1.Score, c1.XData, c1.Progs, s.Db));
				s.Db.ClearTrendCache();
				// After the trend cache is cleared, a progress count of 1 gives the plain band
				// colour with no direction.
				Assert.Equal(MproGoal.MproTrendIndicator.Yellow, MproGoal.GetTrendIndicator(c1.Id, c1.Score, c1.XData, 1, s.Db));
				// XData that cannot be parsed gives white.
				Assert.Equal(Color.White, MproGoal.GetScoreColor(55M, "<goal"));

				p.Load(p.Id);
				p.XData = "<goal><score scorebasis=\"SubGoalAverage\">" + Bands + "</score></goal>";
				p.Update();
				p.RecalcScore(true);
				// The parent averages its sub-goals' scores. The expected 55 equals C1's score
				// alone, even though C2 has no score element.
				Assert.Equal(55M, p.Score);

				MproGoal g = Goal(s, "S");
				g.Strategic = true;
				g.XData = "<goal><score scorebasis=\"StrategicWeightedAverage\">" + Bands + "</score></goal>";
				g.Update();
				c1.StrategicLink = g.Id;
				c1.Update();
				// C1 is the only goal linked to the strategic goal, so its weighted average is
				// C1's 55.
				Assert.Equal(55M, s.Db.RecalcScore(g.Id));
				// a score element without a weight counts with weight 100
				c1.XData = c1.XData.Replace(" weight=\"2\"", "");
				c1.Update();
				p.XData = "<goal><score scorebasis=\"SubGoalWeightedAverage\">" + Bands + "</score></goal>";
				p.Update();
				p.RecalcScore(true);
				// Removing the weight leaves a single scored sub-goal, so both averages stay at
				// 55.
				Assert.Equal(55M, p.Score);
				Assert.Equal(55M, s.Db.RecalcScore(g.Id));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void ChangesOnASubGoalRollIntoItsParentsUnlessTheParentIsSetByHand()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal a = Goal(s, "A"), b = Goal(s, "B", null, a.Id), c = Goal(s, "C", null, b.Id), d = Goal(s, "D", null, b.Id);
				// The guid of the risk choice whose text is High, looked up in the choice tables.
				Guid high = (Guid)s.Db.ExecuteQuery("select c.guid from MproChoices c join MproLists l on c.list=l.guid where l.mproid=40 and c.text='High'", false).Tables[0].Rows[0][0];
				c.Risk = high;
				c.RollupNum1 = 3;
				c.Update();
				d.RollupNum1 = 4;
				d.Update();
				Assert.Equal(high, Row(s, b.Id)["risk"]);
				// C's risk climbs to B as risk and to A as subrisk. A's rollupnum1 is C's 3 plus
				// D's 4, which makes 7.
				Assert.Equal(high, Row(s, a.Id)["subrisk"]);
				Assert.Equal(7M, Row(s, a.Id)["rollupnum1"]);

				// the worst status wins; a parent whose sub-goals are all done is done
				c.Status = s.Db.GoalDoneGuid;
				c.Update();
				// With only C done, B is not done. Once D is done too, the done status reaches all
				// the way up to A.
				Assert.NotEqual(s.Db.GoalDoneGuid, Row(s, b.Id)["status"]);
				d.Status = s.Db.GoalDoneGuid;
				d.Update();
				Assert.Equal(s.Db.GoalDoneGuid, Row(s, a.Id)["status"]);

				b.Load(b.Id);
				b.RollupNum1 = 1;
				b.RollDownText1 = "down";
				// A value set by hand on B stops later rollups into B. Its rolldown text is pushed
				// down to C.
				b.Update();
				d.RollupNum1 = 10;
				d.Update();
				// D's new value of 10 changes neither B nor A; both keep B's hand-set 1.
				Assert.Equal(1M, Row(s, b.Id)["rollupnum1"]);
				Assert.Equal(1M, Row(s, a.Id)["rollupnum1"]);
				Assert.Equal("down", Row(s, c.Id)["rolldowntext1"]);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void BatchRefreshesBringCountersSetWrongByHandBackToTheRealValues()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproResource ann = Person(s, "Ann");
				MproGoal a = Goal(s, "A"), b = Goal(s, "B", ann.Id + ",", a.Id), c = Goal(s, "C", null, a.Id);
				for (int i = 0; i < 3; i++)
				{
					MproTodo t = new MproTodo(s.App);
					t.Create();
					t.SetVal("goal", b.Id);
					if (i == 2)
						s.Db.DeleteRecord(MproDataType.Todo, t.Id);
				}
				MproEvent e = new MproEvent(s.App);
				e.Create();
				e.SetVal("goal", b.Id);
				MproProgress u = new MproProgress(s.App);
				u.Create();
				u.Goal = c.Id;
				u.Update();
				foreach (MproGoal g in new[] { a, b })
				{
					MproTimeCard card = new MproTimeCard(s.App);
					card.Create();
					card.SetVal("goal", g.Id);
					card.SetVal("hours", 2.5M);
					card.Update();
				}
				b.Load(b.Id);
				// The test expects five eight-hour working days for this Friday-to-Friday span.
				b.Start = new DateTime(2026, 1, 2); // a Friday
				b.Due = new DateTime(2026, 1, 9);
				b.HoursRequired = 40;
				b.ResourceAllocation = true;
				// Ann is allocated at 50 percent, so 40 required hours give 20 allocated hours and
				// 50 percent resourced.
				b.XData = "<goal><resourceallocation><ra user=\"" + ann.Id + "\" allocation=\"50\"/></resourceallocation></goal>";
				b.Update();

				// All counters on every goal are overwritten with wrong values, and each refresh
				// below must rebuild its own counter.
				s.Db.ExecuteQuery("update MproGoals set todos=99,events=98,progs=97,subs=5,duration=1,hoursactual=0,hoursallocated=0,percentresourced=3", true);
				s.Db.RefreshRelatedDataCounts();
				Assert.Equal(2, Row(s, b.Id)["todos"]);
				Assert.Equal(1, Row(s, b.Id)["events"]);
				Assert.Equal(1, Row(s, c.Id)["progs"]);
				// RefreshSubGoalCounts returns how many goals it corrected. A (real 2), B (0) and
				// C (0) all held 5, giving 3. A second call then finds nothing to fix and returns
				// 0.
				Assert.Equal(3, s.Db.RefreshSubGoalCounts());
				Assert.Equal(2, Row(s, a.Id)["subs"]);
				Assert.Equal(0, Row(s, b.Id)["subs"]);
				Assert.Equal(0, s.Db.RefreshSubGoalCounts());
				s.Db.RefreshGoalDurations();
				Assert.Equal(TimeSpan.FromHours(5 * 8).Ticks, Row(s, b.Id)["duration"]);
				s.Db.RefreshActualHours();
				Assert.Equal(2.5M, Row(s, b.Id)["hoursactual"]);
				// A's actual hours are its own 2.5 plus B's 2.5 rolled up from below, which makes
				// 5.
				Assert.Equal(5M, Row(s, a.Id)["hoursactual"]);
				s.Db.RefreshAllocatedHours();
				Assert.Equal(20M, Row(s, b.Id)["hoursallocated"]);
				s.Db.RefreshPercentResourced();
				Assert.Equal(50M, Row(s, b.Id)["percentresourced"]);
				Assert.Equal(0M, Row(s, c.Id)["percentresourced"]);
				Assert.Empty(s.Errors);
			}
		}
	}
}
