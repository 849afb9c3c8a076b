/*
 * Maps a list record's fields (mproid, text, description, direction and showcolor) to typed
 * properties, and exposes them by name through GetFields, GetFieldInfo, GetVal and SetVal. Getters
 * read from dr and return a fallback when dr is null. Setters write only when dr is non-null and
 * record the field through AddChanged. Direction is kept in the record as the enum member's name
 * and is parsed back on every read. No constructor takes a guid, so a record is bound afterwards
 * through Load or Create.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Collections;

namespace TelvoNia
{
	/// <summary>
	/// Object for table List
	/// </summary>
	public class MproList : MproItem
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public MproList(MproAppEx_ a)
		{
			dataType = MproDataType.List;
			MproAppEx = a;
		}

		#region Name/Type/Value

		public override FieldInfo GetFieldInfo(string name)
		{
			switch (name)
			{
				case "mproid":
					return new FieldInfo(FieldInfo.FieldDataType.Int, "mproid");
				case "text":
					return new FieldInfo(FieldInfo.FieldDataType.String, "text");
				case "description":
					return new FieldInfo(FieldInfo.FieldDataType.String, "description");
				case "direction":
					// Reported as String because the record keeps the enum name as text, even
					// though GetVal and SetVal exchange MproListDir values.
					return new FieldInfo(FieldInfo.FieldDataType.String, "direction");
				case "showcolor":
					return new FieldInfo(FieldInfo.FieldDataType.Bool, "showcolor");
			}

			return base.GetFieldInfo(name);
		}

		public override ArrayList GetFields()
		{
			ArrayList fields = new ArrayList();

			fields.Add("mproid");
			fields.Add("text");
			fields.Add("description");
			fields.Add("direction");
			fields.Add("showcolor");

			return fields;
		}

		public override object GetVal(string name)
		{
			switch (name)
			{
				case "mproid":
					return MproId;
				case "text":
					return Text;
				case "description":
					return Description;
				case "direction":
					return Direction;
				case "showcolor":
					return ShowColor;
			}
			return null;
		}

		public override void SetVal(string name, object val)
		{
			switch (name)
			{
				case "mproid":
					MproId = (int)val;
					break;
				case "text":
					Text = (string)val;
					break;
				case "description":
					Description = (string)val;
					break;
				case "direction":
					// val must be a boxed MproListDir. Passing the stored name string throws
					// InvalidCastException.
					Direction = (MproListDir)val;
					break;
				case "showcolor":
					ShowColor = (bool)val;
					break;
			}
		}
		#endregion

		#region Get Xml

		public override void GetXML(XmlTextWriter x)
		{
			// Write Parent data
			base.GetXML(x);
		}
		#endregion

		#region Load/Update/Create

		public override void Load(Guid guid)
		{
			try
			{
				MproAppEx.Database.LoadItem(this, guid);

				// Emptied after loading, so the freshly loaded values are not treated as pending
				// edits.
				this.changed.Clear();
			}
			catch (System.Exception e)
			{
				throw e;
			}
		}

		public override void Update()
		{
			// called from base Save where Imported is tested and reset.

			// update record in database and reset 'changed'
			MproAppEx.Database.UpdateItem(this);
			// Emptied after the update, so the next save sends only later edits.
			this.changed.Clear();
		}

		public override void Create()
		{
			// insert the record and refresh the specified Item.
			MproAppEx.Database.InsertItem(this, Guid.Empty);
		}

		/// <summary>
		/// When guid already exists, this calls Database.LoadItem directly instead of Load, so
		/// changed is not emptied on that path.
		/// </summary>
		public override void Create(Guid guid)
		{
			// check if existing
			if (Exists(guid))
			{
				// just reload
				MproAppEx.Database.LoadItem(this, guid);
			}
			else
			{
				// insert the record and refresh the specified Item
				MproAppEx.Database.InsertItem(this, guid);
			}
		}
		#endregion

		#region Properties

		public int MproId
		{
			get
			{
				if (dr == null)
					return 0;
				else
					return (int)dr["mproid"];
			}
			set
			{
				if (dr != null)
				{
					dr["mproid"] = value;
					this.AddChanged(FieldInfo.FieldDataType.Int, "mproid");
				}
			}
		}

		public string Text
		{
			get
			{
				if (dr == null)
					return "";
				else
					return (string)dr["text"];
			}
			set
			{
				if (dr != null)
				{
					dr["text"] = value;
					this.AddChanged(FieldInfo.FieldDataType.String, "text");
				}
			}
		}

		public string Description
		{
			get
			{
				if (dr == null)
					return "";
				else
					return (string)dr["description"];
			}
			set
			{
				if (dr != null)
				{
					dr["description"] = value;
					this.AddChanged(FieldInfo.FieldDataType.String, "description");
				}
			}
		}

		public MproListDir Direction
		{
			get
			{
				// Enum.Parse is case-sensitive. A stored "GIVENORDER" parses, but "givenorder"
				// throws ArgumentException, and a DBNull value fails the string cast.
				if (dr == null)
					return MproListDir.GIVENORDER;
				else
					return (MproListDir)Enum.Parse(typeof(MproListDir), (string)dr["direction"]);
			}
			set
			{
				if (dr != null)
				{
					// ToString stores a named value by its name, for example GIVENORDER as
					// "GIVENORDER", which the getter can parse back.
					dr["direction"] = value.ToString();
					this.AddChanged(FieldInfo.FieldDataType.String, "direction");
				}
			}
		}

		public bool ShowColor
		{
			get
			{
				// A DBNull showcolor reads as false instead of failing the bool cast.
				if (dr == null)
				{
					return false;
				}
				else if (dr["showcolor"] == System.DBNull.Value)
				{
					return false;
				}
				else
					return (bool)dr["showcolor"];
			}
			set
			{
				if (dr != null)
				{
					dr["showcolor"] = value;
					this.AddChanged(FieldInfo.FieldDataType.Bool, "showcolor");
				}
			}
		}

		#endregion
	}
}
