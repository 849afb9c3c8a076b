/*
 * Represents one stored view definition backed by the inherited data row dr. Typed properties read
 * its columns with defaults when no row is attached, setters record each column through
 * AddChanged, and GetFields, GetFieldInfo, GetVal and SetVal expose thirteen columns by name. The
 * XData string column also holds an XML document, which is parsed on demand into the cached xdoc.
 * IsAgenda, IsList, IsStrategic and Meeting read attributes of its root, and MeetingIndex reads
 * and rewrites a meetingindex child. Load and SetVal("xdata") clear the cache, so the next read
 * parses the current text.
 */
using System;
using System.Collections;
using System.Xml;

namespace TelvoNia
{
	public class MproView : MproItem
	{
        /// <summary>
        /// Holds the parsed copy of XData. It is null when not yet parsed, when XData is empty, or
        /// when XData is not well-formed XML. Every XML-reading property calls LoadXdata while it
        /// is null, so an empty or broken XData is parsed again on each read.
        /// </summary>
        XmlDocument xdoc = null;

        /// <summary>
        /// Resets the cache first, so a failed parse leaves null rather than a half-filled
        /// document. Parse errors are swallowed and only make the XML-based properties return their
        /// defaults.
        /// </summary>
        private void LoadXdata()
        {
            xdoc = null;
            if (XData != "")
            {
                xdoc = new XmlDocument();
                try
                {
                    xdoc.LoadXml(XData);
                }
                catch
                {
                    xdoc = null;
                }
            }
        }
		#region Constructors and Destructors

		/// <summary>
		/// Fixes the item type to View; the xdoc cache starts out null and is filled on the first
		/// XML-based read.
		/// </summary>
		public MproView(MproAppEx_ a)
		{
			dataType = MproDataType.View;
			MproAppEx = a;
		}

		#endregion

		#region StaticMethods

		#endregion

		#region Methods

		/// <summary>
		/// Inserts with Guid.Empty as the identifier and does not check Exists first.
		/// </summary>
		public override void Create()
		{
            MproAppEx.Database.InsertItem(this,System.Guid.Empty);
		}

        /// <summary>
        /// An existing identifier is loaded instead of inserted, so two calls with the same GUID
        /// leave one stored view.
        /// </summary>
        public override void Create(Guid guid)
        {
            if (Exists(guid))
                Load(guid);
            else
            {
                MproAppEx.Database.InsertItem(this, guid);
            }
        }

