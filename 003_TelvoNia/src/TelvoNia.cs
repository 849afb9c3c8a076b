/*
 * Routes the program's item reads, inserts and updates either to a remote service or straight to
 * SQL Server, depending on useMpro7Net. On the direct path each query is parameterized and run on
 * the shared connection sqlcon. Writes open a transaction so that the data change and its audit
 * rows commit or roll back together. On the remote path a small XML request names the function and
 * its arguments, and the reply comes back as bytes that may be zip-compressed; a binary formatter
 * limited by Mpro7NetBinder turns them into a DataSet. Some updates trigger follow-up work:
 * holiday settings recompute working-day figures, time card changes recompute goal hours and
 * filter changes reload filters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Chilkat;

namespace TelvoNia
{
    public partial class TelvoNia
    {
        const int databaseVersion = 22; // update on change to MproDataset
        string connectionString;
        /// <summary>
        /// Connection used by every direct query and transaction in this class; each write method
        /// begins its own transaction on it, so a second write cannot start while one is still open
        /// on the same connection.
        /// </summary>
        SqlConnection sqlcon;
        SqlConnection dircon;
        DataSet dsDir;
        string sqlServer;
        string sqlDataPath;
        string sqlTemplatePath;
        string sqlBackupPath;
        string sqlTemplate;
        string sqlLogin;
        string sqlPass;
        string sqlDirTemplate;
        Guid goalDoneGuid;
        Guid goalBehindGuid;
        Guid goalNotStartedGuid;
        Guid goalOnTrackGuid;
        Guid todoDoneGuid;
        Guid nullStatus;
        Guid nullRisk;

        ItemDeleted onItemDeleted;
        /// <summary>
        /// Raised by UpdateItem after an update when MproAppEx.EnableDatabaseEvents is set; it is
        /// invoked without a null check, so it has to be assigned before such updates run.
        /// </summary>
        ItemUpdated onItemUpdated;
        Mpro7NetEvent onMpro7NetEvent; // mpro 7 item changed event

        public MproAppEx_ MproAppEx
        {
            get { return mproAppEx; }
        }

        public bool BuildError
        {
            get { return buildError; }
        }
        
        //////////////////////////////////////////////////////////////////

        public Guid FindGeneric(string type, string tag)
        {
            Guid res = Guid.Empty;
            // In remote mode the service's answer is unboxed straight to a Guid, so the service
            // has to return a Guid on every call, including when nothing matches.
            if (useMpro7Net)
            {
                res = (Guid)GetMpro7NetObject("FindGeneric", "type", type, "tag", tag);
            }
            else
            {
                // The tag is compared with LIKE, so % and _ in the argument act as wildcards;
                // deleted rows are left out.
                string command = "select guid from MproGeneric where deleted=0 and type=@type and tag like @tag";
                SqlCommand cmd = new SqlCommand(command, sqlcon);
                try
                {
                    cmd.Parameters.AddWithValue("@type", type);
                    cmd.Parameters.AddWithValue("@tag", tag);

                    // ExecuteScalar yields the first column of the first row, so with several
                    // matches one of them is returned, and with none (or a NULL guid) the result
                    // stays Guid.Empty.
                    object o = cmd.ExecuteScalar();
                    if (o != null && o != System.DBNull.Value)
                    {
                        res = (Guid)o;
                    }
                }
                finally { if (cmd != null) (cmd as IDisposable).Dispose(); }
            }
            return res;
        }

        public DataSet GetGenericByType(string type)
        {
            DataSet ds = null;
            if (useMpro7Net)
            {
                // Remote mode sends the type as a name/value pair; GetMpro7NetDataSet builds the
                // request.
                ds = GetMpro7NetDataSet("GetGenericByType", "type", type);
            }
            else
            {
                ds = new DataSet();
                string select = "Select * from MproGeneric where type=@type and deleted=0";
                SqlDataAdapter da = new SqlDataAdapter(select, sqlcon);
                try
                {
                    // CommandTimeout is in seconds, so a query here may run up to ten minutes
                    // before it fails.
                    da.SelectCommand.CommandTimeout = 600;
                    da.SelectCommand.Parameters.AddWithValue("@type", type);
                    // Fill without a table name puts the rows in a table called "Table".
                    da.Fill(ds);
                }
                finally { if (da != null) (da as IDisposable).Dispose(); }
            }

            return ds;
        }
        /// <summary>
        /// Fills itm.Dr with the item's row; in remote mode it checks the loadedItems cache first.
        /// </summary>
        public void LoadItem(MproItem itm, Guid guid)
        {           
            if (UseMpro7Net)
            {
                // look for item in cache first
                DataRow dr = (DataRow)loadedItems[guid];
                // A null entry means the row was never fetched or was cleared by UpdateItem, and
                // either case forces a fresh fetch from the service.
                if (dr != null)
                {
                    itm.Dr = dr;
                }
                else
                {
                    LogMpro7NetStart("LoadItem", itm.DataType.ToString());
                    DataSet ds = GetRemoteDataSet(mpro7Net.LoadItem(mpro7NetGuid, itm.DataType.ToString(), guid));
                    // Rows[0] throws when the service returns a set with no rows.
                    itm.Dr = ds.Tables[0].Rows[0];

                    // add to our remote item cache
                   loadedItems[guid] = itm.Dr;

                   LogMpro7NetEnd();
                }
            }
            else
            {
                DataSet ds = new DataSet();
                // The table name comes from GetTableName and is joined into the text; only the
                // guid is a parameter.
                string select = "select * from " + GetTableName(itm.DataType) + " where guid=@guid";
                using (SqlDataAdapter da = new SqlDataAdapter(select, sqlcon))
                {
                    da.SelectCommand.Parameters.AddWithValue("@guid", guid);
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
                    // This path has no cache, and a guid with no row makes Rows[0] throw
                    // IndexOutOfRangeException.
                    itm.Dr = ds.Tables[0].Rows[0];
                }
            }
        }
        
        public void InsertItem(MproItem itm, Guid guid)
        {
            if (UseMpro7Net)
            {
                LogMpro7NetStart("InsertItem", itm.DataType.ToString());
                // The service returns the new row as serialized bytes, and the first row of the
                // decoded set becomes itm.Dr.
                DataSet ds = GetRemoteDataSet(mpro7Net.InsertItem(mpro7NetGuid, itm.DataType.ToString(), guid));
                itm.Dr = ds.Tables[0].Rows[0];
                LogMpro7NetEnd();
            }
            else
            {
                DataSet ds = new DataSet();
                SqlDataAdapter da = GetInsertAdapter(itm, guid);
                SqlTransaction trans = sqlcon.BeginTransaction();
                try
                {
                    // A command on a connection with an open transaction has to carry that
                    // transaction, so the adapter's select command is enlisted before Fill.
                    da.SelectCommand.Transaction = trans;
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
                    itm.Dr = ds.Tables[0].Rows[0];

                    // do audit
                    if (MproAppEx.EnableAudit)
                    {
                        // The audit entry gets the same transaction, so it is committed or rolled
                        // back together with the insert; it carries no field name or value.
                        MproAudit ma = new MproAudit(itm.DataType, itm.Id, MproAppEx.LoginUser, "", MproAuditEntryType.Insert, "", trans, this);
                    }

                    trans.Commit();
                }
                catch (Exception ex)
                {
                    // A failing rollback is ignored so that the original exception is the one
                    // reported.
                    try { trans.Rollback(); }
                    catch { }
                    // The error is shown and not rethrown, so the caller gets no exception from a
                    // failed insert.
                    MproAppEx.ShowError(ex);
                }
            }
        }

        public void UpdateItem(MproItem itm)
        {
            // Each entry in changed names an edited column through FieldName; the new values are
            // read from itm.Dr.
            ArrayList changed = itm.Changed;

            // With nothing changed there is no write, no cache clear and no ItemUpdated event.
            if (changed.Count == 0)
                return;

            if (UseMpro7Net)
            {
                LogMpro7NetStart("UpdateItem", itm.DataType.ToString());

                // Gathers the row's present value of each changed field in the same order as
                // changed, so the two serialized lists pair up by position.
                ArrayList oldData = new ArrayList();
                foreach(FieldInfo fi in changed)
                {
                    oldData.Add(itm.Dr[fi.FieldName]);
                }

                mpro7Net.UpdateItem(mpro7NetGuid, itm.DataType.ToString(), SerializeArrayList(oldData), SerializeArrayList(changed), itm.Id);

                // trash the remote item cache
                loadedItems[itm.Id] = null;

                LogMpro7NetEnd();
            }
            else
            {
                string command = "";
                SqlCommand cmd = new SqlCommand(command, sqlcon);
                try
                {
                    // Example: with changed fields name and status the finished text is "update T
                    // set timestamp=@ticks,name=@d0,status=@d1 where guid=@gui", where T comes
                    // from GetTableName. The timestamp is always set to DateTime.UtcNow.Ticks,
                    // whichever fields changed.
                    command = "update " + GetTableName(itm.DataType) + " set timestamp=@ticks,";
                    cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                    int i = 0;
                    foreach (FieldInfo fi in changed)
                    {
                        if (i != 0) command += ",";
                        string num = "@d" + i;
                        // Column names are joined into the text from FieldName, while values go in
                        // as @d0, @d1 and so on, taken from itm.Dr.
                        command += fi.FieldName + "=" + num;
                        cmd.Parameters.AddWithValue(num, itm.Dr[fi.FieldName]);
                        i++;
                    }
                    command += " where guid=@gui";
                    cmd.Parameters.AddWithValue("@gui", itm.Id);

                    SqlTransaction trans = sqlcon.BeginTransaction();
                    try
                    {
                        // The text is built in a local string and only assigned here, just before
                        // execution.
                        cmd.CommandText = command;
                        cmd.Transaction = trans;
                        cmd.ExecuteNonQuery();

                        // do audit
                        if (MproAppEx.EnableAudit)
                        {
                            foreach (FieldInfo fi in changed)
                            {
                                // One audit row per changed field holds that field's new value as
                                // text from DataToString, inside the same transaction as the
                                // update.
                                MproAudit ma = new MproAudit(itm.DataType, itm.Id, MproAppEx.LoginUser, fi.FieldName, MproAuditEntryType.Update, DataToString(fi, itm.Dr), trans, this);
                            }
                        }

                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        try { trans.Rollback(); }
                        catch { }
                        // After the rollback the exception is rethrown, so unlike InsertItem a
                        // failed update reaches the caller, and the working-days refresh and event
                        // below are skipped.
                        throw ex;
                    }
                }
                finally { if (cmd != null) (cmd as IDisposable).Dispose(); }

                // update the working days and percent capacity etc. if one their fields changed
                if (itm.DataType == MproDataType.Generic)
                {
                    MproGeneric gen = itm as MproGeneric;
                    // Only the generic with type "workingdays" and tag "holidays" triggers the
                    // recomputation. It runs after the commit and only on the direct path.
                    if (gen.Type == "workingdays" && gen.Tag == "holidays")
                    {
                        RefreshWorkingDays();
                    }
                }
            }

            // The event fires for remote and direct updates alike, once per call, with the Update
            // entry type.
            if (MproAppEx.EnableDatabaseEvents)
                onItemUpdated(this, new MproItemEventArgs(itm.DataType, itm.Id, MproAuditEntryType.Update));
        }

        void RefreshWorkingDays()
        {
            // Recomputes, in this order, goal durations, allocated hours and percent resourced.
            RefreshGoalDurations();
            RefreshAllocatedHours();
            RefreshPercentResourced();
        }


        public DataSet LoadItemEx(MproDataType dataType, Guid guid)
        {
            // Direct-only counterpart of LoadItem that returns the filled set instead of setting a
            // row; when no row matches, the set holds an empty table and nothing throws.
            DataSet ds = new DataSet();
            string select = "select * from " + GetTableName(dataType) + " where guid=@guid";
            using (SqlDataAdapter da = new SqlDataAdapter(select, sqlcon))
            {
                da.SelectCommand.Parameters.AddWithValue("@guid", guid);
                da.SelectCommand.CommandTimeout = 600;
                da.Fill(ds);
            }
            return ds;
        }

        public DataSet InsertItemEx(MproItem itm, Guid guid)
        {
            // Same transaction and audit steps as the direct InsertItem, but using blocks dispose
            // the adapter and transaction and the set is returned. After a failure the error is
            // shown and the set is returned as it stands.
            DataSet ds = new DataSet();
            using (SqlDataAdapter da = GetInsertAdapter(itm, guid))
            {
                using (SqlTransaction trans = sqlcon.BeginTransaction())
                {
                    try
                    {
                        da.SelectCommand.Transaction = trans;
                        da.SelectCommand.CommandTimeout = 600;
                        da.Fill(ds);
                        itm.Dr = ds.Tables[0].Rows[0];

                        // do audit
                        if (MproAppEx.EnableAudit)
                        {
                            MproAudit ma = new MproAudit(itm.DataType, itm.Id, MproAppEx.LoginUser, "", MproAuditEntryType.Insert, "", trans, this);
                        }
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        try { trans.Rollback(); }
                        catch { }
                        MproAppEx.ShowError(ex);
                    }
                }
            }
            return ds;
        }

        public void UpdateItemEx(MproDataType dataType, ArrayList dr, ArrayList changed, Guid guid)
        {
            // dr holds the new values by position: dr[i] belongs to changed[i], both for the
            // update parameters and for the audit text.
            string command = "";
            using (SqlCommand cmd = new SqlCommand(command, sqlcon))
            {
                // changed must not be empty, because a field assignment has to follow the comma
                // after the timestamp; unlike UpdateItem, this method has no early return for an
                // empty list.
                command = "update " + GetTableName(dataType) + " set timestamp=@ticks,";
                cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                int i = 0;
                foreach (FieldInfo fi in changed)
                {
                    if (i != 0) command += ",";
                    string num = "@d" + i;
                    command += fi.FieldName + "=" + num;
                    cmd.Parameters.AddWithValue(num, dr[i]);
                    i++;
                }
                command += " where guid=@gui";
                cmd.Parameters.AddWithValue("@gui", guid);

                SqlTransaction trans = sqlcon.BeginTransaction();
                try
                {
                    cmd.CommandText = command;
                    cmd.Transaction = trans;
                    cmd.ExecuteNonQuery();
                    // do audit
                    if (MproAppEx.EnableAudit)
                    {
                        // i is reset so that each audit value lines up with its field in changed
                        // again.
                        i = 0;
                        foreach (FieldInfo fi in changed)
                        {
                            MproAudit ma = new MproAudit(dataType, guid, MproAppEx.LoginUser, fi.FieldName, MproAuditEntryType.Update, DataToString(fi, dr[i]), trans, this);
                            i++;
                        }
                    }
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    try { trans.Rollback(); }
                    catch { }
                    throw ex;
                }
                finally { if (trans != null) (trans as IDisposable).Dispose(); }
            }

            // After a filter or criteria update the filters are reloaded with LoadFilters.
            if (dataType == MproDataType.Filter || dataType == MproDataType.Criteria)
            {
                LoadFilters();
            }

            // update the working days and percent capacity etc. if one their fields changed
            if (dataType == MproDataType.Generic)
            {
                // Only the guid is known here, so the generic is loaded again to read its type and
                // tag before the working-days check.
                MproGeneric dr1 = new MproGeneric(MproAppEx);
                dr1.Load(guid);
                if (dr1.Type == "workingdays" && dr1.Tag=="holidays")
                {
                    RefreshWorkingDays();
                }
            }
        }

        public void UpdateTimeCardEx(ArrayList dr, ArrayList changed, Guid guid)
        {
            if (changed.Count == 0) return;

            bool bGuidChanged = false;
            Guid goalOld = Guid.Empty;
            Guid goalGuid = Guid.Empty;
            int i = 0;
            // Finds the first changed field named "goal". The loop breaks before i is incremented,
            // so i is that field's index and dr[i] the card's new goal.
            foreach (FieldInfo fi in changed)
            {
                if (fi.FieldName == "goal")
                {
                    bGuidChanged = true;
                    goalGuid = (Guid)dr[i];
                    break;
                }
                i++;
            }

            string command = "";
            SqlCommand cmd = new SqlCommand(command, sqlcon);
            try
            {
                // When the goal is being changed, the old goal is read before the update
                // overwrites it, so that the goal the card leaves can have its hours recomputed.
                if (bGuidChanged)
                {
                    command = "select goal from MproTimeCards where guid=@gui";
                    cmd.CommandText = command;
                    cmd.Parameters.AddWithValue("@gui", guid);
                    goalOld = (Guid)cmd.ExecuteScalar();
                    // Parameters are cleared so that @gui can be added again together with the
                    // update's parameters.
                    cmd.Parameters.Clear();
                }
                else if (goalGuid == Guid.Empty)
                {
                    // goal unchanged so just flag it for hours update
                    command = "select goal from MproTimeCards where guid=@gui";
                    cmd.CommandText = command;
                    cmd.Parameters.AddWithValue("@gui", guid);
                    // goalGuid is always empty in this branch, since it is only set when a goal
                    // field was found; the card's present goal is read so its hours can be
                    // refreshed. Both reads run outside the transaction and need the time card to
                    // exist, because a null result cannot be cast to Guid.
                    goalGuid = (Guid)cmd.ExecuteScalar();
                    cmd.Parameters.Clear();
                }

                command = "update MproTimeCards set timestamp=@ticks,";
                cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                i = 0;
                foreach (FieldInfo fi in changed)
                {
                    if (i != 0) command += ",";
                    string num = "@d" + i;
                    command += fi.FieldName + "=" + num;
                    cmd.Parameters.AddWithValue(num, dr[i]);
                    i++;
                }
                command += " where guid=@gui";
                cmd.Parameters.AddWithValue("@gui", guid);

                SqlTransaction trans = sqlcon.BeginTransaction();
                try
                {
                    cmd.CommandText = command;
                    cmd.Transaction = trans;
                    cmd.ExecuteNonQuery();
                    // do audit
                    if (MproAppEx.EnableAudit)
                    {
                        i = 0;
                        foreach (FieldInfo fi in changed)
                        {
                            MproAudit ma = new MproAudit(MproDataType.TimeCard, guid, MproAppEx.LoginUser, fi.FieldName, MproAuditEntryType.Update, DataToString(fi, dr[i]), trans, this);
                            i++;
                        }
                    }
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    try { trans.Rollback(); }
                    catch { }
                    throw ex;
                }
            }
            finally { if (cmd != null) (cmd as IDisposable).Dispose(); }

            // old goal if reparented
            if (goalOld != Guid.Empty && goalOld != goalGuid)
            {
                // Example: moving a card from goal A to goal B gives goalOld = A and goalGuid = B,
                // so A is refreshed here and B below; an hours-only edit leaves goalOld empty and
                // refreshes only the card's present goal.
                RefreshGoalHours(goalOld);
            }

            // goal done in all circumstances because hours may have been changed or it has just changed task property
            RefreshGoalHours(goalGuid);
        }

        public void UpdateGoalEx(ArrayList dr, ArrayList changed, Guid guid)
        {
            if (changed.Count == 0) return;

            bool bGuidChanged = false;
                       
            SqlCommand cmd = new SqlCommand("", sqlcon);

            // Builds the same kind of statement as UpdateItemEx, against MproGoals; the goal
            // roll-up below shares its transaction.
            string command = "update MproGoals set timestamp=@ticks,";
            cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
            int i = 0;
            foreach (FieldInfo fi in changed)
            {
                if (i != 0) command += ",";
                string num = "@d" + i;
                command += fi.FieldName + "=" + num;
                cmd.Parameters.AddWithValue(num, dr[i]);
                i++;
            }
            command += " where guid=@gui";
            cmd.Parameters.AddWithValue("@gui", guid);

            SqlTransaction trans = sqlcon.BeginTransaction();
            try
            {
                cmd.CommandText = command;
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();
                // do audit
                if (MproAppEx.EnableAudit)
                {
                    i = 0;
                    foreach (FieldInfo fi in changed)
                    {
                        MproAudit ma = new MproAudit(MproDataType.Goal, guid, MproAppEx.LoginUser, fi.FieldName, MproAuditEntryType.Update, DataToString(fi, dr[i]), trans, this);
                        i++;
                    }
                }

                // roll up the goal stuff first to collect all the required time and progress records
                MproGoal goal = new MproGoal(MproAppEx);
                // The goal is reloaded through the open transaction, so it sees the update just
                // made; the changed fields are then appended to its Changed list and passed on
                // with it to ProcessGoalUpdate.
                LoadGoal(goal, guid, trans);
                goal.Changed.AddRange(changed);
                // ProcessGoalUpdate gets the same transaction, so anything it does with it commits
                // or rolls back with the update.
                ProcessGoalUpdate(goal, trans, ref bGuidChanged);

                trans.Commit();
            }
            catch (Exception ex)
            {
                try { trans.Rollback(); }
                catch { }
                // Errors are shown and not rethrown, so the caller gets no exception.
                MproAppEx.ShowError(ex);
            }
        }

        public void UpdateProgressEx(ArrayList dr, ArrayList changed, Guid guid)
        {
            // Unlike the other update helpers here, this one works through an MproProgress object:
            // the row is loaded, each value is applied with SetVal by position, and the object's
            // Update does the save.
            MproProgress prog = new MproProgress(MproAppEx);
            prog.Load(guid);
            int i = 0;

            foreach (FieldInfo fi in changed)
            {
                prog.SetVal(fi.FieldName, dr[i]);
                i++;
            }
            prog.Update();
        }

        public void AuditListEx(ArrayList fields, ArrayList dr, Guid guid, MproDataType dataType)
        {
            // Writes one Update audit entry per field, pairing fields[i] with dr[i], without
            // changing any data; all entries share one transaction, so after a failure none of
            // them remains, and the error is shown.
            MproAudit ma = null;

            using (SqlTransaction trans = sqlcon.BeginTransaction())
            {
                try
                {
                    int i = 0;
                    foreach (FieldInfo fi in fields)
                    {
                        ma = new MproAudit(dataType, guid, MproAppEx.LoginUser, fi.FieldName, MproAuditEntryType.Update, DataToString(fi, dr[i]), trans, this);
                        i++;
                    }
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    try { trans.Rollback(); }
                    catch { }
                    MproAppEx.ShowError(ex);
                }
            }
        }

        public DataSet LoadFiltersEx()
        {
            DataSet ds = new DataSet();
            // Deleted filters are left out, and the rows land in a table named "filter".
            string select = "select * from MproFilters where deleted=0";
            using (SqlDataAdapter da = new SqlDataAdapter(select, sqlcon))
            {
                da.SelectCommand.CommandTimeout = 600;
                da.Fill(ds, "filter");
            }
            return ds;
        }

        public DataSet SetGoalParentEx(MproGoal goal, Guid newParent, int idx)
        {
            // goal.Parent is passed as the present parent along with the new parent and the
            // position idx; the row is then read back so that the caller gets the goal as stored
            // after the move.
            SetGoalParent(goal.Id, newParent, goal.Parent, idx);
            string command = "select * from mprogoals where guid=@gui";
            using (SqlDataAdapter da = new SqlDataAdapter(command, sqlcon))
            {
                da.SelectCommand.Parameters.AddWithValue("@gui", goal.Id);
                DataSet ds = new DataSet();
                da.SelectCommand.CommandTimeout = 600;
                da.Fill(ds);
                return ds;
            }
        }

        byte[] SerializeArrayList(ArrayList al)
        {
            byte[] res = null;
            // Used for the lists sent to the remote service; every element has to be serializable,
            // or Serialize throws.
            BinaryFormatter f = new BinaryFormatter();
            using (MemoryStream stm = new MemoryStream())
            {
                // Convert the list to a binary representation.
                f.Serialize(stm, al);
                // Return the byte array.
                res = stm.ToArray();
            }
            return res;
        }

        public DataSet GetCriterias(string crits)
        {
            DataSet ds = new DataSet();
            // Example: crits "a, ,b" gives "select * from MproCriteria where guid =@c0 or guid
            // =@c1 " with @c0 = a and @c1 = b. Blank pieces are skipped, and parameter numbers
            // come from values.Count, so they have no gaps.
            string select = "select * from MproCriteria where ";
            string[] c = crits.Split(new char[] { ',' });
            List<string> values = new List<string>();
            bool bOr = false;
            for (int i = 0; i < c.Length; i++)
            {
                string criteria = c[i].Trim();
                if (criteria != "")
                {
                    if (bOr)
                    {
                        select += "or ";
                    }
                    select += "guid =@c" + values.Count + " ";
                    values.Add(criteria);
                    bOr = true;
                }
            }
            // With no usable entry the clause becomes "1=0", which returns the table's columns
            // with no rows instead of a statement ending in "where".
            if (!bOr)
            {
                select += "1=0";
            }

            SqlDataAdapter da = new SqlDataAdapter(select, sqlcon);
            try
            {
                for (int i = 0; i < values.Count; i++)
                {
                    // Values are passed as strings and converted by SQL Server when compared with
                    // guid, so an entry that is not a guid text makes the query fail.
                    da.SelectCommand.Parameters.AddWithValue("@c" + i, values[i]);
                }
                da.SelectCommand.CommandTimeout = 600;
                da.Fill(ds);
            }
            finally { if (da != null) (da as IDisposable).Dispose(); }
            return ds;
        }

        /// <summary>
        /// Switches every method here between the remote service and direct SQL; it is read on each
        /// call, so a change takes effect with the next call.
        /// </summary>
        public bool UseMpro7Net
        {
            get { return useMpro7Net; }
            set { useMpro7Net = value; }
        }

        DataSet GetRemoteDataSet(byte[] b)
        {
            // A null reply gives a null set, so callers that index into the result depend on the
            // service returning data.
            if (b == null)
            {
                return null;
            }
            // Records the reply size as received, before any decompression.
            mpro7NetLogBytes = b.Length;

            byte[] data = null;
                        
            // With compression on, the reply is added as an already-compressed entry of an
            // in-memory zip and inflated from its first entry; the zip and entry names are only
            // labels here.
            if (mpro7NetCompression)
            {
                using (Zip zip = new Zip())
                {
                    zip.UnlockComponent("CHILKAT_ZIP_UNLOCK_CODE");
                    zip.EnableEvents = false;
                    zip.NewZip("zip.zip");
                    zip.AppendCompressed("zip.data", b);

                    // decompress now.
                    data = zip.FirstEntry().Inflate();
                }
            }
            else
            {
                data = b;
            }

            // convert to dataset
            BinaryFormatter f = new BinaryFormatter();
            // The binder limits which types the formatter will create.
            f.Binder = new Mpro7NetBinder();
            DataSet ds = null;
            using (MemoryStream stm = new MemoryStream(data))
            {
                // Get it back.
                stm.Position = 0;
                // The cast expects the top-level object to be a DataSet; any other allowed type
                // makes it throw InvalidCastException.
                ds = (DataSet)f.Deserialize(stm);
            }
            return ds;
        }

        // The remote service answers with data sets and lists of guids; the binary formatter
        // builds no other type from its bytes.
        sealed class Mpro7NetBinder : System.Runtime.Serialization.SerializationBinder
        {
            static readonly Type[] allowed = { typeof(DataSet), typeof(Version), typeof(ArrayList), typeof(Guid) };

            /// <summary>
            /// Consulted for each type named in the stream. Matching is by full type name only,
            /// with the assembly name ignored, and any type not listed stops deserialization with a
            /// SerializationException that names it.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type t in allowed)
                {
                    if (t.FullName == typeName)
                        return t;
                }
                throw new System.Runtime.Serialization.SerializationException("The remote service sent a " + typeName + ".");
            }
        }

        public void SetActiveUser(Guid user)
        {
            // This setter and the two after it act only in remote mode; in direct mode they do
            // nothing.
            if (useMpro7Net)
            {
                LogMpro7NetStart("SetActiveUser", user.ToString());
                mpro7Net.SetActiveUser(mpro7NetGuid, user);
                LogMpro7NetEnd();
            }
        }
        public void SetLoginUser(Guid user)
        {
            if (useMpro7Net)
            {
                LogMpro7NetStart("SetLoginUser", user.ToString());
                mpro7Net.SetLoginUser(mpro7NetGuid, user);
                LogMpro7NetEnd();
            }
        }
        public void SetHolidays(ArrayList h)
        {
            if (useMpro7Net)
            {
                LogMpro7NetStart("SetHolidays", "");
                // The holiday list is sent as a binary-serialized ArrayList.
                mpro7Net.SetHolidays(mpro7NetGuid, SerializeArrayList(h));
                LogMpro7NetEnd();
            }
        }

        DataSet GetMpro7NetDataSet(string name, params string[] args)
        {
            // args are name/value pairs: args[0] is an attribute name, args[1] its value, and so
            // on, so an odd count throws IndexOutOfRangeException. Example: ("GetGenericByType",
            // "type", "x") sends <getdataset><function name="GetGenericByType" type="x"
            // /></getdataset>, with attribute values escaped by the writer.
            DataSet ds = null;

            // Only this overload locks on the service object, so concurrent calls through it are
            // made one at a time.
            lock (mpro7Net)
            {
                LogMpro7NetStart("GetMpro7NetDataSet", name);
                using (StringWriter stm = new StringWriter())
                {
                    using (XmlTextWriter writer = new XmlTextWriter(stm))
                    {
                        writer.WriteStartElement("getdataset");
                        writer.WriteStartElement("function");
                        writer.WriteAttributeString("name", name);
                        for (int i = 0; i < args.Length; i += 2)
                        {
                            writer.WriteAttributeString(args[i], args[i + 1]);
                        }
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        // The elements are closed and flushed before stm is read, so the string
                        // holds the whole request.
                        writer.Flush();
                        ds = GetRemoteDataSet(mpro7Net.GetDataSet(mpro7NetGuid, stm.ToString()));
                    }
                }
                LogMpro7NetEnd();
            }

            return ds;
        }

        DataSet GetMpro7NetDataSet(string name)
        {
            // Same request as the overload above with no extra attributes, sent without taking the
            // lock.
            LogMpro7NetStart("GetMpro7NetDataSet", name);
            DataSet ds = null;
            using (StringWriter stm = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(stm))
                {
                    writer.WriteStartElement("getdataset");
                    writer.WriteStartElement("function");
                    writer.WriteAttributeString("name", name);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.Flush();
                }
                ds = GetRemoteDataSet(mpro7Net.GetDataSet(mpro7NetGuid, stm.ToString()));
            }
            LogMpro7NetEnd();
            return ds;
        }

        void CallMpro7NetMethod(string name, params string[] args)
        {
            // The log line reads args[1], so this overload needs at least one name/value pair.
            LogMpro7NetStart("CallMpro7NetMethod", name + args[1]);
            using (StringWriter stm = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(stm))
                {
                    // The root element is callmethod rather than getdataset, and no reply is kept.
                    writer.WriteStartElement("callmethod");
                    writer.WriteStartElement("function");
                    writer.WriteAttributeString("name", name);
                    for (int i = 0; i < args.Length; i += 2)
                    {
                        writer.WriteAttributeString(args[i], args[i + 1]);
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.Flush();
                    mpro7Net.CallMethod(mpro7NetGuid, stm.ToString());
                }
            }
            LogMpro7NetEnd();
        }
        
        void CallMpro7NetMethod(string name)
        {
            LogMpro7NetStart("CallMpro7NetMethod", name);
            using (StringWriter stm = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(stm))
                {
                    writer.WriteStartElement("callmethod");
                    writer.WriteStartElement("function");
                    writer.WriteAttributeString("name", name);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.Flush();
                    mpro7Net.CallMethod(mpro7NetGuid, stm.ToString());
                }
            }
            LogMpro7NetEnd();
        }

        object GetMpro7NetObject(string name, params string[] args)
        {
            LogMpro7NetStart("GetMpro7NetObject", name);

            // Sends the same request shape as CallMpro7NetMethod and returns the service's reply
            // unconverted, for the caller to cast as FindGeneric does.
            object obj = null;
            using (StringWriter stm = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(stm))
                {
                    writer.WriteStartElement("callmethod");
                    writer.WriteStartElement("function");
                    writer.WriteAttributeString("name", name);
                    for (int i = 0; i < args.Length; i += 2)
                    {
                        writer.WriteAttributeString(args[i], args[i + 1]);
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.Flush();
                    obj = mpro7Net.GetObject(mpro7NetGuid, stm.ToString());
                }
            }

            LogMpro7NetEnd();
            return obj;
        }

        object GetMpro7NetObject(string name)
        {
            LogMpro7NetStart("GetMpro7NetObject", name);

            object obj = null;
            using (StringWriter stm = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(stm))
                {
                    writer.WriteStartElement("callmethod");
                    writer.WriteStartElement("function");
                    writer.WriteAttributeString("name", name);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.Flush();
                    obj = mpro7Net.GetObject(mpro7NetGuid, stm.ToString());
                }
            }

            LogMpro7NetEnd();
            return obj;
        }

        byte[] GetMpro7NetZipData(string name, params string[] args)
        {
            LogMpro7NetStart("GetMpro7NetZipData", name);

            // Returns null when the service replies with null or DBNull; otherwise it returns the
            // bytes, inflated first when mpro7NetCompression is set.
            byte[] data = null;
            using (StringWriter stm = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(stm))
                {
                    writer.WriteStartElement("callmethod");
                    writer.WriteStartElement("function");
                    writer.WriteAttributeString("name", name);
                    for (int i = 0; i < args.Length; i += 2)
                    {
                        writer.WriteAttributeString(args[i], args[i + 1]);
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.Flush();
                    object o = mpro7Net.GetZipData(mpro7NetGuid, stm.ToString());
                    if (o != null && o != System.DBNull.Value)
                    {
                        if (mpro7NetCompression)
                        {
                            using (Zip zip = new Zip())
                            {
                                zip.UnlockComponent("CHILKAT_ZIP_UNLOCK_CODE");
                                zip.EnableEvents = false;
                                zip.NewZip("zip.zip");
                                zip.AppendCompressed("zip.data", (byte[])o);

                                // decompress now.
                                data = zip.FirstEntry().Inflate();
                            }
                        }
                        else
                        {
                            data = (byte[])o;
                        }
                    }
                }
            }
            LogMpro7NetEnd();
            return data;
        }

        byte[] GetMpro7NetZipData(string name)
        {
            LogMpro7NetStart("GetMpro7NetZipData", name);

            // Same as the overload above with only the function name in the request.
            byte[] data = null;
            using (StringWriter stm = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(stm))
                {
                    writer.WriteStartElement("callmethod");
                    writer.WriteStartElement("function");
                    writer.WriteAttributeString("name", name);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.Flush();
                    object o = mpro7Net.GetZipData(mpro7NetGuid, stm.ToString());
                    if (o != null && o != System.DBNull.Value)
                    {
                        if (mpro7NetCompression)
                        {
                            using (Zip zip = new Zip())
                            {
                                zip.UnlockComponent("CHILKAT_ZIP_UNLOCK_CODE");
                                zip.EnableEvents = false;
                                zip.NewZip("zip.zip");
                                zip.AppendCompressed("zip.data", (byte[])o);

                                // decompress now.
                                data = zip.FirstEntry().Inflate();
                            }
                        }
                        else
                        {
                            data = (byte[])o;
                        }
                    }
                }
            }
            LogMpro7NetEnd();
            return data;
        }

        public void PollMpro7Net()
        {
            // any messages in the MProService are sent our way now
            string res = mpro7Net.Poll(mpro7NetGuid);
            // Poll returns an XML document whose root carries a type attribute; without that
            // attribute, reading .Value throws NullReferenceException.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(res);
            // Example: a root with type="message" that holds <caption> and <message
            // shutdown="true"> passes the caption, the message text and true; Convert.ToBoolean
            // accepts "true" or "false" in any case. Root types other than message and
            // syncnotification are ignored.
            if (doc.DocumentElement.Attributes["type"].Value == "message")
            {
                MproAppEx.Mpro7NetMessage(doc.DocumentElement.SelectSingleNode("caption").InnerText, doc.DocumentElement.SelectSingleNode("message").InnerText, Convert.ToBoolean(doc.DocumentElement.SelectSingleNode("message").Attributes["shutdown"].Value));
            }
            else if (doc.DocumentElement.Attributes["type"].Value == "syncnotification")
            {
                // configsync is read from the root element itself, not from a child.
                MproAppEx.Mpro7NetSyncNotifcation(Convert.ToBoolean(doc.DocumentElement.Attributes["configsync"].Value));
            }
        }

        public DataSet GetGoalTimeCards(Guid goal)
        {
            DataSet ds = null;
            if (useMpro7Net)
            {
                ds = GetMpro7NetDataSet("GetGoalTimeCards", "goal", goal.ToString());
            }
            else
            {
                ds = new DataSet();
                // Deleted cards are left out, and the rows are ordered by date ascending in a
                // table named "time".
                string select = "select * from MproTimeCards where deleted=0 and goal=@g order by date asc";
                SqlDataAdapter da = new SqlDataAdapter(select, sqlcon);
                try
                {
                    da.SelectCommand.CommandText = select;
                    da.SelectCommand.CommandTimeout = 600;
                    da.SelectCommand.Parameters.AddWithValue("@g", goal);
                    da.Fill(ds, "time");
                }
                finally { if (da != null) (da as IDisposable).Dispose(); }
                // The direct path returns here; the final return serves the remote path.
                return ds;
            }
            return ds;
        }
    }
}
