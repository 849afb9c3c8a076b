using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

namespace TelvoNia
{
	public partial class TelvoNia
	{
		#region goal rollups

		/// <summary>
		/// Rolls the given fields into goal 'guid' from its sub-goals, then into each goal above it,
		/// all on the caller's transaction. Each goal whose values change counts in 'updated'. With
		/// force the walk goes on to the top goal even where a goal is left unchanged; without it,
		/// it stops at the first goal that does not change.
		/// </summary>
		private void FastRollup(Guid guid, ArrayList fields, SqlTransaction tr, bool force, ref int updated)
		{
			while (guid != Guid.Empty)
			{
				ArrayList subs = new ArrayList();
				DataRow goal = LoadGoalLevel(guid, subs, tr);
				if (goal == null)
				{
					break;
				}
				ArrayList changed = RollupGoal(goal, subs, fields, tr);
				if (changed.Count > 0)
				{
					WriteGoalFields(goal, changed, tr);
					updated++;
				}
				else if (!force)
				{
					break;
				}
				guid = GoalParent(goal);
			}
		}

		/// <summary>
		/// Sets the index columns sub&lt;field&gt; (substatus, subrisk) of goal 'guid' and of every
		/// goal above it to the worst value, by choice index, found among their descendants, as
		/// RefreshSubStatus and RefreshSubRisk do for the whole tree.
		/// </summary>
		private void FastIndexUpdate(Guid guid, ArrayList fields, SqlTransaction tr)
		{
			while (guid != Guid.Empty)
			{
				ArrayList subs = new ArrayList();
				DataRow goal = LoadGoalLevel(guid, subs, tr);
				if (goal == null)
				{
					break;
				}
				ArrayList changed = SubIndexGoal(goal, subs, fields);
				if (changed.Count > 0)
				{
					WriteGoalFields(goal, changed, tr);
				}
				guid = GoalParent(goal);
			}
		}

		/// <summary>
		/// Rebuilds visibility and donevisibility of goal 'guid' and of every goal above it from the
		/// sub-goals' lists and the goal's own who and creator, as RefreshVisibilityIndex and
		/// RefreshDoneVisibilityIndex do for the whole tree. A done goal gets an empty
		/// donevisibility.
		/// </summary>
		private void FastVisibilityUpdate(Guid guid, SqlTransaction tr)
		{
			while (guid != Guid.Empty)
			{
				ArrayList subs = new ArrayList();
				DataRow goal = LoadGoalLevel(guid, subs, tr);
				if (goal == null)
				{
					break;
				}
				string v = "";
				string dv = "";
				foreach (DataRow r in subs)
				{
					v = AddVisibility(v, r["visibility"] as string);
					dv = AddVisibility(dv, r["donevisibility"] as string);
				}
				string own = AddVisibility("", goal["who"] as string);
				if (goal["creator"] is Guid)
				{
					own = AddVisibility(own, goal["creator"].ToString());
				}
				v = AddVisibility(v, own);
				dv = (goal["status"] is Guid && (Guid)goal["status"] == goalDoneGuid) ? "" : AddVisibility(dv, own);
				ArrayList changed = new ArrayList();
				if (!v.Equals(goal["visibility"]))
				{
					goal["visibility"] = v;
					changed.Add("visibility");
				}
				if (!dv.Equals(goal["donevisibility"]))
				{
					goal["donevisibility"] = dv;
					changed.Add("donevisibility");
				}
				if (changed.Count > 0)
				{
					WriteGoalFields(goal, changed, tr);
				}
				guid = GoalParent(goal);
			}
		}

