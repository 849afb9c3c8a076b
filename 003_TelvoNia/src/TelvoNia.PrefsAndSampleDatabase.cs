/*
 * Sets up and reads the program's data source, which is either a remote web service or a SQL
 * Server instance, as chosen by LoadPrefs. LoadPrefs reads the XML preference files and sets the
 * flags, server name, file paths and login that the rest of the code reads. OpenDirectory then
 * uses those settings to make sure a directory database exists on the server, and on first run it
 * builds both the directory and a sample database from backup files. The cache loaders fetch
 * well-known GUIDs and shared tables from whichever source is active. DataFromString and
 * DataToString convert field values to and from a fixed text form, and GoalBehindCheck and
 * RefreshVisibilityIndex rewrite goal rows in place.
 */
using System;
using System.Threading;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net;
using System.Reflection;
using System.Configuration;
using TelvoNia.Mpro7Net;

namespace TelvoNia
{
    public partial class TelvoNia
    {
        /// <summary>
        /// Fills the shared caches through GetMpro7NetDataSet whatever useMpro7Net holds. User and
        /// meeting rows are indexed in allUsers by their guid column, and empty clones of the user
        /// and view tables are kept as templates with the same columns.
        /// </summary>
        private void LoadMpro7NetCacheItems()
        {
            string fn = "GetAllUsersAndMeetings";
            // The two flags are passed as text, "True" and "False", produced by bool.ToString.
            DataSet ds = GetMpro7NetDataSet(fn, "incSystem", true.ToString(), "useAccess", false.ToString());
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // The cast requires the guid column to hold a Guid value; a string column would
                // throw here.
                allUsers[(Guid)dr["guid"]] = dr;
            }
            // Clone copies only the table's schema and constraints, not its rows, so the template
            // starts empty.
            userTableTemplate = ds.Tables[0].Clone();
            allUsersDataSet = ds;

