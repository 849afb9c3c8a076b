/*
 * Serves the data layer for views, reports, calendar items, time cards, calculated fields and
 * lookup caches. Most public methods branch on useMpro7Net. When it is set, they pass a method
 * name and flat name/value string pairs to GetMpro7NetDataSet, GetMpro7NetObject or
 * CallMpro7NetMethod. Otherwise they run parameterised SQL on sqlcon, mostly with a 600-second
 * timeout, and fill a DataSet table under a fixed name. Writes run inside a SqlTransaction,
 * optionally adding audit entries on the same transaction, and time-card updates recompute goal
 * hours through RefreshGoalHours and FastRollup. Several readers use caches that must be filled
 * first: GetCalcField needs LoadCalcFields, and GetViews in service mode needs RefreshViewCache.
 */
namespace TelvoNia
{
    using Mpro7Net;
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.Sql;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.IO;
    using System.Management;
    using System.Web.Services.Protocols;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;

    public partial class TelvoNia
    {
        /// <summary>
        /// Stores the preferences path before LoadPrefs runs. In non-web mode it builds dircon from
        /// the "MproDirectory" connection string and opens it through OpenDirectory. In web mode no
        /// directory connection is made and connectionOK is simply set to true, so dircon stays
        /// null and directory methods such as DropDatabase and RefreshDirectory cannot be used.
        /// </summary>
        public TelvoNia(bool _isWeb, string pp)
        {
            this.prefsPath = pp;
            this.isWeb = _isWeb;
            this.LoadPrefs();
            if (!this.isWeb)
            {
                string connectionString = this.GetConnectionString("MproDirectory");
                this.dircon = new SqlConnection(connectionString);
                this.OpenDirectory();
            }
            else
            {
                this.connectionOK = true;
            }
        }

        /// <summary>
        /// Same as the two-argument constructor, except prefsPath keeps its field initializer value
        /// when LoadPrefs runs.
        /// </summary>
        public TelvoNia(bool _isWeb)
        {
            this.isWeb = _isWeb;
            this.LoadPrefs();
            if (!this.isWeb)
            {
                string connectionString = this.GetConnectionString("MproDirectory");
                this.dircon = new SqlConnection(connectionString);
                this.OpenDirectory();
            }
            else
            {
                this.connectionOK = true;
            }
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread at an unpredictable time, and closes
        /// the database only if IsOpen still reports it open.
        /// </summary>
        ~TelvoNia()
        {
            if (this.IsOpen)
            {
                this.CloseDatabase();
            }
        }

        public void DropDatabase(string dbname)
        {
            // Wraps the name in brackets and doubles any closing bracket, so the whole name stays
            // one identifier. For example, my]db becomes [my]]db]. A null name is treated as an
            // empty one.
            string quotedName = "[" + (dbname ?? "").Replace("]", "]]") + "]";
            // SINGLE_USER WITH ROLLBACK IMMEDIATE disconnects other sessions and rolls back their
            // open work, so the DROP that follows is not blocked by connections still using the
            // database.
            string cmdText = "ALTER DATABASE " + quotedName + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE";
            // Runs on the directory connection, which is closed first because Open throws on an
            // already open connection. OpenDirectory reopens it afterwards.
            this.dircon.Close();
            this.dircon.Open();
            using (SqlCommand command = new SqlCommand(cmdText, this.dircon))
            {
                command.ExecuteNonQuery();
                // Reuses the same command object on the still-open directory connection for the
                // second statement. The DROP only runs if the ALTER succeeded, because a failure
                // throws out of the using block.
                cmdText = "DROP DATABASE " + quotedName;
                command.CommandText = cmdText;
                command.ExecuteNonQuery();
            }
            this.dircon.Close();
            this.OpenDirectory();
        }

        /// <summary>
        /// Returns the live list held in the field rather than a copy, so changes a caller makes
        /// are seen by this object.
        /// </summary>
        public ArrayList ExpandedGoals
        {
            get
            {
                return this.expandedGoals;
            }
        }

        /// <summary>
        /// In SQL mode this returns null when the query yields no rows, so callers must check for
        /// null. In service mode the service's result is passed through unchanged.
        /// </summary>
        public DataSet GetCustomFilter()
        {
            DataSet set = null;
            if (this.useMpro7Net)
            {
                set = this.GetMpro7NetDataSet("GetCustomFilter", new string[0]);
            }
            else
            {
                set = new DataSet();
                // Selects all custom filter rows into an unnamed table, reached as Tables[0].
                string selectCommandText = "select * from MproFilters where custom=1";
                using (SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, this.sqlcon))
                {
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(set);
                }
                if ((set.Tables[0] == null) || (set.Tables[0].Rows.Count == 0))
                {
                    return null;
                }
            }
            return set;
        }

