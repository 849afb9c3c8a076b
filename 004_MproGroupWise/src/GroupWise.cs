using System;
using System.Xml;
using System.Runtime.InteropServices;
using GroupwareTypeLibrary;

namespace MproGroupWise
{
	/// <summary>
	/// Holds a single session and account at a time; every public method after Login dereferences
	/// acct7 or a folder field, so calling them before LoadFolders leaves the folder checks false
	/// or throws on a null folder.
	/// </summary>
	public class GroupWise : IDisposable
	{
		/// <summary>
		/// Signature of the status event; handlers receive a message and an optional progress
		/// percent, where -1 means none was given.
		/// </summary>
		public delegate void GroupWiseStatus(GroupWise gw, GroupWiseStatusEventArgs e);
		/// <summary>
		/// Signature of the wait event; handlers receive a busy flag and a message to show while
		/// waiting.
		/// </summary>
		public delegate void GroupWiseWait(GroupWise gw, GroupWiseWaitEventArgs e);
		/// <summary>
		/// Session object created by Exists or Connect, needed by Login and quit in Dispose.
		/// </summary>
		private GWSession6 gws6 = null;
		/// <summary>
		/// Logged-in account, set by Login or Exists; field definitions, folder lookups, GetMessage
		/// and the owner address check all go through it.
		/// </summary>
		private Account7 acct7 = null;
		/// <summary>
		/// Message of the last exception caught by Connect, Login, CheckFields, LoadFolders or an
		/// Update method.
		/// </summary>
		private string lastError = "";
		private Folder6 calendarFolder = null;
		/// <summary>
		/// Stays null if the Contacts lookup throws, because LoadFolders swallows that failure.
		/// </summary>
		private Folder6 contactsFolder = null;
		private Folder6 goalsFolder = null;
		private Folder6 todosFolder = null;
		//
		// Mpro
		//
		private const string mproIdN = "MPRO_ID";
		private const string mproTypeN = "MPRO_TYPE";

		/// <summary>
		/// When true, GetReturnTodos and GetReturnEvents convert dates to UTC before writing them;
		/// the Update methods and GetSyncedItems do not look at it.
		/// </summary>
		private bool _UseMpro7Net;
		public bool UseMpro7Net
		{
			set { _UseMpro7Net = value; }
			get { return _UseMpro7Net; }
		}

		/// <summary>
		/// Both events are invoked without a null check, so a handler must be attached before
		/// calling any method that raises them.
		/// </summary>
		public event GroupWiseWait MproGroupWiseWait;
		/// <summary>
		/// Raised with per-item text and percent during the retrieval and cleanup loops, and with
		/// step text in CheckFields and LoadFolders.
		/// </summary>
		public event GroupWiseStatus MproGroupWiseStatus;

		/// <summary>
		/// Creates a session and logs in with every argument null, returning true when an account
		/// comes back; unlike Connect and Login it passes exceptions on to the caller, and it
		/// leaves the session and account open for later calls.
		/// </summary>
		public bool Exists()
		{
			bool status = false;
			try
			{
				gws6 = new GWSession6Class();
				acct7 = (Account7)((DIGWSession6)gws6).Login(null, null, null, null, null);
				if(acct7 != null)
					status = true;
			}
			catch(Exception e)
			{
				throw e;
			}
			return status;
		}

		/// <summary>
		/// Only creates the session; returns false with lastError set if creating the COM object
		/// throws or yields null. Login must follow.
		/// </summary>
		public bool Connect()
		{
			bool status = true;
			try
			{
				gws6 = new GWSession6Class();	
			}
			catch(System.Exception e)
			{
				lastError = e.Message;
				status = false;
			}
			// Covers a null result as well as a thrown exception, so either way the caller gets
			// false.
			if(gws6 == null)
				status = false;

			return status;
		}

		/// <summary>
		/// Passes the user id as the first argument and the password as the third, with the others
		/// null. Requires Connect first: if gws6 is null the call throws, and the catch turns that
		/// into false with lastError set.
		/// </summary>
		public bool Login(string userid, string password)
		{
			bool status = true;
			try
			{
				acct7 = (Account7)((DIGWSession6)gws6).Login(userid, null, password, null, null);
				if(acct7 == null)
					status = false;
			}
			catch(System.Exception e)
			{
				lastError = e.Message;
				status = false;
			}
			return status;
		}
		/// <summary>
		/// Makes sure the account defines both custom string fields, adding any that the lookup
		/// does not return, so later field Add calls on items have a definition to use. Requires
		/// Login and an attached status handler.
		/// </summary>
		public bool CheckFields()
		{
			bool status = true;
			try
			{
				Object fd = null;

				MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Checking field " + mproIdN.ToLower()));
				// The as cast gives null for any result that is not a FieldDefinition2, and null
				// triggers the Add below.
				fd = ((DIGWFieldDefinitions)((DIGWAccount7)acct7).FieldDefinitions).Item(mproIdN, 1) as FieldDefinition2;
				if (fd == null)
					((DIGWFieldDefinitions)((DIGWAccount7)acct7).FieldDefinitions).Add(mproIdN, FieldTypeConstants.egwString);
				
				MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Checking field " + mproTypeN.ToLower()));
				fd = ((DIGWFieldDefinitions)((DIGWAccount7)acct7).FieldDefinitions).Item(mproTypeN, FieldTypeConstants.egwString) as FieldDefinition2;
				if (fd == null)
					((DIGWFieldDefinitions)((DIGWAccount7)acct7).FieldDefinitions).Add(mproTypeN, FieldTypeConstants.egwString);
				
			}
			catch(Exception e)
			{
				lastError = e.Message;
				status = false;
			}
			return status;
		}		

