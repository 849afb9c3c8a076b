/*
 * Represents one event record whose fields live in a single data row, `dr`, and are read and
 * written through typed properties or by field name. The name-based members work together:
 * `GetFields` lists names, `GetVal` and `SetVal` route a name to its property, and `GetFieldInfo`
 * gives the storage type for that name. The `Create`, `Load` and `Update` methods hand the whole
 * object to `MproAppEx.Database`. After `Load` and `Update` they reset `changed`, the list that
 * setters add to through `AddChanged`. Until a row is attached, getters return defaults and
 * setters do nothing. Start, due and duration are kept consistent, with each one's setter
 * rewriting the others.
 */
using System;
using System.Collections;

namespace TelvoNia
{
    /// <summary>
    /// Event item built on `MproItem`. Every property reads from and writes to the inherited row
    /// `dr`, and setters record each edit with `AddChanged` so later database calls can see which
    /// fields were touched.
    /// </summary>
    public class MproEvent : MproItem
    {
        /// <summary>
        /// Needs the application object, because every database call, the login user and the audit
        /// switch below are reached through it. No row is attached here, so until `Create` or
        /// `Load` runs, getters return their defaults.
        /// </summary>
        public MproEvent(MproAppEx_ a)
        {
            // Tags the item as an event before any database call. `SetGoal` passes the same tag
            // explicitly.
            dataType = MproDataType.Event;

            MproAppEx = a;
        }

        /// <summary>
        /// Either inserts a new record under the given id or loads the one already stored. Calling
        /// it twice with the same id therefore loads on the second call rather than inserting a
        /// duplicate.
        /// </summary>
        public override void Create(Guid guid)
        {
            if (!this.Exists(guid))
            {
                // Unlike the parameterless overload, this path writes no audit entries even when
                // auditing is on.
                MproAppEx.Database.InsertItem(this, guid);
            }
            else
            {
                // An existing id goes through `Load`, so `changed` ends up cleared exactly as
                // after a normal load.
                Load(guid);
            }
        }

        /// <summary>
        /// Inserts the item with `Guid.Empty` as the id passed to `InsertItem`. When auditing is
        /// enabled, it then records a fixed set of fields.
        /// </summary>
        public override void Create()
        {
            MproAppEx.Database.InsertItem(this, Guid.Empty);
            if (MproAppEx.EnableAudit)
            {
                // The audit covers only status, who, leadwho and creator. Each entry comes from
                // `GetFieldInfo`, so it carries the same type tag the other database calls use.
                ArrayList arr = new ArrayList();
                arr.Add(GetFieldInfo("status"));
                arr.Add(GetFieldInfo("who"));
                arr.Add(GetFieldInfo("leadwho"));
                arr.Add(GetFieldInfo("creator"));

                // Runs after the insert, so the audit is written against the item as just stored.
                MproAppEx.Database.AuditList(arr, this);
            }
        }

