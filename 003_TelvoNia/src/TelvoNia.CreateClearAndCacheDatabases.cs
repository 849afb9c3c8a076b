/*
 * Manages the working goal database and the directory of databases, and builds cached goal data
 * and rolled-up values on top of them. CloseDatabase tears down the open connection and every
 * lookup cache. CreateDatabase and ClearDatabase restore a template backup through the directory
 * connection dircon, seed a Done choice through sqlcon, and register or reopen the result. The
 * directory helpers read rows of dsDir to choose connection strings and indexes. Most goal methods
 * have two branches: a remote call through mpro7Net with mpro7NetGuid, or SQL on sqlcon. The
 * CacheSubGoals methods fill the shared cachedSubGoals DataSet, and GetCachedSubGoals reads it
 * back per parent.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Xml;

namespace TelvoNia
{
    public partial class TelvoNia
    {
        /// <summary>
        /// Empties the choices collection before calling GetChoices, so whatever GetChoices builds
        /// starts from an empty collection.
        /// </summary>
        public void ClearChoicesCache()
        {
            choices.Clear();
            GetChoices();
        }

        /// <summary>
        /// Releases the database connection and resets all cached lookup state. Errors are shown
        /// through MproAppEx.ShowError and are not rethrown, so callers cannot tell whether the
        /// close worked.
        /// </summary>
        public void CloseDatabase()
        {
            try
            {
                // The connection is closed and nulled only when it is open. A connection in any
                // other state is left assigned, but the caches below are still reset.
                if (sqlcon != null)
                {
                    if (sqlcon.State == ConnectionState.Open)
                    {
                        // we need to clear the db connection pools, or the old database will still be in memory
                        // when we delete it, which would cause failure of deletion and problems in the future
                        SqlConnection.ClearPool(sqlcon);
                        sqlcon.Close();
                        sqlcon = null;
                        isOpen = false;
                    }
                }
                // These well-known ids and lookup tables belong to the closed database. They are
                // cleared on every path so that values from the old database cannot leak into the
                // next one.
                goalBehindGuid = Guid.Empty;
                goalDoneGuid = Guid.Empty;
                goalNotStartedGuid = Guid.Empty;
                goalOnTrackGuid = Guid.Empty;
                todoDoneGuid = Guid.Empty;
                systemAllGroup = Guid.Empty;
                systemAllMeeting = Guid.Empty;
                systemAllUser = Guid.Empty;
                listLookupTable.Clear();
                choiceLookupTable.Clear();
                choiceTextLookupTable.Clear();
                listShowColorLookupTable.Clear();
                choiceColorLookupTable.Clear();
                choiceListLookupTable.Clear();
                choices.Clear();
                binaryConfig.Clear();
                config.Clear();
                groupNames.Clear();
                loadedItems.Clear();
                allUsers.Clear();
                // The cached sub-goal DataSet is dropped here, so GetCachedSubGoals would throw
                // until one of the CacheSubGoals methods fills it again.
                cachedSubGoals = null;

                // In remote mode the server-side app instance is destroyed, then the remote log is
                // finished and closed. Failures in that log cleanup are swallowed so that isOpen
                // is still reset.
                if (UseMpro7Net)
                {
                    LogMpro7NetStart("DestroyApp", "");
                    mpro7Net.DestroyApp(mpro7NetGuid);
                    try
                    {
                        LogMpro7NetEnd();
                        mpro7NetLog.Flush();
                        mpro7NetLog.Close();
                    }
                    catch { }
                }
                // Set again here because the flag must read false even when no open SQL connection
                // existed.
                isOpen = false;
            }
            catch (Exception exc)
            {
                MproAppEx.ShowError(exc);
            }
        }

        /// <summary>
        /// Creates a physical database from the template, registers it in the directory, and seeds
        /// it. Returns the new row's index in Directory.Tables[0], or -1 if the create, restore or
        /// directory insert fails. If the new row is not found after the reload, the value returned
        /// is the row count and not -1.
        /// </summary>
        public int CreateDatabase(string name, string descr)
        {
            string s,login,pass,newdbname,sguid,sncmd;
            Exception exc;
            System.Guid g;
            int ix;
            SqlTransaction transaction;

            login = sqlLogin;
            pass = sqlPass;

            g = System.Guid.NewGuid();
            // Takes the first eight hex digits of a fresh GUID as a uniqueness suffix. For
            // example, "Sales Plan" with a GUID starting 3f2a9c1b- becomes SalesPlan3f2a9c1b.
            sguid = g.ToString().Replace("-","").Substring(0,8);

            // create db
            newdbname = name.Replace(" ","") + sguid;
            newdbname = newdbname.Replace("'","");
            // Only letters, digits and underscores survive, because the name is pasted unquoted
            // into the DDL and file names below. A name of all punctuation leaves just the
            // eight-digit suffix.
            newdbname = new string(Array.FindAll(newdbname.ToCharArray(), ch => char.IsLetterOrDigit(ch) || ch == '_'));
            // sqlDataPath is concatenated directly with the file name, so it must already end with
            // a path separator for the .mdf and .ldf files to land inside that folder.
            s = "create database " + newdbname + " on ( name=" + newdbname + "_Data, filename='"+sqlDataPath+newdbname+"_data.mdf' ) log on ( name=" + newdbname + "_log, filename='"+sqlDataPath+newdbname+"_log.ldf')";
            SqlCommand cmd = new SqlCommand(s, dircon);


            // dircon is opened here. Each failure branch closes it before returning -1, and the
            // success path closes it after the directory search.
            dircon.Open();
            try
            {
                // we need a longer timeout for the next commands, as SQL server seems to  
                // take a long time to make the new database, so we'll assume 10 minutes is plenty here
                cmd.CommandTimeout = 600;
                cmd.ExecuteNonQuery();
            }
            catch(Exception ex)
            {
                exc = ex;
                MproAppEx.ShowError(exc);
                dircon.Close();
                return -1;
            }

            // restore template
            s = "RESTORE DATABASE " + newdbname + " from disk='"+sqlTemplate + "' with replace, move 'Mpro7Template' to '" + sqlDataPath + newdbname + "_data.mdf', move 'Mpro7Template_Log' to '"+sqlDataPath+newdbname+"_log.ldf'"
                ;
            cmd.CommandText = s;
            try
            {
                // we need a longer timeout for the next commands, as SQL server seems to  
                // take a long time to make the new database, so we'll assume 10 minutes is plenty
                cmd.CommandTimeout = 600;
                cmd.ExecuteNonQuery();
            }
            catch(Exception ex)
            {
                exc = ex;
                MproAppEx.ShowError(exc);
                dircon.Close();
                return -1;
            }

            // now make entry
            sncmd = "insert into Databases (guid,name,description,dbo,dbopass,dbname,server) values (@guid,@name,@descr,@dbo,@dbopass,@dbname,@server)";

            // The directory row stores the current sqlLogin and sqlPass as the owner credentials.
            // Null credentials, description or server are stored as empty strings.
            transaction = dircon.BeginTransaction();
            try
            {
                cmd = new SqlCommand(sncmd, dircon, transaction);
                cmd.Parameters.AddWithValue("@guid", g.ToString());
                cmd.Parameters.AddWithValue("@name", name);
                cmd.Parameters.AddWithValue("@descr", descr ?? "");
                cmd.Parameters.AddWithValue("@dbo", login ?? "");
                cmd.Parameters.AddWithValue("@dbopass", pass ?? "");
                cmd.Parameters.AddWithValue("@dbname", newdbname);
                cmd.Parameters.AddWithValue("@server", sqlServer ?? "");
                cmd.CommandTimeout = 600;
                cmd.ExecuteNonQuery();

                transaction.Commit();
            }
            catch (Exception ex)
            {
                exc = ex;
                try
                {
                    transaction.Rollback();
                }
                catch { }
                MproAppEx.ShowError(exc);
                dircon.Close();
                return -1;
            }
            // The search below reads Directory.Tables[0], so it can only find the new row if
            // OpenDirectory has reloaded that table after the commit.
            OpenDirectory();

            // Counts rows up to the one whose dbname matches exactly, using a case-sensitive
            // comparison. With rows A, B and the new database, ix ends at 2.
            ix = 0;
            foreach (DataRow dr in Directory.Tables[0].Rows)
            {
                if ((string)dr["dbname"] == newdbname)
                {
                    break;
                }
                ix++;
            }

            dircon.Close();

            // now that we have directory entry, open the database and populate

            s = GetConnectionString(newdbname);
            // Replaces sqlcon with a connection to the new database; CheckDatabaseVersion then
            // runs against that database.
            sqlcon = new SqlConnection(s);
            sqlcon.Open();
            CheckDatabaseVersion();

            // we want to insert our own copy of the done choice, so when consumers look it up, they get it.
            transaction = sqlcon.BeginTransaction();
            try
            {
                // Reuses the command from the directory insert on the new connection and
                // transaction. The Parameters.Clear below removes its seven directory parameters,
                // because the choice insert uses literal values only.
                cmd.Connection = sqlcon;
                cmd.Transaction = transaction;
                try
                {
                    //current choice format
                    s = "insert into MproChoices (guid,datatype,deleted,system,list,mproid,xdata,defaultchoice,idx,text,description,color,timestamp) values('" + System.Guid.NewGuid().ToString() + "','Choice',0,0,'cf53a457-8d7e-412d-a6eb-13e4c0a64aeb',30070,'',0,0,'Done','This item is done'," + Color.Green.ToArgb().ToString(System.Globalization.CultureInfo.InvariantCulture) + ",0)";
                    cmd.CommandText = s;
                    cmd.Parameters.Clear();
                    cmd.CommandTimeout = 600;
                    cmd.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    exc = ex;
                    try
                    {
                        transaction.Rollback();
                    }
                    catch { }
                    // A failed seed insert is rolled back and shown, but the method still returns
                    // the directory index as if creation succeeded.
                    MproAppEx.ShowError(exc);
                }
            }
            finally
            {
                transaction.Dispose();
            }

            // The new database is left closed and isOpen is not changed here; callers must open it
            // themselves using the returned index.
            sqlcon.Close();
            return ix;
        }

        /// <summary>
        /// Only reset to false in this file; nothing here sets it to true.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
        }

        /// <summary>
        /// Wipes the active database by restoring the template over it, then seeds the Done choice
        /// and reopens it through OpenDatabase(activeDb). On a failed restore the features are
        /// switched back on and the original database is reopened unchanged.
        /// </summary>
        public void ClearDatabase()
        {
            string cdb, s, ccs;
            Exception exc;
            SqlTransaction transaction;

            // close the current database
            MproAppEx.CloseDatabase();
            // make sure we disable these features temporarily, we restore them on the newly opened
            // database
            MproAppEx.EnableAudit = false;
            MproAppEx.EnableRollup = false;
            MproAppEx.EnableDatabaseEvents = false;

            // The restore runs through the directory connection, since the target database itself
            // cannot be the connection's current database while it is overwritten.
            dircon.Open();
            // restore template over the current database, hopefully not in use yet...
            s = "RESTORE DATABASE " + ActiveDbDatabaseName + " from disk='" + sqlTemplate + "' with replace, move 'Mpro7Template' to '" + sqlDataPath + ActiveDbDatabaseName + "_data.mdf', move 'Mpro7Template_Log' to '" + sqlDataPath + ActiveDbDatabaseName + "_log.ldf'"
                ;
            SqlCommand cmd = new SqlCommand(s, dircon);
            try
            {
                cmd.CommandTimeout = 600;
                cmd.ExecuteNonQuery();
                // With SQL logins the restored database is handed to the owner recorded for the
                // active directory entry. sp_changedbowner acts on the current database, so dircon
                // switches into it and then back to its original database cdb. A failure here is
                // only shown; the restore still counts as done.
                if (!useTrustedConnection)
                {
                    cdb = dircon.Database;
                    dircon.ChangeDatabase(ActiveDbDatabaseName);
                    s = "EXEC sp_changedbowner @owner";
                    cmd.CommandText = s;
                    cmd.Parameters.AddWithValue("@owner", ActiveDbOwner ?? "");
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        exc = e;
                        MproAppEx.ShowError(exc);
                    }

                    dircon.ChangeDatabase(cdb);
                }
            }
            catch (Exception e)
            {
                exc = e;
                MproAppEx.ShowError(exc);
                cmd.Dispose();
                dircon.Close();
                MproAppEx.EnableDatabaseEvents = true;
                MproAppEx.EnableAudit = true;
                MproAppEx.EnableRollup = true;
                OpenDatabase(activeDb);
                return;
            }
            cmd.Dispose();
            dircon.Close();

            // now populate new one

            ccs = DirectoryConnection(activeDb);
            sqlcon = new SqlConnection(ccs);
            sqlcon.Open();
            CheckDatabaseVersion();

            // we want to insert our own copy of the done choice, so when consumers look it up, they get it.
            transaction = sqlcon.BeginTransaction();
            try
            {
                // s still holds the last directory command text at this point; it is replaced
                // before the command executes.
                cmd = new SqlCommand(s, sqlcon, transaction);
                try
                {
                    //current choice format
                    s = "insert into MproChoices (guid,datatype,deleted,system,list,mproid,xdata,defaultchoice,idx,text,description,color,timestamp) values('" + System.Guid.NewGuid().ToString() + "','Choice',0,0,'cf53a457-8d7e-412d-a6eb-13e4c0a64aeb',30070,'',0,0,'Done','This item is done'," + Color.Green.ToArgb().ToString(System.Globalization.CultureInfo.InvariantCulture) + ",0)";
                    cmd.CommandText = s;
                    cmd.Parameters.Clear();
                    cmd.CommandTimeout = 600;
                    cmd.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (Exception e)
                {
                    exc = e;
                    try
                    {
                        transaction.Rollback();
                    }
                    catch { }
                    MproAppEx.ShowError(exc);
                }

                cmd.Dispose();
            }
            finally
            {
                transaction.Dispose();
            }

            sqlcon.Close();

            // restore features
            MproAppEx.EnableDatabaseEvents = true;
            MproAppEx.EnableAudit = true;
            MproAppEx.EnableRollup = true;

            // reopen new cleared database...
            OpenDatabase(activeDb);
        }

        /// <summary>
        /// Registers an existing database in the directory table, including the remote flag that
        /// DirectoryConnection checks. Null strings are stored as empty. On failure the insert is
        /// rolled back and shown, and the caller gets no signal.
        /// </summary>
        public void AddDirectoryEntry(string name, string descr,
                    string dbname,
                    string server,
                    string uid,
                    string pwd,
                    bool remote)
        {
            string s;
            SqlTransaction transaction;
            Exception exc;
            System.Guid g;

            g = System.Guid.NewGuid();
            s = "insert into Databases (guid,name,description,dbo,dbopass,dbname,server,remote) values (@guid,@name,@descr,@dbo,@dbopass,@dbname,@server,@r)";


            dircon.Open();
            transaction = dircon.BeginTransaction();
            try
            {
                using (var cmd = new SqlCommand(s, dircon, transaction))
                {
                    cmd.Parameters.AddWithValue("@guid", g.ToString());
                    cmd.Parameters.AddWithValue("@name", name ?? "");
                    cmd.Parameters.AddWithValue("@descr", descr ?? "");
                    cmd.Parameters.AddWithValue("@dbo", uid ?? "");
                    cmd.Parameters.AddWithValue("@dbopass", pwd ?? "");
                    cmd.Parameters.AddWithValue("@dbname", dbname ?? "");
                    cmd.Parameters.AddWithValue("@server", server ?? "");
                    var parameter = cmd.Parameters.AddWithValue("@r", remote);
                    cmd.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            catch (Exception e)
            {
                exc = e;
                try
                {
                    transaction.Rollback();
                }
                catch { }
                MproAppEx.ShowError(exc);
            }
            dircon.Close();

        }


        public DataSet Directory
        {
            get
            {
                return dsDir;
            }
        }

        /// <summary>
        /// In web mode one database is always reported, whatever the directory table holds.
        /// </summary>
        public int DirectoryCount
        {
            get
            {
                if (isWeb)
                {
                    return 1;
                }
                else
                {
                    return Directory.Tables["dir"].Rows.Count;
                }
            }
        }

        /// <summary>
        /// Builds the connection string for directory row ix. Rows with remote = true get an
        /// explicit server/database/uid/pwd string from their own columns. Rows with remote false
        /// or null, as written by CreateDatabase, which omits that column, fall back to
        /// GetConnectionString with the row's dbname.
        /// </summary>
        public string DirectoryConnection(int ix)
        {
            string s;
            object objremote;

            DataRow dr;

            dr = Directory.Tables["dir"].Rows[ix];
            objremote = dr["remote"];
            if (objremote != System.DBNull.Value)
            {
                if ((bool)objremote)
                {
                    s = "server=" + (string)dr["server"] + ";database=" + (string)dr["dbname"] + ";uid=" + (string)dr["dbo"] + ";pwd=" + (string)dr["dbopass"] + ";";
                    return s;
                }
            }
            return GetConnectionString((string)dr["dbname"]);
        }
        /// <summary>
        /// Runs one scalar query on a freshly opened directory connection and closes it again.
        /// Errors are shown and null is returned, so null can mean either no result or a failure.
        /// </summary>
        public object ExecuteScalarDir(string sql)
        {
            object o = null;
            dircon.Open();
            SqlCommand cmd = new SqlCommand(sql, dircon);
            try
            {
                o = cmd.ExecuteScalar();
            }
            catch (System.Exception e)
            {
                MproAppEx.ShowError(e);
            }
            dircon.Close();
            return o;
        }
        /// <summary>
        /// Case-sensitive exact match on dbname, returning the zero-based row position, or -1 when
        /// no row matches.
        /// </summary>
        public int GetDatabaseIndex(string name)
        {
            int ix = 0;
            foreach (DataRow dr in Directory.Tables["dir"].Rows)
            {
                if ((string)dr["dbname"] == name)
                {
                    return ix;
                }
                ix++;
            }
            return -1;
        }

        /// <summary>
        /// Renumbers idx for the direct children of parent in title order, starting at 0, then
        /// repeats the same for each child's subtree. Does nothing in remote mode.
        /// </summary>
        public void SortGoalsByTitle(Guid parent)
        {
            string s, gl;
            int ix;
            Exception exc;
            SqlTransaction transaction;

            if (useMpro7Net)
            {
                return;
            }

            // SQL Server SUBSTRING starting at 0 with length 30 yields the first 29 characters, so
            // titles that share those characters keep no defined relative order.
            s = "select guid from MproGoals where parent=@prnt order by substring(title,0,30)";
            SqlDataAdapter da = new SqlDataAdapter(s, sqlcon);
            da.SelectCommand.Parameters.AddWithValue("@prnt", parent);
            da.SelectCommand.CommandTimeout = 600;
            DataSet ds = new DataSet();
            da.Fill(ds);
            da.Dispose();
            if(ds.Tables.Count > 0)
            {
                if(ds.Tables[0].Rows.Count > 0)
                {
                    gl = "";
                    ix = 0;
                    // One transaction covers all updates for this level together with its audit
                    // record, so a failure rolls back the whole level.
                    transaction = sqlcon.BeginTransaction();
                    try
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            // Builds a comma-terminated list of child ids in the new order, such
                            // as "a,b,c,", which is stored as the audit entry's array order.
                            gl += ((Guid)dr["guid"]).ToString() + ",";
                            s = "update MproGoals set idx=@idx where guid=@gui";
                            var cmd = new SqlCommand(s, sqlcon, transaction);
                            try
                            {
                                cmd.Parameters.AddWithValue("@idx", ix);
                                cmd.Parameters.AddWithValue("@gui", dr["guid"]);
                                cmd.CommandTimeout = 600;
                                cmd.ExecuteNonQuery();
                            }
                            finally
                            {
                                cmd.Dispose();
                            }
                            ix++;
                        }
                        if (MproAppEx.EnableAudit)
                        {
                            MproAudit a = new MproAudit(MproDataType.Goal, parent, "", MproAuditEntryType.ArrayOrder, gl, transaction, this);
                        }
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch { }
                        exc = e;
                        MproAppEx.ShowError(exc);
                    }
                    transaction.Dispose();
                    // Recursion happens after this level's transaction is closed, so each level
                    // commits on its own. Children are visited even if this level rolled back, and
                    // the recursion goes as deep as the goal tree.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        SortGoalsByTitle((Guid)dr["guid"]);
                    }
                }
            }

            ds.Dispose();

        }



        /// <summary>
        /// Returns the non-deleted goals flagged for resource allocation, either from the remote
        /// service or from a direct query.
        /// </summary>
        public DataSet GetGoalResourceData()
        {
            DataSet ds = null;
            if (useMpro7Net)
            {
                ds = GetMpro7NetDataSet("GetGoalResourceData");
            }
            else
            {
                ds = new DataSet();

                string s = "select guid,start,due,who,xdata from MproGoals where deleted=0 and resourceallocation=1";

                using (var da = new SqlDataAdapter(s, sqlcon))
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
                }
            }
            return ds;
        }

        /// <summary>
        /// Always calls the remote service and has no local branch. Null filters are sent as
        /// Guid.Empty.
        /// </summary>
        public void CacheSubGoals(ArrayList parents, bool hideDone, MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, Guid strategicGoal)
        {
            LogMpro7NetStart("CacheSubGoals", "Loading");
            cachedSubGoals = GetRemoteDataSet(mpro7Net.CacheSubGoals(mpro7NetGuid, SerializeArrayList(parents), hideDone, (viewFilter == null ? Guid.Empty : viewFilter.Id), (activeFilter == null ? Guid.Empty : activeFilter.Id), leadPerson, strategicGoal));
            LogMpro7NetEnd();
        }

        /// <summary>
        /// Replaces cachedSubGoals with the sub-goals of every parent in the list. Locally, each
        /// parent's results are added into the same DataSet, passed by ref, so the cache holds the
        /// union of all parents.
        /// </summary>
        public void CacheSubGoalsEx(ArrayList parents, bool hideDone, MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, Guid strategicGoal, string fields)
        {

            // The previous cache is disposed before a new one is built.
            if (cachedSubGoals != null)
            {
                cachedSubGoals.Dispose();
                cachedSubGoals = null;
            }

            if (useMpro7Net)
            {
                LogMpro7NetStart("CacheSubGoals", "Loading");
                cachedSubGoals = GetRemoteDataSet(mpro7Net.CacheSubGoalsEx(mpro7NetGuid, SerializeArrayList(parents), hideDone, (viewFilter == null ? Guid.Empty : viewFilter.Id), (activeFilter == null ? Guid.Empty : activeFilter.Id), leadPerson, strategicGoal, fields));
                LogMpro7NetEnd();
            }
            else
            {
                cachedSubGoals = new DataSet();
                foreach (Guid g in parents)
                {
                    GetFilteredSubGoalsEx(ref cachedSubGoals, g, hideDone, viewFilter, activeFilter, leadPerson, strategicGoal, fields);
                }
            }
        }

        /// <summary>
        /// Like CacheSubGoalsEx, but descends only to the level given as text in slvl. When
        /// pullExpanded is set it also hands back the list of goals that were expanded, by
        /// replacing the caller's parents list.
        /// </summary>
        public void CacheSubGoalsToLevelEx(ref ArrayList parents, bool hideDone, MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, string slvl, bool pullExpanded, Guid strategicGoal, string fields)
        {
            if (cachedSubGoals != null)
            {
                cachedSubGoals.Dispose();
                cachedSubGoals = null;
            }

            if (useMpro7Net)
            {
                LogMpro7NetStart("CacheSubGoals", "Loading");
                cachedSubGoals = GetRemoteDataSet(mpro7Net.CacheSubGoalsToLevelEx(mpro7NetGuid, SerializeArrayList(parents), hideDone, (viewFilter == null ? Guid.Empty : viewFilter.Id), (activeFilter == null ? Guid.Empty : activeFilter.Id), leadPerson, slvl, strategicGoal, fields));
                LogMpro7NetEnd();
                // pull a list of the expanded goals
                if (pullExpanded)
                {
                    parents = DeSerializeArrayList(GetMpro7NetZipData("GetExpandedGoals"));
                }
            }
            else
            {       
                cachedSubGoals = new DataSet();
                // ExpandedGoals is rebuilt on every call, and each top-level parent is recorded
                // before its subtree is walked.
                ExpandedGoals.Clear();
                // A non-numeric slvl makes Convert throw, and the level stays 999, meaning
                // effectively unlimited. A null slvl converts to 0 instead. The value is copied
                // into clv for each parent.
                int lvl = 999;
                try
                {
                    lvl = Convert.ToInt32(slvl);
                }
                catch
                { }
                foreach (Guid g in parents)
                {
                    int clv = lvl;
                    ExpandedGoals.Add(g);
                    // this guy uses up the supplied lvl so we can't use it again in the foreach
                    GetFilteredSubGoalsToLevelEx(ref cachedSubGoals, g, hideDone, viewFilter, activeFilter, leadPerson, ref clv, strategicGoal, fields);
                }
                // pull a list of the expanded goals
                if (pullExpanded)
                {
                    // The caller's list becomes the ExpandedGoals object itself, not a copy, so
                    // the next call's Clear also empties the list the caller received.
                    parents = ExpandedGoals;
                }
            }
        }

        /// <summary>
        /// Remote-only variant of CacheSubGoalsToLevelEx without a field list; it fetches the
        /// expanded-goal list from the service when pullExpanded is set.
        /// </summary>
        public void CacheSubGoalsToLevel(ref ArrayList parents, bool hideDone, MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, string slvl, bool pullExpanded, Guid strategicGoal)
        {
            LogMpro7NetStart("CacheSubGoals", "Loading");
            cachedSubGoals = GetRemoteDataSet(mpro7Net.CacheSubGoalsToLevel(mpro7NetGuid, SerializeArrayList(parents), hideDone, (viewFilter == null ? Guid.Empty : viewFilter.Id), (activeFilter == null ? Guid.Empty : activeFilter.Id), leadPerson, slvl, strategicGoal));
            LogMpro7NetEnd();
            // pull a list of the expanded goals
            if (pullExpanded)
            {
                parents = DeSerializeArrayList(GetMpro7NetZipData("GetExpandedGoals"));
            }
        }

        /// <summary>
        /// Returns a new DataSet with the cached schema, holding only the rows whose parent equals
        /// the given id, sorted by idx. cachedSubGoals must already be filled by a Cache method, or
        /// this throws. Clone copies structure only, so ImportRow is what copies each matching row.
        /// </summary>
        public DataSet GetCachedSubGoals(Guid parent)
        {
            DataSet ds;
            DataSet ds1;
            DataRow[] drs;
            ds = cachedSubGoals.Clone();

            if (cachedSubGoals.Tables.Count > 0)
            {
                drs = cachedSubGoals.Tables[0].Select("[parent]='" + parent.ToString() + "'", "idx");
                for (int ix = 0; ix < drs.Length; ix++)
                {
                    ds.Tables[0].ImportRow(drs[ix]);
                }
            }

            ds1 = ds;
            ds = null;
            return ds1;
        }


        /// <summary>
        /// Returns one past the highest idx among parent's children. With children at 0, 1 and 4 it
        /// returns 5; with no children, or only null indexes, -1 + 1 gives 0. In remote mode the
        /// service's value is returned without the increment.
        /// </summary>
        public int GetNextGoalIndex(Guid parent)
        {
            int ix = -1;

            if (useMpro7Net)
            {
                ix = (int)GetMpro7NetObject("GetNextGoalIndex", new string[]
                            {
                               "parent", parent.ToString()
                            });
                            
            }
            else
            {
                string s = "select top 1 idx from MproGoals where parent=@gui order by idx desc";
                using (var cmd = new SqlCommand(s, sqlcon))
                {
                    cmd.Parameters.AddWithValue("@gui", parent);
                    object o = cmd.ExecuteScalar();
                    if (o != null)
                    {
                        if (o != System.DBNull.Value)
                        {
                            ix = ((int)o);
                        }
                    }
                }
                ix++;
            }
            return ix;
        }

        /// <summary>
        /// Returns the goal's stored idx, or -1 when the goal does not exist or its idx is null.
        /// </summary>
        public int GetGoalIndex(Guid guid)
        {
            int ix = -1;

            if (useMpro7Net)
            {
                ix = (int)GetMpro7NetObject("GetGoalIndex", new string[]
                            {
                               "guid", guid.ToString()
                            });
                            
            }
            else
            {

                string s = "select idx from MproGoals where guid=@gui";
                using (var cmd = new SqlCommand(s, sqlcon))
                {
                    cmd.Parameters.AddWithValue("@gui", guid);
                    object o = cmd.ExecuteScalar();
                    if (o != null)
                    {
                        if (o != System.DBNull.Value)
                        {
                            ix = ((int)o);
                        }
                    }
                }
            }
            return ix;
        }

        /// <summary>
        /// Computes the value a goal shows for field fi by rolling up its direct sub-goals
        /// according to fi.RollType. In remote mode the service computes it instead. Dates use the
        /// 1899-01-01 value as their "no date" result.
        /// </summary>
        public object GetRollupValue(Guid guid, FieldInfo fi)
        {
            object rv = null;
            DataSet sgs;
            DateTime date;
            DataRow dr;
            DateTime ldt;
            int max;
            Guid maxg;
            int ix;
            decimal sumd;

            string xml;
            string sc;
            SqlCommand cmd;

            int count;
            XmlDocument xd;
            MproScoreBasis scoreBasis;
            int weight;
            int wsum;
            string wss;
            XmlDocument d;
            XmlNode wsn;
            decimal weightF;


            if (useMpro7Net)
            {
                rv = GetMpro7NetObject("GetRollupValue", new string[]
                {
                    "guid", guid.ToString(),
                    "FieldType", fi.FieldType.ToString(),
                    "FieldName", fi.FieldName,
                    "RollType", fi.RollType.ToString()
                });
                return rv;
            }
            // With no children, each field type gets its empty value: decimal 0, the 1899 date, or
            // the default status or risk choice. Other field types and other GUID field names
            // return null.
            sgs = GetSubGoals(guid, false, false);
            if (sgs.Tables["goals"].Rows.Count == 0)
            {
                switch (fi.FieldType)
                {
                    case FieldInfo.FieldDataType.Decimal:
                        rv = new Decimal(0);
                        break;
                    case FieldInfo.FieldDataType.Date:
                        rv = new DateTime(1899, 1, 1);
                        break;
                    case FieldInfo.FieldDataType.GUID:
                        switch (fi.FieldName)
                        {
                            case "status":
                                rv = GetDefaultChoice(30); // default status
                                break;
                            case "risk":
                                rv = GetDefaultChoice(40); //default risk
                                break;
                        }
                        break;
                }
                return rv;
            }
            switch (fi.RollType)
            {
                // Takes the latest child due date. If none is later than DateTime.MinValue, the
                // 1899 placeholder is returned; otherwise the value is converted with
                // MproAppEx_.ToLocalTime.
                case FieldInfo.FieldRollType.DueDate:
                    date = DateTime.MinValue;
                    foreach (DataRow dr_loopVariable in sgs.Tables["goals"].Rows)
                    {
                        dr = dr_loopVariable;
                        ldt = (DateTime)dr["due"];
                        if (ldt > date)
                        {
                            date = ldt;
                        }
                    }
                    if (date == DateTime.MinValue)
                    {
                        rv = new System.DateTime(1899, 1, 1);
                    }
                    else
                    {
                        rv = MproAppEx_.ToLocalTime(date);
                    }
                    break;
                // Takes the earliest child start date. Years of 1900 and earlier are skipped so
                // that children holding the 1899 placeholder never win; if every child is skipped,
                // the placeholder is returned.
                case FieldInfo.FieldRollType.StartDate:
                    date = DateTime.MaxValue;
                    foreach (DataRow dr_loopVariable in sgs.Tables["goals"].Rows)
                    {
                        dr = dr_loopVariable;
                        ldt = (DateTime)dr["start"];
                        if (ldt.Year > 1900 && ldt < date)
                        {
                            date = ldt;
                        }
                    }
                    if (date == DateTime.MaxValue)
                    {
                        rv = new System.DateTime(1899, 1, 1);
                    }
                    else
                    {
                        rv = MproAppEx_.ToLocalTime(date);
                    }
                    break;
                // Picks the child choice whose GetChoiceIndex is highest, skipping children whose
                // "<field>ignore" column is true. With indexes 1, 3 and 2 the choice at index 3
                // wins. max starts at -2 so any real index, even -1, beats it; if every child is
                // ignored, the default choice is used.
                case FieldInfo.FieldRollType.Index:
                    max = -2;
                    maxg = Guid.Empty;
                    foreach (DataRow dr_loopVariable in sgs.Tables["goals"].Rows)
                    {
                        dr = dr_loopVariable;
                        if ((bool)dr[fi.FieldName + "ignore"])
                        {
                            continue;
                        }
                        ix = GetChoiceIndex((Guid)(dr[fi.FieldName]));
                        if (ix > max)
                        {
                            max = ix;
                            maxg = (Guid)dr[fi.FieldName];
                        }
                    }
                    if (max == -2)
                    {
                        switch (fi.FieldName)
                        {
                            case "status":
                                rv = GetDefaultChoice(30); // default status
                                break;
                            case "risk":
                                rv = GetDefaultChoice(40); //default risk
                                break;
                        }
                    }
                    else
                    {
                        rv = maxg;
                    }
                    break;
                // Plain sum of the children's values; each child must hold a non-null decimal, or
                // the cast throws out of the method.
                case FieldInfo.FieldRollType.Number:
                    sumd = new decimal(0);
                    foreach (DataRow dr_loopVariable in sgs.Tables["goals"].Rows)
                    {
                        dr = dr_loopVariable;
                        sumd += (decimal)dr[fi.FieldName];
                    }
                    rv = sumd;
                    break;
                // Starts from the goal's own hours from GetGoalHours, then adds every child's
                // value.
                case FieldInfo.FieldRollType.Cumulative:
                    sumd = GetGoalHours(guid, null);
                    foreach (DataRow dr_loopVariable in sgs.Tables["goals"].Rows)
                    {
                        dr = dr_loopVariable;
                        sumd += (decimal)dr[fi.FieldName];
                    }
                    rv = sumd;
                    break;
                // The goal's own xdata picks the scoring rule. An empty xdata returns 0, and rv is
                // reused only as a temporary until it is set to sumd.
                case FieldInfo.FieldRollType.Score:
                    sumd = new decimal(0);
                    xml = "";
                    sc = "select xdata from MproGoals where guid=@gui";
                    cmd = new SqlCommand(sc, sqlcon);
                    try
                    {
                        cmd.Parameters.AddWithValue("@gui", (object)guid);
                        rv = cmd.ExecuteScalar();
                        if (rv != System.DBNull.Value)
                        {
                            xml = (string)rv;
                        }
                    }
                    finally
                    {
                        cmd.Dispose();
                    }
                    count = sgs.Tables["goals"].Rows.Count;
                    if (xml != "")
                    {
                        try
                        {
                            xd = new XmlDocument();
                            xd.LoadXml(xml);
                            // Results is used when the score element has no scorebasis attribute.
                            // A missing score element throws inside this try, and the outer catch
                            // leaves whatever sum has been reached, which is 0 if nothing was
                            // added.
                            scoreBasis = MproScoreBasis.Results;
                            if (xd.DocumentElement.SelectSingleNode("score").Attributes["scorebasis"] != null)
                            {
                                scoreBasis = (MproScoreBasis)Enum.Parse(typeof(MproScoreBasis), xd.DocumentElement.SelectSingleNode("score").Attributes["scorebasis"].Value);
                            }
                            switch (scoreBasis)
                            {
                                case MproScoreBasis.Results:
                                    sc = "select score from MproGoals where guid=@gui";
                                    cmd = new SqlCommand(sc, sqlcon);
                                    try
                                    {
                                        cmd.Parameters.AddWithValue("@gui", (object)guid);
                                        rv = cmd.ExecuteScalar();
                                        if (rv != System.DBNull.Value)
                                        {
                                            sumd = (decimal)rv;
                                        }
                                    }
                                    finally
                                    {
                                        cmd.Dispose();
                                    }
                                    break;
                                // Averages the score column of children whose xdata contains
                                // "<score". Scores 80 and 60, plus one child without a score, give
                                // 70. If no child qualifies, the result stays 0.
                                case MproScoreBasis.SubGoalAverage:
                                    if (count > 0)
                                    {
                                        weight = 0;
                                        foreach (DataRow dr_loopVariable in sgs.Tables["goals"].Rows)
                                        {
                                            dr = dr_loopVariable;
                                            if (dr["xdata"] != System.DBNull.Value)
                                            {
                                                if (((string)dr["xdata"]).IndexOf("<score") >= 0)
                                                {
                                                    sumd += (decimal)dr["score"];
                                                    weight++;
                                                }
                                            }
                                        }
                                        if (weight > 0)
                                        {
                                            sumd /= weight;
                                        }
                                    }
                                    break;
                                // Children whose xdata is null, empty, unparsable or without a
                                // score element are skipped entirely. Scores 80 at weight 100 and
                                // 50 at weight 200 give (8000 + 10000) / 300 = 60.
                                case MproScoreBasis.SubGoalWeightedAverage:
                                    if (count > 0)
                                    {
                                        wsum = 0;
                                        foreach (DataRow dr_loopVariable in sgs.Tables["goals"].Rows)
                                        {
                                            dr = dr_loopVariable;
                                            // A child's weight defaults to 100 when its weight
                                            // attribute does not parse, and the weight used is
                                            // added to both the sum and the divisor.
                                            weight = 100;
                                            if (dr["xdata"] != System.DBNull.Value)
                                            {
                                                wss = (string)dr["xdata"];
                                                if (wss != "")
                                                {
                                                    try
                                                    {
                                                        d = new XmlDocument();
                                                        wsn = null;
                                                        d.LoadXml(wss);
                                                        wsn = d.DocumentElement.SelectSingleNode("score");
                                                        if (wsn == null)
                                                        {
                                                            continue;
                                                        }
                                                        try
                                                        {
                                                            weight = Convert.ToInt32(wsn.Attributes["weight"].Value);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        continue;
                                                    }
                                                    wsum += weight;
                                                    sumd += (decimal)dr["score"] * (decimal)weight;
                                                }
                                            }
                                        }
                                        if (wsum > 0)
                                        {
                                            sumd /= wsum;
                                        }
                                    }
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }
                    rv = sumd;
                    break;
                // RollDown leaves rv null; no value is derived from the children.
                case FieldInfo.FieldRollType.RollDown:
                    break;
                // Weights are percentages: each child adds value × weight / 100. A value of 10
                // with weight 50 adds 5, and the weights need not total 100.
                case FieldInfo.FieldRollType.Weighted:
                    sumd = new decimal(0);
                    foreach (DataRow dr_loopVariable in sgs.Tables["goals"].Rows)
                    {
                        dr = dr_loopVariable;
                        weightF = (decimal)dr["weight"];
                        sumd += ((decimal)dr[fi.FieldName]) * (weightF / 100);
                    }
                    rv = sumd;
                    break;
            }

            return rv;
        }

        #region event handling

        /// <summary>
        /// The add and remove accessors are Synchronized, so they lock on this instance, and
        /// concurrent subscribers cannot lose each other's handlers while the delegate is combined
        /// or removed.
        /// </summary>
        public event ItemDeleted MproItemDeleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onItemDeleted += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onItemDeleted -= value;
            }
        }

        /// <summary>
        /// Same instance-locked subscription pattern as MproItemDeleted, for the item-updated
        /// delegate.
        /// </summary>
        public event ItemUpdated MproItemUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onItemUpdated += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onItemUpdated -= value;
            }
        }

        /// <summary>
        /// Same instance-locked subscription pattern, for the delegate raised for remote service
        /// events.
        /// </summary>
        public event Mpro7NetEvent MproMpro7NetEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onMpro7NetEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onMpro7NetEvent -= value;
            }
        }

        #endregion
    }
}
