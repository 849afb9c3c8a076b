using System;
using System.Data;
using System.Data.SqlClient;

namespace TelvoNia
{
	/// <summary>
	/// Wraps one audit row held in Dr. Most properties read or write that row directly, so Dr must
	/// be set before they are used.
	/// </summary>
	public class MproAudit
	{
        public MproAudit()
        {
        }

        /// <summary>
        /// The insert happens inside the constructor, in the caller's transaction, so building an
        /// instance writes the audit.
        /// </summary>
        public MproAudit(MproDataType dType, Guid recordId, Guid userId, string col, MproAuditEntryType type, string data, 
                            SqlTransaction trans, TelvoNia db)
        {
             // when we are running client side we can send our sync id
            // with any changes we are going to make
            // this is used when filtering audits and who we sync with
            Guid syncId = db.MproAppEx.ActiveSync;

            // database is assigned before InsertAudit runs, so the instance is fully wired when it
            // is passed to InsertAudit.
            database = db;
            db.InsertAudit(this, dType, recordId, userId, syncId, col, type, data, trans);
        }

        public MproAudit(MproDataType dType, Guid recordId, string col, MproAuditEntryType type, string data,
                            SqlTransaction trans, TelvoNia db)
        {
             database = db;

            // uses the LoginUser as the creator of the audit - used for permissions
            Guid userId = db.MproAppEx.LoginUser;

            // when we are running client side we can send our sync id
            // with any changes we are going to make
            // this is used when filtering audits and who we sync with
            Guid syncId = db.MproAppEx.ActiveSync;

            db.InsertAudit(this, dType, recordId, userId, syncId, col, type, data, trans);
        }

        public void Create()
        {
            database.InsertAudit(this);
        }

        public void Update()
        {
            database.UpdateAudit(this);
        }

        private MproDataType dataType;
        public MproDataType DataType
        {
            get{return dataType;}
            set{dataType = value;}
        }

        private System.Data.DataRow dr;
        public System.Data.DataRow Dr
        {
            get{return dr;}
            set{dr=value;}
        }
        public int Id
        {
            get{return (int)dr["id"];}
        }
        public long Ticks
        {
            set{dr["ticks"] = value;}
        }
        public DateTime Synced
        {
            set{dr["synced"] = value;}
        }

        public Guid RecordId
        {
            get{return (Guid)dr["recordid"];}
            set{dr["recordid"] = value;}
        }
        public Guid UserId
        {
            get{return (Guid)dr["userid"];}
            set{dr["userid"] = value;}
        }
        public Guid SourceId
        {
            get{return (Guid)dr["sourceid"];}
            set{dr["sourceid"] = value;}
        }

        public string Column
        {
            get{return (string)dr["col"];}
            set{dr["col"] = value;}
        }
        public MproAuditEntryType Type
        {
            // The type is stored as the enum's name. A stored name that is not a member makes
            // Enum.Parse throw.
            get{return (MproAuditEntryType)Enum.Parse(typeof(MproAuditEntryType), (string)dr["type"]);}
            set{dr["type"] = value.ToString();}
        }

        private TelvoNia database;



        public string Data
        {
            get
            {
                // A database null reads as "" here, but as null in BData below.
                if (dr["data"] == DBNull.Value) return "";
                else return (string)dr["data"];
            }
            set{dr["data"] = value;}
        }

        public byte[] BData
        {
            get
            {
                if (dr["bdata"] == DBNull.Value) return null;
                else return (byte[])dr["bdata"];
            }
            set{dr["bdata"] = value;}
        }
	}
}
