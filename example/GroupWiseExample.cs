using System;
using System.IO;
using System.Text;
using System.Xml;
using MproGroupWise;

namespace Example
{
	// The jobs of MproGroupWise, run against the in-memory GroupWise stand-in (stubs/GroupWise).
	static class GroupWiseExample
	{
		public static int Run()
		{
			using (GroupWise gw = new GroupWise())
			{
				gw.MproGroupWiseWait += delegate { };
				gw.MproGroupWiseStatus += delegate { };
				DateTime since = DateTime.Now.AddMinutes(-1);

				Console.WriteLine("Exists: " + gw.Exists() + ", Connect: " + gw.Connect() + ", Login: " + gw.Login("demo", "secret"));
				Console.WriteLine("CheckFields: " + gw.CheckFields() + ", LoadFolders: " + gw.LoadFolders());

				// Push: a goal with a compressed description, a to-do, an event, and a to-do whose date is not a date (left alone).
				string text = Compressed("Ship the site by March.");
				gw.UpdateGoal(Record("", Guid.NewGuid().ToString(), "450", "Launch the site", "453", text, "454", "20250101090000", "455", "20250301170000", "461", "1", "459", "On Track"));
				gw.UpdateTodo(Record("", Guid.NewGuid().ToString(), "700", "Call Bob", "702", "20250115100000", "704", "2"));
				gw.UpdateEvent(Record("", Guid.NewGuid().ToString(), "730", "Review", "732", "20250120140000", "4055", "20250120150000", "738", "Room 4"));
				gw.UpdateTodo(Record("", Guid.NewGuid().ToString(), "700", "No date", "702", "someday"));

				// Read back what changed, then send a to-do back as read, changed: it updates the same item.
				Console.WriteLine("GetReturnGoals: " + Xml(w => gw.GetReturnGoals(w, since)));
				XmlDocument todos = new XmlDocument();
				todos.LoadXml(Xml(w => gw.GetReturnTodos(w, since)));
				Console.WriteLine("GetReturnTodos (without the to-do dated 'someday'): " + todos.OuterXml);
				XmlNode todo = todos.SelectSingleNode("//record");
				todo.SelectSingleNode("field[@id='703']").InnerText = "Done";
				gw.UpdateTodo(todo);
				Console.WriteLine("GetReturnTodos after the update: " + Xml(w => gw.GetReturnTodos(w, since)));
				XmlDocument events = new XmlDocument();
				events.LoadXml(Xml(w => gw.GetReturnEvents(w, since)));
				Console.WriteLine("GetReturnEvents: " + events.OuterXml);

				// An item tagged with an old numeric id is handed back once and untagged.
				gw.UpdateTodo(Record("", "17", "700", "Old to-do", "702", "20240101090000"));
				Console.WriteLine("GetSyncedItems: " + Xml(w => gw.GetSyncedItems(w)));

				gw.DeleteEvent(events.SelectSingleNode("//record/@id").Value);
				Console.WriteLine("DeleteEvent, then GetReturnEvents: " + Xml(w => gw.GetReturnEvents(w, since)));
				gw.DeleteMproItems();
				Console.WriteLine("DeleteMproItems, then GetReturnGoals: " + Xml(w => gw.GetReturnGoals(w, since)) + ", GetReturnTodos: " + Xml(w => gw.GetReturnTodos(w, since)));

				Console.WriteLine("GetServerTime: " + Xml(w => gw.GetServerTime(w)));
				Console.WriteLine("GetLongText(" + text + "): " + GroupWise.GetLongText(text));
			}
			return 0;
		}

		// <record id mproid><field id>value</field>...</record> from pairs of field id and value.
		static XmlNode Record(string id, string mproid, params string[] fields)
		{
			XmlDocument d = new XmlDocument();
			XmlElement r = d.CreateElement("record");
			r.SetAttribute("id", id);
			r.SetAttribute("mproid", mproid);
			for (int i = 0; i < fields.Length; i += 2)
			{
				XmlElement f = d.CreateElement("field");
				f.SetAttribute("id", fields[i]);
				f.InnerText = fields[i + 1];
				r.AppendChild(f);
			}
			return d.AppendChild(r);
		}

		// What a job writes, inside <records>.
		static string Xml(Action<XmlTextWriter> job)
		{
			StringWriter s = new StringWriter();
			XmlTextWriter w = new XmlTextWriter(s);
			w.WriteStartElement("records");
			job(w);
			w.WriteEndElement();
			return s.ToString();
		}

		// A long text as the product stores it: <text compressed="true">base64 of the Zip entry's compressed bytes</text>.
		static string Compressed(string s)
		{
			using (Chilkat.Zip z = new Chilkat.Zip())
			{
				z.NewZip("zip.zip");
				z.AppendData("zip.string", Encoding.UTF8.GetBytes(s));
				return "<text compressed=\"true\">" + Convert.ToBase64String(z.FirstEntry().Copy()) + "</text>";
			}
		}
	}
}
