/*
 * Presents a stored document record as a set of typed properties keyed by lowercase names, so
 * generic code can read, write and describe its fields by string. Each property getter reads its
 * column from dr and falls back to a fixed default when dr is null. Each setter writes dr and then
 * calls AddChanged with the field's type and name. GetVal, SetVal, GetFieldInfo and GetFields
 * share the same 23 keys. Load, Create and Update hand the object to MproAppEx.Database, and Load,
 * and Update in its placeholder case, clear changed afterwards.
 */
using System;
using System.Collections;
using System.IO;

namespace TelvoNia
{
	public class MproDocument : MproItem
	{
		/// <summary>
		/// Sets the item's type to Document and keeps the app object that the members below use for
		/// database access, the login user and resource lookup.
		/// </summary>
		public MproDocument(MproAppEx_ a) {
			dataType = MproDataType.Document;
			MproAppEx = a;
		}

		/// <summary>
		/// Maps a field key to its property value, boxing value types. Keys are case-sensitive, and
		/// an unknown key yields null rather than an error. Because the getters run, a null dr
		/// returns the property defaults.
		/// </summary>
		public override object GetVal(string name) {
			switch(name) {
				case "docid":		return DocId;
				case "userid":		return UserId;
				case "path":		return Path;
				case "filename":	return FileName;
				case "title":		return Title;
				case "description":	return Description;
				case "doc":			return Document;
				case "thumbnail":	return Thumbnail;
				case "compressed":	return Compressed;
				case "master":		return Master;
				case "version":		return Version;
				case "size":		return Size;
				case "private":		return Private;
				case "uploadpending":return UploadPending;
				case "local":		return Local;
				case "isurl":		return IsUrl;
				case "isweb":		return IsWeb;
				case "isftp":		return IsFTP;
				case "date":		return Date;
				case "modified":	return Modified;
				case "islink":		return IsLink;
				case "notify":		return IsNotify;
				case "who":			return Who;

			}
			return null;
		}

		/// <summary>
		/// Writes through the matching property setter, so each call also records the field via
		/// AddChanged. The casts unbox, so val must hold exactly the named type: an int for version
		/// works, but a long throws InvalidCastException, and null throws for bool, int, Guid and
		/// DateTime keys. Unknown keys are silently ignored.
		/// </summary>
		public override void SetVal(string name, object val) {
			switch(name) {
				case "docid":		DocId = (Guid)val; break;
				case "userid":		UserId = (Guid)val; break;
				case "path":		Path = (string)val; break;
				case "filename":	FileName = (string)val;  break;
				case "title":		Title = (string)val;  break;
				case "description": Description = (string)val;  break;
				case "doc":			Document = (byte[])val;  break;
				case "thumbnail":	Thumbnail = (byte[])val;  break;
				case "compressed":	Compressed = (bool)val;  break;
				case "master":		Master = (bool)val;  break;
				case "version":		Version = (int)val;  break;
				case "size":		Size = (int)val;  break;
				case "private":		Private = (bool)val;  break;
				case "uploadpending":UploadPending = (bool)val;  break;
				case "local":		Local = (bool)val;  break;
				case "isurl":		IsUrl = (bool)val;  break;
				case "isweb":		IsWeb = (bool)val;  break;
				case "isftp":		IsFTP = (bool)val;  break;
				case "date":		Date = (DateTime)val;  break;
				case "modified":	Modified = (DateTime)val;  break;
				case "islink":		IsLink = (System.Boolean)val;  break;
				case "notify":		IsNotify = (bool)val;  break;
				case "who":			Who = (string)val;  break;
			}
		}

