/*
 * Maps a choice record's named fields to typed properties so that generic code can list the fields
 * with GetFields, look up each field's type with GetFieldInfo, and read or write values by name
 * through GetVal and SetVal. Every property getter reads from dr and returns a fallback when dr is
 * null. Every setter writes only when dr is non-null and records the field through AddChanged.
 * Load and Update go through MproAppEx.Database and then empty changed, so it holds only the edits
 * made since the last load or update. GetVal and SetVal also accept "system", which GetFields does
 * not list, so that field can only be reached by name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.Drawing;

namespace TelvoNia
{
	/// <summary>
	/// Object for table Choice
	/// </summary>
	public class MproChoice : MproItem
	{
		public MproChoice(MproAppEx_ a)
		{
			dataType = MproDataType.Choice;
			this.MproAppEx = a;
		}
		/// <summary>
		/// MproAppEx is assigned before Load because Load reaches the database through it.
		/// </summary>
		public MproChoice(Guid guid, MproAppEx_ a)
		{
			dataType = MproDataType.Choice;
			this.MproAppEx = a;

			Load(guid);
		}

		public override void Create()
		{
			// insert the record and refresh the specified Item.
			MproAppEx.Database.InsertItem(this, Guid.Empty);
		}

		public override void Create(Guid guid)
		{
			// An existing record is loaded instead of inserted, so calling Create twice with the
			// same guid does not add a second record.
			if (Exists(guid))
			{
				Load(guid);
			}
			else
			{
				MproAppEx.Database.InsertItem(this, guid);
			}

		}

		#region Name/Type/Value

		public override FieldInfo GetFieldInfo(string name)
		{
			switch (name)
			{
				case "mproid":
					return new FieldInfo(FieldInfo.FieldDataType.Int, "mproid");
				case "idx":
					return new FieldInfo(FieldInfo.FieldDataType.Int, "idx");
				case "list":
					return new FieldInfo(FieldInfo.FieldDataType.GUID, "list");
				case "text":
					return new FieldInfo(FieldInfo.FieldDataType.String, "text");
				case "description":
					return new FieldInfo(FieldInfo.FieldDataType.String, "description");
				case "defaultchoice":
					return new FieldInfo(FieldInfo.FieldDataType.Bool, "defaultchoice");
				case "color":
					return new FieldInfo(FieldInfo.FieldDataType.Int, "color");
			}

			// Any other name is resolved by the base class.
			return base.GetFieldInfo(name);
		}

		public override ArrayList GetFields()
		{
			ArrayList fields = new ArrayList();

			fields.Add("mproid");
			fields.Add("list");
			fields.Add("idx");
			fields.Add("text");
			fields.Add("description");
			fields.Add("defaultchoice");
			fields.Add("color");

			return fields;
		}

		public override object GetVal(string name)
		{
			switch (name)
			{
				case "mproid":
					return MproId;
				case "list":
					return List;
				case "idx":
					return Index;
				case "text":
					return Text;
				case "description":
					return Description;
				case "defaultchoice":
					return Default;
				case "color":
					// The colour is exchanged as a packed ARGB int. For example,
					// Color.White.ToArgb() is 0xFFFFFFFF, which is -1 as an int.
					return Colour.ToArgb();
				case "system":
					return this.System;
			}
			// Unknown names return null rather than throwing.
			return null;
		}

		public override void SetVal(string name, object val)
		{
			// Each value is cast directly, so val must already be the exact boxed type, such as an
			// int for "idx" and not a long. A mismatch throws InvalidCastException, and unknown
			// names are ignored without error.
			switch (name)
			{
				case "mproid":
					MproId = (int)val;
					break;
				case "list":
					List = (Guid)val;
					break;
				case "idx":
					Index = (int)val;
					break;
				case "text":
					Text = (string)val;
					break;
				case "description":
					Description = (string)val;
					break;
				case "defaultchoice":
					Default = (bool)val;
					break;
				case "color":
					// FromArgb restores all four channels from the int, so -1 comes back as opaque
					// white.
					Colour = Color.FromArgb((int)val);
					break;
				case "system":
					this.System = (bool)val;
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
		#endregion

		#region Properties

		public bool System
		{
			get
			{
				// When dr is null, each getter returns a fallback instead of throwing: false,
				// Guid.Empty, 0, "" or Color.White.
				if (dr == null)
					return false;
				else
					return (bool)dr["system"];
			}
			set
			{
				// When dr is null, the setter drops the value and records nothing in changed.
				if (dr != null)
				{
					dr["system"] = value;
					this.AddChanged(FieldInfo.FieldDataType.Bool, "system");
				}
			}
		}


		public Guid List
		{
			get
			{
				// global::System is needed here because this class's own System property hides the
				// System namespace inside the class.
				if (dr == null)
					return global::System.Guid.Empty;
				else
					return (Guid)dr["list"];
			}
			set
			{
				if (dr != null)
				{
					dr["list"] = value;
					this.AddChanged(FieldInfo.FieldDataType.GUID, "list");
				}
			}
		}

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

		public Color Colour
		{
			get
			{
				if (dr == null)
					return Color.White;
				else
					return Color.FromArgb((int)dr["color"]);
			}
			set
			{
				if (dr != null)
				{
					// The colour is stored as an int, which matches the Int type that GetFieldInfo
					// reports for "color".
					dr["color"] = value.ToArgb();
					this.AddChanged(FieldInfo.FieldDataType.Int, "color");
				}
			}
		}

		public int Index
		{
			get
			{
				if (dr == null)
					return 0;
				else
					return (int)dr["idx"];
			}
			set
			{
				if (dr != null)
				{
					dr["idx"] = value;
					this.AddChanged(FieldInfo.FieldDataType.Int, "idx");
				}
			}
		}

		// Extensions

		public bool Default
		{
			get
			{
				// Unlike the other getters, this one also maps DBNull to false, because casting
				// DBNull.Value to bool would throw.
				if (dr == null)
				{
					return false;
				}
				else if (dr["defaultchoice"] == global::System.DBNull.Value)
				{
					return false;
				}
				else
					return (bool)dr["defaultchoice"];
			}
			set
			{
				if (dr != null)
				{
					dr["defaultchoice"] = value;
					this.AddChanged(FieldInfo.FieldDataType.Bool, "defaultchoice");
				}
			}
		}

		#endregion
	}
}
