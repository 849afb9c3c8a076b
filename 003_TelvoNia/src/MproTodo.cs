/*
 * Wraps one to-do row as an item whose fields are read and written through typed properties over
 * the row object dr. Each setter records its field through AddChanged, so Update can send the
 * pending edits through the application's Database and then clear the change list. GetVal, SetVal,
 * GetFieldInfo and GetFields give access to the same properties by string name, so generic code
 * can walk the fields. Dates are converted to universal time on write and back to local time on
 * read. A missing row or null date column reads as 1 January 1899. Create inserts a row and, when
 * auditing is enabled, records audit entries for five key fields.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Data.Common;


namespace TelvoNia
{
    /// <summary>
    /// Todo item.
    /// </summary>
    public class MproTodo : MproItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a">MproApp object.</param>
        public MproTodo(MproAppEx_ a)
        {
                dataType = MproDataType.Todo;

                // Every member relies on this reference for Database, LoginUser and EnableAudit,
                // so it must be set before any Create, Load or property default is used.
                MproAppEx = a;
        }

        /// <summary>
        /// Create todo item. Check for existence (by guid).
        /// </summary>
        /// <param name="guid">The guid of a new todo item.</param>
        public override void Create(Guid guid)
        {
                // If a row with this guid already exists, it is loaded instead of inserted, so a
                // second call with the same guid loads rather than inserts. This overload never
                // writes audit entries, even when auditing is enabled.
                if (!Exists(guid))
                        MproAppEx.Database.InsertItem(this, guid);
                else
                        Load(guid);
        }

        /// <summary>
        /// Create todo item.
        /// </summary>
        public override void Create()
        {
                // Unlike Create(Guid), this passes Guid.Empty instead of a caller-chosen id and
                // does not check for an existing row first.
                MproAppEx.Database.InsertItem(this, Guid.Empty);
                // Audit entries are written only after the insert and only when EnableAudit is
                // set. Only these five fields are audited for a new to-do; the rest of the row
                // gets no audit entry here.
                if (MproAppEx.EnableAudit)
                {
                        ArrayList fieldInfos = new ArrayList();
                        // Each entry is the FieldInfo from this class's own GetFieldInfo, so the
                        // audited type for each name (GUID for status, String for who) matches
                        // what the setters report through AddChanged.
                        fieldInfos.Add(GetFieldInfo("status"));
                        fieldInfos.Add(GetFieldInfo("priority"));
                        fieldInfos.Add(GetFieldInfo("who"));
                        fieldInfos.Add(GetFieldInfo("leadwho"));
                        fieldInfos.Add(GetFieldInfo("creator"));
                        // AuditList receives the field descriptions together with this item, so
                        // the values it records are the ones held by the item after InsertItem
                        // returns.
                        MproAppEx.Database.AuditList(fieldInfos, this);
                }
        }

        /// <summary>
        /// Load todo item.
        /// </summary>
        /// <param name="guid">The todo item guid.</param>
        public override void Load(Guid guid)
        {
                try
                {
                        // LoadItem fills the item from the stored row for this guid; the property
                        // getters then read from that row.
                        MproAppEx.Database.LoadItem(this, guid);
                        // Clears the change list after loading, so the values just read are not
                        // sent back as edits by the next Update. If LoadItem throws, this line is
                        // skipped and the exception reaches the caller.
                        changed.Clear();
                }
                catch (Exception e)
                {
                        throw e;
                }
        }

        /// <summary>
        /// Update todo item.
        /// </summary>
        public override void Update()
        {
                // UpdateItem receives the whole item, including its change list built by the
                // setters through AddChanged.
                MproAppEx.Database.UpdateItem(this);
                // Runs only when UpdateItem returns normally. If the update throws, the recorded
                // changes are kept, so a later Update sends them again.
                changed.Clear();
        }

        /// <summary>
        /// Get value of attribute.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <returns>The attribute value.</returns>
        public override object GetVal(string name)
        {
                // Names must match exactly, in lower case. Values come back through the
                // properties, so dates are already local and a missing row yields the property
                // defaults. For example, "due" with a null column returns 1 January 1899, and
                // "status" with no row returns the database's default choice.
                switch (name)
                {

                        case "goal" :
                                return this.Goal;

                        case "title" :
                                return this.Title;

                        case "description" :
                                return this.Description;

                        case "who" :
                                return this.Who;

                        case "creator" :
                                return this.Creator;

                        case "start" :
                                return this.Start;

                        case "due" :
                                return this.Due;

                        case "notes" :
                                return this.Notes;
                        case "editors" :
                                return this.Editors;

                        case "documents" :
                                return this.Documents;

                        case "status" :
                                return this.Status;

                        case "type" :
                                return this.Type;

                        case "priority" :
                                return this.Priority;


                        /* Custom database fields */

                        case "commonlist1" :
                           return this.CommonList1;
                        case "commonlist2" :
                           return this.CommonList2;
                        case "commonnum1" :
                                return this.CommonNum1;
                        case "commonnum2" :
                                return this.CommonNum2;
                        case "commontext1" :
                           return this.CommonText1;
                        case "commondate1" :
                           return this.CommonDate1;
                        case "completed" :
                           return this.Completed;
                        case "remind" :
                           return this.Remind;
                        case "leadwho" :
                           return this.LeadWho;
                        case "private" :
                           return this.Private;
                        case "done" :
                           return this.Done;
                        case "xdata" :
                           return this.XData;
                        case "nosync" :
                                return this.NoSync;
                       case "hidetime" :
                                return this.HideTime;

                        // Unknown names give null rather than an error. This includes "category",
                        // which has a property but no case here.
                        default :
                                return null;
                }
        }

        /// <summary>
        /// Set value of attribute.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <param name="val">The attribute value.</param>
        public override void SetVal(string name, object val)
        {
                // Each case unboxes val to the exact property type, so a value of another type
                // throws InvalidCastException. For example, passing a boxed int for "commonnum1"
                // throws, because it must be a decimal. A null val throws for the Guid, DateTime,
                // decimal and bool cases. Unknown names are ignored without error.
                switch (name)
                {
                        case "goal" :
                                // Saves any pending edits first, so they are written before the
                                // goal move is sent. SetGoal then reads the still-unchanged Goal
                                // as the old value.
                                this.Update();	// save item before setting goal
                                // The Goal property is not assigned here; the old and new goal ids
                                // go to Database.SetGoal instead.
                                this.SetGoal((Guid)val);
                                break;

                        case "title" :
                                this.Title = (string)val;
                                break;

                        case "description" :
                                this.Description = (string)val;
                                break;

                        case "who" :
                                this.Who = (string)val;
                                break;

                        case "creator" :
                                this.Creator = (Guid)val;
                                break;

                        case "start" :
                                // The Start setter converts to universal time, so the value passed
                                // here is treated as local time; the same holds for due,
                                // commondate1, completed and remind.
                                this.Start = (DateTime)val;
                                break;

                        case "due" :
                                this.Due = (DateTime)val;
                                break;

                        case "notes" :
                                this.Notes = (string)val;
                                break;

                        case "editors" : 
                                this.Editors = (string)val;
                                break;
                        
                        case "documents" :
                                this.Documents = (string)val;
                                break;

                        case "status" :
                                // Goes through the Status setter, so assigning the done status
                                // here also sets Completed.
                                this.Status = (Guid)val;
                                break;

                        case "type" :
                                this.Type = (Guid)val;
                                break;

                        case "priority" :
                                this.Priority = (Guid)val;
                                break;


                        /* Custom database fields */

                        case "commonlist1" :
                                this.CommonList1 = (Guid)val;
                                break;
                        case "commonlist2" :
                                this.CommonList2 = (Guid)val;
                                break;
                        case "commonnum1" :
                                this.CommonNum1 = (decimal)val;
                                break;
                        case "commonnum2" :
                                this.CommonNum2 = (decimal)val;
                                break;
                        case "commontext1" :
                                this.CommonText1 = (string)val;
                                break;
                        case "commondate1" :
                                this.CommonDate1 = (DateTime)val;
                                break;
                        case "completed" :
                                this.Completed = (DateTime)val;
                                break;
                        case "remind" :
                                this.Remind = (DateTime)val;
                                break;
                        case "leadwho" :
                                this.LeadWho = (string)val;
                                break;
                        case "private" :
                                this.Private = (bool)val;
                                break;
                        case "done" :
                                this.Done = (bool)val;
                                break;
                        case "xdata" :
                                this.XData = (string)val;
                                break;
                        case "nosync" :
                                this.NoSync = (bool)val;
                                break;
                        case "hidetime" :
                                this.HideTime = (bool)val;
                                break;
                }
        }

        /// <summary>
        /// Returns todo item common fields.
        /// </summary>
        /// <returns>ArrayList of todo fields.</returns>
        public override ArrayList GetFields()
        {
                // Lists the field names in a fixed order for code that walks fields generically.
                // "private", "done" and "category" are not included, so such code does not see
                // them, although GetVal, SetVal and GetFieldInfo handle the first two.
                ArrayList list = new ArrayList();
                list.Add("goal");
                list.Add("title");
                list.Add("description");
                list.Add("who");
                list.Add("creator");
                list.Add("start");
                list.Add("due");
                list.Add("documents");
                list.Add("notes");
                list.Add("editors"); 
                list.Add("status");
                list.Add("type");
                list.Add("priority");
                list.Add("commonlist1");
                list.Add("commonlist2");
                list.Add("commonnum1");
                list.Add("commonnum2");
                list.Add("commontext1");
                list.Add("commondate1");
                list.Add("completed");
                list.Add("remind");
                list.Add("leadwho");
                list.Add("xdata");
                list.Add("nosync");
                list.Add("hidetime");
                return list;
        }

        /// <summary>
        /// Get field info.
        /// </summary>
        /// <param name="name">The field name.</param>
        /// <returns>FieldInfo of field.</returns>
        public override FieldInfo GetFieldInfo(string name)
        {
                // Maps each name to the FieldDataType that its setter reports through AddChanged.
                // Create uses this when building the audit list.
                switch (name)
                {
                        case "goal" :
                                return new FieldInfo(FieldInfo.FieldDataType.GUID, "goal");

                        case "title" :
                                return new FieldInfo(FieldInfo.FieldDataType.String, "title");

                        case "description" :
                                return new FieldInfo(FieldInfo.FieldDataType.String, "description");

                        case "who" :
                                return new FieldInfo(FieldInfo.FieldDataType.String, "who");

                        case "creator" :
                                return new FieldInfo(FieldInfo.FieldDataType.GUID, "creator");

                        case "start" :
                                return new FieldInfo(FieldInfo.FieldDataType.Date, "start");

                        case "due" :
                                return new FieldInfo(FieldInfo.FieldDataType.Date, "due");

                        case "documents" :
                                return new FieldInfo(FieldInfo.FieldDataType.String, "documents");

                        case "notes" :
                                return new FieldInfo(FieldInfo.FieldDataType.String, "notes");

                        case "editors" : 
                                return new FieldInfo(FieldInfo.FieldDataType.String, "editors");

                        case "status" :
                                return new FieldInfo(FieldInfo.FieldDataType.GUID, "status");

                        case "type" :
                                return new FieldInfo(FieldInfo.FieldDataType.GUID, "type");

                        case "priority" :
                                return new FieldInfo(FieldInfo.FieldDataType.GUID, "priority");


                        /* Custom database fields */

                        case "commonlist1" :
                                return new FieldInfo(FieldInfo.FieldDataType.GUID, "commonlist1");
                        case "commonlist2" :
                                return new FieldInfo(FieldInfo.FieldDataType.GUID, "commonlist2");
                        case "commonnum1" :
                                return new FieldInfo(FieldInfo.FieldDataType.Decimal, "commonnum1");
                        case "commonnum2" :
                                return new FieldInfo(FieldInfo.FieldDataType.Decimal, "commonnum2");
                        case "commontext1" :
                                return new FieldInfo(FieldInfo.FieldDataType.String, "commontext1");
                        case "commondate1" :
                                return new FieldInfo(FieldInfo.FieldDataType.Date, "commondate1");
                        case "completed" :
                                return new FieldInfo(FieldInfo.FieldDataType.Date, "completed");
                        case "remind" :
                                return new FieldInfo(FieldInfo.FieldDataType.Date, "remind");
                        case "leadwho" :
                                return new FieldInfo(FieldInfo.FieldDataType.String, "leadwho");
                        case "private" :
                                return new FieldInfo(FieldInfo.FieldDataType.Bool, "private");
                        case "done" :
                                return new FieldInfo(FieldInfo.FieldDataType.Bool, "done");
                        case "xdata" :
                                return new FieldInfo(FieldInfo.FieldDataType.String, "xdata");
                        case "nosync" :
                                return new FieldInfo(FieldInfo.FieldDataType.Bool, "nosync");
                       case "hidetime" :
                                return new FieldInfo(FieldInfo.FieldDataType.Bool, "hidetime");

                        default :
                                // Names not handled here, "category" among them, are resolved by
                                // the base item class.
                                return base.GetFieldInfo(name);
                }
        }

        /// <summary>
        /// Sets goal of todo item.
        /// </summary>
        /// <param name="goal">The new goal guid.</param>
        private void SetGoal(Guid goal)
        {
                // Passes the item id, its kind, the current goal and the new goal. The stored goal
                // column is not written by this method itself.
                MproAppEx.Database.SetGoal(Id, MproDataType.Todo, this.Goal, goal);
        }

        /// <summary>
        /// Get/set item goal guid.
        /// </summary>
        public Guid Goal
        {
                get
                {
                        // With no row loaded, or with a null goal column, the goal reads as
                        // Guid.Empty.
                        if (dr == null)		return Guid.Empty;
                        if (dr["goal"] == System.DBNull.Value)	return Guid.Empty;
                        return (Guid)dr["goal"];
                }

                set
                {
                        // Like every setter in this class, an
                        // assignment on an item with no row is dropped and nothing is marked
                        // changed.
                        if (dr != null)
                        {
                                // The move goes through SetGoal (row and both goals' counters)
                                // before the row copy takes the new value.
                                SetGoal(value);
                                dr["goal"] = value;
                        }
                }
        }

        /// <summary>
        /// Get/set title string.
        /// </summary>
        public string Title
        {
                get
                {
                        if (dr == null)		return "";
                        // There is no null-column branch here: the cast expects the title column
                        // to hold a string.
                        return (string)dr["title"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["title"] = value;
                                AddChanged(FieldInfo.FieldDataType.String, "title");
                        }
                }
        }

        /// <summary>
        /// Get/set who string.
        /// </summary>
        public string Who
        {
                get
                {
                        // With no row, the default is the login user id as text followed by a
                        // comma. LeadWho uses the same default.
                        if (dr == null)		return MproAppEx.LoginUser.ToString() + ",";
                        return (string)dr["who"];
                        
                }

                set
                {
                        if (dr != null)
                        {
                                dr["who"] = value;
                                AddChanged(FieldInfo.FieldDataType.String, "who");
                        }
                }
        }

        /// <summary>
        /// Gets / sets lead who.
        /// </summary>
        public string LeadWho
        {
                get
                {
                        if (dr == null)		return MproAppEx.LoginUser.ToString() + ",";
                        return (string)dr["leadwho"];
                }
                set
                {
                        if (dr != null)
                        {
                                dr["leadwho"] = value;
                                AddChanged(FieldInfo.FieldDataType.String, "leadwho");
                        }
                }
        }

        /// <summary>
        /// Gets or Sets Editors.
        /// </summary>
        public string Editors
        {
                get
                {
                        if (dr == null)	return "";
                        return (string)dr["editors"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["editors"] = value;
                                AddChanged(FieldInfo.FieldDataType.String, "editors");
                        }
                }
        }

        /// <summary>
        /// Get/set creator guid.
        /// </summary>
        public Guid Creator
        {
                get
                {
                        // With no row, the creator defaults to the login user.
                        if (dr == null)		return  MproAppEx.LoginUser;
                        return (Guid)dr["creator"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["creator"] = value;
                                AddChanged(FieldInfo.FieldDataType.GUID, "creator");
                        }
                }
        }

        /// <summary>
        /// Get/set status guid.
        /// </summary>
        public Guid Status
        {
                get
                {
                        // With no row, the default comes from GetDefaultChoice with this fixed
                        // number. Type, Priority, CommonList1 and CommonList2 use the same
                        // pattern, each with its own number.
                        if (dr == null)		return MproAppEx.Database.GetDefaultChoice(44);
                        return (Guid)dr["status"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["status"] = value;
                                AddChanged(FieldInfo.FieldDataType.GUID, "status");

                                // When the new status equals the done status, Completed is set to
                                // now through its own setter. That converts it to universal time
                                // and marks "completed" changed, so one assignment marks two
                                // fields. Any other status leaves Completed as it was.
                                if (value == MproAppEx.Database.TodoDoneGuid)
                                {
                                        this.Completed = DateTime.Now;
                                }
                        }
                }
        }

        /// <summary>
        /// Get/set type guid.
        /// </summary>
        public Guid Type
        {
                get
                {
                        if (dr == null)		return  MproAppEx.Database.GetDefaultChoice(65);
                        return (Guid)dr["type"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["type"] = value;
                                AddChanged(FieldInfo.FieldDataType.GUID, "type");
                        }
                }
        }

        /// <summary>
        /// Get/set category guid.
        /// </summary>
        public Guid Category
        {
                get
                {
                        // Category is reachable only through this property; GetVal, SetVal and
                        // GetFields do not include it.
                        if (dr == null)		return Guid.Empty;
                        return (Guid)dr["category"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["category"] = value;
                                AddChanged(FieldInfo.FieldDataType.GUID, "category");
                        }
                }
        }

        /// <summary>
        /// Get/set priority guid.
        /// </summary>
        public Guid Priority
        {
                get
                {
                        if (dr == null)		return  MproAppEx.Database.GetDefaultChoice(31);
                        return (Guid)dr["priority"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["priority"] = value;
                                AddChanged(FieldInfo.FieldDataType.GUID, "priority");
                        }
                }
        }

        /// <summary>
        /// Get/set common list 1 guid.
        /// </summary>
        public Guid CommonList1
        {
                get
                {
                        if (dr == null)		return MproAppEx.Database.GetDefaultChoice(4500);
                        return (Guid)dr["commonlist1"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["commonlist1"] = value;
                                AddChanged(FieldInfo.FieldDataType.GUID, "commonlist1");
                        }
                }
        }

        /// <summary>
        /// Get/set common list 2 guid.
        /// </summary>
        public Guid CommonList2
        {
                get
                {
                        if (dr == null)		return MproAppEx.Database.GetDefaultChoice(4501);
                        return (Guid)dr["commonlist2"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["commonlist2"] = value;
                                AddChanged(FieldInfo.FieldDataType.GUID, "commonlist2");
                        }
                }
        }

        /// <summary>
        /// Get/set common num decimal.
        /// </summary>
        public decimal CommonNum1
        {
                get
                {
                        if (dr == null)		return 0;
                        // A null column reads as 0, so a stored zero and a missing value look the
                        // same to callers. CommonNum2 behaves the same way.
                        if (dr["commonnum1"] == System.DBNull.Value)	return 0;
                        return (decimal)dr["commonnum1"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["commonnum1"] = value;
                                AddChanged(FieldInfo.FieldDataType.Decimal, "commonnum1");
                        }
                }
        }

        /// <summary>
        /// Get/set common num 2 decimal.
        /// </summary>
        public decimal CommonNum2
        {
                get
                {
                        if (dr == null)		return 0;
                        if (dr["commonnum2"] == System.DBNull.Value)	return 0;
                        return (decimal)dr["commonnum2"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["commonnum2"] = value;
                                AddChanged(FieldInfo.FieldDataType.Decimal, "commonnum2");
                        }
                }
        }

        /// <summary>
        /// Get/set description string.
        /// </summary>
        public string Description
        {
                get
                {
                        if (dr == null)		return "";
                        return (string)dr["description"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["description"] = value;
                                AddChanged(FieldInfo.FieldDataType.String, "description");
                        }
                }
        }

        /// <summary>
        /// Get/set common text string.
        /// </summary>
        public string CommonText1
        {
                get
                {
                        if (dr == null)		return "";
                        return (string)dr["commontext1"];
                }

                set
                {
                        if (dr != null)
                        {
                                dr["commontext1"] = value;
                                AddChanged(FieldInfo.FieldDataType.String, "commontext1");
                        }
                }
        }

        /// <summary>
        /// Get/set start datetime.
        /// </summary>
        public DateTime Start
        {
                get
                {
                        // The 1899-01-01 value stands for both "no row" and "null column"; callers
                        // compare against it to detect an unset date.
                        if (dr == null)		return new DateTime(1899, 1, 1);

                        if (dr["start"] == System.DBNull.Value)	return new DateTime(1899, 1, 1); 

                        // The column holds universal time, and the static MproAppEx_.ToLocalTime
                        // converts it back for callers.
                        return MproAppEx_.ToLocalTime((DateTime)dr["start"]);
                }

                set
                {
                        if (dr != null)
                        {
                                // Converts before storing, so the column always receives universal
                                // time. A value read back through the getter goes through the
                                // reverse conversion.
                                dr["start"] = MproAppEx_.ToUniversalTime(value);
                                AddChanged(FieldInfo.FieldDataType.Date, "start");
                        }
                }
        }

        /// <summary>
        /// Get/Set due datetime.
        /// </summary>
        public DateTime Due
        {
                get
                {
                        if (dr == null)		return new DateTime(1899, 1, 1);

                        if (dr["due"] == System.DBNull.Value)	return new DateTime(1899, 1, 1); 

                        return MproAppEx_.ToLocalTime((DateTime)dr["due"]);
                }

                set
                {
                        if (dr != null)
                        {
                                dr["due"] = MproAppEx_.ToUniversalTime(value);
                                AddChanged(FieldInfo.FieldDataType.Date, "due");
                        }
                }
        }

        /// <summary>
        /// Set due datetime to UTC time value.
        /// </summary>
        public DateTime UtcDue
        {
                // Write-only counterpart of Due for callers that already hold universal time. The
                // value is stored unconverted but still marked as a "due" change, and reading it
                // back through Due gives local time.
                set
                {
                        if (dr != null)
                        {
                                dr["due"] = value;
                                AddChanged(FieldInfo.FieldDataType.Date, "due");
                        }
                }
        }

        /// <summary>
        /// Get/set common date.
        /// </summary>
        public DateTime CommonDate1
        {
                get
                {
                        if (dr == null)		return new DateTime(1899, 1, 1);

                        if (dr["commondate1"] == System.DBNull.Value)	return new DateTime(1899, 1, 1); 

                        return MproAppEx_.ToLocalTime((DateTime)dr["commondate1"]);
                }

                set
                {
                        if (dr != null)
                        {
                                dr["commondate1"] = MproAppEx_.ToUniversalTime(value);
                                AddChanged(FieldInfo.FieldDataType.Date, "commondate1");
                        }
                }
        }

        /// <summary>
        /// Get/set completed date.
        /// </summary>
        public DateTime Completed
        {
                get
                {
                        if (dr == null)		return new DateTime(1899, 1, 1);

                        if (dr["completed"] == System.DBNull.Value)	return new DateTime(1899, 1, 1);

                        return MproAppEx_.ToLocalTime((DateTime)dr["completed"]);
                }

                set
                {
                        if (dr != null)
                        {
                                dr["completed"] = MproAppEx_.ToUniversalTime(value);
                                AddChanged(FieldInfo.FieldDataType.Date, "completed");
                        }
                }
        }

        /// <summary>
        /// Get/set remind date.
        /// </summary>
        public DateTime Remind
        {
                get
                {
                        if (dr == null)		return new DateTime(1899, 1, 1);

                        if (dr["remind"] == System.DBNull.Value)	return new DateTime(1899, 1, 1);

                        return MproAppEx_.ToLocalTime((DateTime)dr["remind"]);
                }

                set
                {
                        if (dr != null)
                        {
                                dr["remind"] = MproAppEx_.ToUniversalTime(value);
                                AddChanged(FieldInfo.FieldDataType.Date, "remind");
                        }
                }
        }

        /// <summary>
        /// Get/set private bool.
        /// </summary>
        public bool Private
        {
                get
                {
                        if (dr == null)		return false;
                        if (dr["private"] == System.DBNull.Value)	return false;
                        // Convert.ToBoolean accepts a bool or a numeric column value, and non-zero
                        // reads as true. Done reads its column the same way.
                        return Convert.ToBoolean(dr["private"]);
                }

                set
                {
                        if (dr != null)
                        {
                                dr["private"] = value;
                                AddChanged(FieldInfo.FieldDataType.Bool, "private");
                        }
                }
        }

        /// <summary>
        /// Get/set done bool.
        /// </summary>
        public bool Done
        {
                get
                {
                        if (dr == null)		return false;
                        if (dr["done"] == System.DBNull.Value)	return false;
                        return Convert.ToBoolean(dr["done"]);
                }

                set
                {
                        if (dr != null)
                        {
                                dr["done"] = value;
                                AddChanged(FieldInfo.FieldDataType.Bool, "done");
                        }
                }
        }

        public bool NoSync
        {
                get
                {
                        if (dr == null)
                        {
                                return false;
                        }
                        else if (dr["nosync"] == System.DBNull.Value)
                        {
                                return false;
                        }
                        else
                        {
                                // A direct cast: this works only if the column holds a bool,
                                // unlike Private and Done, which go through Convert.ToBoolean.
                                // HideTime reads its column the same way.
                                return (bool)dr["nosync"];
                        }
                }

                set
                {
                        if (dr != null)
                        {
                                dr["nosync"] = value;
                                AddChanged(FieldInfo.FieldDataType.Bool, "nosync");
                        }
                }
        }

        public bool HideTime
        {
                get
                {
                        if (dr == null)
                        {
                                return false;
                        }
                        else if (dr["hidetime"] == System.DBNull.Value)
                        {
                                return false;
                        }
                        else
                        {
                                return (bool)dr["hidetime"];
                        }
                }

                set
                {
                        if (dr != null)
                        {
                                dr["hidetime"] = value;
                                AddChanged(FieldInfo.FieldDataType.Bool, "hidetime");
                        }
                }
        }
    } // end MproTodo class
} // end namespace
