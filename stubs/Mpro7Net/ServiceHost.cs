// Part of the stand-in for the remote web service: the client sessions (CreateApp, Poll, DestroyApp) and the dispatch
// of every other call to the library's own methods on one TelvoNia(true) opened with OpenDatabase(connection string).
// A typed call goes to the library method of its name (its "Ex" form first), its arguments taken in order; a generic
// call (GetDataSet, GetObject, CallMethod, GetZipData) names the method and its arguments in <function name="X" .../>.
// "Set<Name>" calls set the session's own value of the MproAppEx_ property <Name>. Data sets, lists and bytes go back
// BinaryFormatter-serialised and deflated as the client's Zip component reads them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using Chilkat;
using TelvoNia;
using FieldInfo = TelvoNia.FieldInfo;
using Library = TelvoNia.TelvoNia;

namespace Mpro7Net
{
	class ServiceHost
	{
		class Session
		{
			public Queue<string> Answers = new Queue<string>();
			public Dictionary<PropertyInfo, object> Values = new Dictionary<PropertyInfo, object>();
		}

		private Library db;
		private MproAppEx_ app;
		private int minBuild;
		private Dictionary<Guid, Session> sessions = new Dictionary<Guid, Session>();
		private Dictionary<PropertyInfo, object> defaults = new Dictionary<PropertyInfo, object>();
		private List<string> errors = new List<string>();

		public ServiceHost(string connection, int minBuild)
		{
			this.minBuild = minBuild;
			db = new Library(true);
			app = db.MproAppEx;
			app.MproAppExError += (a, e) => errors.Add(e.IsException ? e.Ex.Message : e.Error);
			app.MproAppExBeginWait += delegate { };
			app.MproAppExEndWait += delegate { };
			app.MproAppExCloseDatabase += delegate { };
			app.MproAppExShowProgress += delegate { };
			app.MproAppExHideProgress += delegate { };
			db.MproItemUpdated += delegate { };
			db.MproItemDeleted += delegate { };
			app.Database = db;
			db.OpenDatabase(connection);
			if (errors.Count > 0)
				throw new InvalidOperationException(string.Join("; ", errors.ToArray()));
		}

		public void Close()
		{
			db.CloseDatabase();
		}

		// An operator line: "message <caption>|<text>" or "shutdown <caption>|<text>", queued for every session.
		public void Operator(string line)
		{
			string[] words = line.Trim().Split(new char[] { ' ' }, 2);
			if (words.Length < 2 || (words[0] != "message" && words[0] != "shutdown"))
				return;
			string[] parts = words[1].Split(new char[] { '|' }, 2);
			XmlDocument x = new XmlDocument();
			XmlElement root = x.CreateElement("poll");
			root.SetAttribute("type", "message");
			root.AppendChild(x.CreateElement("caption")).InnerText = parts[0];
			XmlElement msg = (XmlElement)root.AppendChild(x.CreateElement("message"));
			msg.InnerText = parts.Length > 1 ? parts[1] : "";
			msg.SetAttribute("shutdown", (words[0] == "shutdown").ToString().ToLower());
			lock (sessions)
			{
				foreach (Session s in sessions.Values)
					s.Answers.Enqueue(root.OuterXml);
			}
		}

		public object Call(string method, object[] args)
		{
			lock (sessions)
			{
				Guid id = (Guid)args[0];
				if (method == "CreateApp")
					return CreateApp(id, (string)args[1]);
				Session s;
				if (!sessions.TryGetValue(id, out s))
					throw new InvalidOperationException("No session " + id + ": CreateApp first");
				if (method == "DestroyApp")
				{
					sessions.Remove(id);
					return null;
				}
				if (method == "Poll")
					return s.Answers.Count > 0 ? s.Answers.Dequeue() : "<poll type=\"none\"/>";

				foreach (KeyValuePair<PropertyInfo, object> d in defaults)
					d.Key.SetValue(app, s.Values.ContainsKey(d.Key) ? s.Values[d.Key] : d.Value, null);

				string name = method;
				object[] given = new object[args.Length - 1];
				Array.Copy(args, 1, given, 0, given.Length);
				Dictionary<string, object> named = null;
				bool generic = method == "GetDataSet" || method == "GetObject" || method == "CallMethod" || method == "GetZipData";
				if (generic)
				{
					XmlDocument x = new XmlDocument();
					x.LoadXml((string)args[1]);
					XmlElement f = (XmlElement)x.DocumentElement.SelectSingleNode("function");
					name = f.GetAttribute("name");
					named = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
					foreach (XmlAttribute a in f.Attributes)
					{
						if (a.Name != "name")
							named[a.Name] = a.Value;
					}
					// a FieldInfo is sent as its FieldType, FieldName and RollType
					if (named.ContainsKey("FieldName"))
					{
						named["fi"] = new FieldInfo((FieldInfo.FieldDataType)Enum.Parse(typeof(FieldInfo.FieldDataType), (string)named["FieldType"]),
							(string)named["FieldName"], (FieldInfo.FieldRollType)Enum.Parse(typeof(FieldInfo.FieldRollType), (string)named["RollType"]));
						named.Remove("FieldType");
						named.Remove("FieldName");
						named.Remove("RollType");
					}
				}

				long ticks = db.GetLastAuditTicks();
				errors.Clear();
				object result = null;
				try
				{
					if (!SetSessionValue(s, name, generic ? new List<object>(named.Values).ToArray() : given) && !Serve(name, given, named, ref result))
						result = Invoke(name, given, named);
				}
				catch (Exception ex)
				{
					Exception e = ex is TargetInvocationException ? ex.InnerException : ex;
					Console.Error.WriteLine(name + ": " + e);
					errors.Add(e.Message);
				}
				if (errors.Count > 0)
					throw new InvalidOperationException(name + ": " + string.Join("; ", errors.ToArray()));

				// the other sessions learn at their next poll that the data (or the configuration) changed
				bool config = name.StartsWith("Put");
				if (config || db.GetLastAuditTicks() != ticks)
				{
					foreach (KeyValuePair<Guid, Session> o in sessions)
					{
						if (o.Key != id)
							o.Value.Answers.Enqueue("<poll type=\"syncnotification\" configsync=\"" + config.ToString().ToLower() + "\"/>");
					}
				}

				if (method == "GetZipData" || typeof(TelvoNia.Mpro7Net.Service).GetMethod(method).ReturnType == typeof(byte[]))
					return Pack(result);
				return result;
			}
		}

