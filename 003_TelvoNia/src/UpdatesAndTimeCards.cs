/*
 * Holds change and audit data for items and the time card item type. SelrerioRecordUpdate stamps
 * each change to an item with a process-wide sequence number. MproUpdate reads one audit entry
 * from a database row or an XML element and sorts by audit id. MproTimeCard maps the goal,
 * comment, date, creator, user and hours columns of its data row to typed properties, recording
 * each set value as a change before Update writes it through the application's database.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.Common;

namespace TelvoNia
{
    /// <summary>
    /// Keeps track of changes to data (added or deleted items in lists).
    /// </summary>
	public class SelrerioRecordUpdate
	{
		private Guid guid;
		private MproDataType dataType;
		/// <summary>
		/// Shared by all instances: each constructor takes the current value and then increments
		/// it, so the first update gets Seq 0, the second gets 1, and SeqSeed then reads 2.
		/// </summary>
		private static int seqSeed=0;
		private int seq;
		private MproAuditEntryType type;

		public SelrerioRecordUpdate (MproDataType d,Guid g,MproAuditEntryType t)
		{
			seq=seqSeed++;
			dataType=d;
			guid=g;
			type=t;
		}

		public int Seq
		{
			get {return seq;}
		}

		public MproDataType DataType
		{
			get {return dataType;}
		}

		public Guid Id
		{
			get {return guid;}
		}

		public MproAuditEntryType Type
		{
			get {return type;}
		}

		public static int SeqSeed
		{
			get {return seqSeed;}
		}
	}

	public class MproUpdate : IComparable
	{
		private long ticks;
		private string column;
		private MproDataType dataType;
		private MproAuditEntryType entryType;
		private string data;
		private System.Guid recordId;
		private System.Guid userId;
		private int id=0;
		private SelrerioUpdateSource source;
		private string machineId="";

		/// <summary>
		/// The row's columns must already hold these types: long ticks, string col, strings naming
		/// the enum members for datatype and type, Guid record and user ids, and an int id;
		/// machineId stays empty.
		/// </summary>
		public MproUpdate(DataRow dr,SelrerioUpdateSource src)
		{
			ticks=(long)dr["ticks"];
			column=(string)dr["col"];
			dataType=(MproDataType)Enum.Parse(typeof(MproDataType),(string)dr["datatype"]);
			entryType=(MproAuditEntryType)Enum.Parse(typeof(MproAuditEntryType),(string)dr["type"]);
			data=(string)dr["data"];
			recordId=(System.Guid)dr["recordid"];
			userId=(System.Guid)dr["userid"];
			id=(int)dr["id"];
			source=src;
		}

		/// <summary>
		/// Unlike the row form, col and machine are optional here and default to empty; the id
		/// comes from the auditid attribute and the data from the element's text.
		/// </summary>
		public MproUpdate(System.Xml.XmlNode xup,SelrerioUpdateSource src)
		{
			ticks=Convert.ToInt64(xup.Attributes["ticks"].Value);
			if(xup.Attributes["col"]!=null)
				column=xup.Attributes["col"].Value;
			else
				column="";
			dataType=(MproDataType)Enum.Parse(typeof(MproDataType),xup.Attributes["datatype"].Value);
			entryType=(MproAuditEntryType)Enum.Parse(typeof(MproAuditEntryType),xup.Attributes["type"].Value);
			recordId=new Guid(xup.Attributes["recordid"].Value);
			userId=new Guid(xup.Attributes["userid"].Value);
			id=Convert.ToInt32(xup.Attributes["auditid"].Value);
			data=xup.InnerText;
			if(xup.Attributes["machine"]!=null)
				machineId=xup.Attributes["machine"].Value;
			source=src;
		}

		public string MachineId
		{
			get {return machineId;}
		}

		public int Id
		{
			get {return id;}
		}

		public long Ticks
		{
			get {return ticks;}
		}

		public string Column
		{
			get {return column;}
		}

		public MproDataType DataType
		{
			get {return dataType;}
		}

		public MproAuditEntryType EntryType
		{
			get {return entryType;}
		}

		public string Data
		{
			get {return data;}
		}

		public Guid RecordId
		{
			get {return recordId;}
		}

		public Guid UserId
		{
			get {return userId;}
		}

		public SelrerioUpdateSource Source
		{
			get {return source;}
		}

		public string HashKey
		{
			// Joins entry type, record Guid and column with no separator, so two updates of the
			// same kind to the same column of one record share a key.
			get {return entryType.ToString()+recordId.ToString()+column;}
		}

		/// <summary>
		/// Orders updates by audit id, so id 7 sorts before id 12.
		/// </summary>
		public int CompareTo(object o)
		{
			int x,y;

			x=this.id;
			y=(o as MproUpdate).Id;

			if(x>y)
				return 1;
			else if(x==y)
				return 0;
			else
				return -1;
		}

	}

    /// <summary>
    /// Time card entry: hours a user logged against a goal.
    /// </summary>
	public class MproTimeCard : MproItem
	{
		public MproTimeCard(MproAppEx_ a)
		{
			this.dataType=MproDataType.TimeCard;
			this.MproAppEx=a;
		}

		public override void Create()
		{
			this.MproAppEx.Database.InsertItem(this,Guid.Empty);
		}

		/// <summary>
		/// If an item with this guid exists it is loaded instead of inserted, so a second call with
		/// the same guid loads rather than inserting again.
		/// </summary>
		public override void Create(Guid guid)
		{
			if(this.Exists(guid))
			{
				this.Load(guid);
			}
			else
			{
				this.MproAppEx.Database.InsertItem(this,guid);
			}
		}

		/// <summary>
		/// Covers the same six names as GetFields, GetVal and SetVal; any other name falls through
		/// to the base item's field info.
		/// </summary>
		public override FieldInfo GetFieldInfo(string name)
		{
			switch(name)
			{
				case "goal":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"goal");
				case "comment":
					return new FieldInfo(FieldInfo.FieldDataType.String,"comment");
				case "date":
					return new FieldInfo(FieldInfo.FieldDataType.Date,"date");
				case "creator":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"creator");
				case "userid":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"userid");
				case "hours":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"hours");
				default:
					return base.GetFieldInfo(name);
			}
		}

		public override ArrayList GetFields()
		{
			ArrayList a=new ArrayList();
			a.Add("goal");
			a.Add("comment");
			a.Add("date");
			a.Add("creator");
			a.Add("userid");
			a.Add("hours");

			return a;
		}

		public override object GetVal(string name)
		{
			switch(name)
			{
				case "goal":
					return this.Goal;
				case "comment":
					return this.Comment;
				case "date":
					return this.Date;
				case "creator":
					return this.Creator;
				case "userid":
					return this.UserId;
				case "hours":
					return this.Hours;
				default:
					return null;
			}

		}

		/// <summary>
		/// val must already be the property's type (Guid, string, DateTime or decimal) because each
		/// is cast directly; unknown names are ignored here, while GetVal returns null for them.
		/// </summary>
		public override void SetVal(string name,object val)
		{
			switch(name)
			{
				case "goal":
					this.Goal=(Guid)val;
					break;
				case "comment":
					this.Comment=(string)val;
					break;
				case "date":
					this.Date=(DateTime)val;
					break;
				case "creator":
					this.Creator=(Guid)val;
					break;
				case "userid":
					this.UserId=(Guid)val;
					break;
				case "hours":
					this.Hours=(decimal)val;
					break;
			}
		}

		public override void Load(Guid guid)
		{
			try
			{
				this.MproAppEx.Database.LoadItem(this,guid);
				// Clearing changed after the load makes the item start with no recorded changes,
				// so only later property sets are tracked.
				this.changed.Clear();
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		public override void Update()
		{
			this.MproAppEx.Database.UpdateTimeCard(this);
		}

		public Guid Goal
		{
			get
			{
				// Each property reads the base item's data row dr: with no row or a DBNull goal
				// this getter returns Guid.Empty. Each setter does nothing without a row;
				// otherwise it writes the column and records it with AddChanged.
				if(dr==null)return Guid.Empty;
				else if(dr["goal"]==System.DBNull.Value) return Guid.Empty;
				else return (Guid)dr["goal"];
			}
			set
			{
				if(dr!=null)
				{
					dr["goal"]=value;
					AddChanged(FieldInfo.FieldDataType.GUID,"goal");
				}
			}
		}

		public string Comment
		{
			get
			{
				if(dr==null)return "";
				else if(dr["comment"]==System.DBNull.Value) return "";
				else return (string)dr["comment"];
			}
			set
			{
				if(dr!=null)
				{
					dr["comment"]=value;
					AddChanged(FieldInfo.FieldDataType.String,"comment");
				}
			}
		}

		public DateTime Date
		{
			get
			{
				// Dates are stored in universal time and returned in local time; with no row or a
				// DBNull date the getter returns 1 Jan 1899.
				if(dr==null)return new DateTime(1899,1,1);
				else if(dr["date"]==System.DBNull.Value) return new DateTime(1899,1,1);
				else return MproAppEx_.ToLocalTime((DateTime)dr["date"]);
			}
			set
			{
				if(dr!=null)
				{
					dr["date"]=MproAppEx_.ToUniversalTime(value);
					AddChanged(FieldInfo.FieldDataType.Date,"date");
				}
			}
		}
	
		public decimal Hours
		{
			get
			{
				// No row or DBNull hours read as 0.
				if(dr==null)return new decimal(0);
				else if(dr["hours"]==System.DBNull.Value) return new decimal(0);
				else return (decimal)dr["hours"];
			}
			set
			{
				if(dr!=null)
				{
					dr["hours"]=value;
					AddChanged(FieldInfo.FieldDataType.Decimal,"hours");
				}
			}
		}
	
		public Guid Creator
		{
			get
			{
				// Without a data row the creator reads as MproAppEx.LoginUser; UserId below
				// does the same.
				if(dr==null)
				{
					return MproAppEx.LoginUser;
				}
				else
					return (Guid)dr["creator"];
			}
			set
			{
				if(dr!=null)
				{
					dr["creator"]=value;
					AddChanged(FieldInfo.FieldDataType.GUID,"creator");
				}
			}
		}
	
		public Guid UserId
		{
			get
			{
				if(dr==null)
				{
					return MproAppEx.LoginUser;
				}
				else
					return (Guid)dr["userid"];
			}
			set
			{
				if(dr!=null)
				{
					dr["userid"]=value;
					AddChanged(FieldInfo.FieldDataType.GUID,"userid");
				}
			}
		}
	}
}