		/// <summary>
		/// Describes each key's storage type. Keys not listed here fall through to the base class
		/// instead of returning null as GetVal does.
		/// </summary>
		public override FieldInfo GetFieldInfo(string name) {
			switch(name) {
				case "docid":		return new FieldInfo(FieldInfo.FieldDataType.GUID,		"docid");
				case "userid":		return new FieldInfo(FieldInfo.FieldDataType.GUID,		"userid");
				case "path":		return new FieldInfo(FieldInfo.FieldDataType.String,	"path");
				case "filename":	return new FieldInfo(FieldInfo.FieldDataType.String, 	"filename");
				case "title":		return new FieldInfo(FieldInfo.FieldDataType.String,	"title");
				case "description":	return new FieldInfo(FieldInfo.FieldDataType.String,	"description");
				case "doc":			return new FieldInfo(FieldInfo.FieldDataType.ByteArray, "doc");
				case "thumbnail":	return new FieldInfo(FieldInfo.FieldDataType.ByteArray, "thumbnail");
				case "compressed":	return new FieldInfo(FieldInfo.FieldDataType.Bool, 		"compressed");
				case "master":		return new FieldInfo(FieldInfo.FieldDataType.Bool,		"master");
				case "version":		return new FieldInfo(FieldInfo.FieldDataType.Int,		"version");
				case "size":		return new FieldInfo(FieldInfo.FieldDataType.Int,		"size");
				case "private":		return new FieldInfo(FieldInfo.FieldDataType.Bool,		"private");
				case "uploadpending":return new FieldInfo(FieldInfo.FieldDataType.Bool,		"uploadpending");
				case "local":		return new FieldInfo(FieldInfo.FieldDataType.Bool,		"local");
				case "isurl":		return new FieldInfo(FieldInfo.FieldDataType.Bool, 		"isurl");
				case "isweb":		return new FieldInfo(FieldInfo.FieldDataType.Bool,		"isweb");
				case "isftp":		return new FieldInfo(FieldInfo.FieldDataType.Bool,		"isftp");
				case "date":		return new FieldInfo(FieldInfo.FieldDataType.Date,		"date");
				case "modified":	return new FieldInfo(FieldInfo.FieldDataType.Date,		"modified");
				case "islink":		return new FieldInfo(FieldInfo.FieldDataType.Bool,		"islink");
				case "notify":		return new FieldInfo(FieldInfo.FieldDataType.Bool,		"notify");
				case "who":			return new FieldInfo(FieldInfo.FieldDataType.String,	"who");

				default: return base.GetFieldInfo (name);
			}
		}

		/// <summary>
		/// Builds a fresh list on every call, in a fixed order, so callers may modify it. It names
		/// the same 23 keys as GetVal, SetVal and GetFieldInfo, so a new field must be added in all
		/// four places.
		/// </summary>
		public override ArrayList GetFields() {
			ArrayList list = new ArrayList();
			list.Add("docid"); 
			list.Add("userid");
			list.Add("path"); 
			list.Add("filename");
			list.Add("title");
			list.Add("description");
			list.Add("doc");
			list.Add("thumbnail");
			list.Add("compressed");
			list.Add("master");
			list.Add("version");
			list.Add("size");
			list.Add("private");
			list.Add("uploadpending");
			list.Add("local");
			list.Add("isurl");
			list.Add("isweb");
			list.Add("isftp");
			list.Add("date");
			list.Add("modified");
			list.Add("islink");
			list.Add("notify");
			list.Add("who");

			return list;
		}

		public override void Load(Guid guid) {
			try {
				// Clearing changed after the load leaves no field marked as modified once the
				// stored values are in place.
				MproAppEx.Database.LoadItem(this, guid);
				changed.Clear();
			} catch(Exception ex) {
				throw ex;
			}
		}


		public override void Create() {
			// Passes Guid.Empty as the id argument. When auditing is enabled, only the userid,
			// date and version field descriptions are sent to AuditList.
			MproAppEx.Database.InsertItem(this, Guid.Empty);
			
			if( MproAppEx.EnableAudit ) {
				ArrayList list = new ArrayList();
				list.Add(GetFieldInfo("userid"));
				list.Add(GetFieldInfo("date"));
				list.Add(GetFieldInfo("version"));
			
				MproAppEx.Database.AuditList(list, this);
			} 
		}


		public override void Create(Guid guid) {
			// Inserts under the given id only when Exists reports it absent. Otherwise this
			// object's values are replaced by the stored record through Load, and unlike Create()
			// this path writes no audit entries.
			if(!Exists(guid)) {
				MproAppEx.Database.InsertItem(this, guid);
			} else{
				Load(guid);
			}
		}


