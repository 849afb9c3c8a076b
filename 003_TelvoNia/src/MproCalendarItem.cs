/*
 * Maps a calendar entry onto the data row held by MproItem, exposing nine named fields through
 * typed properties and through the string-keyed GetFieldInfo, GetFields, GetVal and SetVal. Each
 * property setter writes the row and records the field with AddChanged, while Create, Load and
 * Update pass the whole item to MproAppEx.Database. Date columns are written through
 * ToUniversalTime and read back through ToLocalTime. Every getter falls back to a fixed default
 * when no row is loaded.
 */
using System;
using System.Collections;
using System.Reflection;
namespace TelvoNia
{
	/// <summary>
	/// Summary description for CalendarItem.
	/// </summary>
	public class MproCalendarItem:MproItem
	{
		/// <summary>
		/// Tags the item as Calendar and keeps the application object whose Database every
		/// persistence method below goes through.
		/// </summary>
		public MproCalendarItem(MproAppEx_ a)
		{
			dataType=MproDataType.Calendar;
			MproAppEx=a;
		}
		
		public override void Create ()
		{
			MproAppEx.Database.InsertItem(this,Guid.Empty);
		}

		/// <summary>
		/// Inserts only when no item with this id exists; otherwise the stored one is loaded into
		/// this object, so a second call with the same id loads instead of inserting.
		/// </summary>
		public override void Create (Guid guid)
		{
			if (!Exists(guid))
			{
				MproAppEx.Database.InsertItem(this,guid);
			}
			else
			{
				Load(guid);
			}
		}



		/// <summary>
		/// Gives each field's storage type, which agrees with the type each setter passes to
		/// AddChanged; names not handled here go to the base class.
		/// </summary>
		public override FieldInfo GetFieldInfo(string name)
		{
			switch (name)
			{

				case "ref":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"ref");
					
				case "refdatatype":
					return new FieldInfo(FieldInfo.FieldDataType.String,"refdatatype");
						
				case "title":
					return new FieldInfo(FieldInfo.FieldDataType.String,"title");
											
				case "description":
					return new FieldInfo(FieldInfo.FieldDataType.String,"description");
			
					
				case "start":
					return new FieldInfo(FieldInfo.FieldDataType.Date,"start");
						
				case "due":
					return new FieldInfo(FieldInfo.FieldDataType.Date,"due");
					
				case "private":
					return new FieldInfo(FieldInfo.FieldDataType.Bool,"private");
					
				case "xdata":
					return new FieldInfo(FieldInfo.FieldDataType.String,"xdata");

				case "who":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"who");
					
