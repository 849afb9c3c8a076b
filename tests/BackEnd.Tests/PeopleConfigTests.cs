/*
 * Covers the open database's queries for people, groups, choices, views, filters, calculated
 * fields, generic records, configuration, holidays and the analysis extensions. Small helpers
 * (Person, Goal, Criterion, Filter, CalcField) create and save records through the record objects.
 * Each test then reads the results back through TelvoNia's query methods, mostly comparing
 * initials or sorted titles. The filter and calculated-field tests start from SeeingAllGoals, so
 * visibility rules hide no goal. Each test disposes its session and, where it expects none, checks
 * that no error was reported.
 */
using System;
using System.Data;
using System.Linq;
using TelvoNia;
using Xunit;

namespace BackEnd.Tests
{
	public class PeopleConfigTests
	{
		/// <summary>
		/// Saves a resource with the given initials, employee id and group; its email is built from
		/// the lower-cased initials.
		/// </summary>
		static MproResource Person(TelvoNiaSession s, string initials, string employeeId, Guid group)
		{
			MproResource r = new MproResource(s.App);
			r.Create();
			r.Initials = initials;
			r.EmployeeId = employeeId;
			r.Email = initials.ToLower() + "@example.org";
			r.BusinessGroup = group;
			r.Update();
			return r;
		}

		[Fact]
		public void PeopleAreFoundByInitialsEmployeeIdAndGuid()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproResource ab = Person(s, "AB", "E1", Guid.Empty);
				MproResource cd = Person(s, "CD", "E2", Guid.Empty);
				// A meeting resource: the user lists leave it out and the list of users and
				// meetings keeps it.
				MproResource room = new MproResource(s.App);
				room.Create();
				room.Initials = "RM";
				room.Meeting = true;
				room.Update();

				Assert.Equal(ab.Id, s.Db.GetResourceGuidFromInitials("AB"));
				Assert.Equal(cd.Id, s.Db.GetResourceGuidFromEmployeeId("E2"));
				Assert.Equal("CD", s.Db.GetResourceInitialsFromGuid(cd.Id));
				Assert.Equal("ab@example.org", s.Db.GetResourceEmailFromGuid(ab.Id));
				// Guid.Empty asks about a new record, so initials already taken are not unique;
				// passing the owner's own id excludes that record from the check.
				Assert.False(s.Db.IsInitialsUnique(Guid.Empty, "AB"));
				Assert.True(s.Db.IsInitialsUnique(ab.Id, "AB"));
				Assert.False(s.Db.IsEmployeeIdUnique(Guid.Empty, "E1"));
				Assert.True(s.Db.IsEmployeeIdUnique(Guid.Empty, "E9"));
				// A who string is a list of ids, each followed by a comma. Each known id becomes
				// its initials plus a comma, and an unknown id is skipped.
				Assert.Equal("AB,", s.Db.GetWhoInitials(ab.Id + ","));
				Assert.Equal("AB,", s.Db.GetWhoInitials(ab.Id + "," + Guid.NewGuid() + ","));
				Assert.Equal(Guid.Empty, s.Db.GetResourceGuidFromInitials("ZZ"));
				// The second argument marks the matching entry with an asterisk, giving "AB,CD*,".
				Assert.Equal("AB,CD*,", s.Db.GetWhoInitials(ab.Id + "," + cd.Id, cd.Id.ToString()));
				Assert.Equal("AB,CD,", s.App.GetWhoInitials(ab.Id + "," + cd.Id));
				Assert.Equal(new[] { "AB", "CD" }, s.Db.GetAllUsers(false, false).Tables["resource"].Rows.Cast<DataRow>().Select(r => (string)r["initials"]));
				Assert.Equal(new[] { "AB", "CD", "RM" }, s.Db.GetAllUsersAndMeetings(false, false).Tables["resource"].Rows.Cast<DataRow>().Select(r => (string)r["initials"]));
				Assert.Equal("E2", Assert.Single(s.Db.GetUser(cd.Id).Tables["resource"].Rows.Cast<DataRow>())["employeeid"]);
				Assert.Equal(cd.Id, s.Db.FindResource("employeeid", "E2", FieldInfo.FieldDataType.String));
				// The system all user and group are built-in ids that these checks recognise; an
				// ordinary resource is not one of them.
				Assert.True(s.Db.IsSystemAllResource(s.Db.SystemAllUser));
				Assert.True(s.Db.IsSystemAllGroup(s.Db.SystemAllGroup));
				Assert.True(s.Db.ContainsSystemAllUser(ab.Id + "," + s.Db.SystemAllUser + ","));
				Assert.False(s.Db.IsSystemAllResource(ab.Id));

