using System;
using System.Web;
using System.Web.Services;
using System.Collections;
using System.Security.Cryptography;
using System.Data;
using System.Data.SqlClient;
#if ADDINMANAGED
using System.Windows.Forms;
#endif
using Chilkat;
using TelvoNia.Mpro7Net;

namespace TelvoNia
{
	public partial class TelvoNia
	{
		public DataSet GetUserTodos(Guid user, bool hideDone, MproDisplayRange range)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
                ds = GetMpro7NetDataSet("GetUserTodos", "user", user.ToString(), "hideDone", hideDone.ToString(), "range", range.ToString());
			}
			else
			{
                ds = new DataSet();
                string cmd = "";
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try {
                    cmd = "select * from MproTodos where deleted=0 ";
                    if (hideDone)
                    {
                        cmd += " and status<>@done";
                        da.SelectCommand.Parameters.AddWithValue("@done", todoDoneGuid);
                    }
                    if (range != MproDisplayRange.All)
                    {
                        cmd += " and due>@drange";
                        DateTime dt = DateTime.UtcNow;
                        switch (range)
                        {
                            case MproDisplayRange.Last30Days:
                                dt = dt.AddDays(-30.0);
                                break;
                            case MproDisplayRange.Last60Days:
                                dt = dt.AddDays(-60.0);
                                break;
                            case MproDisplayRange.Last90Days:
                                dt = dt.AddDays(-90.0);
                                break;
                        }
                        da.SelectCommand.Parameters.AddWithValue("@drange", dt);
                    }

                    cmd += GetWhoClause(user);

                    da.SelectCommand.CommandText = cmd;

			        da.SelectCommand.CommandTimeout=600;
                    da.Fill(ds, "todo");
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
			}

			return ds;
		}