		/// <summary>
		/// Carries a goal update, already written on 'tr', to the goals it touches: changed rollup
		/// fields (and weight, for percentcomplete) roll into the parents, roll-down fields pass to
		/// all sub-goals, status and risk refresh the parents' sub-indexes, and who, creator and
		/// status refresh the visibility lists. sendSpecial is set when other goals were changed,
		/// so the caller signals a general update instead of one for this goal.
		/// </summary>
		private void ProcessGoalUpdate(MproGoal goal, SqlTransaction tr, ref bool sendSpecial)
		{
			ArrayList roll = new ArrayList();
			ArrayList index = new ArrayList();
			bool visibility = false;
			int updated = 0;
			foreach (FieldInfo fi in goal.Changed)
			{
				switch (fi.RollType)
				{
					case FieldInfo.FieldRollType.Index:
						// substatus and subrisk only move the parents' indexes; status and risk also roll up
						string name = fi.FieldName.StartsWith("sub") ? fi.FieldName.Substring(3) : fi.FieldName;
						index.Add(new FieldInfo(FieldInfo.FieldDataType.GUID, name));
						if (name == fi.FieldName)
						{
							roll.Add(fi);
						}
						break;
					case FieldInfo.FieldRollType.Number:
					case FieldInfo.FieldRollType.Cumulative:
					case FieldInfo.FieldRollType.Weighted:
					case FieldInfo.FieldRollType.StartDate:
					case FieldInfo.FieldRollType.DueDate:
					case FieldInfo.FieldRollType.Score:
						roll.Add(fi);
						break;
					case FieldInfo.FieldRollType.RollDown:
						if (MproAppEx.EnableRollup)
						{
							updated += RollDown(goal.Id, fi.FieldName, goal.Dr[fi.FieldName], tr);
						}
						break;
				}
				switch (fi.FieldName)
				{
					case "weight":
						roll.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "percentcomplete", FieldInfo.FieldRollType.Weighted));
						break;
					case "who":
					case "creator":
					case "status":
						visibility = true;
						break;
				}
			}
			if (goal.Parent != Guid.Empty)
			{
				if (roll.Count > 0 && MproAppEx.EnableRollup)
				{
					FastRollup(goal.Parent, roll, tr, false, ref updated);
				}
				if (index.Count > 0)
				{
					FastIndexUpdate(goal.Parent, index, tr);
					updated++;
				}
				if (visibility)
				{
					updated++;
				}
			}
			if (visibility)
			{
				FastVisibilityUpdate(goal.Id, tr);
			}
			if (updated > 0)
			{
				sendSpecial = true;
			}
		}

		/// <summary>
		/// Recomputes the given rollup fields of every goal that has sub-goals, deepest goals first,
		/// so each goal reads sub-goals that are already done. Index fields also refresh the
		/// sub-indexes. percentFinished follows the share of goals done, from 0 to 100. Each goal is
		/// written in its own transaction; a failure is shown and the others go on.
		/// </summary>
		public void RefreshRollups(ArrayList rollFields, ref int percentFinished)
		{
			percentFinished = 0;
			if (useMpro7Net)
			{
				foreach (FieldInfo fi in rollFields)
				{
					CallMpro7NetMethod("RefreshRollups", "FieldType", fi.FieldType.ToString(), "FieldName", fi.FieldName, "RollType", fi.RollType.ToString());
				}
				percentFinished = 100;
				return;
			}
			ArrayList index = new ArrayList();
			foreach (FieldInfo fi in rollFields)
			{
				if (fi.RollType == FieldInfo.FieldRollType.Index)
				{
					index.Add(fi);
				}
			}
			DataTable goals = SelectGoals("deleted=0", Guid.Empty, null);
			Hashtable rows = new Hashtable();
			Hashtable subs = new Hashtable();
			foreach (DataRow r in goals.Rows)
			{
				rows[r["guid"]] = r;
				if (GoalParent(r) != Guid.Empty)
				{
					if (subs[r["parent"]] == null)
					{
						subs[r["parent"]] = new ArrayList();
					}
					((ArrayList)subs[r["parent"]]).Add(r);
				}
			}
			// depth of each goal that has sub-goals, counted up its parent chain
			ArrayList parents = new ArrayList();
			ArrayList depths = new ArrayList();
			int maxDepth = 0;
			foreach (DataRow r in goals.Rows)
			{
				if (subs[r["guid"]] == null)
				{
					continue;
				}
				int depth = 0;
				for (object p = r["parent"]; rows[p] != null; p = ((DataRow)rows[p])["parent"])
				{
					depth++;
				}
				parents.Add(r);
				depths.Add(depth);
				maxDepth = Math.Max(maxDepth, depth);
			}
			int done = 0;
			for (int depth = maxDepth; depth >= 0; depth--)
			{
				for (int i = 0; i < parents.Count; i++)
				{
					if ((int)depths[i] != depth)
					{
						continue;
					}
					DataRow goal = (DataRow)parents[i];
					ArrayList goalSubs = (ArrayList)subs[goal["guid"]];
					using (SqlTransaction tr = sqlcon.BeginTransaction())
					{
						try
						{
							ArrayList changed = RollupGoal(goal, goalSubs, rollFields, tr);
							changed.AddRange(SubIndexGoal(goal, goalSubs, index));
							if (changed.Count > 0)
							{
								WriteGoalFields(goal, changed, tr);
							}
							tr.Commit();
						}
						catch (Exception ex)
						{
							try
							{
								tr.Rollback();
							}
							catch
							{
							}
							MproAppEx.ShowError(ex);
						}
					}
					done++;
					percentFinished = done * 100 / parents.Count;
				}
			}
			percentFinished = 100;
		}

		/// <summary>
		/// Sets the rolled-up values of the goal row from its sub-goal rows, field by field as
		/// GetRollupValue works them out, leaving fields whose &lt;field&gt;manual flag is set.
		/// Returns the names of the columns it changed in the row.
		/// </summary>
		private ArrayList RollupGoal(DataRow goal, ArrayList subs, ArrayList fields, SqlTransaction tr)
		{
			ArrayList changed = new ArrayList();
			foreach (FieldInfo fi in fields)
			{
				string name = fi.FieldName;
				string manual = name + "manual";
				if (goal.Table.Columns.Contains(manual) && goal[manual] is bool && (bool)goal[manual])
				{
					continue;
				}
				object v = null;
				DateTime date;
				switch (fi.RollType)
				{
					case FieldInfo.FieldRollType.Number:
					case FieldInfo.FieldRollType.Weighted:
					case FieldInfo.FieldRollType.Cumulative:
						// Cumulative also counts the goal's own booked hours
						decimal sum = (fi.RollType == FieldInfo.FieldRollType.Cumulative) ? GetGoalHours((Guid)goal["guid"], tr) : 0M;
						foreach (DataRow r in subs)
						{
							decimal weight = (fi.RollType == FieldInfo.FieldRollType.Weighted) ? RollDecimal(r["weight"]) / 100 : 1M;
							sum += RollDecimal(r[name]) * weight;
						}
						v = Math.Round(sum, 4);
						break;
					case FieldInfo.FieldRollType.DueDate:
						date = new DateTime(1899, 1, 1);
						foreach (DataRow r in subs)
						{
							if (r[name] is DateTime && (DateTime)r[name] > date)
							{
								date = (DateTime)r[name];
							}
						}
						v = date;
						break;
					case FieldInfo.FieldRollType.StartDate:
						date = DateTime.MaxValue;
						foreach (DataRow r in subs)
						{
							if (r[name] is DateTime && ((DateTime)r[name]).Year > 1900 && (DateTime)r[name] < date)
							{
								date = (DateTime)r[name];
							}
						}
						v = (date == DateTime.MaxValue) ? new DateTime(1899, 1, 1) : date;
						break;
					case FieldInfo.FieldRollType.Index:
						v = RollIndex(name, subs);
						break;
					case FieldInfo.FieldRollType.Score:
						v = RollScore(goal, subs);
						break;
				}
				if (v == null || v.Equals(goal[name]))
				{
					continue;
				}
				goal[name] = v;
				changed.Add(name);
			}
			// moved dates move the working duration too, as the Start and Due setters do
			if ((changed.Contains("start") || changed.Contains("due")) && goal["start"] is DateTime && goal["due"] is DateTime)
			{
				long duration = MproGoal.GetWorkingDuration((DateTime)goal["start"], (DateTime)goal["due"], MproAppEx.Holidays);
				if (!duration.Equals(goal["duration"]))
				{
					goal["duration"] = duration;
					changed.Add("duration");
				}
			}
			return changed;
		}

		/// <summary>
		/// The sub-goal value with the highest choice index, skipping sub-goals flagged
		/// &lt;field&gt;ignore; with none, the default status or risk.
		/// </summary>
		private object RollIndex(string name, ArrayList subs)
		{
			int max = -2;
			object worst = null;
			foreach (DataRow r in subs)
			{
				if (r.Table.Columns.Contains(name + "ignore") && r[name + "ignore"] is bool && (bool)r[name + "ignore"])
				{
					continue;
				}
				if (r[name] is Guid && GetChoiceIndex((Guid)r[name]) > max)
				{
					max = GetChoiceIndex((Guid)r[name]);
					worst = r[name];
				}
			}
			if (worst == null)
			{
				switch (name)
				{
					case "status":
						worst = GetDefaultChoice(30);
						break;
					case "risk":
						worst = GetDefaultChoice(40);
						break;
				}
			}
			return worst;
		}

		/// <summary>
		/// For a goal whose score element has scorebasis SubGoalAverage or SubGoalWeightedAverage,
		/// the average score of the sub-goals that have a score element, weighted by their weight
		/// attribute (100 when it is missing) for the weighted basis. Null for any other goal, whose
		/// score does not come from its sub-goals.
		/// </summary>
		private object RollScore(DataRow goal, ArrayList subs)
		{
			XmlNode score = ScoreNode(goal["xdata"]);
			if (score == null || score.Attributes["scorebasis"] == null)
			{
				return null;
			}
			string basis = score.Attributes["scorebasis"].Value;
			bool weighted = (basis == MproScoreBasis.SubGoalWeightedAverage.ToString());
			if (!weighted && basis != MproScoreBasis.SubGoalAverage.ToString())
			{
				return null;
			}
			decimal sum = 0M;
			decimal weights = 0M;
			foreach (DataRow r in subs)
			{
				XmlNode sub = ScoreNode(r["xdata"]);
				if (sub == null)
				{
					continue;
				}
				decimal weight = 1M;
				if (weighted)
				{
					weight = 100M;
					try
					{
						weight = Convert.ToDecimal(sub.Attributes["weight"].Value);
					}
					catch
					{
					}
				}
				sum += RollDecimal(r["score"]) * weight;
				weights += weight;
			}
			return (weights > 0) ? Math.Round(sum / weights, 4) : 0M;
		}

		private static XmlNode ScoreNode(object xdata)
		{
			if (!(xdata is string) || (string)xdata == "")
			{
				return null;
			}
			try
			{
				XmlDocument d = new XmlDocument();
				d.XmlResolver = null;
				d.LoadXml((string)xdata);
				return d.DocumentElement.SelectSingleNode("score");
			}
			catch
			{
				return null;
			}
		}

		private static decimal RollDecimal(object o)
		{
			return (o is decimal) ? (decimal)o : 0M;
		}

		/// <summary>
		/// Sets sub&lt;field&gt; of the goal row to the worst value among its sub-goals, each bringing
		/// its own sub&lt;field&gt; and then its own field, as SetSubStatus ranks them. Returns the
		/// changed column names.
		/// </summary>
		private ArrayList SubIndexGoal(DataRow goal, ArrayList subs, ArrayList fields)
		{
			ArrayList changed = new ArrayList();
			foreach (FieldInfo fi in fields)
			{
				string col = "sub" + fi.FieldName;
				Guid worst = Guid.Empty;
				foreach (DataRow r in subs)
				{
					Guid c = (r[col] is Guid) ? (Guid)r[col] : Guid.Empty;
					if (r[fi.FieldName] is Guid && GetChoiceIndex((Guid)r[fi.FieldName]) > GetChoiceIndex(c))
					{
						c = (Guid)r[fi.FieldName];
					}
					if (GetChoiceIndex(c) > GetChoiceIndex(worst))
					{
						worst = c;
					}
				}
				if (!worst.Equals(goal[col]))
				{
					goal[col] = worst;
					changed.Add(col);
				}
			}
			return changed;
		}

		/// <summary>
		/// Adds the comma-separated guids of 'entries' to 'list' in lower case, each once and each
		/// followed by a comma, skipping blanks and the empty guid.
		/// </summary>
		private static string AddVisibility(string list, string entries)
		{
			if (entries == null)
			{
				return list;
			}
			foreach (string e in entries.Split(','))
			{
				string s = e.Trim().ToLower();
				if (s == "" || new Guid(s) == Guid.Empty)
				{
					continue;
				}
				if (list.IndexOf(s) == -1)
				{
					list = list + s + ",";
				}
			}
			return list;
		}

		/// <summary>
		/// Sets a roll-down field of every goal below 'parent' to the value. Returns the number of
		/// goals set.
		/// </summary>
		private int RollDown(Guid parent, string name, object value, SqlTransaction tr)
		{
			ArrayList subs = GetSubGoalGuids(parent, tr);
			if (subs.Count == 0)
			{
				return 0;
			}
			using (SqlCommand cmd = new SqlCommand("update MproGoals set " + name + "=@v,timestamp=@ticks where parent=@gui and deleted=0", sqlcon, tr))
			{
				cmd.Parameters.AddWithValue("@gui", parent);
				cmd.CommandTimeout = 600;
				cmd.Parameters.AddWithValue("@v", value);
				cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
				cmd.ExecuteNonQuery();
			}
			int count = subs.Count;
			foreach (Guid g in subs)
			{
				count += RollDown(g, name, value, tr);
			}
			return count;
		}

		/// <summary>
		/// Reads the goal row and its undeleted sub-goal rows in one query; returns the goal row, or
		/// null when it is missing, and fills 'subs'.
		/// </summary>
		private DataRow LoadGoalLevel(Guid guid, ArrayList subs, SqlTransaction tr)
		{
			DataRow goal = null;
			foreach (DataRow r in SelectGoals("guid=@gui or (parent=@gui and deleted=0)", guid, tr).Rows)
			{
				if ((Guid)r["guid"] == guid)
				{
					goal = r;
				}
				else
				{
					subs.Add(r);
				}
			}
			return goal;
		}

		private DataTable SelectGoals(string where, Guid guid, SqlTransaction tr)
		{
			DataSet ds = new DataSet();
			using (SqlDataAdapter da = new SqlDataAdapter("select * from MproGoals where " + where, sqlcon))
			{
				da.SelectCommand.Transaction = tr;
				if (where.IndexOf("@gui") >= 0)
				{
					da.SelectCommand.Parameters.AddWithValue("@gui", guid);
				}
				da.SelectCommand.CommandTimeout = 600;
				da.Fill(ds, "goals");
			}
			return ds.Tables["goals"];
		}

		private static Guid GoalParent(DataRow goal)
		{
			return (goal["parent"] is Guid) ? (Guid)goal["parent"] : Guid.Empty;
		}

		/// <summary>
		/// Writes the named columns of the goal row, with a new timestamp. A changed score clears the
		/// goal's cached trend indicator.
		/// </summary>
		private void WriteGoalFields(DataRow goal, ArrayList names, SqlTransaction tr)
		{
			string sql = "update MproGoals set timestamp=@ticks";
			using (SqlCommand cmd = new SqlCommand("", sqlcon, tr))
			{
				cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
				for (int i = 0; i < names.Count; i++)
				{
					sql += "," + names[i] + "=@d" + i;
					cmd.Parameters.AddWithValue("@d" + i, goal[(string)names[i]]);
				}
				cmd.CommandText = sql + " where guid=@gui";
				cmd.Parameters.AddWithValue("@gui", goal["guid"]);
				cmd.CommandTimeout = 600;
				cmd.ExecuteNonQuery();
			}
			if (names.Contains("score"))
			{
				goalTrendIndicators[goal["guid"]] = null;
			}
		}

		#endregion

		#region goal hierarchy

		/// <summary>
		/// Moves goal under newParent at position idx (-1 or past the end: last) in one transaction:
		/// sets parent, renumbers the old and the new siblings, moves the subs counters, rolls up
		/// and refreshes the sub-indexes and visibility of both parents and the goals above them,
		/// and audits the move. Failures are rolled back and shown.
		/// </summary>
		private void SetGoalParent(Guid goal, Guid newParent, Guid oldParent, int idx)
		{
			using (SqlTransaction tr = sqlcon.BeginTransaction())
			{
				try
				{
					using (SqlCommand cmd = new SqlCommand("update MproGoals set parent=@p,timestamp=@ticks where guid=@gui", sqlcon, tr))
					{
						cmd.Parameters.AddWithValue("@p", newParent);
						cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
						cmd.Parameters.AddWithValue("@gui", goal);
						cmd.CommandTimeout = 600;
						cmd.ExecuteNonQuery();
						cmd.CommandText = "update MproGoals set subs=subs-1,timestamp=@ticks where guid=@gui and subs>0";
						cmd.Parameters.Clear();
						cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
						cmd.Parameters.AddWithValue("@gui", oldParent);
						cmd.ExecuteNonQuery();
						cmd.CommandText = "update MproGoals set subs=subs+1,timestamp=@ticks where guid=@gui";
						cmd.Parameters.Clear();
						cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
						cmd.Parameters.AddWithValue("@gui", newParent);
						cmd.ExecuteNonQuery();
					}
					OrderSubGoals(oldParent, Guid.Empty, -1, tr);
					OrderSubGoals(newParent, goal, idx, tr);
					ArrayList index = new ArrayList();
					index.Add(new FieldInfo(FieldInfo.FieldDataType.GUID, "status"));
					index.Add(new FieldInfo(FieldInfo.FieldDataType.GUID, "risk"));
					foreach (Guid p in new Guid[] { oldParent, newParent })
					{
						if (p != Guid.Empty)
						{
							int updated = 0;
							FastRollup(p, MproGoal.GetRollupFields(), tr, true, ref updated);
							FastIndexUpdate(p, index, tr);
							FastVisibilityUpdate(p, tr);
						}
					}
					if (MproAppEx.EnableAudit)
					{
						new MproAudit(MproDataType.Goal, goal, "parent", MproAuditEntryType.GoalMove, newParent.ToString(), tr, this);
					}
					tr.Commit();
				}
				catch (Exception ex)
				{
					try
					{
						tr.Rollback();
					}
					catch
					{
					}
					MproAppEx.ShowError(ex);
					return;
				}
			}
			if (MproAppEx.EnableDatabaseEvents)
			{
				onItemUpdated(this, new MproItemEventArgs(MproDataType.Any, Guid.Empty, MproAuditEntryType.Update));
			}
		}

		/// <summary>
		/// Numbers the undeleted sub-goals of parent 0, 1, 2… in idx order, with 'goal' (when not
		/// empty) placed at position idx, or last when idx is -1 or past the end.
		/// </summary>
		private void OrderSubGoals(Guid parent, Guid goal, int idx, SqlTransaction tr)
		{
			ArrayList a = GetSubGoalGuids(parent, tr);
			if (goal != Guid.Empty)
			{
				a.Remove(goal);
				a.Insert((idx < 0 || idx > a.Count) ? a.Count : idx, goal);
			}
			using (SqlCommand cmd = new SqlCommand("update MproGoals set idx=@idx,timestamp=@ticks where guid=@gui and (idx is null or idx<>@idx)", sqlcon, tr))
			{
				cmd.CommandTimeout = 600;
				for (int i = 0; i < a.Count; i++)
				{
					cmd.Parameters.Clear();
					cmd.Parameters.AddWithValue("@idx", i);
					cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
					cmd.Parameters.AddWithValue("@gui", (Guid)a[i]);
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// The undeleted sub-goals of parent in idx order.
		/// </summary>
		private ArrayList GetSubGoalGuids(Guid parent, SqlTransaction tr)
		{
			ArrayList a = new ArrayList();
			using (SqlCommand cmd = new SqlCommand("select guid from MproGoals where deleted=0 and parent=@parent order by idx", sqlcon, tr))
			{
				cmd.Parameters.AddWithValue("@parent", parent);
				cmd.CommandTimeout = 600;
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						a.Add(reader.GetGuid(0));
					}
					reader.Close();
				}
			}
			return a;
		}

		#endregion

		#region progress results

		/// <summary>
		/// The guid of the goal's newest undeleted progress update by date, or Guid.Empty when it
		/// has none.
		/// </summary>
		private Guid GetMostRecentProgressUpdate(Guid goal)
		{
			Guid ret = Guid.Empty;
			using (SqlCommand cmd = new SqlCommand("select top 1 guid from MproProgress where deleted=0 and goal=@goal order by date desc", sqlcon))
			{
				cmd.Parameters.AddWithValue("@goal", goal);
				cmd.CommandTimeout = 600;
				object o = cmd.ExecuteScalar();
				if (o is Guid)
				{
					ret = (Guid)o;
				}
			}
			return ret;
		}

		/// <summary>
		/// The results history of a goal over the last 'days' days: one row per undeleted progress
		/// update, oldest first, with its date and its value as "results". Field 0 takes the
		/// update's Results (usernum4), fields 1 to 10 its UserResults1 to UserResults10.
		/// </summary>
		public DataSet GetResults(Guid goal, int days, int field)
		{
			if (useMpro7Net)
			{
				return GetMpro7NetDataSet("GetResults", "goal", goal.ToString(), "days", days.ToString(), "field", field.ToString());
			}
			string col = (field == 0) ? "usernum4" : "userresults" + field;
			DataSet ds = new DataSet();
			using (SqlDataAdapter da = new SqlDataAdapter("select date," + col + " as results from MproProgress where goal=@goal and deleted=0 and " + col + " is not null and date>=@start order by date", sqlcon))
			{
				da.SelectCommand.Parameters.AddWithValue("@goal", goal);
				da.SelectCommand.Parameters.AddWithValue("@start", DateTime.UtcNow.AddDays(-days));
				da.SelectCommand.CommandTimeout = 600;
				da.Fill(ds, "results");
			}
			return ds;
		}

		#endregion
	}
}