        /// <summary>
        /// Types follow how the properties store values: viewdatatype, viewtype and parentviewtype
        /// are String because the enums are saved by name, mproid and idx are Int, filter is GUID
        /// and hidden is String. Other names fall back to MproItem.
        /// </summary>
        public override FieldInfo GetFieldInfo(string name)
        {
            switch (name)
            {
                case "mproid":
                    return new FieldInfo(FieldInfo.FieldDataType.Int,"mproid");
                case "title":
                    return new FieldInfo(FieldInfo.FieldDataType.String,"title");
                case "description":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "description");
                case "tag":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "tag");
                case "viewdatatype":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "viewdatatype");
                case "viewtype":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "viewtype");
                case "parentviewtype":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "parentviewtype");
                case "idx":
                    return new FieldInfo(FieldInfo.FieldDataType.Int, "idx");
                case "xcolumns":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "xcolumns");
                case "xsort":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "xsort");
                case "xdata":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "xdata");
                case "hidden":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "hidden");
                case "filter":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "filter");
                default:
                    return base.GetFieldInfo(name);
            }
        }

        /// <summary>
        /// Returns a fresh list holding the thirteen names that GetVal and SetVal handle, in the
        /// order callers will enumerate them.
        /// </summary>
        public override ArrayList GetFields()
        {
            ArrayList fields = new ArrayList();
            fields.Add("mproid");
            fields.Add("title");
            fields.Add("description");
            fields.Add("tag");
            fields.Add("viewdatatype");
            fields.Add("viewtype");
            fields.Add("parentviewtype");
            fields.Add("idx");
            fields.Add("xcolumns");
            fields.Add("xsort");
            fields.Add("xdata");
            fields.Add("filter");
            fields.Add("hidden");
            return fields;
        }

        /// <summary>
        /// Unknown names return null; the idx column is served by the Index property.
        /// </summary>
        public override object GetVal(string name)
        {
            switch (name)
            {
                case "mproid":
                    return MproId;
                case "title":
                    return Title;
                case "description":
                    return Description;
                case "tag":
                    return Tag;
                case "viewdatatype":
                    return ViewDataType;
                case "viewtype":
                    return ViewType;
                case "parentviewtype":
                    return ParentViewType;
                case "idx":
                    return Index;
                case "xcolumns":
                    return XColumns;
                case "xsort":
                    return XSort;
                case "xdata":
                    return XData;
                case "filter":
                    return Filter;
                case "hidden":
                    return Hidden;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Casts val to the property's exact type, so a value of another type throws
        /// InvalidCastException; unrecognised names change nothing.
        /// </summary>
        public override void SetVal(string name, object val)
        {
            switch (name)
            {
                case "mproid":
                    MproId = (int)val;
                    break;
                case "title":
                    Title = (string)val;
                    break;
                case "description":
                    Description = (string)val;
                    break;
                case "tag":
                    Tag = (string)val;
                    break;
                case "viewdatatype":
                    // The three enum columns accept either the enum name as a string or an enum
                    // value; for example, "View" parses to MproDataType.View.
                    if (val.GetType() == typeof(string))
                        ViewDataType = (MproDataType)Enum.Parse(typeof(MproDataType), (string)val);
                    else
                        ViewDataType = (MproDataType)val;
                    break;
                case "viewtype":
                    if (val.GetType() == typeof(string))
                        ViewType = (MproViewType)Enum.Parse(typeof(MproViewType), (string)val);
                    else
                        ViewType = (MproViewType)val;
                    break;
                case "parentviewtype":
                    if (val.GetType() == typeof(string))
                        ParentViewType = (MproViewType)Enum.Parse(typeof(MproViewType), (string)val);
                    else
                        ParentViewType = (MproViewType)val;
                    break;
                case "idx":
                    Index = (int)val;
                    break;
                case "xcolumns":
                    XColumns = (string)val;
                    break;
                case "xsort":
                    XSort = (string)val;
                    break;
                case "xdata":
                    XData = (string)val;
                    // Clearing xdoc here makes IsAgenda, IsList, IsStrategic, Meeting and
                    // MeetingIndex parse the new text on their next read instead of using the old
                    // document.
                    xdoc = null;
                    break;
                case "filter":
                    Filter = (Guid)val;
                    break;
                case "hidden":
                    Hidden = (string)val;
                    break;
            }
        }

		/// <summary>
		/// Loads the row, then drops the cached document and the pending changes, so later reads
		/// parse the newly loaded XData. If LoadItem throws, the exception is rethrown before
		/// either reset runs.
		/// </summary>
		public override void Load(Guid guid)
		{
            try
            {
                MproAppEx.Database.LoadItem(this, guid);
                xdoc = null;
                changed.Clear();
            }
            catch (Exception e)
            {
                throw e;
            }
		}

		/// <summary>
		/// Passes the item to Database.UpdateItem; MeetingIndex edits reach the row only as a new
		/// XData string.
		/// </summary>
		public override void Update()
		{
            MproAppEx.Database.UpdateItem(this);
		}

		#endregion

		#region Variables


		#endregion

		#region Properties

        /// <summary>
        /// The integer getters return 0 when no row is attached and otherwise cast the column value
        /// straight to int; the setters ignore the value when dr is null.
        /// </summary>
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
                    AddChanged(FieldInfo.FieldDataType.Int, "mproid");
                }
            }
        }

        /// <summary>
        /// This setter, like those of Description, XColumns, XSort, Tag, Hidden and Filter, writes
        /// to dr without a null check, so a row must exist. The enum and integer setters instead
        /// ignore the value when dr is null.
        /// </summary>
        public string Title
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return	(string)dr["title"];
            }
            set
            {
                dr["title"] = value;
                AddChanged(FieldInfo.FieldDataType.String, "title");
            }
        }

        public string Description
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return	(string)dr["description"];
            }
            set
            {
                dr["description"] = value;
                AddChanged(FieldInfo.FieldDataType.String, "description");
            }
        }

        /// <summary>
        /// Stored by enum name and parsed back with the case-sensitive Enum.Parse. With no row, the
        /// getter returns MproViewType.Unknown.
        /// </summary>
        public MproViewType ViewType
        {
            get
            {
                if (dr == null)
                    return MproViewType.Unknown;
                else
                    return (MproViewType)Enum.Parse(typeof(MproViewType), (string)dr["viewtype"]);
            }
            set
            {
                if (dr != null)
                {
                    dr["viewtype"] = value.ToString();
                    AddChanged(FieldInfo.FieldDataType.String, "viewtype");
                }
            }
        }

        public MproViewType ParentViewType
        {
            get
            {
                if (dr == null)
                    return MproViewType.Unknown;
                else
                    return (MproViewType)Enum.Parse(typeof(MproViewType), (string)dr["parentviewtype"]);
            }
            set
            {
                if (dr != null)
                {
                    dr["parentviewtype"] = value.ToString();
                    AddChanged(FieldInfo.FieldDataType.String, "parentviewtype");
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
                    AddChanged(FieldInfo.FieldDataType.Int,"idx");
                }
            }
        }

        public string XColumns
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return	(string)dr["xcolumns"];
            }
            set
            {
                dr["xcolumns"] = value;
                AddChanged(FieldInfo.FieldDataType.String, "xcolumns");
            }
        }

        public string XSort
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return	(string)dr["xsort"];
            }
            set
            {
                dr["xsort"] = value;
                AddChanged(FieldInfo.FieldDataType.String, "xsort");
            }
        }

        public string Tag
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return	(string)dr["tag"];
            }
            set
            {
                dr["tag"] = value;
                AddChanged(FieldInfo.FieldDataType.String, "tag");
            }
        }


        public string Hidden
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return	(string)dr["hidden"];
            }
            set
            {
                dr["hidden"] = value;
                AddChanged(FieldInfo.FieldDataType.String, "hidden");
            }
        }

        /// <summary>
        /// Returns Guid.Empty only when no row is attached; otherwise the column value is cast
        /// straight to Guid.
        /// </summary>
        public Guid Filter
        {
            get
            {
                if (dr == null)
                    return Guid.Empty;
                else
                    return	(Guid)dr["filter"];
            }
            set
            {
                dr["filter"] = value;
                AddChanged(FieldInfo.FieldDataType.GUID, "filter");
            }
        }

        public MproDataType ViewDataType
        {
            get
            {
                if (dr == null)
                    return MproDataType.Unknown;
                else
                    return (MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["viewdatatype"]);
            }
            set
            {
                if (dr != null)
                {
                    dr["viewdatatype"] = value.ToString();
                    AddChanged(FieldInfo.FieldDataType.String, "viewdatatype");
                }
            }
        }

        /// <summary>
        /// Reads the agenda attribute of the XData root as a boolean. A missing attribute, text
        /// other than true or false, and empty or invalid XData all yield false, because the lookup
        /// failure is caught. For example, a root with agenda="True" gives true.
        /// </summary>
        public bool IsAgenda
        {
            get
            {
                if (xdoc == null)
                    LoadXdata();
                if (xdoc == null)
                    return false;
                bool val = false;
                try
                {
                    val = Convert.ToBoolean(xdoc.DocumentElement.Attributes["agenda"].Value); 
                }
                catch
                {
                }
                return val;
            }
        }

        /// <summary>
        /// Uses the same lookup on the list attribute, so any missing, unparsable or unavailable
        /// value gives false.
        /// </summary>
        public bool IsList
        {
            get
            {
                if (xdoc == null)
                    LoadXdata();
                if (xdoc == null)
                    return false;
                bool val = false;
                try
                {
                    val = Convert.ToBoolean(xdoc.DocumentElement.Attributes["list"].Value);
                }
                catch
                {
                }
                return val;
            }
        }

        /// <summary>
        /// Reads the strategic attribute the same way, and any failure yields false.
        /// </summary>
        public bool IsStrategic
        {
            get
            {
                if (xdoc == null)
                    LoadXdata();
                if (xdoc == null)
                    return false;
                bool val = false;
                try
                {
                    val = Convert.ToBoolean(xdoc.DocumentElement.Attributes["strategic"].Value);
                }
                catch
                {
                }
                return val;
            }
        }

        /// <summary>
        /// Parses the meeting attribute of the root as a GUID. A missing or malformed value, or
        /// XData that cannot be parsed, leaves Guid.Empty.
        /// </summary>
        public Guid Meeting
        {
            get
            {
                Guid mtgGuid = Guid.Empty;
                if (xdoc == null)
                    LoadXdata();
                if (xdoc == null)
                    return mtgGuid;
                try
                {
                    mtgGuid = new Guid(xdoc.DocumentElement.Attributes["meeting"].Value);
                }
                catch
                {
                }
                return mtgGuid;
            }
        }

        /// <summary>
        /// Gives the ordered GUIDs from the guid attribute of each item element under the root's
        /// meetingindex child. The getter builds a new list on each read, so changing the returned
        /// list alters nothing until it is assigned back. Unlike the flag properties it has no try
        /// block, so an item with a malformed or missing guid throws.
        /// </summary>
        public ArrayList MeetingIndex
        {
            get
            {
                ArrayList val = new ArrayList();
                if (xdoc == null)
                    LoadXdata();
                if (xdoc == null)
                    return val;
                XmlNode node = xdoc.DocumentElement.SelectSingleNode("meetingindex");
                if (node == null)
                {
                    return val;
                }
                else
                {
                    foreach (XmlNode nodeCont in node.SelectNodes("item"))
                    {
                        val.Add(new Guid(nodeCont.Attributes["guid"].Value));
                    }
                    return val;
                }
            }
            // Replaces any existing meetingindex element with a rebuilt one appended as the root's
            // last child, then serialises the whole document back into XData. Assigning two GUIDs,
            // for example, yields two item elements in the same order. When XData is empty or not
            // valid XML, there is no document to edit and the assignment is dropped.
            set
            {
                ArrayList val = value;
                if (xdoc == null)
                    LoadXdata();
                if (xdoc != null)
                {
                    XmlNode node = xdoc.DocumentElement.SelectSingleNode("meetingindex");
                    if (node != null)
                        xdoc.DocumentElement.RemoveChild(node);
                    node = xdoc.CreateElement("meetingindex");
                    XmlNode nodeNew;
                    XmlAttribute attr;
                    // Each list element is unboxed as Guid, so a list holding anything else throws
                    // InvalidCastException partway through, after the old element has already been
                    // removed from the cached document.
                    foreach (Guid item in val)
                    {
                        nodeNew = xdoc.CreateElement("item");
                        attr = xdoc.CreateAttribute("guid");
                        attr.Value = item.ToString();
                        nodeNew.Attributes.Append(attr);
                        node.AppendChild(nodeNew);
                    }
                    xdoc.DocumentElement.AppendChild(node);
                    // Writing OuterXml keeps XData and the cached xdoc in step, so the cache needs
                    // no reset here.
                    XData = xdoc.OuterXml;
                }
            }
        }

		#endregion

	}

}
