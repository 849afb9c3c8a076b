/*
 * Tests that goals and the items attached to them are stored and read back correctly. Each test
 * opens its own session in a using block and writes records through their classes: Create first,
 * then set fields, then Update to store them. It then checks the results through the s.Db queries
 * and through fresh loads. The four static helpers are shared by all the tests. Every test ends by
 * asserting that s.Errors is empty, so an error the session recorded without throwing still fails
 * the test.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using TelvoNia;
using Xunit;

namespace BackEnd.Tests
{
	// The items attached to goals (progress, to-dos, events, alerts, time cards, documents, feedback, recognition,
	// calendar items), written through their classes and read back through the library's queries.
	public class GoalItemTests
	{
		/// <summary>
		/// Finds the list by its number through GetListGuid and filters its "choices" table for the
		/// row whose text matches. It returns that row's guid and throws when no row matches. The
		/// text goes inside single quotes in a DataTable filter expression, so it must not contain
		/// a quote.
		/// </summary>
		static Guid Choice(TelvoNiaSession s, int list, string text)
		{
			return (Guid)s.Db.GetChoices(s.Db.GetListGuid(list)).Tables["choices"].Select("text='" + text + "'")[0]["guid"];
		}

		/// <summary>
		/// Create comes before the fields are set, and Update stores them. Who takes the user's
		/// guid as a string, and Guid.Empty is passed where the owner does not matter. The returned
		/// object's Id is what the tests attach items to.
		/// </summary>
		static MproGoal NewGoal(TelvoNiaSession s, string title, Guid who)
		{
			MproGoal goal = new MproGoal(s.App);
			goal.Create();
			goal.Title = title;
			goal.Who = who.ToString();
			goal.Update();
			return goal;
		}

		/// <summary>
		/// Loads into a new object so that assertions see what was stored, not the field values
		/// still held by the object that wrote them.
		/// </summary>
		static MproGoal LoadGoal(TelvoNiaSession s, Guid id)
		{
			MproGoal goal = new MproGoal(s.App);
			goal.Load(id);
			return goal;
		}

		/// <summary>
		/// Keeps the table's row order, and Assert.Equal compares arrays element by element, so
		/// assertions built on Ids check order as well as membership.
		/// </summary>
		static Guid[] Ids(DataTable table)
		{
			return table.Rows.Cast<DataRow>().Select(r => (Guid)r["guid"]).ToArray();
		}

		[Fact]
		public void NewestProgressPushesItsValuesUpToItsGoal()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid user = Guid.NewGuid();
				MproGoal goal = NewGoal(s, "Launch", user);
				Guid behind = Choice(s, 30, "Behind"), high = Choice(s, 40, "High");
				DateTime due = new DateTime(2031, 5, 6);
				MproProgress older = new MproProgress(s.App);
				older.Create();
				older.Goal = goal.Id;
				older.Date = DateTime.Now.AddDays(-2);
				older.Update();
				MproProgress prog = new MproProgress(s.App);
				prog.Create();
				prog.Goal = goal.Id;
				prog.Date = DateTime.Now.AddDays(-1);
				prog.WhoSource = user;
				prog.Status = behind;
				prog.Risk = high;
				prog.Due = due;
				prog.PercentComplete = 50m;
				prog.Results = 42m;
				prog.Update();

				MproGoal stored = LoadGoal(s, goal.Id);
				// Status, Risk, Due, PercentComplete and Results all equal prog's values, and
				// Progs counts both records.
				Assert.Equal(new object[] { behind, high, due, 50m, 42m, 2 }, new object[] { stored.Status, stored.Risk, stored.Due, stored.PercentComplete, stored.Results, stored.Progs });
				Assert.Equal(new[] { prog.Id }, Ids(s.Db.GetLastProgress(goal.Id).Tables["progress"]));
				// GetRelatedProgress lists the newest first, while GetUserGoalsProgress below
				// expects the oldest first. GetUserProgress returns only prog, the one record
				// whose WhoSource is the user.
				Assert.Equal(new[] { prog.Id, older.Id }, Ids(s.Db.GetRelatedProgress(goal.Id).Tables["progress"]));
				Assert.Equal(2, s.Db.GetProgress(10).Tables["progress"].Rows.Count);
				Assert.Equal(new[] { prog.Id }, Ids(s.Db.GetUserProgress(user, MproDisplayRange.Last30Days).Tables["progress"]));
				Assert.Equal(new[] { older.Id, prog.Id }, Ids(s.Db.GetUserGoalsProgress(user).Tables[0]));
				// The user appears twice in the list, yet only two rows come back, one per
				// progress record.
				Assert.Equal(2, s.Db.GetUserGoalsProgressList(new ArrayList { user, user }).Tables[0].Rows.Count);
				Assert.Equal(2, s.Db.GetProgressUpdates(new ArrayList { prog.Id, older.Id }).Tables[0].Rows.Count);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void AnOlderProgressKeepsTheNewestValuesAndAFullOneMarksTheGoalDone()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal goal = NewGoal(s, "Launch", Guid.Empty);
				MproProgress newest = new MproProgress(s.App);
				newest.Create();
				newest.Goal = goal.Id;
				newest.PercentComplete = 50m;
				newest.Results = 42m;
				newest.Update();
				MproProgress older = new MproProgress(s.App);
				older.Create();
				older.Goal = goal.Id;
				older.Date = DateTime.Now.AddDays(-3);
				older.PercentComplete = 5m;
				older.Results = 7m;
				older.Update();
				MproGoal stored = LoadGoal(s, goal.Id);
				Assert.Equal(new[] { 50m, 42m }, new[] { stored.PercentComplete, stored.Results });

				newest.PercentComplete = 100m;
				newest.Update();
				stored = LoadGoal(s, goal.Id);
				// Raising PercentComplete to 100 on the newest progress sets the goal's Status to
				// GoalDoneGuid.
				Assert.Equal(s.Db.GoalDoneGuid, stored.Status);
				Assert.Equal(100m, stored.PercentComplete);

				// Deleting the newest takes the results of the latest one left, not of the first one stored.
				MproProgress middle = new MproProgress(s.App);
				middle.Create();
				middle.Goal = goal.Id;
				middle.Date = DateTime.Now.AddDays(-1);
				middle.Results = 9m;
				middle.Update();
				s.Db.DeleteRecord(MproDataType.Progress, newest.Id);
				Assert.Equal(9m, LoadGoal(s, goal.Id).Results);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void TodosAreListedPerUserGoalDateAndDoneStatus()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid user = Guid.NewGuid();
				MproGoal goal = NewGoal(s, "Launch", user);
				MproTodo call = new MproTodo(s.App);
				call.Create();
				call.Title = "Call X";
				call.Who = user.ToString();
				call.Due = DateTime.Today.AddDays(1).AddHours(5);
				call.Goal = goal.Id;
				call.Update();
				MproTodo mail = new MproTodo(s.App);
				mail.Create();
				mail.Title = "Mail Y";
				mail.Who = user.ToString();
				mail.Due = DateTime.Today.AddDays(3);
				mail.Update();

				MproTodo loaded = new MproTodo(s.App);
				loaded.Load(call.Id);
				Assert.Equal("Call X", loaded.Title);
				Assert.Equal(2, s.Db.GetUserTodos(user, true, MproDisplayRange.Last30Days).Tables["todo"].Rows.Count);
				// The range runs from tomorrow to the day after, so call (tomorrow plus 5 hours)
				// falls inside it and mail (three days out) does not.
				Assert.Equal(new[] { call.Id }, Ids(s.Db.GetUserTodosByDateRange(user, DateTime.Today.AddDays(1), DateTime.Today.AddDays(2)).Tables["todo"]));
				Assert.Equal(new[] { call.Id }, Ids(s.Db.GetRelatedTodos(goal.Id, true).Tables["todo"]));
				Assert.Equal(2, s.Db.GetTodos(5).Tables["todo"].Rows.Count);
				Assert.Equal(2, s.Db.GetTodos(new ArrayList { call.Id, mail.Id }).Tables[0].Rows.Count);
				// The value is a LIKE-style pattern with %; when no title matches, the result is
				// Guid.Empty rather than an exception.
				Assert.Equal(mail.Id, s.Db.FindTodo("title", "Mail%", FieldInfo.FieldDataType.String));
				Assert.Equal(Guid.Empty, s.Db.FindTodo("title", "Nobody%", FieldInfo.FieldDataType.String));

				loaded.Status = s.Db.TodoDoneGuid;
				loaded.Update();
				// Once call is marked done, passing true leaves only mail, while passing false
				// still returns both to-dos. The goal's related list, queried with true, becomes
				// empty.
				Assert.Equal(new[] { mail.Id }, Ids(s.Db.GetUserTodos(user, true, MproDisplayRange.All).Tables["todo"]));
				Assert.Equal(2, s.Db.GetUserTodos(user, false, MproDisplayRange.All).Tables["todo"].Rows.Count);
				Assert.Empty(s.Db.GetRelatedTodos(goal.Id, true).Tables["todo"].Rows);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void EventsComeBackWithTheirTimesAsSet()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid user = Guid.NewGuid();
				MproGoal goal = NewGoal(s, "Launch", user);
				DateTime today = DateTime.Today;
				MproEvent meet = new MproEvent(s.App);
				meet.Create();
				meet.Title = "Meet";
				meet.Who = user.ToString();
				meet.Start = today.AddHours(10);
				meet.Due = today.AddHours(11);
				meet.Goal = goal.Id;
				meet.Update();
				MproEvent weekly = new MproEvent(s.App);
				weekly.Create();
				weekly.Who = user.ToString();
				weekly.Start = today.AddDays(5).AddHours(9);
				weekly.Occurrence = true;
				weekly.Update();

				MproEvent loaded = new MproEvent(s.App);
				loaded.Load(weekly.Id);
				// No Due was set on weekly, and the stored Due is its Start plus 15 minutes.
				Assert.Equal(today.AddDays(5).AddHours(9).AddMinutes(15), loaded.Due);
				// Only meet lies between today and tomorrow. Its stored start and due, converted
				// with ToLocalTime, equal the local times that were set.
				DataRow row = s.Db.GetUserEventsByDateRange(user, today, today.AddDays(1)).Tables["event"].Rows.Cast<DataRow>().Single();
				Assert.Equal(today.AddHours(10), MproAppEx_.ToLocalTime((DateTime)row["start"]));
				Assert.Equal(today.AddHours(11), MproAppEx_.ToLocalTime((DateTime)row["due"]));
				Assert.Equal(2, s.Db.GetUserEvents(user, false, MproDisplayRange.All).Tables["event"].Rows.Count);
				Assert.Equal(new[] { meet.Id }, Ids(s.Db.GetRelatedEvents(goal.Id, false).Tables["event"]));
				Assert.Equal(2, s.Db.GetEvents(5).Tables["event"].Rows.Count);
				Assert.Equal(2, s.Db.GetEvents(new ArrayList { meet.Id, weekly.Id }).Tables[0].Rows.Count);
				// Only weekly has Occurrence set, so it is the only row returned.
				Assert.Equal(new[] { weekly.Id }, Ids(s.Db.GetOutlookEventOccurrences().Tables[0]));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void MovingAnItemToAnotherGoalMovesItsCount()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal g1 = NewGoal(s, "One", Guid.Empty);
				MproGoal g2 = NewGoal(s, "Two", Guid.Empty);
				MproTodo todo = new MproTodo(s.App);
				MproEvent ev = new MproEvent(s.App);
				MproProgress prog = new MproProgress(s.App);
				MproAlert alert = new MproAlert(s.App);
				// dynamic lets one loop call Create, Goal and Update on four unrelated types; the
				// members are bound at run time.
				dynamic[] items = { todo, ev, prog, alert };
				foreach (dynamic item in items)
				{
					item.Create();
					item.Goal = g1.Id;
					item.Update();
				}
				MproGoal one = LoadGoal(s, g1.Id);
				// Each of the four items adds one to its own counter on g1.
				Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { one.Todos, one.Events, one.Progs, one.Alerts });

				foreach (dynamic item in items)
				{
					item.Goal = g2.Id;
					item.Update();
				}
				one = LoadGoal(s, g1.Id);
				MproGoal two = LoadGoal(s, g2.Id);
				Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { one.Todos, one.Events, one.Progs, one.Alerts });
				Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { two.Todos, two.Events, two.Progs, two.Alerts });

				// a goal that does not exist: the to-do stays where it is
				todo.Goal = Guid.NewGuid();
				todo.Update();
				MproTodo stored = new MproTodo(s.App);
				stored.Load(todo.Id);
				Assert.Equal(g2.Id, stored.Goal);
				Assert.Equal(1, LoadGoal(s, g2.Id).Todos);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void TimeCardHoursAddUpOnTheirGoal()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid user = Guid.NewGuid();
				MproGoal g1 = NewGoal(s, "One", Guid.Empty);
				MproGoal g2 = NewGoal(s, "Two", Guid.Empty);
				MproTimeCard[] cards = { new MproTimeCard(s.App), new MproTimeCard(s.App) };
				decimal[] hours = { 1.5m, 2.25m };
				for (int i = 0; i < 2; i++)
				{
					cards[i].Create();
					cards[i].Goal = g1.Id;
					cards[i].UserId = user;
					cards[i].Hours = hours[i];
					cards[i].Update();
				}
				// The two cards on g1 add up to 1.5 + 2.25 = 3.75 hours, both on the goal and
				// through GetGoalHours.
				Assert.Equal(3.75m, LoadGoal(s, g1.Id).HoursActual);
				Assert.Equal(3.75m, s.Db.GetGoalHours(g1.Id, null));
				Assert.Equal(2, s.Db.GetGoalTimeCards(g1.Id).Tables["time"].Rows.Count);
				Assert.Equal(2, s.Db.GetUserTimeCards(user).Tables[0].Rows.Count);

				cards[1].Goal = g2.Id;
				cards[1].Update();
				// Moving the 2.25-hour card leaves 1.5 on g1 and gives 2.25 to g2.
				Assert.Equal(1.5m, LoadGoal(s, g1.Id).HoursActual);
				Assert.Equal(2.25m, LoadGoal(s, g2.Id).HoursActual);
				// hours entered by hand are kept
				MproGoal byHand = LoadGoal(s, g2.Id);
				byHand.HoursActual = 8m;
				// Only the in-memory object is checked here: setting HoursActual also sets
				// HoursActualManual.
				Assert.Equal(8m, byHand.HoursActual);
				Assert.True(byHand.HoursActualManual);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void DocumentVersionsComeNewestFirstWithTheirContent()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid docid = Guid.NewGuid();
				// The bytes include 0 and 250, so the round trip covers a zero byte and a byte
				// above 127.
				byte[] bytes = { 1, 2, 3, 250, 0, 7 };
				MproDocument v1 = new MproDocument(s.App);
				v1.Create();
				v1.DocId = docid;
				v1.Version = 1;
				v1.Date = DateTime.Now.AddDays(-1);
				v1.Document = bytes;
				v1.Update();
				MproDocument v2 = new MproDocument(s.App);
				v2.Create();
				v2.DocId = docid;
				v2.Version = 2;
				v2.UploadPending = true;
				v2.Update();

				// Versions are expected newest first, 2 then 1. Only v2, marked UploadPending, is
				// listed as pending.
				Assert.Equal(new[] { 2, 1 }, s.Db.GetDocumentVersions(docid).Tables["doc"].Rows.Cast<DataRow>().Select(r => (int)r["version"]));
				Assert.Equal(new[] { v2.Id }, Ids(s.Db.GetPendingUploads().Tables["doc"]));
				MproDocument loaded = new MproDocument(s.App);
				loaded.Load(v1.Id);
				Assert.Equal(bytes, loaded.Document);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void FeedbackAndRecognitionAreListedForTheirPerson()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid user = Guid.NewGuid();
				MproFeedback fb = new MproFeedback(s.App);
				fb.Create();
				fb.Who = user.ToString();
				fb.Update();
				// A second feedback record for someone else shows that GetUserFeedback filters by
				// person, while GetFeedback(5) returns both.
				MproFeedback other = new MproFeedback(s.App);
				other.Create();
				other.Who = Guid.NewGuid().ToString();
				other.Update();
				MproRecognition rec = new MproRecognition(s.App);
				rec.Create();
				rec.Who = user.ToString();
				rec.Update();

				Assert.Equal(new[] { fb.Id }, Ids(s.Db.GetUserFeedback(user).Tables[0]));
				Assert.Equal(2, s.Db.GetFeedback(5).Tables[0].Rows.Count);
				Assert.Equal(new[] { rec.Id }, Ids(s.Db.GetUserRecognition(user).Tables[0]));
				Assert.Equal(new[] { rec.Id }, Ids(s.Db.GetRecognition(5).Tables[0]));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void CalendarItemsAreFoundByTheirItemAndRollForwardOnOpen()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid user = Guid.NewGuid();
				MproTodo todo = new MproTodo(s.App);
				todo.Create();
				MproCalendarItem cal = new MproCalendarItem(s.App);
				cal.Create();
				cal.Who = user;
				cal.Ref = todo.Id;
				cal.RefDataType = MproDataType.Todo;
				// The item starts yesterday at 14:30 and ends at 15:00, and it refers to the to-do
				// through Ref and RefDataType.
				cal.Start = DateTime.Today.AddDays(-1).AddHours(14.5);
				cal.Due = DateTime.Today.AddDays(-1).AddHours(15);
				cal.Update();

				// The reference is found only for the user it was stored with; any other user gets
				// false.
				Assert.True(s.Db.CalendarRefExists(todo.Id, user));
				Assert.False(s.Db.CalendarRefExists(todo.Id, Guid.NewGuid()));
				Assert.Equal(cal.Id, s.Db.GetCalendarRefGuid(todo.Id, user));
				Assert.Equal(new[] { cal.Id }, Ids(s.Db.GetCalendarItems(user).Tables["cal"]));

				// The database is closed and reopened under the dbname listed for "Test" in the
				// directory's "dir" table. After that, the item's Start is expected to move
				// forward to today at 14:30.
				s.Db.CloseDatabase();
				s.Db.OpenDatabaseByName((string)s.Db.Directory.Tables["dir"].Select("name='Test'")[0]["dbname"]);
				MproCalendarItem stored = new MproCalendarItem(s.App);
				stored.Load(cal.Id);
				Assert.Equal(DateTime.Today.AddHours(14.5), stored.Start);
				Assert.Empty(s.Errors);
			}
		}
	}
}
