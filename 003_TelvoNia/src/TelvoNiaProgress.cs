/*
 * Reads goal progress records and resource (user and meeting) records, either from a SQL Server
 * database over the shared sqlcon connection or, when useMpro7Net is set, by forwarding the same
 * request by name to a remote service. Most methods branch first on useMpro7Net. The remote branch
 * passes name/value string pairs to GetMpro7NetDataSet or GetMpro7NetObject. The local branch
 * builds a parameterized statement, fills a new DataSet or runs a scalar query, and disposes the
 * adapter or command in a finally block. Local resource and progress queries are narrowed by login
 * state read from MproAppEx and by the fixed guids systemAllUser, systemAllMeeting, systemAllGroup
 * and systemDRGroup, while some remote lookups check the allUsers row cache before calling the
 * service.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace TelvoNia
{
    /// <summary>
    /// Class TelvoNia
    /// 
    /// This class provides access to Mpro databases serverside through the web service and clientside for internal applications
    /// behind firewalls.
    /// 
    /// </summary>
    public partial class TelvoNia
    {
        /// <summary>
        /// Returns non-deleted MproProgress rows, newest first, in a table named "progress". When
        /// user is one of the system "all" guids, the rows cover every resource of
        /// MproAppEx.ActiveGroup instead of one resource. range adds a date cutoff, and rows of
        /// private goals are dropped unless the goal's who text contains the login user.
        /// </summary>
        public DataSet GetUserProgress(Guid user, MproDisplayRange range)
        {
            DataSet ret = null;
            //
            // progress for a single user or for an entire group recursively
            //
            if (useMpro7Net)
            {
                // The range enum goes to the service as its name text, for example "Last30Days".
                ret = GetMpro7NetDataSet("GetUserProgress", new string[] { "user", user.ToString(), "range", range.ToString() });
            }
            else
            {
                ret = new DataSet();
                string statement = "select * from MproProgress where deleted=0 ";
                // The adapter is built from the starting text only so that its SelectCommand
                // exists to collect parameters while the statement grows; CommandText is replaced
                // with the finished statement just before Fill.
                SqlDataAdapter adapter = new SqlDataAdapter(statement, sqlcon);
                try
                {
                    // A system "all" user or meeting guid means "everyone in the active group"
                    // rather than a resource with that guid, so no whosource=@u clause is used for
                    // it.
                    if (IsSystemAllResource(user))
                    {
                        // When the active group is the all group no whosource filter is added, so
                        // progress of every resource is returned.
                        if (MproAppEx.ActiveGroup != systemAllGroup)
                        {
                            // In this local branch GetGroupUsers turns systemDRGroup into the
                            // login user's direct reports and any other group into its non-system,
                            // non-meeting members.
                            DataSet ds = GetGroupUsers(MproAppEx.ActiveGroup, false);
                            // If the group has no resource rows, the whosource clause is skipped
                            // entirely and the query is not narrowed to any resource.
                            if (ds.Tables["resource"] != null && ds.Tables["resource"].Rows.Count > 0)
                            {
                                statement += " and (";
                                // i is pre-incremented before use, so parameter names start at
                                // @u1. With two members the statement gains " and (whosource=@u1
                                // or whosource=@u2)".
                                int i = 0;
                                foreach (DataRow dr in ds.Tables["resource"].Rows)
                                {
                                    if (++i > 1)
                                    {
                                        statement += " or ";
                                    }
                                    String pn = "@u" + i.ToString();
                                    statement += "whosource=" + pn;
                                    // Each member row's guid column must hold a Guid for this
                                    // cast; one parameter is added per member, so the clause grows
                                    // with group size.
                                    adapter.SelectCommand.Parameters.AddWithValue(pn, (Guid)dr["guid"]);
                                }
                                statement += ")";
                            }
                        }
                    }
                    else
                    {
                        statement += "and whosource=@u";
                        adapter.SelectCommand.Parameters.AddWithValue("@u", user);
                    }
                    // MproDisplayRange.All adds no date condition and no @drange parameter.
                    if (range != MproDisplayRange.All)
                    {
                        statement += " and date>@drange";
                        // The cutoff is computed from UTC now. A range value not handled by the
                        // switch leaves the cutoff at the current moment, so only rows dated later
                        // than now would match.
                        DateTime rdate = DateTime.UtcNow;
                        switch (range)
                        {
                            case MproDisplayRange.Last30Days:
                                rdate = rdate.AddDays(-30);
                                break;
                            case MproDisplayRange.Last60Days:
                                rdate = rdate.AddDays(-60);
                                break;
                            case MproDisplayRange.Last90Days:
                                rdate = rdate.AddDays(-90);
                                break;
                        }
                        // With Last30Days run at 12:00 UTC, @drange is 12:00 UTC thirty days
                        // earlier, and the strict date>@drange excludes a row stamped exactly at
                        // that instant.
                        adapter.SelectCommand.Parameters.AddWithValue("@drange", rdate);
                    }

                    // A private goal stays visible only when its who column, matched as text,
                    // contains the login user; goals that are not private are never removed by
                    // this clause.
                    statement += " and goal not in (select guid from MproGoals where private=1 and who not like @login)";
                    // LoginUser is wrapped in % wildcards, so the match succeeds wherever the
                    // login user's text appears inside who, for example inside a comma-separated
                    // guid list.
                    adapter.SelectCommand.Parameters.AddWithValue("@login", "%" + MproAppEx.LoginUser + "%");
                    // Newest first, so the first row of the "progress" table is the most recent
                    // entry.
                    statement += " order by date desc";
                    adapter.SelectCommand.CommandText = statement;
                    // The timeout is 600 seconds, far above the ADO.NET default, to allow for
                    // large group-wide scans.
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(ret, "progress");
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }


            }
            return ret;
        }

        /// <summary>
        /// Returns the single newest non-deleted progress row for goal in a table named "progress";
        /// the table is empty when the goal has no such rows.
        /// </summary>
        public DataSet GetLastProgress(Guid goal)
        {
            DataSet ret = null;
            //
            // progress for a single goal
            //
            if (useMpro7Net)
            {
                ret = GetMpro7NetDataSet("GetLastProgress", new string[] { "goal", goal.ToString() });
            }
            else
            {
                ret = new DataSet();
                // top 1 together with order by date desc picks the latest entry; among rows with
                // the same date SQL Server chooses no fixed one.
                string statement = "select top 1 * from MproProgress where deleted=0 and goal=@goal order by date desc";
                SqlDataAdapter adapter = new SqlDataAdapter(statement, sqlcon);
                try
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@goal", goal);
                    adapter.SelectCommand.CommandTimeout = 600;
                    // Fill creates the "progress" table from the result schema even when no row
                    // matches.
                    adapter.Fill(ret, "progress");
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            return ret;
        }

        /// <summary>
        /// This function gets the last progress and last progress (N-1) 
        /// for the specified goal.
        /// </summary>
        /// <param name="goal">Goal guid.</param>
        /// <returns></returns>
        public DataSet GetProgressLast2(Guid goal)
        {
            DataSet ret = null;
            //
            // progress for a single goal
            //
            if (useMpro7Net)
            {
                ret = GetMpro7NetDataSet("GetProgressLast2", new string[] { "goal", goal.ToString() });
            }
            else
            {
                ret = new DataSet();
                // Row 0 is the latest entry and row 1 the one before it. Callers get zero, one or
                // two rows and must check Rows.Count before reading row 1.
                string statement = "select top 2 * from MproProgress where goal=@goal and deleted=0 order by date desc";
                SqlDataAdapter adapter = new SqlDataAdapter(statement, sqlcon);
                try
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@goal", goal);
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(ret, "progress");
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            return ret;
        }

        /// <summary>
        /// This function gets the goals & metrics for list of users specified.
        /// The function is called to display goal summary information.
        /// </summary>
        /// <param name="guidList"></param>
        /// <returns></returns>
        public DataSet GetUserGoalsExList(System.Collections.ArrayList guidList)
        {
            // On both paths the result holds goal rows of all listed users, each goal guid at most
            // once.
            DataSet ret = null;
            // The remote branch calls the mpro7Net proxy directly with the serialized list instead
            // of going through GetMpro7NetDataSet, so the server merges the users in a single
            // request.
            if (useMpro7Net)
            {
                // send list of guids to server side to avoid duplicate results 
                ret = this.GetRemoteDataSet(mpro7Net.GetUserGoalsExList(mpro7NetGuid,
                        SerializeArrayList(guidList)));
            }
            else
            {
                // An empty guidList gives a DataSet with no tables, so callers must check
                // Tables.Count before reading Tables[0].
                ret = new DataSet();
                // Each element of guidList is cast to Guid by the foreach, so the list must
                // contain only Guid values.
                foreach (Guid uid in guidList)
                {
                    // The two false flags are passed unchanged to GetUserGoalsEx; its rows make up
                    // the merged table.
                    DataSet curDS = GetUserGoalsEx(uid, false, false);
                    try
                    {
                        // A user whose call returned no table is skipped without adding anything.
                        if (curDS.Tables.Count > 0)
                        {
                            if (ret.Tables.Count == 0)
                            {
                                // The merged table is a schema-only clone of the first user's
                                // table, so every later user's rows are assumed to share that
                                // schema.
                                ret.Tables.Add(curDS.Tables[0].Clone());
                            }
                            foreach (DataRow row in curDS.Tables[0].Rows)
                            {
                                // Looks for a row already merged with the same guid. A goal shared
                                // by users A and B is imported once, from whichever user comes
                                // first in guidList.
                                DataRow[] rows = ret.Tables[0].Select("guid='" +
                                        ((Guid)row["guid"]).ToString() + "'");
                                if (rows.Length == 0)
                                {
                                    // ImportRow copies the row's values into the merged table,
                                    // which lets the source DataSet be disposed right after.
                                    ret.Tables[0].ImportRow(row);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The per-user DataSet is disposed after each iteration; only copied rows
                        // remain in ret.
                        if (curDS != null)
                            curDS.Dispose();
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Merges GetUserGoalsProgress results for every user in guidList, keeping each progress
        /// guid once; the remote branch sends the whole list in one call.
        /// </summary>
        public DataSet GetUserGoalsProgressList(System.Collections.ArrayList guidList)
        {
            DataSet ret = null;
            if (useMpro7Net)
            {
                // send list of guids to server side to avoid duplicate results 
                ret = this.GetRemoteDataSet(mpro7Net.GetUserGoalsProgressList(mpro7NetGuid,
                        SerializeArrayList(guidList)));
            }
            else
            {
                // As in GetUserGoalsExList, an empty list or users without goals leave ret with no
                // tables.
                ret = new DataSet();
                foreach (Guid uid in guidList)
                {
                    // The per-user table comes from an unnamed Fill and so has the default name
                    // "Table", which the cloned merged table keeps.
                    DataSet curDS = GetUserGoalsProgress(uid);
                    try
                    {
                        if (curDS.Tables.Count > 0)
                        {
                            if (ret.Tables.Count == 0)
                            {
                                ret.Tables.Add(curDS.Tables[0].Clone());
                            }
                            foreach (DataRow row in curDS.Tables[0].Rows)
                            {
                                // The duplicate check uses the progress row's guid, so rows
                                // reached through two users with the same goal are kept once.
                                DataRow[] rows = ret.Tables[0].Select("guid='" +
                                        ((Guid)row["guid"]).ToString() + "'");
                                if (rows.Length == 0)
                                {
                                    ret.Tables[0].ImportRow(row);
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (curDS != null)
                            curDS.Dispose();
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Collects guid, goal and date of every progress row for each goal of uid into one table.
        /// The remote branch asks the service for the same result by name.
        /// </summary>
        public DataSet GetUserGoalsProgress(Guid uid)
        {
            DataSet ret = null;
            if (useMpro7Net)
            {
                ret = GetMpro7NetDataSet("GetUserGoalsProgress", 
                    new string[] { "uid", uid.ToString() });
            }
            else
            {
                ret = new DataSet();
                // The goal list comes from GetUserGoalsEx with its third flag set to true, unlike
                // the list method above which passes false.
                DataSet goals = GetUserGoalsEx(uid, false, true);
                try
                {
                    // Only the first table of the goal set is read; each of its rows supplies a
                    // goal guid for a separate query.
                    if(goals.Tables[0] != null)
                    {
                        // One query runs per goal, so a user with 20 goals causes 20 round trips
                        // on sqlcon.
                        foreach (DataRow dr in goals.Tables[0].Rows)
                        {
                            // Only three columns are selected, ordered by date ascending, so
                            // within each goal the oldest entry comes first.
                            string statement = "select guid,goal,date from MproProgress where goal=@goal order by date";
                            SqlDataAdapter adapter = new SqlDataAdapter(statement, sqlcon);
                            try
                            {
                                adapter.SelectCommand.Parameters.AddWithValue("@goal", (Guid)dr["guid"]);
                                adapter.SelectCommand.CommandTimeout = 600;
                                // Fill without a table name writes into the default table "Table"
                                // every time, so the rows of all goals accumulate in one table,
                                // grouped by goal in goal-list order.
                                adapter.Fill(ret);
                            }
                            finally
                            {
                                if (adapter != null)
                                    adapter.Dispose();
                            }
                        } 
                    }
                }
                finally
                {
                    // The goal DataSet is disposed once every goal has been queried; the progress
                    // rows live in ret.
                    if (goals != null)
                        goals.Dispose();
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns non-deleted progress rows of goal dated from days ago up to now, oldest first,
        /// in a table named "progress".
        /// </summary>
        public DataSet GetProgressLastNDays(Guid goal,
                                            int days)
        {
            DataSet ret = null;
            //
            // progress last n days for a specific goal
            //
            if (useMpro7Net)
            {
                // days is sent to the service as decimal text.
                ret = GetMpro7NetDataSet("GetProgressLastNDays", new string[] { "goal", goal.ToString(), "days", days.ToString() });
            }
            else
            {
                ret = new DataSet();
                // Both bounds are inclusive, unlike the strict cutoff used by GetUserProgress.
                string statement = "select * from MproProgress where goal=@goal and date>=@start and date <=@end and deleted=0 order by date";
                SqlDataAdapter adapter = new SqlDataAdapter(statement, sqlcon);
                try
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@goal", goal);

                    // Both bounds come from the local clock. With days=7 at 10:00 the window runs
                    // from 10:00 seven days earlier to now; a negative days puts the start after
                    // the end and matches nothing.
                    DateTime dt = System.DateTime.Now.AddDays(days * -1);
                    DateTime dt2 = System.DateTime.Now;
                    adapter.SelectCommand.Parameters.AddWithValue("@start", dt);
                    adapter.SelectCommand.Parameters.AddWithValue("@end", dt2);
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(ret, "progress");
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the guid of a resource with the given employee id, or Guid.Empty when none
        /// exists. This method has no remote branch and always queries sqlcon directly, without a
        /// deleted filter.
        /// </summary>
        public Guid GetResourceGuidFromEmployeeId(string eid)
        {
            Guid whoguid;
            string statement = "select guid from MproResources where employeeid=@eid";
            SqlCommand command = new SqlCommand(statement, sqlcon);
            try
            {
                // A null eid is searched as the empty string.
                command.Parameters.AddWithValue("@eid", eid ?? "");
                // ExecuteScalar returns the guid column of the first row only, so if several
                // resources share the id just one of them is returned.
                object res = command.ExecuteScalar();
                // ExecuteScalar yields null when no row matches, which is reported as Guid.Empty.
                if (res == null)
                    return Guid.Empty;
                whoguid = (Guid)res;
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }

            return whoguid;
        }

        
        /// <summary>
        /// Either of the two system "all" guids counts; GetUserProgress uses this to switch from
        /// one resource to a whole group.
        /// </summary>
        public bool IsSystemAllResource(Guid guid)
        {
            return guid == systemAllUser || guid == systemAllMeeting;
        }

        public bool IsSystemAllGroup(Guid guid)
        {
            return guid == systemAllGroup;
        }  

        public bool IsSystemDRGroup(Guid guid)
        {
            return guid == systemDRGroup;
        }

        /// <summary>
        /// Tells whether meeting is among the meetings the login user may see. Locally this is
        /// decided by scanning GetAllMeetings with system meetings excluded and access filtering
        /// on.
        /// </summary>
        public bool IsMeetingVisible(Guid meeting)
        {
            bool ret = false;
            if (useMpro7Net)
            {
                // call server side
                ret = (bool)GetMpro7NetObject("IsMeetingVisible", new string[] { "meeting", meeting.ToString() });
            }
            else
            {
                // client side
                DataSet ds = GetAllMeetings(false, true);
                try
                {
                    // A linear scan of the access-filtered "resource" table that stops at the
                    // first guid match; false means the meeting is absent, deleted, a system
                    // meeting or outside the user's access.
                    foreach (DataRow dr in ds.Tables["resource"].Rows)
                    {
                        if ((Guid)dr["guid"] == meeting)
                        {
                            ret = true;
                            break;
                        }
                    }
                }
                finally
                {
                    // The meeting list is loaded anew on every call and disposed here.
                    if (ds != null)
                        ds.Dispose();
                }
            }
            return ret;
        }

        /// <summary>
        /// Turns a comma-separated guid list into a comma-terminated list of initials, falling back
        /// to a group name. For example "g1, g2" with initials AB for g1 and group Sales for g2
        /// gives "AB,Sales,".
        /// </summary>
        public string GetWhoInitials(string guids)
        {
            string ret = "";
            if (useMpro7Net)
            {
                // call server side
                ret = (string)GetMpro7NetObject("GetWhoInitials", new string[] { "guids", guids });
            }
            else
            {
                // client side
                string[] guida = guids.Split(new char[] { ',' });
                for (int j = 0; j < guida.Length; j++)
                {
                    // Trimming allows spaces around commas; empty pieces such as a trailing comma
                    // are skipped.
                    string istr = guida[j].Trim();
                    if (istr == "")
                    {
                        continue;
                    }
                    // A piece that is not valid guid text makes the Guid constructor throw
                    // FormatException, which ends the whole call.
                    Guid what = new Guid(istr);
                    // In this local mode the initials lookup returns "" for an unknown guid, which
                    // triggers the group-name fallback.
                    string s = GetResourceInitialsFromGuid(what);
                    if (s == "")
                    {
                        s = GetGroupName(what);
                    }
                    // A guid that is neither a resource nor a group contributes nothing, not even
                    // a comma.
                    if (s != "")
                    {
                        ret += s + ",";
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same conversion as the one-argument overload, but an entry whose guid text appears in
        /// leads gets a trailing "*". With guids "g1,g2" and leads "g2" the result is "AB,CD*,".
        /// </summary>
        public string GetWhoInitials(string guids, string leads)
        {
            string ret = "";
            // Set when an entry cannot be resolved from the in-memory user cache or by group name;
            // it sends the remote branch to the server.
            bool nonCache = false;
            if (useMpro7Net)
            {
                // client side
                string[] guida = guids.Split(new char[] { ',' });
                for (int j = 0; j < guida.Length; j++)
                {
                    string istr = guida[j].Trim();
                    if (istr == "")
                    {
                        continue;
                    }
                    Guid what = new Guid(istr);
                    // Guid.Empty entries are skipped on both paths of this overload.
                    if (what == Guid.Empty)
                    {
                        continue;
                    }
                    string s = "";
                    // check cache first for user
                    object o = allUsers[what];
                    if (o != null)
                    {
                        // A cached user's initials are appended as they are, even when empty.
                        s = (string)((DataRow)o)["initials"];
                    }
                    else
                    {
                        // Before going remote, the guid is tried as a group.
                        s = GetGroupName(what);
                        if (s == "")
                        {
                            // not found in memory cache so revert to Mpro7Net version
                            nonCache = true;
                            // One unresolved entry is enough: the loop stops and the partly built
                            // ret is thrown away.
                            break;
                        }
                    }
                    ret += s;
                    // leads is matched as raw text with IndexOf, so the guid text must appear
                    // there with the same letter case; leads can be any text containing guids,
                    // such as another comma list.
                    if (leads.IndexOf(istr) != -1)
                    {
                        ret += "*";
                    }
                    ret += ",";
                }
                // The server result replaces everything built from the cache, so the returned
                // value comes entirely from one source.
                if(nonCache)
                    ret = (string)GetMpro7NetObject("GetWhoInitials1", new string[] { "guids", guids, "leads", leads });
            }
            else
            {
                // client side
                string[] guida = guids.Split(new char[] { ',' });
                // Local path: initials come from the database, with a group-name fallback, and
                // unresolved guids are left out without a comma.
                for (int j = 0; j < guida.Length; j++)
                {
                    string istr = guida[j].Trim();
                    if (istr == "")
                    {
                        continue;
                    }
                    // Invalid guid text throws FormatException here just as in the one-argument
                    // overload.
                    Guid what = new Guid(istr);
                    if (what == Guid.Empty)
                    {
                        continue;
                    }
                    string s = GetResourceInitialsFromGuid(what);
                    if (s == "")
                    {
                        s = GetGroupName(what);
                    }
                    if (s != "")
                    {
                        ret += s;
                        if (leads.IndexOf(istr) != -1)
                        {
                            ret += "*";
                        }
                        ret += ",";
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// True when no other non-deleted resource already uses empid as employee id. The resource
        /// named by guid is excluded so that saving a record unchanged does not count as a clash.
        /// </summary>
        public bool IsEmployeeIdUnique(Guid guid, string empid)
        {
            bool ret = true;
            if (useMpro7Net)
            {
                ret = (bool)GetMpro7NetObject("IsEmployeeIdUnique", new string[] { "guid", guid.ToString(), "empid", empid });
            }
            else
            {
                // guid<>@gui drops the resource itself; when guid matches no resource, every
                // non-deleted resource takes part in the count.
                string statement = "select count(guid) from MproResources where deleted=0 and guid<>@gui and employeeid=@empid";
                SqlCommand command = new SqlCommand(statement, sqlcon);
                try
                {
                    command.Parameters.AddWithValue("@gui", guid);
                    command.Parameters.AddWithValue("@empid", empid);
                    // count() always returns one row, so the scalar is never null and unboxes to
                    // int.
                    int count = (int)command.ExecuteScalar();
                    if (count > 0)
                    {
                        ret = false;
                    }
                }
                finally
                {
                    if (command != null)
                        command.Dispose();
                }
            }
            return ret;
        }

        /// <summary>
        /// Same check as IsEmployeeIdUnique, but the empid argument is compared with the initials
        /// column.
        /// </summary>
        public bool IsInitialsUnique(Guid guid, string empid)
        {
            bool ret = true;
            if (useMpro7Net)
            {
                ret = (bool)GetMpro7NetObject("IsInitialsUnique", new string[] { "guid", guid.ToString(), "empid", empid });
            }
            else
            {
                // The statement differs from the employee-id check only in the column compared
                // with @empid.
                string statement = "select count(guid) from MproResources where deleted=0 and guid<>@gui and initials=@empid";
                SqlCommand command = new SqlCommand(statement, sqlcon);
                try
                {
                    command.Parameters.AddWithValue("@gui", guid);
                    command.Parameters.AddWithValue("@empid", empid);
                    int count = (int)command.ExecuteScalar();
                    if (count > 0)
                    {
                        ret = false;
                    }
                }
                finally
                {
                    if (command != null)
                        command.Dispose();
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the guid of a resource with the given initials, or Guid.Empty. A null argument
        /// returns Guid.Empty without any query or remote call.
        /// </summary>
        public Guid GetResourceGuidFromInitials(string initials)
        {
            Guid ret = Guid.Empty;
            {
                if (initials != null)
                {
                    if (useMpro7Net)
                    {
                        ret = (Guid)GetMpro7NetObject("GetResourceGuidFromInitials", new string[] { "initials", initials });
                    }
                    else
                    {
                        // No deleted filter: a deleted resource with these initials can still
                        // match, and with several matches only the first returned row is used.
                        string statement = "select guid from MproResources where initials=@initials";
                        SqlCommand command = new SqlCommand(statement, sqlcon);
                        try
                        {
                            command.Parameters.AddWithValue("@initials", initials);
                            object res = command.ExecuteScalar();
                            // The type test turns a missing row or a non-guid value into
                            // Guid.Empty instead of an exception.
                            if (res != null && res is Guid)
                            {
                                ret = (Guid)res;
                            }
                        }
                        finally
                        {
                            if (command != null)
                                command.Dispose();
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns a resource's initials, or "" when the guid is unknown on the local path. The
        /// remote path answers from the allUsers cache when it can.
        /// </summary>
        public string GetResourceInitialsFromGuid(Guid guid)
        {
            string s = "";
            if (useMpro7Net)
            {
                // check memory cache first
                object o = allUsers[guid];
                if(o != null)
                {
                    // A cache hit returns at once without calling the service.
                    return (string)((DataRow)o)["initials"];
                }
                else
                {
                    // The service result is cast to string, so a cache miss costs one remote call.
                    s = (string)GetMpro7NetObject("GetResourceInitialsFromGuid", new string[] { "guid", guid.ToString() });
                }
            }
            else
            {
                // No deleted filter: initials of deleted resources are still returned.
                string statement = "select initials from MproResources where guid=@gui";
                SqlCommand command = new SqlCommand(statement, sqlcon);
                try
                {
                    command.Parameters.AddWithValue("@gui", guid);
                    object o = command.ExecuteScalar();
                    if (o != null)
                    {
                        s = (string)o;
                    }
                }
                finally
                {
                    if (command != null)
                        command.Dispose();
                }
            }
            return s;
        }

        /// <summary>
        /// Returns a resource's email address, trimmed of surrounding whitespace on both paths.
        /// </summary>
        public string GetResourceEmailFromGuid(Guid guid)
        {
            string ret = "";
            if (useMpro7Net)
            {
                ret = (string)GetMpro7NetObject("GetResourceEmailFromGuid", new string[] { "guid", guid.ToString() });
            }
            else
            {
                string statement = "select email from MproResources where guid=@gui";
                SqlCommand command = new SqlCommand(statement, sqlcon);
                try
                {
                    command.Parameters.AddWithValue("@gui", guid);
                    object o = command.ExecuteScalar();
                    // Both a missing row (null) and a NULL email column (DBNull) leave the result
                    // as "".
                    if (o != null && o != DBNull.Value)
                    {
                        ret = (string)o;
                    }
                }
                finally
                {
                    if (command != null)
                        command.Dispose();
                }
            }
            return ret.Trim();
        }

        /// <summary>
        /// GetUser, retrieves all fields for a single resource from the MproResource 
        /// table.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public DataSet GetUser(Guid guid)
        {
            // The local result has a table named "resource"; a cache hit instead gets a clone of
            // userTableTemplate with the one cached row.
            DataSet ret = null;
            if (useMpro7Net)
            {
                // check memory cache first
                object o = allUsers[guid];
                if (o != null)
                {
                    ret = new DataSet();
                    // The template clone gives the table the expected columns before the cached
                    // row is imported into it.
                    ret.Tables.Add(userTableTemplate.Clone());
                    // ImportRow copies the cached row, so changes to the returned DataSet do not
                    // touch the allUsers entry.
                    ret.Tables[0].ImportRow((DataRow)o);
                }
                else
                {
                    ret = GetMpro7NetDataSet("GetUser", new string[] { "guid", guid.ToString() });
                }
            }
            else
            {
                ret = new DataSet();
                // No deleted filter: a deleted resource is returned too, in a table named
                // "resource".
                string statement = "select * from MproResources where guid=@gui";
                SqlDataAdapter adapter = new SqlDataAdapter(statement, sqlcon);
                try
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@gui", guid);
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(ret, "resource");
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns non-deleted, non-meeting resources ordered by initials in a table named
        /// "resource". incSystem false drops system resources; useAccess true narrows the rows by
        /// the login user's access type and lists.
        /// </summary>
        public DataSet GetAllUsers(bool incSystem,
                                    bool useAccess)
        {
            DataSet ret = null;
            if (useMpro7Net)
            {
                ret = GetMpro7NetDataSet("GetAllUsers", new string[] { "incSystem", incSystem.ToString(),
                    "useAccess", useAccess.ToString()});
            }
            else
            {
                ret = new DataSet();
                string statement = "select * from MproResources where deleted=0 and meeting=0";
                // The adapter is created with the base text so parameters can be added while the
                // statement grows; the final text is assigned before Fill.
                SqlDataAdapter adapter = new SqlDataAdapter(statement, sqlcon);
                try
                {
                    if (!incSystem)
                    {
                        statement += " and system=0";
                    }
                    if (useAccess)
                    {
                        // An access type not matched by any case adds no filter, and neither do
                        // the two cases that follow.
                        switch (MproAppEx.LoginAccessType)
                        {
                            case MproUserAccessType.Administrator:
                                {
                                    // access to all resources
                                }
                                break;
                            case MproUserAccessType.EnterpriseManager:
                                {
                                    // access to all resources
                                }
                                break;
                            // Business-group managers see resources of their business groups. With
                            // groups G1, G2 and incSystem true the statement gains " and
                            // (businessgroup=@p0 or businessgroup=@p1 or system=1)".
                            case MproUserAccessType.BusinessGroupManager:
                                {
                                    // access to all resources in their business groups
                                    if (MproAppEx.LoginBusinessGroups.Count > 0)
                                    {
                                        statement += " and (";
                                        int i = 0;
                                        foreach (Object o in MproAppEx.LoginBusinessGroups)
                                        {
                                            // Each entry of LoginBusinessGroups must be a boxed
                                            // Guid, or this cast throws InvalidCastException.
                                            Guid guid = (Guid)o;
                                            if (i > 0)
                                            {
                                                statement += " or ";
                                            }
                                            String pn = "@p" + i.ToString();
                                            statement += "businessgroup=" + pn;
                                            adapter.SelectCommand.Parameters.AddWithValue(pn, guid);
                                            i++;
                                        }
                                        if (incSystem)
                                        {
                                            // add system users 
                                            if (i > 0)
                                            {
                                                statement += " or ";
                                            }
                                            // The system=1 alternative sits inside the
                                            // parentheses, so system resources are added on top of
                                            // the group members rather than required.
                                            statement += "system=1";
                                        }
                                        statement += ")";
                                    }
                                    else
                                    {
                                        // A business-group manager with no groups sees only their
                                        // own resource row.
                                        statement += " and guid=@gui";
                                        adapter.SelectCommand.Parameters.AddWithValue("@gui", MproAppEx.LoginUser);
                                    }
                                }
                                break;
                            // Direct-report managers see their direct reports plus themselves,
                            // with parameters numbered @p0 upward.
                            case MproUserAccessType.DirectReportManager:
                                {
                                    // access to all resources in their direct reports chain
                                    if (MproAppEx.LoginDirectReports.Count > 0)
                                    {
                                        // Tracks whether the login user is already in the list so
                                        // that their guid is added exactly once.
                                        bool loginUserFound = false;

                                        statement += " and (";
                                        int i = 0;
                                        foreach (Object o in MproAppEx.LoginDirectReports)
                                        {
                                            Guid guid = (Guid)o;
                                            if (guid == MproAppEx.LoginUser)
                                            {
                                                loginUserFound = true;
                                            }
                                            if (i > 0)
                                            {
                                                statement += " or ";
                                            }
                                            String pn = "@p" + i.ToString();
                                            statement += "guid=" + pn;
                                            adapter.SelectCommand.Parameters.AddWithValue(pn, guid);
                                            i++;
                                        }
                                        // With reports A and B not including the login user L, the
                                        // clause becomes "(guid=@p0 or guid=@p1 or guid=@p2)" with
                                        // @p2 bound to L.
                                        if (!loginUserFound)
                                        {
                                            if (i > 0)
                                            {
                                                statement += " or ";
                                            }
                                            String pn = "@p" + i.ToString();
                                            statement += "guid=" + pn;
                                            adapter.SelectCommand.Parameters.AddWithValue(pn, MproAppEx.LoginUser);
                                            i++;
                                        }
                                        statement += ")";
                                    }
                                    else
                                    {
                                        // A manager with no direct reports sees only their own
                                        // row.
                                        statement += " and guid=@gui";
                                        adapter.SelectCommand.Parameters.AddWithValue("@gui", MproAppEx.LoginUser);
                                    }
                                }
                                break;
                        }
                    }

                    // Ordering comes last so that every filter clause precedes it in the statement
                    // text.
                    statement += " order by initials";
                    adapter.SelectCommand.CommandText = statement;
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(ret, "resource");
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            return ret;
        }



        /// <summary>
        /// Same filtering as GetAllUsers, but meetings are included because the base statement has
        /// no meeting condition.
        /// </summary>
        public DataSet GetAllUsersAndMeetings(bool incSystem,
                                              bool useAccess)
        {
            DataSet ret = null;
            if (useMpro7Net)
            {
                ret = GetMpro7NetDataSet("GetAllUsersAndMeetings", new string[] { "incSystem", incSystem.ToString(),
                    "useAccess", useAccess.ToString()});
            }
            else
            {
                ret = new DataSet();
                string statement = "select * from MproResources where deleted=0";
                SqlDataAdapter adapter = new SqlDataAdapter(statement, sqlcon);
                try
                {
                    if (!incSystem)
                    {
                        statement += " and system=0";
                    }
                    if (useAccess)
                    {
                        switch (MproAppEx.LoginAccessType)
                        {
                            case MproUserAccessType.Administrator:
                                {
                                    // access to all resources
                                }
                                break;
                            case MproUserAccessType.EnterpriseManager:
                                {
                                    // access to all resources
                                }
                                break;
                            case MproUserAccessType.BusinessGroupManager:
                                {
                                    // access to all resources in their business group
                                    if (MproAppEx.LoginBusinessGroups.Count > 0)
                                    {
                                        statement += " and (";
                                        int i = 0;
                                        foreach (Object o in MproAppEx.LoginBusinessGroups)
                                        {
                                            Guid guid = (Guid)o;
                                            if (i > 0)
                                            {
                                                statement += " or ";
                                            }
                                            String pn = "@p" + i.ToString();
                                            statement += "businessgroup=" + pn;
                                            adapter.SelectCommand.Parameters.AddWithValue(pn, guid);
                                            i++;
                                        }
                                        if (incSystem)
                                        {
                                            // add system users
                                            if (i > 0)
                                            {
                                                statement += " or ";
                                            }
                                            statement += "system=1";
                                        }
                                        statement += ")";
                                    }
                                    else
                                    {
                                        statement += " and guid=@gui";
                                        adapter.SelectCommand.Parameters.AddWithValue("@gui", MproAppEx.LoginUser);
                                    }
                                }
                                break;
                            // Unlike GetAllUsers, the login user is not added here; they appear
                            // only when the direct-report list contains them.
                            case MproUserAccessType.DirectReportManager:
                                {
                                    // access to all resources in their direct reports chain
                                    if (MproAppEx.LoginDirectReports.Count > 0)
                                    {
                                        statement += " and (";
                                        int i = 0;
                                        foreach (Object o in MproAppEx.LoginDirectReports)
                                        {
                                            Guid guid = (Guid)o;
                                            if (i > 0)
                                            {
                                                statement += " or ";
                                            }
                                            String pn = "@p" + i.ToString();
                                            statement += "guid=" + pn;
                                            adapter.SelectCommand.Parameters.AddWithValue(pn, guid);
                                            i++;
                                        }
                                        statement += ")";
                                    }
                                    else
                                    {
                                        statement += " and guid=@gui";
                                        adapter.SelectCommand.Parameters.AddWithValue("@gui", MproAppEx.LoginUser);
                                    }
                                }
                                break;
                        }
                    }

                    // Results are ordered by initials, with users and meetings mixed in one
                    // "resource" table.
                    statement += " order by initials";
                    adapter.SelectCommand.CommandText = statement;
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(ret, "resource");
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            return ret;

        }


        /// <summary>
        /// Returns non-deleted meeting resources ordered by initials in a table named "resource",
        /// narrowed by the same access rules as GetAllUsers.
        /// </summary>
        public DataSet GetAllMeetings(bool incSystem,
                                      bool useAccess)
        {
            DataSet ret = null;
            if (useMpro7Net)
            {
                ret = GetMpro7NetDataSet("GetAllMeetings", new string[] { "incSystem", incSystem.ToString(),
                    "useAccess", useAccess.ToString()});
            }
            else
            {
                ret = new DataSet();
                string statement = "select * from MproResources where deleted=0 and meeting=1";
                SqlDataAdapter adapter = new SqlDataAdapter(statement, sqlcon);
                try
                {
                    if (!incSystem)
                    {
                        statement += " and system=0";
                    }
                    if (useAccess)
                    {
                        switch (MproAppEx.LoginAccessType)
                        {
                            case MproUserAccessType.Administrator:
                                {
                                    // access to all resources
                                }
                                break;
                            case MproUserAccessType.EnterpriseManager:
                                {
                                    // access to all resources
                                }
                                break;
                            // This business-group filter never adds a system=1 alternative;
                            // incSystem here only decides whether system=0 is appended.
                            case MproUserAccessType.BusinessGroupManager:
                                {
                                    // access to all resources in their business group
                                    if (MproAppEx.LoginBusinessGroups.Count > 0)
                                    {
                                        statement += " and (";
                                        int i = 0;
                                        foreach (Object o in MproAppEx.LoginBusinessGroups)
                                        {
                                            Guid guid = (Guid)o;
                                            if (i > 0)
                                            {
                                                statement += " or ";
                                            }
                                            String pn = "@p" + i.ToString();
                                            statement += "businessgroup=" + pn;
                                            adapter.SelectCommand.Parameters.AddWithValue(pn, guid);
                                            i++;
                                        }
                                        statement += ")";
                                    }
                                    else
                                    {
                                        statement += " and guid=@gui";
                                        adapter.SelectCommand.Parameters.AddWithValue("@gui", MproAppEx.LoginUser);
                                    }
                                }
                                break;
                            // The direct-report filter matches guids from LoginDirectReports,
                            // combined with meeting=1 from the base statement.
                            case MproUserAccessType.DirectReportManager:
                                {
                                    // access to all resources in their direct reports chain
                                    if (MproAppEx.LoginDirectReports.Count > 0)
                                    {
                                        statement += " and (";
                                        int i = 0;
                                        foreach (Object o in MproAppEx.LoginDirectReports)
                                        {
                                            Guid guid = (Guid)o;
                                            if (i > 0)
                                            {
                                                statement += " or ";
                                            }
                                            String pn = "@p" + i.ToString();
                                            statement += "guid=" + pn;
                                            adapter.SelectCommand.Parameters.AddWithValue(pn, guid);
                                            i++;
                                        }
                                        statement += ")";
                                    }
                                    else
                                    {
                                        // With no direct reports the filter falls back to the
                                        // login user's own guid, still combined with meeting=1.
                                        statement += " and guid=@gui";
                                        adapter.SelectCommand.Parameters.AddWithValue("@gui", MproAppEx.LoginUser);
                                    }
                                }
                                break;
                        }

                    }

                    statement += " order by initials";
                    adapter.SelectCommand.CommandText = statement;
                    adapter.SelectCommand.CommandTimeout = 600;
                    // The table name "resource" is what IsMeetingVisible reads.
                    adapter.Fill(ret, "resource");
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            return ret;


        }

        /// <summary>
        /// Returns members of a business group in a "resource" table. Locally the two special group
        /// guids are delegated to other queries, and other groups use a single businessgroup query.
        /// </summary>
        public DataSet GetGroupUsers(Guid group,
                                     bool incSystem)
        {
            DataSet ret = null;
            if (useMpro7Net)
            {
                // The remote branch sends every group guid, special ones included, to the service
                // unchanged.
                ret = GetMpro7NetDataSet("GetGroupUsers", new string[] { "group", group.ToString(), "incSystem", incSystem.ToString()});
            }
            else
            {
                if (group == systemAllGroup)
                {
                    // The all group becomes the access-filtered user list of GetAllUsers; the
                    // incSystem argument is not passed on and system resources are excluded.
                    return GetAllUsers(false, true);
                }
                if (group == systemDRGroup)
                {
                    // The direct-report group is delegated along with incSystem.
                    return GetDirectReportUsers(incSystem);
                }
                ret = new DataSet();
                // deleted=0 and meeting=0 sit outside the parentheses, so they also apply to
                // system rows added by the or. With incSystem true the result is "... and
                // (businessgroup=@grp or system=1)  order by initials".
                string statement = "select * from MproResources where deleted=0 and meeting=0 and (businessgroup=@grp ";
                if (incSystem)
                {
                    statement += "or system=1) ";
                }
                else
                {
                    statement += ") ";
                }
                statement += " order by initials";

                ret = new DataSet();
                SqlDataAdapter adapter = new SqlDataAdapter(statement, sqlcon);
                try
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@grp", group);
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(ret, "resource");
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the login user's direct reports in a "resource" table ordered by initials, or
        /// only the login user's own row when the list is empty.
        /// </summary>
        public DataSet GetDirectReportUsers(bool incSystem)
        {
            DataSet ret = null;
            if (useMpro7Net)
            {
                ret = GetMpro7NetDataSet("GetDirectReportUsers", new string[] { "incSystem", incSystem.ToString() });
            }
            else
            {
                ret = new DataSet();
                string statement = "";
                // The empty statement is only a placeholder so the SelectCommand exists for
                // parameters; its real text is set before Fill.
                SqlDataAdapter adapter = new SqlDataAdapter(statement, sqlcon);
                try
                {
                    statement = "select * from MproResources where";
                    // The fallback query has no deleted or meeting condition, so the login user's
                    // row is returned whatever those flags are.
                    if (MproAppEx.LoginDirectReports.Count == 0)
                    {
                        statement += " guid=@gui";
                        adapter.SelectCommand.Parameters.AddWithValue("@gui", MproAppEx.LoginUser);
                    }
                    else
                    {
                        statement += " deleted=0 and meeting=0";
                        statement += " and (";
                        int i = 0;
                        // The foreach casts each entry to Guid, so LoginDirectReports must contain
                        // only Guid values; the login user is not added unless listed.
                        foreach (Guid g in MproAppEx.LoginDirectReports)
                        {
                            if (i > 0)
                            {
                                statement += " or ";
                            }
                            // With reports A and B the clause is "(guid=@gui0 or guid=@gui1"
                            // before the optional system entry and closing parenthesis.
                            String pn = "@gui" + i.ToString();
                            statement += "guid=" + pn;
                            adapter.SelectCommand.Parameters.AddWithValue(pn, g);
                            i++;
                        }
                        // incSystem adds only the systemAllUser row, not every system resource,
                        // and it still has to pass the deleted and meeting conditions.
                        if (incSystem)
                        {
                            statement += " or guid=@all";
                            adapter.SelectCommand.Parameters.AddWithValue("@all", systemAllUser);
                        }
                        statement += ")";
                    }

                    statement += " order by initials";
                    adapter.SelectCommand.CommandText = statement;
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(ret, "resource");
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            return ret;
        }
    }
}
