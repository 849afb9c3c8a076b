using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using TelvoNia;
using Xunit;

namespace BackEnd.Tests
{
	// The first start reads the Reports folder of the current directory: these tests run alone.
	[CollectionDefinition("current directory", DisableParallelization = true)]
	public class CurrentDirectory { }

	/// <summary>
	/// Directory.SetCurrentDirectory affects the whole process, so every test in this class stays
	/// in the collection with parallelization disabled.
	/// </summary>
	[Collection("current directory")]
	public class SearchReportAuditTests
	{
		/// <summary>
		/// Each helper calls Create before setting fields and Update after, so the values are
		/// stored in one update.
		/// </summary>
		static MproGoal NewGoal(TelvoNiaSession s, string title)
		{
			MproGoal g = new MproGoal(s.App);
			g.Create();
			g.Title = title;
			g.Update();
			return g;
		}

		static MproTodo NewTodo(TelvoNiaSession s, string title, DateTime due)
		{
			MproTodo t = new MproTodo(s.App);
			t.Create();
			t.Title = title;
			t.Due = due;
			t.Update();
			return t;
		}

		static MproResource NewPerson(TelvoNiaSession s, string initials, string email)
		{
			MproResource r = new MproResource(s.App);
			r.Create();
			r.Initials = initials;
			r.Email = email;
			r.Update();
			return r;
		}

		// the person the program logs in as: what that person writes is theirs
		static MproResource LogIn(TelvoNiaSession s, MproResource person)
		{
			s.App.LoginUser = person.Id;
			s.App.ActiveUser = person.Id;
			s.App.ActiveGroup = s.Db.SystemAllGroup;
			return person;
		}

		[Fact]
		public void KeywordSearchFindsGoalsByAnyAllExactAndGoalsLinkingAMatchingDocument()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				// bob is made before ann logs in. The goals are made after, as ann's, so searches
				// run for bob's id find nothing, flat or not.
				MproResource bob = NewPerson(s, "BO", "");
				MproResource ann = LogIn(s, NewPerson(s, "AN", ""));
				MproGoal budget = NewGoal(s, "Budget 2024");
				MproGoal hiring = NewGoal(s, "Hiring");
				ArrayList title = new ArrayList { "title" };
				Func<DataSet, string[]> titles = ds => ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["title"]).ToArray();
				Func<string[], MproKeywordOption, bool, Guid, string[]> goals = (words, opt, flat, user) =>
					titles(s.Db.SearchAllGoals(title, words, opt, flat, false, Guid.Empty, Guid.Empty, user, s.Db.SystemAllGroup, false));

				// Any needs one keyword to match and All needs every keyword. The match ignores
				// case, since "budget" finds "Budget 2024".
				Assert.Equal(new[] { "Budget 2024" }, goals(new[] { "budget", "nothing" }, MproKeywordOption.Any, false, ann.Id));
				Assert.Empty(goals(new[] { "budget", "nothing" }, MproKeywordOption.All, false, ann.Id));
				Assert.Equal(new[] { "Budget 2024" }, goals(new[] { "budget", "2024" }, MproKeywordOption.All, true, ann.Id));
				// Exact joins the keywords in their order, spaces included, into one phrase:
				// "budget " + " 2024" matches the title, and "2024" then "budget" does not.
				Assert.Empty(goals(new[] { "2024", "budget" }, MproKeywordOption.Exact, true, ann.Id));
				Assert.Equal(new[] { "Budget 2024" }, goals(new[] { "budget ", " 2024" }, MproKeywordOption.Exact, true, ann.Id));
				Assert.Empty(goals(new[] { "budget" }, MproKeywordOption.Any, true, bob.Id));
				Assert.Empty(goals(new[] { "budget" }, MproKeywordOption.Any, false, bob.Id));
				// a blank keyword is skipped and a % in one is matched as itself
				Assert.Equal(new[] { "Hiring" }, goals(new[] { " ", "hir" }, MproKeywordOption.Any, true, ann.Id));
				// "2%4" would match "Budget 2024" if % acted as a wildcard. The empty result shows
				// it is matched literally.
				Assert.Empty(goals(new[] { "2%4" }, MproKeywordOption.Any, true, ann.Id));
				// With its only keyword blank and skipped, All puts no condition on the title and
				// returns both of ann's goals.
				Assert.Equal(2, goals(new[] { " " }, MproKeywordOption.All, true, ann.Id).Length);