		/// <summary>
		/// For Mpro 7 databases, ordinary documents are written with a 1-byte placeholder and
		/// Local cleared. The real bytes are then restored in memory only.
		/// </summary>
		public override void Update() {
			// Stays null unless the content is swapped out below, so it also signals whether
			// restoring the bytes and clearing changed are needed after the write.
			byte[] docBytes = null;

			// for Mpro 7 databases, the document content is not stored (unless it is a link or url).
			if( MproAppEx.Database.UseMpro7Net && IsLink == false && IsUrl == false) {
				// Order matters: the real bytes are saved before Document is overwritten with a
				// one-element array. Both assignments go through setters, so they are recorded as
				// changes before UpdateItem runs.
				Local = false;
				docBytes = Document;
				Document = new byte[1];
			}

			MproAppEx.Database.UpdateItem(this);

			// Putting the saved bytes back calls AddChanged again, so changed is cleared to keep
			// the restored content from looking like a pending edit. In the other case changed is
			// left as UpdateItem leaves it.
			if( docBytes != null ) {
				Document = docBytes;
				changed.Clear();
			}
		}


		public Guid DocId {
			get {
				// Returns Guid.Empty when dr is null. The direct casts in these getters require
				// the column to hold a value of that type, so a DBNull there throws
				// InvalidCastException.
				if( dr == null) { return Guid.Empty; }
				else return (Guid) dr["docid"];
			}

			set {	dr["docid"] = value;	AddChanged(FieldInfo.FieldDataType.GUID, "docid");	}
		}

		public Guid UserId {
			get {
				// When dr is null this defaults to the logged-in user from the app object, not to
				// Guid.Empty.
				if( dr == null) { return MproAppEx.LoginUser; }
				else return (Guid) dr["userid"];
			}

			set {	dr["userid"] = value;	AddChanged(FieldInfo.FieldDataType.GUID, "userid");	}
		}


		public string Path {
			get {
				if( dr == null) { return ""; }
				else return (string) dr["path"];
			}

			set {	dr["path"] = value;	AddChanged(FieldInfo.FieldDataType.String, "path");	}
		}


		public string FileName {
			get {
				if( dr == null) { return ""; }
				else return (string) dr["filename"];
			}

			set {	dr["filename"] = value;	AddChanged(FieldInfo.FieldDataType.String, "filename");	}
		}


		public string Title {
			get {
				if( dr == null) { return ""; }
				else return (string) dr["title"];
			}

			set {	dr["title"] = value;	AddChanged(FieldInfo.FieldDataType.String, "title");	}
		}


		public string Description {
			get {
				if( dr == null) { return "";}
				else return (string) dr["description"];
			}

			set {	dr["description"] = value;	AddChanged(FieldInfo.FieldDataType.String, "description");	}
		}


		public byte[] Document {
			get {
				// With dr null a one-element array is returned, the same length as the placeholder
				// Update writes for Mpro 7 databases.
				if( dr == null) { return new byte[1];}
				else return (byte[]) dr["doc"];
			}

			set {	dr["doc"] = value;	AddChanged(FieldInfo.FieldDataType.ByteArray, "doc");	}
		}


		public byte[] Thumbnail {
			get {
				// Unlike the other getters, this also handles a DBNull column. It substitutes the
				// embedded NoPreview.png image, read fresh from the resource stream on each
				// access.
				if( dr == null  || dr["thumbnail"] == DBNull.Value) {
					// return default "no preview" image. 
					using (Stream s = MproAppEx.GetResourceStream("NoPreview.png"))
					{
						s.Position = 0;
						byte[] bytes = new byte[s.Length];
						s.Read(bytes, 0, Convert.ToInt32(s.Length));

						return bytes;
					}
				}
				else return (byte[]) dr["thumbnail"];
			}

			set {	dr["thumbnail"] = value;	AddChanged(FieldInfo.FieldDataType.ByteArray, "thumbnail");	}
		}


		public bool Compressed {
			get {
				if( dr == null) { return false; }
				else return (bool) dr["compressed"];
			}

			set {	dr["compressed"] = value;	AddChanged(FieldInfo.FieldDataType.Bool, "compressed");	}
		}


