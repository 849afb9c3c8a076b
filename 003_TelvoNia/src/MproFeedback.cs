/*
 * Wraps one feedback row in the same pattern as the to-do item. Typed properties read and write
 * the row dr, and setters record edits through AddChanged. Update sends the edits through
 * Database.UpdateItem and then clears the change list, and name-keyed access goes through GetVal,
 * SetVal, GetFieldInfo and GetFields. Dates are stored in universal time and read back as local
 * time, with 1 January 1899 standing for no row or a null column. Neither Create overload writes
 * audit entries.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Data.Common;

namespace TelvoNia
{
    public class MproFeedback : MproItem
    {
	
        public MproFeedback(MproAppEx_ a) 
        {
		// Marks the item as feedback, MproDataType.Feedback.
		dataType = MproDataType.Feedback;
		
		MproAppEx = a;
        }
	
	/* 
	 * Create 
	 * Create a new feedback item.
	*/
	public override void Create() 
        {
		// Inserts with Guid.Empty and no existence check or audit, unlike the guid overload below.
		MproAppEx.Database.InsertItem(this, System.Guid.Empty);
        }
	
	public override void Create(Guid guid) 
        {
		// An existing row with this guid is loaded instead of inserted, so repeated calls with the
		// same guid do not insert twice.
		if (Exists(guid))	
                    Load(guid);
		else				
                    MproAppEx.Database.InsertItem(this, guid);
        }
	
	/* 
	 * GetFieldInfo 
	 * Get field information about a particular field.
	 * @param	the name of the field
	 * @return	the FieldInfo (field information)
	*/
	public override FieldInfo GetFieldInfo(string name) 
        {
		// Unknown names fall through to the base item class; the listed types match what each
		// setter reports through AddChanged.
		switch (name) 
                {
			    case "date":        return new FieldInfo( FieldInfo.FieldDataType.Date,   "date" );
			    case "who":         return new FieldInfo( FieldInfo.FieldDataType.String, "who" );
		            case "name":        return new FieldInfo( FieldInfo.FieldDataType.String, "name" );
			    case "description": return new FieldInfo( FieldInfo.FieldDataType.String, "description" );
			    case "communicated":return new FieldInfo( FieldInfo.FieldDataType.Date,   "communicated" );
			    case "type":        return new FieldInfo( FieldInfo.FieldDataType.GUID, "type" );
			    case "topic":       return new FieldInfo( FieldInfo.FieldDataType.GUID, "topic" );
			    case "goal":        return new FieldInfo( FieldInfo.FieldDataType.GUID, "goal" );
		            case "creator":     return new FieldInfo( FieldInfo.FieldDataType.GUID, "creator" );
			    case "documents":   return new FieldInfo( FieldInfo.FieldDataType.String, "documents" );
			    case "notes":       return new FieldInfo( FieldInfo.FieldDataType.String, "notes" );
		            case "xdata":       return new FieldInfo( FieldInfo.FieldDataType.String, "xdata" );
			    default:            return base.GetFieldInfo(name);
		}
	}
	
	/* 
	 * GetFields 
	 * Returns feedback items fields.
	 * @return An ArrayList.
	*/
	public override ArrayList GetFields() 
        {
		// Holds the same twelve names that GetVal and SetVal handle, in the order generic code
		// will walk them.
		ArrayList list = new ArrayList();
		
		list.Add("date");
		list.Add("who");
		list.Add("name");
		list.Add("description");
		list.Add("communicated");
		list.Add("type");
		list.Add("topic");
		list.Add("goal");
		list.Add("creator");
		list.Add("notes");
		list.Add("documents");
                list.Add("xdata");
		
                return list;
	}
	
	/* 
	 * GetVal 
	 * get a value from a field 
	 * @param	the name of the field
	 * @return	the value of the field
	*/
	public override object GetVal(string name) 
        {
		// Exact lower-case names only; unknown names return null, and values pass through the
		// properties, so dates come back as local time.
		switch (name) 
                {
			    case "date":        return this.Date;
			    case "who":         return this.Who; 
			    case "name":        return this.Name;
			    case "description": return this.Description; 
			    case "communicated":return this.Communicated;
			    case "type":        return this.Type;
			    case "topic":       return this.Topic;
			    case "goal":        return this.Goal; 
			    case "creator":     return this.Creator; 
			    case "notes":       return this.Notes;
			    case "documents":   return this.Documents;
			    case "xdata":       return this.XData;
			
			    default:            return null;
		}
	}

        /* 
	 * Load 
	 * Load feedback item.
	*/
	public override void Load(Guid guid) 
        {
		MproAppEx.Database.LoadItem(this, guid);
		// Clears the change list after a successful load, so loaded values are not sent back as
		// edits; if LoadItem throws, the list is left untouched.
		changed.Clear();
	}
	
	/* 
	 * SetVal 
	 * Set value of attribute.
	 * @param	attribute name
	 * @param	attribute value
	*/
	public override void SetVal(string name, object val) 
        {
		// Each value is unboxed to the exact property type, so a mismatched or null value for a
		// Guid or DateTime field throws InvalidCastException or NullReferenceException; unknown
		// names are ignored.
		switch (name) 
                {
			    case "date" :        this.Date = (DateTime)val;		break;
			    case "who":          this.Who = (string)val;			break;
			    case "name":         this.Name = (string)val;			break;
			    case "description":  this.Description = (string)val;		break;
			    case "communicated": this.Communicated = (DateTime)val;		break;
			    case "type":         this.Type = (Guid)val;			break;
			    case "topic":        this.Topic = (Guid)val;			break;
			    // Unlike the to-do item, the goal is assigned directly on the row, with no prior
			    // Update and no call to Database.SetGoal.
			    case "goal":         this.Goal = (Guid)val;			break;
			    case "creator":      this.Creator = (Guid)val;			break;
			    case "notes":        this.Notes = (string)val;			break;
			    case "documents":    this.Documents = (string)val;		break;
                            case "xdata":        this.XData = (string)val;                        break;
		}
	}
		
	/* 
	 * Update 
	 * Update feedback item.
	*/
	public override void Update() 
        {
		MproAppEx.Database.UpdateItem(this);
		// Reached only if UpdateItem returns normally, so a failed update keeps the recorded
		// changes.
		changed.Clear();
	}

        /* 
	 * Accessor goal
	 * An accessor for feedback goal field.
	 * @return	the value of goal.
	*/
	public Guid Goal
	{
		get
                {
			if (dr == null)			return Guid.Empty;
			// Both a missing row and a null goal column read as Guid.Empty.
			if (dr["goal"] == System.DBNull.Value)	return Guid.Empty;
			return (Guid)dr["goal"];
		}
	    
		set
                {
			if (dr != null)
                        {
				dr["goal"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "goal");
			}
		}
	}
	
	/* 
	 * Accessor name
	 * An accessor for feedback name field.
	 * @return	the value of name.
	*/
	public string Name
	{
		get
                {
			if (dr == null)		return "";
			return (string)dr["name"];
		}
		set
                {
			if (dr != null)
                        {
				dr["name"] = value;
				AddChanged(FieldInfo.FieldDataType.String, "name");
			}
		}
	}
	
	/* 
	 * Accessor who
	 * An accessor for feedback who field.
	 * @return	the value of who.
	*/
	public string Who
	{
            get
            {
                // With no row, the default is the login user id as text followed by a comma, the
                // same default the to-do item uses.
                if (dr == null)	return MproAppEx.LoginUser.ToString() + ",";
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

	/* 
	 * Accessor creator
	 * An accessor for feedback creator field.
	 * @return	the value of creator.
	*/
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
	
	/* 
	 * Accessor type
	 * An accessor for feedback type field.
	 * @return	the value of type.
	*/
	public Guid Type
	{
		get
                {
			// With no row, the type reads as Guid.Empty; there is no default choice lookup as in
			// the to-do item. Topic does the same.
			if (dr == null)		return Guid.Empty;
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
	
	/* 
	 * Accessor topic
	 * An accessor for the feedback topic field.
	 * @return	the value of topic.
	 */
	public Guid Topic
	{
		get
                {
			if (dr == null)		return Guid.Empty;
			return (Guid)dr["topic"];
		}

		set
                {
                        if (dr != null)
                        {
				dr["topic"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "topic");
			}
		}
	}

	/* 
	 * Accessor description
	 * An accessor for feedback description field.
	 * @return	the value of description.
	*/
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

	/* 
	 * Accessor date
	 * An accessor for feedback date field.
	 * @return	the value of date.
	*/
	public DateTime Date
	{
		get
                {
			if (dr == null)		return new DateTime( 1899, 1, 1 );
			if (dr["date"] == System.DBNull.Value)	return new DateTime( 1899, 1, 1 ); 
			// The stored universal time is converted to local time for callers; Communicated
			// follows the same rule.
			return MproAppEx_.ToLocalTime( (DateTime)dr["date"] );
		}

		set
                {
			if (dr != null)
                        {
				// Converts to universal time before storing, so the column always holds universal
				// time.
				dr["date"] = MproAppEx_.ToUniversalTime(value);
				AddChanged(FieldInfo.FieldDataType.Date, "date");
			}
		}
	}

	/* 
	 * Accessor communicated
	 * An accessor for feedback communicated field.
	 * @return	the value of communicated.
	*/
	public DateTime Communicated
	{
		get
                {
			if (dr == null)		return new DateTime( 1899, 1, 1 );
			if (dr["communicated"] == System.DBNull.Value)	return new DateTime( 1899, 1, 1 ); 
			return MproAppEx_.ToLocalTime((DateTime)dr["communicated"]);
		}

		set
                {
			if (dr != null)
                        {
				dr["communicated"] = MproAppEx_.ToUniversalTime(value);
				AddChanged(FieldInfo.FieldDataType.Date, "communicated");
			}
		}
	}
}
}
