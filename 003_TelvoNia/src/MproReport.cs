/*
 * Represents one stored report definition as an item backed by the inherited data row dr. Each
 * property reads a column of that row and returns a fixed default when no row is attached or the
 * column is DBNull, and each write records the column through AddChanged. GetFields, GetFieldInfo,
 * GetVal and SetVal expose the same sixteen columns by name for generic code, and FromXml imports
 * a definition from an XML document. Load fills the item through Database.LoadItem and clears the
 * recorded changes, Create(Guid) loads instead of inserting when the identifier already exists,
 * and Update hands the item to Database.UpdateItem.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace TelvoNia
{
	/// <summary>
	/// The constructor fixes dataType to Report, and every column accessor below depends on dr, the
	/// row inherited from MproItem.
	/// </summary>
	public class MproReport : MproItem
	{

        /// <summary>
        /// Load resets this flag to false after a successful LoadItem; nothing else in this class
        /// sets it, so any other value comes from outside callers through PartialLoad.
        /// </summary>
        private bool partialLoad = false;
        public bool PartialLoad
        {
            get { return partialLoad; }
            set { partialLoad = value; }
        }

		#region Constructors and Destructors

		/// <summary>
		/// Only sets the item type and application context; the constructor itself does not touch
		/// dr, so the properties fall back to their defaults until a row is attached.
		/// </summary>
		public MproReport(MproAppEx_ a)
		{
			dataType = MproDataType.Report;
			MproAppEx = a;
		}

		#endregion

		#region StaticMethods

		#endregion

		#region Methods

        /// <summary>
        /// Inserts with Guid.Empty as the identifier and, unlike Create(Guid), never checks Exists
        /// first.
        /// </summary>
        public override void Create()
		{
            MproAppEx.Database.InsertItem(this, System.Guid.Empty);
		}

        /// <summary>
        /// An identifier that already exists is loaded instead of inserted, so calling this twice
        /// with the same GUID, as FromXml does on a repeated import, does not insert a second item.
        /// </summary>
        public override void Create(Guid guid)
        {
            if (!Exists(guid))
                MproAppEx.Database.InsertItem(this, guid);
            else
                Load(guid);
        }

        /// <summary>
        /// Maps each report column name to its storage type, and any other name goes to
        /// MproItem.GetFieldInfo. The sixteen names match GetFields, and the types follow what the
        /// properties store: for example, reportdatatype is String because the enum is saved by its
        /// name.
        /// </summary>
        public override FieldInfo GetFieldInfo(string name)
        {
            switch (name)
            {
                case "title":
                    return new FieldInfo(FieldInfo.FieldDataType.String,"title");
                case "description":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "description");
                case "reportdatatype":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "reportdatatype");
                case "thumbnail":
                    return new FieldInfo(FieldInfo.FieldDataType.ByteArray, "thumbnail");
                case "reportlayout":
                    return new FieldInfo(FieldInfo.FieldDataType.ByteArray, "reportlayout");
                case "sub":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "sub");
                case "includenotes":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "includenotes");
                case "includetodos":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "includetodos");
                case "includeevents":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "includeevents");
                case "includeprogress":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "includeprogress");
                case "includelastprogress":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "includelastprogress");
                case "notessubreport":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "notessubreport");
                case "todosubreport":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "todosubreport");
                case "eventsubreport":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "eventsubreport");
                case "progresssubreport":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "progresssubreport");
                case "lastprogresssubreport":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "lastprogresssubreport");
                default:
                    return base.GetFieldInfo(name);
            }
        }

        /// <summary>
        /// Builds a new list on each call, so a caller may change it without affecting later calls;
        /// it holds the same sixteen names that GetVal and SetVal handle.
        /// </summary>
        public override ArrayList GetFields()
        {
            ArrayList fields = new ArrayList();
            fields.Add("title");
            fields.Add("description");
            fields.Add("reportdatatype");
            fields.Add("thumbnail");
            fields.Add("reportlayout");
            fields.Add("includenotes");
            fields.Add("includetodos");
            fields.Add("includeevents");
            fields.Add("includeprogress");
            fields.Add("includelastprogress");
            fields.Add("notessubreport");
            fields.Add("todosubreport");
            fields.Add("eventsubreport");
            fields.Add("progresssubreport");
            fields.Add("lastprogresssubreport");
            fields.Add("sub");
            return fields;
        }

        /// <summary>
        /// Reads through the typed properties, so their defaults for a missing row or DBNull apply
        /// here too. reportlayout yields the compressed bytes that SetVal expects back, and an
        /// unknown name yields null without asking the base class.
        /// </summary>
        public override object GetVal(string name)
        {
            switch (name)
            {
                case "title":
                    return Title;
                case "description":
                    return Description;
                case "reportdatatype":
                    return ReportDataType;
                case "thumbnail":
                    return Thumbnail;
                case "reportlayout":
                    return ReportLayoutZipped;
                case "includenotes":
                    return IncludeNotes;
                case "includetodos":
                    return IncludeTodos;
                case "includeevents":
                    return IncludeEvents;
                case "includeprogress":
                    return IncludeProgress;
                case "includelastprogress":
                    return IncludeLastProgress;
                case "notessubreport":
                    return NotesSubReport;
                case "todosubreport":
                    return TodoSubReport;
                case "eventsubreport":
                    return EventSubReport;
                case "progresssubreport":
                    return ProgressSubReport;
                case "lastprogresssubreport":
                    return LastProgressSubReport;
                case "sub":
                    return Sub;
                default:
                    return null;
            }
        }

		/// <summary>
		/// Fills the item from the database, then marks it as fully loaded with no pending changes.
		/// If LoadItem throws, the exception is rethrown before either reset runs, so partialLoad
		/// and the change list keep their earlier state.
		/// </summary>
		public override void Load(Guid guid)
		{
            try
            {
                MproAppEx.Database.LoadItem(this, guid);
                partialLoad = false;
                changed.Clear();
            }
            catch (Exception e)
            {
                throw e;
            }
		}


        /// <summary>
        /// Casts val to the exact type each property uses, so a value of another type raises
        /// InvalidCastException; a name not listed here is ignored without error.
        /// </summary>
        public override void SetVal(string name, object val)
        {
            switch (name)
            {
                case "reportdatatype":
                    // reportdatatype may arrive either as the enum name, such as "Report", which
                    // parses to MproDataType.Report, or as the enum value itself; this covers both
                    // database strings and typed callers.
                    if (val.GetType() == typeof(string))
                        ReportDataType = (MproDataType)Enum.Parse(typeof(MproDataType), (string)val);
                    else
                        ReportDataType = (MproDataType)val;
                    break;
                case "title":
                    Title = (string)val;
                    break;
                case "description":
                    Description = (string)val;
                    break;
                case "thumbnail":
                    Thumbnail = (byte[])val;
                    break;
                // Stores the bytes unchanged, so they must already be in the zipped form that
                // ReportLayout's setter produces.
                case "reportlayout":
                    ReportLayoutZipped = (byte[])val;
                    break;
                case "includenotes":
                    IncludeNotes = (bool)val;
                    break;
                case "includetodos":
                    IncludeTodos = (bool)val;
                    break;
                case "includeevents":
                    IncludeEvents = (bool)val;
                    break;
                case "includeprogress":
                    IncludeProgress = (bool)val;
                    break;
                case "includelastprogress":
                    IncludeLastProgress = (bool)val;
                    break;
                case "sub":
                    Sub = (bool)val;
                    break;
                case "notessubreport":
                    NotesSubReport = (Guid)val;
                    break;
                case "todosubreport":
                    TodoSubReport = (Guid)val;
                    break;
                case "eventsubreport":
                    EventSubReport = (Guid)val;
                    break;
                case "progresssubreport":
                    ProgressSubReport = (Guid)val;
                    break;
                case "lastprogresssubreport":
                    LastProgressSubReport = (Guid)val;
                    break;
            }
        }


		/// <summary>
		/// Passes the item to Database.UpdateItem; the setters' AddChanged calls have recorded
		/// which columns were touched since the last Load.
		/// </summary>
		public override void Update()
		{
            MproAppEx.Database.UpdateItem(this);
		}
		#endregion

		#region Variables


		#endregion
        #region FromXML/ToXML
        /// <summary>
        /// Imports a report from a document whose root has a guid attribute and column children,
        /// each with a name attribute and its value as inner text. Create(guid) inserts or loads
        /// the item, the columns are applied through the property setters, and Update writes the
        /// result once at the end. Columns with unknown names are skipped. A malformed boolean,
        /// enum name or GUID throws, and then the final Update is never reached.
        /// </summary>
        public void FromXml(XmlDocument xdoc){
            //data
            Guid guid = new Guid(xdoc.DocumentElement.Attributes["guid"].Value);
            // Runs before the column loop, so the item is inserted or loaded before any setter
            // writes to it.
            this.Create(guid);
            // Only direct column children of the root element are read; deeper elements are not
            // visited.
            XmlNodeList cols = xdoc.DocumentElement.SelectNodes("column");
            foreach (XmlNode col in cols)
            {
                // Every column element needs a name attribute; without one, the lookup returns
                // null and reading Value throws NullReferenceException.
                switch (col.Attributes["name"].Value)
                {
                    case "title":
                        this.Title = col.InnerText;
                        break;
                    case "description":
                        this.Description = col.InnerText;
                        break;
                    case "reportdatatype":
                        // Enum.Parse with this overload is case-sensitive, so the text must match
                        // a MproDataType name exactly.
                        this.ReportDataType =(MproDataType)Enum.Parse(typeof(MproDataType), col.InnerText);
                        break;
                    case "thumbnail":
                        // Binary columns arrive base64-encoded. The layout is kept compressed, so
                        // the decoded bytes go to ReportLayoutZipped rather than ReportLayout,
                        // which would compress them again.
                        this.Thumbnail = MproAppEx.base64DecodeEx(col.InnerText);
                        break;
                    case "reportlayout":
                        this.ReportLayoutZipped = MproAppEx.base64DecodeEx(col.InnerText);
                        break;
                    case "includenotes":
                        // Convert.ToBoolean accepts "True" or "False" in any letter case and
                        // throws FormatException on other text.
                        this.IncludeNotes=Convert.ToBoolean(col.InnerText);
                        break;
                    case "includeevents":
                        this.IncludeEvents= Convert.ToBoolean(col.InnerText);
                        break;
                    case "includetodos":
                        this.IncludeTodos = Convert.ToBoolean(col.InnerText);
                        break;
                    // Both spellings of the progress column name set IncludeProgress.
                    case "includeprogerss":
                    case "includeprogress":
                        this.IncludeProgress = Convert.ToBoolean(col.InnerText);
                        break;
                    case "includelastprogress":
                        this.IncludeLastProgress = Convert.ToBoolean(col.InnerText);
                        break;
                    case "notessubreport":
                        // new Guid throws FormatException when the text is not a GUID, which ends
                        // the import.
                        this.NotesSubReport = new Guid(col.InnerText);
                        break;
                    case "eventsubreport":
                        this.EventSubReport = new Guid(col.InnerText);
                        break;
                    case "todosubreport":
                        this.TodoSubReport= new Guid(col.InnerText);
                        break;
                    case "progresssubreport":
                        this.ProgressSubReport = new Guid(col.InnerText);
                        break;
                    case "lastprogresssubreport":
                        this.LastProgressSubReport = new Guid(col.InnerText);
                        break;
                    case "sub":
                        this.Sub = Convert.ToBoolean(col.InnerText);
                        break;
                }
            }
            // Reached only when every column parsed; it writes all imported values in one update.
            this.Update();
        }

        #endregion

		#region Properties

        /// <summary>
        /// The string getters cast the column directly and return an empty string when no row is
        /// attached. This setter discards the value when dr is null and then records no change.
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
                if (dr != null)
                {
                    dr["title"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "title");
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
                    return	(string)dr["description"];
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
        /// When no thumbnail is stored, the getter returns the bytes of the NoPreview.png resource,
        /// read anew on each call, so callers receive an image instead of null or DBNull.
        /// </summary>
        public byte[] Thumbnail
        {
            get
            {
                if ((dr == null) || (dr["thumbnail"] == System.DBNull.Value))
                {
                    using (Stream st = MproAppEx.GetResourceStream("NoPreview.png"))
                    {
                        // Rewinds the stream, then copies its whole length with one Read into a
                        // buffer sized from Length; the using block disposes the stream
                        // afterwards.
                        st.Position = 0;
                        byte[] bytes = new byte[st.Length];
                        st.Read(bytes,0,Convert.ToInt32(st.Length));
                        return bytes;
                    }
                }
                else
                    return (byte[])dr["thumbnail"];
            }
            // Unlike the string, boolean and GUID setters, this one has no dr check, so a row must
            // be attached before assignment.
            set
            {
                dr["thumbnail"] = value;
                AddChanged(FieldInfo.FieldDataType.ByteArray, "thumbnail");
            }
        }

        /// <summary>
        /// Gives the uncompressed layout: the getter unzips the stored bytes with
        /// MproItem.UnzipImage, and the setter zips with MproItem.ZipImage before storing. With no
        /// row or DBNull, the getter returns a one-byte array holding 0, not null or an empty
        /// array.
        /// </summary>
        public byte[] ReportLayout
        {
            get
            {
                if ((dr == null) || (dr["reportlayout"] == System.DBNull.Value))
                {
                    byte[] bytes = new byte[1];
                    return bytes;
                }
                else
                    return MproItem.UnzipImage((byte[])dr["reportlayout"]);
            }
            set
            {
                dr["reportlayout"] = MproItem.ZipImage(value);
                AddChanged(FieldInfo.FieldDataType.ByteArray, "reportlayout");
            }
        }

        /// <summary>
        /// Gives raw access to the same compressed reportlayout column. GetVal, SetVal and FromXml
        /// use it so that stored bytes pass through without being unzipped or zipped again. It
        /// shares the one-byte default with ReportLayout, and its setter also needs an attached
        /// row.
        /// </summary>
        public byte[] ReportLayoutZipped
        {
            get
            {
                if ((dr == null) || (dr["reportlayout"] == System.DBNull.Value))
                {
                    byte[] bytes = new byte[1];
                    return bytes;
                }
                else
                    return (byte[])dr["reportlayout"];
            }
            set
            {
                dr["reportlayout"] = value;
                AddChanged(FieldInfo.FieldDataType.ByteArray, "reportlayout");
            }
        }

        
        /// <summary>
        /// The boolean getters return false both when no row is attached and when the column holds
        /// DBNull. Convert.ToBoolean also accepts a stored number, so 1 gives true and 0 gives
        /// false.
        /// </summary>
        public bool Sub
        {
            get
            {
                if (dr == null)
                    return false;
                else
                {
                    if (dr["sub"] == System.DBNull.Value)
                        return false;
                    else
                        return Convert.ToBoolean(dr["sub"]);
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["sub"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "sub");
                }
            }
        }

        public bool IncludeNotes
        {
            get
            {
                if (dr == null)
                    return false;
                else
                {
                    if (dr["includenotes"] == System.DBNull.Value)
                        return false;
                    else
                        return Convert.ToBoolean(dr["includenotes"]);
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["includenotes"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "includenotes");
                }
            }
        }

        public bool IncludeTodos
        {
            get
            {
                if (dr == null)
                    return false;
                else
                {
                    if (dr["includetodos"] == System.DBNull.Value)
                        return false;
                    else
                        return Convert.ToBoolean(dr["includetodos"]);
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["includetodos"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "includetodos");
                }
            }
        }

        public bool IncludeEvents
        {
            get
            {
                if (dr == null)
                    return false;
                else
                {
                    if (dr["includeevents"] == System.DBNull.Value)
                        return false;
                    else
                        return Convert.ToBoolean(dr["includeevents"]);
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["includeevents"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "includeevents");
                }
            }
        }

        public bool IncludeProgress
        {
            get
            {
                if (dr == null)
                    return false;
                else
                {
                    if (dr["includeprogress"] == System.DBNull.Value)
                        return false;
                    else
                        return Convert.ToBoolean(dr["includeprogress"]);
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["includeprogress"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "includeprogress");
                }
            }
        }

        public bool IncludeLastProgress
        {
            get
            {
                if (dr == null)
                    return false;
                else
                {
                    if (dr["includelastprogress"] == System.DBNull.Value)
                        return false;
                    else
                        return Convert.ToBoolean(dr["includelastprogress"]);
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["includelastprogress"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "includelastprogress");
                }
            }
        }

        /// <summary>
        /// The GUID getters map a missing row or a DBNull column to Guid.Empty, so both cases look
        /// the same to a caller. The setters ignore the value when dr is null.
        /// </summary>
        public Guid NotesSubReport
        {
            get
            {
                if (dr == null)
                    return Guid.Empty;
                else
                {
                    if (dr["notessubreport"] == System.DBNull.Value)
                        return Guid.Empty;
                    else
                        return (Guid)dr["notessubreport"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["notessubreport"] = value;
                    AddChanged(FieldInfo.FieldDataType.GUID, "notessubreport");
                }
            }
        }

        public Guid TodoSubReport
        {
            get
            {
                if (dr == null)
                    return Guid.Empty;
                else
                {
                    if (dr["todosubreport"] == System.DBNull.Value)
                        return Guid.Empty;
                    else
                        return (Guid)dr["todosubreport"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["todosubreport"] = value;
                    AddChanged(FieldInfo.FieldDataType.GUID, "todosubreport");
                }
            }
        }

        public Guid EventSubReport
        {
            get
            {
                if (dr == null)
                    return Guid.Empty;
                else
                {
                    if (dr["eventsubreport"] == System.DBNull.Value)
                        return Guid.Empty;
                    else
                        return (Guid)dr["eventsubreport"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["eventsubreport"] = value;
                    AddChanged(FieldInfo.FieldDataType.GUID, "eventsubreport");
                }
            }
        }

        public Guid ProgressSubReport
        {
            get
            {
                if (dr == null)
                    return Guid.Empty;
                else
                {
                    if (dr["progresssubreport"] == System.DBNull.Value)
                        return Guid.Empty;
                    else
                        return (Guid)dr["progresssubreport"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["progresssubreport"] = value;
                    AddChanged(FieldInfo.FieldDataType.GUID, "progresssubreport");
                }
            }
        }

        public Guid LastProgressSubReport
        {
            get
            {
                if (dr == null)
                    return Guid.Empty;
                else
                {
                    if (dr["lastprogresssubreport"] == System.DBNull.Value)
                        return Guid.Empty;
                    else
                        return (Guid)dr["lastprogresssubreport"];
                }
            }
            set
            {
                if (dr != null)
                {
                    dr["lastprogresssubreport"] = value;
                    AddChanged(FieldInfo.FieldDataType.GUID, "lastprogresssubreport");
                }
            }
        }

        /// <summary>
        /// Stored as the enum's name: MproDataType.Report is written as "Report" and parsed back
        /// with Enum.Parse. With no row, the getter returns MproDataType.Unknown and the setter
        /// does nothing.
        /// </summary>
        public MproDataType ReportDataType
        {
            get
            {
                if (dr == null)
                    return MproDataType.Unknown;
                else
                    return (MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["reportdatatype"]);
            }
            set
            {
                if (dr != null)
                {
                    dr["reportdatatype"] = value.ToString();
                    AddChanged(FieldInfo.FieldDataType.String, "reportdatatype");
                }
            }
        }
		#endregion

	}

}