		public bool Master {
			get {
				// Master defaults to true when dr is null, while the other bool properties default
				// to false.
				if( dr == null) { return true;}
				else return (bool) dr["master"];
			}

			set {	dr["master"] = value;	AddChanged(FieldInfo.FieldDataType.Bool, "master");	}
		}


		public bool Private {
			get {
				if( dr == null) { return false;}
				else return (bool) dr["private"];
			}

			set {	dr["private"] = value;	AddChanged(FieldInfo.FieldDataType.Bool, "private");	}
		}

		public bool UploadPending
		{
			get {
				if(dr == null) {return false;}
				else return (bool) dr["uploadpending"];
			}

			set {	dr["uploadpending"] = value;	AddChanged(FieldInfo.FieldDataType.Bool, "uploadpending");	}
		}

		public bool Local
		{
			get {
				// Update forces this to false for Mpro 7 databases when the document is neither a
				// link nor a URL.
				if(dr == null) {return false;}
				else return (bool) dr["local"];
			}

			set {	dr["local"] = value;	AddChanged(FieldInfo.FieldDataType.Bool, "local");	}
		}


		public bool IsUrl {
			get {
				if( dr == null) { return false;}
				else return (bool) dr["isurl"];
			}

			set {	dr["isurl"] = value;	AddChanged(FieldInfo.FieldDataType.Bool, "isurl");	}
		}


		public bool IsWeb {
			get {
				if( dr == null) { return false;}
				else return ((bool) dr["isweb"]);
			}

			set {	dr["isweb"] = value;	AddChanged(FieldInfo.FieldDataType.Bool, "isweb");	}
		}


		public bool IsFTP {
			get {
				if( dr == null) { return false;}
				else return (bool) dr["isftp"];
			}

			set {	dr["isftp"] = value;	AddChanged(FieldInfo.FieldDataType.Bool, "isftp");	}
		}


		public int Version {
			get {
				// A record with a null dr reports version 1, not 0.
				if( dr == null) { return 1;}
				else return (int) dr["version"];
			}

			set {	dr["version"] = value;	AddChanged(FieldInfo.FieldDataType.Int, "version");	}
		}


		public int Size {
			get {
				if( dr == null) { return 0;}
				else return (int) dr["size"];
			}

			set {	dr["size"] = value;	AddChanged(FieldInfo.FieldDataType.Int, "size");	}
		}


		public DateTime Date {
			get {
				// Stored values are converted to local time on read. With dr null the default is
				// DateTime.UtcNow, which is not passed through ToLocalTime.
				if( dr == null) { return DateTime.UtcNow;}
				else return MproAppEx_.ToLocalTime((DateTime) dr["date"]);
			}

			// Stores the value as converted by ToUniversalTime, the counterpart of the ToLocalTime
			// call in the getter.
			set {	dr["date"] = MproAppEx_.ToUniversalTime(value);	AddChanged(FieldInfo.FieldDataType.Date, "date");	}
		}

		public DateTime Modified {
			get {
				// Uses the same time handling as Date: UtcNow when dr is null, otherwise the
				// stored value through ToLocalTime.
				if( dr == null) { return DateTime.UtcNow; }
				else return MproAppEx_.ToLocalTime((DateTime) dr["modified"]);
			}

			set {	dr["modified"] = MproAppEx_.ToUniversalTime(value);	AddChanged(FieldInfo.FieldDataType.Date, "modified");	}
		}


		public bool IsLink {
			get {
				// Together with IsUrl, this decides in Update whether the document content is kept
				// for Mpro 7 databases.
				if(dr == null) {return false;}
				else return ((bool) dr["islink"]);
			}

			set {	dr["islink"] = value;	AddChanged(FieldInfo.FieldDataType.Bool, "islink");	}
		}


		public bool IsNotify {
			get {
				if( dr == null) { return false;}
				else return (bool) dr["notify"];
			}

			set {	dr["notify"] = value;	AddChanged(FieldInfo.FieldDataType.Bool, "notify");	}
		}


		public string Who {
			get {
				// Defaults to an empty string when dr is null, like the other text fields.
				if( dr == null) { return "";}
				else return (string) dr["who"];
			}

			set {	dr["who"] = value;	AddChanged(FieldInfo.FieldDataType.String, "who");	}
		}
	}
}
