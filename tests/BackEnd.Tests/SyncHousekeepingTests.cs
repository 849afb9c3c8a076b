/*
 * These xUnit tests drive a TelvoNiaSession's database and app objects through sync bookkeeping,
 * audit queries, housekeeping passes, date offsets and encoding helpers, and check the results
 * only through public calls. Each test opens its own session in a using block, builds items with
 * Create, property setters and Update, then reads them back through s.Db. Most tests end by
 * asserting that s.Errors is empty, because failures inside the tested code are reported there
 * instead of being thrown. The date test sets a static offset and resets it before it finishes,
 * which is why the class runs in a non-parallel collection.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using TelvoNia;
using Xunit;

namespace BackEnd.Tests
{
	// MproAppEx_.Mpro7NetUtc is static: these tests run apart from the others so that setting it shifts no one else's dates.
	[CollectionDefinition("Sync and housekeeping", DisableParallelization = true)]
	public class SyncHousekeepingCollection { }

	[Collection("Sync and housekeeping")]
	public class SyncHousekeepingTests
	{
		static MproTodo NewTodo(TelvoNiaSession s, string title, Guid user)
		{
			MproTodo t = new MproTodo(s.App);
			t.Create();
			t.Title = title;
			t.Who = user + ",";
			t.Update();
			return t;
		}

		/// <summary>
		/// Sorts the guids so that comparisons ignore the order in which the database returns rows.
		/// Cast throws if any element of the list is not a Guid.
		/// </summary>
		static Guid[] Guids(ArrayList a)
		{
			return a.Cast<Guid>().OrderBy(g => g).ToArray();
		}

		static Guid[] Guids(params MproItem[] items)
		{
			return items.Select(i => i.Id).OrderBy(g => g).ToArray();
		}

		/// <summary>
		/// Shows the lifecycle of sync ids for one user, and how new, changed and deleted records
		/// are found relative to a timestamp.
		/// </summary>
		[Fact]
		public void SyncIdsFindTheItemsAndTheChangesSinceALastSyncAndResetSyncRemovesThem()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid user = Guid.NewGuid();
				DateTime start = DateTime.UtcNow;
				MproTodo call = NewTodo(s, "Call supplier", user);
				MproTodo mail = NewTodo(s, "Mail offer", user);
				s.Db.UpdateSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, call.Id, "GW123");
				s.Db.UpdateSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, mail.Id, "GW124");

				Assert.Equal(call.Id, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, "GW123"));
				Assert.Equal(mail.Id, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, "GW124"));
				Assert.Equal(mail.Id, s.Db.GuidFromData(MproDataType.Todo, "Mail offer", DateTime.MinValue, MproAppEx_.ToUniversalTime(mail.Due)));
				Assert.Equal(Guids(call, mail), Guids(s.Db.GetAllGuids(MproDataType.Todo, user)));
				Assert.Equal(Guids(call, mail), Guids(s.Db.GetNewRecordsSince(MproDataType.Todo, start)));

				// Taken after both creations, so only the title edit and the deletion below count
				// as changes since this point.
				DateTime lastSync = DateTime.UtcNow;
				call.Title = "Call supplier again";
				call.Update();
				s.Db.DeleteRecord(MproDataType.Todo, mail.Id);
				Assert.Equal(Guids(call), Guids(s.Db.GetFieldUpdatesSince(MproDataType.Todo, "title", lastSync)));
				Assert.Equal(Guids(call), Guids(s.Db.GetAuditUpdatesSince(MproDataType.Todo, lastSync, user)));
				Assert.Equal(Guids(mail), Guids(s.Db.GetAuditDeletionsSince(MproDataType.Todo, lastSync, user)));

				// Resetting the groupwise sync for the user drops both external ids, so both
				// lookups below yield Guid.Empty.
				s.Db.ResetSync(MproGenericSyncType.groupwise, user);
				Assert.Equal(Guid.Empty, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, "GW123"));
				Assert.Equal(Guid.Empty, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, "GW124"));
				Assert.Empty(s.Errors);
			}
		}

		/// <summary>
		/// Shows that a sync id is keyed by sync system, data type and user, and that ClearSyncIds
		/// and ResetSync differ in how much they remove.
		/// </summary>
		[Fact]
		public void SyncIdsAreKeptPerSystemAndUserAndClearingOneUserLeavesTheOthers()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid user = Guid.NewGuid(), other = Guid.NewGuid();
				MproTodo todo = NewTodo(s, "Shared", user);
				MproEvent ev = new MproEvent(s.App);
				ev.Create();
				ev.Title = "Review";
				ev.Update();
				s.Db.UpdateSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, todo.Id, "GW1");
				s.Db.UpdateSyncId(MproGenericSyncType.outlook, MproDataType.Todo, user, todo.Id, "OL1");
				s.Db.UpdateSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, other, todo.Id, "GW9");
				s.Db.UpdateSyncId(MproGenericSyncType.groupwise, MproDataType.Event, user, ev.Id, "GW5");
				// a second id for the same system and user replaces the first
				s.Db.UpdateSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, todo.Id, "GW2");
				// an item that is not there gets no id and no error
				s.Db.UpdateSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, Guid.NewGuid(), "GW3");

				// GW1 was replaced by GW2 for the same system, type and user, so the old id no
				// longer resolves.
				Assert.Equal(Guid.Empty, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, "GW1"));
				Assert.Equal(todo.Id, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, "GW2"));
				Assert.Equal(Guid.Empty, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, "GW3"));
				// GW9 belongs to the other user and is not found under this user. The outlook
				// lookup of GW2 fails because the id was stored for groupwise.
				Assert.Equal(Guid.Empty, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, "GW9"));
				Assert.Equal(Guid.Empty, s.Db.GuidFromSyncId(MproGenericSyncType.outlook, MproDataType.Todo, user, "GW2"));

				s.Db.ClearSyncIds(MproGenericSyncType.groupwise, MproDataType.Todo, user);
				Assert.Equal(Guid.Empty, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, user, "GW2"));
				Assert.Equal(todo.Id, s.Db.GuidFromSyncId(MproGenericSyncType.outlook, MproDataType.Todo, user, "OL1"));
				Assert.Equal(todo.Id, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, other, "GW9"));
				Assert.Equal(ev.Id, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Event, user, "GW5"));

				// ResetSync also moves the user's last sync back, and clears the other data types
				s.Db.PutDatabaseXData("<telvonia><sync><groupwise enable=\"true\"><user guid=\"" + user + "\" lastsync=\"20240301120000\" serverlastsync=\"20240301120000\"/>" +
					"<user guid=\"" + other + "\" lastsync=\"20240301120000\"/></groupwise></sync></telvonia>");
				// ResetSync rewrites only this user's lastsync and serverlastsync attributes to
				// fixed values and leaves the other user's element as it was. The expected string
				// relies on the serializer writing " />" for empty elements.
				s.Db.ResetSync(MproGenericSyncType.groupwise, user);
				Assert.Equal("<telvonia><sync><groupwise enable=\"true\"><user guid=\"" + user + "\" lastsync=\"20010101010101\" serverlastsync=\"18990101000000\" />" +
					"<user guid=\"" + other + "\" lastsync=\"20240301120000\" /></groupwise></sync></telvonia>", s.Db.GetDatabaseXData());
				Assert.Equal(Guid.Empty, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Event, user, "GW5"));
				Assert.Equal(todo.Id, s.Db.GuidFromSyncId(MproGenericSyncType.groupwise, MproDataType.Todo, other, "GW9"));
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void ItemsAreFoundByDataAndListedOnlyWhileOpenAndAssigned()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid user = Guid.NewGuid();
				DateTime start = new DateTime(2024, 3, 4, 9, 0, 0), due = new DateTime(2024, 3, 8, 17, 0, 0);
				MproGoal goal = new MproGoal(s.App);
				goal.Create();
				goal.Title = "Open office";
				goal.Start = start;
				goal.Due = due;
				goal.Update();
				MproTodo open = NewTodo(s, "Open", user);
				MproTodo done = NewTodo(s, "Done", user);
				done.Status = s.Db.TodoDoneGuid;
				done.Update();
				NewTodo(s, "Someone else's", Guid.NewGuid());

				Assert.Equal(goal.Id, s.Db.GuidFromData(MproDataType.Goal, "Open office", MproAppEx_.ToUniversalTime(start), MproAppEx_.ToUniversalTime(due)));
				// Moving the start by one day breaks the match, so both dates take part in the
				// lookup along with the title.
				Assert.Equal(Guid.Empty, s.Db.GuidFromData(MproDataType.Goal, "Open office", MproAppEx_.ToUniversalTime(start).AddDays(1), MproAppEx_.ToUniversalTime(due)));
				// Same title and dates but a different data type, so no goal is found.
				Assert.Equal(Guid.Empty, s.Db.GuidFromData(MproDataType.Progress, "Open office", start, due));
				Assert.Equal(Guids(open), Guids(s.Db.GetAllGuids(MproDataType.Todo, user)));
				s.Db.DeleteRecord(MproDataType.Goal, goal.Id);
				Assert.Equal(Guid.Empty, s.Db.GuidFromData(MproDataType.Goal, "Open office", MproAppEx_.ToUniversalTime(start), MproAppEx_.ToUniversalTime(due)));
				Assert.Empty(s.Errors);
			}
		}

		/// <summary>
		/// Logs two syncs, then checks which one each "last sync" query returns, and how audits
		/// after a sync are read and stamped as synced.
		/// </summary>
		[Fact]
		public void LoggedSyncIsTheLastAndLaterEditsAreSentAndMarkedSynced()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Guid first = Guid.NewGuid(), failed = Guid.NewGuid();
				DateTime now = DateTime.UtcNow;
				// The arguments are the sync guid, a time, a tick count, outgoing and incoming
				// XML, a sequence number and a flag. The second call passes true as the flag.
				s.Db.LogSync(first, now, now.Ticks, "<o/>", "<i/>", 1, false);
				s.Db.LogSync(failed, now.AddSeconds(1), now.Ticks + 1, "<o2/>", "<i2/>", 2, true);

				Assert.Equal(first, s.Db.GetLastSync()["guid"]);
				Assert.Equal("<i/>", s.Db.GetLastSync()["xin"]);
				// The sync logged with true as its last argument is passed over by GetLastSync and
				// its Ex variants, yet GetLastSyncId returns it.
				Assert.Equal(failed, s.Db.GetLastSyncId());
				// The sync rows come back newest first.
				Assert.Equal(new object[] { failed, first }, s.Db.GetAllSyncs().Tables["sync"].Rows.Cast<DataRow>().Select(r => r["guid"]).ToArray());
				Assert.Equal(first, s.Db.GetLastSyncEx().Tables[0].Rows[0]["guid"]);
				Assert.Equal(1, s.Db.GetLastSyncExEx()["sequence"]);
				Assert.Equal(1, s.Db.GetLastSyncExEx_().Tables[0].Rows[0]["sequence"]);

				MproTodo todo = NewTodo(s, "Edited after the sync", Guid.NewGuid());
				// Audit rows after the first sync include the title written by NewTodo, one row
				// per record and column.
				DataTable audit = s.Db.GetSyncAudit(now, first).Tables["audit"];
				Assert.Contains(audit.Rows.Cast<DataRow>(), r => (Guid)r["recordid"] == todo.Id && (string)r["col"] == "title" && (string)r["data"] == "Edited after the sync");
				ArrayList updates = new ArrayList();
				foreach (DataRow r in audit.Rows)
					updates.Add(new MproUpdate(r, default(SelrerioUpdateSource)));
				DateTime synced = new DateTime(2024, 5, 6, 7, 8, 9);
				// Every audit row passed in is stamped with the given time, as the check on the
				// next line shows.
				s.Db.AuditSynced(updates, synced);
				Assert.All(s.Db.GetSyncAudit(now, first).Tables["audit"].Rows.Cast<DataRow>(), r => Assert.Equal(synced, r["synced"]));
				Assert.Equal("", s.Db.ProcessSyncReturn("<result/>", MproGenericSyncType.mpro7link));

				// In a fresh session the link version starts so that the first increment returns
				// 1. Each call adds one, and GetMproLinkVersion reads the current value.
				Assert.Equal(1, s.Db.IncrementMproLinkVersion());
				Assert.Equal(2, s.Db.IncrementMproLinkVersion());
				Assert.Equal(2, s.Db.GetMproLinkVersion());
				Assert.EndsWith(s.Db.GetMachineIdEx(), s.Db.GetMachineId());
				Assert.Empty(s.Errors);

				// the same sync logged twice is refused and reported
				s.Db.LogSync(first, now, now.Ticks, "<o/>", "<i/>", 1, false);
				// Logging a sync guid that already exists adds no row and reports exactly one
				// error.
				Assert.Single(s.Errors);
				Assert.Equal(2, s.Db.GetAllSyncs().Tables["sync"].Rows.Count);
			}
		}

		/// <summary>
		/// Shows the empty results when no sync has been logged, and that GetSyncAudit leaves out
		/// the audits tagged with the sync passed in.
		/// </summary>
		[Fact]
		public void WithoutSyncsNothingIsLastAndAFirstSyncGetsEveryAuditBesidesItsOwn()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				Assert.Null(s.Db.GetLastSync());
				Assert.Null(s.Db.GetLastSyncEx());
				Assert.Null(s.Db.GetLastSyncExEx());
				Assert.Null(s.Db.GetLastSyncExEx_());
				Assert.Equal(Guid.Empty, s.Db.GetLastSyncId());

				MproTodo before = NewTodo(s, "Before any sync", Guid.NewGuid());
				Guid sync = Guid.NewGuid();
				// While ActiveSync is set, the audits written are tagged with that sync. It is set
				// back to Guid.Empty so that later edits are not tagged.
				s.App.ActiveSync = sync;
				MproTodo own = NewTodo(s, "Written by the sync", Guid.NewGuid());
				s.App.ActiveSync = Guid.Empty;
				// With Guid.Empty no sync is excluded, so the sync's own audit is listed. Passing
				// the sync's guid hides that audit but keeps the earlier one.
				DataRow[] all = s.Db.GetSyncAudit(DateTime.MinValue, Guid.Empty).Tables["audit"].Rows.Cast<DataRow>().ToArray();
				DataRow[] sent = s.Db.GetSyncAudit(DateTime.MinValue, sync).Tables["audit"].Rows.Cast<DataRow>().ToArray();
				Assert.Contains(all, r => (Guid)r["recordid"] == own.Id);
				Assert.Contains(sent, r => (Guid)r["recordid"] == before.Id);
				Assert.DoesNotContain(sent, r => (Guid)r["recordid"] == own.Id);
				Assert.Empty(s.Errors);
			}
		}

		/// <summary>
		/// Runs the housekeeping passes in turn: purge, shrink, clearing link audits and RTF
		/// conversion.
		/// </summary>
		[Fact]
		public void HousekeepingPurgesDeletedRowsClearsSyncAuditsAndConvertsLongTextToRtf()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal keep = new MproGoal(s.App);
				keep.Create();
				keep.Title = "Keep";
				keep.Requirements = "abc";
				keep.Update();
				MproGoal drop = new MproGoal(s.App);
				drop.Create();
				drop.Title = "Drop";
				drop.Update();
				MproTodo gone = NewTodo(s, "Gone", Guid.NewGuid());
				MproTodo stay = NewTodo(s, "Stay", Guid.NewGuid());
				s.Db.DeleteRecord(MproDataType.Goal, drop.Id);
				s.Db.DeleteRecord(MproDataType.Todo, gone.Id);

				s.Db.PurgeDeletedItems();
				Assert.True(s.Db.Exists(MproDataType.Goal, keep.Id));
				Assert.False(s.Db.Exists(MproDataType.Goal, drop.Id));
				Assert.True(s.Db.Exists(MproDataType.Todo, stay.Id));
				Assert.False(s.Db.Exists(MproDataType.Todo, gone.Id));
				// Only the absence of errors, checked at the end, is asserted for the shrink.
				s.Db.ShrinkDatabase();

				s.Db.LogSync(Guid.NewGuid(), DateTime.UtcNow, 1, "", "", 1, false);
				// Removes every logged sync and every audit row, including the audits written by
				// the setup above.
				s.Db.ClearMproLinkAudits();
				Assert.Empty(s.Db.GetAllSyncs().Tables["sync"].Rows);
				Assert.Empty(s.Db.GetSyncAudit(DateTime.MinValue, Guid.Empty).Tables["audit"].Rows);

				// Plain text "abc" in Requirements is wrapped into an RTF document that still
				// holds the text.
				s.Db.ConvertToRTF();
				MproGoal stored = new MproGoal(s.App);
				stored.Load(keep.Id);
				Assert.StartsWith(@"{\rtf1", stored.Requirements);
				Assert.Contains("abc", stored.Requirements);
				// converting again loads RTF as RTF instead of wrapping it as text a second time
				s.Db.ConvertToRTF();
				stored.Load(keep.Id);
				Assert.StartsWith(@"{\rtf1", stored.Requirements);
				// In this verbatim string, two backslashes would mean the RTF header had been
				// escaped as text during a second wrap.
				Assert.DoesNotContain(@"\\rtf1", stored.Requirements);
				Assert.Empty(s.Errors);
			}
		}

		/// <summary>
		/// Shows that due dates are stored in UTC and read back in local time, shifted by a server
		/// offset when one is set.
		/// </summary>
		[Fact]
		public void DatesFollowTheServerUtcOffsetWhenOneIsSet()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				DateTime noon = DateTime.Now.Date.AddHours(12);
				MproTodo todo = NewTodo(s, "Meeting", Guid.NewGuid());
				todo.Due = noon;
				todo.Update();
				todo.Load(todo.Id);
				DateTime stored = (DateTime)todo.Dr["due"];
				Assert.Equal(noon.ToUniversalTime(), stored);
				Assert.Equal(noon, todo.Due);
				try
				{
					// An offset of -300 moves the read due date five hours before the stored UTC
					// value: -300 / 60 = -5 hours. ToUniversalTime is unaffected by this offset.
					MproAppEx_.Mpro7NetUtc = -300;
					Assert.Equal(stored.AddHours(-5), todo.Due);
					Assert.Equal(noon.ToUniversalTime(), MproAppEx_.ToUniversalTime(noon));
				}
				finally
				{
					// Runs in finally, so the static offset is reset even when an assertion above
					// throws.
					MproAppEx_.Mpro7NetUtc = 0;
				}
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void Base64RoundTripsAndBadInputReachesTheErrorEvent()
		{
			// The base64 helpers use UTF-8 for strings, so "Grüße" gives the same result as
			// Convert.ToBase64String on its UTF-8 bytes.
			using (TelvoNiaSession s = new TelvoNiaSession(false))
			{
				string encoded = s.App.base64Encode("Grüße");
				Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("Grüße")), encoded);
				Assert.Equal("Grüße", s.App.base64Decode(encoded));
				Assert.Equal(new byte[] { 1, 2, 250 }, s.App.base64DecodeEx(s.App.base64Encode(new byte[] { 1, 2, 250 })));
				Assert.Empty(s.Errors);

				Assert.Equal("", s.App.base64Decode("not base64!"));
				Assert.Null(s.App.base64DecodeEx("not base64!"));
				Assert.Equal("", s.App.base64Encode((byte[])null));
				// Each of the three bad inputs returns an empty value and reports one error. That
				// makes three in all, since the good calls added none.
				Assert.Equal(3, s.Errors.Count);
			}
		}

		/// <summary>
		/// A Goal day counts 8 hours when read: 2 days and 3 hours give 2 × 8 + 3 = 19 hours, and a
		/// comma between parts is accepted.
		/// </summary>
		[Fact]
		public void DurationsReadAndWriteTheirUnits()
		{
			Assert.Equal(TimeSpan.FromHours(19), MproItem.FromDurationString(MproDataType.Goal, "2 days, 3 hours"));
			Assert.Equal(new TimeSpan(7, 2, 30, 0), MproItem.FromDurationString(MproDataType.Todo, "1 week  2 hours 30 minutes"));
			// A month and a year together read as 395 days, whatever their order.
			Assert.Equal(TimeSpan.FromDays(395), MproItem.FromDurationString(MproDataType.Todo, "1 month 1 year"));
			// a bad number stops the reading and keeps what came before it
			Assert.Equal(TimeSpan.FromHours(2), MproItem.FromDurationString(MproDataType.Todo, "2 hours x minutes 5 days"));

			// Writing reverses the 8-hour Goal day: 19 hours become 2 days and 3 hours.
			Assert.Equal("2 days 3 hours", MproItem.ToDurationString(MproDataType.Goal, TimeSpan.FromHours(19)));
			Assert.Equal("", MproItem.ToDurationString(MproDataType.Goal, TimeSpan.Zero));
			Assert.Equal("1 day 2 hours 30 minutes", MproItem.ToDurationString(MproDataType.Todo, new TimeSpan(1, 2, 30, 0)));
			Assert.Equal("", MproItem.ToDurationString(MproDataType.Todo, TimeSpan.FromSeconds(59)));

			// The sign is written once, in front. Minutes are dropped, so -2 days, 5 hours and 10
			// minutes become "-2 days 5 hours".
			Assert.Equal("-2 days 5 hours", MproItem.ToCalendarDurationString(new TimeSpan(-2, -5, -10, 0)));
			// -30 minutes has no whole hour, and the result is "0 hours" instead of an empty
			// string.
			Assert.Equal("0 hours", MproItem.ToCalendarDurationString(TimeSpan.FromMinutes(-30)));
		}

		[Fact]
		public void CompressedDataIsUnpackedAgain()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				// 503 highly repetitive bytes, so the compressed form is shorter than the input.
				byte[] image = Encoding.ASCII.GetBytes(new string('x', 500) + "end");
				byte[] zipped = MproItem.ZipImage(image);
				Assert.True(zipped.Length < image.Length);
				Assert.Equal(image, MproItem.UnzipImage(zipped));
				// Bytes that cannot be unpacked give null rather than an exception.
				Assert.Null(MproItem.UnzipImage(new byte[] { 255, 255, 255 }));

				MproTodo zippedText = NewTodo(s, "Zipped", Guid.NewGuid());
				// The description holds base64 of the zipped bytes inside a text element marked
				// compressed. ConvertToRTF unpacks it before wrapping it as RTF.
				zippedText.Description = "<text compressed=\"true\">" + Convert.ToBase64String(MproItem.ZipImage(Encoding.UTF8.GetBytes("zipped words"))) + "</text>";
				zippedText.Update();
				MproTodo wrappedText = NewTodo(s, "Wrapped", Guid.NewGuid());
				wrappedText.Description = "<text compressed=\"false\">plain words</text>";
				wrappedText.Update();
				s.Db.ConvertToRTF();
				zippedText.Load(zippedText.Id);
				wrappedText.Load(wrappedText.Id);
				Assert.StartsWith(@"{\rtf1", zippedText.Description);
				Assert.Contains("zipped words", zippedText.Description);
				Assert.Contains("plain words", wrappedText.Description);
				// With compressed set to false, the wrapper element is removed and only the inner
				// text is kept.
				Assert.DoesNotContain("compressed", wrappedText.Description);
				Assert.Empty(s.Errors);
			}
		}

		[Fact]
		public void AuthorFlagsAreReadFromTheStoredItemData()
		{
			using (TelvoNiaSession s = new TelvoNiaSession())
			{
				MproGoal goal = new MproGoal(s.App);
				goal.Create();
				goal.Title = "Flagged";
				goal.DueByAuthor = true;
				goal.Update();
				MproGoal stored = new MproGoal(s.App);
				stored.Load(goal.Id);

				Assert.True(MproItem.GetDueByAuthor(stored.XData));
				Assert.False(MproItem.GetStartByAuthor(stored.XData));
				// This string is not well-formed XML because the flags element is never closed, so
				// the flag reads false despite its attribute. An empty string reads false too.
				Assert.False(MproItem.GetDueByAuthor("<Goal><flags duebyauthor=\"true\"></Goal>"));
				Assert.False(MproItem.GetStartByAuthor(""));
				Assert.Empty(s.Errors);
			}
		}
	}
}