				default:
					return base.GetFieldInfo(name);

			}
		}
		
		/// <summary>
		/// Builds a new list on each call, so a caller may change the returned list without
		/// affecting later calls.
		/// </summary>
		public override ArrayList GetFields()
		{
			ArrayList ar= new ArrayList();
		
			ar.Add("title");			
			ar.Add("description");
			ar.Add("start");
			ar.Add("due");
			ar.Add("xdata");
			ar.Add("refdatatype");
			ar.Add("ref");
			ar.Add("private");
			ar.Add("who");
			
			return ar;
		}
		
		/// <summary>
		/// Unknown names yield null rather than an error; refdatatype comes back as the enum name,
		/// a string that SetVal accepts again.
		/// </summary>
		public override object GetVal(string name)
		{
			switch (name)
			{
				case "ref":
					return Ref;
				
				case "refdatatype":
					return RefDataType.ToString();
				
				case "title":
					return Title;
					
				case "description":
					return Description;
						
				case "start":
					return Start;
				
				case "due":
					return Due;
				
				case "private":
					return Private;
		
				case "xdata":
					return XData;
					
				case "who":
					return Who;

				default:
					return null;
			}
		}

		/// <summary>
		/// Clearing the change list after the load keeps the values just read from counting as
		/// pending edits.
		/// </summary>
		public override void Load(Guid guid)
		{
			try
			{
				MproAppEx.Database.LoadItem(this,guid);
				changed.Clear();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
				
		
		
		/// <summary>
		/// Values are unboxed with direct casts, so the boxed type must match: an int 1 passed for
		/// private throws InvalidCastException rather than converting to true. Names not listed are
		/// silently ignored.
		/// </summary>
		public override void SetVal(string name,object val)
		{
			switch (name)
			{
				case "ref":
					Ref=(Guid)val;
					break;
					
				case "refdatatype":
					// Accepts either the enum's name, parsed with Enum.Parse, or the enum value
					// itself.
					if (val.GetType()==typeof(string))
					{
						RefDataType=(MproDataType)Enum.Parse(typeof(MproDataType),(string)val);
					}
					else
						RefDataType=(MproDataType)val;
					break;
								
				case "title":
					Title=(string)val;
					break;
					
				case "description":
					Description=(string)val;
					break;
				
				case "start":
					// The incoming value passes through ToLocalTime here, and the Start setter
					// then applies ToUniversalTime before writing the row.
					Start=MproAppEx_.ToLocalTime((DateTime)val);
					break;
				
				case "due":
					Due=MproAppEx_.ToLocalTime((DateTime)val);
					break;
				
				case "private":
					Private=(bool)val;
					break;
					
				case "xdata":
					XData=(string)val;
					break;
				
				case "who":
					Who=(Guid)val;
					break;
					
		}
		}
		
		public override void Update()
		{
			MproAppEx.Database.UpdateItem(this);
		}

		/// <summary>
		/// Setters here and below write only while a row is loaded; with no row the value is
		/// dropped and no change is recorded.
		/// </summary>
		public string Title
		{
			get {
				if (dr == null) return ""; 
				else
				return (string)dr["title"];
			}
			set { 
				if (dr!= null) 
				{
					dr["title"]=value;
					AddChanged(FieldInfo.FieldDataType.String,"title");
				}
			}
		}
		
		public string Description
		{
			get {
				if (dr == null) return ""; 
				else
					return (string)dr["description"];
			}
			set { 
				if (dr!= null) 
				{
					dr["description"]=value;
					AddChanged(FieldInfo.FieldDataType.String,"description");
				}
			}
		}
		
		public Guid Who
		{
			get {
				if (dr == null) return Guid.Empty; 
				else
					return (Guid)dr["who"];
			}
			set { 
				if (dr!= null) 
				{
					dr["who"]=value;
					AddChanged(FieldInfo.FieldDataType.GUID,"who");
						
				}
			}
		}
		public DateTime Start
		{
			// A missing row and a null column both read as 1 January 1899, as Due does below.
			get { if (dr==null) return new DateTime(1899,1,1); else {
																	if (dr["start"] ==System.DBNull.Value) 
																		return new DateTime(1899,1,1); 
																	else 
																		return MproAppEx_.ToLocalTime((DateTime)dr["start"]);
																	 }
				
				}
			set { if (dr!=null) {dr["start"]=MproAppEx_.ToUniversalTime(value); AddChanged(FieldInfo.FieldDataType.Date,"start");}}
		}
		
		public DateTime Due
		{
			get { if (dr==null) return new DateTime(1899,1,1); else {
				if (dr["due"] ==System.DBNull.Value) return new DateTime(1899,1,1); else return MproAppEx_.ToLocalTime((DateTime)dr["due"]);
			
																	}
				
				}
			set { if (dr!=null) {dr["due"]=MproAppEx_.ToUniversalTime(value); AddChanged(FieldInfo.FieldDataType.Date,"due");}}
		}
		
		public bool Private
		{
			// Convert.ToBoolean lets a numeric column work as well: a stored 1 reads as true, and
			// a null column reads as false.
			get { if (dr==null) return false; else {if (dr["private"] ==System.DBNull.Value) return false; else return Convert.ToBoolean(dr["private"]);}}
			set { if (dr!=null) {dr["private"]=value;AddChanged(FieldInfo.FieldDataType.Bool,"private");}}
		}

		public Guid Ref
		{
			get {
				if (dr == null) return Guid.Empty; 
				else
					return (Guid)dr["ref"];
			}
			set { 
				if (dr!= null) 
				{
					dr["ref"]=value;
					AddChanged(FieldInfo.FieldDataType.GUID,"ref");
				}
			}
		}
		
		public MproDataType RefDataType
		{
			get 
			{
				if (dr == null)
				{
					return MproDataType.Unknown;
				}
				else
				{
				// The column holds the enum name as written by the setter below, not its numeric
				// value.
				return (MproDataType)Enum.Parse(typeof(MproDataType),(string)dr["refdatatype"]);
				}				
			}
			set 
			{
				if (dr!= null) 
				{
					dr["refdatatype"]=value.ToString();
					AddChanged(FieldInfo.FieldDataType.String,"refdatatype");
				}
			}
		}
	}
}