        /// <summary>
        /// Returns views of one parent view type that are marked deleted, in the table "view". The
        /// enum is compared by its name, through vt.ToString(), in both modes.
        /// </summary>
        public DataSet GetDeletedViews(MproViewType vt)
        {
            DataSet set = null;
            if (this.useMpro7Net)
            {
                string method = "GetDeletedViews";
                string[] parameters = new string[] { "vt", vt.ToString() };
                set = this.GetMpro7NetDataSet(method, parameters);
            }
            else
            {
                set = new DataSet();
                string selectCommandText = "select * from MproViews where parentviewtype=@vt and deleted=1";
                using (SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, this.sqlcon))
                {
                    adapter.SelectCommand.CommandText = selectCommandText;
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.SelectCommand.Parameters.AddWithValue("@vt", vt.ToString());
                    adapter.Fill(set, "view");
                }
            }
            return set;
        }

        /// <summary>
        /// All non-deleted rows sharing one docid are treated as versions of that document and
        /// returned newest first in the table "doc". The Guid is passed as a typed parameter in SQL
        /// mode and as its string form to the service.
        /// </summary>
        public DataSet GetDocumentVersions(Guid docid)
        {
            DataSet set = null;
            if (this.useMpro7Net)
            {
                string method = "GetDocumentVersions";
                string[] parameters = new string[] { "docid", docid.ToString() };
                set = this.GetMpro7NetDataSet(method, parameters);
            }
            else
            {
                string selectCommandText = "select * from MproDocuments where docid=@doc and deleted=0 order by date desc";
                set = new DataSet();
                using (SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, this.sqlcon))
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@doc", docid);
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(set, "doc");
                }
            }
            return set;
        }

        public DataSet GetPendingUploads()
        {
            DataSet set = null;
            if (this.useMpro7Net)
            {
                set = this.GetMpro7NetDataSet("GetPendingUploads", new string[0]);
            }
            else
            {
                // Compares uploadpending with the string 'true' and orders by date ascending, so
                // the oldest pending upload comes first.
                string selectCommandText = "select * from MproDocuments where uploadpending='true' and deleted=0 order by date";
                set = new DataSet();
                using (SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, this.sqlcon))
                {
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(set, "doc");
                }
            }
            return set;
        }

        /// <summary>
        /// Returns the user's non-deleted time cards in the table "time", oldest first.
        /// </summary>
        public DataSet GetUserTimeCards(Guid user)
        {
            DataSet set = null;
            if (this.useMpro7Net)
            {
                string method = "GetUserTimeCards";
                string[] parameters = new string[] { "user", user.ToString() };
                set = this.GetMpro7NetDataSet(method, parameters);
            }
            else
            {
                set = new DataSet();
                string selectCommandText = "select * from MproTimeCards where deleted=0 and userid=@u order by date asc";
                using (SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, this.sqlcon))
                {
                    adapter.SelectCommand.CommandText = selectCommandText;
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.SelectCommand.Parameters.AddWithValue("@u", user);
                    adapter.Fill(set, "time");
                }
            }
            return set;
        }

        /// <summary>
        /// Lists views of one parent view type ordered by idx, optionally leaving out views hidden
        /// from the logged-in user. The hidden column is tested as text containing the user's id
        /// string, as a substring match in both modes.
        /// </summary>
        public DataSet GetViews(MproViewType vt, bool skipHidden)
        {
            DataSet set = null;
            if (this.useMpro7Net)
            {
                set = new DataSet();
                // Starts from an empty copy of the cached view schema, so the result has the same
                // columns as the full cache without calling the service.
                set.Tables.Add(this.viewTableTemplate.Clone());
                // The filter expression is built by joining the enum name into a quoted literal,
                // and the rows are sorted by idx.
                DataRow[] rowArray = this.allViewsDataSet.Tables[0].Select("parentviewtype='" + vt.ToString() + "'", "idx");
                for (int i = 0; i < rowArray.Length; i++)
                {
                    // A view is skipped when the current login user's id string appears anywhere
                    // inside its hidden text.
                    if (skipHidden && ((string) rowArray[i]["hidden"]).Contains(this.MproAppEx.LoginUser.ToString()))
                    {
                        continue;
                    }
                    // ImportRow copies the row into the result table, keeping the cached rows
                    // where they are.
                    set.Tables[0].ImportRow(rowArray[i]);
                }
            }
            else
            {
                string selectCommandText;
                set = new DataSet();
                selectCommandText = "select * from MproViews where parentviewtype=@vt and deleted=0";
                if (skipHidden)
                {
                    // Under SQL rules a row whose hidden value is NULL fails NOT LIKE, so such
                    // rows are also left out when skipHidden is true.
                    selectCommandText = selectCommandText + " and hidden not like @hidden";
                }
                selectCommandText = selectCommandText + " order by idx";
                using (SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, this.sqlcon))
                {
                    adapter.SelectCommand.CommandText = selectCommandText;
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.SelectCommand.Parameters.AddWithValue("@vt", vt.ToString());
                    if (skipHidden)
                    {
                        // The % wildcards on both sides make this the SQL form of the substring
                        // test used in service mode.
                        adapter.SelectCommand.Parameters.AddWithValue("@hidden", "%" + this.MproAppEx.LoginUser.ToString() + "%");
                    }
                    adapter.Fill(set, "view");
                }
            }
            return set;
        }

        /// <summary>
        /// Sets deleted back to 0 for one view. In SQL mode the audit entry is given the same
        /// transaction, so it commits or rolls back together with the update.
        /// </summary>
        public void UndeleteView(Guid guid)
        {
            if (this.useMpro7Net)
            {
                string method = "UndeleteView";
                string[] parameters = new string[] { "guid", guid.ToString() };
                this.CallMpro7NetMethod(method, parameters);
            }
            else
            {
                string cmdText = "update MproViews set deleted=0 where guid=@gui";
                SqlTransaction transaction = this.sqlcon.BeginTransaction();
                try
                {
                    using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon, transaction))
                    {
                        command.Parameters.AddWithValue("@gui", guid);
                        command.ExecuteNonQuery();
                    }
                    if (this.MproAppEx.EnableAudit)
                    {
                        MproAudit audit = new MproAudit(MproDataType.View, guid, "", MproAuditEntryType.Undelete, "", transaction, this);
                    }
                    transaction.Commit();
                }
                catch (Exception exception)
                {
                    try
                    {
                        // A failing rollback is swallowed so the original exception is the one
                        // shown.
                        transaction.Rollback();
                    }
                    catch
                    {
                    }
                    this.MproAppEx.ShowError(exception);
                }
                finally
                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Always returns a view for the pair. It loads the existing view when a guid is found, and
        /// otherwise creates and saves a new one with ViewType and ViewDataType set.
        /// </summary>
        public MproView GetView(MproDataType dataType, MproViewType viewType)
        {
            MproView view = new MproView(this.mproAppEx);
            Guid empty = Guid.Empty;
            if (this.useMpro7Net)
            {
                string method = "GetViewEx";
                string[] parameters = new string[] { "dataType", dataType.ToString(), "viewType", viewType.ToString() };
                // Calls the service directly rather than going through GetViewEx, which would make
                // the same service call.
                empty = (Guid)this.GetMpro7NetObject(method, parameters);
            }
            else
            {
                empty = this.GetViewEx(dataType, viewType);
            }
            if (empty != Guid.Empty)
            {
                view.Load(empty);
                return view;
            }
            // Database events are switched off while the default view is created and saved, then
            // set back to the caller's previous setting.
            bool enableDatabaseEvents = this.mproAppEx.EnableDatabaseEvents;
            this.mproAppEx.EnableDatabaseEvents = false;
            view.Create();
            view.ViewType = viewType;
            view.ViewDataType = dataType;
            view.Update();
            this.mproAppEx.EnableDatabaseEvents = enableDatabaseEvents;
            return view;
        }

        /// <summary>
        /// Returns the guid of the first view matching both types, or Guid.Empty when none exists.
        /// </summary>
        public Guid GetViewEx(MproDataType dataType, MproViewType viewType)
        {
            Guid empty = Guid.Empty;
            if (this.useMpro7Net)
            {
                string method = "GetViewEx";
                string[] parameters = new string[] { "dataType", dataType.ToString(), "viewType", viewType.ToString() };
                empty = (Guid)this.GetMpro7NetObject(method, parameters);
            }
            else
            {
                string cmdText = "select guid from MproViews where viewtype=@vt and viewdatatype=@dt";
                using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon))
                {
                    command.Parameters.AddWithValue("@vt", viewType.ToString());
                    command.Parameters.AddWithValue("@dt", dataType.ToString());
                    command.CommandTimeout = 600;
                    // ExecuteScalar gives the first column of the first row. The is Guid test
                    // treats both null (no row) and DBNull as not found.
                    object obj2 = command.ExecuteScalar();
                    if (obj2 is Guid)
                    {
                        empty = (Guid)obj2;
                    }
                }
            }
            return empty;
        }

        public DataSet GetReports(MproDataType dataType)
        {
            DataSet set = null;
            if (this.useMpro7Net)
            {
                string method = "GetReports";
                string[] parameters = new string[] { "dataType", dataType.ToString() };
                set = this.GetMpro7NetDataSet(method, parameters);
            }
            else
            {
                // Only top-level reports (sub=0) that are not deleted are returned, in the table
                // "rep".
                string selectCommandText = "select * from MproReports where deleted=0 and sub=0 and reportdatatype=@datatype";
                set = new DataSet();
                using (SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, this.sqlcon))
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@datatype", dataType.ToString());
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(set, "rep");
                }
            }
            return set;
        }

        /// <summary>
        /// Always queries SQL Server directly, whatever useMpro7Net says. The column list is
        /// spelled out, so the result holds only these columns under the same "rep" table name as
        /// GetReports.
        /// </summary>
        public DataSet GetReportsEx(MproDataType dataType)
        {
            DataSet dataSet = new DataSet();
            string selectCommandText = "select [guid],[datatype],[system],[sub],[deleted],[creator],[thumbnail],[title],[description],[reportdatatype],[includenotes],[includetodos],[includeevents],[includelastprogress],[includeprogress],[todosubreport],[eventsubreport],[progresssubreport],[lastprogresssubreport],[notessubreport],[timestamp] from MproReports where deleted=0 and sub=0 and reportdatatype=@datatype";
            using (SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, this.sqlcon))
            {
                adapter.SelectCommand.Parameters.AddWithValue("@datatype", dataType.ToString());
                adapter.SelectCommand.CommandTimeout = 600;
                adapter.Fill(dataSet, "rep");
            }
            return dataSet;
        }

        public void LoadCacheItems()
        {
            if (!this.useMpro7Net)
            {
                // In SQL mode, newDetailsFormat becomes true when at least one MproGeneric row has
                // type 'Details'. It is never reset to false here, and in service mode it is left
                // unchanged.
                string cmdText = "select count(guid) from MproGeneric where type='Details'";
                using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon))
                {
                    if (((int) command.ExecuteScalar()) > 0)
                    {
                        this.newDetailsFormat = true;
                    }
                }
            }
            // Choice texts are matched exactly and case-sensitively. If two rows carry the same
            // text, the later row's guid wins.
            DataSet choices = this.GetChoices(this.GetListGuid(30));
            foreach (DataRow row in choices.Tables["choices"].Rows)
            {
                string str = (string) row["text"];
                if (str == "Done")
                {
                    // A "Done" row falls through to the second if chain, which cannot match it, so
                    // the guid is set only once per row.
                    this.goalDoneGuid = (Guid) row["guid"];
                }
                else if (str == "Behind")
                {
                    this.goalBehindGuid = (Guid) row["guid"];
                    continue;
                }
                if (str == "Not Started")
                {
                    this.goalNotStartedGuid = (Guid) row["guid"];
                }
                else if (str == "On Track")
                {
                    this.goalOnTrackGuid = (Guid) row["guid"];
                }
            }
            // Only the first "Done" choice of this list is used, because the loop breaks on it.
            choices = this.GetChoices(this.GetListGuid(0x2c));
            foreach (DataRow row2 in choices.Tables["choices"].Rows)
            {
                string str2 = (string) row2["text"];
                if (str2 == "Done")
                {
                    this.todoDoneGuid = (Guid) row2["guid"];
                    break;
                }
            }
            this.LoadCacheGuids();
            this.LoadCalcFields();
            if (this.useMpro7Net)
            {
                this.LoadMpro7NetCacheItems();
            }
        }

        /// <summary>
        /// Replaces calcFields with a fresh DataSet holding an unnamed table. GetCalcField reads
        /// Tables[0] of this cache, so this must run before that method.
        /// </summary>
        public void LoadCalcFields()
        {
            if (this.useMpro7Net)
            {
                this.calcFields = this.GetMpro7NetDataSet("LoadCalcFields", new string[0]);
            }
            else
            {
                string selectCommandText = "select * from MproCalcFields where deleted=0";
                using (SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, this.sqlcon))
                {
                    adapter.SelectCommand.CommandTimeout = 600;
                    this.calcFields = new DataSet();
                    adapter.Fill(this.calcFields);
                }
            }
        }

        /// <summary>
        /// Builds a calculated field from the cached row with this guid, without querying the
        /// database. The guid must be present in the cache; with no match, rowArray[0] throws
        /// IndexOutOfRangeException.
        /// </summary>
        public MproCalcField GetCalcField(Guid guid)
        {
            DataRow[] rowArray = this.calcFields.Tables[0].Select("guid='" + guid.ToString() + "'");
            MproCalcField field = new MproCalcField(this.MproAppEx);
            field.Load(rowArray[0]);
            return field;
        }

        public Guid TodoDoneGuid
        {
            get
            {
                return this.todoDoneGuid;
            }
        }

        /// <summary>
        /// Stays Guid.Empty until LoadCacheItems finds a "Done" choice in the goal status list.
        /// </summary>
        public Guid GoalDoneGuid
        {
            get
            {
                return this.goalDoneGuid;
            }
        }

        /// <summary>
        /// Returns non-deleted calendar items filtered by the clause GetWhoClause builds for the
        /// user, in the table "cal".
        /// </summary>
        public DataSet GetCalendarItems(Guid user)
        {
            DataSet set = null;
            if (this.useMpro7Net)
            {
                string method = "GetCalendarItems";
                string[] parameters = new string[] { "user", user.ToString() };
                set = this.GetMpro7NetDataSet(method, parameters);
            }
            else
            {
                set = new DataSet();
                string selectCommandText = "";
                using (SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, this.sqlcon))
                {
                    // The trailing space separates "deleted=0" from the clause appended next. The
                    // adapter was created with empty text, so the real text must be set before
                    // Fill.
                    selectCommandText = "select * from MproCalendarItems where deleted=0 ";
                    selectCommandText = selectCommandText + this.GetWhoClause(user);
                    adapter.SelectCommand.CommandText = selectCommandText;
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(set, "cal");
                }
            }
            return set;
        }

        /// <summary>
        /// Finds the non-deleted calendar item that refers to guid and belongs to user. Guid.Empty
        /// means there is no such item; when several match, the first row returned is used.
        /// </summary>
        public Guid GetCalendarRefGuid(Guid guid, Guid user)
        {
            Guid empty = Guid.Empty;
            if (this.useMpro7Net)
            {
                string method = "GetCalendarRefGuid";
                string[] parameters = new string[] { "guid", guid.ToString(), "user", user.ToString() };
                empty = (Guid)this.GetMpro7NetObject(method, parameters);
            }
            else
            {
                string cmdText = "select guid from mproCalendarItems where deleted=0 and ref=@gui and who=@who";
                using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon))
                {
                    command.Parameters.AddWithValue("@gui", guid);
                    command.Parameters.AddWithValue("@who", user);
                    object obj2 = command.ExecuteScalar();
                    if (obj2 != null)
                    {
                        empty = (Guid)obj2;
                    }
                }
            }
            return empty;
        }

        /// <summary>
        /// Uses the same match as GetCalendarRefGuid, but counts the rows and reports whether the
        /// count is above zero.
        /// </summary>
        public bool CalendarRefExists(Guid guid, Guid user)
        {
            bool flag = false;
            if (this.useMpro7Net)
            {
                string method = "CalendarRefExists";
                string[] parameters = new string[] { "guid", guid.ToString(), "user", user.ToString() };
                flag = (bool)this.GetMpro7NetObject(method, parameters);
            }
            else
            {
                string cmdText = "select count(guid) from mproCalendarItems where deleted=0 and ref=@gui and who=@who";
                using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon))
                {
                    command.Parameters.AddWithValue("@gui", guid);
                    command.Parameters.AddWithValue("@who", user);
                    flag = ((int) command.ExecuteScalar()) > 0;
                }
            }
            return flag;
        }

        /// <summary>
        /// Replaces dsDir with a fresh copy of the directory's databases table, in the table "dir".
        /// It needs dircon, which only non-web instances create.
        /// </summary>
        public void RefreshDirectory()
        {
            this.dsDir = new DataSet();
            using (SqlDataAdapter adapter = new SqlDataAdapter("select * from databases", this.dircon))
            {
                adapter.SelectCommand.CommandTimeout = 600;
                adapter.Fill(this.dsDir, "dir");
            }
        }

        /// <summary>
        /// Rebuilds the list and choice lookup hashtables from GetLists and GetChoices, clearing
        /// most of them first.
        /// </summary>
        public void LoadListLookupTables()
        {
            this.choices.Clear();
            this.listLookupTable.Clear();
            this.choiceLookupTable.Clear();
            this.choiceTextLookupTable.Clear();
            this.listShowColorLookupTable.Clear();
            this.choiceColorLookupTable.Clear();
            this.choiceListLookupTable.Clear();
            DataSet lists = this.GetLists();
            foreach (DataRow row in lists.Tables["lists"].Rows)
            {
                // Maps the integer mproid to the list guid, and the list guid to whether choice
                // colours are shown. A NULL showcolor counts as false.
                this.listLookupTable[(int) row["mproid"]] = (Guid) row["guid"];
                bool flag = (row["showcolor"] != DBNull.Value) && ((bool) row["showcolor"]);
                this.listShowColorLookupTable[(Guid) row["guid"]] = flag;
            }
            lists = this.GetChoices();
            foreach (DataRow row2 in lists.Tables["choices"].Rows)
            {
                this.choiceLookupTable[(int) row2["mproid"]] = (Guid) row2["guid"];
                this.choiceTextLookupTable[(Guid) row2["guid"]] = (string) row2["text"];
                // A NULL idx is stored as 0.
                this.choiceIndexLookup[(Guid) row2["guid"]] = (row2["idx"] == DBNull.Value) ? 0 : ((int) row2["idx"]);
                this.choiceListLookupTable[(Guid) row2["guid"]] = (Guid) row2["list"];
                // The colour is stored as a 32-bit ARGB integer. For example, 0xFF0000 (16711680)
                // gives Color.FromArgb alpha 0, so it is fully transparent red, while -16777216
                // gives opaque black.
                this.choiceColorLookupTable[(Guid) row2["guid"]] = Color.FromArgb((int) row2["color"]);
            }
        }

        /// <summary>
        /// Empties the service-side caches for config, binary config, loaded items and users, then
        /// refills them through LoadMpro7NetCacheItems.
        /// </summary>
        public void RefreshMpro7Net()
        {
            this.binaryConfig.Clear();
            this.config.Clear();
            this.loadedItems.Clear();
            this.allUsers.Clear();
            this.LoadMpro7NetCacheItems();
        }

        /// <summary>
        /// Caches every view from the service and keeps an empty clone of its table schema.
        /// GetViews in service mode filters this cache and uses the clone as its result template.
        /// </summary>
        public void RefreshViewCache()
        {
            this.allViewsDataSet = this.GetMpro7NetDataSet("GetAllViews", new string[0]);
            this.viewTableTemplate = this.allViewsDataSet.Tables[0].Clone();
        }

        /// <summary>
        /// In SQL mode, moves every non-deleted calendar item whose start is before today onto
        /// today, all in one transaction.
        /// </summary>
        private void RollCalendarItemsForward()
        {
            if (!this.useMpro7Net)
            {
                string cmdText = "select start,due,guid from MproCalendarItems where deleted=0 and start<@today";
                using (SqlTransaction transaction = this.sqlcon.BeginTransaction())
                {
                    try
                    {
                        using (SqlDataAdapter adapter = new SqlDataAdapter(cmdText, this.sqlcon))
                        {
                            // Today's local midnight, converted the same way as the values written
                            // back, is the cutoff for start.
                            DateTime universalTime = MproAppEx_.ToUniversalTime(DateTime.Today);
                            // The select must be enlisted in the pending transaction, because
                            // ADO.NET rejects a command on a connection with an open local
                            // transaction unless the command's Transaction is set.
                            adapter.SelectCommand.Transaction = transaction;
                            adapter.SelectCommand.Parameters.AddWithValue("@today", universalTime);
                            DataSet dataSet = new DataSet();
                            adapter.SelectCommand.CommandTimeout = 600;
                            adapter.Fill(dataSet, "cal");
                            if (dataSet.Tables["cal"] != null)
                            {
                                foreach (DataRow row in dataSet.Tables["cal"].Rows)
                                {
                                    DateTime time;
                                    DateTime time2;
                                    time = MproAppEx_.ToLocalTime((DateTime) row["start"]);
                                    // Keeps the local hour and minute, drops the seconds, and moves
                                    // the date to today. For example, 3 Mar 14:30:45 becomes today
                                    // 14:30:00. Both start and due land on today, so an item that
                                    // ran overnight ends up with due before start.
                                    time = MproAppEx_.ToUniversalTime(new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, time.Hour, time.Minute, 0));
                                    time2 = MproAppEx_.ToLocalTime((DateTime) row["due"]);
                                    time2 = MproAppEx_.ToUniversalTime(new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, time2.Hour, time2.Minute, 0));
                                    cmdText = "update mproCalendarItems set start=@start,due=@due,timestamp=@ticks where guid=@gui";
                                    using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon, transaction))
                                    {
                                        command.Parameters.AddWithValue("@start", time);
                                        command.Parameters.AddWithValue("@due", time2);
                                        // The timestamp column receives the current UTC time in
                                        // ticks, as in the other updates in this class.
                                        command.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                                        command.Parameters.AddWithValue("@gui", (Guid) row["guid"]);
                                        command.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                        transaction.Commit();
                    }
                    catch (Exception exception)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }
                        this.MproAppEx.ShowError(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Writes only the changed fields of a time card, then recomputes hours on the affected
        /// goals and raises update events.
        /// </summary>
        public void UpdateTimeCard(MproTimeCard tc)
        {
            if (this.useMpro7Net)
            {
                this.LogMpro7NetStart("UpdateTimeCard", "");
                ArrayList arrayList = new ArrayList();
                // The values are collected in the same order as tc.Changed, so the service can
                // pair each value with its field by position.
                foreach (FieldInfo info in tc.Changed)
                {
                    arrayList.Add(tc.Dr[info.FieldName]);
                }
                this.mpro7Net.UpdateTimeCard(this.mpro7NetGuid, this.SerializeArrayList(arrayList), this.SerializeArrayList(tc.Changed), tc.Id);
                this.LogMpro7NetEnd();
            }
            else
            {
                ArrayList changed = tc.Changed;
                // When nothing has changed, the SQL path does nothing: no update, no goal refresh
                // and no events.
                if (changed.Count != 0)
                {
                    bool flag = false;
                    Guid empty = Guid.Empty;
                    foreach (FieldInfo info2 in changed)
                    {
                        if (info2.FieldName == "goal")
                        {
                            flag = true;
                            break;
                        }
                    }
                    string cmdText = "";
                    using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon))
                    {
                        if (flag)
                        {
                            // The old goal is read before the update, so that when a card moves to
                            // another goal, both the old and the new goal can have their hours
                            // recomputed.
                            cmdText = "select goal from MproTimeCards where guid=@gui";
                            command.CommandText = cmdText;
                            command.Parameters.AddWithValue("@gui", tc.Id);
                            empty = (Guid) command.ExecuteScalar();
                            // Clearing the parameters stops @gui from being added twice when the
                            // update statement is built on the same command.
                            command.Parameters.Clear();
                        }
                        cmdText = "update MproTimeCards set timestamp=@ticks,";
                        command.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                        int num = 0;
                        foreach (FieldInfo info3 in changed)
                        {
                            if (num > 0)
                            {
                                cmdText = cmdText + ",";
                            }
                            string str = "@d" + num.ToString();
                            // Field names are joined into the SQL text while values go in as
                            // parameters. For example, changes to hours and goal give "update
                            // MproTimeCards set timestamp=@ticks,hours=@d0,goal=@d1 where
                            // guid=@gui".
                            cmdText = cmdText + info3.FieldName + "=" + str;
                            command.Parameters.AddWithValue(str, tc.Dr[info3.FieldName]);
                            num++;
                        }
                        cmdText = cmdText + " where guid=@gui";
                        command.Parameters.AddWithValue("@gui", tc.Id);
                        SqlTransaction transaction = this.sqlcon.BeginTransaction();
                        try
                        {
                            command.CommandText = cmdText;
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                            if (this.MproAppEx.EnableAudit)
                            {
                                foreach (FieldInfo info4 in changed)
                                {
                                    // One audit entry is written per changed field, on the same
                                    // transaction as the update.
                                    MproAudit audit = new MproAudit(MproDataType.TimeCard, tc.Id, this.MproAppEx.LoginUser, info4.FieldName, MproAuditEntryType.Update, this.DataToString(info4, tc.Dr), transaction, this);
                                }
                            }
                            transaction.Commit();
                        }
                        catch (Exception exception)
                        {
                            try
                            {
                                transaction.Rollback();
                            }
                            catch
                            {
                            }
                            // The update is rolled back and the exception rethrown, so the goal
                            // refresh and events below do not run.
                            throw exception;
                        }
                    }
                    // The previous goal is refreshed only when it existed and differs from the new
                    // goal. RefreshGoalHours is called without a transaction, so it commits its
                    // own.
                    if ((empty != Guid.Empty) && (empty != tc.Goal))
                    {
                        this.RefreshGoalHours(empty);
                    }
                    this.RefreshGoalHours(tc.Goal);
                    if (this.MproAppEx.EnableDatabaseEvents)
                    {
                        // Events are raised for the card and its current goal, and also for the
                        // previous goal when the card moved.
                        this.onItemUpdated(this, new MproItemEventArgs(MproDataType.TimeCard, tc.Id, MproAuditEntryType.Update));
                        this.onItemUpdated(this, new MproItemEventArgs(MproDataType.Goal, tc.Goal, MproAuditEntryType.Update));
                        if ((empty != Guid.Empty) && (empty != tc.Goal))
                        {
                            this.onItemUpdated(this, new MproItemEventArgs(MproDataType.Goal, empty, MproAuditEntryType.Update));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the goal's actual hours to the sum of hours on its non-deleted time cards. For
        /// example, cards of 1.5 and 2.25 give 3.75. The sum is 0 when there are no cards.
        /// FastRollup then carries the change upward as a cumulative value. Given a transaction, it
        /// runs on it and leaves commit, rollback and errors to the caller.
        /// </summary>
        private void RefreshGoalHours(Guid guid, SqlTransaction tr = null)
        {
            if (guid != Guid.Empty)
            {
                decimal num = 0M;
                string cmdText = "select hours from MproTimeCards where deleted=0 and goal=@gui";
                // A transaction is started only when the caller supplied none. The using block
                // disposes only that owned transaction; a using over null is allowed and does
                // nothing.
                using (SqlTransaction own = (tr == null) ? this.sqlcon.BeginTransaction() : null)
                {
                    SqlTransaction transaction = own ?? tr;
                    try
                    {
                        using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon, transaction))
                        {
                            command.Parameters.AddWithValue("@gui", guid);
                            command.CommandTimeout = 600;
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    num += reader.GetDecimal(0);
                                }
                                // Closing the reader frees the connection before the update runs
                                // on the same command.
                                reader.Close();
                            }
                            cmdText = "update MproGoals set hoursactual=@hours,timestamp=@ticks where guid=@gui";
                            command.CommandText = cmdText;
                            // The @gui parameter from the select stays on the command and is
                            // reused by the update's where clause.
                            command.Parameters.AddWithValue("@hours", num);
                            command.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                            command.ExecuteNonQuery();
                            ArrayList fields = new ArrayList();
                            fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "hoursactual", FieldInfo.FieldRollType.Cumulative));
                            int num2 = 0;
                            this.FastRollup(guid, fields, transaction, true, ref num2);
                        }
                        if (own != null) transaction.Commit();
                    }
                    catch (Exception exception)
                    {
                        // When the caller owns the transaction, the exception is rethrown
                        // untouched and no rollback happens here.
                        if (own == null) throw;
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }
                        this.MproAppEx.ShowError(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Builds column-layout XML from flat groups of four arguments: name, caption, width and
        /// index. For example, ("title", "Title", 200, 0) gives &lt;columns&gt;&lt;column
        /// name="title" width="200"
        /// index="0"&gt;&lt;caption&gt;Title&lt;/caption&gt;&lt;/column&gt;&lt;/columns&gt;. An
        /// argument count that is not a multiple of four throws IndexOutOfRangeException, and wrong
        /// types throw InvalidCastException.
        /// </summary>
        public string CreateViewColumns(params object[] o)
        {
            StringWriter w = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(w);
            writer.WriteStartElement("columns");
            for (int i = 0; i < o.Length; i += 4)
            {
                writer.WriteStartElement("column");
                writer.WriteAttributeString("name", (string) o[i]);
                writer.WriteAttributeString("width", ((int) o[i + 2]).ToString());
                writer.WriteAttributeString("index", ((int) o[i + 3]).ToString());
                // The caption child is written after the attributes, because XmlWriter rejects
                // attributes once element content has started.
                writer.WriteElementString("caption", (string) o[i + 1]);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Flush();
            return w.ToString();
        }

        /// <summary>
        /// Finds a non-deleted report with sub=1 whose title matches n using LIKE, so % and _ in n
        /// act as wildcards. It returns the first match's guid, or Guid.Empty.
        /// </summary>
        public Guid FindSystemReport(string n)
        {
            Guid empty = Guid.Empty;
            if (this.useMpro7Net)
            {
                string method = "FindSystemReport";
                string[] parameters = new string[] { "n", n };
                empty = (Guid)this.GetMpro7NetObject(method, parameters);
            }
            else
            {
                string cmdText = "select guid from mproreports where title like @t and deleted=0 and sub=1";
                using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon))
                {
                    command.Parameters.AddWithValue("@t", n);
                    command.CommandTimeout = 600;
                    object obj2 = command.ExecuteScalar();
                    if (obj2 is Guid)
                    {
                        empty = (Guid) obj2;
                    }
                }
            }
            return empty;
        }

        private bool isSQLExpress = false;
        /// <summary>
        /// Created along with the object, so mproAppEx is never null before the constructors run
        /// LoadPrefs.
        /// </summary>
        private MproAppEx_ mproAppEx = new MproAppEx_();
        private bool buildError = false;
        private System.IO.TextWriter mpro7NetLog = null;
        private long mpro7NetLogTicks = 0L;
        private int mpro7NetLogBytes = 0;
        private Mpro7Net.Service mpro7Net = null;
        /// <summary>
        /// Sent as the first argument of direct service calls such as UpdateTimeCard.
        /// </summary>
        private Guid mpro7NetGuid = Guid.Empty;
        private bool mpro7NetCompression = true;
        private string mpro7NetUrl = "";
        /// <summary>
        /// Chooses between service calls and direct SQL in every method here that branches on it.
        /// </summary>
        private bool useMpro7Net = false;
        private XmlDocument xsmrt = null;
        private string prefsPath = "";
        private Hashtable goalTrendIndicators = new Hashtable();
        private ArrayList expandedGoals = new ArrayList();
        private bool isWeb = false;
        private string lastError = "";
        /// <summary>
        /// Set to true by the constructors in web mode.
        /// </summary>
        private bool connectionOK = false;
        private Guid systemAllUser = Guid.Empty;
        private Guid systemAllMeeting = Guid.Empty;
        private Guid systemAllGroup = Guid.Empty;
        private Guid systemDRGroup = Guid.Empty;
        private int activeDb = 0;
        private bool isOpen = false;
        private bool useTrustedConnection = true;
        private bool useDataPath = false;
        /// <summary>
        /// Maps an integer mproid to a list guid. Filled by LoadListLookupTables.
        /// </summary>
        private Hashtable listLookupTable = new Hashtable();
        /// <summary>
        /// Maps a list guid to whether its choices show colours.
        /// </summary>
        private Hashtable listShowColorLookupTable = new Hashtable();
        /// <summary>
        /// Maps an integer mproid to a choice guid.
        /// </summary>
        private Hashtable choiceLookupTable = new Hashtable();
        /// <summary>
        /// These tables are keyed by choice guid and hold its text, colour, index (NULL stored as
        /// 0) and owning list guid.
        /// </summary>
        private Hashtable choiceTextLookupTable = new Hashtable();
        private Hashtable choiceColorLookupTable = new Hashtable();
        private Hashtable choiceIndexLookup = new Hashtable();
        private Hashtable choiceListLookupTable = new Hashtable();
        private Hashtable choices = new Hashtable();
        /// <summary>
        /// Filled by LoadCalcFields and read by GetCalcField. It is null until the first load.
        /// </summary>
        private DataSet calcFields = null;
        private Hashtable groupNames = new Hashtable();
        /// <summary>
        /// This table and the next ones cleared by RefreshMpro7Net are refilled by
        /// LoadMpro7NetCacheItems.
        /// </summary>
        private Hashtable binaryConfig = new Hashtable();
        private Hashtable config = new Hashtable();
        private Hashtable loadedItems = new Hashtable();
        private DataSet goalTitles = null;
        private Hashtable allUsers = new Hashtable();
        private DataSet cachedSubGoals = null;
        private DataTable userTableTemplate = null;
        private DataSet allUsersDataSet = null;
        /// <summary>
        /// Empty clone of the cached view table, used by GetViews as the schema for its results.
        /// </summary>
        private DataTable viewTableTemplate = null;
        private DataSet allViewsDataSet = null;
        private DataTable choiceTableTemplate = null;
        private DataSet allChoicesDataSet = null;
        private ArrayList filters = new ArrayList();
        /// <summary>
        /// Set to true by LoadCacheItems in SQL mode when 'Details' rows exist in MproGeneric.
        /// </summary>
        private bool newDetailsFormat = false;

        public string LastError
        {
            get
            {
                return this.lastError;
            }
        }

        public bool ConnectionOK
        {
            get
            {
                return this.connectionOK;
            }
        }

        public string SqlBackupPath
        {
            get
            {
                return this.sqlBackupPath;
            }
        }
    }
}
