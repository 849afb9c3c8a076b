/*
 * Runs keyword searches and goal queries for the class. Each public method either forwards its
 * arguments to the remote service when useMpro7Net is set, or builds SQL text and runs it on the
 * shared sqlcon connection. SearchRecords builds a LIKE filter over the requested fields and
 * restricts it by the active user's or group's rights on the who column. It can also find records
 * through matching documents, merging both kinds of hit into one ten-column table. The goal
 * methods read MproGoals, filtering by the deleted flag, the visibility or donevisibility lists,
 * the strategic flag, status and due dates. RemoveStrategicGoal unlinks a strategic goal inside
 * one transaction, and GetGoalPositionKey walks parent links to build a sort key.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using System.Web.Services.Protocols;
using Chilkat;
using System.Web.Services;
using System.Net.Sockets;

using TelvoNia.Mpro7Net;

namespace TelvoNia
{
    public partial class TelvoNia
    {
        // SEARCH

        public DataSet SearchRecords(MproDataType dataType, ArrayList fields, string[] keyWords, MproKeywordOption opt, bool documents)
        {
            // Builds a table of matches for dataType. Locally, a row comes either from a record
            // whose chosen fields contain the keywords, or from a document whose description
            // contains them and that a record of dataType references. The record column is
            // Guid.Empty for the first kind and holds the referencing record's value for the
            // second. With no fields and documents false, the table has its columns but no rows.
            DataSet results = null;
            if (useMpro7Net)
            {
                LogMpro7NetStart("SearchRecords", "");
                // The service receives the data type and keyword option as their enum names and
                // the field list serialized by SerializeArrayList. GetRemoteDataSet rebuilds the
                // DataSet from the reply, and the two log calls bracket the round trip.
                results = 
                    GetRemoteDataSet(
                        mpro7Net.SearchRecordsEx(mpro7NetGuid, dataType.ToString(), SerializeArrayList(fields), keyWords, opt.ToString(), documents));
                LogMpro7NetEnd();
            }
            else
            {
                results = new DataSet();
                // Rows are added positionally further down, so every value list there must follow
                // this column order: guid, datatype, title, description, type, record, who,
                // creator, private, whosource.
                DataTable dt = new DataTable();
                dt.Columns.Add("guid", typeof(Guid));
                dt.Columns.Add("datatype", typeof(string));
                dt.Columns.Add("title", typeof(string));
                dt.Columns.Add("description", typeof(string));
                dt.Columns.Add("type", typeof(string));
                dt.Columns.Add("record", typeof(Guid));
                dt.Columns.Add("who", typeof(string));
                dt.Columns.Add("creator", typeof(Guid));
                dt.Columns.Add("private", typeof(bool));
                dt.Columns.Add("whosource", typeof(Guid));
                results.Tables.Add(dt);

                // Progress records hold their owner list in whosource rather than who. This column
                // name is spliced into both rights filters below: the one for the field search and
                // the one built for each document.
                string who = "who";
                if (dataType == MproDataType.Progress)
                {
                    who = "whosource";
                }

                string cmd = "select * from " + GetTableName(dataType) + " where deleted=0";

                // Set when a keyword had a wildcard escaped. It adds an escape '~' clause to the
                // LIKE just written and is then reset, so later keywords get the clause only if
                // they need it too. In Exact mode it stays set across all keywords, and one clause
                // covers the joined pattern.
                bool negativeSearch = false;

                // The adapter's SelectCommand carries every @kw parameter of both the field query
                // and the document query, and its text is replaced before each Fill. Parameters
                // from the field query stay attached during the document query; numbering them by
                // Parameters.Count keeps new names distinct.
                using (SqlDataAdapter daraw = new SqlDataAdapter(cmd, sqlcon))
                {
                    // Without fields the record query is skipped entirely, so only document
                    // matches, if requested, can fill the table.
                    if (fields.Count > 0)
                    {
                        using (DataSet dsraw = new DataSet())
                        {
                            // check user rights for who
                            if (dataType != MproDataType.Progress)
                            {
                                // For types other than Progress, the rights filter comes from
                                // GetWhoClause and is appended directly after deleted=0.
                                cmd += GetWhoClause(MproAppEx.ActiveUser);
                            }
                            else
                            {
                                // Progress rights fall into three cases. A system-all resource in
                                // the system-all group gets no filter. A system-all resource in
                                // another group is limited to rows naming any member of that
                                // group, and gets no filter if the group has no resource rows.
                                // Anyone else is limited to rows naming the active user.
                                if (IsSystemAllResource(MproAppEx.ActiveUser))
                                {
                                    if (IsSystemAllGroup(MproAppEx.ActiveGroup))
                                    {
                                        // all resources have rights
                                    }
                                    else
                                    {
                                        DataSet gusers = GetGroupUsers(MproAppEx.ActiveGroup, false);
                                        if (gusers.Tables["resource"] != null && gusers.Tables["resource"].Rows.Count > 0)
                                        {
                                            cmd += " and (";
                                            int ucount = 0;
                                            foreach (DataRow grow in gusers.Tables["resource"].Rows)
                                            {
                                                // The pre-increment puts " or " before every member
                                                // but the first. Members a, b and c give "(whosource
                                                // like '%a%' or whosource like '%b%' or whosource
                                                // like '%c%')".
                                                if (++ucount > 1) { cmd += " or "; }
                                                cmd += who + " like '%" + ((Guid)grow["guid"]).ToString() + "%'";
                                            }
                                            cmd += ")";
                                        }
                                    }
                                }
                                else
                                {
                                    cmd += " and " + who + " like '%" + MproAppEx.ActiveUser + "%'";
                                }
                            }

                            // Each field gets its own parenthesized group, and the groups are
                            // joined by or, so a row matches when any one field satisfies the
                            // keyword rule. For fields title and description with Any and keywords
                            // red and car, the text becomes "and ((title like @kw0 or title like
                            // @kw1) or (description like @kw2 or description like @kw3) )".
                            cmd += " and (";
                            int fcount = 0;
                            foreach (string field in fields)
                            {
                                if (fcount > 0) { cmd += " or "; }
                                cmd += "(";
                                switch (opt)
                                {
                                    case MproKeywordOption.Any:
                                        int kcount = 0;
                                        for (int kw = 0; kw < keyWords.Length; kw++)
                                        {
                                            // Percent and underscore are LIKE wildcards. Prefixing
                                            // each with ~ and declaring ~ as the escape character
                                            // makes them match literally. "50%" becomes "50~%",
                                            // the parameter becomes "%50~%%", and the condition
                                            // matches any text containing "50%".
                                            string keyword = keyWords[kw].Trim();
                                            if (keyword.Contains("%"))
                                            {
                                                keyword = keyword.Replace("%", "~%");
                                                negativeSearch = true;
                                            }
                                            if (keyword.Contains("_"))
                                            {
                                                keyword = keyword.Replace("_", "~_");
                                                negativeSearch = true;
                                            }
                                            // The emptiness test comes after trimming, so keywords
                                            // made only of spaces are skipped and add neither a
                                            // term nor a parameter.
                                            if (keyword == "")
                                            {
                                                continue;
                                            }
                                            if (kcount > 0) { cmd += " or "; }
                                            cmd += field + " like " + AddLikeParameter(daraw.SelectCommand, keyword);

                                            if (negativeSearch)
                                            {
                                                cmd += " escape '~'"; negativeSearch = false;
                                            }
                                            kcount++;
                                        }
                                        // When every keyword was empty, a single LIKE term with
                                        // the pattern "%%" is written. It matches any non-null
                                        // value, so the field group never ends up as an empty
                                        // "()".
                                        if (kcount == 0) { cmd += field + " like " + AddLikeParameter(daraw.SelectCommand, ""); }
                                        break;
                                    case MproKeywordOption.All:
                                        kcount = 0;
                                        for (int kw = 0; kw < keyWords.Length; kw++)
                                        {
                                            string keyword = keyWords[kw].Trim();
                                            if (keyword.Contains("%"))
                                            {
                                                keyword = keyword.Replace("%", "~%");
                                                negativeSearch = true;
                                            }
                                            if (keyword.Contains("_"))
                                            {
                                                keyword = keyword.Replace("_", "~_");
                                                negativeSearch = true;
                                            }
                                            if (keyword == "")
                                            {
                                                continue;
                                            }
                                            // All joins the terms with and, so every keyword must
                                            // occur in the same field. Keywords spread across two
                                            // different fields do not match.
                                            if (kcount > 0) { cmd += " and "; }
                                            cmd += field + " like " + AddLikeParameter(daraw.SelectCommand, keyword);

                                            if (negativeSearch)
                                            {
                                                cmd += " escape '~'"; negativeSearch = false;
                                            }
                                            kcount++;
                                        }
                                        if (kcount == 0) { cmd += field + " like " + AddLikeParameter(daraw.SelectCommand, ""); }
                                        break;
                                    case MproKeywordOption.Exact:
                                        string exact = "";
                                        for (int kw = 0; kw < keyWords.Length; kw++)
                                        {
                                            string keyword = keyWords[kw].Trim();
                                            if (keyword.Contains("%"))
                                            {
                                                keyword = keyword.Replace("%", "~%");
                                                negativeSearch = true;
                                            }
                                            if (keyword.Contains("_"))
                                            {
                                                keyword = keyword.Replace("_", "~_");
                                                negativeSearch = true;
                                            }
                                            if (keyword == "")
                                            {
                                                continue;
                                            }
                                            // Exact gathers the kept keywords into one phrase
                                            // separated by single spaces, whatever spacing the
                                            // input had.
                                            exact += keyword + " ";
                                        }
                                        // Drops the trailing separator. Keywords " red " and "car"
                                        // give "red car" and the pattern "%red car%". With no kept
                                        // keywords the pattern is "%%", which matches any non-null
                                        // value.
                                        if (exact.Length > 0 && exact.LastIndexOf(' ') == exact.Length - 1) { exact = exact.Remove(exact.Length - 1, 1); }
                                        cmd += field + " like " + AddLikeParameter(daraw.SelectCommand, exact);

                                        if (negativeSearch)
                                        {
                                            cmd += " escape '~'"; negativeSearch = false;
                                        }
                                        break;
                                }
                                cmd += ")";
                                fcount++;
                            }
                            cmd += " )";
                            // The text is assigned only now because the parameters were added to
                            // this same command while the text was being built.
                            daraw.SelectCommand.CommandText = cmd;
                            daraw.SelectCommand.CommandTimeout = 600;
                            daraw.Fill(dsraw);
                            // Progress rows map comment to description and use whosource for both
                            // creator and whosource, reporting an empty who and private false.
                            // Other types copy who, creator and private and leave whosource as
                            // Guid.Empty. GetChoiceText turns the type Guid into display text, and
                            // record is Guid.Empty because the match is the record itself.
                            if (dsraw.Tables.Count > 0)
                            {
                                foreach (DataRow raw in dsraw.Tables[0].Rows)
                                {
                                    if (dataType == MproDataType.Progress)
                                    {
                                        results.Tables[0].Rows.Add(raw["guid"], raw["datatype"], raw["title"],
                                            raw["comment"], GetChoiceText((Guid)raw["type"]), Guid.Empty, "", raw["whosource"], false, raw["whosource"]);
                                    }
                                    else
                                    {
                                        results.Tables[0].Rows.Add(raw["guid"], raw["datatype"], raw["title"],
                                            raw["description"], GetChoiceText((Guid)raw["type"]), Guid.Empty, raw["who"], raw["creator"], raw["private"], Guid.Empty);
                                    }
                                }
                            }
                        }
                    }

                    // The document pass matches keywords only against mprodocuments.description,
                    // independent of the fields list, using the same Any, All and Exact rules as
                    // above. Each matching document is then looked up in the dataType table by its
                    // guid appearing in the documents column.
                    if (documents)
                    {
                        // now document involved...
                        cmd = "select guid,datatype,title,description,private,userid from mprodocuments where deleted=0 and (";
                        switch (opt)
                        {
                            case MproKeywordOption.Any:
                                int kcount = 0;
                                for (int kw = 0; kw < keyWords.Length; kw++)
                                {
                                    string keyword = keyWords[kw].Trim();
                                    if (keyword.Contains("%"))
                                    {
                                        keyword = keyword.Replace("%", "~%");
                                        negativeSearch = true;
                                    }
                                    if (keyword.Contains("_"))
                                    {
                                        keyword = keyword.Replace("_", "~_");
                                        negativeSearch = true;
                                    }
                                    if (keyword == "")
                                    {
                                        continue;
                                    }
                                    if (kcount > 0) { cmd += " or "; }
                                    cmd += "description like " + AddLikeParameter(daraw.SelectCommand, keyword);

                                    if (negativeSearch)
                                    {
                                        cmd += " escape '~'"; negativeSearch = false;
                                    }
                                    kcount++;
                                }
                                if (kcount == 0) { cmd += "description like " + AddLikeParameter(daraw.SelectCommand, ""); }
                                break;
                            case MproKeywordOption.All:
                                kcount = 0;
                                for (int kw = 0; kw < keyWords.Length; kw++)
                                {
                                    string keyword = keyWords[kw].Trim();
                                    if (keyword.Contains("%"))
                                    {
                                        keyword = keyword.Replace("%", "~%");
                                        negativeSearch = true;
                                    }
                                    if (keyword.Contains("_"))
                                    {
                                        keyword = keyword.Replace("_", "~_");
                                        negativeSearch = true;
                                    }
                                    if (keyword == "")
                                    {
                                        continue;
                                    }
                                    if (kcount > 0) { cmd += " and "; }
                                    cmd += "description like " + AddLikeParameter(daraw.SelectCommand, keyword);

                                    if (negativeSearch)
                                    {
                                        cmd += " escape '~'"; negativeSearch = false;
                                    }
                                    kcount++;
                                }
                                if (kcount == 0) { cmd += "description like " + AddLikeParameter(daraw.SelectCommand, ""); }
                                break;
                            case MproKeywordOption.Exact:
                                string exact = "";
                                for (int kw = 0; kw < keyWords.Length; kw++)
                                {
                                    string keyword = keyWords[kw].Trim();
                                    if (keyword.Contains("%"))
                                    {
                                        keyword = keyword.Replace("%", "~%");
                                        negativeSearch = true;
                                    }
                                    if (keyword.Contains("_"))
                                    {
                                        keyword = keyword.Replace("_", "~_");
                                        negativeSearch = true;
                                    }
                                    if (keyword == "")
                                    {
                                        continue;
                                    }
                                    exact += keyword + " ";
                                }
                                if (exact.Length > 0 && exact.LastIndexOf(' ') == exact.Length - 1) { exact = exact.Remove(exact.Length - 1, 1); }
                                cmd += "description like " + AddLikeParameter(daraw.SelectCommand, exact);

                                if (negativeSearch)
                                {
                                    cmd += " escape '~'"; negativeSearch = false;
                                }
                                break;
                        }
                        // Closes the group opened with "and (" in the base text.
                        cmd += ")";

                        using (DataSet docs = new DataSet())
                        {
                            daraw.SelectCommand.CommandText = cmd;
                            daraw.SelectCommand.CommandTimeout = 600;
                            daraw.Fill(docs);

                            cmd = "";
                            // One command is reused for every document. Its text is rebuilt each
                            // time, and it carries no parameters because the guids are written
                            // into the text.
                            using (SqlCommand draw = new SqlCommand(cmd, sqlcon))
                            {
                                foreach (DataRow doc in docs.Tables[0].Rows)
                                {
                                    // build query for each doc object
                                    cmd = "select * from " + GetTableName(dataType) + " where deleted=0 and documents like '%" + ((Guid)doc["guid"]).ToString() + "%' ";

                                    if (dataType != MproDataType.Progress)
                                    {
                                        cmd += GetWhoClause(MproAppEx.ActiveUser);
                                    }
                                    else
                                    {
                                        if (IsSystemAllResource(MproAppEx.ActiveUser))
                                        {
                                            if (IsSystemAllGroup(MproAppEx.ActiveGroup))
                                            {
                                                // all resources have rights
                                            }
                                            else
                                            {
                                                DataSet gusers = GetGroupUsers(MproAppEx.ActiveGroup, false);
                                                if (gusers.Tables["resource"] != null && gusers.Tables["resource"].Rows.Count > 0)
                                                {
                                                    cmd += " and (";
                                                    int ucount = 0;
                                                    foreach (DataRow grow in gusers.Tables["resource"].Rows)
                                                    {
                                                        if (++ucount > 1) { cmd += " or "; }
                                                        cmd += who + " like '%" + ((Guid)grow["guid"]).ToString() + "%'";
                                                    }
                                                    cmd += ")";
                                                }
                                            }
                                        }
                                        else
                                        {
                                            cmd += " and " + who + " like '%" + MproAppEx.ActiveUser + "%'";
                                        }
                                    }

                                    draw.CommandText = cmd;
                                    draw.CommandTimeout = 600;
                                    // ExecuteScalar returns the first column of the first row, or
                                    // null when nothing matches. So at most one row is added per
                                    // document even if several records reference it, and that
                                    // value fills the record column. The row describes the
                                    // document itself: empty type text, empty who, userid as
                                    // creator, and Guid.Empty as whosource.
                                    object guid = draw.ExecuteScalar();
                                    if (guid is Guid)
                                        results.Tables[0].Rows.Add(doc["guid"], doc["datatype"], doc["title"],
                                            doc["description"], "", (Guid)guid, "", doc["userid"], doc["private"], Guid.Empty);
                                }
                            }
                        }
                    }
                }
            }
            
            // Both paths end here; the remote path returns the service's DataSet, and the local
            // path returns the table built above.
            return results;
        }

        // adds a keyword pattern parameter and returns its name
        private static string AddLikeParameter(SqlCommand command, string keyword)
        {
            // Names come from the current parameter count, so successive calls on one command give
            // @kw0, @kw1, @kw2 and never reuse a name. The keyword is wrapped in % for a contains
            // match, and any ~ escapes pass through unchanged.
            string name = "@kw" + command.Parameters.Count.ToString();
            command.Parameters.AddWithValue(name, "%" + keyword + "%");
            return name;
        }

        // visible goals
        public DataSet GetVisibleGoals(Guid user, bool hideDone)
        {
            // Returns non-deleted goals, in a table named goals ordered by idx, whose visibility
            // list names the user or the active users group. With hideDone the donevisibility list
            // is matched instead, so which goals are hidden depends entirely on what that column
            // holds.
            DataSet ds = null;

            if (useMpro7Net)
            {
                string methodName = "GetVisibleGoals";
                // Remote parameters are a flat array of alternating names and values; four entries
                // carry two pairs.
                string[] methodParams = new string[4] 
                    { 
                        "user", user.ToString(),
                        "hideDone", hideDone.ToString()
                    };
                ds = GetMpro7NetDataSet(methodName, methodParams);
            }
            else
            {
                ds = new DataSet();
                string cmd = "select * from MproGoals where deleted=0 and ";
                cmd += "(";
                // The group term is added only when an active users group is set. It is joined to
                // the user term by or, giving for example "(visibility like '%g%' or visibility
                // like '%u%')".
                if (MproAppEx.ActiveUsersGroup != Guid.Empty)
                {
                    if (hideDone)
                    {
                        cmd += "donevisibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
                    }
                    else
                    {
                        cmd += "visibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
                    }
                }
                if (hideDone) cmd += "donevisibility "; else cmd += "visibility ";
                cmd += "like '%" + user.ToString() + "%'";
                cmd += ")";

                cmd += " order by idx";

                using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "goals");
                }
            }
            
            return ds;
        }



        // goals for a specific meeting
        // goals
        public DataSet GetMeetingGoals(Guid meet, bool hideDone, Guid user)
        {
            // Returns non-deleted goals whose who list contains the meeting guid, in a goals table
            // ordered by idx. With hideDone it excludes those whose status equals goalDoneGuid.
            DataSet ds = null;

            if (useMpro7Net)
            {
                string methodName = "GetMeetingGoals";
                string[] methodParams = new string[6] 
                    { 
                        "meet", meet.ToString(),
                        "hideDone", hideDone.ToString(),
                        "user", user.ToString()
                    };
                ds = GetMpro7NetDataSet(methodName, methodParams);
            }
            else
            {
                ds = new DataSet();
                // The meeting restriction and the user restrictions below test the same who
                // column, so a goal must list both.
                string cmd = "select * from MproGoals where deleted=0 and who like '%" + meet.ToString() + "%'";

                if (hideDone)
                {
                    cmd += " and status<>@done";
                }
                // A user of Guid.Empty skips rights filtering. A system-all resource in the
                // system-all group is unrestricted. In another group the who list must name some
                // member of that group, with no filter when the group has no resource rows. Any
                // other user must be named in who directly.
                if (user != Guid.Empty)
                {
                    if (IsSystemAllResource(user) && MproAppEx.ActiveGroup == systemAllGroup)
                    {
                        // nothing to add
                    }
                    else if (IsSystemAllResource(user))
                    {
                        DataSet gusers = GetGroupUsers(MproAppEx.ActiveGroup, false);
                        if (gusers.Tables["resource"] != null && gusers.Tables["resource"].Rows.Count > 0)
                        {
                            cmd += " and (";
                            int ucount = 0;
                            foreach (DataRow grow in gusers.Tables["resource"].Rows)
                            {
                                if (++ucount > 1) { cmd += " or "; }
                                cmd += "who like '%" + ((Guid)grow["guid"]).ToString() + "%'";
                            }
                            cmd += ")";
                        }
                    }
                    else
                    {
                        cmd += " and who like '%" + user + "%'";
                    }
                }
                cmd += " order by idx";

                using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
                {
                    // @done is added only when hideDone, because only then does the text refer to
                    // it. The 600-second timeout is set in the same branch, so without hideDone
                    // the command keeps its default timeout.
                    if (hideDone)
                    {
                        da.SelectCommand.Parameters.AddWithValue("@done", goalDoneGuid);
                        da.SelectCommand.CommandTimeout = 600;
                    }
                    da.Fill(ds, "goals");
                }
            
            }

            return ds;
        }

        // goals for a specific meeting
        // goals
        public DataSet GetMeetingGoalsEx(Guid meet, bool hideDone, Guid user, string fields)
        {
            // Same filtering as GetMeetingGoals, but the caller's fields text becomes the select
            // list, so it must be a valid column list for MproGoals.
            DataSet ds = null;

            if (useMpro7Net)
            {
                // The remote path sends no fields value and calls the same service method as
                // GetMeetingGoals, so the column list only takes effect locally.
                string methodName = "GetMeetingGoals";
                string[] methodParams = new string[6] 
                    { 
                        "meet", meet.ToString(),
                        "hideDone", hideDone.ToString(),
                        "user", user.ToString()
                    };
                ds = GetMpro7NetDataSet(methodName, methodParams);
            }
            else
            {
                ds = new DataSet();
                string cmd = "select " + fields + " from MproGoals where deleted=0 and who like '%" + meet.ToString() + "%'";

                if (hideDone)
                {
                    cmd += " and status<>@done";
                }
                if (user != Guid.Empty)
                {
                    if (IsSystemAllResource(user) && MproAppEx.ActiveGroup == systemAllGroup)
                    {
                        // nothing to add
                    }
                    else if (IsSystemAllResource(user))
                    {
                        DataSet gusers = GetGroupUsers(MproAppEx.ActiveGroup, false);
                        if (gusers.Tables["resource"] != null && gusers.Tables["resource"].Rows.Count > 0)
                        {
                            cmd += " and (";
                            int ucount = 0;
                            foreach (DataRow grow in gusers.Tables["resource"].Rows)
                            {
                                if (++ucount > 1) { cmd += " or "; }
                                cmd += "who like '%" + ((Guid)grow["guid"]).ToString() + "%'";
                            }
                            cmd += ")";
                        }
                    }
                    else
                    {
                        cmd += " and who like '%" + user + "%'";
                    }
                }
                cmd += " order by idx";

                using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
                {
                    if (hideDone)
                    {
                        da.SelectCommand.Parameters.AddWithValue("@done", goalDoneGuid);
                        da.SelectCommand.CommandTimeout = 600;
                    }
                    da.Fill(ds, "goals");
                }
            
            }

            return ds;
        }

        // goals for a specific user, within a given time range
        // goals

        public DataSet GetUserGoalsByDateRange(Guid user, DateTime start, DateTime end)
        {
            // Returns non-deleted goals that pass GetWhoClause for the given user and whose due
            // value lies inside the range, with both ends inclusive.
            DataSet ds = null;

            if (useMpro7Net)
            {
                string methodName = "GetUserGoalsByDateRange";
                // Dates travel to the service as yyyyMMddHHmmss text.
                string[] methodParams = new string[6] 
                    { 
                        "user", user.ToString(),
                        "start", start.ToString("yyyyMMddHHmmss"),
                        "end", end.ToString("yyyyMMddHHmmss")
                    };
                ds = GetMpro7NetDataSet(methodName, methodParams);
            }
            else
            {
                ds = new DataSet();
                string cmd = "";

                // The adapter is created with empty text and given the real text before Fill.
                using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
                {
                    cmd = "select * from MproGoals where deleted=0";
                    cmd += GetWhoClause(user);
                    cmd += " and due>=@start and due<=@end";
                    da.SelectCommand.CommandText = cmd;
                    // MproAppEx_.ToUniversalTime converts both bounds before they are compared
                    // with due.
                    da.SelectCommand.Parameters.AddWithValue("@start", MproAppEx_.ToUniversalTime(start));
                    da.SelectCommand.Parameters.AddWithValue("@end", MproAppEx_.ToUniversalTime(end));
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "goals");
                }
            }

            return ds;
        }

        // visible goal titles
        public DataSet GetVisibleGoalTitles(Guid user, bool hideDone)
        {
           // Returns only title and guid of non-deleted goals, sorted by the first 50 characters
           // of title.
           DataSet ds = null;

            if (useMpro7Net)
            {
                string methodName = "GetVisibleGoalTitles";
                string[] methodParams = new string[4] 
                    { 
                        "user", user.ToString(),
                        "hideDone", hideDone.ToString()
                    };
                ds = GetMpro7NetDataSet(methodName, methodParams);
            }
            else
            {
                ds = new DataSet();
                string cmd = "";

                // hideBol records whether the text references @done, so the parameter is attached
                // only when it is used.
                bool hideBol = false;
                // A system-all resource sees every goal, and hideDone filters by status. Other
                // users are filtered by their guid in visibility, or in donevisibility when
                // hideDone, with no status test.
                if (IsSystemAllResource(user))
                {
                    cmd = "select title,guid from MproGoals where deleted=0 ";
                    if (hideDone)
                    {
                        cmd += "and status<>@done ";
                        hideBol = true;
                    }
                    cmd += "  order by substring(title,1,50)";
                }
                else
                {
                    cmd = "select title,guid from MproGoals where deleted=0 and  ";
                    if (hideDone) cmd += "donevisibility "; else cmd += "visibility ";
                    cmd += "like '%" + user.ToString() + "%' order by substring(title,1,50)";
                }
                using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
                {
                    if (hideBol)
                    {
                        da.SelectCommand.Parameters.AddWithValue("@done", goalDoneGuid);
                    }
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "goals");
                }
            }
            
           return ds;
        }

        // strategic goal titles
        public DataSet GetStrategicGoalTitles(Guid user, bool hideDone)
        {
            // Same branching as GetVisibleGoalTitles, limited to goals with strategic=1.
            DataSet ds = null;

            if (useMpro7Net)
            {
                string methodName = "GetStrategicGoalTitles";
                string[] methodParams = new string[4] 
                    { 
                        "user", user.ToString(),
                        "hideDone", hideDone.ToString()
                    };
                ds = GetMpro7NetDataSet(methodName, methodParams);
            }
            else
            {
                ds = new DataSet();
                string cmd = "";

                bool hideBol = false;

                if (IsSystemAllResource(user))
                {
                    cmd = "select title,guid from MproGoals where deleted=0 and strategic=1 ";
                    if (hideDone)
                    {
                        cmd += "and status<>@done ";
                        hideBol = true;
                    }
                    cmd += "  order by substring(title,1,50)";
                }
                else
                {
                    cmd = "select title,guid from MproGoals where deleted=0 and strategic=1 and ";
                    if (hideDone) cmd += "donevisibility "; else cmd += "visibility ";
                    cmd += "like '%" + user.ToString() + "%' order by substring(title,1,50)";
                }
                using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
                {
                    if (hideBol)
                    {
                        da.SelectCommand.Parameters.AddWithValue("@done", goalDoneGuid);
                    }
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "goals");
                }
            }
            
            return ds;
        }

        public DataSet GetStrategicGoals(Guid user, bool hideDone)
        {
            // Same rules as GetStrategicGoalTitles, but returns whole rows ordered by idx.
            DataSet ds = null;

            if (useMpro7Net)
            {
                string methodName = "GetStrategicGoals";
                string[] methodParams = new string[4] 
                    { 
                        "user", user.ToString(),
                        "hideDone", hideDone.ToString()
                    };
                ds = GetMpro7NetDataSet(methodName, methodParams);
            }
            else
            {
                ds = new DataSet();
                string cmd = "";

                bool hideBol = false;

                if (IsSystemAllResource(user))
                {
                    cmd = "select * from MproGoals where deleted=0 and strategic=1 ";
                    if (hideDone)
                    {
                        cmd += "and status<>@done ";
                        hideBol = true;
                    }
                    cmd += "  order by idx";
                }
                else
                {
                    cmd = "select * from MproGoals where deleted=0 and strategic=1 and ";
                    if (hideDone) cmd += "donevisibility "; else cmd += "visibility ";
                    cmd += "like '%" + user.ToString() + "%' order by idx";
                }
                using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
                {
                    if (hideBol)
                    {
                        da.SelectCommand.Parameters.AddWithValue("@done", goalDoneGuid);
                    }
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "goals");
                }
            }
            
            return ds;
        }

        // strategic goal links
        public int GetStrategicLinkCount(Guid guid)
        {
            // Counts goals whose strategiclink is this guid. There is no deleted test, so deleted
            // goals are counted too.
            int count = 0;

            if (useMpro7Net)
            {
                string methodName = "GetStrategicLinkCount";
                string[] methodParams = new string[2] 
                    { 
                        "guid", guid.ToString()
                    };
                // The service's object is unboxed as int, so the reply must be a boxed Int32.
                count = (int)GetMpro7NetObject(methodName, methodParams);
            }
            else
            {
                string cmd = "select count(guid) from MproGoals where strategiclink=@gui";
                using (SqlCommand draw = new SqlCommand(cmd, sqlcon))
                {
                    draw.Parameters.AddWithValue("@gui", guid);
                    draw.CommandTimeout = 600;
                    // count(guid) comes back from SQL Server as int, which matches the unboxing
                    // cast.
                    count = (int)draw.ExecuteScalar();
                }
            }
            
            return count;
        }

        public DataSet GetStrategicLinkGoals(Guid guid)
        {
            // Returns full rows of goals linked to this guid, ordered by idx, again without a
            // deleted test. Fill without a table name gives the table the default name Table,
            // unlike the goals tables elsewhere.
            DataSet ds = null;

            if (useMpro7Net)
            {
                string methodName = "GetStrategicLinkGoals";
                string[] methodParams = new string[2] 
                    { 
                        "guid", guid.ToString()
                    };
                ds = GetMpro7NetDataSet(methodName, methodParams);
            }
            else
            {
                ds = new DataSet();
                string cmd = "select * from MproGoals where strategiclink=@gui order by idx";
                using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
                {
                    da.SelectCommand.Parameters.AddWithValue("@gui", guid);
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
                }
            }
            
            return ds;
        }

        public void RemoveStrategicGoal(Guid guid)
        {
            if (useMpro7Net)
            {
                string methodName = "RemoveStrategicGoal";
                string[] methodParams = new string[2] 
                    { 
                        "guid", guid.ToString()
                    };
                CallMpro7NetMethod(methodName, methodParams);
            }
            else
            {
                // Two updates run in one transaction, which needs sqlcon open. First every goal
                // linked to this one gets strategiclink set to Guid.Empty; then this goal's
                // strategic flag is cleared. Both write the current UTC ticks into timestamp, and
                // on any exception neither change is kept.
                string cmd = "update MproGoals set strategiclink=@empty,timestamp=@ticks where strategiclink=@gui";
                using (SqlTransaction tr = sqlcon.BeginTransaction())
                {
                    try
                    {
                        using (SqlCommand draw = new SqlCommand(cmd, sqlcon, tr))
                        {
                            draw.Parameters.AddWithValue("@empty", Guid.Empty);
                            draw.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                            draw.Parameters.AddWithValue("@gui", guid);
                            draw.CommandTimeout = 600;
                            draw.ExecuteNonQuery();

                            cmd = "update MproGoals set strategic=0,timestamp=@ticks where guid=@gui";
                            draw.CommandText = cmd;
                            // Parameters are cleared and re-added because the second statement
                            // uses a different set. The ticks are read again, so the two updates
                            // may carry slightly different timestamps.
                            draw.Parameters.Clear();
                            draw.Parameters.AddWithValue("@gui", guid);
                            draw.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                            draw.CommandTimeout = 600;
                            draw.ExecuteNonQuery();
                        }
                        tr.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Errors from Rollback itself are swallowed, so the exception rethrown is
                        // the one from the updates or commit.
                        try { tr.Rollback(); }
                        catch { }
                        throw ex;
                    }
                }
            }
        }

        // goal position (descending idx values for each parent)
        public string GetGoalPositionKey(Guid guid)
        {
            // Walks from the goal up its parent chain, appending each level's idx padded to five
            // digits, goal first. A goal with idx 3 under a parent with idx 12 under a root gives
            // "0000300012". The walk ends when parent is Guid.Empty or a guid has no row. An idx
            // above 99999 yields more than five digits.
            string position = "";

            if (useMpro7Net)
            {
                string methodName = "GetGoalPositionKey";
                string[] methodParams = new string[2] 
                    { 
                        "guid", guid.ToString()
                    };
                position = (string)GetMpro7NetObject(methodName, methodParams);
            }
            else
            {
                string cmd = "";
                using (SqlCommand draw = new SqlCommand(cmd, sqlcon))
                {
                    Guid gui = guid;
                    while (gui != Guid.Empty)
                    {
                        cmd = "select parent,idx from MproGoals where guid=@gui";
                        draw.CommandText = cmd;
                        draw.Parameters.Clear();
                        draw.Parameters.AddWithValue("@gui", gui);
                        draw.CommandTimeout = 600;
                        using (SqlDataReader dr = draw.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                position += String.Format("{0:00000}", dr.GetInt32(1));
                                gui = dr.GetGuid(0);
                            }
                            else
                            {
                                gui = Guid.Empty;
                            }
                            // The reader is closed before the next ExecuteReader because a
                            // connection allows one open reader at a time unless multiple active
                            // result sets are enabled.
                            dr.Close();
                        }
                    }
                }
            }
            
            return position;
        }

        // single goal title
        public DataSet GetVisibleGoalTitle(Guid goal)
        {
            // Remotely, the cached goalTitles table is searched first. Exactly one matching row is
            // imported into a clone of its schema; otherwise the service is asked. Locally, the
            // goal is read by guid with no deleted or visibility test, so the table is empty only
            // when the guid is unknown.
            DataSet ds = null;

            if (useMpro7Net)
            {
                DataRow[] rows = goalTitles.Tables[0].Select("guid='" + goal.ToString() + "'");
                if (rows.Length == 1)
                {
                    ds = goalTitles.Clone();
                    ds.Tables[0].ImportRow(rows[0]);
                }
                else
                {
                    string methodName = "GetVisibleGoalTitle";
                    string[] methodParams = new string[2] 
                    { 
                        "goal", goal.ToString()
                    };
                    ds = GetMpro7NetDataSet(methodName, methodParams);
                }
            }
            else
            {
                ds = new DataSet();
                string cmd = "";
                cmd = "select title,guid from MproGoals where guid=@gui";
                using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
                {
                    da.SelectCommand.Parameters.AddWithValue("@gui", goal);
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "goals");
                }
            }
            
            return ds;
        }

        // FIND GOALS

        public DataSet GetFindGoals(MproFilter viewFilter, MproFilter activeFilter, string fields, bool hideDone, bool isFlatList)
        {
            // Remotely, null filters are sent as Guid.Empty and the others by Id. Locally, goals
            // are loaded through GetAllGoalsEx with fields and isFlatList. The view filter and
            // then the active filter are applied to that same DataSet, so a row must pass both.
            // hideDone reaches only FilterDataSet, so with no filters it has no effect locally.
            DataSet ds = null;

            if (useMpro7Net)
            {
                Guid guid = Guid.Empty;
                if (viewFilter != null)
                {
                    guid = viewFilter.Id;
                }
                Guid aguid = Guid.Empty;
                if (activeFilter != null)
                {
                    aguid = activeFilter.Id;
                }
                string methodName = "GetFindGoals";
                string[] methodParams = new string[10] 
                    { 
                        "viewFilter", guid.ToString(),
                        "activeFilter", aguid.ToString(),
                        "fields", fields,
                        "hideDone", hideDone.ToString(),
                        "isFlatList", isFlatList.ToString()
                    };
                ds = GetMpro7NetDataSet(methodName, methodParams);
            }
            else
            {
                ds = GetAllGoalsEx(isFlatList, fields);

                if (viewFilter != null)
                {
                    FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, isFlatList);
                }
                if (activeFilter != null)
                {
                    FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, isFlatList);
                }
            }

            return ds;
        }

    }
}
