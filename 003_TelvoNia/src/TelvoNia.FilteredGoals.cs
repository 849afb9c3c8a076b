/*
 * Builds goal DataSets for sub-goal, agenda, list and tree views and narrows them with filters.
 * The value-returning loaders check the Mpro7Net switch first and, when it is on, hand the whole
 * request to GetMpro7NetDataSet as a call name plus string name/value pairs. Otherwise a local
 * loader (GetSubGoals, GetMeetingGoals, GetAssignedGoals, GetTopLevelGoals or a direct query)
 * fills a set, and either the strategic-goal filter or the view, active and lead-person filters
 * are run over that same set. The ref overloads gather results into a caller-owned DataSet over
 * several calls, and the ToLevel variants recurse into children while recording each expanded
 * parent in expandedGoals. The private helpers at the end remove rows that fail a lead-person or
 * filter test.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;


using System.Media;

namespace TelvoNia
{ 
	public partial class TelvoNia
	{
        public DataSet GetFilteredSubGoalsEx(Guid parent, bool hideDone, MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, Guid strategicGoal, string fields)
        {
            DataSet ds = null;
            if (UseMpro7Net)
            {
                // A null filter is sent as the text of Guid.Empty, so every name in the remote
                // call still gets a value.
                Guid viewFilterId = viewFilter == null ? Guid.Empty : viewFilter.Id;
                Guid activeFilterId = activeFilter == null ? Guid.Empty : activeFilter.Id;

                ds = GetMpro7NetDataSet("GetFilteredSubGoalsEx", "parent", parent.ToString(), "hideDone", hideDone.ToString(),
                    "viewFilter", viewFilterId.ToString(), "activeFilter", activeFilterId.ToString(), 
                    "leadPerson", leadPerson.ToString(), "strategicGoal", strategicGoal.ToString(), "fields", fields);
                return ds;
            }

			// A non-empty strategic goal takes precedence: the view, active and lead-person
			// filters are then skipped entirely.
			ds = GetSubGoalsEx(parent, true, hideDone, fields);
			if (strategicGoal != Guid.Empty)
			{
				StrategicGoalFilter(ds, strategicGoal, false);
			}
			else
			{
				if (viewFilter != null)
					FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, false);
				if (activeFilter != null)
					FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, false);
				// The leadPerson Guid itself is not passed on; its only role here is that a
				// non-empty value triggers the lead-person filter.
				if (leadPerson != Guid.Empty)
					FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, true);
			}
			return ds;
		}

		/// <summary>
		/// _ds must not be null because its Tables are read. This overload loads through
		/// GetSubGoals without a field list, then either adopts the filtered set or appends its
		/// rows.
		/// </summary>
		public void GetFilteredSubGoalsEx(ref DataSet _ds, Guid parent, bool hideDone, MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, Guid strategicGoal)
		{
			DataSet ds = GetSubGoals(parent, true, hideDone);
			if (strategicGoal != Guid.Empty)
			{
				StrategicGoalFilter(ds, strategicGoal, false);
			}
			else
			{
				if (viewFilter != null)
					FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, false);
				if (activeFilter != null)
					FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, false);
				if (leadPerson != Guid.Empty)
					FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, true);
			}

			// On the first call with an empty DataSet, _ds simply becomes the filtered ds object.
			// Later calls copy each row into _ds.Tables[0] with ImportRow, which matches columns
			// by name.
			if (_ds.Tables.Count == 0)
				_ds = ds;
			else
			{
				foreach (DataRow dr in ds.Tables[0].Rows)
					_ds.Tables[0].ImportRow(dr);
			}
		}

		/// <summary>
		/// This overload matches the one above but loads through GetSubGoalsEx with the caller's
		/// field list. Callers that collect into one _ds should keep fields the same so the
		/// imported rows line up with the first table's columns.
		/// </summary>
		public void GetFilteredSubGoalsEx(ref DataSet _ds, Guid parent, bool hideDone, MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, Guid strategicGoal, string fields)
		{
			DataSet ds = GetSubGoalsEx(parent, true, hideDone, fields);
			if (strategicGoal != Guid.Empty)
			{
				StrategicGoalFilter(ds, strategicGoal, false);
			}
			else
			{
				if (viewFilter != null)
					FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, false);
				if (activeFilter != null)
					FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, false);
				if (leadPerson != Guid.Empty)
					FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, true);
			}

			if (_ds.Tables.Count == 0)
				_ds = ds;
			else
			{
				foreach (DataRow dr in ds.Tables[0].Rows)
					_ds.Tables[0].ImportRow(dr);
			}
		}

		/// <summary>
		/// lvl is a ref argument, so the caller's counter is decremented by one. Each child
		/// recursion gets its own copy, lvl2, so siblings are all expanded to the same depth.
		/// </summary>
		public void GetFilteredSubGoalsToLevel(ref DataSet _ds, Guid parent, bool hideDone, MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, ref int lvl, Guid strategicGoal)
		{
			DataSet ds = GetSubGoals(parent, true, hideDone);
			if (strategicGoal != Guid.Empty)
			{
				StrategicGoalFilter(ds, strategicGoal, false);
			}
			else
			{
				if (viewFilter != null)
					FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, false);
				if (activeFilter != null)
					FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, false);
				if (leadPerson != Guid.Empty)
					FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, true);
			}

			// Clone copies only the schema, so _ds starts empty and every row, including the first
			// batch, arrives through ImportRow below. The non-recursive overloads instead adopt ds
			// itself.
			if (_ds.Tables.Count == 0)
				_ds = ds.Clone();

			foreach (DataRow dr in ds.Tables[0].Rows)
				_ds.Tables[0].ImportRow(dr);

			// Trace: with lvl 2 the parent's children are imported, lvl becomes 1, and each child
			// with subs is recursed into. Inside that call, --lvl gives 0, so the grandchildren
			// are imported but not expanded. With lvl 1 or less, only one level is loaded.
			if (--lvl > 0)
			{
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					// This relies on a subs column holding int and a guid column holding Guid; a
					// DBNull or other type makes the cast throw.
					if (((int)dr["subs"]) > 0)
					{
						Guid g = (Guid)dr["guid"];
						expandedGoals.Add(g);
						// Rows are appended depth-first in blocks: all children of the parent
						// first, then the whole subtree of the first expanded child, then the
						// next.
						int lvl2 = lvl;
						GetFilteredSubGoalsToLevel(ref _ds, g, hideDone, viewFilter, activeFilter, leadPerson, ref lvl2, strategicGoal);
					}
				}
			}
		}
		/// <summary>
		/// This matches GetFilteredSubGoalsToLevel but loads through GetSubGoalsEx. The fields list
		/// must include guid and subs, because the recursion reads both columns.
		/// </summary>
		public void GetFilteredSubGoalsToLevelEx(ref DataSet _ds, Guid parent, bool hideDone, MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, ref int lvl, Guid strategicGoal, string fields)
		{
			DataSet ds = GetSubGoalsEx(parent, true, hideDone, fields);
			if (strategicGoal != Guid.Empty)
			{
				StrategicGoalFilter(ds, strategicGoal, false);
			}
			else
			{
				if (viewFilter != null)
					FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, false);
				if (activeFilter != null)
					FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, false);
				if (leadPerson != Guid.Empty)
					FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, true);
			}

			if (_ds.Tables.Count == 0)
				_ds = ds.Clone();

			foreach (DataRow dr in ds.Tables[0].Rows)
				_ds.Tables[0].ImportRow(dr);

			if (--lvl > 0)
			{
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					if (((int)dr["subs"]) > 0)
					{
						Guid g = (Guid)dr["guid"];
						expandedGoals.Add(g);
						int lvl2 = lvl;
						GetFilteredSubGoalsToLevelEx(ref _ds, g, hideDone, viewFilter, activeFilter, leadPerson, ref lvl2, strategicGoal, fields);
					}
				}
			}
		}


		/// <summary>
		/// Agenda loading has no strategic-goal branch, so all three filters may apply. The flag
		/// values passed to FilterDataSet and FilterDataSetLeadPerson differ from those used by the
		/// tree and sub-goal loaders.
		/// </summary>
		public DataSet LoadAgendaData(Guid meetingGuid, Guid activeUser, bool hideDone,
            MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson)
		{
            DataSet ds = null;
            if (useMpro7Net)
            {
                Guid viewFilterId = viewFilter == null ? Guid.Empty : viewFilter.Id;
                Guid activeFilterId = activeFilter == null ? Guid.Empty : activeFilter.Id;

                ds = GetMpro7NetDataSet("LoadAgendaData", "meetingGuid", meetingGuid.ToString(), "activeUser", activeUser.ToString(), "hideDone", hideDone.ToString(),
                     "viewFilter", viewFilterId.ToString(), "activeFilter", activeFilterId.ToString(), "leadPerson", leadPerson.ToString());
                return ds;
            }
			// The meeting's goals are fetched for the given user, with hideDone passed to the
			// loader before any filtering.
			ds = GetMeetingGoals(meetingGuid, hideDone, activeUser);
			if (viewFilter != null)
				FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, true);
			if (activeFilter != null)
				FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, true);
			if (leadPerson != Guid.Empty)
				FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, false);
			return ds;
		}
		public DataSet LoadAgendaDataEx(Guid meetingGuid, Guid activeUser, bool hideDone,
			MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, string fields)
		{
            DataSet ds = null;
            if (useMpro7Net)
            {
                Guid viewFilterId = viewFilter == null ? Guid.Empty : viewFilter.Id;
                Guid activeFilterId = activeFilter == null ? Guid.Empty : activeFilter.Id;

                ds = GetMpro7NetDataSet("LoadAgendaDataEx", "meetingGuid", meetingGuid.ToString(), "activeUser", activeUser.ToString(), "hideDone", hideDone.ToString(),
                     "viewFilter", viewFilterId.ToString(), "activeFilter", activeFilterId.ToString(), "leadPerson", leadPerson.ToString(), "fields", fields);
                return ds;
            }
			ds = GetMeetingGoalsEx(meetingGuid, hideDone, activeUser, fields);
			if (viewFilter != null)
				FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, true);
			if (activeFilter != null)
				FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, true);
			if (leadPerson != Guid.Empty)
				FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, false);
			return ds;
		}

		/// <summary>
		/// An empty activeUser selects every non-deleted goal directly. In that branch hideDone is
		/// not part of the query and reaches only the filters.
		/// </summary>
		public DataSet LoadListData(Guid activeUser, bool hideDone,
			MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson)
		{
            DataSet ds = null;
            if (useMpro7Net)
            {
                Guid viewFilterId = viewFilter == null ? Guid.Empty : viewFilter.Id;
                Guid activeFilterId = activeFilter == null ? Guid.Empty : activeFilter.Id;

                ds = GetMpro7NetDataSet("LoadListData", "activeUser", activeUser.ToString(), "hideDone", hideDone.ToString(),
                     "viewFilter", viewFilterId.ToString(), "activeFilter", activeFilterId.ToString(), "leadPerson", leadPerson.ToString());
                return ds;
            }
			if (activeUser == Guid.Empty)
			{
				ds = new DataSet();
				String select = "select * from MproGoals where deleted=0";
				using( SqlDataAdapter da = new SqlDataAdapter(select, sqlcon))
				{
					da.SelectCommand.CommandTimeout = 10 * 60; // 10 minutes
					// The table is named "goals", the same name GetAssignedGoals uses, so later
					// code can find it by that name on either branch.
					da.Fill(ds, "goals");
				}
			}
			else
				ds = GetAssignedGoals(activeUser, hideDone);
			if (viewFilter != null)
				FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, true);
			if (activeFilter != null)
				FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, true);
			if (leadPerson != Guid.Empty)
				FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, false);

			return ds;
		}
		public DataSet LoadListDataEx(Guid activeUser, bool hideDone,
			MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, string fields)
		{
            DataSet ds = null;
            if (useMpro7Net)
            {
                Guid viewFilterId = viewFilter == null ? Guid.Empty : viewFilter.Id;
                Guid activeFilterId = activeFilter == null ? Guid.Empty : activeFilter.Id;

                ds = GetMpro7NetDataSet("LoadListDataEx", "activeUser", activeUser.ToString(), "hideDone", hideDone.ToString(), "viewFilter", viewFilterId.ToString(),
                    "activeFilter", activeFilterId.ToString(), "leadPerson", leadPerson.ToString(), "fields", fields);
                return ds;
            }
			if (activeUser == Guid.Empty)
			{
				ds = new DataSet();
				// fields is placed verbatim as the column list, so it must be a valid SQL column
				// list such as "guid, subs".
				String select = "select " + fields +  " from MproGoals where deleted=0";
				using (SqlDataAdapter da = new SqlDataAdapter(select, sqlcon))
				{
					da.SelectCommand.CommandTimeout = 10 * 60; // 10 minutes
					da.Fill(ds, "goals");
				}
			}
			else
				ds = GetAssignedGoalsEx(activeUser, hideDone, fields);
			if (viewFilter != null)
				FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, true);
			if (activeFilter != null)
				FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, true);
			if (leadPerson != Guid.Empty)
				FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, false);

			return ds;
		}

		public DataSet GetAssignedGoals(Guid activeUser, bool hideDone)
		{
            DataSet ds = null;
            if (useMpro7Net)
            {
                ds = GetMpro7NetDataSet("GetAssignedGoals", "activeUser", activeUser.ToString(), "hideDone", hideDone.ToString());
                return ds;

            }
			ds = new DataSet();
			string select = "";

			using (SqlDataAdapter da = new SqlDataAdapter(select, sqlcon))
			{
				select = "select * from MproGoals where deleted=0";
				if (hideDone)
				{
					select += " and status<>@done";
					// With hideDone set, goals whose status equals goalDoneGuid are excluded in
					// the query itself.
					da.SelectCommand.Parameters.AddWithValue("@done", goalDoneGuid);
				}

				select += GetWhoClause(activeUser);
				da.SelectCommand.CommandText = select;
				da.SelectCommand.CommandTimeout = 10 * 60; // 10 minutes
				da.Fill(ds, "goals");
			}
			return ds;
		}
		public DataSet GetAssignedGoalsEx(Guid activeUser, bool hideDone, string fields)
		{
            DataSet ds = null;
            if (useMpro7Net)
            {
                ds = GetMpro7NetDataSet("GetAssignedGoals", "activeUser", activeUser.ToString(), "hideDone", hideDone.ToString());
                return ds;

            }
			ds = new DataSet();
			string select = "";

			using (SqlDataAdapter da = new SqlDataAdapter(select, sqlcon))
			{
				// Same construction as GetAssignedGoals, but with the caller's column list instead
				// of *.
				select = "select " + fields + " from MproGoals where deleted=0";
				if (hideDone)
				{
					select += " and status<>@done";
					da.SelectCommand.Parameters.AddWithValue("@done", goalDoneGuid);
				}

				select += GetWhoClause(activeUser);
				da.SelectCommand.CommandText = select;
				da.SelectCommand.CommandTimeout = 10 * 60; // 10 minutes
				da.Fill(ds, "goals");
			}
			return ds;
		}

		/// <summary>
		/// Loads the top-level goals and then follows the same filter precedence as the sub-goal
		/// loaders: a strategic goal replaces the other three filters.
		/// </summary>
		public DataSet LoadTreeData(bool visible, bool hideDone,
			MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, Guid strategicGoal)
		{
            DataSet ds = null;
            if (useMpro7Net)
            {
                Guid viewFilterId = viewFilter == null ? Guid.Empty : viewFilter.Id;
                Guid activeFilterId = activeFilter == null ? Guid.Empty : activeFilter.Id;

                ds = GetMpro7NetDataSet("LoadTreeData", "visible", visible.ToString(), "hideDone", hideDone.ToString(), "viewFilter", viewFilterId.ToString(),
                    "activeFilter", activeFilterId.ToString(), "leadPerson", leadPerson.ToString(), "strategicGoal", strategicGoal.ToString());
                return ds;
            }

			ds = GetTopLevelGoals(visible, hideDone);
			if (strategicGoal != Guid.Empty)
			{
				StrategicGoalFilter(ds, strategicGoal, false);
			}
			else
			{
				if (viewFilter != null)
					FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, false);
				if (activeFilter != null)
					FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, false);
				if (leadPerson != Guid.Empty)
					FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, true);
			}
			return ds;
		}
		public DataSet LoadTreeDataEx(bool visible, bool hideDone,
			MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, Guid strategicGoal, string fields)
		{
            DataSet ds = null;
            if (useMpro7Net)
            {
                Guid viewFilterId = viewFilter == null ? Guid.Empty : viewFilter.Id;
                Guid activeFilterId = activeFilter == null ? Guid.Empty : activeFilter.Id;

                ds = GetMpro7NetDataSet("LoadTreeDataEx", "visible", visible.ToString(), "hideDone", hideDone.ToString(),
                    "viewFilter", viewFilterId.ToString(), "activeFilter", activeFilterId.ToString(), "leadPerson", leadPerson.ToString(),
                    "strategicGoal", strategicGoal.ToString(), "fields", fields);
                return ds;
            }

			// The Ex variant differs only in loading through GetTopLevelGoalsEx with the field
			// list.
			ds = GetTopLevelGoalsEx(visible, hideDone, fields);
			if (strategicGoal != Guid.Empty)
			{
				StrategicGoalFilter(ds, strategicGoal, false);
			}
			else
			{
				if (viewFilter != null)
					FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, false);
				if (activeFilter != null)
					FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, false);
				if (leadPerson != Guid.Empty)
					FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, true);
			}
			return ds;
		}

		/// <summary>
		/// Keeps only the rows whose leadwho is in the team of MproAppEx.LeadPerson. The loop walks
		/// backwards so that RemoveAt never shifts a row that has not yet been visited: with rows 0
		/// to 3, removing 3 and then 2 leaves 0 and 1 at their indexes.
		/// </summary>
		private void FilterDataSetLP(DataSet ds)
		{
			for (int ix = ds.Tables[0].Rows.Count - 1; ix >= 0;-- ix)
			{
				DataRow dr = ds.Tables[0].Rows[ix];
				// leadwho is cast to string, so a DBNull value throws here.
				if (!MproAppEx.InTeam(MproAppEx.LeadPerson, (string)dr["leadwho"]))
					ds.Tables[0].Rows.RemoveAt(ix);
			}
		}

		private void FilterGoalsLP(DataSet ds, bool hideDone)
		{
			// Same backward removal, but on the "goals" table and with a test that also looks at
			// descendants.
			for (int ix = ds.Tables["goals"].Rows.Count - 1; ix >= 0; --ix)
			{
				DataRow dr = ds.Tables["goals"].Rows[ix];
				if (!MatchesLeadPerson(dr, hideDone))
					ds.Tables["goals"].Rows.RemoveAt(ix);
			}
		}
		/// <summary>
		/// A goal matches if its leadwho is in the lead person's team, or if any descendant
		/// matches. Example: the parent and the child do not match but a grandchild does, so the
		/// parent is kept.
		/// </summary>
		private bool MatchesLeadPerson(DataRow dr, bool hideDone)
		{
			bool b = MproAppEx.InTeam(MproAppEx.LeadPerson, (string)dr["leadwho"]);
			if (!b)
			{
				if (((int)dr["subs"]) > 0)
				{
					// Each goal that fails the test and has subs triggers a fresh GetSubGoals
					// load. Recursion therefore goes as deep as the tree, with one query per level
					// visited.
					DataSet ds = GetSubGoals((Guid)dr["guid"], true, hideDone);
					foreach (DataRow dr2 in ds.Tables["goals"].Rows)
					{
						if (MatchesLeadPerson(dr2, hideDone))
							return true;
					}
				}
			}
			return b;
		}

		/// <summary>
		/// Walks backwards and removes each goal row for which MatchesFilter returns false. The
		/// flags are passed through unchanged.
		/// </summary>
		private void FilterGoals(DataSet ds, MproFilter f, bool visible, bool hidedone, bool flatList)
		{
			for (int ix = ds.Tables[0].Rows.Count - 1; ix >= 0; --ix)
			{
				DataRow dr = ds.Tables[0].Rows[ix];
				if (!MatchesFilter(MproDataType.Goal, dr, f, visible, hidedone, flatList))
					ds.Tables[0].Rows.RemoveAt(ix);
			}
		}
	}
}