		string CreateApp(Guid id, string xml)
		{
			XmlDocument x = new XmlDocument();
			x.LoadXml(xml);
			int build;
			int.TryParse(x.DocumentElement.GetAttribute("build"), out build);
			if (build < minBuild)
				return "<mpro7net><build minimum=\"" + minBuild + "\"/></mpro7net>";
			sessions[id] = new Session();
			Console.WriteLine("session " + id + " machine " + x.DocumentElement.GetAttribute("machine") + " build " + build);
			int utc = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
			return "<mpro7net utc=\"" + utc + "\" analysis=\"" + app.AnalysisExists.ToString().ToLower()
				+ "\" analysisv3=\"" + app.AnalysisV3Exists.ToString().ToLower()
				+ "\" analysisv4=\"" + app.AnalysisV4Exists.ToString().ToLower() + "\">ok</mpro7net>";
		}

		bool SetSessionValue(Session s, string name, object[] values)
		{
			if (!name.StartsWith("Set") || values.Length != 1)
				return false;
			PropertyInfo p = typeof(MproAppEx_).GetProperty(name.Substring(3), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			object v;
			if (p == null || !p.CanWrite || !TryConvert(values[0], p.PropertyType, out v))
				return false;
			if (!defaults.ContainsKey(p))
				defaults[p] = p.GetValue(app, null);
			s.Values[p] = v;
			p.SetValue(app, v, null);
			return true;
		}

		// The calls that no library member of the same name and arguments serves: the session's bridge goals, the goals the
		// last ToLevel caching expanded, and the calls whose arguments the member takes in another form.
		bool Serve(string name, object[] given, Dictionary<string, object> named, ref object result)
		{
			switch (name)
			{
				case "GetBridgeGoalsEx":
					result = app.BridgeGoals;
					return true;
				case "ClearBridgeGoalsEx":
					app.ClearBridgeGoals();
					return true;
				case "GetExpandedGoals":
					result = db.ExpandedGoals;
					return true;
				case "GetRecordList":
					// GetTodoList, GetEventList or GetProgressUpdateList by the data type sent
					result = Invoke("Get" + ((string)given[0] == "Progress" ? "ProgressUpdate" : given[0]) + "List", given.Skip(1).ToArray(), null);
					return true;
				case "RefreshRollups":
					int percent = 0;
					db.RefreshRollups(new ArrayList { named["fi"] }, ref percent);
					return true;
				case "CreateAnalysisExtensionsV3":
					db.CreateAnalysisExtensionsV3(false);
					return true;
			}
			if (!name.StartsWith("CacheSubGoals"))
				return false;
			result = CacheSubGoals(name, given);
			return true;
		}

		// CacheSubGoals(Ex) and CacheSubGoalsToLevel(Ex): (parents, hideDone, viewFilter, activeFilter, leadPerson, [slvl,]
		// strategicGoal[, fields]) cached for every parent as the library's local mode caches them (the forms without fields
		// through the overloads without fields) and answered as one data set; the ToLevel forms fill ExpandedGoals.
		DataSet CacheSubGoals(string name, object[] a)
		{
			bool toLevel = name.StartsWith("CacheSubGoalsToLevel");
			string fields = name.EndsWith("Ex") ? (string)a[a.Length - 1] : null;
			object parents;
			TryConvert(a[0], typeof(ArrayList), out parents);
			bool hideDone = (bool)a[1];
			MproFilter view = (Guid)a[2] == Guid.Empty ? null : (MproFilter)Item(typeof(MproFilter), a[2].ToString());
			MproFilter active = (Guid)a[3] == Guid.Empty ? null : (MproFilter)Item(typeof(MproFilter), a[3].ToString());
			Guid lead = (Guid)a[4], strategic = (Guid)a[toLevel ? 6 : 5];
			int lvl;
			if (!toLevel || !int.TryParse((string)a[5], out lvl))
				lvl = 999;
			DataSet ds = new DataSet();
			if (toLevel)
				db.ExpandedGoals.Clear();
			foreach (Guid g in (ArrayList)parents)
			{
				int clv = lvl;
				if (!toLevel && fields == null)
					db.GetFilteredSubGoalsEx(ref ds, g, hideDone, view, active, lead, strategic);
				else if (!toLevel)
					db.GetFilteredSubGoalsEx(ref ds, g, hideDone, view, active, lead, strategic, fields);
				else
				{
					db.ExpandedGoals.Add(g);
					if (fields == null)
						db.GetFilteredSubGoalsToLevel(ref ds, g, hideDone, view, active, lead, ref clv, strategic);
					else
						db.GetFilteredSubGoalsToLevelEx(ref ds, g, hideDone, view, active, lead, ref clv, strategic, fields);
				}
			}
			return ds;
		}

		object Invoke(string name, object[] given, Dictionary<string, object> named)
		{
			List<string> names = new List<string>();
			names.Add(name + "Ex");
			names.Add(name);
			// a service method can't be overloaded: the service names an overload with a suffix ("GetTodosTop", "GetWhoInitials1")
			foreach (string suffix in new string[] { "Ex", "Top", "1" })
			{
				if (name.EndsWith(suffix))
					names.Add(name.Substring(0, name.Length - suffix.Length));
			}
			foreach (string n in names)
			{
				foreach (MethodInfo m in typeof(Library).GetMethods(BindingFlags.Public | BindingFlags.Instance))
				{
					// by name, a transaction argument is left out: none crosses a call, it is passed as null
					ParameterInfo[] ps = m.GetParameters().Where(p => named == null || p.ParameterType.Name != "SqlTransaction").ToArray();
					if (m.Name != n || ps.Length != (named != null ? named.Count : given.Length))
						continue;
					object[] values = new object[m.GetParameters().Length];
					bool ok = true;
					for (int i = 0; i < ps.Length && ok; i++)
					{
						object v = null;
						if (named == null)
							v = given[i];
						else
							ok = named.TryGetValue(ps[i].Name, out v);
						ok = ok && TryConvert(v, ps[i].ParameterType, out values[ps[i].Position]);
					}
					if (ok)
						return m.Invoke(db, values);
				}
			}
			throw new MissingMethodException("TelvoNia", name);
		}

		// Turns a call's argument (text of an XML attribute, or a value of the SOAP call) into the parameter's type.
		bool TryConvert(object v, Type t, out object result)
		{
			result = v;
			try
			{
				if (v == null || t.IsInstanceOfType(v))
					return v != null || !t.IsValueType;
				if (v is byte[] && t == typeof(ArrayList))
				{
					using (MemoryStream stm = new MemoryStream((byte[])v))
					{
						result = new BinaryFormatter().Deserialize(stm);
					}
					return true;
				}
				string s = v as string;
				if (s == null)
					return false;
				if (t == typeof(Guid))
					result = new Guid(s);
				else if (t.IsEnum)
					result = Enum.Parse(t, s);
				else if (t == typeof(DateTime))
					result = DateTime.ParseExact(s, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
				else if (t == typeof(ArrayList))
				{
					ArrayList a = new ArrayList();
					foreach (string g in s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
						a.Add(new Guid(g));
					result = a;
				}
				else if (typeof(MproItem).IsAssignableFrom(t))
					result = Item(t, s);
				else
					result = Convert.ChangeType(s, t);
				return result != null;
			}
			catch (FormatException)
			{
				return false;
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (InvalidCastException)
			{
				return false;
			}
		}

		// An item of type t: the one stored under the guid s, or a new item of the data type named s.
		MproItem Item(Type t, string s)
		{
			Guid g;
			bool stored = Guid.TryParse(s, out g);
			foreach (Type c in typeof(MproItem).Assembly.GetTypes())
			{
				ConstructorInfo ctor = c.GetConstructor(new Type[] { typeof(MproAppEx_) });
				if (c.IsAbstract || !t.IsAssignableFrom(c) || ctor == null)
					continue;
				MproItem itm = (MproItem)ctor.Invoke(new object[] { app });
				if (stored)
				{
					itm.Load(g);
					return itm;
				}
				if (itm.DataType.ToString() == s)
					return itm;
			}
			return null;
		}

		static byte[] Pack(object o)
		{
			if (o == null)
				return null;
			byte[] data = o as byte[];
			if (data == null)
			{
				using (MemoryStream stm = new MemoryStream())
				{
					new BinaryFormatter().Serialize(stm, o);
					data = stm.ToArray();
				}
			}
			using (Zip zip = new Zip())
			{
				zip.NewZip("zip.zip");
				return zip.AppendData("zip.data", data).Copy();
			}
		}
	}
}
