/*
 * Keeps an audit log, converts stored text columns to RTF, and loads and applies filters, using
 * the SQL Server connection in sqlcon. Most public methods first test useMpro7Net (or
 * UseMpro7Net). When it is set they pass the request to the mpro7Net remote calls; otherwise they
 * run SQL directly on sqlcon. Writes run inside a transaction that is rolled back on error, and
 * the error is shown through MproAppEx.ShowError rather than rethrown. DistinctAuditSince relies
 * on IsItemAssignedTo to drop records not assigned to a user, and LoadFilters rebuilds the shared
 * filters list that GetFiltersByDataType and GetFilter read.
 */
#region Using directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Management;
#endregion


namespace TelvoNia
{
	public partial class TelvoNia
	{
		/// <summary>
		/// Rewrites each row of mprogoals, mprotodos, mproevents, mproprogress and mproresources.
		/// Each listed text column is replaced by the RTF markup the RichTextBox produces after
		/// SetRtbTxt loads the current value. Each table is first read whole, then updated one row
		/// at a time, each row in its own transaction, so a failing row is rolled back and reported
		/// while the other rows still commit. This method always uses sqlcon directly and never
		/// takes the remote path.
		/// </summary>
		public void ConvertToRTF()
		{
			// One RichTextBox serves as the converter for every column, so rtb.Rtf must be read
			// straight after each SetRtbTxt call, before the next column is loaded into the box.
			using (RichTextBox rtb = new RichTextBox())
			{
				DataSet ds = new DataSet();
				// Only the key and the columns to convert are selected; guid is used in the where
				// clause of the matching update.
				string cmd = "select guid,requirements,issues,summarycomment,userlongtext2,commontext1,usertext1,usertext2 from mprogoals";
				using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
				{
					// The 600-second timeout used throughout this file allows full-table reads and
					// long updates.
					da.SelectCommand.CommandTimeout = 600;
					// Fill reads all rows and closes its reader before the update loop starts, so
					// no open reader is left on sqlcon while the per-row commands run.
					da.Fill(ds);
				}
				cmd = @"update mprogoals set requirements=@r,issues=@i,summarycomment=@sc, userlongtext2=@ult2,commontext1=@ct1,usertext1=@ut1,usertext2=@ut2 where guid=@gui";
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					// One transaction per row: a failure affects only that row's update.
					using (SqlTransaction trans = sqlcon.BeginTransaction())
					{
						try
						{
							using (SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon, trans))
							{
								sqlcmd.CommandTimeout = 600;
								SetRtbTxt(rtb, dr["requirements"]);
								// AddWithValue infers a string parameter from the RTF text, and
								// the parameter is bound by name to the matching placeholder in
								// cmd.
								sqlcmd.Parameters.AddWithValue("@r", rtb.Rtf);

								SetRtbTxt(rtb, dr["issues"]);
								sqlcmd.Parameters.AddWithValue("@i", rtb.Rtf);

								SetRtbTxt(rtb, dr["summarycomment"]);
								sqlcmd.Parameters.AddWithValue("@sc", rtb.Rtf);

								SetRtbTxt(rtb, dr["userlongtext2"]);
								sqlcmd.Parameters.AddWithValue("@ult2", rtb.Rtf);

								SetRtbTxt(rtb, dr["commontext1"]);
								sqlcmd.Parameters.AddWithValue("@ct1", rtb.Rtf);

								SetRtbTxt(rtb, dr["usertext1"]);
								sqlcmd.Parameters.AddWithValue("@ut1", rtb.Rtf);

								SetRtbTxt(rtb, dr["usertext2"]);
								sqlcmd.Parameters.AddWithValue("@ut2", rtb.Rtf);

								// The cast expects a non-null uniqueidentifier. A DBNull throws
								// InvalidCastException, which the catch below handles by rolling
								// back only this row.
								sqlcmd.Parameters.AddWithValue("@gui", (Guid)dr["guid"]);

								sqlcmd.ExecuteNonQuery();
							}
							trans.Commit();
						}
						catch (Exception ex)
						{
							// The rollback can itself throw, for example after the connection
							// breaks, so its exception is dropped and the original one is
							// reported.
							try { trans.Rollback(); }
							catch { }
							MproAppEx.ShowError(ex);
						}
					}
				}
				// A fresh DataSet is created so that Tables[0] is the result of this table's
				// select and not the previous one.
				ds = new DataSet();
				cmd = "select guid,description,editors,commontext1 from mprotodos";
				using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
				{
					da.SelectCommand.CommandTimeout = 600;
					da.Fill(ds);
				}
				// Here @i binds the editors column; the names only have to match within this
				// command.
				cmd = @"update mprotodos set description=@d,editors=@i,commontext1=@ct1 where guid=@gui";
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					using (SqlTransaction trans = sqlcon.BeginTransaction())
					{
						try
						{
							using (SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon, trans))
							{
								sqlcmd.CommandTimeout = 600;
								SetRtbTxt(rtb, dr["description"]);
								sqlcmd.Parameters.AddWithValue("@d", rtb.Rtf);

								SetRtbTxt(rtb, dr["editors"]);
								sqlcmd.Parameters.AddWithValue("@i", rtb.Rtf);

								SetRtbTxt(rtb, dr["commontext1"]);
								sqlcmd.Parameters.AddWithValue("@ct1", rtb.Rtf);

								sqlcmd.Parameters.AddWithValue("@gui", (Guid)dr["guid"]);

								sqlcmd.ExecuteNonQuery();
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
				ds = new DataSet();
				// Same read-then-update-per-row pattern, for mproevents.
				cmd = "select guid,description,commontext1,usertext1,usertext2 from mproevents";
				using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
				{
					da.SelectCommand.CommandTimeout = 600;
					da.Fill(ds);
				}
				cmd = @"update mproevents set description=@d,commontext1=@ct1,usertext1=@ut1,usertext2=@ut2 where guid=@gui";
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					using (SqlTransaction trans = sqlcon.BeginTransaction())
					{
						try
						{
							using (SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon, trans))
							{
								sqlcmd.CommandTimeout = 600;
								SetRtbTxt(rtb, dr["description"]);
								sqlcmd.Parameters.AddWithValue("@d", rtb.Rtf);

								SetRtbTxt(rtb, dr["commontext1"]);
								sqlcmd.Parameters.AddWithValue("@ct1", rtb.Rtf);

								SetRtbTxt(rtb, dr["usertext1"]);
								sqlcmd.Parameters.AddWithValue("@ut1", rtb.Rtf);

								SetRtbTxt(rtb, dr["usertext2"]);
								sqlcmd.Parameters.AddWithValue("@ut2", rtb.Rtf);

								sqlcmd.Parameters.AddWithValue("@gui", (Guid)dr["guid"]);

								sqlcmd.ExecuteNonQuery();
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
				ds = new DataSet();
				// Same pattern for mproprogress, with five columns.
				cmd = "select guid,comment,topics,usertext1,usertext2,usertext3 from mproprogress";
				using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
				{
					da.SelectCommand.CommandTimeout = 600;
					da.Fill(ds);
				}
				cmd = @"update mproprogress set comment=@c,topics=@t,usertext1=@ut1,usertext2=@ut2,usertext3=@ut3 where guid=@gui";
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					using (SqlTransaction trans = sqlcon.BeginTransaction())
					{
						try
						{
							using (SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon, trans))
							{
								sqlcmd.CommandTimeout = 600;
								SetRtbTxt(rtb, dr["comment"]);
								sqlcmd.Parameters.AddWithValue("@c", rtb.Rtf);

								SetRtbTxt(rtb, dr["topics"]);
								sqlcmd.Parameters.AddWithValue("@t", rtb.Rtf);

								SetRtbTxt(rtb, dr["usertext1"]);
								sqlcmd.Parameters.AddWithValue("@ut1", rtb.Rtf);

								SetRtbTxt(rtb, dr["usertext2"]);
								sqlcmd.Parameters.AddWithValue("@ut2", rtb.Rtf);

								SetRtbTxt(rtb, dr["usertext3"]);
								sqlcmd.Parameters.AddWithValue("@ut3", rtb.Rtf);

								sqlcmd.Parameters.AddWithValue("@gui", (Guid)dr["guid"]);

								sqlcmd.ExecuteNonQuery();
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
				ds = new DataSet();
				// Same pattern for mproresources; the select list, the update's set list and the
				// parameters below must all name the same sixteen columns.
				cmd = "select guid,teamusertext1,teamusertext2,teamusertext3,teamuserlongtext1,teamuserlongtext2,jobdescription,jobprevious,jobusertext1,jobusertext2,jobusertext3,jobuserlongtext1,otherinformation,persusertext1,persusertext2,persusertext3,persuserlongtext1 from mproresources";
				using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
				{
					da.SelectCommand.CommandTimeout = 600;
					da.Fill(ds);
				}
				cmd = @"update mproresources set teamusertext1=@tut1,teamusertext2=@tut2,teamusertext3=@tut3,teamuserlongtext1=@tult1,teamuserlongtext2=@tult2,jobdescription=@jd,jobprevious=@jp,jobusertext1=@jut1,jobusertext2=@jut2,jobusertext3=@jut3,jobuserlongtext1=@jult1,otherinformation=@oi,persusertext1=@put1,persusertext2=@put2,persusertext3=@put3,persuserlongtext1=@pult1 where guid=@gui";
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					using (SqlTransaction trans = sqlcon.BeginTransaction())
					{
						try
						{
							using (SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon, trans))
							{
								sqlcmd.CommandTimeout = 600;
								SetRtbTxt(rtb, dr["teamusertext1"]);
								sqlcmd.Parameters.AddWithValue("@tut1", rtb.Rtf);

								SetRtbTxt(rtb, dr["teamusertext2"]);
								sqlcmd.Parameters.AddWithValue("@tut2", rtb.Rtf);

								SetRtbTxt(rtb, dr["teamusertext3"]);
								sqlcmd.Parameters.AddWithValue("@tut3", rtb.Rtf);

								SetRtbTxt(rtb, dr["teamuserlongtext1"]);
								sqlcmd.Parameters.AddWithValue("@tult1", rtb.Rtf);

								SetRtbTxt(rtb, dr["teamuserlongtext2"]);
								sqlcmd.Parameters.AddWithValue("@tult2", rtb.Rtf);

								SetRtbTxt(rtb, dr["jobdescription"]);
								sqlcmd.Parameters.AddWithValue("@jd", rtb.Rtf);

								SetRtbTxt(rtb, dr["jobprevious"]);
								sqlcmd.Parameters.AddWithValue("@jp", rtb.Rtf);

								SetRtbTxt(rtb, dr["jobusertext1"]);
								sqlcmd.Parameters.AddWithValue("@jut1", rtb.Rtf);

								SetRtbTxt(rtb, dr["jobusertext2"]);
								sqlcmd.Parameters.AddWithValue("@jut2", rtb.Rtf);

								SetRtbTxt(rtb, dr["jobusertext3"]);
								sqlcmd.Parameters.AddWithValue("@jut3", rtb.Rtf);

								SetRtbTxt(rtb, dr["jobuserlongtext1"]);
								sqlcmd.Parameters.AddWithValue("@jult1", rtb.Rtf);

								SetRtbTxt(rtb, dr["otherinformation"]);
								sqlcmd.Parameters.AddWithValue("@oi", rtb.Rtf);

								SetRtbTxt(rtb, dr["persusertext1"]);
								sqlcmd.Parameters.AddWithValue("@put1", rtb.Rtf);

								SetRtbTxt(rtb, dr["persusertext2"]);
								sqlcmd.Parameters.AddWithValue("@put2", rtb.Rtf);

								SetRtbTxt(rtb, dr["persusertext3"]);
								sqlcmd.Parameters.AddWithValue("@put3", rtb.Rtf);

								SetRtbTxt(rtb, dr["persuserlongtext1"]);
								sqlcmd.Parameters.AddWithValue("@pult1", rtb.Rtf);

								sqlcmd.Parameters.AddWithValue("@gui", (Guid)dr["guid"]);

								sqlcmd.ExecuteNonQuery();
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
			}
		}

		/// <summary>
		/// Records one Update audit entry for each field in fields, using the item's current row
		/// values. On the remote path it sends the serialized field list, a parallel list of the
		/// current values, the item id and the data type. On the local path it builds one MproAudit
		/// per field, passing a single transaction that is committed after the loop.
		/// </summary>
		public void AuditList(ArrayList fields, MproItem item)
		{
			if (useMpro7Net)
			{
				ArrayList headers = new ArrayList();
				// Values are added in the same order as fields, so position i in headers matches
				// position i in fields.
				foreach (FieldInfo fi in fields)
					headers.Add(item.Dr[fi.FieldName]);
		
				LogMpro7NetStart("AuditList", item.Id.ToString());
				mpro7Net.AuditList(mpro7NetGuid, SerializeArrayList(fields), SerializeArrayList(headers), item.Id, item.DataType.ToString());
				LogMpro7NetEnd();
			}
			else
			{
				MproAudit audit = null;

				using (SqlTransaction trans = sqlcon.BeginTransaction())
				{
					try
					{
						// Every MproAudit constructor gets the same trans. An exception while
						// building any of them skips the commit and triggers the rollback below.
						foreach (FieldInfo fi in fields)
							audit = new MproAudit(item.DataType, item.Id, MproAppEx.LoginUser, fi.FieldName, MproAuditEntryType.Update, DataToString(fi, item.Dr), trans, this);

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
		}

		/// <summary>
		/// Deletes every row of MproAudit in one statement and transaction; there is no remote path
		/// and no filter.
		/// </summary>
		public void ClearAudit()
		{
			string cmd = "delete MproAudit";
			using (SqlTransaction trans = sqlcon.BeginTransaction())
			{
				try
				{
					using (SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon, trans))
					{
						sqlcmd.CommandTimeout = 600;
						sqlcmd.ExecuteNonQuery();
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

		/// <summary>
		/// Inserts a minimal row holding only datatype and the current UTC ticks. The same batch
		/// reads the new row back, and that row becomes audit.Dr. UpdateAudit writes the remaining
		/// columns of a row identified by audit.Id.
		/// </summary>
		public void InsertAudit(MproAudit audit)
		{
			DataSet ds = new DataSet();

			// @@IDENTITY returns the last identity value made in the session in any scope, so it
			// picks the new audit row as long as nothing else inserts into an identity table in
			// between.
			string cmd = "insert into MproAudit (datatype,ticks) values (@dt,@ticks);select * from MproAudit where id=@@IDENTITY";
			SqlTransaction trans = sqlcon.BeginTransaction();
			try
			{
				using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
				{
					da.SelectCommand.Transaction = trans;
					// Ticks count 100-nanosecond intervals in UTC. DistinctAuditSince and
					// GetLastAuditTicks compare against this same unit.
					DateTime now = DateTime.UtcNow;
					da.SelectCommand.Parameters.AddWithValue("@ticks", now.Ticks);
					da.SelectCommand.Parameters.AddWithValue("@dt", audit.DataType.ToString());
					da.SelectCommand.CommandTimeout = 600;
					// The insert and the select run as one batch through the select command; only
					// the select returns rows, and they fill Tables[0].
					da.Fill(ds);
				}
				trans.Commit();
			}
			catch (Exception ex)
			{
				try { trans.Rollback(); }
				catch { }
				MproAppEx.ShowError(ex);
			}
			// This line sits outside the try, so if the insert failed, ds has no table and the
			// indexer throws to the caller after the error was shown.
			audit.Dr = ds.Tables[0].Rows[0];
		}

		/// <summary>
		/// Inserts a complete audit row and reads it back into audit.Dr. This overload neither
		/// commits nor rolls back: the caller owns trans, and any exception propagates.
		/// </summary>
		public void InsertAudit(MproAudit audit, MproDataType dtype, Guid recordid, Guid userid, Guid sourceid, string col, MproAuditEntryType type, string data, SqlTransaction trans)
		{
			DataSet ds = new DataSet();

			string cmd = "insert into MproAudit (ticks,datatype,recordid,sourceid,userid,col,type,data) values (@ticks,@dty,@rid,@srcid,@uid,@col,@typ,@dat);select * from MproAudit where id=@@IDENTITY";
			using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
			{
				// While sqlcon has a pending local transaction, SqlClient rejects commands not
				// enlisted in it, so the transaction must be assigned before Fill.
				da.SelectCommand.Transaction = trans;
				DateTime now = DateTime.UtcNow;
				da.SelectCommand.Parameters.AddWithValue("@ticks", now.Ticks);
				da.SelectCommand.Parameters.AddWithValue("@dty", dtype.ToString());
				da.SelectCommand.Parameters.AddWithValue("@rid", recordid);
				da.SelectCommand.Parameters.AddWithValue("@srcid", sourceid);
				da.SelectCommand.Parameters.AddWithValue("@uid", userid);
				da.SelectCommand.Parameters.AddWithValue("@col", col);
				da.SelectCommand.Parameters.AddWithValue("@typ", type.ToString());
				da.SelectCommand.Parameters.AddWithValue("@dat", data);
				da.SelectCommand.CommandTimeout = 600;
				da.Fill(ds, "audit");
			}
			// The result is read by the table name "audit" given to Fill above.
			audit.Dr = ds.Tables["audit"].Rows[0];
		}

		/// <summary>
		/// Overwrites every content column of the row whose id equals audit.Id with the object's
		/// current values, in its own transaction; errors are rolled back and shown, not rethrown.
		/// </summary>
		public void UpdateAudit(MproAudit audit)
		{
			string cmd = "update MproAudit set recordid=@rid,sourceid=@srcid,userid=@userid,col=@col,type=@typ,data=@dat,xdata=@xdt,bdata=@bdt where id=@id";
			SqlTransaction trans = sqlcon.BeginTransaction();
			try
			{
				SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon, trans);
				sqlcmd.Parameters.AddWithValue("@rid", audit.RecordId);
				sqlcmd.Parameters.AddWithValue("@srcid", audit.SourceId);
				sqlcmd.Parameters.AddWithValue("@userid", audit.UserId);
				sqlcmd.Parameters.AddWithValue("@col", audit.Column);
				sqlcmd.Parameters.AddWithValue("@typ", audit.Type.ToString());
				sqlcmd.Parameters.AddWithValue("@dat", audit.Data);
				// xdata comes straight from audit.Dr rather than from a property, so whatever
				// value the row holds, including DBNull, is written back.
				sqlcmd.Parameters.AddWithValue("@xdt", audit.Dr["xdata"]);
				sqlcmd.Parameters.AddWithValue("@bdt", audit.BData);
				sqlcmd.Parameters.AddWithValue("@id", audit.Id);
				sqlcmd.ExecuteNonQuery();
				trans.Commit();
			}
			catch (Exception ex)
			{
				try { trans.Rollback(); }
				catch { }
				MproAppEx.ShowError(ex);
			}
		}

		/// <summary>
		/// Returns audit rows newest first (descending id). Guid.Empty means the whole log; any
		/// other guid limits the rows to that record. Locally the result table is named "audit".
		/// </summary>
		public DataSet GetItemAudit(Guid guid)
		{
			DataSet ds = null;

			if (UseMpro7Net)
			{
				ds = this.GetMpro7NetDataSet("GetItemAudit", new string[] { "guid", guid.ToString() });
			}
			else
			{
				ds = new DataSet();

				string cmd = "";
				if (guid == Guid.Empty)
				{
					cmd = "select * from MproAudit order by id desc";
				}
				else
				{
					cmd = "select * from MproAudit where recordid=@gui order by id desc";
				}
				using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
				{
					// @gui is added in both cases; the unfiltered query simply does not reference
					// it.
					da.SelectCommand.Parameters.AddWithValue("@gui", guid);
					da.SelectCommand.CommandTimeout = 600;
					da.Fill(ds, "audit");
				}
			}
			return ds;
		}

		/// <summary>
		/// Returns the distinct (recordid, datatype) pairs that have audit entries newer than
		/// ticks, leaving out the listed child and timestamp columns. On the local path it then
		/// keeps only the records assigned to user.
		/// </summary>
		public DataSet DistinctAuditSince(long ticks, Guid user)
		{
			DataSet ds = null;

			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("DistinctAuditSince", new string[] { "ticks", ticks.ToString(), "user", user.ToString() });
			}
			else
			{
				ds = new DataSet();

				// Rows whose col is NULL are also excluded, because NULL <> 'x' evaluates to
				// unknown, not true.
				string cmd = "select distinct recordid,datatype from MproAudit where ticks>@tcks and col<>'progs' and col<>'todos' and col<>'events' and col<>'results' and col<>'lastupdate'";
				using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
				{
					da.SelectCommand.Parameters.AddWithValue("@tcks", ticks);
					da.SelectCommand.CommandTimeout = 600;
					da.Fill(ds);
				}

				//filter by people assigned to
				if (ds.Tables.Count > 0)
				{
					if (ds.Tables[0].Rows.Count > 0)
					{
						// The loop walks backwards so that removing row i does not shift the rows
						// still to be visited; with three rows, removing index 2 leaves indexes 1
						// and 0 untouched.
						for (int i = ds.Tables[0].Rows.Count - 1; i >= 0; i--)
						{
							System.Data.DataRow dr = ds.Tables[0].Rows[i];
							// datatype holds the enum name written by InsertAudit, so Enum.Parse
							// turns it back into the value. An unknown name throws
							// ArgumentException, which is not caught here.
							MproDataType dt = (MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["datatype"]);
							if (!IsItemAssignedTo(dt, (Guid)dr["recordid"], user))
							{
								// Rows.Remove detaches the row entirely rather than marking it
								// deleted, so callers see only the kept rows.
								ds.Tables[0].Rows.Remove(dr);
							}
						}
					}
				}
			}

			return ds;
		}

		/// <summary>
		/// Returns the largest ticks value in MproAudit, or 0 when there is none.
		/// </summary>
		public long GetLastAuditTicks()
		{
			long ticks = 0;
			if (useMpro7Net)
			{
				ticks = (long)GetMpro7NetObject("GetLastAuditTicks");
			}
			else
			{
				string cmd = "select top 1 ticks from MproAudit order by ticks desc";
				using (SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon))
				{
					sqlcmd.CommandTimeout = 600;
					// On an empty table ExecuteScalar returns null and unboxing it to long throws;
					// the empty catch turns that, and any SQL error, into 0.
					try { ticks = (long)sqlcmd.ExecuteScalar(); }
					catch { }
				}
			}
			return ticks;
		}

		/// <summary>
		/// Returns audit rows for one column of one record, newest first. dataType is sent only on
		/// the remote path; the local query ignores it.
		/// </summary>
		public DataSet GetFieldAudit(MproDataType dataType, Guid g, string col)
		{
			DataSet ds = null;

			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("GetFieldAudit", new string[] { "dataType", dataType.ToString(), "g", g.ToString(), "col", col });
			}
			else
			{
				ds = new DataSet();

				string cmd = "";
				// The adapter is created with empty text, and the real command text is set on its
				// select command before Fill.
				using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
				{
					cmd = "select * from mproaudit where recordid=@gui and col=@col order by id desc";
					da.SelectCommand.CommandText = cmd;
					da.SelectCommand.CommandTimeout = 600;
					da.SelectCommand.Parameters.AddWithValue("@gui", g);
					da.SelectCommand.Parameters.AddWithValue("@col", col);
					da.Fill(ds);
				}
			}
			return ds;
		}

		/// <summary>
		/// Returns entries matching a data type and an entry type, oldest first. When useMpro7Net
		/// is set nothing runs and null is returned.
		/// </summary>
		public DataSet GetAuditType(MproDataType dataType, MproAuditEntryType type)
		{
			DataSet ds = null;

			if (useMpro7Net)
			{
			}
			else
			{
				ds = new DataSet();

				string cmd = "select * from MproAudit where datatype=@dt and type=@typ order by id";
				using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
				{
					da.SelectCommand.CommandTimeout = 600;
					da.SelectCommand.Parameters.AddWithValue("@dt", dataType.ToString());
					da.SelectCommand.Parameters.AddWithValue("@typ", type.ToString());
					da.Fill(ds);
				}
			}
			return ds;
		}

		/// <summary>
		/// Reports whether a non-deleted item's who column contains the user's guid. Progress items
		/// count only through their goal, and any other data type gives false.
		/// </summary>
		private bool IsItemAssignedTo(MproDataType dataType, Guid guid, Guid user)
		{
			bool assign = false;

			string cmd;
				switch (dataType)
			{
				case MproDataType.Goal:
					// LIKE '%' + @usr + '%' matches the guid as a substring in its default
					// hyphenated form, so who must store guids in that same text form to match.
					cmd = "select count(guid) from MproGoals where guid=@gui and who like '%' + @usr + '%' and deleted=0";
					using (SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon))
					{
						sqlcmd.Parameters.AddWithValue("@gui", guid);
						sqlcmd.Parameters.AddWithValue("@usr", user.ToString());
						sqlcmd.CommandTimeout = 600;
						// count returns int, so the unboxing cast to int matches the scalar type.
						assign = ((int)sqlcmd.ExecuteScalar() > 0);
					}
					break;
				case MproDataType.Progress:
					// Counts the progress row only if it is itself not deleted and its parent goal
					// is both not deleted and assigned to the user.
					cmd = "select count(goal) from MproProgress where guid=@gui and deleted=0 and goal in (select guid from MproGoals where deleted=0 and who like '%' + @usr + '%')";
					using (SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon))
					{
						sqlcmd.Parameters.AddWithValue("@gui", guid);
						sqlcmd.Parameters.AddWithValue("@usr", user.ToString());
						sqlcmd.CommandTimeout = 600;
						assign = ((int)sqlcmd.ExecuteScalar() > 0);
					}
					break;
				case MproDataType.Todo:
					cmd = "select count(guid) from MproTodos where guid=@gui and who like '%' + @usr + '%' and deleted=0";
					using (SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon))
					{
						sqlcmd.Parameters.AddWithValue("@gui", guid);
						sqlcmd.Parameters.AddWithValue("@usr", user.ToString());
						sqlcmd.CommandTimeout = 600;
						assign = ((int)sqlcmd.ExecuteScalar() > 0);
					}
					break;
				case MproDataType.Event:
					cmd = "select count(guid) from MproEvents where guid=@gui and who like '%' + @usr + '%' and deleted=0";
					using (SqlCommand sqlcmd = new SqlCommand(cmd, sqlcon))
					{
						sqlcmd.Parameters.AddWithValue("@gui", guid);
						sqlcmd.Parameters.AddWithValue("@usr", user.ToString());
						sqlcmd.CommandTimeout = 600;
						assign = ((int)sqlcmd.ExecuteScalar() > 0);
					}
					break;
			}
			return assign;
		}

		#region filters

		/// <summary>
		/// Rebuilds the shared filters list. Remotely it loads all filters, gathers every criteria
		/// id into one string, fetches all criteria in one call and passes that DataSet to each
		/// filter. Locally each filter loads its own criteria. The empty catch drops any failure,
		/// which can leave the list cleared or only partly filled.
		/// </summary>
		public void LoadFilters()
		{
			try
			{
				//get the filter and their criteria
				DataSet ds = null;
				if (UseMpro7Net)
				{
					ds = GetMpro7NetDataSet("LoadFilters");
					filters.Clear();
					string crits = "";
					foreach (System.Data.DataRow dr in ds.Tables["filter"].Rows)
					{
						MproFilter filter = new MproFilter(MproAppEx);
						filter.Dr = dr;
						foreach (string crit in filter.Criteria.Split(','))
						{
							string sCrit = crit.Trim();
							if (sCrit != "")
							{
								// Blank pieces are skipped, so criteria " a, b" and "c," give
								// "a,b,c," with a trailing comma and no empty entries.
								crits += sCrit + ",";
							}
						}
						filters.Add(filter);
					}
					ds = GetMpro7NetDataSet("GetCriterias", new string[] { "crits", crits });
					foreach (MproFilter filter in filters)
						filter.LoadCriteria(ds);
				}
				else
				{
					string cmd = "select * from MproFilters where deleted=0";
					ds = new DataSet();
					using (SqlDataAdapter da = new SqlDataAdapter(cmd, sqlcon))
					{
						da.SelectCommand.CommandTimeout = 600;
						da.Fill(ds, "filter");
					}
					filters.Clear();
					foreach (System.Data.DataRow dr in ds.Tables["filter"].Rows)
					{
						MproFilter filter = new MproFilter(MproAppEx);
						filter.Dr = dr;
						filter.LoadCriteria();
						filters.Add(filter);
					}
				}
			}
			catch
			{}
		}

		public ArrayList Filters
		{
			get { return filters; }
		}

		/// <summary>
		/// Returns the filters for dt or for Any that have a non-blank title, sorted. Non-system
		/// filters are always eligible; the system "-None-" filter is eligible only when
		/// includeNone is true.
		/// </summary>
		public ArrayList GetFiltersByDataType(MproDataType dt, bool includeNone)
		{
			ArrayList list = new ArrayList();
			foreach (MproFilter filter in filters)
			{
				// A system filter titled "-None-" passes this test only with includeNone; every
				// other system filter is always excluded.
				if (!filter.System || (includeNone && filter.Title == "-None-"))
					if (filter.FilterDataType == dt || filter.FilterDataType == MproDataType.Any)
						if (filter.Title.Trim() != "")
							list.Add(filter);
			}
			// ArrayList.Sort uses the default comparer, so it relies on MproFilter implementing
			// IComparable and throws InvalidOperationException otherwise.
			list.Sort();
			return list;
		}

		/// <summary>
		/// Linear search of the loaded filters by Id; returns null when none matches, including
		/// before LoadFilters has run.
		/// </summary>
		public MproFilter GetFilter(Guid guid)
		{
			foreach (MproFilter filter in filters)
				if (filter.Id == guid)
					return filter;
			return null;
		}

		/// <summary>
		/// Returns a goal's sub-goals after filtering. Locally, a non-empty strategicGoal takes
		/// precedence and the view, active and lead-person filters are then not applied. Otherwise
		/// each given filter runs in turn on the same DataSet.
		/// </summary>
		public DataSet GetFilteredSubGoals(Guid parent, bool hideDone, MproFilter viewFilter, MproFilter activeFilter, Guid leadPerson, Guid strategicGoal)
		{
			DataSet ds = null;

			if (UseMpro7Net)
			{
				// The remote call takes only strings, so a null filter is sent as Guid.Empty.
				Guid viewGuid = viewFilter == null ? Guid.Empty : viewFilter.Id;
				Guid activeGuid = activeFilter == null ? Guid.Empty : activeFilter.Id;

				ds = GetMpro7NetDataSet("GetFilteredSubGoals",
					new string[] { "parent", parent.ToString(), "hideDone", hideDone.ToString(), "viewFilter", viewGuid.ToString(), "activeFilter", activeGuid.ToString(),
					"leadPerson", leadPerson.ToString(),
					"strategicGoal", strategicGoal.ToString()
					});
			}
			else
			{
				//get the data
				ds = GetSubGoals(parent, true, hideDone);
				//filter the data
				if (strategicGoal != Guid.Empty)
				{
					StrategicGoalFilter(ds, strategicGoal, false);
				}
				else
				{
					// The view filter runs before the active filter, both on the same DataSet, so
					// the active filter sees the view filter's result.
					if (viewFilter != null) FilterDataSet(MproDataType.Goal, ds, viewFilter, true, hideDone, false);//this is the "Packages of Work" or "Breakdown" filter
					if (activeFilter != null) FilterDataSet(MproDataType.Goal, ds, activeFilter, true, hideDone, false);//this is the "Choose a Filter" drop down filter

					//check if we filter by leadperson
					if (leadPerson != Guid.Empty) FilterDataSetLeadPerson(MproDataType.Goal, ds, hideDone, true);
				}
			}
			return ds;
		}

		#endregion
	}
}