				s.App.LoginUser = ab.Id;
				// With AB logged in and CD as the only direct report, the report list holds CD
				// alone. As a direct-report manager, AB sees the login user plus the reports.
				s.App.LoginDirectReports = new System.Collections.ArrayList { cd.Id };
				Assert.Equal("CD", Assert.Single(s.Db.GetDirectReportUsers(false).Tables["resource"].Rows.Cast<DataRow>())["initials"]);
				s.App.LoginAccessType = MproUserAccessType.DirectReportManager;
				Assert.Equal(new[] { "AB", "CD" }, s.Db.GetAllUsers(false, true).Tables["resource"].Rows.Cast<DataRow>().Select(r => (string)r["initials"]));
				Assert.Empty(s.Errors);
			}
		}

		/// <summary>
		/// Saves a goal with the given title, status choice id and who string.
		/// </summary>
		static MproGoal Goal(TelvoNiaSession s, string title, Guid status, string who)
		{
			MproGoal g = new MproGoal(s.App);
			g.Create();
			g.Title = title;
			g.Status = status;
			g.Who = who;
			g.Update();
			return g;
		}

		/// <summary>
		/// Finds a status by its text in the list returned by GetListGuid(30); Single throws if the
		/// text is missing or appears twice.
		/// </summary>
		static Guid Status(TelvoNiaSession s, string text)
		{
			return (Guid)s.Db.GetChoices(s.Db.GetListGuid(30)).Tables["choices"].Rows.Cast<DataRow>().Single(r => (string)r["text"] == text)["guid"];
		}

		/// <summary>
		/// Titles from the first table, sorted so that row order does not matter.
		/// </summary>
		static string[] Titles(DataSet ds)
		{
			return ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["title"]).OrderBy(t => t).ToArray();
		}

		[Fact]
		public void GroupUsersAndTheActiveGroupNarrowGroupAwareQueries()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGroup group = new MproGroup(s.App);
				group.Create();
				group.Name = "Sales";
				group.Update();
				MproResource ab = Person(s, "AB", "E1", group.Id);
				MproResource cd = Person(s, "CD", "E2", group.Id);
				MproResource ef = Person(s, "EF", "E3", Guid.Empty);
				Assert.Equal(new[] { "AB", "CD" }, s.Db.GetGroupUsers(group.Id, false).Tables["resource"].Rows.Cast<DataRow>().Select(r => (string)r["initials"]));
				// A group id in a who string shows as the group's name.
				Assert.Equal("Sales,AB,", s.Db.GetWhoInitials(group.Id + "," + ab.Id + ","));

				Goal(s, "G1", Status(s, "On Track"), ab.Id + ",");
				Goal(s, "G2", Status(s, "On Track"), ef.Id + ",");
				// With the system all user and group active, both goals show. Narrowing
				// ActiveGroup to Sales keeps G1, whose who is Sales member AB, and drops G2, whose
				// who is EF, who belongs to no group.
				s.App.ActiveUser = s.Db.SystemAllUser;
				s.App.ActiveGroup = s.Db.SystemAllGroup;
				Assert.Equal(new[] { "G1", "G2" }, Titles(s.Db.GetAllGoalsEx(true, "*")));
				s.App.ActiveGroup = group.Id;
				Assert.Equal(new[] { "G1" }, Titles(s.Db.GetAllGoalsEx(true, "*")));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void AChoiceAddedToTheGoalStatusListIsLoadedWithItsTextIndexAndColour()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid statusList = s.Db.GetListGuid(30);
				MproChoice blocked = new MproChoice(s.App);
				blocked.Create();
				blocked.List = statusList;
				blocked.Text = "Blocked";
				blocked.Index = 9;
				// The colour comes back in the color column as its ARGB integer.
				blocked.Colour = System.Drawing.Color.FromArgb(255, 128, 0, 128);
				blocked.Update();

				// Reloading the lookup tables makes the new choice visible to GetChoices.
				s.Db.LoadListLookupTables();
				DataRow row = Assert.Single(s.Db.GetChoices(statusList).Tables["choices"].Rows.Cast<DataRow>(), r => (Guid)r["guid"] == blocked.Id);
				Assert.Equal("Blocked", row["text"]);
				Assert.Equal(9, row["idx"]);
				Assert.Equal(System.Drawing.Color.FromArgb(255, 128, 0, 128).ToArgb(), row["color"]);
				Assert.Equal("Not Started", s.Db.GetChoiceText(s.Db.GetDefaultChoice(30)));
				// An id that names no list gives Guid.Empty.
				Assert.Equal(Guid.Empty, s.Db.GetDefaultChoice(12345));

				MproChoice late = new MproChoice(s.App);
				late.Create();
				late.List = statusList;
				late.Text = "Parked";
				late.Update();
				// Choices are cached, so one added after the load stays missing until
				// ClearChoicesCache.
				Assert.DoesNotContain(s.Db.GetChoices(statusList).Tables["choices"].Rows.Cast<DataRow>(), r => (Guid)r["guid"] == late.Id);
				s.Db.ClearChoicesCache();
				Assert.Contains(s.Db.GetChoices(statusList).Tables["choices"].Rows.Cast<DataRow>(), r => (Guid)r["guid"] == late.Id);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void ChoiceTextAndIndexAgreeWithTheLoadedChoice()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				foreach (DataRow row in s.Db.GetChoices(s.Db.GetListGuid(30)).Tables["choices"].Rows)
				{
					Assert.Equal(row["text"], s.Db.GetChoiceText((Guid)row["guid"]));
					Assert.Equal(row["idx"], s.Db.GetChoiceIndex((Guid)row["guid"]));
				}
				// An unknown id gives -1 for the index and an empty string for the text.
				Assert.Equal(-1, s.Db.GetChoiceIndex(Guid.NewGuid()));
				Assert.Equal("", s.Db.GetChoiceText(Guid.NewGuid()));
			}
		}

		[Fact]
		public void GetViewCreatesAViewOnceAndHiddenViewsAreSkippedForTheirUser()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				// The first call creates the view; the second finds it and returns the same id.
				MproView first = s.Db.GetView(MproDataType.Todo, MproViewType.Gantt);
				MproView again = s.Db.GetView(MproDataType.Todo, MproViewType.Gantt);
				Assert.Equal(first.Id, again.Id);
				Assert.Equal(MproViewType.Gantt, again.ViewType);
				Assert.Equal(MproDataType.Todo, again.ViewDataType);
				Assert.Contains(s.Db.GetAllViews().Tables[0].Rows.Cast<DataRow>(), r => (Guid)r["guid"] == first.Id);

				MproResource ab = Person(s, "AB", "E1", Guid.Empty);
				s.App.LoginUser = ab.Id;
				MproView mine = new MproView(s.App);
				mine.Create();
				mine.Title = "Mine";
				mine.ParentViewType = MproViewType.UserTodos;
				mine.Hidden = "";
				mine.Update();
				MproView hidden = new MproView(s.App);
				hidden.Create();
				hidden.Title = "Hidden";
				hidden.ParentViewType = MproViewType.UserTodos;
				// Hidden holds user ids, each followed by a comma; this view names the login user.
				hidden.Hidden = ab.Id + ",";
				hidden.Update();
				// With false, every view of the parent type is returned; with true, views hidden
				// for the login user are skipped.
				Assert.Equal(new[] { "Hidden", "Mine" }, Titles(s.Db.GetViews(MproViewType.UserTodos, false)));
				Assert.Equal(new[] { "Mine" }, Titles(s.Db.GetViews(MproViewType.UserTodos, true)));
				Assert.Empty(s.Errors);
			}
		}

		/// <summary>
		/// Saves one criterion. These tests give the first criterion a qcType of 0, and give later
		/// ones QC_INCLUDE with an AND or OR flag that joins them to the criteria before.
		/// </summary>
		static MproFilterCriteria Criterion(TelvoNiaSession s, string column, MproFilterMatchType match, MproCriteriaValueType type, string value, int qcType)
		{
			MproFilterCriteria c = new MproFilterCriteria(s.App);
			c.Create();
			c.Column = column;
			c.MatchType = match;
			c.ValueType = type;
			c.Value = value;
			c.QCType = qcType;
			c.Update();
			return c;
		}

		/// <summary>
		/// The filter's Criteria field holds the criterion ids, each followed by a comma.
		/// </summary>
		static MproFilter Filter(TelvoNiaSession s, params MproFilterCriteria[] criteria)
		{
			MproFilter f = new MproFilter(s.App);
			f.Create();
			f.Title = "Filter";
			f.FilterDataType = MproDataType.Goal;
			f.Criteria = string.Join(",", criteria.Select(c => c.Id.ToString())) + ",";
			f.Update();
			return f;
		}

		// The system all user in the system all group as an enterprise manager: every goal is visible.
		static TelvoNiaSession SeeingAllGoals()
		{
			// The caller owns the returned session and disposes it.
			TelvoNiaSession s = new TelvoNiaSession();
			s.App.ActiveUser = s.Db.SystemAllUser;
			s.App.ActiveGroup = s.Db.SystemAllGroup;
			s.App.LoginAccessType = MproUserAccessType.EnterpriseManager;
			return s;
		}

		static void GoalsOfThreeStatuses(TelvoNiaSession s)
		{
			// Two goals Behind, one On Track and one Not Started, all with an empty who string.
			Goal(s, "Late", Status(s, "Behind"), "");
			Goal(s, "Later", Status(s, "Behind"), "");
			Goal(s, "Fine", Status(s, "On Track"), "");
			Goal(s, "New", Status(s, "Not Started"), "");
		}

		[Fact]
		public void AFilterOnStatusBehindKeepsOnlyTheBehindGoals()
		{
			using (TelvoNiaSession s = SeeingAllGoals())
			{
				GoalsOfThreeStatuses(s);
				MproFilter behind = Filter(s, Criterion(s, "status", MproFilterMatchType.QCM_EQUAL, MproCriteriaValueType.Choice, Status(s, "Behind").ToString(), 0));

				// GetFindGoals queries through the filter, and FilterDataSet applies the same
				// filter to rows already fetched, with the same result. GetFilterText names the
				// column, the match and the choice text.
				Assert.Equal(new[] { "Late", "Later" }, Titles(s.Db.GetFindGoals(behind, null, "*", false, true)));
				Assert.Equal("Status Equal Behind", behind.GetFilterText());
				DataSet all = s.Db.GetAllGoalsEx(true, "*");
				s.Db.FilterDataSet(MproDataType.Goal, all, behind, false, false, true);
				Assert.Equal(new[] { "Late", "Later" }, Titles(all));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void FilterCriteriaJoinWithAndOrAndAnUnsupportedMatchTypeIsReported()
		{
			using (TelvoNiaSession s = SeeingAllGoals())
			{
				GoalsOfThreeStatuses(s);
				MproFilterCriteria behind = Criterion(s, "status", MproFilterMatchType.QCM_EQUAL, MproCriteriaValueType.Choice, Status(s, "Behind").ToString(), 0);
				MproFilter and = Filter(s, behind, Criterion(s, "title", MproFilterMatchType.QCM_EQUAL, MproCriteriaValueType.String, "Later", MproFilterCriteria.QC_INCLUDE | MproFilterCriteria.QC_ANDLOGIC));
				MproFilter or = Filter(s, behind, Criterion(s, "status", MproFilterMatchType.QCM_EQUAL, MproCriteriaValueType.Choice, Status(s, "Not Started").ToString(), MproFilterCriteria.QC_INCLUDE | MproFilterCriteria.QC_ORLOGIC));
				// AND keeps Behind goals titled Later, and OR keeps goals that are Behind or Not
				// Started. Passing both filters returns only Later, the one goal in both results.
				Assert.Equal(new[] { "Later" }, Titles(s.Db.GetFindGoals(and, null, "*", false, true)));
				Assert.Equal("Status Equal Behind AND Title Equal Later", and.GetFilterText());
				Assert.Equal(new[] { "Late", "Later", "New" }, Titles(s.Db.GetFindGoals(or, null, "*", false, true)));
				Assert.Equal("Status Equal Behind OR Status Equal Not Started", or.GetFilterText());
				Assert.Equal(new[] { "Later" }, Titles(s.Db.GetFindGoals(or, and, "*", false, true)));
				Assert.Empty(s.Errors);

				MproFilter exists = Filter(s, Criterion(s, "title", MproFilterMatchType.QCM_EXISTS, MproCriteriaValueType.String, "", 0));
				// The unsupported QCM_EXISTS match returns no rows, and the assertion expects four
				// matching error reports.
				Assert.Empty(s.Db.GetFindGoals(exists, null, "*", false, true).Tables[0].Rows);
				Assert.Equal(4, s.Errors.Count(e => e.Contains("QCM_EXISTS Criteria not implemented")));
			}
		}

		/// <summary>
		/// Saves the field, reloads the cache with LoadCalcFields and returns the loaded copy, so
		/// the tests use what the database holds.
		/// </summary>
		static MproCalcField CalcField(TelvoNiaSession s, Action<MproCalcField> set)
		{
			MproCalcField f = new MproCalcField(s.App);
			f.Create();
			f.OwnerDataType = MproDataType.Goal;
			set(f);
			f.Update();
			s.Db.LoadCalcFields();
			return s.Db.GetCalcField(f.Id);
		}

		[Fact]
		public void CalculatedFieldsGiveDaysBetweenStartAndDueScoreAndFormat()
		{
			using (TelvoNiaSession s = SeeingAllGoals())
			{
				// March spans 10 days and needs 12 hours, Week spans 2 days, and Undated has no
				// dates.
				MproGoal march = Goal(s, "March", Status(s, "On Track"), "");
				march.Start = new DateTime(2023, 3, 1);
				march.Due = new DateTime(2023, 3, 11);
				march.HoursRequired = 12;
				march.Update();
				MproGoal week = Goal(s, "Week", Status(s, "On Track"), "");
				week.Start = new DateTime(2023, 3, 1);
				week.Due = new DateTime(2023, 3, 3);
				week.Update();
				Goal(s, "Undated", Status(s, "On Track"), "");

				// Span is due minus start: green at 7 days or more, red below 7.
				MproCalcField days = CalcField(s, f =>
				{
					f.Caption = "Span";
					f.FieldDataType = MproCalcField.CalcFieldDataType.Duration;
					f.Operator = MproCalcField.CalcFieldOperator.Subtract;
					f.Field1 = "due";
					f.Field2 = "start";
					f.EnableGreenScore = true;
					f.GreenOperator = MproScoreOperator.GE;
					f.GreenValue = "7";
					f.GreenValueType = MproCalcField.CalcFieldScoreType.Days;
					f.EnableRedScore = true;
					f.RedOperator = MproScoreOperator.LT;
					f.RedValue = "7";
					f.RedValueType = MproCalcField.CalcFieldScoreType.Days;
				});
				// Sorting by title gives the rows March, Undated, Week.
				DataRow[] rows = s.Db.GetAllGoalsEx(true, "*").Tables[0].Rows.Cast<DataRow>().OrderBy(r => (string)r["title"]).ToArray();
				// March shows "10 days", reads 240 as a double (10 × 24 hours) and scores green
				// since 10 ≥ 7. Undated has no value and scores gray, and Week's 2 days score red.
				Assert.Equal("10 days", days.GetValue(rows[0]));
				Assert.Equal(240.0, days.GetDoubleValue(rows[0]));
				Assert.Equal(System.Drawing.Color.Green, days.GetScoreColor(rows[0]));
				Assert.Equal(System.Drawing.Color.Gray, days.GetScoreColor(rows[1]));
				Assert.Equal(System.Drawing.Color.Red, days.GetScoreColor(rows[2]));
				Assert.Equal("", days.GetValue(rows[1]));

				MproCalcField expression = CalcField(s, f =>
				{
					f.FieldDataType = MproCalcField.CalcFieldDataType.Decimal;
					f.Operator = MproCalcField.CalcFieldOperator.Expression;
					f.Format = MproCalcField.CalcFieldFormat.Number;
					f.Precision = 1;
					f.XData = "<calcfield><expression>hoursrequired * 2 + 1</expression></calcfield>";
				});
				// hoursrequired 12 gives 12 × 2 + 1 = 25, shown with one decimal as "25.0".
				Assert.Equal("25.0", expression.GetValue(rows[0]));
				Assert.Equal("12.5", expression.FormatValue(12.5m));
				Assert.Equal(new System.Collections.ArrayList { "hoursrequired" }, expression.GetExpressionFields());
				MproCalcField percent = CalcField(s, f =>
				{
					f.FieldDataType = MproCalcField.CalcFieldDataType.Decimal;
					f.Format = MproCalcField.CalcFieldFormat.Percentage;
					f.XData = "<calcfield><format multiply=\"true\"/></calcfield>";
				});
				// With multiply set, 0.255 becomes 25.5, shown as "26%".
				Assert.Equal("26%", percent.FormatValue(0.255m));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void GenericRecordsDatabaseXDataAndConfigRoundTrip()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGeneric layout = new MproGeneric(s.App);
				layout.Create();
				layout.Type = "X";
				layout.Tag = "y";
				layout.XData = "<layout/>";
				layout.Update();
				MproGeneric other = new MproGeneric(s.App);
				other.Create();
				other.Type = "X";
				other.Tag = "z";
				other.Update();

				// Generic records are keyed by type and tag; both records share type X, so the
				// query by type finds two.
				Assert.True(s.Db.GenericExists("X", "y"));
				Assert.False(s.Db.GenericExists("X", "w"));
				Assert.Equal(layout.Id, s.Db.FindGeneric("X", "y"));
				Assert.Equal(2, s.Db.GetGenericByType("X").Tables[0].Rows.Count);
				MproGeneric found = new MproGeneric(s.App);
				Assert.True(found.Find("X", "y"));
				Assert.Equal("<layout/>", found.XData);

				// The database XData is stored and read back unchanged.
				s.Db.PutDatabaseXData("<telvonia><sync><outlook enable=\"true\"/></sync></telvonia>");
				Assert.Equal("<telvonia><sync><outlook enable=\"true\"/></sync></telvonia>", s.Db.GetDatabaseXData());

				// An unset config reads as an empty string. A second PutConfig for the same name
				// and user replaces the first and leaves the other user's entry alone.
				Assert.Equal("", s.Db.GetConfig("notes", "u1", "*"));
				s.Db.PutConfig("notes", "u1", "*", "<notes a=\"1\"/>");
				s.Db.PutConfig("notes", "u2", "*", "<notes a=\"2\"/>");
				s.Db.PutConfig("notes", "u1", "*", "<notes a=\"3\"/>");
				Assert.Equal("<notes a=\"3\"/>", s.Db.GetConfig("notes", "u1", "*"));
				s.Db.CloseDatabase();
				// The database is reopened at the last directory index, where the session's
				// database is expected, and the stored configs survive the reopen.
				s.Db.OpenDatabase(s.Db.DirectoryCount - 1);
				Assert.Equal("<notes a=\"3\"/>", s.Db.GetConfig("notes", "u1", "*"));
				Assert.Equal("<notes a=\"2\"/>", s.Db.GetConfig("notes", "u2", "*"));
				// The database also holds a built-in goalfields config, and a text config has no
				// binary value.
				Assert.StartsWith("<details type=\"Goal\">", s.Db.GetConfig("goalfields", "*", "*"));
				Assert.Null(s.Db.GetBinaryConfigEx("notes", "u1", "*"));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void AHolidayInsideAGoalSavedAsTheWorkingDaysRecordShortensItsDurationByOneDay()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal week = new MproGoal(s.App);
				week.Create();
				week.Start = new DateTime(2023, 3, 6);
				week.Due = new DateTime(2023, 3, 10);
				week.Update();
				MproGoal other = new MproGoal(s.App);
				other.Create();
				other.Start = new DateTime(2023, 3, 13);
				other.Due = new DateTime(2023, 3, 17);
				other.Update();
				// Monday to Friday, both at midnight, covers four 8-hour working days: 32 hours.
				Assert.Equal(TimeSpan.FromHours(32), new TimeSpan(Duration(s, week.Id)));

				// The holiday is set both in the in-memory list and in a saved workingdays record.
				// The week holding that Wednesday loses 8 hours, and the following week keeps 32.
				s.App.Holidays = new System.Collections.ArrayList { MproAppEx_.ToUniversalTime(new DateTime(2023, 3, 8)) };
				MproGeneric holidays = new MproGeneric(s.App);
				holidays.Create();
				holidays.Type = "workingdays";
				holidays.Tag = "holidays";
				holidays.XData = "<holidays><day>2023-03-08</day></holidays>";
				holidays.Update();
				Assert.Equal(TimeSpan.FromHours(24), new TimeSpan(Duration(s, week.Id)));
				Assert.Equal(TimeSpan.FromHours(32), new TimeSpan(Duration(s, other.Id)));

				week.Load(week.Id);
				// 20 hours from Monday is 8 on Monday, 8 on Tuesday, Wednesday skipped and 4 into
				// Thursday, so the due time is 04:00 on Thursday.
				week.Duration = TimeSpan.FromHours(20);
				Assert.Equal(new DateTime(2023, 3, 9, 4, 0, 0), week.Due);
				Assert.Empty(s.Errors);
			}
		}

		/// <summary>
		/// Loads the goal from the database so the duration is read as stored, in ticks.
		/// </summary>
		static long Duration(TelvoNiaSession s, Guid goal)
		{
			MproGoal g = new MproGoal(s.App);
			g.Load(goal);
			return g.Duration.Ticks;
		}

		[Fact]
		public void AnalysisExtensionsAddTheirGoalAndProgressFields()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal goal = new MproGoal(s.App);
				goal.Create();
				goal.Title = "Before";
				goal.Update();
				// A fresh database has no analysis extensions.
				Assert.False(s.Db.AnalysisExists());

				s.Db.CreateAnalysisExtensions(false);
				Assert.True(s.Db.AnalysisExists());
				Assert.Empty(s.Errors);
				s.Db.LoadListLookupTables();
				// After the extensions are created and the lookup tables reloaded,
				// GetListGuid(5030) resolves and the goal and progress field configs name the new
				// user fields.
				Assert.NotEqual(Guid.Empty, s.Db.GetListGuid(5030));
				Assert.Contains("name=\"userdate70\"", s.Db.GetConfig("goalfields", "*", "*"));
				Assert.Contains("name=\"userresults10\"", s.Db.GetConfig("progressfields", "*", "*"));

				MproGoal before = new MproGoal(s.App);
				before.Load(goal.Id);
				// A goal saved before the extensions reads zero and Guid.Empty in the new fields.
				// Values set afterwards survive Update and Load.
				Assert.Equal(0m, before.UserNum25);
				Assert.Equal(Guid.Empty, before.UserList1);
				before.UserNum25 = 4.5m;
				before.UserDate3 = new DateTime(2023, 3, 1);
				before.UserWho1 = "AB,";
				before.UserResults1 = 7m;
				before.Update();
				MproProgress progress = new MproProgress(s.App);
				progress.Create();
				progress.UserResults1 = 3m;
				progress.Update();
				MproGoal after = new MproGoal(s.App);
				after.Load(goal.Id);
				Assert.Equal(4.5m, after.UserNum25);
				Assert.Equal(new DateTime(2023, 3, 1), after.UserDate3);
				Assert.Equal("AB,", after.UserWho1);
				Assert.Equal(7m, after.UserResults1);
				MproProgress storedProgress = new MproProgress(s.App);
				storedProgress.Load(progress.Id);
				Assert.Equal(3m, storedProgress.UserResults1);
				Assert.Empty(s.Errors);

				// A second run reports errors but leaves the extensions in place.
				s.Db.CreateAnalysisExtensions(false);
				Assert.NotEmpty(s.Errors);
				Assert.True(s.Db.AnalysisExists());
			}
		}
	}
}