        /// <summary>
        /// Fills this object's row from the database for the given id, then resets `changed` so the
        /// freshly loaded values are not counted as pending edits. An exception from `LoadItem`
        /// propagates to the caller, and `changed` is left as it was.
        /// </summary>
        public override void Load(Guid guid)
        {

            try
            {
                MproAppEx.Database.LoadItem(this, guid);
                // Must follow `LoadItem`. If the load itself sets values through the property
                // setters, those `AddChanged` calls would otherwise stay in the list.
                changed.Clear();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Writes the row back through `UpdateItem`, then clears `changed` so the next round of
        /// edits starts from an empty list. If `UpdateItem` throws, the list is kept.
        /// </summary>
        public override void Update()
        {
            MproAppEx.Database.UpdateItem(this);
            changed.Clear();
        }

        /// <summary>
        /// Returns a new list of the 38 field names that the name-based members accept. "duration"
        /// is not in this list, although `GetVal`, `GetFieldInfo` and `SetVal` all handle it.
        /// </summary>
        public override ArrayList GetFields()
        {
            ArrayList arr = new ArrayList();
            arr.Add("goal");
            arr.Add("title");
            arr.Add("who");
            arr.Add("creator");
            arr.Add("commonlist1");
            arr.Add("commonlist2");
            arr.Add("status");
            arr.Add("source");
            arr.Add("type");
            arr.Add("category");
            arr.Add("description");
            arr.Add("commontext1");
            arr.Add("usertext1");
            arr.Add("usertext2");
            arr.Add("location");
            arr.Add("start");
            arr.Add("due");
            arr.Add("commondate1");
            arr.Add("completed");
            arr.Add("remind");
            arr.Add("userdate1");
            arr.Add("userdate2");
            arr.Add("commonnum1");
            arr.Add("commonnum2");
            arr.Add("usernum1");
            arr.Add("usernum2");
            arr.Add("usernum3");
            arr.Add("expenses");
            arr.Add("mileage");
            arr.Add("documents");
            arr.Add("notes");
            arr.Add("leadwho");
            arr.Add("private");
            arr.Add("done");
            arr.Add("xdata");
            arr.Add("nosync");
            arr.Add("occurrence");
            arr.Add("hidetime");

            // A fresh `ArrayList` is built on each call, so a caller may change it without
            // affecting later calls.
            return arr;
        }

        // Gets value of parameter by name
        public override object GetVal(string name)
        {
            // Reads through the typed properties, so the no-row and null-column defaults apply
            // here too. For example, "start" on an item with no row gives 1899-01-01, and "who"
            // gives the login user followed by a comma.
            switch (name)
            {
                case "goal":
                    return this.Goal;
                case "title":
                    return this.Title;
                case "who":
                    return this.Who;
                case "creator":
                    return this.Creator;
                case "commonlist1":
                    return this.CommonList1;
                case "commonlist2":
                    return this.CommonList2;
                case "status":
                    return this.Status;
                case "source":
                    return this.Source;
                case "type":
                    return this.Type;
                case "category":
                    return this.Category;
                case "description":
                    return this.Description;
                case "commontext1":
                    return this.CommonText1;
                case "usertext1":
                    return this.UserText1;
                case "usertext2":
                    return this.UserText2;
                case "location":
                    return this.Location;
                case "start":
                    return this.Start;
                case "due":
                    return this.Due;
                case "commondate1":
                    return this.CommonDate1;
                case "completed":
                    return this.Completed;
                case "remind":
                    return this.Remind;
                case "userdate1":
                    return this.UserDate1;
                case "userdate2":
                    return this.UserDate2;
                case "commonnum1":
                    return this.CommonNum1;
                case "commonnum2":
                    return this.CommonNum2;
                case "usernum1":
                    return this.UserNum1;
                case "usernum2":
                    return this.UserNum2;
                case "usernum3":
                    return this.UserNum3;
                case "expenses":
                    return this.Expenses;
                case "mileage":
                    return this.Mileage;
                case "documents":
                    return this.Documents;
                case "notes":
                    return this.Notes;
                case "leadwho":
                    return this.LeadWho;
                case "private":
                    return this.Private;
                case "done":
                    return this.Done;
                case "xdata":
                    return this.XData;
                case "nosync":
                    return this.NoSync;
                case "occurrence":
                    return this.Occurrence;
                case "hidetime":
                    return this.HideTime;
                // Duration is reachable by name even though `GetFields` leaves it out. It comes
                // back as a `TimeSpan`, not as the stored tick count.
                case "duration":
                    return this.Duration;
                // An unknown name gives null rather than an exception, so callers cannot tell an
                // unknown name from a field whose value is null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps each field name to the storage type the database layer should use. Names not listed
        /// here are passed to the base class, which handles fields this class does not.
        /// </summary>
        public override FieldInfo GetFieldInfo(string name)
        {
            switch (name)
            {
                case "goal":
                    // Goal, creator and the list-style fields are tagged GUID. This matches the
                    // `Guid` casts in their getters and in `SetVal`.
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "goal");
                case "title":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "title");
                case "who":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "who");
                case "creator":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "creator");
                case "commonlist1":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "commonlist1");
                case "commonlist2":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "commonlist2");
                case "status":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "status");
                case "source":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "source");
                case "type":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "type");
                case "category":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "category");
                case "description":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "description");
                case "commontext1":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "commontext1");
                case "usertext1":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "usertext1");
                case "usertext2":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "usertext2");
                case "location":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "location");
                case "start":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "start");
                case "due":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "due");
                case "commondate1":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "commondate1");
                case "completed":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "completed");
                case "remind":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "remind");
                case "userdate1":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate1");
                case "userdate2":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate2");
                case "commonnum1":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "commonnum1");
                case "commonnum2":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "commonnum2");
                case "usernum1":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum1");
                case "usernum2":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum2");
                case "usernum3":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum3");
                case "expenses":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "expenses");
                case "mileage":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "mileage");
                case "documents":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "documents");
                case "notes":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "notes");
                case "leadwho":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "leadwho");
                case "private":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "private");
                case "done":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "done");
                // Tagged Long because the row stores duration as a tick count, not as a
                // `TimeSpan`.
                case "duration":
                    return new FieldInfo(FieldInfo.FieldDataType.Long, "duration");
                case "xdata":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "xdata");
                case "nosync":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "nosync");
                case "occurrence":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "occurrence");
                case "hidetime":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "hidetime");
                // Falling back to the base lets shared field names resolve without being repeated
                // in this switch.
                default:
                    return base.GetFieldInfo(name);
            }
        }

        /// <summary>
        /// Sets a field by name by unboxing `val` into the property's type. The boxed type must
        /// match exactly: an int passed for "expenses" fails the decimal cast with an
        /// `InvalidCastException`. Unknown names are silently ignored.
        /// </summary>
        public override void SetVal(string name, object val)
        {
            switch (name)
            {
                // Pending row edits are flushed with `Update` first. `SetGoal` then receives the
                // row's current goal as the old value and `val` as the new one.
                case "goal":
                    this.Update();
                    this.SetGoal((Guid)val);
                    break;
                case "title":
                    this.Title = (string)val;
                    break;
                case "who":
                    this.Who = (string)val;
                    break;
                case "creator":
                    this.Creator = (Guid)val;
                    break;
                case "commonlist1":
                    this.CommonList1 = (Guid)val;
                    break;
                case "commonlist2":
                    this.CommonList2 = (Guid)val;
                    break;
                case "status":
                    this.Status = (Guid)val;
                    break;
                case "source":
                    this.Source = (Guid)val;
                    break;
                case "type":
                    this.Type = (Guid)val;
                    break;
                case "category":
                    this.Category = (Guid)val;
                    break;
                case "description":
                    this.Description = (string)val;
                    break;
                case "commontext1":
                    this.CommonText1 = (string)val;
                    break;
                case "usertext1":
                    this.UserText1 = (string)val;
                    break;
                case "usertext2":
                    this.UserText2 = (string)val;
                    break;
                case "location":
                    this.Location = (string)val;
                    break;
                case "start":
                    this.Start = (DateTime)val;
                    break;
                case "due":
                    this.Due = (DateTime)val;
                    break;
                case "commondate1":
                    this.CommonDate1 = (DateTime)val;
                    break;
                case "completed":
                    this.Completed = (DateTime)val;
                    break;
                case "remind":
                    this.Remind = (DateTime)val;
                    break;
                case "userdate1":
                    this.UserDate1 = (DateTime)val;
                    break;
                case "userdate2":
                    this.UserDate2 = (DateTime)val;
                    break;
                case "commonnum1":
                    this.CommonNum1 = (decimal)val;
                    break;
                case "commonnum2":
                    this.CommonNum2 = (decimal)val;
                    break;
                case "usernum1":
                    this.UserNum1 = (decimal)val;
                    break;
                case "usernum2":
                    this.UserNum2 = (decimal)val;
                    break;
                case "usernum3":
                    this.UserNum3 = (decimal)val;
                    break;
                case "expenses":
                    this.Expenses = (decimal)val;
                    break;
                case "mileage":
                    this.Mileage = (decimal)val;
                    break;
                case "documents":
                    this.Documents = (string)val;
                    break;
                case "notes":
                    this.Notes = (string)val;
                    break;
                case "leadwho":
                    this.LeadWho = (string)val;
                    break;
                case "private":
                    this.Private = (bool)val;
                    break;
                case "done":
                    this.Done = (bool)val;
                    break;
                case "duration":
                    // Accepts either a raw tick count or a `TimeSpan`. For example, a long of
                    // 9000000000 ticks becomes a 15-minute duration. Any other boxed type fails
                    // the `TimeSpan` cast.
                    if (val.GetType() == typeof(long))
                        this.Duration = new TimeSpan((long)val);
                    else
                        this.Duration = (TimeSpan)val;
                    break;
                case "xdata":
                    this.XData = (string)val;
                    break;
                case "nosync":
                    this.NoSync = (bool)val;
                    break;
                case "occurrence":
                    this.Occurrence = (bool)val;
                    break;
                case "hidetime":
                    this.HideTime = (bool)val;
                    break;
                // Names without a case, including those the base class describes in
                // `GetFieldInfo`, are dropped without error.
                default:
                    break;
            }
        }

        /// <summary>
        /// Asks the database to move this event from its current goal to `guid`. It reads
        /// `this.Goal` at call time, so it must run before the row's goal column is overwritten, or
        /// the old and new goals would be the same.
        /// </summary>
        void SetGoal(Guid guid)
        {
            this.MproAppEx.Database.SetGoal(this.Id, MproDataType.Event, this.Goal, guid);
        }

        /// <summary>
        /// Goal of the event as a GUID. Both a missing row and a null column read as `Guid.Empty`.
        /// The setter does not call `AddChanged`; the move is handled by `SetGoal` instead.
        /// </summary>
        public Guid Goal
        {
            get
            {
                // With no row attached, there is no goal to report.
                if (this.dr == null)
                    return Guid.Empty;

                if (dr["goal"] == System.DBNull.Value)
                    return Guid.Empty;
                else
                    return (Guid)dr["goal"];
            }
            set
            {
                // A goal set before a row exists is dropped, and `SetGoal` is not called.
                if (this.dr != null)
                {
                    // The move goes through SetGoal (row and both goals' counters) before the
                    // row copy takes the new value.
                    this.SetGoal(value);
                    dr["goal"] = value;
                }
            }
        }

        /// <summary>
        /// Title text. With no row attached it reads as an empty string. The getter casts the
        /// column directly, so the column is expected to hold a string.
        /// </summary>
        public string Title
        {
            get
            {
                if (this.dr == null)
                    return "";
                else
                    return (string)dr["title"];
            }
            set
            {
                // As in every setter of this class, writes are ignored until a row is attached,
                // and each accepted write is recorded with its type tag through `AddChanged`.
                if (this.dr != null)
                {
                    dr["title"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.String, "title");
                }
            }
        }

        /// <summary>
        /// The assigned people, as a string. Before a row exists, the getter shows the login user's
        /// id followed by a comma.
        /// </summary>
        public string Who
        {
            get
            {
                if (this.dr == null)
                {
                    // The default ends in a comma after the single id, for example "<id>,", rather
                    // than being the bare id.
                    return this.MproAppEx.LoginUser.ToString() + ",";
                }
                else
                    return (string)dr["who"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["who"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.String, "who");
                }
            }
        }

        /// <summary>
        /// Built the same way as `Who` but backed by the "leadwho" column. It also defaults to the
        /// login user followed by a comma.
        /// </summary>
        public string LeadWho
        {
            get
            {
                if (this.dr == null)
                {
                    return this.MproAppEx.LoginUser.ToString() + ",";
                }
                else
                    return (string)dr["leadwho"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["leadwho"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.String, "leadwho");
                }
            }
        }

        /// <summary>
        /// Creator id. Before a row exists, it defaults to the login user, as a `Guid` rather than
        /// a string.
        /// </summary>
        public Guid Creator
        {
            get
            {
                if (this.dr == null)
                {
                    return this.MproAppEx.LoginUser;
                }
                else
                    return (Guid)dr["creator"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["creator"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.GUID, "creator");
                }
            }
        }

        /// <summary>
        /// A list-choice field. Before a row exists, the getter asks the database for the default
        /// choice under the key it passes. That lookup runs on every read until a row is attached.
        /// </summary>
        public Guid CommonList1
        {
            get
            {
                // Each list-style property passes its own fixed key to `GetDefaultChoice`. The
                // number is used only as that key.
                if (this.dr == null)
                    return this.MproAppEx.Database.GetDefaultChoice(4500);
                else
                    return (Guid)dr["commonlist1"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["commonlist1"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.GUID, "commonlist1");
                }
            }
        }

        public Guid CommonList2
        {
            get
            {
                if (this.dr == null)
                    return this.MproAppEx.Database.GetDefaultChoice(4501);
                else
                    return (Guid)dr["commonlist2"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["commonlist2"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.GUID, "commonlist2");
                }
            }
        }

        /// <summary>
        /// Status choice, defaulted the same way from the database when no row is attached. It is
        /// one of the four fields audited in `Create()`.
        /// </summary>
        public Guid Status
        {
            get
            {
                if (this.dr == null)
                {
                    return this.MproAppEx.Database.GetDefaultChoice(44);
                }
                else
                    return (Guid)dr["status"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["status"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.GUID, "status");
                }
            }
        }

        /// <summary>
        /// Source choice. It follows the same pattern: a database default before a row exists, and
        /// a direct `Guid` cast of the column afterwards.
        /// </summary>
        public Guid Source
        {
            get
            {
                if (this.dr == null)
                    return this.MproAppEx.Database.GetDefaultChoice(53);
                else
                    return (Guid)dr["source"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["source"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.GUID, "source");
                }
            }
        }

        /// <summary>
        /// Type choice. It uses the same default lookup and `AddChanged` tagging as the other list
        /// fields.
        /// </summary>
        public Guid Type
        {
            get
            {
                if (this.dr == null)
                    return this.MproAppEx.Database.GetDefaultChoice(41);
                else
                    return (Guid)dr["type"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["type"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.GUID, "type");
                }
            }
        }

        /// <summary>
        /// Category choice, defaulted from the database with its own key.
        /// </summary>
        public Guid Category
        {
            get
            {
                if (this.dr == null)
                    return this.MproAppEx.Database.GetDefaultChoice(59);
                else
                    return (Guid)dr["category"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["category"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.GUID, "category");
                }
            }
        }

        /// <summary>
        /// Free-text description. An empty string is returned when no row is attached.
        /// </summary>
        public string Description
        {
            get
            {
                if (this.dr == null)
                    return "";
                else
                    return (string)dr["description"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["description"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.String, "description");
                }
            }
        }

        public string CommonText1
        {
            get
            {
                if (this.dr == null)
                    return "";
                else
                    return (string)dr["commontext1"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["commontext1"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.String, "commontext1");
                }
            }
        }

        public string UserText1
        {
            get
            {
                if (this.dr == null)
                    return "";
                else
                    return (string)dr["usertext1"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["usertext1"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.String, "usertext1");
                }
            }
        }

        public string UserText2
        {
            get
            {
                if (this.dr == null)
                    return "";
                else
                    return (string)dr["usertext2"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["usertext2"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.String, "usertext2");
                }
            }
        }

        /// <summary>
        /// Location text. The getter and setter follow the same pattern as `Title`.
        /// </summary>
        public string Location
        {
            get
            {
                if (this.dr == null)
                    return "";
                else
                    return (string)dr["location"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["location"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.String, "location");
                }
            }
        }

        /// <summary>
        /// Start time. The row stores it in universal time, and the getter converts it to local
        /// time. Both a missing row and a null column read as 1899-01-01.
        /// </summary>
        public DateTime Start
        {
            get
            {
                if (this.dr == null)
                    return new DateTime(1899, 01, 01);
                else
                {
                    if (dr["start"] == System.DBNull.Value)
                        return new DateTime(1899, 01, 01);
                    else
                        return MproAppEx_.ToLocalTime((DateTime)dr["start"]);
                }
            }
            set
            {
                if (this.dr != null)
                {
                    // The value is stored converted to universal time, so the due calculation
                    // below adds to a universal value.
                    dr["start"] = MproAppEx_.ToUniversalTime (value);
                    this.AddChanged(FieldInfo.FieldDataType.Date, "start");

                    // Moving the start moves the due date with it and keeps the existing length.
                    // The stored duration is kept, or filled with the default length when it is
                    // zero, so start, due and duration stay consistent.
                    TimeSpan duration = new TimeSpan();
                    // The `Duration` getter casts the column to long, so a null duration column
                    // throws here. The empty catch leaves `duration` at zero, and that zero then
                    // takes the default path below.
                    try
                    {
                        duration = this.Duration;
                    }
                    catch
                    {

                    }
                    // For example, a start of 09:00 with a stored duration of 0 gets 15 minutes,
                    // so due becomes 09:15, and both duration and due are marked changed.
                    if(duration.TotalMinutes == 0)
                    {
                        duration = new TimeSpan(0, 15, 0);
                        // The default is stored as ticks, like every duration write in this class,
                        // so it is marked with the Long tag.
                        dr["duration"] = duration.Ticks;
                        this.AddChanged(FieldInfo.FieldDataType.Long, "duration");
                    }
                    // Adds to the stored start as written above, so start and due share the same
                    // time basis. For example, a stored start of 09:00 plus a 1-hour duration
                    // gives a due of 10:00.
                    dr["due"] = ((DateTime)dr["start"]) + duration;
                    this.AddChanged(FieldInfo.FieldDataType.Date, "due");
                }
            }
        }

        /// <summary>
        /// Due time. It is stored in universal time and read back in local time, with the same
        /// 1899-01-01 default as `Start`.
        /// </summary>
        public DateTime Due
        {
            get
            {
                if (this.dr == null)
                    return new DateTime(1899, 01, 01);
                else
                {
                    if (dr["due"] == System.DBNull.Value)
                        return new DateTime(1899, 01, 01);
                    else
                        return MproAppEx_.ToLocalTime((DateTime)dr["due"]);
                }
            }
            set
            {
                if (this.dr != null)
                {
                    // The `Due` and `Start` reads below happen after this write, so the duration
                    // is computed from the new due value.
                    dr["due"] = MproAppEx_.ToUniversalTime(value);
                    this.AddChanged(FieldInfo.FieldDataType.Date, "due");
                    // With no start stored, the duration is left unchanged, because there is
                    // nothing to measure from.
                    if (dr["start"] != System.DBNull.Value)
                    {
                        // Both sides are read through the local-time getters. For example, a start
                        // of 09:00 and a new due of 10:30 store 1.5 hours as ticks.
                        dr["duration"] = ((TimeSpan)(Due - Start)).Ticks;
                        this.AddChanged(FieldInfo.FieldDataType.Long, "duration");
                    }
                }
            }
        }

        /// <summary>
        /// Length of the event. The row holds it as a long tick count, and it is exposed as a
        /// `TimeSpan`. With no row, it reads as zero. A null column throws on the long cast, which
        /// the `Start` setter relies on.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                if (this.dr == null)
                    return new TimeSpan();
                else
                    return new TimeSpan((long)dr["duration"]);
            }
            set
            {
                if (this.dr != null)
                {
                    // The due time is recomputed only when a start exists. Otherwise only the
                    // duration column changes.
                    if (dr["start"] != System.DBNull.Value)
                    {
                        // `Start` returns local time, so it is converted back to universal before
                        // adding. For example, a stored start of 09:00 with a value of 45 minutes
                        // writes a due of 09:45.
                        dr["due"] = MproAppEx_.ToUniversalTime (Start) + value;
                        this.AddChanged(FieldInfo.FieldDataType.Date, "due");
                    }
                    // Written after the due time, and stored as ticks to match the Long tag in
                    // `GetFieldInfo`.
                    dr["duration"] = value.Ticks;
                    this.AddChanged(FieldInfo.FieldDataType.Long, "duration");
                }
            }
        }

        /// <summary>
        /// Extra date field. It uses the same universal-in-row, local-out conversion and the
        /// 1899-01-01 default as `Start`, but has no linked fields.
        /// </summary>
        public DateTime CommonDate1
        {
            get
            {
                if (this.dr == null)
                    return new DateTime(1899, 01, 01);
                else
                {
                    if (dr["commondate1"] == System.DBNull.Value)
                        return new DateTime(1899, 01, 01);
                    else
                        return MproAppEx_.ToLocalTime((DateTime)dr["commondate1"]);
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["commondate1"] = MproAppEx_.ToUniversalTime(value);
                    this.AddChanged(FieldInfo.FieldDataType.Date, "commondate1");
                }
            }
        }

        /// <summary>
        /// Completion date. It is converted and defaulted like the other dates. Setting it does not
        /// change `Done`.
        /// </summary>
        public DateTime Completed
        {
            get
            {
                if (this.dr == null)
                    return new DateTime(1899, 01, 01);
                else
                {
                    if (dr["completed"] == System.DBNull.Value)
                        return new DateTime(1899, 01, 01);
                    else
                        return MproAppEx_.ToLocalTime((DateTime)dr["completed"]);
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["completed"] = MproAppEx_.ToUniversalTime (value);
                    this.AddChanged(FieldInfo.FieldDataType.Date, "completed");
                }
            }
        }

        /// <summary>
        /// Reminder date. It is stored in universal time and read in local time, with the same
        /// default when unset.
        /// </summary>
        public DateTime Remind
        {
            get
            {
                if (this.dr == null)
                    return new DateTime(1899, 01, 01);
                else
                {
                    if (dr["remind"] == System.DBNull.Value)
                        return new DateTime(1899, 01, 01);
                    else
                        return MproAppEx_.ToLocalTime((DateTime)dr["remind"]);
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["remind"] = MproAppEx_.ToUniversalTime (value);

                    this.AddChanged(FieldInfo.FieldDataType.Date, "remind");

                }
            }
        }

        /// <summary>
        /// User date field. It follows the same conversion and default rules.
        /// </summary>
        public DateTime UserDate1
        {
            get
            {
                if (this.dr == null)
                    return new DateTime(1899, 01, 01);
                else
                {
                    if (dr["userdate1"] == System.DBNull.Value)
                        return new DateTime(1899, 01, 01);
                    else
                        return MproAppEx_.ToLocalTime((DateTime)dr["userdate1"]);
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["userdate1"] = MproAppEx_.ToUniversalTime(value);
                    this.AddChanged(FieldInfo.FieldDataType.Date, "userdate1");
                }
            }
        }

        /// <summary>
        /// Second user date field. It behaves the same as `UserDate1`.
        /// </summary>
        public DateTime UserDate2
        {
            get
            {
                if (this.dr == null)
                    return new DateTime(1899, 01, 01);
                else
                {
                    if (dr["userdate2"] == System.DBNull.Value)
                        return new DateTime(1899, 01, 01);
                    else
                        return MproAppEx_.ToLocalTime((DateTime)dr["userdate2"]);
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["userdate2"] = MproAppEx_.ToUniversalTime (value);
                    this.AddChanged(FieldInfo.FieldDataType.Date, "userdate2");
                }
            }
        }

        /// <summary>
        /// Numeric field. Both a missing row and a null column read as 0, and the stored value is
        /// returned unchanged.
        /// </summary>
        public decimal CommonNum1
        {
            get
            {
                if (this.dr == null)
                    return new Decimal(0);
                else
                {
                    if (dr["commonnum1"] == System.DBNull.Value)
                        return new Decimal(0);
                    else
                        return (Decimal)dr["commonnum1"];
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["commonnum1"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Decimal, "commonnum1");
                }
            }
        }

        /// <summary>
        /// Second numeric field. It uses the same zero default and direct decimal cast.
        /// </summary>
        public decimal CommonNum2
        {
            get
            {
                if (this.dr == null)
                    return new Decimal(0);
                else
                {
                    if (dr["commonnum2"] == System.DBNull.Value)
                        return new Decimal(0);
                    else
                        return (Decimal)dr["commonnum2"];
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["commonnum2"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Decimal, "commonnum2");
                }
            }
        }

        /// <summary>
        /// User number field. It follows the same rules as `CommonNum1`.
        /// </summary>
        public decimal UserNum1
        {
            get
            {
                if (this.dr == null)
                    return new Decimal(0);
                else
                {
                    if (dr["usernum1"] == System.DBNull.Value)
                        return new Decimal(0);
                    else
                        return (Decimal)dr["usernum1"];
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["usernum1"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Decimal, "usernum1");
                }
            }
        }

        /// <summary>
        /// Second user number field, with the same zero default.
        /// </summary>
        public decimal UserNum2
        {
            get
            {
                if (this.dr == null)
                    return new Decimal(0);
                else
                {
                    if (dr["usernum2"] == System.DBNull.Value)
                        return new Decimal(0);
                    else
                        return (Decimal)dr["usernum2"];
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["usernum2"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Decimal, "usernum2");
                }
            }
        }

        /// <summary>
        /// Third user number field, with the same zero default.
        /// </summary>
        public decimal UserNum3
        {
            get
            {
                if (this.dr == null)
                    return new Decimal(0);
                else
                {
                    if (dr["usernum3"] == System.DBNull.Value)
                        return new Decimal(0);
                    else
                        return (Decimal)dr["usernum3"];
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["usernum3"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Decimal, "usernum3");
                }
            }
        }

        /// <summary>
        /// Expenses amount. It defaults to 0 when there is no row or the column is null.
        /// </summary>
        public decimal Expenses
        {
            get
            {
                if (this.dr == null)
                    return new Decimal(0);
                else
                {
                    if (dr["expenses"] == System.DBNull.Value)
                        return new Decimal(0);
                    else
                        return (Decimal)dr["expenses"];
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["expenses"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Decimal, "expenses");
                }
            }
        }

        /// <summary>
        /// Mileage amount. It uses the same zero default and decimal storage as the other number
        /// fields.
        /// </summary>
        public decimal Mileage
        {
            get
            {
                if (this.dr == null)
                    return new Decimal(0);
                else
                {
                    if (dr["mileage"] == System.DBNull.Value)
                        return new Decimal(0);
                    else
                        return (Decimal)dr["mileage"];
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["mileage"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Decimal, "mileage");
                }
            }
        }


        /// <summary>
        /// Privacy flag. `Convert.ToBoolean` is used, so any column value it can convert is
        /// accepted, not only a stored bool. A null column reads as false.
        /// </summary>
        public bool Private
        {
            get
            {
                if (this.dr == null)
                    return false;
                else
                {
                    if (dr["private"] == System.DBNull.Value)
                        return false;
                    else
                        return Convert.ToBoolean(dr["private"]);
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["private"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Bool, "private");
                }
            }
        }

        /// <summary>
        /// Done flag. It is read with `Convert.ToBoolean` like `Private`, and a missing row or null
        /// column reads as false.
        /// </summary>
        public bool Done
        {
            get
            {
                if (this.dr == null)
                    return false;
                else
                {
                    if (dr["done"] == System.DBNull.Value)
                        return false;
                    else
                        return Convert.ToBoolean(dr["done"]);
                }
            }
            set
            {
                if (this.dr != null)
                {
                    dr["done"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Bool, "done");
                }
            }
        }

        /// <summary>
        /// No-sync flag. Unlike `Private` and `Done`, the getter unboxes with `(bool)`, so the
        /// column must hold an actual bool when it is not null.
        /// </summary>
        public bool NoSync
        {
            get
            {
                if (this.dr == null)
                {
                    return false;
                }
                else if (dr["nosync"] == System.DBNull.Value)
                {
                    return false;
                }
                else
                    return (bool)dr["nosync"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["nosync"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Bool, "nosync");
                }
            }
        }

        /// <summary>
        /// Occurrence flag. It is read with a direct bool cast like `NoSync`, and reads as false
        /// when there is no row or the column is null.
        /// </summary>
        public bool Occurrence
        {
            get
            {
                if (this.dr == null)
                {
                    return false;
                }
                else if (dr["occurrence"] == System.DBNull.Value)
                {
                    return false;
                }
                else
                    return (bool)dr["occurrence"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["occurrence"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Bool, "occurrence");
                }
            }
        }

        /// <summary>
        /// Hide-time flag. It is read and written the same way as `NoSync` and `Occurrence`, and is
        /// marked with the Bool tag on each write.
        /// </summary>
        public bool HideTime
        {
            get
            {
                if (this.dr == null)
                {
                    return false;
                }
                else if (dr["hidetime"] == System.DBNull.Value)
                {
                    return false;
                }
                else
                    return (bool)dr["hidetime"];
            }
            set
            {
                if (this.dr != null)
                {
                    dr["hidetime"] = value;
                    this.AddChanged(FieldInfo.FieldDataType.Bool, "hidetime");
                }
            }
        }
    }
}
