/*
 * Runs the MproGroupWise connector against a GroupWise object library and checks the results
 * through that library's own mailbox view. Open runs the connector's required setup order:
 * Connect, Login, CheckFields, then LoadFolders. Records are pushed in as XML built by Rec, and
 * read back as XML collected by Read. Mailbox and Items then inspect what landed in the folders,
 * independently of the connector. A unique user name per test instance keeps each test's items
 * apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using GroupwareTypeLibrary;
using MproGroupWise;
using Xunit;

namespace BackEnd.Tests
{
	// The jobs of MproGroupWise against the in-memory GroupWise stand-in; each test has a mailbox of its own.
	public class GroupWiseTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets a fresh, unique mailbox
		/// name.
		/// </summary>
		string user = "u" + Guid.NewGuid().ToString("N");

		GroupWise Open()
		{
			GroupWise gw = new GroupWise();
			// Empty handlers are attached to both connector events before any call raises them.
			gw.MproGroupWiseWait += delegate { };
			gw.MproGroupWiseStatus += delegate { };
			Assert.True(gw.Connect());
			Assert.True(gw.Login(user, "pw"));
			Assert.True(gw.CheckFields());
			Assert.True(gw.LoadFolders());
			return gw;
		}

		// The mailbox as GroupWise itself shows it.
		Account7 Mailbox()
		{
			// Logs in directly through the library's session class, outside the connector, so
			// asserts see the mailbox as it really is.
			return (Account7)((DIGWSession6)new GWSession6Class()).Login(user, null, "pw", null, null);
		}

		List<object> Items(string folder)
		{
			Folder6 f = ((DIGWFolders)((DIGWAccount7)Mailbox()).AllFolders).ItemByName(folder) as Folder6;
			DIGWMessages m = (DIGWMessages)((DIGWFolder6)f).Messages;
			List<object> items = new List<object>();
			// The message collection is indexed from 1 up to Count.
			for (int i = 1; i <= m.Count; i++)
				items.Add(m.Item(i));
			return items;
		}

		static XmlNode Rec(string id, string mproid, string fields)
		{
			XmlDocument d = new XmlDocument();
			// The id and mproid are pasted into the attribute text without escaping, so callers
			// pass only plain values.
			d.LoadXml("<record id='" + id + "' mproid='" + mproid + "'>" + fields + "</record>");
			return d.DocumentElement;
		}

		static XmlDocument Read(Action<XmlTextWriter> job)
		{
			StringWriter s = new StringWriter();
			XmlTextWriter w = new XmlTextWriter(s);
			// Everything the job writes is wrapped in one root element "r", so several records
			// still parse as a single document.
			w.WriteStartElement("r");
			job(w);
			w.WriteEndElement();
			XmlDocument d = new XmlDocument();
			d.LoadXml(s.ToString());
			return d;
		}

		static string Text(XmlDocument d, string xpath)
		{
			XmlNode n = d.SelectSingleNode(xpath);
			// A missing node gives null rather than an exception.
			return n == null ? null : n.InnerText;
		}

		/// <summary>
		/// A to-do record with a title, a yyyyMMddHHmmss due date and a priority. Several tests
		/// push it unchanged.
		/// </summary>
		const string TodoFields = "<field id='700'>Call Bob</field><field id='702'>20250115100000</field><field id='704'>1</field>";

		static void PushGoalTodoAndEvent(GroupWise gw, string mproid, string todoMproid)
		{
			gw.UpdateGoal(Rec("", mproid, "<field id='450'>Launch</field><field id='454'>20250101090000</field><field id='455'>20250301170000</field><field id='461'>1</field>"));
			gw.UpdateTodo(Rec("", todoMproid, TodoFields));
			gw.UpdateEvent(Rec("", mproid, "<field id='730'>Review</field><field id='732'>20250120140000</field><field id='4055'>20250120150000</field>"));
		}

		[Fact]
		public void ConnectsLogsInAndSetsUpTheMailboxOnce()
		{
			using (GroupWise gw = Open())
			using (GroupWise again = Open())
			using (GroupWise wrong = new GroupWise())
			{
				// A second connector on the same user also opens, while a wrong password fails at
				// Login after Connect has already succeeded.
				Assert.True(wrong.Exists());
				Assert.True(wrong.Connect());
				Assert.False(wrong.Login(user, "other"));
			}
			DIGWFieldDefinitions defs = (DIGWFieldDefinitions)((DIGWAccount7)Mailbox()).FieldDefinitions;
			// Setup creates the MPRO_ID and MPRO_TYPE string fields on the mailbox and leaves the
			// folders empty.
			Assert.NotNull(defs.Item("MPRO_ID", FieldTypeConstants.egwString));
			Assert.NotNull(defs.Item("MPRO_TYPE", FieldTypeConstants.egwString));
			Assert.Empty(Items("Mpro_Goals"));
			Assert.Empty(Items("Mpro_Todos"));
			Assert.Empty(Items("Contacts"));
		}

		[Fact]
		public void PushesGoalTodoAndEventAndUpdatesByMessageId()
		{
			string mproid = Guid.NewGuid().ToString();
			using (GroupWise gw = Open())
			{
				// The body is sent compressed and read back as plain text below. The PRIVATE token
				// marks the task private.
				gw.UpdateGoal(Rec("", mproid, "<field id='450'>Launch</field><field id='453'>" + System.Security.SecurityElement.Escape(Compressed("Ship it")) + "</field><field id='454'>20250101090000</field><field id='455'>20250301170000</field><field id='459'>Done</field><field id='461'>1</field><token name='PRIVATE' value='1'/>"));
				gw.UpdateTodo(Rec("", mproid, TodoFields));
				gw.UpdateEvent(Rec("", mproid, "<field id='730'>Review</field><field id='732'>20250120140000</field><field id='4055'>20250120150000</field><field id='738'>Room 4</field>"));
				// A record whose date cannot be parsed adds no second task, as the single-item
				// assert on Mpro_Todos below shows.
				gw.UpdateTodo(Rec("", mproid, "<field id='700'>No date</field><field id='702'>someday</field>"));

				DIGWTask6 goal = (DIGWTask6)Assert.Single(Items("Mpro_Goals"));
				Assert.Equal("Launch", ((DIGWFormattedText)goal.Subject).PlainText);
				Assert.Equal("Ship it", ((DIGWFormattedText)goal.BodyText).RTF);
				Assert.Equal(new DateTime(2025, 1, 1, 9, 0, 0), goal.StartDate);
				Assert.Equal(new DateTime(2025, 3, 1, 17, 0, 0), goal.DueDate);
				Assert.True(goal.Completed);
				Assert.Equal(1, goal.TaskPriority);
				Assert.True(goal.Private);
				DIGWTask6 todo = (DIGWTask6)Assert.Single(Items("Mpro_Todos"));
				Assert.Equal(new DateTime(2025, 1, 15, 10, 0, 0), todo.DueDate);
				// A to-do gets its start date set to its due date.
				Assert.Equal(todo.StartDate, todo.DueDate);
				DIGWAppointment7 ev = (DIGWAppointment7)Assert.Single(Items("Calendar"), i => i is Appointment7);
				Assert.Equal("Room 4", ev.Place);
				Assert.Equal(new DateTime(2025, 1, 20, 15, 0, 0), ev.EndDate);

				// A record carrying the MessageID updates that same task in place. The next
				// record, with a dash-separated date, changes nothing, so the subject stays "Call
				// Bob back".
				gw.UpdateTodo(Rec(todo.MessageID, mproid, "<field id='700'>Call Bob back</field><field id='702'>20250116100000</field><field id='703'>Done</field>"));
				gw.UpdateTodo(Rec(todo.MessageID, mproid, "<field id='700'>Bad</field><field id='702'>2025-01-17</field>"));
				Assert.Same(todo, Assert.Single(Items("Mpro_Todos")));
				Assert.Equal("Call Bob back", ((DIGWFormattedText)todo.Subject).PlainText);
				Assert.True(todo.Completed);
				gw.UpdateTodo(Rec(todo.MessageID, mproid, "<field id='702'>20250116100000</field><field id='704'>3</field>"));
				Assert.Equal(3, todo.TaskPriority);
				// The priority text "CP" is expected to give priority 4.
				gw.UpdateTodo(Rec(todo.MessageID, mproid, "<field id='702'>20250116100000</field><field id='704'>CP</field>"));
				Assert.Equal(4, todo.TaskPriority);
			}
		}

		[Fact]
		public void ReadsBackWhatChangedAndHandsBackItemsMadeInGroupWise()
		{
			string mproid = Guid.NewGuid().ToString();
			using (GroupWise gw = Open())
			{
				PushGoalTodoAndEvent(gw, mproid, mproid);
				DateTime yesterday = DateTime.Now.AddDays(-1);

				// Only items changed since the given time are returned; asking from tomorrow
				// yields no records.
				XmlDocument goals = Read(w => gw.GetReturnGoals(w, yesterday));
				Assert.Equal("Launch", Text(goals, "//record[@type='Goal'][@mproid='" + mproid + "']/field[@id='450']"));
				Assert.Equal("On Track", Text(goals, "//field[@id='459']"));
				XmlDocument todos = Read(w => gw.GetReturnTodos(w, yesterday));
				Assert.Single(todos.SelectNodes("//record"));
				Assert.Equal("20250115100000", Text(todos, "//record[@type='Todo'][@mproid='" + mproid + "']/field[@id='702']"));
				Assert.Equal("To Do", Text(todos, "//field[@id='703']"));
				Assert.Equal("1", Text(todos, "//field[@id='704']"));
				XmlDocument events = Read(w => gw.GetReturnEvents(w, yesterday));
				Assert.Equal("20250120150000", Text(events, "//record[@type='Event']/field[@id='4055']"));
				Assert.Empty(Read(w => gw.GetReturnTodos(w, DateTime.Now.AddDays(1))).SelectNodes("//record"));

				// A task made in GroupWise is tagged with an empty id when read, then handed back and untagged.
				DIGWTask6 made = (DIGWTask6)((DIGWMessages)((DIGWFolder6)((DIGWFolders)((DIGWAccount7)Mailbox()).AllFolders).ItemByName("Calendar")).Messages).Add("GW.MESSAGE.TASK", (int)MessageBoxTypeConstants.egwPersonal, null);
				((DIGWFormattedText)made.Subject).PlainText = "Made in GroupWise";
				// A task with no MPRO_ID field is returned with Guid.Empty as its mproid.
				Assert.Equal(Guid.Empty.ToString(), Read(w => gw.GetReturnTodos(w, yesterday)).SelectSingleNode("//record[field='Made in GroupWise']/@mproid").Value);
				XmlDocument synced = Read(w => gw.GetSyncedItems(w));
				Assert.Equal(made.MessageID, synced.SelectSingleNode("//record[@type='Todo']/@id").Value);
				Assert.Single(synced.SelectNodes("//record"));
				// GetSyncedItems returns the hand-made task by its MessageID and strips its custom
				// fields.
				Assert.Equal(0, ((DIGWFields)made.Fields).Count);
			}
		}

		[Fact]
		public void DeletesOneItemAndAllTaggedItems()
		{
			string mproid = Guid.NewGuid().ToString();
			using (GroupWise gw = Open())
			{
				PushGoalTodoAndEvent(gw, mproid, mproid);
				string goal = ((DIGWTask6)Items("Mpro_Goals")[0]).MessageID;
				string todo = ((DIGWTask6)Items("Mpro_Todos")[0]).MessageID;
				string ev = ((DIGWAppointment7)Items("Calendar").Find(i => i is Appointment7)).MessageID;

				// Passing the event's id to DeleteGoal removes nothing, so all three pushed items
				// stay in Calendar.
				gw.DeleteGoal(ev);
				Assert.Equal(3, Items("Calendar").Count);
				gw.DeleteGoal(goal);
				gw.DeleteTask(todo);
				gw.DeleteEvent(ev);
				Assert.Empty(Items("Calendar"));

				// After the second push, DeleteMproItems removes the items tagged with the guid
				// and with "17". Only the task tagged "not an id" stays.
				PushGoalTodoAndEvent(gw, mproid, "17");
				gw.UpdateTodo(Rec("", "not an id", TodoFields));
				gw.DeleteMproItems();
				DIGWTask6 left = (DIGWTask6)Assert.Single(Items("Calendar"));
				Assert.Equal("not an id", (string)((DIGWField)((DIGWFields)left.Fields).Item("MPRO_ID", FieldTypeConstants.egwString)).Value);
			}
		}

		[Fact]
		public void ReadsTheServerTime()
		{
			using (GroupWise gw = Open())
			{
				DateTime before = DateTime.Now.AddSeconds(-1);
				// The server time is written as yyyyMMddHHmmss and must fall within a second of
				// the local clock.
				DateTime t = DateTime.ParseExact(Text(Read(w => gw.GetServerTime(w)), "//servertime"), "yyyyMMddHHmmss", null);
				Assert.InRange(t, before, DateTime.Now.AddSeconds(1));
				Assert.Empty(Items("Calendar"));
			}
		}

		[Fact]
		public void ExpandsLongTexts()
		{
			Assert.Equal("Ship it, ünd fast", GroupWise.GetLongText(Compressed("Ship it, ünd fast")));
			// Text marked as not compressed comes back as it is, and input that is not XML is
			// returned unchanged.
			Assert.Equal("plain", GroupWise.GetLongText("<text compressed=\"false\">plain</text>"));
			Assert.Equal("not xml", GroupWise.GetLongText("not xml"));
		}

		// A long text as the product stores it, compressed with the same Zip component.
		static string Compressed(string s)
		{
			byte[] packed;
			using (Chilkat.Zip z = new Chilkat.Zip())
			{
				z.NewZip("t.zip");
				// The entry's bytes from Copy are taken while the zip object is still open, then
				// base64-encoded into the text element.
				packed = z.AppendData("t", Encoding.UTF8.GetBytes(s)).Copy();
			}
			return "<text compressed=\"true\">" + Convert.ToBase64String(packed) + "</text>";
		}
	}
}
