using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace TelvoNia
{
    public partial class TelvoNia
    {
        //------------------------------------------------------------------------------------public methods
        public DataSet GetSubGoals(Guid parent, bool visible, bool hideDone)
        {
            // ds starts as an empty DataSet, so the method never returns null even when no table
            // gets filled.
            DataSet ds = new DataSet();
            if (useMpro7Net)
            {
                // The mpro7Net call is wrapped in LogMpro7NetStart/LogMpro7NetEnd with the parent
                // id as the logged argument, and its reply is turned into a DataSet by
                // GetRemoteDataSet.
                LogMpro7NetStart("GetSubGoals", parent.ToString());
                ds = GetRemoteDataSet(mpro7Net.GetSubGoals(mpro7NetGuid,parent,visible,hideDone));
                LogMpro7NetEnd();
            }
            else
            {
                bool addDoneParam = false;
                string sql = "";
                // The base query selects the non-deleted direct children of parent;
                // parent.ToString() gives the hyphenated 36-character form, which is compared as a
                // quoted literal.
                sql = "select * from MproGoals where deleted=0 and parent='" + parent.ToString() + "'";

                // When visible is false, no visibility filter is added and hideDone is ignored, so
                // every non-deleted child is returned; GetGoalTreeEx depends on this when it calls
                // with (false, false).
                if (visible)
                {
                    // There are three cases: the system-all user in the system-all group sees
                    // every child, optionally minus done goals; the system-all user in any other
                    // group sees what the group, the system-all user or any member can see; any
                    // other user gets the "normal resource" filter below.
                    if (IsSystemAllResource(MproAppEx.ActiveUser) && MproAppEx.ActiveGroup == systemAllGroup)
                    {
                        if (hideDone)
                        {
                            // Only this branch filters on status, and it does so through the @done
                            // parameter; addDoneParam records that the adapter must bind @done
                            // before Fill.
                            sql = sql + "and status<>@done";
                            addDoneParam = true;
                        }
                    }
                    else
                        if(IsSystemAllResource(MproAppEx.ActiveUser))
                        {//our active user is SECALLUSER, so we need to search for everyone's visibility
                        // If the "resource" table is missing or has no rows, no filter is appended
                        // at all, and the query then returns every non-deleted child regardless of
                        // visibility.
                        DataSet allResDs = GetGroupUsers(MproAppEx.ActiveGroup, false);
                        if (allResDs.Tables["resource"] != null && allResDs.Tables["resource"].Rows.Count > 0)
                        {
                            // This builds one OR group, for example for a group with members M1
                            // and M2 and hideDone false: and (visibility like '%<group>%' or
                            // visibility like '%<systemAllUser>%' or visibility like '%M1%' or
                            // visibility like '%M2%'); with hideDone true, donevisibility is
                            // tested instead.
                            sql = sql + " and (";
                            // The group id term is added only when the active group is not
                            // systemAllGroup; it ends in " or " because the system-all user term
                            // that follows is always present and completes the expression.
                            if (MproAppEx.ActiveGroup != systemAllGroup)
                                if (hideDone)
                                    sql = sql + "donevisibility like '%" + MproAppEx.ActiveGroup.ToString() + "%' or ";
                                else
                                    sql = sql + "visibility like '%" + MproAppEx.ActiveGroup.ToString() + "%' or ";
                            //these will only happen when we're logged in as SECALLUSER
                            //add in searching the SECALLUSER's visibility
                            if (hideDone)
                                sql = sql + "donevisibility like '%" + this.systemAllUser.ToString() + "%'";
                            else
                                sql = sql + "visibility like '%" + this.systemAllUser.ToString() + "%'";

                            // Each member's "guid" value is cast to Guid, so a null or non-Guid
                            // value throws InvalidCastException here.
                            foreach (DataRow r in allResDs.Tables["resource"].Rows)
                            {//add in visibility of everyone in ActiveGroup
                                sql = sql + " or ";
                                if (hideDone)
                                    sql = sql + "donevisibility like '%" + ((Guid)r["guid"]).ToString() + "%'";
                                else
                                    sql = sql + "visibility like '%" + ((Guid)r["guid"]).ToString() + "%'";
                            }
                            // This closes the parenthesis opened above, so the whole OR group is
                            // AND-ed onto the deleted and parent conditions.
                            sql = sql + ")";
                        }
                    }
                    else //normal resource
                    {
                        // The visibility columns are matched with LIKE '%id%' substring tests, so
                        // a goal qualifies when the column text contains any of the listed ids
                        // anywhere in it.
                        sql = sql + " and (";
                        // Guid.Empty means the user has no group; in that case both the group term
                        // and its trailing " or " are left out, and the expression starts with the
                        // system-all user test.
                        if (MproAppEx.ActiveUsersGroup != Guid.Empty)
                            if (hideDone)
                                sql = sql + "donevisibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
                            else
                                sql = sql + "visibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";

                        // The system-all user and the active user are always tested; ActiveUser is
                        // turned into text by string concatenation.
                        if (hideDone)
                            sql = sql + "donevisibility like '%" + systemAllUser.ToString() + "%'" + " or donevisibility like '%" + MproAppEx.ActiveUser + "%'";
                        else
                            sql = sql + "visibility like '%" + systemAllUser.ToString() + "%'" + " or visibility like '%" + MproAppEx.ActiveUser + "%'";
                        sql = sql + ")";
                    }

                }
                // Siblings come back ordered by idx, the position column that SetGoalArrayOrder
                // and SetGoalPosition keep in sequence.
                sql = sql + " order by idx";
                
                // The adapter is disposed after the fill; the shared sqlcon connection itself is
                // not disposed here.
                using (SqlDataAdapter sqldapt = new SqlDataAdapter(sql, sqlcon))
                {
                    // @done is bound to goalDoneGuid only when the hideDone branch above has put
                    // it into the SQL text.
                    if (addDoneParam) { sqldapt.SelectCommand.Parameters.AddWithValue("@done", this.goalDoneGuid); }
                    // The timeout is 600 seconds, ten minutes, instead of the SqlClient default of
                    // 30.
                    sqldapt.SelectCommand.CommandTimeout = 600;
                    // Results go into a table named "goals"; callers find the table by that name.
                    sqldapt.Fill(ds, "goals");
                }
            }

            return ds;
        }
        //---------------------------------------------------------------------------------
        public DataSet GetSubGoalsEx(Guid parent, bool visible, bool hideDone, string fields)
        {
            DataSet ds = new DataSet();
            if (useMpro7Net)
            {
                LogMpro7NetStart("GetSubGoals", parent.ToString());
                // The mpro7Net call here is the same one GetSubGoals makes and carries no field
                // list, so fields shapes only the SQL path.
                ds = GetRemoteDataSet(mpro7Net.GetSubGoals(mpro7NetGuid, parent, visible, hideDone));
                LogMpro7NetEnd();
            }
            else
            {
                bool addDoneParam = false;
                string sql = "";
                // fields is a comma-separated column list; for example "guid, title" becomes
                // [guid],[title], while "*" is passed through unquoted.
                sql = "select " + QuoteColumns(fields) + " from MproGoals where deleted=0 and parent='" + parent.ToString() + "'";

                // The visibility rules from here to the order by are the same as in GetSubGoals,
                // including the case where an empty member list adds no filter.
                if (visible)
                {
                    if (IsSystemAllResource(MproAppEx.ActiveUser) && MproAppEx.ActiveGroup == systemAllGroup)
                    {
                        if (hideDone)
                        {
                            sql = sql + "and status<>@done";
                            addDoneParam = true;
                        }
                    }
                    else
                        if (IsSystemAllResource(MproAppEx.ActiveUser))
                        {//our active user is SECALLUSER, so we need to search for everyone's visibility
                            // When the active group has no members, the resulting query returns
                            // all non-deleted children in the requested columns.
                            DataSet allResDs = GetGroupUsers(MproAppEx.ActiveGroup, false);
                            if (allResDs.Tables["resource"] != null && allResDs.Tables["resource"].Rows.Count > 0)
                            {
                                sql = sql + " and (";
                                if (MproAppEx.ActiveGroup != systemAllGroup)
                                    if (hideDone)
                                        sql = sql + "donevisibility like '%" + MproAppEx.ActiveGroup.ToString() + "%' or ";
                                    else
                                        sql = sql + "visibility like '%" + MproAppEx.ActiveGroup.ToString() + "%' or ";
                                //these will only happen when we're logged in as SECALLUSER
                                //add in searching the SECALLUSER's visibility
                                if (hideDone)
                                    sql = sql + "donevisibility like '%" + this.systemAllUser.ToString() + "%'";
                                else
                                    sql = sql + "visibility like '%" + this.systemAllUser.ToString() + "%'";

                                foreach (DataRow r in allResDs.Tables["resource"].Rows)
                                {//add in visibility of everyone in ActiveGroup
                                    sql = sql + " or ";
                                    if (hideDone)
                                        sql = sql + "donevisibility like '%" + ((Guid)r["guid"]).ToString() + "%'";
                                    else
                                        sql = sql + "visibility like '%" + ((Guid)r["guid"]).ToString() + "%'";
                                }
                                sql = sql + ")";
                            }
                        }
                        else //normal resource
                        {
                            // A normal user sees a child when its visibility (or donevisibility)
                            // text contains the user's group, the system-all user or the user.
                            sql = sql + " and (";
                            if (MproAppEx.ActiveUsersGroup != Guid.Empty)
                                if (hideDone)
                                    sql = sql + "donevisibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
                                else
                                    sql = sql + "visibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";

                            if (hideDone)
                                sql = sql + "donevisibility like '%" + systemAllUser.ToString() + "%'" + " or donevisibility like '%" + MproAppEx.ActiveUser + "%'";
                            else
                                sql = sql + "visibility like '%" + systemAllUser.ToString() + "%'" + " or visibility like '%" + MproAppEx.ActiveUser + "%'";
                            sql = sql + ")";
                        }

                }
                // idx must be readable by the query even when fields does not list it, because
                // order by refers to the table column directly.
                sql = sql + " order by idx";

                using (SqlDataAdapter sqldapt = new SqlDataAdapter(sql, sqlcon))
                {
                    // @done is bound only when the first branch wrote it into the SQL.
                    if (addDoneParam) { sqldapt.SelectCommand.Parameters.AddWithValue("@done", this.goalDoneGuid); }
                    sqldapt.SelectCommand.CommandTimeout = 600;
                    // Callers read the table named "goals", just as with GetSubGoals.
                    sqldapt.Fill(ds, "goals");
                }
            }

            return ds;
        }
        //-------------------------------------------------------------------------------------
        //assumes the goal's Drow value has already been verified
        public void SetGoalParent(MproGoal goal, Guid newParent, int idx)
        {
            // When the parent is unchanged the call does nothing, even if idx differs; reordering
            // within the same parent is done by SetGoalPosition.
            if (newParent != goal.Parent) //not much point if the parent isn't changing!
            {//set the parent
                if (useMpro7Net)
                {
                    // The mpro7Net reply holds the updated row, which replaces goal.Dr and also
                    // the loadedItems entry for the goal's id, so later lookups through that cache
                    // see the new parent.
                    goal.Dr = GetMpro7NetDataSet("SetGoalParent", "goal", goal.Id.ToString(), "newParent", newParent.ToString(), "idx", idx.ToString()).Tables[0].Rows[0];
                    loadedItems[goal.Id] = goal.Dr;
                }
                else
                {
                    // The four-argument overload carries out the move; goal.Parent is read here as
                    // the old parent, before goal.Dr is replaced below.
                    this.SetGoalParent(goal.Id, newParent, goal.Parent, idx);

                    //assemble a query
                    string sql = "select * from mprogoals where guid=@gui";

                    //define DataAdapters
                    using (SqlDataAdapter gda = new SqlDataAdapter(sql, sqlcon))
                    {
                        // The row is read back by guid so that goal.Dr holds what is now stored
                        // for the goal.
                        gda.SelectCommand.Parameters.AddWithValue("@gui", goal.Id);
                        gda.SelectCommand.CommandTimeout = 600;
                        DataSet tds = new DataSet();
                        gda.Fill(tds);
                        // Rows[0] throws IndexOutOfRangeException if no row with this guid exists.
                        goal.Dr=tds.Tables[0].Rows[0];
                    }
                }
            }
        }
        //--------------------------------------------------------------------------------------
        public Guid FindGoal(string col, object v, FieldInfo.FieldDataType dt)
        {
            // Guid.Empty is the not-found result on both paths.
            Guid g = Guid.Empty;
            if (useMpro7Net)
            {
                try
                {
                    string vs = "";
                    // For the mpro7Net call, v is converted to text by casting it to the type
                    // named by dt; any other dt leaves vs empty. A mismatch, such as an int boxed
                    // with dt Decimal, throws InvalidCastException, which the empty catch turns
                    // into Guid.Empty.
                    switch(dt)
                    {
                        case FieldInfo.FieldDataType.Decimal:
                            vs=((decimal)v).ToString();
                            break;
                        case FieldInfo.FieldDataType.GUID:
                            vs = ((Guid)v).ToString();
                            break;
                        case FieldInfo.FieldDataType.String:
                            vs = (string)v;
                            break;
                        case FieldInfo.FieldDataType.Int:
                            vs = ((int)v).ToString();
                            break;
                    }
                    // The reply is cast to Guid; a null or non-Guid reply also ends up in the
                    // catch and leaves g as Guid.Empty.
                    g = (Guid)GetMpro7NetObject("FindGoal","col",col,"v",vs,"dt",dt.ToString());
                }
                catch { }
            }
            else
            {
                string sql = "";
                // String values use LIKE, so v may carry % or _ wildcards (for example "Plan%"
                // matches any value starting with Plan); every other type uses equality.
                if (dt == FieldInfo.FieldDataType.String)
                    sql = "select guid from MproGoals where " + QuoteColumns(col) + " like @v and deleted=0";
                else
                    sql = "select guid from MproGoals where " + QuoteColumns(col) + "=@v and deleted=0";
                
                // ExecuteScalar needs sqlcon to be open already; it returns the first column of
                // the first row, so when several goals match, only one guid comes back, and with
                // no order by the choice among them is not fixed.
                using (SqlCommand cmd = new SqlCommand(sql, sqlcon))
                {
                    cmd.CommandTimeout = 600;
                    cmd.Parameters.AddWithValue("@v", v);
                    object result = cmd.ExecuteScalar();
                    // With no matching row ExecuteScalar returns null, which fails the is Guid
                    // test and leaves Guid.Empty.
                    if (result is Guid)
                        g = (Guid)result;
                }
            }

            return g;
        }
        //--------------------------------------------------------------------------------------
        public Guid FindTodo(string col, object v, FieldInfo.FieldDataType dt)
        {
            // This works like FindGoal but searches MproTodos; Guid.Empty means no match or a
            // failed mpro7Net call.
            Guid g = Guid.Empty;
            if (useMpro7Net)
            {
                try
                {
                    string vs = "";
                    // Each dt case casts v to that exact type, so the boxed type must match dt or
                    // the catch returns Guid.Empty.
                    switch(dt)
                    {
                        case FieldInfo.FieldDataType.Decimal:
                            vs=((decimal)v).ToString();
                            break;
                        case FieldInfo.FieldDataType.GUID:
                            vs = ((Guid)v).ToString();
                            break;
                        case FieldInfo.FieldDataType.String:
                            vs = (string)v;
                            break;
                        case FieldInfo.FieldDataType.Int:
                            vs = ((int)v).ToString();
                            break;
                    }
                    g = (Guid)GetMpro7NetObject("FindTodo","col",col,"v",vs,"dt",dt.ToString());
                }
                catch { }
            }
            else
            {
                string sql = "";
                // As in FindGoal, string values are matched with LIKE and wildcards; other types
                // use equality.
                if (dt == FieldInfo.FieldDataType.String)
                    sql = "select guid from MproTodos where " + QuoteColumns(col) + " like @v and deleted=0";
                else
                    sql = "select guid from MproTodos where " + QuoteColumns(col) + "=@v and deleted=0";
                
                using (SqlCommand cmd = new SqlCommand(sql, sqlcon))
                {
                    cmd.CommandTimeout = 600;
                    cmd.Parameters.AddWithValue("@v", v);
                    // Only a Guid result is accepted; null from an empty result leaves Guid.Empty.
                    object result = cmd.ExecuteScalar();
                    if (result is Guid)
                        g = (Guid)result;
                }
            }

            return g;
        }
        //---------------------------------------------------------------------
        public Guid FindResource(string col, object v, FieldInfo.FieldDataType dt)
        {
            Guid g = Guid.Empty;
            if (useMpro7Net)
            {
                try
                {
                    string vs = "";
                    // The same conversion of v to text as in FindGoal, for the mpro7Net call.
                    switch(dt)
                    {
                        case FieldInfo.FieldDataType.Decimal:
                            vs=((decimal)v).ToString();
                            break;
                        case FieldInfo.FieldDataType.GUID:
                            vs = ((Guid)v).ToString();
                            break;
                        case FieldInfo.FieldDataType.String:
                            vs = (string)v;
                            break;
                        case FieldInfo.FieldDataType.Int:
                            vs = ((int)v).ToString();
                            break;
                    }
                    g = (Guid)GetMpro7NetObject("FindResource","col",col,"v",vs,"dt",dt.ToString());
                }
                catch { }
            }
            else
            {
                // Unlike FindGoal and FindTodo, string values use = here, so % and _ in v are
                // compared literally rather than as wildcards.
                string sql = "select guid from MproResources where " + QuoteColumns(col) + "=@v and deleted=0";
                using (SqlCommand cmd = new SqlCommand(sql, sqlcon))
                {
                    cmd.CommandTimeout = 600;
                    cmd.Parameters.AddWithValue("@v", v);
                    object result = cmd.ExecuteScalar();
                    // With several matching resources, the one guid returned is not fixed by any
                    // order.
                    if (result is Guid)
                        g = (Guid)result;
                }
            }
            return g;
        }
        //---------------------------------------------------------------------
        public DataSet GetGoalTree(Guid guid)
        {
            DataSet ds = null;
            if (useMpro7Net)
                ds = GetMpro7NetDataSet("GetGoalTree", "guid", guid.ToString());
            else
            {
                // The root row is filled first into the DataSet's default table, ds.Tables[0];
                // GetGoalTreeEx appends the descendants to that same table, so the order of these
                // two steps matters.
                ds = new DataSet();

                //assemble a query
                string sql = "select * from MproGoals where guid=@gui";

                //define DataAdapters
                using (SqlDataAdapter gda = new SqlDataAdapter(sql, sqlcon))
                {
                    gda.SelectCommand.Parameters.AddWithValue("@gui", guid);
                    gda.SelectCommand.CommandTimeout = 600;
                    gda.Fill(ds);
                }
                // If guid matches no row, the table is still created with its schema, and only
                // children whose parent is guid are added.
                GetGoalTreeEx(ds, guid);
            }

            return ds;
        }
        //---------------------------------------------------------------------
        public bool GoalsHaveSubGoals(string goals)
        {
            if (useMpro7Net)
                return (bool)GetMpro7NetObject("GoalsHaveSubGoals","goals",goals);
            else
            {
                string sql = "";
                // The command is created with empty text because AddGoalListParameters must add
                // its parameters to this command before the final SQL can be built.
                using (SqlCommand cmd = new SqlCommand(sql, sqlcon))
                {
                    // goals is a comma-separated id list, for example "a, b" becomes parent in
                    // (@goal0,@goal1); with no parsable ids the clause becomes in (NULL), which
                    // matches nothing, so the method returns false.
                    sql = "select count(guid) from mprogoals where deleted=0 and parent in (" + AddGoalListParameters(cmd, goals) + ")";
                    cmd.CommandText = sql;
                    cmd.CommandTimeout = 600;
                    // count(guid) returns an int, so the cast holds; any non-deleted child makes
                    // the answer true.
                    if ((int)cmd.ExecuteScalar() > 0)
                        return true;
                }

                return false;
            }
        }
        //---------------------------------------------------------------------
        public bool GoalsHaveRelatedData(string goals)
        {
            if (useMpro7Net)
                return (bool)GetMpro7NetObject("GoalsHaveRelatedData","goals",goals);
            else
            {
                string sql = "";
                using (SqlCommand cmd = new SqlCommand(sql, sqlcon))
                {
                    // The parameter list is built once and stays on cmd, so the three queries
                    // below share it and only CommandText changes between them.
                    string goalList = AddGoalListParameters(cmd, goals);

                    sql = "select count(guid) from mprotodos where deleted=0 and goal in (" + goalList + ")";
                    cmd.CommandText = sql;
                    cmd.CommandTimeout = 600;
                    if ((int)cmd.ExecuteScalar() > 0)
                        return true;

                    sql = "select count(guid) from mproevents where deleted=0 and goal in (" + goalList + ")";
                    cmd.CommandText = sql;
                    cmd.CommandTimeout = 600;
                    if ((int)cmd.ExecuteScalar() > 0)
                        return true;

                    sql = "select count(guid) from mproprogress where deleted=0 and goal in (" + goalList + ")";
                    cmd.CommandText = sql;
                    cmd.CommandTimeout = 600;
                    if ((int)cmd.ExecuteScalar() > 0)
                        return true;
                }

                return false;
            }
        }
        //-------------------------------------------------------------------------
        //quotes a column name, or each name of a comma separated column list, for use in a query
        private string QuoteColumns(string columns)
        {
            // SqlCommandBuilder.QuoteIdentifier wraps a name in brackets and doubles any ']'
            // inside it; for example "title, [due]" becomes [title],[due].
            StringBuilder list = new StringBuilder();
            using (SqlCommandBuilder builder = new SqlCommandBuilder())
            {
                // A null columns argument throws on Split, and an empty piece, such as one from a
                // trailing comma, becomes [].
                foreach (string part in columns.Split(','))
                {
                    string name = part.Trim();
                    if (list.Length > 0)
                        list.Append(",");
                    if (name == "*")
                        list.Append(name);
                    else
                    {
                        // Names that are already bracketed are unquoted first so they are not
                        // wrapped twice; for example "[a]]b]" becomes a]b and is quoted back to
                        // [a]]b].
                        if (name.StartsWith("[") && name.EndsWith("]"))
                            name = builder.UnquoteIdentifier(name);
                        list.Append(builder.QuoteIdentifier(name));
                    }
                }
            }
            return list.ToString();
        }
        //-------------------------------------------------------------------------
        //turns a comma separated list of goal ids into command parameters
        private string AddGoalListParameters(SqlCommand cmd, string goals)
        {
            // n counts only the pieces that were accepted, so the parameters are named @goal0,
            // @goal1, … with no gaps even when pieces are skipped.
            StringBuilder list = new StringBuilder();
            int n = 0;
            if (goals != null)
            {
                foreach (string part in goals.Split(','))
                {
                    Guid g;
                    // Spaces and single quotes are trimmed off each piece, so both "'id1','id2'"
                    // and "id1, id2" work; pieces that do not parse as a Guid are skipped
                    // silently.
                    if (Guid.TryParse(part.Trim().Trim('\'').Trim(), out g))
                    {
                        if (n > 0)
                            list.Append(",");
                        list.Append("@goal" + n.ToString());
                        cmd.Parameters.AddWithValue("@goal" + n.ToString(), g);
                        n++;
                    }
                }
            }
            // "NULL" keeps "in (...)" valid SQL when no ids parsed; x in (NULL) is never true, so
            // the count queries then return 0.
            return n == 0 ? "NULL" : list.ToString();
        }
        //-------------------------------------------------------------------------
        private void GetGoalTreeEx(DataSet ds, Guid guid)
        {
            // visible=false turns off the visibility and done filters, so the whole subtree is
            // collected. The walk is depth-first in preorder: for root A with children B and C,
            // where B has child D, the rows arrive as A, B, D, C. It runs one query per node and
            // relies on parent links having no cycle.
            using (DataSet sds = GetSubGoals(guid, false, false))
            {
                if (sds.Tables.Count > 0)
                {
                    foreach (DataRow r in sds.Tables[0].Rows)
                    {
                        // ImportRow copies each child row into the root's table in ds, next to the
                        // rows already gathered.
                        ds.Tables[0].ImportRow(r);
                        GetGoalTreeEx(ds, (Guid)r["guid"]);
                    }
                }
            }
        }
        //-------------------------------------------------------------------------
        public void RefreshRelatedDataCounts()
        {
            if (UseMpro7Net)
                CallMpro7NetMethod("RefreshRelatedDataCounts");
            else
            {
                //progress
                string sql = "select guid,progs from MproGoals where guid in (select goal from MproProgress)";
                // The candidate goals are those referenced by any MproProgress row, deleted or
                // not, so a goal whose progress rows are all deleted is revisited and set to 0;
                // goals with no progress rows are left untouched.
                SqlDataAdapter sda = new SqlDataAdapter(sql, sqlcon);
                DataSet ds = new DataSet();
                sda.SelectCommand.CommandTimeout = 600;
                sda.Fill(ds, "goals");
                foreach (DataRow r in ds.Tables["goals"].Rows)
                {
                    // Each goal gets its own transaction for its count and update, so a failure
                    // rolls back that goal only and the loop goes on; the error itself is
                    // discarded.
                    SqlTransaction sqlTran = sqlcon.BeginTransaction();
                    try
                    {
                        sql = "select count(guid) from MproProgress where deleted=0 and goal=@g";

                        // The command is enlisted in sqlTran because SqlClient rejects commands
                        // run on a connection with a pending transaction unless they carry that
                        // transaction.
                        SqlCommand cmd = new SqlCommand(sql, sqlcon, sqlTran);

                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@g", (Guid)r["guid"]);
                        // The count excludes deleted rows, while the candidate list above includes
                        // them.
                        int cnt = (int)cmd.ExecuteScalar();

                        sql = "update MproGoals set progs=@cnt,timestamp=@ticks where guid=@g";
                        cmd.CommandText = sql;
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@g", (Guid)r["guid"]);
                        // timestamp is set to DateTime.UtcNow.Ticks (100-nanosecond units) even
                        // when the count did not change, so every visited goal is marked as
                        // updated.
                        cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                        cmd.Parameters.AddWithValue("@cnt", cnt);
                        cmd.ExecuteNonQuery();

                        sqlTran.Commit();
                    }
                    catch
                    {
                        try
                        {
                            sqlTran.Rollback();
                        }
                        catch { }
                    }
                }

                //todos
                sql = "select guid,todos from MproGoals where guid in (select goal from MproTodos)";
                sda = new SqlDataAdapter(sql, sqlcon);
                ds = new DataSet();
                sda.SelectCommand.CommandTimeout = 600;
                sda.Fill(ds, "goals");
                foreach (DataRow r in ds.Tables["goals"].Rows)
                {
                    SqlTransaction sqlTran = sqlcon.BeginTransaction();
                    try
                    {
                        sql = "select count(guid) from MproTodos where deleted=0 and goal=@g";

                        SqlCommand cmd = new SqlCommand(sql, sqlcon, sqlTran);

                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@g", (Guid)r["guid"]);
                        int cnt = (int)cmd.ExecuteScalar();

                        sql = "update MproGoals set todos=@cnt,timestamp=@ticks where guid=@g";
                        cmd.CommandText = sql;
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@g", (Guid)r["guid"]);
                        cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                        cmd.Parameters.AddWithValue("@cnt", cnt);
                        cmd.ExecuteNonQuery();

                        sqlTran.Commit();
                    }
                    catch
                    {
                        try
                        {
                            sqlTran.Rollback();
                        }
                        catch { }
                    }
                }

                //events
                sql = "select guid,progs from MproGoals where guid in (select goal from MproEvents)";
                // Events get the same pass, writing the events column; only the guid of each
                // selected row is used.
                sda = new SqlDataAdapter(sql, sqlcon);
                ds = new DataSet();
                sda.SelectCommand.CommandTimeout = 600;
                sda.Fill(ds, "goals");
                foreach (DataRow r in ds.Tables["goals"].Rows)
                {
                    SqlTransaction sqlTran = sqlcon.BeginTransaction();
                    try
                    {
                        sql = "select count(guid) from MproEvents where deleted=0 and goal=@g";

                        SqlCommand cmd = new SqlCommand(sql, sqlcon, sqlTran);

                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@g", (Guid)r["guid"]);
                        // Only non-deleted events are counted for the goal.
                        int cnt = (int)cmd.ExecuteScalar();

                        sql = "update MproGoals set events=@cnt,timestamp=@ticks where guid=@g";
                        cmd.CommandText = sql;
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@g", (Guid)r["guid"]);
                        cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                        cmd.Parameters.AddWithValue("@cnt", cnt);
                        cmd.ExecuteNonQuery();

                        sqlTran.Commit();
                    }
                    catch
                    {
                        try
                        {
                            sqlTran.Rollback();
                        }
                        catch { }
                    }
                }
            }
        }
        //-------------------------------------------------------------------------
        public int RefreshSubGoalCounts()
        {
            // c counts the goals whose stored subs value differed from the actual number of
            // non-deleted children.
            int c = 0; //total changes made
            if (useMpro7Net)
                c = (int)GetMpro7NetObject("RefreshSubGoalCounts");
            else
            {
                ArrayList updatedGoals = new ArrayList();

                DataSet ds = new DataSet();
                // Each non-deleted goal is checked with its own count query, so a run issues one
                // query per goal plus one update per mismatch.
                string sql = "select subs,guid from MproGoals where deleted=0";
                using (SqlDataAdapter sda = new SqlDataAdapter(sql, sqlcon))
                {
                    sda.SelectCommand.CommandTimeout = 600;
                    sda.Fill(ds, "goals");
                }
                foreach (DataRow r in ds.Tables["goals"].Rows)
                {
                    sql = "select count(guid) from MproGoals where deleted=0 and parent=@gui";
                    int cnt = 0;
                    using (SqlCommand cmd = new SqlCommand(sql, sqlcon))
                    {
                        cmd.Parameters.AddWithValue("@gui", r["guid"]);
                        // (int)r["subs"] in the comparison below throws InvalidCastException if
                        // subs is NULL, which ends the whole run.
                        cnt = (int)cmd.ExecuteScalar();
                    }
                    // count doesn't match what's stored in subs
                    if (cnt != (int)r["subs"])
                    {
                        // c is increased before the update is tried, so it counts mismatches
                        // found, including any whose update then fails.
                        c++; //add to the number of changes made
                        updatedGoals.Add((Guid)r["guid"]);
                        // Each correction runs in its own transaction; a failure is rolled back,
                        // shown through ShowError, and the loop moves on to the next goal.
                        using (SqlTransaction sqlTran = sqlcon.BeginTransaction())
                        {
                            try
                            {
                                // The command is created with the count query text, but only the
                                // update text set next is ever run on it.
                                using (SqlCommand cmd = new SqlCommand(sql, sqlcon, sqlTran))
                                {
                                    sql = "update MproGoals set subs=@subs,timestamp=@ticks where guid=@gui";
                                    cmd.CommandText = sql;
                                    cmd.Parameters.AddWithValue("@subs", cnt);
                                    cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                                    cmd.Parameters.AddWithValue("@gui", r["guid"]);
                                    cmd.ExecuteNonQuery();
                                }
                                sqlTran.Commit();
                            }
                            catch (Exception ex)
                            {
                                try { sqlTran.Rollback(); }
                                catch { }
                                MproAppEx.ShowError(ex);
                            }
                        }
                    }
                }
            }
            return c;

        }

        //---------------------------------------------------------------------
        public string GetGoalTitle(Guid guid)
        {
            // An empty id returns "" without a lookup.
            if (guid == Guid.Empty)
                return "";

            object g=null;
            if (useMpro7Net)
            {//goalTitles datatable should've been loaded when we were logged in
                // In mpro7Net mode the goalTitles cache is tried first, and exactly one match
                // returns its title; zero or several matches fall through to GetGoalTitle on
                // mpro7Net.
                DataRow[] dr = goalTitles.Tables[0].Select("guid='" + guid.ToString() + "'");
                if (dr.Length == 1)
                    return (string)dr[0]["title"];

                g = GetMpro7NetObject("GetGoalTitle", "guid", guid.ToString());
            }
            else
            {
                string sql = "select title from MproGoals where guid=@gui";

                using (SqlCommand gcmd = new SqlCommand(sql, sqlcon))
                {
                    gcmd.Parameters.AddWithValue("@gui", guid);
                    // ExecuteScalar returns null when no row matches and DBNull.Value when the
                    // title is NULL.
                    g = gcmd.ExecuteScalar();
                }
            }
            // Both a missing row and a NULL title become "".
            if (g == null || g == DBNull.Value)
                return "";
            else
                return (string)g;
        }
        //------------------------------------------------------------------------------------
        public DataSet GetUserGoals(Guid uid, bool isLead)
        {
            DataSet ds = null;
            if (useMpro7Net)
                ds = GetMpro7NetDataSet("GetUserGoals", "uid", uid.ToString(), "isLead", isLead.ToString());
            else
            {
                ds = new DataSet();
                // who is matched as a substring containing the uid text, so a goal listing several
                // users in who is found for each of them.
                string sqlc = "select * from mproGoals where who like '%" + uid.ToString() + "%'";
                // isLead narrows the result to goals whose leadwho also contains the uid.
                if (isLead) { sqlc = sqlc + " and leadwho like '%" + uid.ToString() + "%'"; }
                using (SqlDataAdapter sql = new SqlDataAdapter(sqlc, sqlcon))
                {
                    sql.SelectCommand.CommandTimeout = 600;
                    sql.Fill(ds, "goals");
                }
            }
            return ds;
        }
        //------------------------------------------------------------------------------------
        public DataSet GetUserGoalsEx(Guid uid, bool isLead,bool idOnly)
        {
            DataSet ds = null;
            if (useMpro7Net)
                ds = GetMpro7NetDataSet("GetUserGoalsEx", "uid", uid.ToString(), "isLead", isLead.ToString());
            else
            {
                ds = new DataSet();
                string sqlc = "";
                // idOnly returns just guid; otherwise a fixed set of columns is returned, in the
                // "goals" table either way.
                if (idOnly)
                    sqlc = "select guid from mproGoals where who like '%" + uid.ToString() + "%'";
                else
                    sqlc = "select guid,who,leadwho,lastupdate,title,requirements,issues,start,due,risk,status,priority,goalcompleted,originaldue,actual,budget from mproGoals where who like '%" + uid.ToString() + "%'";

                // As in GetUserGoals, isLead adds a second substring test on leadwho.
                if (isLead) { sqlc = sqlc + " and leadwho like '%" + uid.ToString() + "%'"; }
                using (SqlDataAdapter sql = new SqlDataAdapter(sqlc, sqlcon))
                {
                    sql.SelectCommand.CommandTimeout = 600;
                    sql.Fill(ds, "goals");
                }
            }
            return ds;
        }
        //----------------------------------------------------------------------
        //--------------------------------------------------------------------
        public void SetGoalArrayOrder(Guid guid, ArrayList a)
        {
            if (useMpro7Net)
            {
                LogMpro7NetStart("SetGoalArrayOrder", guid.ToString());
                // The list goes to mpro7Net serialized by SerializeArrayList.
                mpro7Net.SetGoalArrayOrder(mpro7NetGuid,guid,SerializeArrayList(a));
                LogMpro7NetEnd();
            }
            else
            {
                string sql = "";
                // The whole reorder runs in one transaction, so a failure on any row rolls all of
                // them back and is shown through ShowError.
                using (SqlTransaction sqlTran = sqlcon.BeginTransaction())
                {
                    try
                    {
                        using (SqlCommand cmd = new SqlCommand(sql, sqlcon, sqlTran))
                        {
                            // Each goal in a gets idx equal to its 0-based position; idx<>@idx
                            // skips rows already in place, keeping their timestamp. For example,
                            // with stored A0,C1,B2 and a=[A,B,C], only B and C are updated.
                            sql = "update MproGoals set idx=@idx,timestamp=@ticks where guid=@gui and idx<>@idx";
                            cmd.CommandText = sql;
                            int cnt = 0;
                            // The foreach casts every element to Guid, so a non-Guid element
                            // throws and the whole transaction is rolled back.
                            foreach (Guid g in a)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@idx", cnt);
                                // Ticks are read afresh for each row, so updated rows may carry
                                // slightly different timestamps.
                                cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                                cmd.Parameters.AddWithValue("@gui", g);
                                cmd.ExecuteNonQuery();
                                cnt++;
                            }
                        }
                        sqlTran.Commit();
                    }
                    catch (Exception ex)
                    {
                        try { sqlTran.Rollback(); }
                        catch { }
                        MproAppEx.ShowError(ex);
                    }
                }
            }
        }
        //---------------------------------------------------------------------
        //assumes parent is dirty
        public void SetGoalPosition(Guid guid, Guid parent, int oldp, int newp)
        {
            // -1 means "move to the end", so oldp=newp=-1 still runs; otherwise equal positions
            // return at once. oldp is used only here and in the mpro7Net call.
            if (oldp == newp && newp != -1)
                return; //we don't need to do anything!

            if (useMpro7Net)
                CallMpro7NetMethod("SetGoalPosition","guid",guid.ToString(),"parent",parent.ToString(),"oldp",oldp.ToString(),"newp",newp.ToString());
            else
            {
                string sql = "";
                #region begin transaction
                // Reading the siblings, rewriting idx and writing the audit entry all happen in
                // one transaction, so either all take effect or none do.
                using (SqlTransaction sqlTran = sqlcon.BeginTransaction())
                {
                    try
                    {
                        ArrayList a = new ArrayList();

                        //this query will do our reordering as a 'sort'
                        sql = "select guid from MproGoals where deleted=0 and " + "parent" + "=@parent order by idx";
                        // The current children of parent are read inside the transaction, in idx
                        // order, as the list to rearrange.
                        using (SqlCommand getChildrenCommand = new SqlCommand(sql, sqlcon, sqlTran))
                        {
                            getChildrenCommand.Parameters.AddWithValue("@parent", parent);
                            getChildrenCommand.CommandTimeout = 600;

                            using (SqlDataReader getChildrenReader = getChildrenCommand.ExecuteReader())
                            {
                                while (getChildrenReader.Read())
                                {
                                    a.Add(getChildrenReader.GetGuid(0));
                                }
                                // The reader must be closed before the same command and connection
                                // can run the updates below.
                                getChildrenReader.Close();
                            }
                            //this is the part that does the actual repositioning
                            if (a.IndexOf(guid) != -1)
                            {
                                // Example with siblings [A,B,C,D] moving B to newp 2: removing B
                                // gives [A,C,D], inserting at 2 gives [A,C,B,D], and idx becomes
                                // A0,C1,B2,D3. If newp is -1 or larger than the count after
                                // removal, the goal is appended; any other negative value makes
                                // Insert throw, which rolls back. If guid is not a child of
                                // parent, nothing is updated, but the audit entry and event below
                                // still run.
                                a.Remove(guid);
                                if (newp == -1 || newp > a.Count)
                                    a.Add(guid);
                                else
                                {
                                    a.Insert(newp, guid);
                                }

                                // The same command object is reused: its text is switched to the
                                // update, and its parameters are cleared for each row.
                                sql = "update MproGoals set idx=@idx,timestamp=@ticks where guid=@gui and idx<>@idx";
                                getChildrenCommand.CommandText = sql;
                                int cnt = 0;
                                foreach (Guid g in a)
                                {
                                    getChildrenCommand.Parameters.Clear();
                                    getChildrenCommand.Parameters.AddWithValue("@idx", cnt);
                                    getChildrenCommand.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                                    getChildrenCommand.Parameters.AddWithValue("@gui", g);
                                    getChildrenCommand.CommandTimeout = 600;
                                    getChildrenCommand.ExecuteNonQuery();
                                    cnt++;
                                }
                            }
                        }

                        #region audit
                        // The audit text is the comma-joined id list with a trailing comma, for
                        // example "A,C,B,D,", recorded against parent; MproAudit receives sqlTran
                        // along with it.
                        if (MproAppEx.EnableAudit)
                        {
                            //record the new array order in the audit entry
                            string xmla = "";
                            foreach (Guid g in a)
                                xmla = xmla + g.ToString() + ",";

                            new MproAudit(MproDataType.Goal, parent, "", MproAuditEntryType.ArrayOrder, xmla, sqlTran, this);
                        }
                        #endregion audit


                        // The commit comes before the event, so listeners are told only about a
                        // change that has been saved.
                        sqlTran.Commit();

                        // onItemUpdated is raised for the parent, not for the moved goal, because
                        // the sibling order as a whole changed.
                        if (MproAppEx.EnableDatabaseEvents)
                            onItemUpdated(this, new MproItemEventArgs(MproDataType.Goal, parent, MproAuditEntryType.ArrayOrder));
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            sqlTran.Rollback();
                        }
                        catch { }
                        // After a rollback the error is shown to the user and not rethrown, so
                        // callers cannot tell whether the move succeeded.
                        MproAppEx.ShowError(ex);
                    }
                }
                #endregion
            }
        }
    }
}
