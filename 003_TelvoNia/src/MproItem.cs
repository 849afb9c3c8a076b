/*
 * Wraps one database row for a stored item and keeps a list of the fields changed on it, with
 * shared helpers for subclasses. Property setters write into the row `dr` and record the column
 * through AddChanged. The persistence and field hooks do nothing in the base and are overridden
 * per type. GetXML and GetEmailBody read the row back out: GetXML uses the field list from the
 * overrides, GetEmailBody uses field layouts from stored configuration. Static helpers convert
 * durations to and from text, pack and unpack byte arrays with the Chilkat Zip component, and read
 * flags from the item's xdata XML. The MproAppEx property must be set before any call that reaches
 * the database.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using Chilkat;

namespace TelvoNia
{

	#region MproItem
	/// <summary>
	/// The base class for Goal, Todo, and Event
	/// </summary>
	public class MproItem
	{	

		// ticks
		public const long TicksPerDay = 864000000000;
		/// <summary>
		/// Counts use the TimeSpan tick unit of 100 nanoseconds, so 10,000 ticks make a millisecond
		/// and each larger unit builds on the last; the duration formatters divide a TimeSpan's
		/// Ticks by these.
		/// </summary>
		public const long TicksPerHour = 36000000000;
		public const long TicksPerMinute = 600000000;
		public const long TicksPerSecond = 10000000;
		public const long TicksPerMillisecond = 10000;

		// hours
		public const long MilliSecondsPerHour = 3600000;
		
		/// <summary>
		/// Derived types set this. It picks the table for Exists, the datatype attribute in GetXML,
		/// the email config key in GetEmailBody, and the root element name that DueByAuthor
		/// creates.
		/// </summary>
		protected MproDataType dataType;

		//
		// HELPER
		//

		protected void AddChanged(FieldInfo.FieldDataType type, string name)
		{
			// start by checking for a duplicate
			bool found = false;
			// Fields are matched by name only, so a repeat change keeps the first entry and its
			// type; each field then appears once, in the order it was first changed.
			foreach (FieldInfo fi in changed)
			{
				if (fi.FieldName == name)
				{
					found = true; break;
				}
			}

			// now add it if not a duplicate
			if (!found) changed.Add(new FieldInfo(type, name));
		}
		/// <summary>
		/// Same name-only duplicate check; an existing entry keeps its old roll type even if a
		/// different one is passed here.
		/// </summary>
		protected void AddChanged(FieldInfo.FieldDataType type, string name, FieldInfo.FieldRollType rtype)
		{
			// start by checking for a duplicate
			bool found = false;
			foreach (FieldInfo fi in changed)
			{
				if (fi.FieldName == name)
				{
					found = true; break;
				}
			}

			// now add it if not a duplicate
			if (!found) changed.Add(new FieldInfo(type, name, rtype));
		}
		// this function attempts to load a string into an xml document
		private static bool IsXml(string s, ref System.Xml.XmlDocument xdoc)
		{
			// A new document is assigned before parsing, so the caller's reference is replaced
			// whether or not LoadXml succeeds.
			xdoc = new System.Xml.XmlDocument();
			try
			{
				xdoc.LoadXml(s);
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Long text is either a plain string or an XML wrapper whose root text holds the content,
		/// base64 of deflated bytes when the root's compressed attribute is true. Non-string input
		/// such as DBNull yields an empty string. A wrapper with no compressed attribute throws on
		/// the lookup, and the catch then returns the raw XML text; any other failure also returns
		/// whatever s held at that point.
		/// </summary>
		internal static string GetLongText(object o)
		{
			string s = "";
			try
			{
				if (o is string)
				{
					s = (string)o;
					System.Xml.XmlDocument xd = null;
				if (IsXml(s, ref xd))
					{
							// if it's compressed, decompress it
							if (Convert.ToBoolean(xd.DocumentElement.Attributes["compressed"].Value))
						{
								// get the bytes
								byte[] b = Convert.FromBase64String(xd.DocumentElement.InnerText);
							// decompress it to a string
								using (Zip zip = new Zip())
								{
									// The archive only serves as a container for one entry: the
									// stored deflated bytes are appended as an already-compressed
									// entry and then inflated back to text.
									zip.UnlockComponent("YOUR_ZIP_UNLOCK_CODE");
									zip.EnableEvents = false;

									// create a new zip archive
									zip.NewZip("zip.zip");

									// add our compressed entry
									zip.AppendCompressed("zip.string", b);

									// get as string
									s = zip.FirstEntry().InflateToString2();
								}
						}
						else
						{
							// not compressed
							s = xd.DocumentElement.InnerText;
						}
					}
				}
			}
			catch {}
				return s;
		}


		/// <summary>
		/// Deflates the bytes as a single entry and returns that entry's compressed data, or null
		/// if any step throws. UnzipImage expects exactly these bytes back.
		/// </summary>
		public static byte[] ZipImage(byte[] img)
		{
			byte[] zip = null;
			try
			{
				using (Zip z = new Zip())
				{
						z.UnlockComponent("YOUR_ZIP_UNLOCK_CODE");
					z.EnableEvents = false;

					// create a new zip archive
					z.NewZip("zip.zip");
						
					// add our data
					z.AppendData("zip.image", img);

					// get the compressed bytes
					zip = z.FirstEntry().Copy();
				}
			}
			catch {}
			return zip;
		}
		/// <summary>
		/// Reverses ZipImage by appending the bytes as an already-compressed entry and inflating
		/// it; any exception leaves the result null.
		/// </summary>
		public static byte[] UnzipImage(byte[] img)
		{
			byte[] data = null;
			try
			{
				using(Zip z = new Zip())
				{
					z.UnlockComponent("YOUR_ZIP_UNLOCK_CODE");
					z.EnableEvents = false;

					// create a new zip archive
					z.NewZip("zip.zip");

					// add our data
					z.AppendCompressed("zip.image", img);

					// get the result
					data = z.FirstEntry().Inflate();
				}
			}
			catch {}
			return data;
		}

		/// <summary>
		/// Uses the MproAppEx property, so it must be set first. With no row loaded, Id is
		/// Guid.Empty and the lookup asks about the empty guid.
		/// </summary>
		public bool Exists()
		{
			return MproAppEx.Database.Exists(dataType, this.Id);
		}

		public bool Exists(Guid guid) 
		{
			return MproAppEx.Database.Exists(dataType, guid);
		}

		/// <summary>
		/// Holds FieldInfo entries, not bare names. Changed hands out this same list, so callers
		/// read or clear the live record of pending changes.
		/// </summary>
		protected System.Collections.ArrayList changed = new System.Collections.ArrayList();
		public System.Collections.ArrayList Changed
		{
			get {return changed;}
		}
		
		/// <summary>
		/// The loaded row backs every property. Null means nothing is loaded, and most getters then
		/// return empty or default values.
		/// </summary>
		protected System.Data.DataRow dr = null;
		public System.Data.DataRow Dr
		{
			get {return dr;}
			set {dr = value;}
		}

		/// <summary>
		/// Read from the row's guid column on each call, so it follows whatever row is assigned to
		/// Dr.
		/// </summary>
		public Guid Id
		{
			get 
			{
				if (dr == null) return Guid.Empty;
				else return (Guid)dr["guid"];
			}
		}
		/// <summary>
		/// For any name the base returns a Bool field named unknown. GetXML needs this and
		/// GetFields overridden, since the base GetFields returns null.
		/// </summary>
		virtual public FieldInfo GetFieldInfo(string name)
		{
			return new FieldInfo(FieldInfo.FieldDataType.Bool, "unknown");			
		}	
		/// <summary>
		/// Persistence and field-access hooks for derived types; the base versions do nothing or
		/// return null.
		/// </summary>
		virtual public void Load(Guid guid) {}
		virtual public void Create() {}
		virtual public void Create(Guid guid) {}
		virtual public void Update() {}			
		virtual public void SetVal(string name, object val) {}
		virtual public object GetVal(string name){return null;}
		virtual public System.Collections.ArrayList GetFields() {return null;}

		/// <summary>
		/// Writes one item element with datatype, guid and a fixed version. Inside it goes one
		/// column element per name from GetFields, carrying the type from GetFieldInfo and the
		/// current row's value formatted by the database's DataToString. The caller owns the writer
		/// and whatever encloses the element.
		/// </summary>
		virtual public void GetXML(System.Xml.XmlTextWriter x)
		{
			// start
			x.WriteStartElement("item");
			x.WriteAttributeString("datatype", dataType.ToString());
			x.WriteAttributeString("guid", Id.ToString());
			x.WriteAttributeString("version", "1.0");
			// loop through columns
			ArrayList al = this.GetFields();
			foreach (string s in al)
			{
				FieldInfo fi = this.GetFieldInfo(s);
				x.WriteStartElement("column");
				x.WriteAttributeString("name", fi.FieldName);
				x.WriteAttributeString("type", fi.FieldType.ToString());
				x.WriteString(mproAppEx.Database.DataToString(fi, dr));
				x.WriteEndElement();
			}
			// end
			x.WriteEndElement();
		}

		public static TimeSpan FromDurationString(MproDataType dataType, string dur)
		{
			// Input is read as number-unit pairs. Commas are removed and each double space is
			// collapsed once, so "3 days, 4 hours" splits into four tokens. A trailing number with
			// no unit is ignored.
			string s = dur.Trim().Replace("  ", " ").Replace(",", "");
			string[] split = s.Split(' ');

			int days = 0;
			int hours = 0;
			int mins = 0;
			int secs = 0;
			int i;
			try
			{
				// Units are matched by their first letters: w is weeks ×7, d days, h hours, "mi"
				// minutes, "mo" months ×30 days, y years ×365. Week and day values replace the
				// running day count, while month and year values add to it. A bad number, or a
				// lone "m" whose second letter is missing, throws into the catch and stops parsing
				// with the values read so far. Seconds are never parsed and stay zero.
				for (i = 0; i < split.Length; i += 2)
				{
					if (split[i] == "") continue;
					if (i + 1 < split.Length)
					{
						string sUnits = split[i + 1].ToLower();
						if (sUnits[0] == 'w')
						{
							days = Convert.ToInt32(split[i]) * 7;
						}
						else if (sUnits[0] == 'd')
						{
							days = Convert.ToInt32(split[i]);
						}
						else if (sUnits[0] == 'h')
						{
							hours = Convert.ToInt32(split[i]);
						}
						else if (sUnits[0] == 'm' && sUnits[1] == 'i')
						{
							mins = Convert.ToInt32(split[i]);
						}
						else if (sUnits[0] == 'm' && sUnits[1] == 'o')
						{
							days += Convert.ToInt32(split[i]) * 30;
						}
						else if (sUnits[0] == 'y')
						{
							days += Convert.ToInt32(split[i]) * 365;
						}
					}
				}
			}
			catch {}
			
			// Goals count a day as 8 working hours and drop minutes. "2 days 3 hours" gives 2×8+3
			// = 19, a TimeSpan of 19 hours.
			if (dataType == MproDataType.Goal)
			{
				// there ar 8 hours in a day
				int tHours = (days * 8) + hours;
				// goals show no minutes
				TimeSpan ts = new TimeSpan(tHours, 0, 0);
				return ts;
			}
			return new TimeSpan(days, hours, mins, secs);
		}
		
		/// <summary>
		/// Builds "N day(s) N hour(s) N minute(s)" with singular forms for 1. Goals use 8-hour days
		/// and whole hours only; other types use 24-hour days and add minutes.
		/// </summary>
		public static string ToDurationString(MproDataType dataType, TimeSpan ts)
		{
			string s = "";
			if (dataType == MproDataType.Goal)
			{
				// Zero or negative goal durations give an empty string. For 19.5 hours,
				// floor(19.5/8) = 2 days, then floor(19.5 − 16) = 3 hours, giving "2 days 3
				// hours".
				if (ts.TotalHours > 0)
				{
					// days (1 day = 8 hours)
					int days = Convert.ToInt32(Math.Floor(ts.TotalHours / 8.0));
					if (days > 0)
					{
						s += string.Format("{0} day", days);
						if (days > 1) s += "s";
					}
					// hours
					int hours = Convert.ToInt32(Math.Floor(ts.TotalHours - (days * 8)));
					if (hours > 0)
					{
						if (days > 0) s += " ";
						s += string.Format("{0} hour", hours);
						if (hours > 1) s += "s";
					}
				}
			}
			else
			{
				long ticks = ts.Ticks;
				try
				{
					// Anything under one minute returns an empty string.
					if (ticks < TicksPerMinute) return s;
					bool space = false;
					// Each comparison is strict, so an exact unit falls to the next smaller one.
					// Exactly one day prints "24 hours", exactly one hour prints "60 minutes", and
					// exactly one minute passes the first check but prints nothing. 1 day 2 hours
					// 30 minutes prints "1 day 2 hours 30 minutes".
					if (ticks > TicksPerDay)
					{
						int days = Convert.ToInt32(ticks / TicksPerDay);
						s += string.Format("{0} day", days);
						if (days > 1) s += "s";
						ticks -= (days * TicksPerDay);
						space = true;
					}
					if (ticks > TicksPerHour)
					{
						if (space) s += " ";
						int hours = Convert.ToInt32(ticks / TicksPerHour);
						s += string.Format("{0} hour", hours);
						if (hours > 1) s += "s";
						ticks -= (hours * TicksPerHour);
						space = true;
					}
					if (ticks > TicksPerMinute)
					{
						if (space) s += " ";
						int mins = Convert.ToInt32(ticks / TicksPerMinute);
						s += string.Format("{0} minute", mins);
						if (mins > 1) s += "s";
					}
				}
				catch {}
			}
			return s;
		}

		/// <summary>
		/// Shows only days and hours and keeps the sign. −26 hours gives "-1 day 2 hours". Any
		/// magnitude under one hour returns "0 hours" with no minus sign.
		/// </summary>
		public static string ToCalendarDurationString(TimeSpan ts)
		{
			// create a duration string from the time span
			// length will be in days and hours
			string s = "0 hours";
			long ticks = ts.Ticks;

			bool negative = false;
			try
			{
				// if its negative, get absolute value
				if (ticks < 0) 
				{
					negative = true;
					ticks = System.Math.Abs(ticks);
				}
				// Same strict comparisons as ToDurationString: exactly one day prints "24 hours".
				if (ticks < TicksPerHour) return s;
				s = "";
				bool space = false;
				if (ticks > TicksPerDay)
				{
					int days = Convert.ToInt32(ticks / TicksPerDay);
					s += string.Format("{0} day", days);
					if (days > 1) s += "s";
					ticks -= (days * TicksPerDay);
					space = true;
				}
				if (ticks > TicksPerHour)
				{
					if (space) s += " ";
					int hours = Convert.ToInt32(ticks / TicksPerHour);
					s += string.Format("{0} hour", hours);
					if (hours > 1) s += "s";
					ticks -= (hours * TicksPerHour);
					space = true;
				}
			}
			catch {}

			if (negative && s != "0 hours") s = "-" + s;
			return s;
		}





		/// <summary>
		/// Compares by field name against the same list AddChanged maintains.
		/// </summary>
		public bool WasChanged(string field)
		{
			// shows whether the given field is in the list of changed fields
			foreach (FieldInfo fi in Changed)
			{
				if (fi.FieldName == field) return true;
			}
			return false;
		}

		/// <summary>
		/// The mode wraps the fragment. First and Single open the HTML body, Next starts with a
		/// rule, and Last and Single close it. A multi-item message is therefore built from First,
		/// then Next for each middle item, then Last, concatenated. Empty text, empty guids and
		/// dates in or before year 1900 are left out. Decimal and percent values are always
		/// written.
		/// </summary>
		public string GetEmailBody(EmailBodyMode mode, MproView view)
		{
			// return complete Manage Pro database item in email format
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (mode == EmailBodyMode.First || mode == EmailBodyMode.Single)
			{
				sb.AppendLine("<html><head><title>ManagePro Email</title></head><body style=\"font-family:verdana; font-size:10pt;\">");
			}
			if (mode == EmailBodyMode.Next) sb.AppendLine("<hr size=\"2\">");
			if (view == null || view.XColumns == "")
			{
				// read configuration fields for type
				System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
				string xf = mproAppEx.Database.GetConfig(dataType.ToString().ToLower() + "email", "*", "*");
				try { xd.LoadXml(xf); }
				catch (Exception ex) 
				{
					mproAppEx.ShowError(ex);
					return "";
				}

				foreach (System.Xml.XmlNode xn in xd.DocumentElement.SelectNodes("field"))
				{
					switch (xn.Attributes["type"].Value)
					{
						case "text":
							// A field with an unlisted type matches no case and is skipped without
							// output.
							string s = (string)dr[xn.Attributes["name"].Value];
							if (s.Trim() != "")
							{
								sb.Append("<b>");
								sb.Append(xn.SelectSingleNode("label").InnerText);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(System.Net.WebUtility.HtmlEncode(s));
								sb.AppendLine("<br>");
							}
							break;
						case "longtext":
							string r = GetLongText(dr[xn.Attributes["name"].Value]);
							if (r.Trim() != "")
							{
							// Rich text is flattened to plain text through a RichTextBox before
							// HTML-encoding; its newlines then become <br> tags.
							if (r.StartsWith(@"{\rtf"))
							{
								using (RichTextBox rtb = new RichTextBox())
								{
									rtb.Rtf = r;
									r = rtb.Text;
								}
							}
							sb.Append("<b>");
							sb.Append(xn.SelectSingleNode("label").InnerText);
							sb.Append(" ");
							sb.Append("</b>");
							sb.Append(System.Net.WebUtility.HtmlEncode(r).Replace("\n", "<br>"));
							sb.AppendLine("<br>");
							}
							break;
						case "who":
						string who = (string)dr[xn.Attributes["name"].Value];
							if (who.Trim() != "") 
						{
							sb.Append("<b>");
							sb.Append(xn.SelectSingleNode("label").InnerText);
							sb.Append(" ");
							sb.Append("</b>");
							sb.Append(System.Net.WebUtility.HtmlEncode(mproAppEx.GetWhoInitialsEx(who)));
							sb.AppendLine("<br>");
						}
							break;
						case "goalid":
							// Goal and strategic references both resolve through GetGoalTitle, so
							// either shows the referenced goal's title rather than the guid.
							Guid g = (Guid)dr[xn.Attributes["name"].Value];
							if (g != Guid.Empty)
							{
								sb.Append("<b>");
								sb.Append(xn.SelectSingleNode("label").InnerText);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(System.Net.WebUtility.HtmlEncode(mproAppEx.Database.GetGoalTitle(g)));
								sb.AppendLine("<br>");
							}
							break;
						case "strategicid":
							Guid gg = (Guid)dr[xn.Attributes["name"].Value];
							if (gg != Guid.Empty)
							{
								sb.Append("<b>");
								sb.Append(xn.SelectSingleNode("label").InnerText);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(System.Net.WebUtility.HtmlEncode(mproAppEx.Database.GetGoalTitle(gg)));
								sb.AppendLine("<br>");
							}
							break;
						case "whoid":
							Guid w = (Guid)dr[xn.Attributes["name"].Value];
							if (w != Guid.Empty)
							{
								sb.Append("<b>");
								sb.Append(xn.SelectSingleNode("label").InnerText);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(System.Net.WebUtility.HtmlEncode(mproAppEx.Database.GetResourceInitialsFromGuid(w)));
								sb.AppendLine("<br>");
							}
							break;
						case "list":
							Guid l = (Guid)dr[xn.Attributes["name"].Value];
							if (l != Guid.Empty)
							{
								sb.Append("<b>");
								sb.Append(xn.SelectSingleNode("label").InnerText);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(System.Net.WebUtility.HtmlEncode(mproAppEx.Database.GetChoiceText(l)));
								sb.AppendLine("<br>");
							}
							break;
						case "datetime":
							// Stored times are converted to local time first, then shown in the
							// culture's short date and time ("g") form.
							DateTime dt = MproAppEx_.ToLocalTime((DateTime)dr[xn.Attributes["name"].Value]);
							if (dt.Year > 1900)
							{
								sb.Append("<b>");
								sb.Append(xn.SelectSingleNode("label").InnerText);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(dt.ToString("g"));
								sb.AppendLine("<br>");
							}
							break;
						case "decimal":
							sb.Append("<b>");
							sb.Append(xn.SelectSingleNode("label").InnerText);
							sb.Append(" ");
							sb.Append("</b>");
							// One decimal place: 12.34 prints "12.3", and a percent value of 45
							// prints "45.0%".
							sb.Append(string.Format("{0:0.0}", (decimal)dr[xn.Attributes["name"].Value]));
							sb.AppendLine("<br>");
							break;
						case "percent":
							sb.Append("<b>");
							sb.Append(xn.SelectSingleNode("label").InnerText);
							sb.Append(" ");
							sb.Append("</b>");
							sb.Append(string.Format("{0:0.0}%", (decimal)dr[xn.Attributes["name"].Value]));
							sb.AppendLine("<br>");
							break;
					}
				}

			}
			else
			{
				// use view column data to create message
				System.Xml.XmlDocument xs = new System.Xml.XmlDocument();
				// The view's own data type, not this item's dataType, selects which field
				// configuration is loaded, e.g. "goalfields" for a goal view.
				switch (view.ViewDataType)
				{
					case MproDataType.Goal: 
						xs.LoadXml(mproAppEx.Database.GetConfig("goalfields", "*", "*"));
						break;
					case MproDataType.Todo: 
						xs.LoadXml(mproAppEx.Database.GetConfig("todofields", "*", "*"));
						break;
					case MproDataType.Event: 
						xs.LoadXml(mproAppEx.Database.GetConfig("eventfields", "*", "*"));
						break;
					case MproDataType.Progress: 
						xs.LoadXml(mproAppEx.Database.GetConfig("progressfields", "*", "*"));
						break;
					case MproDataType.Resource: 
						xs.LoadXml(mproAppEx.Database.GetConfig("resourcefields", "*", "*"));
						break;
					case MproDataType.Feedback: 
						xs.LoadXml(mproAppEx.Database.GetConfig("feedbackfields", "*", "*"));
						break;
					case MproDataType.Recognition: 
						xs.LoadXml(mproAppEx.Database.GetConfig("recognitionfields", "*", "*"));
						break;
				}

				System.Xml.XmlDocument xv = new System.Xml.XmlDocument();
				// Reaching this branch already means XColumns is non-empty.
				if (view.XColumns != "") xv.LoadXml(view.XColumns);

				foreach (System.Xml.XmlNode xn in xv.DocumentElement.SelectNodes("column"))
				{
				// Each view column is matched by name to a field element under fields in the
				// configuration, which supplies the type and the default caption.
				System.Xml.XmlNode xc = null;
					string name = xn.Attributes["name"].Value;

					// find the xml field info
					foreach (System.Xml.XmlNode xx in xs.DocumentElement.SelectSingleNode("fields").SelectNodes("field"))
					{
						if (name == xx.Attributes["name"].Value) 
					{
						xc = xx;
						break;
					}
					}


					// get a pretty caption possibly overridden by view entry
					string sCaption = xn.SelectSingleNode("caption").InnerText.Trim();
					// A blank caption in the view column falls back to the configured caption; the
					// result is HTML-encoded before use.
					if (sCaption == "") sCaption = xc.SelectSingleNode("caption").InnerText.Trim();
					sCaption = System.Net.WebUtility.HtmlEncode(sCaption);

					// write out
				switch (xc.Attributes["type"].Value)
					{
						case "text":
						string s = (string)dr[name];
							if (s.Trim() != "")
							{
								sb.Append("<b>");
								sb.Append(sCaption);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(System.Net.WebUtility.HtmlEncode(s));
								sb.AppendLine("<br>");
							}
							break;
						case "longtext":
						string r = GetLongText(dr[name]);
							if (r.Trim() != "")
							{
							if (r.StartsWith(@"{\rtf"))
							{
								using (RichTextBox rtb = new RichTextBox())
								{
									rtb.Rtf = r;
									r = rtb.Text;
								}
							}
							sb.Append("<b>");
							sb.Append(sCaption);
							sb.Append(" ");
							sb.Append("</b>");
							sb.Append(System.Net.WebUtility.HtmlEncode(r).Replace("\n", "<br>"));
							sb.AppendLine("<br>");
							}
							break;
						case "who":
						string who = (string)dr[name];
							if (who.Trim() != "") 
						{
							sb.Append("<b>");
							sb.Append(sCaption);
							sb.Append(" ");
							sb.Append("</b>");
							sb.Append(System.Net.WebUtility.HtmlEncode(mproAppEx.GetWhoInitialsEx(who)));
							sb.AppendLine("<br>");
						}
							break;
						case "goalid":
						Guid g = (Guid)dr[name];
							if (g != Guid.Empty)
							{
								sb.Append("<b>");
							sb.Append(sCaption);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(System.Net.WebUtility.HtmlEncode(mproAppEx.Database.GetGoalTitle(g)));
								sb.AppendLine("<br>");
							}
							break;
						case "strategicid":
						Guid gg = (Guid)dr[name];
							if (gg != Guid.Empty)
							{
								sb.Append("<b>");
							sb.Append(sCaption);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(System.Net.WebUtility.HtmlEncode(mproAppEx.Database.GetGoalTitle(gg)));
								sb.AppendLine("<br>");
							}
							break;
						case "whoid":
						Guid w = (Guid)dr[name];
							if (w != Guid.Empty)
							{
								sb.Append("<b>");
							sb.Append(sCaption);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(System.Net.WebUtility.HtmlEncode(mproAppEx.Database.GetResourceInitialsFromGuid(w)));
								sb.AppendLine("<br>");
							}
							break;
						case "list":
						Guid l = (Guid)dr[name];
							if (l != Guid.Empty)
							{
								sb.Append("<b>");
							sb.Append(sCaption);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(System.Net.WebUtility.HtmlEncode(mproAppEx.Database.GetChoiceText(l)));
								sb.AppendLine("<br>");
							}
							break;
						case "datetime":
						DateTime dt = MproAppEx_.ToLocalTime((DateTime)dr[name]);
							if (dt.Year > 1900)
							{
								sb.Append("<b>");
							sb.Append(sCaption);
								sb.Append(" ");
								sb.Append("</b>");
								sb.Append(dt.ToString("g"));
								sb.AppendLine("<br>");
							}
							break;
						case "decimal":
							sb.Append("<b>");
						sb.Append(sCaption);
							sb.Append(" ");
							sb.Append("</b>");
						sb.Append(string.Format("{0:0.0}", (decimal)dr[name]));
							sb.AppendLine("<br>");
							break;
						case "percent":
							sb.Append("<b>");
						sb.Append(sCaption);
							sb.Append(" ");
							sb.Append("</b>");
						sb.Append(string.Format("{0:0.0}%", (decimal)dr[name]));
							sb.AppendLine("<br>");
							break;
					}
				}
			}
			// Single both opens and closes the document, so one call yields a complete page.
			if (mode == EmailBodyMode.Last || mode == EmailBodyMode.Single) sb.AppendLine("</body></html>");
			return sb.ToString();
		}

	
		/// <summary>
		/// Works on a raw xdata string, for rows not wrapped in an item. It reads the startbyauthor
		/// attribute of flags under the root. An empty string, malformed XML, a missing element or
		/// attribute, or a non-boolean value all yield false.
		/// </summary>
		public static bool GetStartByAuthor(string xd)
		{
			// returns true if item xml data implies that this task should not start until we
			// specifically say to start it
			bool bStart = false;
			if (xd != "")
			{
				try
				{
					System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
					xDoc.LoadXml(xd);
					System.Xml.XmlNode xFlags = xDoc.DocumentElement.SelectSingleNode("flags");
					if (xFlags != null)
					{
						if (xFlags.Attributes["startbyauthor"] != null)
						{
							bStart = Convert.ToBoolean(xFlags.Attributes["startbyauthor"].Value);
						}
					}
				}
				catch {}
			}
			return bStart;
		}

		/// <summary>
		/// Same rules as GetStartByAuthor, applied to the duebyauthor attribute.
		/// </summary>
		public static bool GetDueByAuthor(string xd)
		{
			// returns true if item xml data implies that this task should not be marked
			// overdue until we specifically say so
			bool bStart = false;
			if (xd != "")
			{
				try
				{
					System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
					xDoc.LoadXml(xd);
					System.Xml.XmlNode xFlags = xDoc.DocumentElement.SelectSingleNode("flags");
					if (xFlags != null)
					{
						if (xFlags.Attributes["duebyauthor"] != null)
						{
							bStart = Convert.ToBoolean(xFlags.Attributes["duebyauthor"].Value);
						}
					}
				}
				catch {}
			}
			return bStart;
		}


		
		//
		// PROPERTIES
		//

		public string Documents
		{
			// A missing column or DBNull reads as an empty string.
			get 
			{
				if (dr == null) return "";
				else
				{
					if (!dr.Table.Columns.Contains("documents")) return "";
					else if (dr["documents"] == System.DBNull.Value) return "";
					else return (string)dr["documents"];
				}
			}
			set 
			{
				// Without a row the assignment is dropped silently. Otherwise the column is marked
				// changed, so a later Update can see it.
				if (dr != null)
				{
					dr["documents"] = value;
					AddChanged(FieldInfo.FieldDataType.String, "documents");
				}
			}
		}

		public string Notes
		{
			get 
			{
				if (dr == null) return "";
				else
				{
					if (!dr.Table.Columns.Contains("notes")) return "";
					if (dr["notes"] == System.DBNull.Value) return "";
					else return (string)dr["notes"];
				}
			}
			set 
			{
				if (dr != null)
				{
					dr["notes"] = value;
					AddChanged(FieldInfo.FieldDataType.String, "notes");
				}
			}
		}

		public MproDataType DataType
		{
			get {return dataType;}
		}

		/// <summary>
		/// Holds the item's flag XML. The getter tolerates a missing row, a missing column and
		/// DBNull, but the setter writes to the row directly and records xdata with roll type None.
		/// </summary>
		public string XData
		{
			get
			{
				if (dr == null) return "";
				else if (!dr.Table.Columns.Contains("xdata")) return "";
				else if (dr["xdata"] == System.DBNull.Value) return "";
				else return (string)dr["xdata"];
			}
			set
			{
				dr["xdata"] = value;
				AddChanged(FieldInfo.FieldDataType.String, "xdata", FieldInfo.FieldRollType.None);
			}
		}

		public bool StartByAuthor
		{
			// if true, then donot put this task on calendar when
			// it starts: this goal (or task) is started manually
			get 
			{
				// Same parsing rules as GetStartByAuthor, applied to this row's XData.
				bool bStart = false;
				if (XData != "")
				{
					try
					{
						System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
						xDoc.LoadXml(XData);
						System.Xml.XmlNode xFlags = xDoc.DocumentElement.SelectSingleNode("flags");
						if (xFlags != null)
						{
							if (xFlags.Attributes["startbyauthor"] != null)
							{
								bStart = Convert.ToBoolean(xFlags.Attributes["startbyauthor"].Value);
							}
						}
					}
					catch {}
				}
				return bStart;
			}
			set
			{
				// value goes into xdata and is eventually committed with 
				// an update upon saving the item
				try
				{
					System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
					System.Xml.XmlNode xn;
					// With no existing XData a root named goal is created. Setting true on empty
					// data produces <goal><flags startbyauthor="True" /></goal>.
					if (XData == "")
					{
						xn = xd.CreateElement("goal");
						xd.AppendChild(xn);
					}
					else 
					{
						xd.LoadXml(XData);
					}
					// do xml stuff
					System.Xml.XmlNode xFlags = xd.DocumentElement.SelectSingleNode("flags");
					if (xFlags == null)
					{
						xFlags = xd.CreateElement("flags");
						xd.DocumentElement.AppendChild(xFlags);
					}
					System.Xml.XmlAttribute xa = xFlags.Attributes["startbyauthor"];
					if (xa == null)
					{
						xa = xd.CreateAttribute("startbyauthor");
						xFlags.Attributes.Append(xa);
					}
					// bool.ToString gives "True" or "False", which Convert.ToBoolean reads back in
					// the getter.
					xa.Value = value.ToString();
					// Saving through the XData setter records xdata as changed; nothing reaches
					// the database until the item is updated. Malformed existing XData makes
					// LoadXml throw, and the catch leaves the value unchanged.
					XData = xd.OuterXml;
				}
				catch {}
			}
		}

		public bool DueByAuthor
		{
			// if true, then do not mark a goal as overdue upon transitioning
			// a goal from strategic to active: the goal should be considered overdue if
			// the user manually changes the state of the goal to overdue
			get 
			{
				bool bDue = false;
				if (XData != "")
				{
					try
					{
						System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
						xDoc.LoadXml(XData);
						System.Xml.XmlNode xFlags = xDoc.DocumentElement.SelectSingleNode("flags");
						if (xFlags != null)
						{
							if (xFlags.Attributes["duebyauthor"] != null)
							{
								bDue = Convert.ToBoolean(xFlags.Attributes["duebyauthor"].Value);
							}
						}
					}
					catch {}
				}
				return bDue;
			}
			set
			{
				// value goes into xdata and is eventually committed with 
				// an update upon saving the item
				try
				{
					System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
					System.Xml.XmlNode xn;
					if (XData == "")
					{
						xn = xd.CreateElement(dataType.ToString());
						xd.AppendChild(xn);
					}
					else 
					{
						xd.LoadXml(XData);
					}
					// do xml stuff
					System.Xml.XmlNode xFlags = xd.DocumentElement.SelectSingleNode("flags");
					if (xFlags == null)
					{
						xFlags = xd.CreateElement("flags");
						xd.DocumentElement.AppendChild(xFlags);
					}
					System.Xml.XmlAttribute xa = xFlags.Attributes["duebyauthor"];
					if (xa == null)
					{
						xa = xd.CreateAttribute("duebyauthor");
						xFlags.Attributes.Append(xa);
					}
					xa.Value = value.ToString();
					XData = xd.OuterXml;
				}
				catch {}
			}
		}


		public bool Deleted
		{
			get 
			{
				if (dr == null) 
				{
					return false;
				}
				// A loaded row must contain a non-null deleted column for this cast to succeed.
				return (bool)dr["deleted"];
			}
		}

		public long Timestamp
		{
			get 
			{
				if (dr == null)
				{
					return 0;
				}
				else if (dr["timestamp"] == System.DBNull.Value) 
				{
					return 0;
				}
				// Missing row or DBNull both read as 0.
				return (long)dr["timestamp"];
			}
		}

		/// <summary>
		/// Application object supplying Database, ShowError and GetWhoInitialsEx. Exists, GetXML
		/// and GetEmailBody all depend on it being assigned.
		/// </summary>
		private MproAppEx_ mproAppEx = null;
		public MproAppEx_ MproAppEx
		{
			get {return mproAppEx;}
			set {mproAppEx = value;}
		}


	}
	#endregion

}