		public DataSet GetUserTodosByDateRange(Guid user, DateTime start, DateTime end)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
                ds = GetMpro7NetDataSet("GetUserTodosByDateRange", "user", user.ToString(), "start", start.ToString("yyyyMMddHHmmss"), "end", end.ToString("yyyyMMddHHmmss"));
			}
			else
			{
                ds = new DataSet();
                string cmd = "";
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    cmd = "select * from MproTodos where deleted=0 and due>=@start and due<=@end";
                    cmd += GetWhoClause(user);

                    da.SelectCommand.CommandText = cmd;
                    da.SelectCommand.Parameters.AddWithValue("@start", MproAppEx_.ToUniversalTime(start));
                    da.SelectCommand.Parameters.AddWithValue("@end", MproAppEx_.ToUniversalTime(end));

                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "todo");
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
			}

			return ds;
		}

		public DataSet GetRelatedTodos(Guid goal, bool hideDone)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
                ds = GetMpro7NetDataSet("GetRelatedTodos", "goal", goal.ToString(), "hideDone", hideDone.ToString());
			}
			else
			{
			    string cmd = "select * from MproTodos where deleted=0 and goal=@gui";
			    if (hideDone)
			    {
				    cmd += " and status<>@done";
			    }
			    cmd += " order by due desc";

                ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    if (hideDone)
                    {
                        da.SelectCommand.Parameters.AddWithValue("@done", todoDoneGuid);
                    }

                    da.SelectCommand.Parameters.AddWithValue("@gui", goal);
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "todo");
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
			}

			return ds;
		}

		public DataSet GetTodos(int top)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
                ds = GetMpro7NetDataSet("GetTodosTop", "top", top.ToString());
			}
			else
			{
			    string cmd = "select top " + top + " * from MproTodos where deleted=0";
                ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "todo");
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
 			}
			return ds;
		}

		public void SetGoal(Guid guid, MproDataType dataType,Guid oldGoal, Guid newGoal)
		{
			if (useMpro7Net)
			{
                CallMpro7NetMethod("SetGoal", "guid", guid.ToString(), "dataType", dataType.ToString(), "oldGoal", oldGoal.ToString(), "newGoal", newGoal.ToString());
                loadedItems[guid] = null;
            }
            else
			{
                if (newGoal != Guid.Empty)
                {
                    string cmd = "select guid from MproGoals where guid=@gui";
                    using (SqlCommand lcom = new SqlCommand(cmd, sqlcon))
                    {
                        lcom.CommandTimeout = 600;
                        lcom.Parameters.AddWithValue("@gui", newGoal);
                        if (lcom.ExecuteScalar() == null)
                        {
                            return;
                        }
                    }
				}

                string tableName = GetTableName(dataType);
                string trendField = "";

                switch (dataType)
                {
                    case MproDataType.Todo:
                        trendField = "todos";
                        break;
                    case MproDataType.Event:
                        trendField = "events";
                        break;
                    case MproDataType.Progress:
                        trendField = "progs";
                        break;
                    case MproDataType.Alert:
                        trendField = "alerts";
                        break;
                }

                SqlTransaction sqltrans = sqlcon.BeginTransaction();
                try
                {

                    if (oldGoal != Guid.Empty)
                    {
                        string cmd2 = "update MproGoals set " + trendField + "=" + trendField + "-1,timestamp=@ticks where guid=@gui";
                        using (SqlCommand lcom2 = new SqlCommand(cmd2, sqlcon, sqltrans))
                        {
                            lcom2.Parameters.AddWithValue("@gui", oldGoal);
                            lcom2.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                            lcom2.ExecuteNonQuery();
                        }
                    }
                    if (newGoal != Guid.Empty)
                    {
						string cmd2 = "update MproGoals set " + trendField + "=" + trendField + "+1,timestamp=@ticks where guid=@gui";
						using (SqlCommand lcom2 = new SqlCommand(cmd2, sqlcon, sqltrans))
						{
							lcom2.Parameters.AddWithValue("@gui", newGoal);
							lcom2.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
							lcom2.ExecuteNonQuery();
						}
                    }

					string cmd = "update " + tableName + " set goal=@g,timestamp=@ticks where guid=@gui";

					using (SqlCommand lcom = new SqlCommand(cmd, sqlcon, sqltrans))
					{
						lcom.Parameters.AddWithValue("@g", newGoal);
						lcom.Parameters.AddWithValue("@ticks",DateTime.UtcNow.Ticks);
						lcom.Parameters.AddWithValue("@gui", guid);
						lcom.ExecuteNonQuery();
					}

                    if (MproAppEx.EnableAudit)
                    {
                        MproAudit ma = new MproAudit(dataType, guid, "goal", MproAuditEntryType.Update, newGoal.ToString(), sqltrans, this);
                    }
                    sqltrans.Commit();
                }
                catch (Exception ex)
                {
                    try { sqltrans.Rollback(); }
                    catch { }
                    MproAppEx.ShowError(ex);
                }
                finally
                {
                    if (sqltrans != null) sqltrans.Dispose();
                }
                if (MproAppEx.EnableDatabaseEvents)
                {
                    onItemUpdated(this, new MproItemEventArgs(dataType, guid, MproAuditEntryType.Update));
                    if (oldGoal != Guid.Empty)
                    {
                        onItemUpdated(this, new MproItemEventArgs(MproDataType.Goal, oldGoal, MproAuditEntryType.Update));
                    }
                    if (newGoal != Guid.Empty)
                    {
                        onItemUpdated(this, new MproItemEventArgs(MproDataType.Goal, newGoal, MproAuditEntryType.Update));
                    }
                }
            }
		}

		public DataSet GetUserFeedback(Guid user)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
                ds = GetMpro7NetDataSet("GetUserFeedback", "user", user.ToString()); 
			}
			else
			{
			    string cmd = "select * from MproFeedbacks where deleted=0 ";
                cmd = cmd + " and who like '%" + user.ToString() + "%'";

                ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
			}
			return ds;
		}

		public DataSet GetFeedback(int top)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("GetFeedbackTop", "top", top.ToString());
			}
			else
			{
			    string cmd = "select top " + top + " * from MproFeedbacks where deleted=0";
                ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
 			}
			return ds;
		}

		public DataSet GetUserRecognition(Guid user)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("GetUserRecognition", "user", user.ToString());
			}
			else
			{
				string cmd = "select * from MproRecognitions where deleted=0 ";
				cmd = cmd + " and who like '%" + user.ToString() + "%'";

                ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
			}
			return ds;
		}

		public DataSet GetRecognition(int top)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("GetRecognitionTop", "top", top.ToString());
			}
			else
			{
				string cmd = "select top " + top + " * from MproRecognitions where deleted=0";
                ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
			}
			return ds;
		}

		public DataSet GetEvents(int top)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("GetEventsTop", "top", top.ToString());
			}
			else
			{
				string cmd = "select top " + top + " * from MproEvents where deleted=0";
                ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "event");
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
			}
			return ds;
		}

		public DataSet GetRelatedEvents(Guid goal, bool hideDone)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("GetRelatedEvents", "goal", goal.ToString(), "hideDone", hideDone.ToString());
			}
			else
			{
                string cmd = "select * from MproEvents where deleted=0 and goal=@gui";
				if (hideDone)
				{
					cmd += " and status<>@done";
				}
                cmd += " order by start desc";

                ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    if (hideDone)
                    {
                        da.SelectCommand.Parameters.AddWithValue("@done", todoDoneGuid);
                    }

                    da.SelectCommand.Parameters.AddWithValue("@gui", goal);

                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "event");
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
			}
			return ds;
		}

		public DataSet GetUserEvents(Guid user, bool hideDone, MproDisplayRange range)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
                ds = GetMpro7NetDataSet("GetUserEvents", "user", user.ToString(), "hideDone", hideDone.ToString(), "range", range.ToString());
			}
			else
			{
                ds = new DataSet();
                string cmd = "";
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try {
                    cmd = "select * from MproEvents where deleted=0";
                    if (hideDone)
                    {
                        cmd += " and status<>@done";
                        da.SelectCommand.Parameters.AddWithValue("@done", todoDoneGuid);
                    }
                    if (range != MproDisplayRange.All)
                    {
                        cmd += " and start>@drange";
                        DateTime dt = DateTime.UtcNow;
                        switch (range)
                        {
                            case MproDisplayRange.Last30Days:
                                dt = dt.AddDays(-30.0);
                                break;
                            case MproDisplayRange.Last60Days:
                                dt = dt.AddDays(-60.0);
                                break;
                            case MproDisplayRange.Last90Days:
                                dt = dt.AddDays(-90.0);
                                break;

                        }
                        da.SelectCommand.Parameters.AddWithValue("@drange", dt);
                    }
                    cmd += GetWhoClause(user);

                    da.SelectCommand.CommandText = cmd;

                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "event");
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
            }
            return ds;
		}

		public DataSet GetUserEventsByDateRange(Guid user, DateTime start, DateTime end)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("GetUserEventsByDateRange", "user", user.ToString(), "start", start.ToString("yyyyMMddHHmmss"),  "end", end.ToString("yyyyMMddHHmmss"));
			}
			else
			{
                ds = new DataSet();
                string cmd = "";
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    cmd = "select * from MproEvents where deleted=0 and start>=@start and start<=@end";
                    cmd += GetWhoClause(user);
                    da.SelectCommand.CommandText = cmd;
                    da.SelectCommand.Parameters.AddWithValue("@start", MproAppEx_.ToUniversalTime(start));
                    da.SelectCommand.Parameters.AddWithValue("@end", MproAppEx_.ToUniversalTime(end));
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "event");
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
            }
            return ds;
		}

		public DataSet GetOutlookEventOccurrences()
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("GetOutlookEventOccurrences");
			}
			else
			{
                ds = new DataSet();
				string cmd = "select guid,xsync,title,start from MproEvents where deleted=0 and occurrence=1";
                using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
                }
			}
	        return ds;
		}

		private string GetWhoClause(Guid user)
		{
			string cmd = "";
			if (user == systemAllUser)
			{
				if (!(MproAppEx.ActiveGroup == systemAllGroup && (MproAppEx.LoginAccessType == MproUserAccessType.None || MproAppEx.LoginAccessType == MproUserAccessType.EnterpriseManager)))
				{
					cmd += " and (";
					if (MproAppEx.ActiveGroup != systemAllGroup)
					{
						cmd = cmd + "who like '%" + MproAppEx.ActiveGroup.ToString() + "%' or ";
					}
					cmd = cmd + "who like '%" + systemAllUser.ToString() + "%' ";

					DataSet ds = GetGroupUsers(MproAppEx.ActiveGroup,false);
					if (ds.Tables["resource"] != null && ds.Tables["resource"].Rows.Count > 0)
					{
						foreach (DataRow dr in ds.Tables["resource"].Rows)
						{
							cmd = cmd + " or who like '%" + ((Guid)dr["guid"]).ToString() + "%'";
						}
					}
					cmd += ")";
				}
			}
			else
			{
				cmd += " and (";
				if (MproAppEx.ActiveUsersGroup != Guid.Empty)
				{
					cmd = cmd + "who like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
				}
				cmd = cmd + "who like '%" + systemAllUser.ToString() + "%' ";
				cmd = cmd + " or who like '%" + user.ToString() + "%'";
				cmd += ")";
			}
			return cmd;
		}

		public DataSet GetProgress(int top)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("GetProgressTop", "top", top.ToString());
			}
			else
			{
				string cmd = "select top " + top + " * from MproProgress where deleted=0";
                ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "progress");
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
			}
			return ds;
		}

		public void UpdateProgress(MproProgress prog)
		{
			ArrayList al = prog.Changed;
			if (al.Count == 0)
			{
				return;
			}

            if (useMpro7Net)
			{
                LogMpro7NetStart("UpdateProgress", prog.Id.ToString());
                ArrayList dataVals = new ArrayList();
                foreach (FieldInfo field in prog.Changed)
                {
                    dataVals.Add(prog.Dr[field.FieldName]);
                }

                mpro7Net.UpdateProgress(mpro7NetGuid, SerializeArrayList(dataVals), SerializeArrayList(prog.Changed), prog.Id);
                loadedItems[prog.Id] = null;
                LogMpro7NetEnd();
            }
            else
			{
                string cmd = "";

                SqlTransaction sqltrans = sqlcon.BeginTransaction();
                try
                {
                    SqlCommand lcom = new SqlCommand("",sqlcon,sqltrans);
                    try {
                        if (prog.WasChanged("goal"))
                        {
                            goalTrendIndicators[prog.OldGoal] = null;
                            cmd = "update MproGoals set progs=progs-1,timestamp=@ticks where guid=@gui and progs>0";
                            lcom.CommandText = cmd;
                            lcom.Parameters.AddWithValue("@gui", prog.OldGoal);
                            lcom.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                            lcom.ExecuteNonQuery();
                        }

						cmd = "update MproProgress set timestamp=@ticks,";	

						lcom.Parameters.Clear();
						lcom.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                        int cnt = 0;
                        foreach (FieldInfo field in al)
						{
                            if (cnt > 0) cmd += ",";
                            string lfield = "@d" + cnt;
                            cmd = cmd + field.FieldName + "=" + lfield;
							lcom.Parameters.AddWithValue(lfield, prog.Dr[field.FieldName]);	
                            cnt++;
						}
						cmd += " where guid=@gui";
						lcom.Parameters.AddWithValue("@gui", prog.Id);

						lcom.CommandText = cmd;
						lcom.Transaction = sqltrans;
						lcom.ExecuteNonQuery();

						if (MproAppEx.EnableAudit)
						{
							foreach (FieldInfo field in al)
							{
								MproAudit ma = new MproAudit(MproDataType.Progress, prog.Id, MproAppEx.LoginUser, field.FieldName, MproAuditEntryType.Update,DataToString(field,prog.Dr),sqltrans,this);
							}
						}

                        if (prog.WasChanged("goal"))
                        {
                            cmd = "select count(guid) from MproProgress where deleted=0 and goal=@gui";
                            lcom.CommandText = cmd;
                            lcom.Parameters.Clear();
                            lcom.Parameters.AddWithValue("@gui", prog.Goal);
                            int count = (int)lcom.ExecuteScalar();

                            cmd = "update MproGoals set progs=@progs,timestamp=@ticks where guid=@gui";
                            lcom.CommandText = cmd;
                            lcom.Parameters.Clear();
                            lcom.Parameters.AddWithValue("@progs", count);
                            lcom.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                            lcom.Parameters.AddWithValue("@gui", prog.Goal);
                            lcom.ExecuteNonQuery();
                        }
                    }
                    finally
                    {
                        if (lcom != null) lcom.Dispose();
                    }

                    sqltrans.Commit();
                }
                catch (Exception ex)
                {
                    try { sqltrans.Rollback(); }
                    catch { }
                    MproAppEx.ShowError(ex);
                    return;
                }
                if (prog.Goal != Guid.Empty && MproAppEx.EnableRollup)
                {
                    goalTrendIndicators[prog.Goal] = null;
                    Guid gui = GetMostRecentProgressUpdate(prog.Goal);
                    if (gui != Guid.Empty)
                    {
                        MproGoal goal = new MproGoal(MproAppEx);
                        try
                        {
                            goal.Load(prog.Goal);
                            if (prog.Id == gui)
                            {
                                if (prog.WasChanged("status"))
                                {
                                    if (prog.Status != goal.Status)
                                    {
                                        goal.Status = prog.Status;
                                        if (goal.Subs > 0 && !goal.StatusManual)
                                        {
                                            goal.StatusManual = true;
                                        }
                                    }
                                }
                                if (prog.WasChanged("risk"))
                                {
                                    if (prog.Risk != goal.Risk)
                                    {
                                        goal.Risk = prog.Risk;
                                        if (goal.Subs > 0 && !goal.RiskManual)
                                        {
                                            goal.RiskManual = true;
                                        }
                                    }
                                }
                                if (prog.WasChanged("due"))
                                {
                                    if (prog.Due != goal.Due)
                                    {
                                        goal.Due = prog.Due;
                                        if (goal.Subs > 0 && !goal.DueManual)
                                        {
                                            goal.DueManual = true;
                                        }
                                    }
                                }
                                if (prog.WasChanged("usernum5"))
                                {
                                    if (prog.PercentComplete != goal.PercentComplete)
                                    {
                                        goal.PercentComplete = prog.PercentComplete;
                                        if (goal.Subs > 0 && !goal.PercentCompleteManual)
                                        {
                                            goal.PercentCompleteManual = true;
                                        }
                                    }
                                }
                                if (prog.WasChanged("measurementbasis"))
                                {
                                    if (prog.MeasurementBasis != goal.MeasurementBasis)
                                    {
                                        goal.MeasurementBasis = prog.MeasurementBasis;
                                    }
                                }
                                if (prog.Results != goal.Results)
                                {
                                    goal.Results = prog.Results;
                                }
                                if (MproAppEx.AnalysisExists)
                                {
                                    if (prog.UserResults1 != goal.UserResults1)
                                    {
                                        goal.UserResults1 = prog.UserResults1;
                                    }
                                    if (prog.UserResults2 != goal.UserResults2)
                                    {
                                        goal.UserResults2 = prog.UserResults2;
                                    }
                                    if (prog.UserResults3 != goal.UserResults3)
                                    {
                                        goal.UserResults3 = prog.UserResults3;
                                    }
                                    if (prog.UserResults4 != goal.UserResults4)
                                    {
                                        goal.UserResults4 = prog.UserResults4;
                                    }
                                    if (prog.UserResults5 != goal.UserResults5)
                                    {
                                        goal.UserResults5 = prog.UserResults5;
                                    }
                                    if (prog.UserResults6 != goal.UserResults6)
                                    {
                                        goal.UserResults6 = prog.UserResults6;
                                    }
                                    if (prog.UserResults7 != goal.UserResults7)
                                    {
                                        goal.UserResults7 = prog.UserResults7;
                                    }
                                    if (prog.UserResults8 != goal.UserResults8)
                                    {
                                        goal.UserResults8 = prog.UserResults8;
                                    }
                                    if (prog.UserResults9 != goal.UserResults9)
                                    {
                                        goal.UserResults9 = prog.UserResults9;
                                    }
                                    if (prog.UserResults10 != goal.UserResults10)
                                    {
                                        goal.UserResults10 = prog.UserResults10;
                                    }
                                }
                            }
                            if (gui != prog.Id)
                            {
                                cmd = "select usernum4 from MproProgress where guid=@gui";
                                decimal results = 0;
                                SqlCommand lcom = new SqlCommand(cmd, sqlcon);
                                try {
                                    lcom.Parameters.Clear();
                                    lcom.Parameters.AddWithValue("@gui", gui);
                                    try
                                    {
                                        results = (decimal)lcom.ExecuteScalar();
                                    }
                                    catch (Exception ex2)
                                    {
                                        throw ex2;
                                    }
                                }
                                finally
                                {
                                    if (lcom != null) lcom.Dispose();
                                }

                                if (goal.Results != results)
                                {
                                    goal.Results = results;
                                }
                                if (MproAppEx.AnalysisExists)
                                {
                                    cmd = "select userresults1,userresults2,userresults3,userresults4,userresults5,userresults6,userresults7,userresults8,userresults9,userresults10 from MproProgress where guid=@gui";
                                    DataSet tds = new DataSet();
                                    try {
                                        SqlDataAdapter tda = new SqlDataAdapter(cmd, sqlcon);
                                        try {
                                            tda.SelectCommand.CommandTimeout = 600;
                                            tda.SelectCommand.Parameters.AddWithValue("@gui", gui);
                                            try
                                            {
                                                tda.Fill(tds);
                                            }
                                            catch (Exception ex3)
                                            {
                                                throw ex3;
                                            }
                                        }
                                        finally
                                        {
                                            if (tda != null) tda.Dispose();
                                        }

                                        if (tds.Tables.Count > 0)
                                        {
                                            if (tds.Tables[0].Rows.Count == 1)
                                            {
                                                DataRow dr = tds.Tables[0].Rows[0];
                                                if (goal.UserResults1 != (decimal)dr["userresults1"])
                                                {
                                                    goal.UserResults1 = (decimal)dr["userresults1"];
                                                }
                                                if (goal.UserResults2 != (decimal)dr["userresults2"])
                                                {
                                                    goal.UserResults2 = (decimal)dr["userresults2"];
                                                }
                                                if (goal.UserResults3 != (decimal)dr["userresults3"])
                                                {
                                                    goal.UserResults3 = (decimal)dr["userresults3"];
                                                }
                                                if (goal.UserResults4 != (decimal)dr["userresults4"])
                                                {
                                                    goal.UserResults4 = (decimal)dr["userresults4"];
                                                }
                                                if (goal.UserResults5 != (decimal)dr["userresults5"])
                                                {
                                                    goal.UserResults5 = (decimal)dr["userresults5"];
                                                }
                                                if (goal.UserResults6 != (decimal)dr["userresults6"])
                                                {
                                                    goal.UserResults6 = (decimal)dr["userresults6"];
                                                }
                                                if (goal.UserResults7 != (decimal)dr["userresults7"])
                                                {
                                                    goal.UserResults7 = (decimal)dr["userresults7"];
                                                }
                                                if (goal.UserResults8 != (decimal)dr["userresults8"])
                                                {
                                                    goal.UserResults8 = (decimal)dr["userresults8"];
                                                }
                                                if (goal.UserResults9 != (decimal)dr["userresults9"])
                                                {
                                                    goal.UserResults9 = (decimal)dr["userresults9"];
                                                }
                                                if (goal.UserResults10 != (decimal)dr["userresults10"])
                                                {
                                                    goal.UserResults10 = (decimal)dr["userresults10"];
                                                }
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        if (tds != null) tds.Dispose();
                                    }
                                }
                            }
                            goal.Update();
                        }
                        catch (Exception ex)
                        {
                            MproAppEx.ShowError(ex);
                        }
                    }
                }
                if (MproAppEx.EnableDatabaseEvents)
                {
                    onItemUpdated(this, new MproItemEventArgs(MproDataType.Progress, prog.Id, MproAuditEntryType.Update));
                }
            }
		}

		public DataSet GetRelatedProgress(Guid goal)
		{
			DataSet ds = null;
			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("GetRelatedProgress", "goal", goal.ToString());
			}
			else
			{
                string cmd = "select * from MproProgress where deleted=0 and goal=@gui";
                ds = new DataSet();
                cmd += " order by date desc";

                SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon);
                try
                {
                    da.SelectCommand.Parameters.AddWithValue("@gui", goal);
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds, "progress");
                }
                finally
                {
                    if (da != null) da.Dispose();
                }
			}
			return ds;
		}
    }
}