		/// <summary>
		/// Loads or creates the four folders in order and stops at the first uncaught failure,
		/// returning false with lastError set. A missing Calendar fails the whole method and leaves
		/// the later folders unloaded, a missing Contacts is ignored, and missing Mpro_Goals or
		/// Mpro_Todos folders are created at the top level.
		/// </summary>
		public bool LoadFolders()
		{
			bool status = true;
			try
			{
				// Calendar
				MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Getting Calendar Folder"));
				// Not wrapped in its own try, so a failed Calendar lookup jumps straight to the
				// outer catch.
				calendarFolder = ((DIGWFolders)((DIGWAccount7)acct7).AllFolders).ItemByName("Calendar") as Folder6;
				// Contacts
				MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Getting Contacts Folder"));
				try {contactsFolder = ((DIGWFolders)((DIGWAccount7)acct7).AllFolders).ItemByName("Contacts") as Folder6;} catch {}
				// allocate Goals folder
				MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Getting Goals Folder"));
				try {goalsFolder = ((DIGWFolders)((DIGWAccount7)acct7).AllFolders).ItemByName("Mpro_Goals") as Folder6;} catch {}
				// Reached both when ItemByName threw and when it returned something that is not a
				// Folder6.
				if (goalsFolder == null)
				{
					goalsFolder = ((DIGWFolders)((DIGWAccount7)acct7).AllFolders).Add("Mpro_Goals", "") as Folder6;
					if (goalsFolder == null)
						throw new Exception("Unable to create Mpro Goals folder!");
				}
				// allocate Todos folder
				MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Getting Todos Folder"));
				try {todosFolder = ((DIGWFolders)((DIGWAccount7)acct7).AllFolders).ItemByName("Mpro_Todos") as Folder6;} catch {}
				if (todosFolder == null)
				{
					todosFolder = ((DIGWFolders)((DIGWAccount7)acct7).AllFolders).Add("Mpro_Todos", "") as Folder6;
					if (todosFolder == null)
						throw new Exception("Unable to create Mpro Todos folder!");
				}
			}
			catch(Exception e)
			{
				lastError = e.Message;
				status = false;
			}
			return status;
		}

		/// <summary>
		/// Fetches the message by its GroupWise id and deletes it only if it is a task; an id
		/// naming anything else is left alone. Always returns true, and exceptions are not caught,
		/// so they reach the caller after the opening wait event.
		/// </summary>
		public bool DeleteGoal(string id)
		{
			bool status = true;

			// Post a wait event
			MproGroupWiseWait(this, new GroupWiseWaitEventArgs(true));

			// Get the goal
			Task6 md = ((DIGWAccount7)acct7).GetMessage(id) as Task6;
			// GetMessage results of another type become null through the as cast, so nothing is
			// deleted.
			if (md != null)
			{
				// Delete it
				((DIGWTask6)md).Delete();
			}

			// Done waiting
			MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));