				MproTodo todo = NewTodo(s, "Budget review", new DateTime(2024, 3, 1));
				Assert.Equal(new[] { "Budget review" }, titles(s.Db.SearchRecords(MproDataType.Todo, title, new[] { "review", "budget" }, MproKeywordOption.All, false)));
				Assert.Empty(titles(s.Db.SearchRecords(MproDataType.Todo, title, new[] { "review", "budget" }, MproKeywordOption.Exact, false)));
				Assert.Equal(new[] { "Budget review" }, titles(s.Db.SearchRecords(MproDataType.Todo, title, new[] { "" }, MproKeywordOption.Any, false)));

				MproDocument doc = new MproDocument(s.App);
				doc.Create();
				doc.Title = "budget.xls";
				doc.Description = "budget sheet";
				doc.Update();
				hiring.SetVal("documents", doc.Id.ToString());
				hiring.Update();
				// No title fields are searched and the fifth argument is true, so the keyword is
				// looked for in documents. The hit row gives the document's guid and, in record,
				// the goal that links it.
				DataSet docs = s.Db.SearchAllGoals(new ArrayList(), new[] { "budget" }, MproKeywordOption.Any, false, true, Guid.Empty, Guid.Empty, ann.Id, s.Db.SystemAllGroup, false);
				DataRow hit = Assert.Single(docs.Tables[0].Rows.Cast<DataRow>());
				Assert.Equal(doc.Id, hit["guid"]);
				Assert.Equal(hiring.Id, hit["record"]);
				Assert.Empty(s.Errors);
			}
		}

		/// <summary>
		/// The layout is zipped with MproItem.ZipImage and then Base64-encoded into its column. A
		/// null version leaves the attribute out, and sub is written as True or False.
		/// </summary>
		static string ReportXml(Guid guid, string version, string title, bool sub, byte[] layout)
		{
			return "<report guid=\"" + guid + "\"" + (version == null ? "" : " version=\"" + version + "\"") + ">" +
				"<column name=\"title\">" + title + "</column><column name=\"reportdatatype\">Goal</column>" +
				"<column name=\"sub\">" + sub + "</column><column name=\"includetodos\">true</column>" +
				"<column name=\"reportlayout\">" + Convert.ToBase64String(MproItem.ZipImage(layout)) + "</column></report>";
		}

		[Fact]
		public void FirstStartImportsTheReportsFolderAndReportsAreListedFoundAndKeepTheirLayout()
		{
			string dir = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "Reports"));
			Guid byOwner = Guid.NewGuid(), notes = Guid.NewGuid(), old = Guid.NewGuid();
			// A layout of 400 repeated characters is long and regular enough for the zipped copy
			// to differ from the plain one.
			byte[] layout = System.Text.Encoding.UTF8.GetBytes(new string('x', 400) + "layout");
			File.WriteAllText(Path.Combine(dir, "Reports", "owner.mproreport"), ReportXml(byOwner, "4", "Goals by owner", false, layout));
			File.WriteAllText(Path.Combine(dir, "Reports", "notes.mproreport"), ReportXml(notes, "4", "Notes list", true, layout));
			// files without a version and files that are no XML are passed over
			File.WriteAllText(Path.Combine(dir, "Reports", "old.mproreport"), ReportXml(old, null, "Old report", false, layout));
			File.WriteAllText(Path.Combine(dir, "Reports", "broken.mproreport"), "<report");
			string cwd = Directory.GetCurrentDirectory();
			TelvoNiaSession s;
			// The reports folder is read while the session is built, so the current directory
			// changes only around the constructor. The finally restores it and deletes the folder
			// even if the constructor throws.
			Directory.SetCurrentDirectory(dir);
			try { s = new TelvoNiaSession(false); }
			finally { Directory.SetCurrentDirectory(cwd); Directory.Delete(dir, true); }
			using (s)
			{
				Assert.True(s.Db.OpenDatabase(0));
				DataSet reports = s.Db.GetReports(MproDataType.Goal);
				// Only the owner report is listed. The notes report (sub true) is a system report
				// found by FindSystemReport, which in turn does not find the owner report. The old
				// and broken files are not imported.
				Assert.Equal(new[] { "Goals by owner" }, reports.Tables["rep"].Rows.Cast<DataRow>().Select(r => (string)r["title"]).ToArray());
				Assert.Equal(notes, s.Db.FindSystemReport("Notes list"));
				Assert.Equal(Guid.Empty, s.Db.FindSystemReport("Goals by owner"));

				MproReport report = new MproReport(s.App);
				report.Load(byOwner);
				Assert.True(report.IncludeTodos);
				Assert.Equal(layout, report.ReportLayout);
				XmlDocument prefs = new XmlDocument();
				prefs.Load(Path.Combine(s.Folder, "sqlprefs.xml"));
				// A report imported without a thumbnail gets NoPreview.png from the template path
				// written in sqlprefs.xml.
				byte[] blank = File.ReadAllBytes(prefs.SelectSingleNode("//templatepath").InnerText + "NoPreview.png");
				Assert.Equal(blank, report.Thumbnail);

				byte[] changed = System.Text.Encoding.UTF8.GetBytes(new string('y', 300));
				report.ReportLayout = changed;
				report.Update();
				report.Load(byOwner);
				Assert.Equal(changed, report.ReportLayout);
				// The stored zipped layout must be shorter than the 300 repeated bytes, so Update
				// compresses the layout and Load expands it.
				Assert.True(report.ReportLayoutZipped.Length < changed.Length);

				// importing a file again updates the report of its guid
				XmlDocument again = new XmlDocument();
				again.LoadXml(ReportXml(byOwner, "4", "Goals by manager", false, layout));
				// FromXml with a guid that already exists updates that report's title rather than
				// adding a second report.
				new MproReport(s.App).FromXml(again);
				Assert.Equal(new[] { "Goals by manager" }, s.Db.GetReports(MproDataType.Goal).Tables["rep"].Rows.Cast<DataRow>().Select(r => (string)r["title"]).ToArray());
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void ItemsExportAsXmlAndDataAndQueriesRollBackUnlessUpdatesAreAllowed()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproTodo alpha = NewTodo(s, "Alpha", new DateTime(2024, 3, 1, 9, 30, 0));
				MproTodo beta = NewTodo(s, "Beta", new DateTime(2024, 3, 2));
				StringWriter text = new StringWriter();
				using (XmlTextWriter x = new XmlTextWriter(text))
					alpha.GetXML(x);
				XmlDocument xml = new XmlDocument();
				xml.LoadXml(text.ToString());
				Assert.Equal("Todo", xml.DocumentElement.GetAttribute("datatype"));
				Assert.Equal(alpha.Id.ToString(), xml.DocumentElement.GetAttribute("guid"));
				Assert.Equal("1.0", xml.DocumentElement.GetAttribute("version"));
				Assert.Equal("Alpha", xml.SelectSingleNode("item/column[@name='title' and @type='String']").InnerText);
				// Dates are written in universal time as yyyyMMddHHmmss, so 09:30 local time
				// appears shifted by the machine's UTC offset.
				Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0).ToUniversalTime().ToString("yyyyMMddHHmmss"), xml.SelectSingleNode("item/column[@name='due' and @type='Date']").InnerText);

				DataSet data = s.Db.GetDataset(MproDataType.Todo, new ArrayList { new MproFieldInfo("title", "Title") }, new ArrayList { alpha.Id, beta.Id });
				Assert.Equal(new[] { "Alpha", "Beta" }, data.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["title"]).OrderBy(t => t).ToArray());
				Assert.Equal("Todo", data.Tables[0].Rows[0]["datatype"]);

				Func<string[]> titles = () => s.Db.ExecuteQuery("select title from MproTodos order by title", false).Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["title"]).ToArray();
				// With false the update is rolled back and both titles stay. With true it is kept,
				// and a failing query throws and leaves the earlier commit in place.
				s.Db.ExecuteQuery("update MproTodos set title='x'", false);
				Assert.Equal(new[] { "Alpha", "Beta" }, titles());
				s.Db.ExecuteQuery("update MproTodos set title='x' where title='Beta'", true);
				Assert.Equal(new[] { "Alpha", "x" }, titles());
				Assert.ThrowsAny<Exception>(() => s.Db.ExecuteQuery("update NoSuchTable set title='y'", true));
				Assert.Equal(new[] { "Alpha", "x" }, titles());
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void DataStringsRoundTripEachFieldTypeAndGiveDefaultsForNull()
		{
			using (TelvoNiaSession s = new TelvoNiaSession(false))
			{
				Guid g = Guid.NewGuid();
				object[] values = { "text", 12.5m, 7, new DateTime(2024, 1, 31, 23, 59, 59), g, true, 9000000000L, new byte[] { 1, 2, 3 } };
				string[] strings = { "text", 12.5m.ToString(), "7", "20240131235959", g.ToString(), "True", "9000000000", "AQID" };
				string[] nulls = { "", "0", "0", "18990101010101", Guid.Empty.ToString(), "False", "0", "" };
				for (int i = 0; i < values.Length; i++)
				{
					// The loop casts indexes 0 to 7 to FieldDataType, so the values, strings and
					// nulls arrays must follow the order of that enum.
					FieldInfo fi = new FieldInfo((FieldInfo.FieldDataType)i, "f");
					Assert.Equal(strings[i], s.Db.DataToString(fi, values[i]));
					Assert.Equal(values[i], s.Db.DataFromString(fi, strings[i]));
					// DBNull turns into each type's default string. For a date that is
					// "18990101010101", in the same yyyyMMddHHmmss form as "20240131235959".
					Assert.Equal(nulls[i], s.Db.DataToString(fi, DBNull.Value));
				}
				// booleans kept as numbers by older settings
				Assert.Equal(false, s.Db.DataFromString(new FieldInfo(FieldInfo.FieldDataType.Bool, "f"), "0"));
				// Booleans stored as numbers: "0" reads as false and "2" as true.
				Assert.Equal(true, s.Db.DataFromString(new FieldInfo(FieldInfo.FieldDataType.Bool, "f"), "2"));
				Assert.Empty(s.Errors);
				// Text that cannot be parsed as the field's type gives null and adds an error
				// naming the field and the text, so the error list is checked empty just before
				// this call.
				Assert.Null(s.Db.DataFromString(new FieldInfo(FieldInfo.FieldDataType.Int, "count"), "seven"));
				Assert.Contains(s.Errors, e => e.Contains("count") && e.Contains("seven"));
			}
		}

		[Fact]
		public void EmailBodiesFollowTheConfiguredLayoutsAndTheListsPickTheUsersItems()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproResource ann = NewPerson(s, "AN", "ann@example.org ");
				MproResource bob = NewPerson(s, "BO", "bob@example.org");
				MproGoal goal = NewGoal(s, "Launch");
				goal.Who = ann.Id + "," + bob.Id;
				goal.Requirements = "Ship it\nby May";
				goal.Update();
				MproTodo todo = NewTodo(s, "Brief <draft>", new DateTime(2024, 3, 1, 9, 30, 0));
				todo.Who = ann.Id + "," + bob.Id;
				todo.Goal = goal.Id;
				todo.Update();
				MproEvent ev = new MproEvent(s.App);
				ev.Create();
				ev.Title = "Kick-off";
				ev.Who = bob.Id.ToString();
				ev.Update();

				string single = todo.GetEmailBody(EmailBodyMode.Single, null);
				Assert.StartsWith("<html><head><title>", single);
				Assert.Contains("<b>Title: </b>Brief &lt;draft&gt;<br>", single);
				// Who lists initials, each followed by a comma, and the title is HTML-escaped.
				Assert.Contains("<b>Who: </b>AN,BO,<br>", single);
				Assert.Contains("<b>Related Goal: </b>Launch<br>", single);
				Assert.EndsWith("</body></html>" + Environment.NewLine, single);
				string goalBody = goal.GetEmailBody(EmailBodyMode.Single, null);
				Assert.Contains("<b>Requirements: </b>Ship it<br>by May<br>", goalBody);
				// The expected percentage is formatted the same way as the body, so the check
				// holds under any culture.
				Assert.Contains("<b>Percent Complete: </b>" + string.Format("{0:0.0}%", 0m) + "<br>", goalBody);

				string many = todo.GetEmailBody(EmailBodyMode.First, null) + goal.GetEmailBody(EmailBodyMode.Next, null) + ev.GetEmailBody(EmailBodyMode.Last, null);
				Assert.Single(System.Text.RegularExpressions.Regex.Matches(many, "<html>").Cast<object>());
				Assert.Single(System.Text.RegularExpressions.Regex.Matches(many, "<hr ").Cast<object>());
				Assert.Single(System.Text.RegularExpressions.Regex.Matches(many, "</html>").Cast<object>());
				Assert.True(many.IndexOf("Brief") < many.IndexOf("<hr ") && many.IndexOf("<hr ") < many.IndexOf("Ship it") && many.IndexOf("Ship it") < many.IndexOf("Kick-off"));
				Assert.Empty(s.Errors);

				Func<DataSet, Guid[]> ids = ds => ds.Tables[0].Rows.Cast<DataRow>().Select(r => (Guid)r["guid"]).ToArray();
				Assert.Equal(new[] { todo.Id }, ids(s.Db.GetTodoList(bob.Id, new ArrayList { todo.Id }, false)));
				Assert.Equal(new[] { ev.Id }, ids(s.Db.GetEventList(bob.Id, new ArrayList { ev.Id, todo.Id }, false)));
				Assert.Empty(ids(s.Db.GetEventList(ann.Id, new ArrayList { ev.Id }, false)));
				Assert.Equal("ann@example.org", s.Db.GetResourceEmailFromGuid(ann.Id));
				Assert.Equal("", s.Db.GetResourceEmailFromGuid(Guid.NewGuid()));

				MproProgress byBob = new MproProgress(s.App);
				byBob.Create();
				byBob.Title = "Halfway";
				byBob.Goal = goal.Id;
				byBob.WhoSource = bob.Id;
				byBob.Update();
				// progress goes to the people of its goal, and not back to the one who wrote it
				Assert.Equal(new[] { byBob.Id }, ids(s.Db.GetProgressUpdateList(ann.Id, new ArrayList { byBob.Id }, true)));
				Assert.Empty(ids(s.Db.GetProgressUpdateList(bob.Id, new ArrayList { byBob.Id }, true)));
				Assert.Equal(new[] { byBob.Id }, ids(s.Db.GetProgressUpdateList(bob.Id, new ArrayList { byBob.Id }, false)));
				Assert.Empty(s.Errors);

				// a layout that is no XML gives an empty body and an error
				s.Db.PutConfig("todoemail", "*", "*", "<emaillayout");
				Assert.Equal("", todo.GetEmailBody(EmailBodyMode.Single, null));
				Assert.NotEmpty(s.Errors);
			}
		}

		[Fact]
		public void AlertsAreKeptAndGiveTheItemsDueSoonAndTheWatchedGoalsThatChanged()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproResource ann = NewPerson(s, "AN", "");
				MproResource bob = NewPerson(s, "BO", "");
				MproGoal watched = NewGoal(s, "Launch");
				MproGoal other = NewGoal(s, "Hiring");

				MproAlert alert = new MproAlert(s.App);
				alert.Create();
				alert.AlertDataType = MproDataType.Goal;
				alert.Active = true;
				alert.Email = true;
				alert.Users = MproAlertUserType.SelectedUsers;
				alert.Who = ann.Id.ToString();
				alert.Update();
				alert.SetVal("goal", watched.Id);
				// a goal that does not exist is not taken
				alert.SetVal("goal", Guid.NewGuid());
				alert.Email = false;
				alert.Update();
				MproAlert stored = new MproAlert(s.App);
				stored.Load(alert.Id);
				Assert.Equal(MproDataType.Goal, stored.AlertDataType);
				Assert.True(stored.Active);
				Assert.False(stored.Email);
				Assert.Equal(MproAlertUserType.SelectedUsers, stored.Users);
				Assert.Equal(watched.Id, stored.Goal);
				watched.Load(watched.Id);
				Assert.Equal(1, watched.Alerts);

				// the rows an alert keeps per user (written by the program that sets alerts up)
				s.Db.ExecuteQuery("insert into MproAlertUsers (guid,datatype,deleted,system,alert,goal,who,active) values ('" + Guid.NewGuid() + "','AlertUser',0,0,'" + alert.Id + "','" + watched.Id + "','" + ann.Id + "',1)", true);
				s.Db.ExecuteQuery("insert into MproAlertUsers (guid,datatype,deleted,system,alert,goal,who,active) values ('" + Guid.NewGuid() + "','AlertUser',0,0,'" + alert.Id + "','" + other.Id + "','" + ann.Id + "',0)", true);
				// The 20 ms sleep puts the updates' ticks after before, so GetAlertGoals finds
				// them, while ticks taken after the updates find nothing.
				long before = DateTime.UtcNow.Ticks;
				System.Threading.Thread.Sleep(20);
				watched.Title = "Launch v2";
				watched.Update();
				other.Title = "Hiring v2";
				other.Update();
				Func<DataSet, string[]> titles = ds => ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["title"]).ToArray();
				Assert.Equal(new[] { "Launch v2" }, titles(s.Db.GetAlertGoals(ann.Id, before)));
				Assert.Empty(titles(s.Db.GetAlertGoals(bob.Id, before)));
				Assert.Empty(titles(s.Db.GetAlertGoals(ann.Id, DateTime.UtcNow.Ticks)));

				MproTodo soon = NewTodo(s, "Call supplier", DateTime.Now.AddMinutes(10));
				MproTodo later = NewTodo(s, "Order parts", DateTime.Now.AddMinutes(60));
				foreach (MproTodo t in new[] { soon, later })
				{
					t.Who = ann.Id.ToString();
					t.Update();
				}
				MproEvent meeting = new MproEvent(s.App);
				meeting.Create();
				meeting.Title = "Stand-up";
				meeting.Who = ann.Id.ToString();
				meeting.Start = DateTime.Now.AddMinutes(10);
				meeting.Update();
				Assert.Equal(new[] { "Call supplier" }, titles(s.Db.GetAlertTodos(ann.Id, 15)));
				Assert.Empty(titles(s.Db.GetAlertTodos(ann.Id, 5)));
				Assert.Empty(titles(s.Db.GetAlertTodos(bob.Id, 15)));
				Assert.Equal(new[] { "Stand-up" }, titles(s.Db.GetAlertEvents(ann.Id, 15)));
				Assert.Empty(titles(s.Db.GetAlertEvents(ann.Id, 5)));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void AuditTrailKeepsEachTitleChangeNewestFirstUntilClearedAndNothingWhenOff()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproResource bob = NewPerson(s, "BO", "");
				MproResource ann = LogIn(s, NewPerson(s, "AN", ""));
				MproTodo todo = NewTodo(s, "Draft", new DateTime(2024, 3, 1));
				MproGoal goal = NewGoal(s, "Launch");
				// The ticks are taken after the creates, so only the three title updates that
				// follow count for DistinctAuditSince.
				long before = s.Db.GetLastAuditTicks();
				todo.Title = "Outline";
				todo.Update();
				todo.Title = "Final";
				todo.Update();
				goal.Title = "Launch v2";
				goal.Update();

				DataRow[] title = s.Db.GetFieldAudit(MproDataType.Todo, todo.Id, "title").Tables[0].Rows.Cast<DataRow>().ToArray();
				// Field audit gives newest first, and the original title from the create is the
				// oldest row. Every row carries ann, the logged-in user.
				Assert.Equal(new[] { "Final", "Outline", "Draft" }, title.Select(r => (string)r["data"]).ToArray());
				Assert.All(title, r => Assert.Equal(ann.Id, r["userid"]));
				DataRow[] item = s.Db.GetItemAudit(todo.Id).Tables["audit"].Rows.Cast<DataRow>().ToArray();
				// Item audit is ordered by id descending, so its first row is the newest title
				// change.
				Assert.Equal(title[0]["id"], item[0]["id"]);
				Assert.Equal(item.Select(r => (int)r["id"]).OrderByDescending(i => i), item.Select(r => (int)r["id"]));
				// The last audit ticks are those of the goal's title change, the most recent
				// write.
				Assert.Equal((long)s.Db.GetFieldAudit(MproDataType.Goal, goal.Id, "title").Tables[0].Rows[0]["ticks"], s.Db.GetLastAuditTicks());
				Assert.Equal(new[] { goal.Id, todo.Id }.OrderBy(g => g), s.Db.DistinctAuditSince(before, ann.Id).Tables[0].Rows.Cast<DataRow>().Select(r => (Guid)r["recordid"]).OrderBy(g => g));
				Assert.Empty(s.Db.DistinctAuditSince(before, bob.Id).Tables[0].Rows);

				// a row read back, changed and written again keeps its kind
				MproAudit outline = new MproAudit();
				// The audit object takes the row read back. UpdateAudit writes the new data in
				// place, and the row keeps its Update type.
				outline.Dr = title[1];
				outline.Data = "Outline, checked";
				s.Db.UpdateAudit(outline);
				Assert.Equal("Outline, checked", s.Db.GetFieldAudit(MproDataType.Todo, todo.Id, "title").Tables[0].Rows[1]["data"]);
				Assert.Contains(s.Db.GetAuditType(MproDataType.Todo, MproAuditEntryType.Update).Tables[0].Rows.Cast<DataRow>(), r => (int)r["id"] == outline.Id);
				Assert.Empty(s.Errors);

				s.Db.ClearAudit();
				// After ClearAudit the audit read is empty and the last ticks are 0. With
				// EnableAudit off, a later update adds no row.
				Assert.Empty(s.Db.GetItemAudit(Guid.Empty).Tables["audit"].Rows);
				Assert.Equal(0, s.Db.GetLastAuditTicks());
				s.App.EnableAudit = false;
				todo.Title = "Unrecorded";
				todo.Update();
				Assert.Empty(s.Db.GetItemAudit(Guid.Empty).Tables["audit"].Rows);
				Assert.Empty(s.Errors);
			}
		}
	}
}
