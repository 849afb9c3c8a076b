/*
 * Runs maintenance and lookup work against the shared SQL connection `sqlcon`: it recomputes
 * stored goal durations and hours, rewrites document-id lists, computes scores and trends, keeps a
 * version counter in the `telvonia` XML, purges rows and builds visibility filter fragments. Many
 * methods branch on `useMpro7Net`, either forwarding the request to the `mpro7Net` service or
 * querying the database directly. The write paths wrap their statements in a local transaction,
 * roll back on failure and report through `MproAppEx.ShowError` instead of rethrowing. Commands
 * that run while a caller's transaction is open must be given that transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace TelvoNia
{
	public partial class TelvoNia
	{
		/// <summary>
		/// Loads every non-deleted goal first, then recomputes each working duration with
		/// `MproGoal.GetWorkingDuration` and the holiday list. Only rows whose stored value differs
		/// are written, each in its own transaction, so a failed update rolls back just that goal
		/// and the loop continues after the error is shown.
		/// </summary>
		public void RefreshGoalDurations()
		{
			string sqlcmd = "";
			sqlcmd = "select guid,start,due,duration from MproGoals where deleted=0";
			using (DataSet ds = new DataSet())
			{
				using (SqlDataAdapter sqladapt = new SqlDataAdapter(sqlcmd,sqlcon))
				{
					sqladapt.SelectCommand.CommandTimeout = 600;
					// The whole result is buffered before any update runs, so no reader is left
					// open on `sqlcon` while the update commands execute.
					sqladapt.Fill(ds);
				}
				sqlcmd = "update MproGoals set duration=@dticks where guid=@gui";
				foreach (DataRow row in ds.Tables[0].Rows)
				{
					long cdticks = MproGoal.GetWorkingDuration((DateTime)row["start"],
						(DateTime)row["due"],MproAppEx.Holidays);
					if ((long)row["duration"] != cdticks)
					{

						using (SqlTransaction trans = sqlcon.BeginTransaction())
						{
							try
							{
								using (SqlCommand sqlcmd2 = new SqlCommand(sqlcmd,sqlcon,trans))
								{
									sqlcmd2.CommandTimeout = 600;
									sqlcmd2.Parameters.AddWithValue("@dticks",cdticks);
									sqlcmd2.Parameters.AddWithValue("@gui",(Guid)row["guid"]);
									sqlcmd2.ExecuteNonQuery();
								}
								trans.Commit();
							}
							catch (Exception e2)
							{
								try
								{
									trans.Rollback();
								}
								catch {}
								MproAppEx.ShowError(e2);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects goals that have actual hours or live time cards, then calls `RefreshGoalHours`
		/// for each. The reader is read to the end and closed before the loop, since a connection
		/// without multiple active result sets cannot run another command while a reader is open.
		/// </summary>
		public void RefreshActualHours()
		{
			ArrayList guids = new ArrayList();
			string sqlcmd = "select guid from MproGoals where deleted=0 and (hoursactual>0 or guid in (select goal from MproTimeCards where deleted=0))";
			using (SqlCommand cmd = new SqlCommand(sqlcmd,sqlcon))
			{
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						guids.Add(reader.GetGuid(0));
					}
					reader.Close();
				}
				foreach (Guid goal_guid in guids)
				{
					RefreshGoalHours(goal_guid);
				}
			}
		}

		/// <summary>
		/// For the table of one data type, rewrites each matching comma-separated documents list so
		/// that `guid_2` comes first, followed by the remaining entries, with blanks and exact
		/// `guid` entries dropped and a comma after each. Example: "A, B,C" with `guid` B and
		/// `guid_2` N becomes "N,A,C,". All work runs inside the caller's transaction.
		/// </summary>
		private void ReplaceDocumentId(MproDataType dt, string guid, string guid_2, SqlTransaction trans)
		{
			string sqlcmd = "";
			ArrayList guids = new ArrayList();
			ArrayList docs = new ArrayList();

			// The command starts with empty text; the select text and then each update text are
			// assigned later, reusing the same command.
			using (SqlCommand cmd = new SqlCommand(sqlcmd,sqlcon,trans))
			{
				sqlcmd = "select guid,documents from " + GetTableName(dt)
					+ " where deleted=0 and documents like @pattern";
				cmd.CommandText = sqlcmd;
				cmd.CommandTimeout = 600;
				// LIKE finds the id anywhere in the text, while the rebuild below compares whole
				// trimmed entries.
				cmd.Parameters.AddWithValue("@pattern","%" + guid + "%");

				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						guids.Add(reader.GetGuid(0));
						docs.Add(reader.GetString(1));
					}
					reader.Close();
				}
				int gucount = 0;
				foreach (string cdocs in docs)
				{
					// `guids` and `docs` were filled in step from the same reader rows, so the
					// counter keeps them paired.
					Guid cguid = (Guid)guids[gucount++];
					string[] ad = cdocs.Split(',');
					string newdocs = guid_2 + ",";
					for (int i = 0; i < ad.Length; i++)
					{
						string docid = ad[i].Trim();
						if (docid != "" && docid != guid)
						{
							newdocs += docid + ",";
						}
					}
					sqlcmd = "update " + GetTableName(dt)
						+ " set documents=@doc,timestamp=@ticks where guid=@gui";
					cmd.CommandText = sqlcmd;
					cmd.CommandTimeout = 600;
					// Clearing is needed because the command still holds `@pattern` from the
					// select, and the previous row's update values.
					cmd.Parameters.Clear();

					cmd.Parameters.AddWithValue("@doc",newdocs);
					cmd.Parameters.AddWithValue("@ticks",DateTime.UtcNow.Ticks);
					cmd.Parameters.AddWithValue("gui",cguid);
					cmd.ExecuteNonQuery();
					// When auditing is on, an audit record of the new documents value is created
					// on the same transaction.
					if (MproAppEx.EnableAudit)
					{
						MproAudit newaud = new MproAudit(dt,cguid,"documents",
							MproAuditEntryType.Update,newdocs,trans,this);
					}
				}
			}
		}

		internal void ReplaceDocumentId(Guid guid, Guid guid_2)
		{
			string guidstr = guid.ToString();
			string guidstr_2 = guid_2.ToString();
			using (SqlTransaction trans = sqlcon.BeginTransaction())
			{
				try
				{
					ReplaceDocumentId(MproDataType.Goal,guidstr,guidstr_2,trans);
					ReplaceDocumentId(MproDataType.Todo,guidstr,guidstr_2,trans);
					ReplaceDocumentId(MproDataType.Event,guidstr,guidstr_2,trans);
					ReplaceDocumentId(MproDataType.Progress,guidstr,guidstr_2,trans);
					ReplaceDocumentId(MproDataType.Resource,guidstr,guidstr_2,trans);
					trans.Commit();
				}
				catch (Exception e2)
				{
					try
					{
						trans.Rollback();
					}
					catch {}
					MproAppEx.ShowError(e2);
				}
			}
		}

		/// <summary>
		/// Deserializes with `Mpro7NetBinder` as the type binder; the payload has to produce an
		/// `ArrayList`, otherwise the cast throws.
		/// </summary>
		private ArrayList DeSerializeArrayList(byte[] d)
		{
			ArrayList res = null;
			BinaryFormatter b = new BinaryFormatter();
			b.Binder = new Mpro7NetBinder();
			using (MemoryStream m = new MemoryStream(d))
			{
				m.Position = 0;
				res = (ArrayList)b.Deserialize(m);
			}
			return res;
		}

		/// <summary>
		/// Returns null when the service returns no data, but returns an empty list after showing
		/// the error when fetching or deserializing fails, so callers see two different empty
		/// results.
		/// </summary>
		internal ArrayList GetBridgeGoalsEx()
		{
			ArrayList ret = null;
			try
			{
				byte[] d = (byte[])GetMpro7NetZipData("GetBridgeGoalsEx");
				if (d != null)
				{
					ret = DeSerializeArrayList(d);
				}
			}
			catch (Exception e2)
			{
				ret = new ArrayList();
				MproAppEx.ShowError(e2);
			}
			return ret;
		}

		internal void ClearBridgeGoalsEx()
		{
			CallMpro7NetMethod("ClearBridgeGoalsEx");
		}

		internal void SetLeadPerson(Guid value)
		{
			CallMpro7NetMethod("SetLeadPerson","value",value.ToString());
		}

		/// <summary>
		/// Joins the GUIDs with a trailing comma, for example two ids become "g1,g2,", and an empty
		/// list sends an empty string.
		/// </summary>
		internal void SetLoginDirectReports(ArrayList value)
		{
			string guids = "";
			foreach (Guid g in value)
			{
				guids += (g.ToString() + ",");
			}
			CallMpro7NetMethod("SetloginDirectReports","value",guids);
		}
        
		internal void SetLoginBusinessGroups(ArrayList value)
		{
			string guids = "";
			foreach (Guid g in value)
			{
				guids += (g.ToString() + ",");
			}
			CallMpro7NetMethod("SetloginBusinessGroups","value",guids);
		}

		/// <summary>
		/// Does nothing unless `useMpro7Net` is set; the direct service call is bracketed by the
		/// start and end log calls.
		/// </summary>
		internal void SetActiveGroup(Guid value)
		{
			if (useMpro7Net)
			{
				LogMpro7NetStart("SetActiveGroup",value.ToString());
				mpro7Net.SetActiveGroup(mpro7NetGuid,value);
				LogMpro7NetEnd();
			}
		}

		internal void SetHideDone(bool value)
		{
			if (useMpro7Net)
			{
				CallMpro7NetMethod("SetHideDone","hideDone",value.ToString());
			}
		}

		/// <summary>
		/// Returns the service's value in remote mode; otherwise it sums the hours of the goal's
		/// non-deleted time cards, giving 0 when there are none. `trans` is attached only when
		/// given, and it must be passed whenever a transaction is open on `sqlcon`, because a
		/// command cannot run outside the pending local transaction.
		/// </summary>
		public decimal GetGoalHours(Guid guid, SqlTransaction trans)
		{
			decimal hrs = 0;
			if(useMpro7Net)
			{
				hrs = (decimal)GetMpro7NetObject("GetGoalHours","guid",guid.ToString());
			}
			else
			{
				string sqlcmd = "select hours from MproTimeCards where deleted=0 and goal=@gui";
				using(SqlCommand cmd = new SqlCommand(sqlcmd,sqlcon))
				{
					if(trans != null)
					{
						cmd.Transaction = trans;
					}
					cmd.Parameters.AddWithValue("@gui",guid);
					cmd.CommandTimeout = 600;
					using(SqlDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							hrs += reader.GetDecimal(0);
						}
						reader.Close();
					}
				}
			}
			return hrs;
		}

		/// <summary>
		/// Returns `Guid.Empty` for the two system resources. In remote mode a row cached in
		/// `allUsers` answers without a service call. In direct mode a missing resource or a NULL
		/// group also yields `Guid.Empty`.
		/// </summary>
		public Guid GetResourceGroup(Guid guid)
		{
			Guid ret = Guid.Empty;
			if (guid == systemAllUser || guid == systemAllMeeting)
			{
				return ret;
			}
			object o;
			if(useMpro7Net)
			{
				o = allUsers[guid];
				if(o != null)
				{
					return (Guid) ((DataRow) o)["businessgroup"];
				}
				ret = (Guid)GetMpro7NetObject("GetResourceGroup","guid",guid.ToString());
			}
			else
			{
				string sqlcmd = "select businessgroup from MproResources where guid=@gui";
				using(SqlCommand cmd = new SqlCommand(sqlcmd,sqlcon))
				{
					cmd.Parameters.AddWithValue("@gui",guid);
					o = cmd.ExecuteScalar();
					if(o != null && o != DBNull.Value)
					{
						ret = (Guid)o;
					}
				}
			}
			return ret;
		}

		internal void SetActiveUsersGroup(Guid value)
		{
			if (useMpro7Net)
			{
				LogMpro7NetStart("SetActiveUsersGroup",value.ToString());
				mpro7Net.SetActiveUsersGroup(mpro7NetGuid,value);
				LogMpro7NetEnd();
			}
		}

		internal void SetLoginAccessType(MproUserAccessType value)
		{
			if (useMpro7Net)
			{
				CallMpro7NetMethod("SetLoginAccessType","value",value.ToString());
			}
		}

		/// <summary>
		/// In direct mode, takes the weighted average score of goals linked to `guid`. A row counts
		/// only if its xdata parses and has a `score` element. Weight defaults to 100. Example:
		/// scores 80 at weight 100 and 50 at weight 300 give (8000+15000)/400 = 57.5. With no
		/// counted rows the result is 0.
		/// </summary>
		public decimal RecalcScore(Guid guid)
		{
			decimal ret = 0;
			if(useMpro7Net)
			{
				ret = (decimal)GetMpro7NetObject("RecalcScore","guid",guid.ToString());
			}
			else
			{
				XmlDocument xd = null;
				XmlNode xn = null;
				string sqlcmd = "select score,xdata from MproGoals where strategiclink=@gui";
				DataSet ds = new DataSet();
				using(SqlDataAdapter sqladapt = new SqlDataAdapter(sqlcmd,sqlcon))
				{
					sqladapt.SelectCommand.Parameters.AddWithValue("@gui",guid);
					sqladapt.SelectCommand.CommandTimeout = 600;
					sqladapt.Fill(ds);
				}
				int totalweight = 0;
				decimal totalscore = 0;
				foreach(DataRow dr in ds.Tables[0].Rows)
				{
					xd = new XmlDocument();
					xn = null;
					try
					{
						xd.LoadXml((string)dr["xdata"]);
						xn = xd.DocumentElement.SelectSingleNode("score");
					}
					catch
					{
					}

					if(xn != null)
					{
						int cwgt = 100;
						if(xn.Attributes["weight"] != null)
						{
							cwgt = Convert.ToInt32(xn.Attributes["weight"].Value);
						}
						totalweight += cwgt;
						decimal ts = (decimal)dr["score"] * (decimal)cwgt;
						totalscore += ts;
					}
				}
				if(totalweight > 0)
				{
					ret = totalscore / (decimal)totalweight;
				}
			}
			return ret;
		}

		/// <summary>
		/// The trend cache maps goal GUID to indicator. A lookup of an absent key returns
		/// `NotFound`, and `ClearTrendCache` empties the whole map.
		/// </summary>
		public void SetTrendIndicator(Guid guid, MproGoal.MproTrendIndicator ti)
		{
			goalTrendIndicators[guid] = ti;
		}

		public MproGoal.MproTrendIndicator GetTrendIndicator(Guid guid)
		{
			object o = goalTrendIndicators[guid];
			if(o != null)
			{
				return (MproGoal.MproTrendIndicator)o;
			}
			else
			{
				return MproGoal.MproTrendIndicator.NotFound;
			}
		}

		public void ClearTrendCache()
		{
			goalTrendIndicators.Clear();
		}

		/// <summary>
		/// Compares the average of the first half of the result rows (count/2 rows) with the
		/// average of the rest. Each average is rounded to an int by `Convert.ToInt32`, which
		/// rounds halves to even. Example: 10,20,30,40,50 gives halfway 2, averages 15 and 40, so
		/// the trend is Up. Fewer than two rows leaves `Null`.
		/// </summary>
		internal MproTrend GetResultsTrend(Guid guid, int days)
		{
			MproTrend ret = MproTrend.Null;
			using (DataSet ds = GetResults(guid,days,0))
			{
				if (ds.Tables[0] != null)
				{
					if (ds.Tables[0].Rows.Count > 1)
					{
						int halfway = ds.Tables[0].Rows.Count / 2;
						decimal n1 = 0.0M;
						decimal n2 = 0.0M;
						int x=0;
						for (; x < halfway; x++)
						{
							n1 += (decimal)ds.Tables[0].Rows[x]["results"];
						}
						n1 = n1 / halfway;
						
						for (x = halfway; x < ds.Tables[0].Rows.Count; x++)
						{
							n2 += (decimal)ds.Tables[0].Rows[x]["results"];
						}
						n2 = n2 / (ds.Tables[0].Rows.Count - halfway);
							
						int in1 = Convert.ToInt32(n1);
						int in2 = Convert.ToInt32(n2);
							
						if(in1 == in2)
						{
							ret = MproTrend.Flat;
						}
						else if(in1 > in2)
						{
							ret = MproTrend.Down;
						}
						else
						{
							ret = MproTrend.Up;
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Reads the xdata of the first `telvonia` row and adds an `mprolink` element with version
		/// "0" if it is absent. It then increments the version and writes the whole document back;
		/// a first call therefore returns 1. The read and the write are separate statements with no
		/// transaction.
		/// </summary>
		public int IncrementMproLinkVersion()
		{
			int ver = 0;
			string sqlcmd = "select top 1 xdata from telvonia";
			XmlDocument xd = new XmlDocument();
			using (SqlCommand cmd = new SqlCommand(sqlcmd,sqlcon))
			{
				object o = cmd.ExecuteScalar();
				xd.LoadXml((string)o);
				XmlNode xn = xd.DocumentElement.SelectSingleNode("mprolink");
				if(xn == null)
				{
					xn = xd.CreateElement("mprolink");
					XmlAttribute xa = xd.CreateAttribute("version");
					xa.Value = "0";
					xn.Attributes.Append(xa);
					xd.DocumentElement.AppendChild(xn);
				}
				ver = Convert.ToInt32(((XmlElement)xn).Attributes["version"].Value) + 1;
				((XmlElement)xn).Attributes["version"].Value = ver.ToString();
				sqlcmd = "update telvonia set xdata=@xdata";
				cmd.Parameters.AddWithValue("@xdata",xd.OuterXml);
				cmd.CommandText = sqlcmd;
				cmd.CommandTimeout = 600;
				cmd.ExecuteNonQuery();
			}
			return ver;
		}

		/// <summary>
		/// Read-only counterpart; a missing element, row or attribute, or any parse error, yields
		/// 0.
		/// </summary>
		public int GetMproLinkVersion()
		{
			int ver = 0;
			try
			{
				string sqlcmd = "select top 1 xdata from telvonia";
				XmlDocument xd = new XmlDocument();
				using (SqlCommand cmd = new SqlCommand(sqlcmd,sqlcon))
				{
					object o = cmd.ExecuteScalar();
					xd.LoadXml((string)o);
					XmlNode xn = xd.DocumentElement.SelectSingleNode("mprolink");
					if(xn != null)
					{
						ver = Convert.ToInt32(((XmlElement)xn).Attributes["version"].Value);
					}
				}
			}
			catch
			{
			}
			return ver;
		}

		/// <summary>
		/// Empties both audit tables in one transaction, so neither is cleared alone.
		/// </summary>
		public void ClearMproLinkAudits()
		{
			string sqlcmd = "";
			using (SqlTransaction trans = sqlcon.BeginTransaction())
			{
				try
				{
					using (SqlCommand cmd = new SqlCommand(sqlcmd,sqlcon,trans))
					{
						sqlcmd = "delete mproaudit";
						cmd.CommandText = sqlcmd;
						cmd.CommandTimeout = 600;
						cmd.ExecuteNonQuery();

						sqlcmd = "delete mprosyncaudit";
						cmd.CommandText = sqlcmd;
						cmd.CommandTimeout = 600;
						cmd.ExecuteNonQuery();
					}
					trans.Commit();
				}
				catch (Exception e2)
				{
					try
					{
						trans.Rollback();
					}
					catch {}
					MproAppEx.ShowError(e2);
				}
			}
		}

		public void PurgeDeletedItems()
		{
			string sqlcmd = "";
			using (SqlTransaction trans = sqlcon.BeginTransaction())
			{
				try
				{
					using (SqlCommand cmd = new SqlCommand(sqlcmd,sqlcon,trans))
					{
						sqlcmd = "delete mprogoals where deleted=1";
						cmd.CommandText = sqlcmd;
						cmd.CommandTimeout = 600;
						cmd.ExecuteNonQuery();

						sqlcmd = "delete mproprogress where deleted=1";
						cmd.CommandText = sqlcmd;
						cmd.CommandTimeout = 600;
						cmd.ExecuteNonQuery();

						sqlcmd = "delete mprotodos where deleted=1";
						cmd.CommandText = sqlcmd;
						cmd.CommandTimeout = 600;
						cmd.ExecuteNonQuery();

						sqlcmd = "delete mproevents where deleted=1";
						cmd.CommandText = sqlcmd;
						cmd.CommandTimeout = 600;
						cmd.ExecuteNonQuery();
					}
					trans.Commit();
				}
				catch (Exception e2)
				{
					try
					{
						trans.Rollback();
					}
					catch {}
					MproAppEx.ShowError(e2);
				}
			}
		}

		public void ShrinkDatabase()
		{
			// Database id 0 means the current database. This runs outside any transaction and lets
			// exceptions propagate.
			string sqlcmd = "DBCC SHRINKDATABASE (0)";
			using (SqlCommand cmd = new SqlCommand(sqlcmd,sqlcon))
			{
				cmd.CommandTimeout = 600;
				cmd.ExecuteNonQuery();
			}
		}

		private void GetVisibilityClauses(StringBuilder sb, bool visible, bool hideDone, Guid leadPerson, Dictionary<string, object> param)
		{
			sb.Append("( deleted=0");
			if (visible)
			{
				if (IsSystemAllResource(MproAppEx.ActiveUser) && MproAppEx.ActiveGroup == systemAllGroup)
				{
					if (hideDone)
					{
						sb.Append(" and status<>@done and substatus<>@done");
						param.Add("@done",goalDoneGuid);
					}
				}
				else if (IsSystemAllResource(MproAppEx.ActiveUser))
				{
					DataSet ds = GetGroupUsers(MproAppEx.ActiveGroup, false);
					// When the group has no resource rows, this branch adds no visibility
					// restriction at all.
					if (ds.Tables["resource"] != null && ds.Tables["resource"].Rows.Count > 0)
					{
						sb.Append(" and (");
						if (MproAppEx.ActiveGroup != systemAllGroup)
						{
							if (hideDone)
							{
								sb.Append(string.Format("donevisibility like '%{0}%' or ",MproAppEx.ActiveGroup));
							}
							else
							{
								sb.Append(string.Format("visibility like '%{0}%' or ",MproAppEx.ActiveGroup));
							}
						}
						if (hideDone)
						{
							sb.Append(string.Format("donevisibility like '%{0}%' ",systemAllUser));
						}
						else
						{
							sb.Append(string.Format("visibility like '%{0}%' ",systemAllUser));
						}

						foreach (DataRow dr in ds.Tables["resource"].Rows)
						{
							sb.Append(" or ");
							if (hideDone)
							{
								sb.Append(string.Format("donevisibility like '%{0}%'",((Guid)dr["guid"])));
							}
							else
							{
								sb.Append(string.Format("visibility like '%{0}%'",((Guid)dr["guid"])));
							}
						}
						sb.Append(")");
					}
				}
				else
				{
					sb.Append(" and (");
					if (MproAppEx.ActiveUsersGroup != Guid.Empty)
					{
						if (hideDone)
						{
							sb.Append(string.Format("donevisibility like '%{0}%' or ",MproAppEx.ActiveUsersGroup));
						}
						else
						{
							sb.Append(string.Format("visibility like '%{0}%' or ",MproAppEx.ActiveUsersGroup));
						}
					}
					if (hideDone)
					{
						sb.Append(string.Format("donevisibility like '%{0}%' or ",systemAllUser));
						sb.Append(string.Format("donevisibility like '%{0}%'",MproAppEx.ActiveUser));
					}
					else
					{
						sb.Append(string.Format("visibility like '%{0}%' or ",systemAllUser));
						sb.Append(string.Format("visibility like '%{0}%'",MproAppEx.ActiveUser));
					}
					sb.Append(")");
				}
			}
			if (leadPerson != Guid.Empty)
			{
				// A non-empty lead person narrows any of the above with an AND on `leadwho`.
				sb.Append(string.Format(" and leadwho like '%{0}%'",leadPerson));
			}
			sb.Append(") ");
		}

	}
}