			return status;
		}
		
		/// <summary>
		/// Works the same way as DeleteGoal: deletes the message only when the id resolves to a
		/// task and always returns true.
		/// </summary>
		public bool DeleteTask(string id)
		{
			bool status = true;

			// Post a wait event
			MproGroupWiseWait(this, new GroupWiseWaitEventArgs(true));

			// Get the todo
			Task6 md = ((DIGWAccount7)acct7).GetMessage(id) as Task6;
			if (md != null)
			{
				// Delete it
				((DIGWTask6)md).Delete();
			}

			// Done waiting
			MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));

			return status;
		}

		/// <summary>
		/// Same pattern as DeleteGoal but with an appointment cast, so an id naming a task is not
		/// deleted here.
		/// </summary>
		public bool DeleteEvent(string id)
		{
			bool status = true;

			// Post a wait event
			MproGroupWiseWait(this, new GroupWiseWaitEventArgs(true));

			// Get the event
			Appointment7 md = ((DIGWAccount7)acct7).GetMessage(id) as Appointment7;
			if (md != null)
			{
				// Delete it
				((DIGWAppointment7)md).Delete();
			}

			// Done waiting
			MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));

			return status;
		}

		/// <summary>
		/// Drops the account reference and quits the session; because both fields are set to null,
		/// a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (acct7 != null)
				acct7 = null;
			if (gws6 != null)
			{
				((DIGWSession6)gws6).Quit();
				gws6 = null;
			}
		}

		/// <summary>
		/// Applies one XML record to a goal task. The record needs an id attribute (a GroupWise
		/// message id, or empty for a new item), an mproid attribute, field children keyed by an id
		/// attribute and token children keyed by a name attribute. New goals are created in
		/// goalsFolder and tagged, and existing ones are fetched by id. Fields are then applied in
		/// document order. Any exception sets lastError, clears the wait state and is rethrown.
		/// </summary>
		public void UpdateGoal(XmlNode xrec)
		{
			try
			{
				// Both 454 and 455 must parse with a year above 1901, otherwise the whole record
				// is skipped silently; a missing field counts as invalid because its empty text
				// fails to parse.
				if (!ValidDate(xrec, "454") || !ValidDate(xrec, "455"))
					return;
				string messageid = xrec.Attributes["id"].Value;
				string mproid = xrec.Attributes["mproid"].Value;

				Task6 md = null;
				// An empty id means the item does not exist in GroupWise yet, so a personal task
				// is created and stamped with the record's mproid and the type "Goal".
				if (messageid == "")
				{
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(true));
					Messages2 messages = ((DIGWFolder6)goalsFolder).Messages as Messages2;
					md = ((DIGWMessages2)messages).Add("GW.MESSAGE.TASK", (int)MessageBoxTypeConstants.egwPersonal, null) as Task6;
					((DIGWFields)((DIGWTask6)md).Fields).Add(mproIdN, FieldTypeConstants.egwString, mproid);
					((DIGWFields)((DIGWTask6)md).Fields).Add(mproTypeN, FieldTypeConstants.egwString, "Goal");
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
				}
				else
				{
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(true));
					// If the id resolves to something other than a task, md is null and the record
					// is skipped without error.
					md = ((DIGWAccount7)acct7).GetMessage(messageid) as Task6;
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
				}
				
				if (md != null)
				{
					// Field ids not listed in the switch are ignored, so unknown fields never fail
					// the update.
					foreach (XmlNode n in xrec.SelectNodes("field"))
					{
						switch (n.Attributes["id"].Value)
						{
							case "450": // Title
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating title..."));
								((DIGWFormattedText)((DIGWTask6)md).Subject).PlainText = n.InnerText;
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "453": // Description
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating requirements..."));
								((DIGWFormattedText)((DIGWTask6)md).BodyText).RTF = GetLongText(n.InnerText);
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "454": // Start Date
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating start date..."));
								((DIGWTask6)md).StartDate = DateTime.ParseExact(n.InnerText, "yyyyMMddHHmmss", null);
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "455": // End Date
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating due date..."));
								((DIGWTask6)md).DueDate = DateTime.ParseExact(n.InnerText, "yyyyMMddHHmmss", null);
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "461": // Priority
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating priority..."));
								// "1", "2" and "3" map straight across, "CP" maps to 4, and any
								// other text falls back to 2; the GetReturn methods apply the
								// reverse mapping.
								switch (n.InnerText)
								{
									case "1":
										((DIGWTask6)md).TaskPriority = 1;
										break;
									case "2":
										((DIGWTask6)md).TaskPriority = 2;
										break;
									case "3":
										((DIGWTask6)md).TaskPriority = 3;
										break;
									case "CP":
										((DIGWTask6)md).TaskPriority = 4;
										break;
									default:
										((DIGWTask6)md).TaskPriority = 2;
										break;
								}
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "459": // Status
								// Only the exact text "Done" marks the task completed; any other
								// status clears the completed flag.
								bool status = (n.InnerText=="Done");
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating status..."));
								((DIGWTask6)md).Completed = status;
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
						}
					}
					// Only a token named PRIVATE has an effect; its value "1" sets the private
					// flag and any other value clears it.
					foreach (XmlNode n in xrec.SelectNodes("token"))
					{
						switch (n.Attributes["name"].Value)
						{
							case "PRIVATE": // Private
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating private flag..."));
								((DIGWTask6)md).Private = (n.Attributes["value"].Value=="1");
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
						}
					}
				}
			}
			catch (Exception e)
			{
				// The wait event is cleared before rethrowing so a UI listening to it does not
				// stay in the busy state.
				lastError = e.Message;
				MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
				throw;
			}
		}
		
		public void UpdateTodo(XmlNode xrec)
		{
			try
			{
				if (!ValidDate(xrec, "702"))
					return;
				string messageid = xrec.Attributes["id"].Value;
				string mproid = xrec.Attributes["mproid"].Value;

				Task6 md = null;
				if (messageid == "")
				{
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(true));
					Messages2 messages = ((DIGWFolder6)todosFolder).Messages as Messages2;
					md = ((DIGWMessages2)messages).Add("GW.MESSAGE.TASK", (int)MessageBoxTypeConstants.egwPersonal, null) as Task6;
					((DIGWFields)((DIGWTask6)md).Fields).Add(mproIdN, FieldTypeConstants.egwString, mproid);
					((DIGWFields)((DIGWTask6)md).Fields).Add(mproTypeN, FieldTypeConstants.egwString, "Todo");
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
				}
				else
				{
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(true));
					md = ((DIGWAccount7)acct7).GetMessage(messageid) as Task6;
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
				}
				
				if (md != null)
				{
					foreach (XmlNode n in xrec.SelectNodes("field"))
					{
						switch (n.Attributes["id"].Value)
						{
							case "700": // Title
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating title..."));
								((DIGWFormattedText)((DIGWTask6)md).Subject).PlainText = n.InnerText;
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "701": // Description
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating description..."));
								((DIGWFormattedText)((DIGWTask6)md).BodyText).RTF = GetLongText(n.InnerText);
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "702": // Date
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating start date..."));
								((DIGWTask6)md).StartDate = DateTime.ParseExact(n.InnerText, "yyyyMMddHHmmss", null);
								((DIGWTask6)md).DueDate = ((DIGWTask6)md).StartDate;
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "704": // Priority
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating priority..."));
								// Uses the same priority mapping as UpdateGoal, including "CP" as
								// 4 and 2 for anything unrecognised.
								switch (n.InnerText)
								{
									case "1":
										((DIGWTask6)md).TaskPriority = 1;
										break;
									case "2":
										((DIGWTask6)md).TaskPriority = 2;
										break;
									case "3":
										((DIGWTask6)md).TaskPriority = 3;
										break;
									case "CP":
										((DIGWTask6)md).TaskPriority = 4;
										break;
									default:
										((DIGWTask6)md).TaskPriority = 2;
										break;
								}
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "703": // Status
								bool status = (n.InnerText=="Done");
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating status..."));
								((DIGWTask6)md).Completed = status;
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
						}
					}
					foreach (XmlNode n in xrec.SelectNodes("token"))
					{
						switch (n.Attributes["name"].Value)
						{
							case "PRIVATE": // Private
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating private flag..."));
								((DIGWTask6)md).Private = (n.Attributes["value"].Value=="1");
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
						}
					}
				}
			}
			catch (Exception e)
			{
				lastError = e.Message;
				MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
				throw;
			}
		}

		/// <summary>
		/// Applies an event record to an appointment: validates field 732, creates new appointments
		/// in calendarFolder tagged "Event", sets subject, body, start, end and place, and handles
		/// the PRIVATE token. Events carry no priority or status fields.
		/// </summary>
		public void UpdateEvent(XmlNode xrec)
		{
			try
			{
				if (!ValidDate(xrec, "732"))
					return;
				string messageid = xrec.Attributes["id"].Value;
				string mproid = xrec.Attributes["mproid"].Value;

				Appointment7 md = null;
				// An empty id creates a new personal appointment in calendarFolder carrying the
				// mproid and the type "Event".
				if (messageid == "")
				{
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(true));
					Messages2 messages = ((DIGWFolder6)calendarFolder).Messages as Messages2;
					md = ((DIGWMessages2)messages).Add("GW.MESSAGE.APPOINTMENT", (int)MessageBoxTypeConstants.egwPersonal, null) as Appointment7;
					((DIGWFields)((DIGWAppointment7)md).Fields).Add(mproIdN, FieldTypeConstants.egwString, mproid);
					((DIGWFields)((DIGWAppointment7)md).Fields).Add(mproTypeN, FieldTypeConstants.egwString, "Event");
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
				}
				else
				{
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(true));
					md = ((DIGWAccount7)acct7).GetMessage(messageid) as Appointment7;
					MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
				}
				
				if (md != null)
				{
					foreach (XmlNode n in xrec.SelectNodes("field"))
					{
						switch (n.Attributes["id"].Value)
						{
							case "730": // Title
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating title..."));
								((DIGWFormattedText)((DIGWAppointment7)md).Subject).PlainText = n.InnerText;
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "734": // Description
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating description..."));
								((DIGWFormattedText)((DIGWAppointment7)md).BodyText).RTF = GetLongText(n.InnerText);
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "732": // Start Date
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating start date..."));
								((DIGWAppointment7)md).StartDate = DateTime.ParseExact(n.InnerText, "yyyyMMddHHmmss", null);
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "4055": // End Date
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating due date..."));
								((DIGWAppointment7)md).EndDate = DateTime.ParseExact(n.InnerText, "yyyyMMddHHmmss", null);
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
							case "738": // Location
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating location..."));
								((DIGWAppointment7)md).Place = n.InnerText;
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
						}
					}
					foreach (XmlNode n in xrec.SelectNodes("token"))
					{
						switch (n.Attributes["name"].Value)
						{
							case "PRIVATE": // Private
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Updating private flag..."));
								((DIGWAppointment7)md).Private = (n.Attributes["value"].Value=="1");
								MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								break;
						}
					}
				}
			}
			catch (Exception e)
			{
				lastError = e.Message;
				MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
				throw;
			}
		}
		
		/// <summary>
		/// Writes a record element for each accepted task in goalsFolder modified at or after
		/// serverLastSync. An untagged task is tagged on first sight unless it is completed,
		/// unaccepted or outgoing. Each record carries the GroupWise id, the mproid, subject, RTF
		/// body, priority, status and PRIVATE, plus NOSYNC when the item is not the owner's own
		/// personal task. Does nothing when LoadFolders has not set goalsFolder.
		/// </summary>
		public void GetReturnGoals(XmlTextWriter w, DateTime serverLastSync)
		{
			if (goalsFolder != null)
			{
				// Builds a GroupWise find filter in which the date is written in yyyy/MM/dd AT
				// HH:mm:ss form, so only items changed since the last sync come back.
				string f = "(ACCEPTED AND TASK AND MODIFY_DATE>=" + serverLastSync.ToString("yyyy/MM/dd AT HH:mm:ss") + ")";
				MessageList ml = ((DIGWMessages)((DIGWFolder6)goalsFolder).Messages).Find(f);
				if (ml != null)
				{
					int num = ((DIGWMessageList)ml).Count;
					// MessageList is indexed from 1, hence Item(i+1) for a zero-based loop
					// counter.
					for (int i=0;i<((DIGWMessageList)ml).Count;i++)
					{
						// Percent of items done before this one: with num=4, i=1 gives 25, and the
						// last item reports 75, so the status never reaches 100.
						int n = Convert.ToInt32(((double)i/(double)num)*100.0);
						// Non-task items in the result are skipped and produce no record.
						if (((DIGWMessageList)ml).Item(i+1) is Task6)
						{
							Task6 md = ((DIGWMessageList)ml).Item(i+1) as Task6;
							MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Retrieving Goal: " + ((DIGWFormattedText)((DIGWTask6)md).Subject).PlainText, n));
							string h = "";
							try
							{
								// If the item has no type field the lookup throws, the catch
								// swallows it, and h stays empty, which the next test reads as
								// untagged.
								h = (string)((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Value;
							}
							catch {}
							// Counts as already tagged only when the item has at least one field
							// and a non-empty type; otherwise it goes through the first-sight
							// filters below.
							if (!(((DIGWFields)((DIGWTask6)md).Fields).Count > 0 && h != ""))
							{
								// we haven't added custom fields
								if (((DIGWTask6)md).Completed == true) continue; // dont' sync completed items unless we've already added the custom fields
								if (((DIGWTask6)md).Accepted == false) continue; // can't sync unless accepted
								if (((DIGWTask6)md).BoxType == MessageBoxTypeConstants.egwOutgoing) continue; // can't sync outgoing items
								// Add stuff
								((DIGWFields)((DIGWTask6)md).Fields).Add(mproIdN, FieldTypeConstants.egwString, Guid.Empty.ToString());
								((DIGWFields)((DIGWTask6)md).Fields).Add(mproTypeN, FieldTypeConstants.egwString, "Goal");
							}
							w.WriteStartElement("record");
									w.WriteAttributeString("type", "Goal");
									w.WriteAttributeString("id", ((DIGWTask6)md).MessageID);
									// Not guarded by a try, so an item without the id field throws
									// out of the whole method and leaves the writer in the middle
									// of a record.
									w.WriteAttributeString("mproid", (string)((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Value);
									w.WriteStartElement("field");
										w.WriteAttributeString("id", "450");
										w.WriteString(((DIGWFormattedText)((DIGWTask6)md).Subject).PlainText);
									w.WriteEndElement();
									w.WriteStartElement("field");
										w.WriteAttributeString("id", "453");
										w.WriteString(((DIGWFormattedText)((DIGWTask6)md).BodyText).RTF);
									w.WriteEndElement();
									w.WriteStartElement("field");
										w.WriteAttributeString("id", "461");
										string s = "2";
										// Reverse of the Update mapping: 1 to 3 map straight
										// across, 4 becomes "CP", and 0 or any value outside 0 to
										// 4 gives "2".
										switch (((DIGWTask6)md).TaskPriority)
										{
											case 0: s = "2"; break;
											case 1: s = "1"; break;
											case 2: s = "2"; break;
											case 3: s = "3"; break;
											case 4: s = "CP"; break;
										}
										w.WriteString(s);
									w.WriteEndElement();
									w.WriteStartElement("field");
										w.WriteAttributeString("id", "459");
										// Only completed or not is available, so every open goal
										// is reported as "On Track".
										if (((DIGWTask6)md).Completed)
											w.WriteString("Done");
										else
											w.WriteString("On Track");
									w.WriteEndElement();
									w.WriteStartElement("token");
										w.WriteAttributeString("name", "PRIVATE");
										w.WriteAttributeString("value", ((DIGWTask6)md).Private?"1":"0");
									w.WriteEndElement();
									// NOSYNC is added unless the sender's address equals the
									// account owner's and the item sits in the personal box; for
									// example, a task received from another user gets NOSYNC.
									if (!(((DIGWAddress)((DIGWTask6)md).Sender).EMailAddress == ((DIGWAddress)((DIGWAccount7)acct7).Owner).EMailAddress && ((DIGWTask6)md).BoxType == MessageBoxTypeConstants.egwPersonal))
									{
										w.WriteStartElement("token");
											w.WriteAttributeString("name", "NOSYNC");
											w.WriteAttributeString("value", "1");
										w.WriteEndElement();
									}
							w.WriteEndElement();
						}
					}
				}
			}
		}

		public void GetReturnTodos(XmlTextWriter w, DateTime serverLastSync)
		{
			if (calendarFolder != null)
			{
				string f = "(ACCEPTED AND TASK AND MODIFY_DATE>=" + serverLastSync.ToString("yyyy/MM/dd AT HH:mm:ss") + ")";
				MessageList ml = ((DIGWMessages)((DIGWFolder6)calendarFolder).Messages).Find(f);
				if (ml != null)
				{
					int num = ((DIGWMessageList)ml).Count;
					for (int i=0;i<((DIGWMessageList)ml).Count;i++)
					{
						int n = Convert.ToInt32(((double)i/(double)num)*100.0);
						// The as cast gives null for any item that is not a task; the casts below
						// then operate on that null.
						Task6 md = ((DIGWMessageList)ml).Item(i+1) as Task6;
						string type = "";
						try
						{
							type = (string)((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Value;
						}
						catch {}
						if (!(((DIGWFields)((DIGWTask6)md).Fields).Count > 0 && type != ""))
						{
							// we haven't added custom fields
							if (((DIGWTask6)md).Completed == true) continue; // dont' sync completed items unless we've already added the custom fields
							if (((DIGWTask6)md).Accepted == false) continue; // can't sync unless accepted
							if (((DIGWTask6)md).BoxType == MessageBoxTypeConstants.egwOutgoing) continue; // can't sync outgoing items
							// Add stuff
							((DIGWFields)((DIGWTask6)md).Fields).Add(mproIdN, FieldTypeConstants.egwString, Guid.Empty.ToString());
							((DIGWFields)((DIGWTask6)md).Fields).Add(mproTypeN, FieldTypeConstants.egwString, "Todo");
						}
						else
						{
							try
							{
								if ((string)((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Value == "Goal")
									continue;
							}
							catch {}
						}
						MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Retrieving Todo: " + ((DIGWFormattedText)((DIGWTask6)md).Subject).PlainText, n));
						w.WriteStartElement("record");
							w.WriteAttributeString("type", "Todo");
							w.WriteAttributeString("id", ((DIGWTask6)md).MessageID);
							w.WriteAttributeString("mproid", (string)((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Value);
							w.WriteStartElement("field");
								w.WriteAttributeString("id", "700");
								w.WriteString(((DIGWFormattedText)((DIGWTask6)md).Subject).PlainText);
							w.WriteEndElement();
							w.WriteStartElement("field");
								w.WriteAttributeString("id", "701");
								w.WriteString(((DIGWFormattedText)((DIGWTask6)md).BodyText).RTF);
							w.WriteEndElement();
							w.WriteStartElement("field");
								w.WriteAttributeString("id", "702");
								// The due date is used because UpdateTodo keeps start and due
								// equal.
								DateTime dt = ((DIGWTask6)md).DueDate;
								// ToUniversalTime treats a Local or Unspecified value as local
								// time; for example, 14:00 on a machine at UTC+2 is written as
								// 12:00.
								if (_UseMpro7Net)
									dt = dt.ToUniversalTime();
								w.WriteString(dt.ToString("yyyyMMddHHmmss"));
							w.WriteEndElement();
							w.WriteStartElement("field");
								w.WriteAttributeString("id", "703");
								if (((DIGWTask6)md).Completed)
									w.WriteString("Done");
								else
									w.WriteString("To Do");
							w.WriteEndElement();
							w.WriteStartElement("field");
								w.WriteAttributeString("id", "704");
								string s = "2";
								switch (((DIGWTask6)md).TaskPriority)
								{
									case 0: s = "2"; break;
									case 1: s = "1"; break;
									case 2: s = "2"; break;
									case 3: s = "3"; break;
									case 4: s = "CP"; break;
								}
								w.WriteString(s);
							w.WriteEndElement();
							w.WriteStartElement("token");
								w.WriteAttributeString("name", "PRIVATE");
								w.WriteAttributeString("value", ((DIGWTask6)md).Private?"1":"0");
							w.WriteEndElement();
							if (!(((DIGWAddress)((DIGWTask6)md).Sender).EMailAddress == ((DIGWAddress)((DIGWAccount7)acct7).Owner).EMailAddress && ((DIGWTask6)md).BoxType == MessageBoxTypeConstants.egwPersonal))
							{
								w.WriteStartElement("token");
									w.WriteAttributeString("name", "NOSYNC");
									w.WriteAttributeString("value", "1");
								w.WriteEndElement();
							}
						w.WriteEndElement();
					}
				}
			}
		}

		/// <summary>
		/// Writes an event record for each accepted appointment in calendarFolder modified at or
		/// after serverLastSync, with start, end and place; both dates are converted to UTC when
		/// UseMpro7Net is set. The status event is raised before the tag check, so skipped
		/// appointments still appear in the progress messages.
		/// </summary>
		public void GetReturnEvents(XmlTextWriter w, DateTime serverLastSync)
		{
			if (calendarFolder != null)
			{
				string f = "(ACCEPTED AND APPOINTMENT AND MODIFY_DATE>=" + serverLastSync.ToString("yyyy/MM/dd AT HH:mm:ss") + ")";
				MessageList ml = ((DIGWMessages)((DIGWFolder6)calendarFolder).Messages).Find(f);
				if (ml != null)
				{
					int num = ((DIGWMessageList)ml).Count;
					for (int i=0;i<((DIGWMessageList)ml).Count;i++)
					{
						int n = Convert.ToInt32(((double)i/(double)num)*100.0);
						Appointment7 md = ((DIGWMessageList)ml).Item(i+1) as Appointment7;
						MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Retrieving Event: " + ((DIGWFormattedText)((DIGWAppointment7)md).Subject).PlainText, n));
						string type = "";
						try
						{
							type = (string)((DIGWField)((DIGWFields)((DIGWAppointment7)md).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Value;
						}
						catch {}
						if (!(((DIGWFields)((DIGWAppointment7)md).Fields).Count > 0 && type != ""))
						{
							// we haven't added custom fields
							// Unaccepted events should not sync unless they are personal
							if (!(((DIGWAppointment7)md).BoxType == MessageBoxTypeConstants.egwPersonal || ((DIGWAppointment7)md).Accepted)) continue;
							if (((DIGWAppointment7)md).BoxType == MessageBoxTypeConstants.egwOutgoing) continue; // can't sync outgoing items
							// Add stuff
							((DIGWFields)((DIGWAppointment7)md).Fields).Add(mproIdN, FieldTypeConstants.egwString, Guid.Empty.ToString());
							((DIGWFields)((DIGWAppointment7)md).Fields).Add(mproTypeN, FieldTypeConstants.egwString, "Event");
						}
						w.WriteStartElement("record");
							w.WriteAttributeString("type", "Event");
							w.WriteAttributeString("id", ((DIGWAppointment7)md).MessageID);
							w.WriteAttributeString("mproid", (string)((DIGWField)((DIGWFields)((DIGWAppointment7)md).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Value);
							w.WriteStartElement("field");
								w.WriteAttributeString("id", "730");
								w.WriteString(((DIGWFormattedText)((DIGWAppointment7)md).Subject).PlainText);
							w.WriteEndElement();
							w.WriteStartElement("field");
								w.WriteAttributeString("id", "734");
								w.WriteString(((DIGWFormattedText)((DIGWAppointment7)md).BodyText).RTF);
							w.WriteEndElement();
							w.WriteStartElement("field");
								w.WriteAttributeString("id", "732");
								DateTime dt1 = ((DIGWAppointment7)md).StartDate;
								if (_UseMpro7Net)
									dt1 = dt1.ToUniversalTime();
								w.WriteString(dt1.ToString("yyyyMMddHHmmss"));
							w.WriteEndElement();
							w.WriteStartElement("field");
								w.WriteAttributeString("id", "4055");
								DateTime dt2 = ((DIGWAppointment7)md).EndDate;
								if (_UseMpro7Net)
									dt2 = dt2.ToUniversalTime();
								w.WriteString(dt2.ToString("yyyyMMddHHmmss"));
							w.WriteEndElement();
							w.WriteStartElement("field");
								w.WriteAttributeString("id", "738");
								w.WriteString(((DIGWAppointment7)md).Place);
							w.WriteEndElement();
							w.WriteStartElement("token");
								w.WriteAttributeString("name", "PRIVATE");
								w.WriteAttributeString("value", ((DIGWAppointment7)md).Private?"1":"0");
							w.WriteEndElement();
							if (!(((DIGWAddress)((DIGWAppointment7)md).Sender).EMailAddress == ((DIGWAddress)((DIGWAccount7)acct7).Owner).EMailAddress && ((DIGWAppointment7)md).BoxType == MessageBoxTypeConstants.egwPersonal))
							{
								w.WriteStartElement("token");
									w.WriteAttributeString("name", "NOSYNC");
									w.WriteAttributeString("value", "1");
								w.WriteEndElement();
							}
						w.WriteEndElement();
					}
				}
			}
		}
		
		public void GetContacts(XmlTextWriter w)
		{

		}

		/// <summary>
		/// Creates a throwaway personal appointment in the calendar so the server stamps it, writes
		/// its modified date as a servertime element in yyyyMMddHHmmss form, then deletes it. Any
		/// failure is swallowed, and in that case no element is written.
		/// </summary>
		public void GetServerTime(XmlTextWriter w)
		{
			try
			{
				Appointment7 appointmentInbox=null;
				appointmentInbox=((DIGWMessages)((DIGWFolder6)calendarFolder).Messages).Add("GW.MESSAGE.APPOINTMENT",(int)MessageBoxTypeConstants.egwPersonal,null) as Appointment7;
				
				// The value is written as returned, with no UTC conversion.
				DateTime dt=((DIGWAppointment7)appointmentInbox).ModifiedDate;
				w.WriteElementString("servertime",dt.ToString("yyyyMMddHHmmss"));
	
				((DIGWAppointment7)appointmentInbox).Delete();
			}
			catch{}
		}

		
		/// <summary>
		/// Returns true only when the first field child with the given id parses exactly as
		/// yyyyMMddHHmmss with a year above 1901; for example, a year of 1901 gives false. A
		/// missing field leaves d empty, the parse throws, and the result is false.
		/// </summary>
		private bool ValidDate(XmlNode xrec, string id)
		{
			bool valid = true;
			string d="";
			foreach (XmlNode n in xrec.SelectNodes("field"))
			{
				if (n.Attributes["id"].Value == id)
				{
					// Stops at the first match, so later fields with the same id are ignored for
					// validation even though the Update methods apply all of them.
					d = n.InnerText;break;
				}
			}
			try
			{
				valid = DateTime.ParseExact(d, "yyyyMMddHHmmss", null).Year > 1901;
			}
			catch
			{
				valid = false;
			}
			return valid;
		}

		public void DeleteMproItems()
		{
			// Loop through the goals folder
			if (goalsFolder != null)
			{
				int num = ((DIGWMessages)((DIGWFolder6)goalsFolder).Messages).Count;
				// Walking backwards means a deletion cannot shift the 1-based positions of items
				// not yet visited.
				for (int j=num-1;j>=0;j--)
				{
					// Percent rises as j falls: with num=4, j=3 gives 25 and j=0 gives 100.
					int i = Convert.ToInt32(((double)(num-j)/(double)num)*100.0);
					Task6 m = ((DIGWMessages)((DIGWFolder6)goalsFolder).Messages).Item(j+1) as Task6;
					MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Checking Goal: " + ((DIGWFormattedText)((DIGWTask6)m).Subject).PlainText, i));
					// Only items with more than one field are considered, so an item missing
					// either custom field is normally skipped before any lookup.
					if (((DIGWFields)((DIGWTask6)m).Fields).Count > 1)
					{
						try
						{
							if ((string)((DIGWField)((DIGWFields)((DIGWTask6)m).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Value == "Goal")
							{
								string mproId = (string)((DIGWField)((DIGWFields)((DIGWTask6)m).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Value;
								int iid = 0;
								try
								{
									// For "42", iid becomes 42 and the Guid parse fails, so the
									// item is deleted; for the Guid.Empty string, the integer
									// parse fails and gid stays empty, so the item is kept.
									iid = Convert.ToInt32(mproId);
								}
								catch{}
								Guid gid = Guid.Empty;
								try
								{
									gid = new Guid(mproId);
								}
								catch{}
								if (iid > 0 || gid != Guid.Empty)
								{
									MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Deleting.."));
									((DIGWTask6)m).Delete();
									MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
								}
							}
						}
						catch {}
					}
				}
			}
			// Loop through the calendar for mpro tasks
			if (calendarFolder != null)
			{
				string f = "(ACCEPTED AND TASK)";
				MessageList ml = ((DIGWMessages)((DIGWFolder6)calendarFolder).Messages).Find(f);
				if (ml != null)
				{
					int num = ((DIGWMessageList)ml).Count;
					for (int j=num-1;j>=0;j--)
					{
						int i = Convert.ToInt32(((double)(num-j)/(double)num)*100.0);
						Task6 m = ((DIGWMessageList)ml).Item(j+1) as Task6;
						MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Checking Todo: " + ((DIGWFormattedText)((DIGWTask6)m).Subject).PlainText, i));
						if (((DIGWFields)((DIGWTask6)m).Fields).Count > 1)
						{
							try
							{
								if ((string)((DIGWField)((DIGWFields)((DIGWTask6)m).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Value == "Todo")
								{
									string mproId = (string)((DIGWField)((DIGWFields)((DIGWTask6)m).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Value;
									int iid = 0;
									try
									{
										iid = Convert.ToInt32(mproId);
									}
									catch{}
									Guid gid = Guid.Empty;
									try
									{
										gid = new Guid(mproId);
									}
									catch{}
									if (iid > 0 || gid != Guid.Empty)
									{
										MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Deleting.."));
										((DIGWTask6)m).Delete();
										MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
									}
								}
							}
							catch {}
						}
					}
				}
			}				
			// Loop through the calendar for mpro appointments
			if (calendarFolder != null)
			{
				// Same deletion rule applied to accepted calendar appointments tagged "Event".
				string f = "(ACCEPTED AND APPOINTMENT)";
				MessageList ml = ((DIGWMessages)((DIGWFolder6)calendarFolder).Messages).Find(f);
				if (ml != null)
				{
					int num = ((DIGWMessageList)ml).Count;
					for (int j=num-1;j>=0;j--)
					{
						int i = Convert.ToInt32(((double)(num-j)/(double)num)*100.0);
						Appointment7 m = ((DIGWMessageList)ml).Item(j+1) as Appointment7;
						MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Checking Event: " + ((DIGWFormattedText)((DIGWAppointment7)m).Subject).PlainText, i));
						if (((DIGWFields)((DIGWAppointment7)m).Fields).Count > 1)
						{
							try
							{
								if ((string)((DIGWField)((DIGWFields)((DIGWAppointment7)m).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Value == "Event")
								{
									string mproId = (string)((DIGWField)((DIGWFields)((DIGWAppointment7)m).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Value;
									int iid = 0;
									try
									{
										iid = Convert.ToInt32(mproId);
									}
									catch{}
									Guid gid = Guid.Empty;
									try
									{
										gid = new Guid(mproId);
									}
									catch{}
									if (iid > 0 || gid != Guid.Empty)
									{
										MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Deleting.."));
										((DIGWAppointment7)m).Delete();
										MproGroupWiseWait(this, new GroupWiseWaitEventArgs(false));
									}
								}
							}
							catch {}
						}
					}
				}
			}
		}

		public void GetSyncedItems(XmlTextWriter w)
		{
			// Goals
			if (goalsFolder != null)
			{
				string f = "(ACCEPTED AND TASK)";
				MessageList ml = ((DIGWMessages)((DIGWFolder6)goalsFolder).Messages).Find(f);
				if (ml != null)
				{
					int num = ((DIGWMessageList)ml).Count;
					for (int i=0;i<((DIGWMessageList)ml).Count;i++)
					{
						int n = Convert.ToInt32(((double)i/(double)num)*100.0);
						Task6 md = ((DIGWMessageList)ml).Item(i+1) as Task6;
						MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Checking Goal: " + ((DIGWFormattedText)((DIGWTask6)md).Subject).PlainText, n));
						if (((DIGWFields)((DIGWTask6)md).Fields).Count > 1)
						{
							try
							{
								if ((string)((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Value == "Goal")
								{
									string mproId = (string)((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Value;
									Guid gid = Guid.Empty;
									try
									{
										gid = new Guid(mproId);
									}
									catch{}
									if (gid == Guid.Empty)
									{
										MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Clearing custom fields.."));
										((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Delete();
										((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Delete();
										MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Retrieving.."));
										w.WriteStartElement("record");
											w.WriteAttributeString("type", "Goal");
											w.WriteAttributeString("id", ((DIGWTask6)md).MessageID);
											w.WriteStartElement("field");
												w.WriteAttributeString("id", "450");
												w.WriteString(((DIGWFormattedText)((DIGWTask6)md).Subject).PlainText);
											w.WriteEndElement();
											w.WriteStartElement("field");
												w.WriteAttributeString("id", "454");
												// Dates in this method are written as returned, with
												// no UTC conversion, whatever UseMpro7Net is set to.
												w.WriteString(((DIGWTask6)md).StartDate.ToString("yyyyMMddHHmmss"));
											w.WriteEndElement();
											w.WriteStartElement("field");
												w.WriteAttributeString("id", "455");
												w.WriteString(((DIGWTask6)md).DueDate.ToString("yyyyMMddHHmmss"));
											w.WriteEndElement();
										w.WriteEndElement();
									}
								}
							}
							catch {}
						}
					}
				}
			}
			// Todos
			if (calendarFolder != null)
			{
				string f = "(ACCEPTED AND TASK)";
				MessageList ml = ((DIGWMessages)((DIGWFolder6)calendarFolder).Messages).Find(f);
				if (ml != null)
				{
					int num = ((DIGWMessageList)ml).Count;
					for (int i=0;i<((DIGWMessageList)ml).Count;i++)
					{
						int n = Convert.ToInt32(((double)i/(double)num)*100.0);
						Task6 md = ((DIGWMessageList)ml).Item(i+1) as Task6;
						MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Checking Todo: " + ((DIGWFormattedText)((DIGWTask6)md).Subject).PlainText, n));
						if (((DIGWFields)((DIGWTask6)md).Fields).Count > 1)
						{
							try
							{
								if ((string)((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Value == "Todo")
								{
									string mproId = (string)((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Value;
									Guid gid = Guid.Empty;
									try
									{
										gid = new Guid(mproId);
									}
									catch{}
									if (gid == Guid.Empty)
									{
										MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Clearing custom fields.."));
										((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Delete();
										((DIGWField)((DIGWFields)((DIGWTask6)md).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Delete();
										MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Retrieving.."));
										w.WriteStartElement("record");
											w.WriteAttributeString("type", "Todo");
											w.WriteAttributeString("id", ((DIGWTask6)md).MessageID);
											w.WriteStartElement("field");
												w.WriteAttributeString("id", "700");
												w.WriteString(((DIGWFormattedText)((DIGWTask6)md).Subject).PlainText);
											w.WriteEndElement();
											w.WriteStartElement("field");
												w.WriteAttributeString("id", "702");
												w.WriteString(((DIGWTask6)md).DueDate.ToString("yyyyMMddHHmmss"));
											w.WriteEndElement();
										w.WriteEndElement();
									}
								}
							}
							catch {}
						}
					}
				}
			}
			// Appointments
			if (calendarFolder != null)
			{
				// Scans calendar appointments for event-tagged items and reports their start and
				// end dates.
				string f = "(ACCEPTED AND APPOINTMENT)";
				MessageList ml = ((DIGWMessages)((DIGWFolder6)calendarFolder).Messages).Find(f);
				if (ml != null)
				{
					int num = ((DIGWMessageList)ml).Count;
					for (int i=0;i<((DIGWMessageList)ml).Count;i++)
					{
						int n = Convert.ToInt32(((double)i/(double)num)*100.0);
						Appointment7 md = ((DIGWMessageList)ml).Item(i+1) as Appointment7;
						MproGroupWiseStatus(this, new GroupWiseStatusEventArgs("Checking Event: " + ((DIGWFormattedText)((DIGWAppointment7)md).Subject).PlainText, n));
						if (((DIGWFields)((DIGWAppointment7)md).Fields).Count > 1)
						{
							try
							{
								if ((string)((DIGWField)((DIGWFields)((DIGWAppointment7)md).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Value == "Event")
								{
									string mproId = (string)((DIGWField)((DIGWFields)((DIGWAppointment7)md).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Value;
									Guid gid = Guid.Empty;
									try
									{
										gid = new Guid(mproId);
									}
									catch{}
									if (gid == Guid.Empty)
									{
										MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Clearing custom fields.."));
										((DIGWField)((DIGWFields)((DIGWAppointment7)md).Fields).Item(mproIdN, FieldTypeConstants.egwString)).Delete();
										((DIGWField)((DIGWFields)((DIGWAppointment7)md).Fields).Item(mproTypeN, FieldTypeConstants.egwString)).Delete();
										MproGroupWiseWait(this, new GroupWiseWaitEventArgs("Retrieving.."));
										w.WriteStartElement("record");
											w.WriteAttributeString("type", "Event");
											w.WriteAttributeString("id", ((DIGWAppointment7)md).MessageID);
											w.WriteStartElement("field");
												w.WriteAttributeString("id", "730");
												w.WriteString(((DIGWFormattedText)((DIGWAppointment7)md).Subject).PlainText);
											w.WriteEndElement();
											w.WriteStartElement("field");
												w.WriteAttributeString("id", "732");
												w.WriteString(((DIGWAppointment7)md).StartDate.ToString("yyyyMMddHHmmss"));
											w.WriteEndElement();
											w.WriteStartElement("field");
												w.WriteAttributeString("id", "4055");
												w.WriteString(((DIGWAppointment7)md).EndDate.ToString("yyyyMMddHHmmss"));
											w.WriteEndElement();
										w.WriteEndElement();
									}
								}
							}
							catch {}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns "" for a non-string argument. A string that does not parse as XML is returned
		/// unchanged. For an XML string, the root's compressed attribute decides: true means the
		/// root text is base64 that is decoded and inflated through Chilkat Zip, and false returns
		/// the root's inner text. Any exception, such as a missing attribute or bad base64, is
		/// swallowed and leaves the original string as the result.
		/// </summary>
		public static string GetLongText(object o)
		{
			string s = ""; // the result
			try
			{
				if (o is string)
				{
					s = (string)o;
					XmlDocument xdoc = null;
					if (IsXml(s, ref xdoc))
					{
						// Convert.ToBoolean accepts only "true" or "false" in any letter case, so
						// a value like "1" throws and the raw input is returned.
						if (Convert.ToBoolean(xdoc.DocumentElement.Attributes["compressed"].Value))
						{
							byte[] attach = Convert.FromBase64String(xdoc.DocumentElement.InnerText);
							Chilkat.Zip z = new Chilkat.Zip();
							try
							{
								z.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
								z.EnableEvents = false;
								z.NewZip("zip.zip");
								// The decoded bytes are added as a single already-compressed
								// entry, so FirstEntry returns that entry and inflating it gives
								// the text.
								z.AppendCompressed("zip.string", attach);
								s = z.FirstEntry().InflateToString2();
							}
							finally
							{
								// The finally disposes the Zip even when unlocking or inflating
								// throws.
								if (z != null)
									z.Dispose();
							}
						}
						else
						{
							s = xdoc.DocumentElement.InnerText;
						}
					}
				}
			} 
			catch {}
			return s;
		}

		/// <summary>
		/// Always replaces xdoc with a new document and reports whether s parses as XML text; the
		/// null resolver stops the parser from resolving external resources.
		/// </summary>
		public static bool IsXml(string s, ref XmlDocument xdoc)
		{
			xdoc = new XmlDocument();
			xdoc.XmlResolver = null;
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
		/// Load treats s as a path or URI to read, not as XML text, so this overload checks whether
		/// that location holds loadable XML.
		/// </summary>
		public static bool IsXml(string s)
		{
			XmlDocument xdoc = new XmlDocument();
			try
			{
				xdoc.Load(s);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Event data for status messages; progress stays -1 when the one-argument constructor is
		/// used, so handlers can tell that no percent was given.
		/// </summary>
		public class GroupWiseStatusEventArgs : EventArgs
		{
			// Fields
			private string message;
			private int progress=-1;

			// Constructors
			public GroupWiseStatusEventArgs(string m)
			{
				message = m;
			}

			public GroupWiseStatusEventArgs(string m, int p)
			{
				message = m;
				progress = p;
			}

			// Properties
			public string Message
			{
				get
				{
					return message;
				}
			}
			public int ProgressPercent
			{
				get
				{
					return progress;
				}
			}
		}
	
		/// <summary>
		/// Event data for the wait event: the bool constructor sets the default server-wait message
		/// when true and an empty one when false, while the string constructor always means busy
		/// with that message. The Update methods pair each string-constructed busy event with a
		/// following false.
		/// </summary>
		public class GroupWiseWaitEventArgs : EventArgs
		{
			// Fields
			private bool waiting;
			private string message;

			// Constructors
			public GroupWiseWaitEventArgs(bool w)
			{
				waiting = w;
				if (w)
					message = "Waiting for GroupWise Server...";
				else
					message = "";
			}
			public GroupWiseWaitEventArgs(string m)
			{
				waiting = true;
				message = m;
			}

			// Properties
			public bool Waiting
			{
				get
				{
					return waiting;
				}
			}
			public string Message
			{
				get
				{
					return message;
				}
			}
		}
	}
}