            ds = GetMpro7NetDataSet("GetAllViews");
            viewTableTemplate = ds.Tables[0].Clone();
            allViewsDataSet = ds;
            // goalTitles keeps the whole DataSet, so callers index its first table themselves.
            goalTitles = GetMpro7NetDataSet("GetAllGoalTitles");
        }
        /// <summary>
        /// Reads guid and title of every non-deleted goal straight from SQL. The 600-second timeout
        /// is ten minutes, and Fill opens sqlcon itself if it is closed and closes it again
        /// afterwards.
        /// </summary>
        public System.Data.DataSet GetAllGoalTitles()
        {
            DataSet ds = new DataSet();
            string sqlAll = "select guid,title from MproGoals where deleted=0"; ;
            using (SqlDataAdapter da = new SqlDataAdapter(sqlAll, sqlcon))
            {
                da.SelectCommand.CommandTimeout = 600;
                da.Fill(ds);
            }
            return ds;
        }
        /// <summary>
        /// Picks the source by useMpro7Net; only the SQL path orders the views by their idx column.
        /// </summary>
        public System.Data.DataSet GetAllViews()
        {
            System.Data.DataSet ds = new DataSet();
            if (useMpro7Net)
            {
                ds = GetMpro7NetDataSet("GetAllViews");
            }
            else
            {
                string sqlAll = "select * from MproViews where deleted=0 order by idx;";
                using (SqlDataAdapter da = new SqlDataAdapter(sqlAll, sqlcon))
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
                }
            }
            return ds;
        }
        /// <summary>
        /// Joins the six cached guids in a fixed order, each followed by a comma. LoadCacheGuids
        /// reads a string of this shape by position 0 to 5, so the two orders must stay in step.
        /// </summary>
        public string GetCacheGuids()
        {
            return nullStatus.ToString()
                + "," + nullRisk.ToString()
                + "," + systemAllUser.ToString()
                + "," + systemAllMeeting.ToString()
                + "," + systemAllGroup.ToString()
                + "," + systemDRGroup.ToString() + ",";
        }
        /// <summary>
        /// In service mode one call returns all six guids as one string. In SQL mode LoadCacheGuid
        /// runs a separate query per key, and any key it cannot resolve becomes Guid.Empty.
        /// </summary>
        private void LoadCacheGuids()
        {
            if (useMpro7Net)
            {
                string cacheGuids = (string)GetMpro7NetObject("GetCacheGuids");
                // The trailing comma gives a seventh, empty element after Split, which is never
                // read. A string with fewer than six elements throws IndexOutOfRangeException on
                // the reads below.
                string[] guids = cacheGuids.Split(',');
                nullStatus = new Guid(guids[0]);
                nullRisk = new Guid(guids[1]);
                systemAllUser = new Guid(guids[2]);
                systemAllMeeting = new Guid(guids[3]);
                systemAllGroup = new Guid(guids[4]);
                systemDRGroup = new Guid(guids[5]);
            }
            else
            {
                nullStatus = LoadCacheGuid("nullStatus");
                nullRisk = LoadCacheGuid("nullRisk");
                systemAllUser = LoadCacheGuid("systemAllUser");
                systemAllMeeting = LoadCacheGuid("systemAllMeeting");
                systemAllGroup = LoadCacheGuid("systemAllGroup");
                systemDRGroup = LoadCacheGuid("systemDRGroup");
            }
        }
        /// <summary>
        /// Plain substring test against the guid's default lowercase, hyphenated text. It matches
        /// the visibility lists built by RefreshVisibilityIndex, which store guids in lowercase.
        /// </summary>
        public bool ContainsSystemAllUser(string w)
        {
            return w.Contains(systemAllUser.ToString());
        }
        /// <summary>
        /// Resolves one named cache guid and returns Guid.Empty when the key is unknown, the query
        /// fails or no row matches. In service mode the key is forwarded unchanged under the
        /// argument name "p".
        /// </summary>
        public Guid LoadCacheGuid(string p)
        {
            Guid gui = Guid.Empty;
            if (useMpro7Net)
            {
                gui = (Guid)GetMpro7NetObject("LoadCacheGuid", "p", p);
            }
            else
            {
                Guid lst = Guid.Empty;
                string sqlAll = "";
                // status and risks are supposed to have a guid for the homeless status and risk that is real
                //      no need for a null here.
                switch (p)
                {
                    case "nullStatus":
                        // top 1 with order by idx asc picks the lowest-indexed choice in the list.
                        sqlAll = "select top 1 guid from MproChoices where list=@lst order by idx asc";
                        lst = this.GetListGuid(30);//hardcoded to correct values for fields
                        break;
                    case "nullRisk":
                        sqlAll = "select top 1 guid from MproChoices where list=@lst order by idx asc";
                        lst = this.GetListGuid(40);//which are 30 and 40
                        break;
                    case "systemAllUser":
                        // The pattern has no wildcard characters, so like matches the literal name
                        // only.
                        sqlAll = "select top 1 guid from MproResources where system=1 and meeting=0 and initials like '-All-'";
                        break;
                    case "systemAllMeeting":
                        sqlAll = "select top 1 guid from MproResources where system=1 and meeting=1 and initials like '-All-'";
                        break;
                    case "systemAllGroup":
                        sqlAll = "select top 1 guid from MproGroups where system=1 and name like '-All-'";
                        break;
                    case "systemDRGroup":
                        sqlAll = "select top 1 guid from MproGroups where system=1 and name like '-Direct Reports-'";
                        break;
                    // An unknown key leaves sqlAll empty; ExecuteScalar then throws for the
                    // missing command text, the catch below swallows it, and Guid.Empty is
                    // returned.
                    default:
                        break;
                }
                using (SqlCommand cm = new SqlCommand(sqlAll, sqlcon))
                {
                    // Only the two list queries use @lst, so the parameter is added only when a
                    // list guid was looked up.
                    if (lst != Guid.Empty) cm.Parameters.AddWithValue("@lst", lst);
                    Object o = null;
                    try
                    {
                        o = cm.ExecuteScalar();
                    }
                    catch { }
                    // ExecuteScalar gives null when no row matches and DBNull when the guid column
                    // itself is null; both leave Guid.Empty.
                    if (o != null && o != DBNull.Value)
                    {
                        gui = (Guid)o;
                    }
                }
            }
            return gui;
        }
        /// <summary>
        /// Reads the server's SQLDataRoot value from the local machine registry and appends a Data
        /// folder with a trailing backslash, for example "X:\\Root" becomes "X:\\Root\\Data\\". The
        /// trailing separator matters because callers append file names directly. Any failure,
        /// including a missing key, returns "".
        /// </summary>
        public string GetSQLDataRoot()
        {
            string s = "";

            try
            {
                string sqlRootPath = "SOFTWARE\\Microsoft\\Microsoft SQL Server\\MSSQL.1\\Setup";
                // OpenRemoteBaseKey with an empty machine name opens the local machine's hive.
                using (RegistryKey localMachineHive = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, ""))
                using (RegistryKey sqlRootKey = localMachineHive.OpenSubKey(sqlRootPath))
                {
                    // If the value is absent, GetValue returns null and the result is just
                    // "\\Data\\"; a missing key makes sqlRootKey null and the call throws into the
                    // catch.
                    s = (string)sqlRootKey.GetValue("SQLDataRoot") + "\\Data\\";
                }
            }
            catch { }

            return s;
        }

        /// <summary>
        /// Parses the text form that DataToString writes back into a typed value chosen by
        /// fi.FieldType. An unknown type returns null, and a failed parse shows two errors and also
        /// returns null.
        /// </summary>
        public object DataFromString(FieldInfo fi, string s)
        {
            object d = null;
            try
            {
                switch (fi.FieldType)
                {
                    case FieldInfo.FieldDataType.Date:
                        // Requires exactly 14 digits in year-to-second order; anything else throws
                        // into the outer catch.
                        d = DateTime.ParseExact(s, "yyyyMMddHHmmss", null);
                        break;
                    case FieldInfo.FieldDataType.Decimal:
                        // Convert.ToDecimal uses the current culture, as decimal.ToString does in
                        // DataToString, so the round trip holds on one machine's settings.
                        d = Convert.ToDecimal(s);
                        break;
                    case FieldInfo.FieldDataType.GUID:
                        d = new Guid(s);
                        break;
                    case FieldInfo.FieldDataType.Int:
                        d = Convert.ToInt32(s);
                        break;
                    case FieldInfo.FieldDataType.Long:
                        d = Convert.ToInt64(s);
                        break;
                    case FieldInfo.FieldDataType.String:
                        d = s;
                        break;
                    case FieldInfo.FieldDataType.Bool:
                        // some v3 prefs data  int to bool
                        // trap this case
                        // in 3.9.72 we use the additional test to trap and pass the xml values to sql bit on update preferences
                        try
                        {
                            // Convert.ToBoolean accepts "True" and "False" in any case but throws
                            // on "1". The fallback maps any integer text, so "0" gives false and
                            // "1" or "2" give true; text that is neither throws to the outer
                            // catch.
                            d = Convert.ToBoolean(s);
                        }
                        catch
                        {
                            int x = Convert.ToInt32(s);
                            d = (x == 0 ? false : true);
                        }
                        break;
                    case FieldInfo.FieldDataType.ByteArray:
                        // Standard Base64, so it must agree with MproAppEx.base64Encode used by
                        // DataToString.
                        d = Convert.FromBase64String(s);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                MproAppEx.ShowError("Data conversion error " + fi.FieldName + "  " + s);
                MproAppEx.ShowError(e);
            }
            return d;
        }
        /// <summary>
        /// The column lookup sits outside the try, so a missing column in dr throws to the caller
        /// instead of being shown.
        /// </summary>
        public string DataToString(FieldInfo fi, DataRow dr)
        {
            string s = "";
            object o = dr[fi.FieldName];
            try
            {
                s = DataToString(fi, o);
            }
            catch (Exception e)
            {
                MproAppEx.ShowError(e);
            }
            return s;
        }
        /// <summary>
        /// Inverse of DataFromString. Null and DBNull become a per-type default that DataFromString
        /// can parse back, and the casts are exact unboxing: a boxed int under a Long field throws
        /// InvalidCastException, is shown, and returns "".
        /// </summary>
        public string DataToString(FieldInfo fi, object o)
        {
            string s = "";
            try
            {
                switch (fi.FieldType)
                {

                    case FieldInfo.FieldDataType.Date:
                        if (o == null || o == DBNull.Value)
                        {
                            // A fixed placeholder in the same 14-digit layout, so it still parses
                            // as a DateTime on the way back in.
                            s = "18990101010101";
                        }
                        else
                        {
                            s = ((DateTime)o).ToString("yyyyMMddHHmmss");
                        }
                        break;
                    case FieldInfo.FieldDataType.Decimal:
                        if (o == null || o == DBNull.Value)
                        {
                            s = "0";
                        }
                        else
                        {
                            s = ((decimal)o).ToString();
                        }
                        break;
                    case FieldInfo.FieldDataType.Bool:
                        if (o == null || o == DBNull.Value)
                        {
                            s = "False";
                        }
                        else
                        {
                            s = ((bool)o).ToString();
                        }
                        break;
                    case FieldInfo.FieldDataType.GUID:
                        if (o == null || o == DBNull.Value)
                        {
                            Guid gui = Guid.Empty;
                            // A missing guid is written as the text of Guid.Empty, which
                            // DataFromString turns back into Guid.Empty.
                            s = gui.ToString();
                        }
                        else
                        {
                            s = ((Guid)o).ToString();
                        }
                        break;
                    case FieldInfo.FieldDataType.Int:
                        if (o == null || o == DBNull.Value)
                        {
                            s = "0";
                        }
                        else
                        {
                            s = ((int)o).ToString();
                        }
                        break;
                    case FieldInfo.FieldDataType.Long:
                        if (o == null || o == DBNull.Value)
                        {
                            s = "0";
                        }
                        else
                        {
                            s = ((long)o).ToString();
                        }
                        break;
                    case FieldInfo.FieldDataType.String:
                        if (o == null || o == DBNull.Value)
                        {
                            s = "";
                        }
                        else
                        {
                            s = (string)o;
                        }
                        break;
                    case FieldInfo.FieldDataType.ByteArray:
                        if (o == null || o == DBNull.Value)
                        {
                            s = "";
                        }
                        else
                        {
                            s = MproAppEx.base64Encode((byte[])o);
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                MproAppEx.ShowError(e);
            }
            return s;
        }
        public Guid SystemAllUser { get { return systemAllUser; } }
        public Guid SystemAllGroup { get { return systemAllGroup; } }

        /// <summary>
        /// Builds the connection string by plain concatenation, for example server ".\\SQLEXPRESS"
        /// with db "master" under Windows authentication gives
        /// "server=.\\SQLEXPRESS;database=master;Integrated Security=SSPI;".
        /// </summary>
        string GetConnectionString(string db)
        {
            string c = "";
            if (useTrustedConnection)
            {
                c = "server=" + sqlServer + ";database=" + db + ";Integrated Security=SSPI;";
            }
            else
            {
                c = "server=" + sqlServer + ";database=" + db + ";uid=" + sqlLogin + ";pwd=" + sqlPass + ";";
            }
            return c;
        }

        /// <summary>
        /// Connects to master to check whether the directory database exists and creates it if it
        /// doesn't. It then adds the remote column to its Databases table if that column is
        /// missing, builds the sample database right after a fresh creation, and finally loads the
        /// Databases table into dsDir as "dir" and sets connectionOK. Any exception stores its
        /// message in lastError and leaves connectionOK as it was. CreateSampleDatabase calls back
        /// into this method; by then the directory exists, so the nested call does not create
        /// another sample.
        /// </summary>
        void OpenDirectory()
        {
            bool justCreated = false;
            try
            {
                string connstring = GetConnectionString("master");
                string sqlAll = "";
                using (SqlConnection cn = new SqlConnection(connstring))
                {
                    cn.Open();
                    sqlAll = "SELECT count(name) FROM master.dbo.sysdatabases WHERE name = 'MproDirectory'";
                    bool directorExists = false;
                    using (SqlCommand cm = new SqlCommand(sqlAll, cn))
                    {
                        object o = null;
                        try
                        {
                            o = cm.ExecuteScalar();
                        }
                        catch (Exception e)
                        {
                            MproAppEx.ShowError(e);
                        }
                        // sysdatabases holds one row per database name, so the count is 1 when the
                        // directory exists and 0 otherwise.
                        if ((int)o == 1)
                        {
                            directorExists = true;
                        }
                    }
                    if (!directorExists)
                    {
                        // Runs on the open master connection, since the directory database cannot
                        // be used before it exists.
                        CreateDirectory(cn);
                        justCreated = true;
                    }
                    cn.Close();
                }

                // Col_length gives null for a missing column; Coalesce turns that into 0, and the
                // int literal makes the result type int so the unboxing cast below succeeds.
                sqlAll = "Select Coalesce(Col_length('Databases','remote'),0)";
                using (SqlCommand cm = new SqlCommand(sqlAll, dircon))
                {
                    // dircon is already open when this method is re-entered from
                    // CreateSampleDatabase, so it is opened only when closed; it is closed again
                    // after the check either way.
                    if (dircon.State != ConnectionState.Open)
                    {
                        dircon.Open();
                    }
                    int len = (int)cm.ExecuteScalar();
                    if (len == 0)
                    {
                        sqlAll = "alter table Databases add remote bit NULL";
                        cm.CommandText = sqlAll;
                        cm.ExecuteNonQuery();
                    }
                    dircon.Close();
                }

                // Comes after the column check so the directory schema is complete before the
                // sample registers itself and re-enters this method.
                if (justCreated)
                {
                    CreateSampleDatabase();
                }

                dsDir = new DataSet();
                using (SqlDataAdapter da = new SqlDataAdapter("select * from databases", dircon))
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(dsDir, "dir");
                }
                connectionOK = true;
            }
            catch (Exception e)
            {
                // Errors end the method quietly; callers read lastError and connectionOK to learn
                // the outcome.
                lastError = e.Message;
            }
        }
        /// <summary>
        /// Creates a uniquely named database, restores sample.bak over it, and, with a SQL login,
        /// makes that login its owner. It then registers the database in the directory under the
        /// same guid, reloads the directory and imports reports into it. A failed create or restore
        /// shows the error, closes dircon and stops before registration.
        /// </summary>
        private void CreateSampleDatabase()
        {
            string nam = "Sample";
            string des = "ManagePro Sample Database";
            string own = sqlLogin;
            string dbp = sqlPass;
            Guid pGuid = Guid.NewGuid();
            // Keeps the first eight hex digits of a new guid, for example "3f2a9c1e-..." gives
            // "3f2a9c1e" and c becomes "Sample3f2a9c1e".
            string p = pGuid.ToString().Replace("-", "").Substring(0, 8);
            // Spaces and single quotes are stripped so the name can sit unquoted in the SQL text;
            // "Sample" contains neither, so it passes through unchanged.
            string c = (nam.Replace(" ", "") + p).Replace("'", ""); // a database called c
            // File names are appended directly to sqlDataPath, for example sqlDataPath +
            // "Sample3f2a9c1e_data.mdf", so the path must end with a separator.
            string sqlAll =
                "create database " + c + " on ( name=" + c
                + "_Data, filename='" + sqlDataPath + c
                + "_data.mdf' ) log on ( name=" + c
                + "_log, filename='" + sqlDataPath + c + "_log.ldf')";
            // dircon stays open from here through the restore, the owner change and the
            // registration transaction, and each early return closes it.
            dircon.Open();
            using (SqlCommand cm = new SqlCommand(sqlAll, dircon))
            {
                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    MproAppEx.ShowError(e);
                    dircon.Close();
                    return;
                }
            }
            // with replace lets the restore overwrite the empty database just created, and the
            // move clauses place the backup's logical files at the same paths.
            sqlAll =
                "RESTORE DATABASE " + c
                + " from disk='"
                + sqlBackupPath
                + "sample.bak"
                + "' with replace, move 'Mpro7Template' to '"
                + sqlDataPath + c
                + "_data.mdf', move 'Mpro7Template_Log' to '"
                + sqlDataPath + c
                + "_log.ldf'";
            using (SqlCommand cm = new SqlCommand(sqlAll, dircon))
            {
                try
                {
                    // A CommandTimeout of 0 makes SqlCommand wait without limit, because a restore
                    // can run far longer than the 30-second default.
                    cm.CommandTimeout = 0; // no time limit
                    cm.ExecuteNonQuery();
                    // Under Windows authentication there is no SQL login to assign, so the owner
                    // step is skipped.
                    if (!useTrustedConnection)
                    {
                        string curdb = dircon.Database;
                        // sp_changedbowner acts on the connection's current database, so the
                        // connection is switched to the new database and back. A failure there is
                        // shown but does not abort the rest.
                        dircon.ChangeDatabase(c);
                        sqlAll = "EXEC sp_changedbowner @login";
                        cm.CommandText = sqlAll;
                        cm.Parameters.AddWithValue("@login", sqlLogin);
                        try
                        {
                            cm.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            MproAppEx.ShowError(e);
                        }
                        dircon.ChangeDatabase(curdb);
                    }
                }
                catch (Exception e)
                {
                    MproAppEx.ShowError(e);
                    dircon.Close();
                    return;
                }
            }
            // The directory row reuses pGuid, whose first eight hex digits also appear in dbname,
            // so the row and the database name can be matched.
            sqlAll =
                "insert into Databases (guid,name,description,dbo,dbopass,dbname,server)"
                + " values (@guid,@nam,@des,@own,@dbp,@dbname,@server)";
    
            using (SqlTransaction trx = dircon.BeginTransaction())
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(sqlAll,dircon,trx))
                    {
                        cm.Parameters.AddWithValue("@guid", pGuid.ToString());
                        cm.Parameters.AddWithValue("@nam", nam);
                        cm.Parameters.AddWithValue("@des", des);
                        // AddWithValue cannot take a plain null, so missing login, password or
                        // server values are stored as DBNull.
                        cm.Parameters.AddWithValue("@own", (object)own ?? DBNull.Value);
                        cm.Parameters.AddWithValue("@dbp", (object)dbp ?? DBNull.Value);
                        cm.Parameters.AddWithValue("@dbname", c);
                        cm.Parameters.AddWithValue("@server", (object)sqlServer ?? DBNull.Value);
                        cm.ExecuteNonQuery();
                    }
                    trx.Commit();
                }
                catch (Exception e)
                {
                    try
                    {
                        trx.Rollback();
                    }
                    catch
                    {
                        // don't care
                    }
                    MproAppEx.ShowError(e);
                }
            }
            // Reloads dsDir so the new row is visible; the nested call finds the directory present
            // and skips creation.
            OpenDirectory();
            dircon.Close();
            MproAppEx.Database = this;
            // Errors from opening the new database or importing reports are swallowed, and
            // CloseDatabase runs either way.
            try
            {
                OpenDatabase(0);
                ImportReports();
            }
            catch { }
            finally
            {
                CloseDatabase();
            }
        }

        /// <summary>
        /// Imports every *.mproreport file in the Reports folder under the current directory. Files
        /// with no version attribute on the root are skipped, and files that fail to load or parse
        /// are ignored. Database events are off during the import and are restored afterwards. If
        /// GetFiles throws, the events flag is not changed.
        /// </summary>
        private void ImportReports()
        {
            // only v 4 and higher 
            string[] fps = System.IO.Directory.GetFiles(System.IO.Directory.GetCurrentDirectory() + "\\Reports", "*.mproreport");
            // The flag is saved before it is turned off so the caller's setting is restored
            // afterwards instead of being forced on.
            bool eventsEnabled = MproAppEx.EnableDatabaseEvents;
            MproAppEx.EnableDatabaseEvents = false;
            for (int i = 0; i < fps.Length; i++)
            {
                // Each listed path is trimmed and checked again before loading, so a file removed
                // since the listing is skipped.
                string p = fps[i].Trim();
                if (File.Exists(p))
                {
                    XmlDocument xr = new XmlDocument();
                    try
                    {
                        xr.Load(p);
                        // We have an intact and valid report make it a ReportEx and do so.
                        if (xr.DocumentElement.Attributes["version"] != null)
                        {
                            MproReport mr = new MproReport(MproAppEx);
                            mr.FromXml(xr);
                        }
                    }
                    catch { }//Not worried about bad reports right now.
                }
            }
            MproAppEx.EnableDatabaseEvents = eventsEnabled;
        }

        /// <summary>
        /// Creates the directory database on the caller's connection and restores the template
        /// backup over it. sqlDirTemplate is a full path to the backup file, while the sample build
        /// joins sqlBackupPath and a fixed file name. Failures are shown and the method returns
        /// normally, so OpenDirectory still treats the directory as just created.
        /// </summary>
        void CreateDirectory(SqlConnection sc)
        {
            string own = sqlLogin;
            string dbp = sqlPass;
            string c = "MproDirectory"; // a database called MproDirectory
            string sqlAll =
                "create database " + c + " on ( name=" + c
                + "_Data, filename='" + sqlDataPath + c
                + "_data.mdf' ) log on ( name=" + c
                + "_log, filename='" + sqlDataPath + c + "_log.ldf')";
            using (SqlCommand cm = new SqlCommand(sqlAll, sc))
            {
                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    MproAppEx.ShowError(e);
                    return;
                }
                // No CommandTimeout is set on this command, so the restore runs under SqlCommand's
                // default 30 seconds.
                sqlAll =
                    "RESTORE DATABASE " + c
                    + " from disk='"
                    + sqlDirTemplate
                    + "' with replace, move 'MproDirectory' to '"
                    + sqlDataPath + c
                    + "_data.mdf', move 'MproDirectory_Log' to '"
                    + sqlDataPath + c
                    + "_log.ldf'";
                cm.CommandText = sqlAll;
                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    MproAppEx.ShowError(e);
                    dircon.Close();
                    return;
                }
            }
        }
        public System.Data.DataSet CalcFields { get { return calcFields; } }
        /// <summary>
        /// In SQL mode, marks overdue goals as behind. It selects non-deleted goals that either
        /// have a manual status or are leaves with no child pointing at them, and that have a start
        /// date past now while still not started, or a due date past now while not started or on
        /// track. Dates must also be later than the fixed lower bound in the query. Each match gets
        /// goalBehindGuid as its status, with database events and auditing off for the duration.
        /// </summary>
        private void GoalBehindCheck()
        {
            if (useMpro7Net)
            {
            }
            else
            {
                // The is not null filter matters: not in against a subquery that returns any NULL
                // yields no rows at all.
                string sqlAll = "select * from MproGoals where deleted=0 and (statusmanual=1 or guid not in (select parent from MproGoals where parent is not null))"
                + " and ((start>'1/1/1901' and start<getutcdate() and status=@notstarted) or (due>'1/1/1901' and due<getutcdate() and ( status=@notstarted or status=@ontrack)))";
                // The events flag is captured before it changes so the finally block can restore
                // the caller's value.
                bool eventsEnabled = MproAppEx.EnableDatabaseEvents;
                try
                {
                    mproAppEx.EnableDatabaseEvents = false;
                    using (DataSet ds = new DataSet())
                    {
                        using (SqlDataAdapter sda = new SqlDataAdapter(sqlAll, sqlcon))
                        {
                            sda.SelectCommand.Parameters.AddWithValue("@notstarted", goalNotStartedGuid);
                            sda.SelectCommand.Parameters.AddWithValue("@ontrack", goalOnTrackGuid);
                            sda.SelectCommand.CommandTimeout = 600;
                            sda.Fill(ds);
                            if (ds.Tables.Count > 0)
                            {
                                try
                                {
                                    // Unlike the events flag, auditing is not saved first; the
                                    // finally block sets it to true afterwards whatever it was
                                    // before.
                                    MproAppEx.EnableAudit = false;
                                    foreach (DataRow dr in ds.Tables[0].Rows)
                                    {
                                        MproGoal mg = new MproGoal(MproAppEx);
                                        // Each row is wrapped in its own goal object and written
                                        // with its own Update call, so goals are saved one at a
                                        // time.
                                        mg.Dr = dr;
                                        mg.Status = goalBehindGuid;
                                        mg.Update();
                                    }
                                }
                                finally
                                {
                                    mproAppEx.EnableAudit = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MproAppEx.ShowError(e);
                }
                finally
                {
                    MproAppEx.EnableDatabaseEvents = eventsEnabled;
                }
            }
        }
        /// <summary>
        /// Reads Mpro7Smart.XML first. If that file exists and enables the service, it builds the
        /// web service client with its URL and optional proxy, and any error there switches back to
        /// SQL mode. When service mode is off, SQL settings come from sqlprefs.xml if it loads, or
        /// otherwise default to a local SQL Express instance with Windows authentication and
        /// folders under prefsPath. With an empty prefsPath, Path.Combine leaves the file names
        /// relative to the current directory.
        /// </summary>
        public void LoadPrefs()
        {
            string smp = Path.Combine(prefsPath, "Mpro7Smart.XML");

            if (File.Exists(smp))
            {
                try
                {
                    xsmrt = new XmlDocument();
                    xsmrt.Load(smp);
                    XmlNode mnn = xsmrt.DocumentElement.SelectSingleNode("mpro7net");
                    // A missing mpro7net element or enable attribute throws NullReferenceException
                    // here, which lands in the catch and falls back to SQL mode.
                    useMpro7Net = Convert.ToBoolean(mnn.Attributes["enable"].Value);
                    if (useMpro7Net)
                    {
                        // Setup the pros by default but can be overwritten
                        bool useProxy = false;
                        // These defaults only apply when a proxy element exists; without one,
                        // useProxy stays false and no proxy is set.
                        bool defaultProxy = true;
                        string proxyServer = "";
                        int proxyPort = 80;
                        bool defaultCred = true;
                        string proxyUser = "";
                        string proxyPass = "";
                        string proxyDomain = "";

                        XmlNode pxn = xsmrt.DocumentElement.SelectSingleNode("proxy");
                        if (pxn != null)
                        {
                            // Use the proxy settings from this file.
                            useProxy = Convert.ToBoolean(pxn.Attributes["enable"].Value);
                            defaultProxy = Convert.ToBoolean(pxn.Attributes["usedefault"].Value);
                            // Server and port are read only when the file opts out of the system
                            // default proxy.
                            if (!defaultProxy)
                            {
                                proxyServer = pxn.SelectSingleNode("server").InnerText;
                                proxyPort = Convert.ToInt32(pxn.SelectSingleNode("server").Attributes["port"].Value);
                            }
                            XmlNode crn = pxn.SelectSingleNode("credentials");
                            // A proxy element must also contain a credentials element; without it
                            // this line throws and the whole service setup falls back to SQL mode.
                            defaultCred = Convert.ToBoolean(crn.Attributes["usedefault"].Value);
                            if (!defaultCred)
                            {
                                proxyUser = crn.SelectSingleNode("user").InnerText;
                                // The stored password is Base64 text and is decoded before use.
                                proxyPass = MproAppEx.base64Decode(crn.SelectSingleNode("password").InnerText);
                                proxyDomain = crn.SelectSingleNode("domain").InnerText;
                            }
                        }

                        XmlNode cnn = mnn.SelectSingleNode("connection");
                        mpro7NetUrl = cnn.Attributes["url"].Value;
                        mpro7Net = new Service();
                        // The timeout is in milliseconds, which matches the 600-second timeouts
                        // used on the SQL commands.
                        mpro7Net.Timeout = 600000;  // 10 Minutes
                        mpro7Net.Url = mpro7NetUrl;
                        if (useProxy)
                        {
                            // Setup initial default proxy
                            if (defaultProxy)
                            {
                                mpro7Net.Proxy = WebRequest.DefaultWebProxy;
                            }
                            else
                            {
                                WebProxy pxy = new WebProxy(proxyServer, proxyPort);
                                mpro7Net.Proxy = pxy;
                            }
                            // now setup crentials
                            if (defaultCred)
                            {
                                // Credentials go on whichever proxy was just chosen, the system
                                // default or the explicit one.
                                mpro7Net.Proxy.Credentials = CredentialCache.DefaultCredentials;
                            }
                            else
                            {
                                NetworkCredential ntc = new NetworkCredential(proxyUser, proxyPass, proxyDomain);
                                mpro7Net.Proxy.Credentials = ntc;
                            }
                        }
                    }
                }
                catch 
                {
                    // fall back and allow sql server to be used.
                    useMpro7Net = false;
                }
            }
            // Also reached when the service block above failed and reset useMpro7Net.
            if (!useMpro7Net)
            {
                // With no prefsPath the file path comes from application settings. A missing key
                // gives null, File.Exists(null) is false, and the defaults below are used.
                string sqlprefs = prefsPath == "" ? ConfigurationManager.AppSettings["SQLPreferencesPath"] : Path.Combine(prefsPath, "sqlprefs.xml");
                XmlDocument xprefs = new XmlDocument();
                bool pOK = false;
                if (File.Exists(sqlprefs))
                {
                    try
                    {
                        xprefs.Load(sqlprefs);
                        pOK = true;
                    }
                    catch { }
                }
                if (pOK)
                {
                    // These reads are outside any try, so once the file has loaded, a missing
                    // element or attribute throws to the caller.
                    useTrustedConnection = Convert.ToBoolean(xprefs.DocumentElement.SelectSingleNode("server").Attributes["trustedconnection"].Value);
                    useDataPath = Convert.ToBoolean(xprefs.DocumentElement.SelectSingleNode("server").Attributes["usedatapath"].Value);
                    sqlServer = xprefs.DocumentElement.SelectSingleNode("server").InnerText;
                    // ToLower makes the check case-insensitive, so "HOST\\SqlExpress" also counts.
                    if (sqlServer.ToLower().Contains("sqlexpress"))
                    {
                        isSQLExpress = true;
                    }
                    // The explicit datapath element is read only when usedatapath is true;
                    // otherwise the path comes from the registry through GetSQLDataRoot.
                    sqlDataPath = useDataPath ? xprefs.DocumentElement.SelectSingleNode("datapath").InnerText : GetSQLDataRoot();
                    sqlTemplatePath = xprefs.DocumentElement.SelectSingleNode("templatepath").InnerText;
                    sqlBackupPath = xprefs.DocumentElement.SelectSingleNode("backuppath").InnerText;
                    sqlTemplate = xprefs.DocumentElement.SelectSingleNode("template").InnerText;
                    sqlDirTemplate = xprefs.DocumentElement.SelectSingleNode("dirtemplate").InnerText;
                    sqlLogin = xprefs.DocumentElement.SelectSingleNode("login").InnerText;
                    sqlPass = xprefs.DocumentElement.SelectSingleNode("password").InnerText;
                }
                else
                {
                    // prefsPath is filled in first so the folder paths below are absolute; for
                    // example a prefsPath of "X:\\App" gives "X:\\App\\data\\Mpro7Template.bak".
                    if (prefsPath == "")
                    {
                        prefsPath = System.Environment.CurrentDirectory;
                    }
                    isSQLExpress = true;
                    useTrustedConnection = true;
                    sqlServer = ".\\SQLEXPRESS";
                    sqlDataPath = GetSQLDataRoot();
                    sqlTemplatePath = System.IO.Path.Combine(prefsPath, "data");
                    sqlBackupPath = System.IO.Path.Combine(prefsPath, "backup");
                    sqlTemplate = System.IO.Path.Combine(sqlTemplatePath, "Mpro7Template.bak");
                    sqlDirTemplate = System.IO.Path.Combine(sqlTemplatePath, "MproDirectory.bak");
                    sqlLogin = "";
                    sqlPass = "";
                }
            }
        }

        /// <summary>
        /// Recomputes stored visibility lists bottom-up. Each goal's list is the comma-terminated,
        /// lowercase, de-duplicated guids gathered from its descendants' lists plus its own who
        /// entries and creator. The list is written back when it differs from the stored value and
        /// then merged into the caller's v. Called with Guid.Empty, no goal row is read or updated;
        /// only the children query runs, matching rows whose parent column equals Guid.Empty.
        /// </summary>
        private void RefreshVisibilityIndex(Guid parent, ref string v)
        {
            // if we are not the root goal we initiate our visibility with the parent visibility
            // else our initial visibility is empty
            string sqlAll = "";
            SqlDataAdapter da = null;
            DataSet ds = null;
            DataRow par = null;
            if (parent != Guid.Empty)
            {
                sqlAll = "select parent,who,creator,status,visibility from MproGoals where guid=@gui";
                da = new SqlDataAdapter(sqlAll, sqlcon);
                da.SelectCommand.Parameters.AddWithValue("@gui", parent);
                ds = new DataSet();
                da.SelectCommand.CommandTimeout = 600;
                da.Fill(ds, "goal");
                // The goal row must exist, since Rows[0] throws when the query returns nothing.
                par = ds.Tables["goal"].Rows[0];
            }
            if (par != null)
            {
                // For a top-level goal this clears the caller's accumulator, so at the top level
                // entries from earlier sibling trees are dropped from it.
                if (par["parent"] == DBNull.Value || ((Guid)par["parent"]) == Guid.Empty)
                {
                    v = "";
                }
            }
            // our visibility should begin with an empty string
            // to this we add our parent's visibility if we have one
            // then we add our descendants visibilities.
            string w = "";
            sqlAll = "select guid,who,creator,status,visibility,parent from MproGoals where parent=@gui and deleted=0";
            da = new SqlDataAdapter(sqlAll, sqlcon);
            da.SelectCommand.Parameters.AddWithValue("@gui", parent);
            ds = new DataSet();
            da.SelectCommand.CommandTimeout = 600;
            da.Fill(ds, "goal");
            foreach (DataRow dr in ds.Tables["goal"].Rows)
            {
                // Depth-first recursion, one level per tree level. Each child appends its merged
                // list into w before this goal adds its own entries.
                RefreshVisibilityIndex((Guid)(dr["guid"]), ref w);
            }
            int i;
            if (parent != Guid.Empty)
            {
                // add who
                if (par["who"] != DBNull.Value)
                {
                    // who holds comma-separated guid text. Blank entries and Guid.Empty are
                    // skipped, and a non-guid entry makes new Guid throw out of the whole call.
                    // For example "G1, ,g2" adds "g1," and "g2," when they are not already
                    // present.
                    string who = ((string)par["who"]).Trim().ToLower();
                    string[] stwo = who.Split(',');
                    foreach (string wh in stwo)
                    {
                        string s = wh.Trim().ToLower();
                        if (s == "")// blank take another
                        {
                            continue;
                        }
                        else if (new Guid(s) == Guid.Empty)
                        {
                            continue;
                        }
                        // Duplicates are caught by a substring search, which works because every
                        // entry is a full lowercase guid.
                        if (w.IndexOf(s) == -1) w = w + s + ",";
                    }
                }

                // add creator
                if (par["creator"] != DBNull.Value)
                {
                    // The creator is added after the who entries, under the same duplicate check.
                    if (((Guid)par["creator"]) != Guid.Empty)
                    {
                        string s = (((Guid)par["creator"]).ToString()).Trim().ToLower();
                        if (w.IndexOf(s) == -1) w = w + s + ",";
                    }
                }

                // is a change necessary?
                if (par["visibility"] == DBNull.Value || (string)par["visibility"] != w)
                {
                    // change
                    sqlAll = "update MproGoals set visibility=@v,timestamp=@ticks where guid=@gui";
                    // BeginTransaction needs sqlcon to be open already; the adapters above do not
                    // leave a closed connection open.
                    System.Data.SqlClient.SqlTransaction sqt = sqlcon.BeginTransaction();
                    try
                    {
                        SqlCommand cm = new SqlCommand(sqlAll, sqlcon, sqt);
                        cm.Parameters.AddWithValue("@v", w);
                        cm.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                        cm.Parameters.AddWithValue("@gui", parent);
                        cm.ExecuteNonQuery();
                        sqt.Commit();
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            sqt.Rollback();
                        }
                        catch
                        {
                            // don't care
                        }
                        // A failed update is shown and the method goes on, so w is still merged
                        // into the caller's list.
                        MproAppEx.ShowError(e);
                    }

                }
                // and push into return value
                string[] stw = w.Split(',');
                for (i = 0; i < stw.Length; i++)
                {
                    if (stw[i] == "") { continue; }
                    if (v.IndexOf(stw[i]) == -1)
                        v = v + stw[i] + ",";
                }
            }
        }
    }
}
