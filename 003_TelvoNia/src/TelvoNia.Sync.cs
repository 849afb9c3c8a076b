/*
 * Partial class TelvoNia handling synchronisation data: it evaluates filter criteria against rows,
 * builds machine identifiers, reads and writes sync audit records, lists records changed since a
 * previous sync, and maps local record guids to external sync ids kept as XML in an xsync column.
 * Most methods branch on useMpro7Net: when it is set they forward the request to the mpro7Net
 * helpers, passing dates as yyyyMMddHHmmss strings; otherwise they run SQL on the shared sqlcon
 * connection with a 600 second timeout on many queries. Write methods wrap their statements in a
 * transaction on sqlcon, roll back on any exception and report it through MproAppEx.ShowError
 * instead of throwing. Change queries compare the audit ticks column with DateTime.Ticks of the
 * date passed in.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml;
using System.Management;
using Chilkat;
using TelvoNia.Mpro7Net;


namespace TelvoNia
{
	public partial class TelvoNia 
	{
		//======================================================================

		public bool MatchesFilter(MproDataType DataType, DataRow dr, MproFilter fltr, bool visible, bool hidedone, bool flatList)
		{
			// no filter!
			if ( fltr.Criterias.Count == 0 )
				return true;

			// b holds the running result, bAux the criterion just evaluated, and bAux2 the saved
			// result of the first two criteria once a third exists; criteria after the fourth are
			// never looked at.
			bool b = true;
			bool bAux = false;
			bool bAux2 = false;

			// 1) build main expression
			// start with first expression

		    MproFilterCriteria cri = fltr.Criterias[0] as MproFilterCriteria; 
			// The first criterion is taken as evaluated; unlike the second, its QC_INCLUDE bit is
			// not checked and it is never inverted.
			b = MatchesCriteria(DataType, dr, cri, visible, hidedone, flatList);
			if(fltr.Criterias.Count < 2)
				return b; 

			cri = fltr.Criterias[1] as MproFilterCriteria; 
			bAux = MatchesCriteria(DataType, dr,cri,visible, hidedone, flatList);			
			// Only the second criterion is negated when its QC_INCLUDE bit is clear; the third and
			// fourth are used as evaluated.
			if((cri.QCType&MproFilterCriteria.QC_INCLUDE)==0)
				bAux = !bAux;
			// If neither the AND nor the OR bit is set, the criterion's result is dropped and b
			// keeps its previous value.
			if((cri.QCType&MproFilterCriteria.QC_ANDLOGIC)!=0)
				b = b && bAux;
			else if((cri.QCType&MproFilterCriteria.QC_ORLOGIC)!=0)
				b = b || bAux;

			if(fltr.Criterias.Count < 3)
				return b; // done , 2 criterias

			// 2) if there are two or more conjuncts, form first subset of terms
			bAux2=b;
			// From here the first two criteria are kept aside in bAux2 and b restarts with the
			// third criterion alone, so criteria three and four form a second group.
			cri = fltr.Criterias[2] as MproFilterCriteria; 
			// The third criterion's logic bits decide how the two groups are joined at the end, so
			// they are saved before cri is reused for the fourth.
			int qc = cri.QCType; // remember this
			b=MatchesCriteria(DataType, dr,cri,visible, hidedone, flatList);
			
			// With exactly three criteria the third simply joins the first pair through its own
			// AND or OR bit.
			if(fltr.Criterias.Count < 4)
			{
				if((cri.QCType&MproFilterCriteria.QC_ANDLOGIC)!=0)
					b = bAux2 && b;
				else if((cri.QCType&MproFilterCriteria.QC_ORLOGIC)!=0)
					b = bAux2 || b;
				return b; // done
			}

			// 3) if there is a 3rd expression, form second -unary- subset of terms
			cri = fltr.Criterias[3] as MproFilterCriteria; 
			// The fourth criterion joins the third through its own bits, then the pair joins the
			// first group using qc. Example: A, B with AND, C with OR, D with AND gives b = A &&
			// B, then C && D, then (C && D) || (A && B).
			bAux = MatchesCriteria(DataType, dr,cri,visible, hidedone, flatList);
			if((cri.QCType&MproFilterCriteria.QC_ANDLOGIC)!=0)
				b = b && bAux;
			else if((cri.QCType&MproFilterCriteria.QC_ORLOGIC)!=0)
				b = b || bAux;

			// done, 4 criterias
			// combine both sets
			if((qc&MproFilterCriteria.QC_ANDLOGIC)!=0) 
				b = b && bAux2;
			else if((qc&MproFilterCriteria.QC_ORLOGIC)!=0)
				b = b || bAux2;
			return b;
		}

		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		public string GetMachineId()
		{
			string s = "";
            MachineInfo mi = new MachineInfo();
            // The identifier is the volume serial, CPU id and MAC address joined with no
            // separator, so the parts cannot be split apart again from the result.
            s = mi.GetVolumeSerial("");
            s+= mi.GetCPUId();
            s+= mi.GetMACAddress();
			return s;
		}

		public string GetMachineIdEx()
		{
			// return the network adapter mac address.
			// This is used to allow some differentiation into a shared resource, where instances
			// might save several versions of the database , including backups
			string s="";

            // Unlike GetMachineId, only the MAC address is used, so machines sharing an adapter
            // address give the same value.
            MachineInfo mi = new MachineInfo();
            s = mi.GetMACAddress();
			return s;
		}

		public DataSet GetAllSyncs()
		{
            DataSet ds = new DataSet();
			// Every sync audit row is loaded, newest first, into a table named "sync", including
			// failed syncs.
			string qry = "select * from MproSyncAudit order by date desc";
			using(SqlDataAdapter da = new SqlDataAdapter(qry, sqlcon))
			{
                da.SelectCommand.CommandTimeout = 600;
                da.Fill(ds,"sync");			
			}
			return ds;
		}

		public Guid GetLastSyncId()
		{
			// fetch the id of the last known sync record...
			Guid g = Guid.Empty;

			// In remote mode no lookup is made and Guid.Empty is returned.
			if (useMpro7Net)
			{
				// oops! does not exist yet, old version with mpro7dll
			}
			else
			{
				// This query does not filter on fail, so the newest sync is returned even if it
				// failed, unlike GetLastSync.
				string qry = "select top 1 guid from MproSyncAudit order by date desc";
				using(SqlCommand cmd = new SqlCommand(qry, sqlcon))
				{
					object o = cmd.ExecuteScalar();
					// ExecuteScalar gives null when MproSyncAudit has no rows, leaving g as
					// Guid.Empty.
					if (o != null) {
                        g = (Guid)o;
                    } 
				}
			}
            return g;
		}

		public DataRow GetLastSync()
		{
			// fetch the last known sync record that did go fine...
			DataSet ds;

			if (useMpro7Net)
			{
                // The remote data set is accepted only if it has a first table with at least one
                // row; otherwise null is returned.
                ds = GetMpro7NetDataSet("GetLastSync");

				if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
				{
					return ds.Tables[0].Rows[0];
				}

				return null;
			}
			else
			{
				ds = new DataSet();
				// Only syncs recorded with fail=0 count, and the newest by date wins.
				string qry = "select top 1 * from MproSyncAudit where fail=0 order by date desc";
				using(SqlDataAdapter da = new SqlDataAdapter(qry, sqlcon))
				{
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
				}
				// Fill creates the first table from the result schema even when no rows match, so
				// the empty case is caught by the row count check and yields null; callers must
				// handle null.
				if(ds.Tables[0] == null) {
                    return null;
                }
				if(ds.Tables[0].Rows.Count == 0) {
                    return null;	// not found
                }
                return ds.Tables[0].Rows[0];
			}
		}

		public DataRow GetLastSyncExEx()
		{
			// only interested in fetching the guid + sequence
			// fetch the last known sync record that did go fine...
			DataSet ds;

			// Same remote pattern as GetLastSync, but under the method name GetLastSyncExEx.
			if (useMpro7Net)
			{
				ds = GetMpro7NetDataSet("GetLastSyncExEx");

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return ds.Tables[0].Rows[0];
                }

				return null;
			}
			else
			{
				ds = new DataSet();
				// Only the guid, sequence and date columns of the newest successful sync are
				// fetched.
				string qry = "select top 1 guid,sequence,date from MproSyncAudit where fail=0 order by date desc";
				using (SqlDataAdapter da = new SqlDataAdapter(qry, sqlcon))
				{
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
				}
                if (ds.Tables[0] == null) {
                    return null;
                }
                if (ds.Tables[0].Rows.Count == 0) {
                    return null;	// not found
                }
                return ds.Tables[0].Rows[0];
            }
		} // GetLastSyncExEx

		/// <summary>
		/// Unlike GetLastSync this always queries SQL, even when useMpro7Net is set, and returns
		/// the whole DataSet rather than a row.
		/// </summary>
		public DataSet GetLastSyncEx()
		{
			// fetch the last known sync record that did go fine...
			DataSet ds = new DataSet();

			string qry = "select top 1 * from MproSyncAudit where fail=0 order by date desc";
			using(SqlDataAdapter da = new SqlDataAdapter(qry, sqlcon))
			{
                da.SelectCommand.CommandTimeout = 600;
                da.Fill(ds);
			}
			if(ds.Tables[0] == null) {
                return null;
            }
            if (ds.Tables[0].Rows.Count == 0) {
                return null;	// not found
            }
            return ds;
        }

		/// <summary>
		/// Like GetLastSyncEx this ignores useMpro7Net and reads SQL; it returns the DataSet
		/// holding only guid, sequence and date.
		/// </summary>
		public DataSet GetLastSyncExEx_()
		{
			// only interested in fetching the guid+sequence+date
			// fetch the last known sync record that did go fine...
			// This is used when checking sync start, out of sequent checking
			// note that this should NOT be a called if the sync has already
			// been remarked as 'fail'!!!

			DataSet ds = new DataSet();
			string qry = "select top 1 guid,sequence,date from MproSyncAudit where fail=0 order by date desc";
			using(SqlDataAdapter da = new SqlDataAdapter(qry, sqlcon))
			{
                da.SelectCommand.CommandTimeout = 600;
                da.Fill(ds);
			}
			if(ds.Tables[0] == null) {
                return null;
            }
            if (ds.Tables[0].Rows.Count == 0) {
                return null;	// not found
            }
            return ds ;
        }

		public void LogSync(Guid id, DateTime dt, long ticks, string xout, string xin, int seq, bool fail)
		{
			if (useMpro7Net)
			{
                // In remote mode xout and xin are sent as empty strings instead of the given
                // values, the date is cut to whole seconds by the format, and fail is sent as the
                // text of bool.ToString.
                CallMpro7NetMethod("LogSync", new string[] { "id", id.ToString(), "dt", dt.ToString("yyyyMMddHHmmss"), "ticks", ticks.ToString(), "xout", "", "xin", "", "seq", seq.ToString(), "fail", fail.ToString() });
			}
			else
			{
				// One audit row is inserted per call; the values are passed as parameters, not
				// joined into the SQL text.
				string qry = "insert into MproSyncAudit (guid,date,ticks,xout,xin,sequence,fail) " +
					"values (@id,@date,@ticks,@xout,@xin,@seq,@fail)";

				// BeginTransaction needs sqlcon to be open already; the insert and commit happen
				// inside it.
				using(SqlTransaction tr = sqlcon.BeginTransaction())
				{
					try
					{
						using(SqlCommand cmd = new SqlCommand(qry, sqlcon, tr))
						{
							cmd.Parameters.AddWithValue("@id", id);
							cmd.Parameters.AddWithValue("@date", dt);
							cmd.Parameters.AddWithValue("@ticks", ticks); 
							cmd.Parameters.AddWithValue("@xout", xout);
							cmd.Parameters.AddWithValue("@xin", xin);
							cmd.Parameters.AddWithValue("@seq", seq);
							cmd.Parameters.AddWithValue("@fail", fail); 
							cmd.ExecuteNonQuery();
						}
						tr.Commit();
					}
					catch(Exception e)
					{
						// A failing rollback is ignored so that the original exception is the one
						// shown.
						try { tr.Rollback(); } catch {}
                        // The error is shown to the user and not rethrown, so the caller cannot
                        // tell that the row was not written.
                        MproAppEx.ShowError(e);
					}
				}
			}
		}

		public void AuditSynced(ArrayList a, DateTime dt)
		{
			// In remote mode nothing is stamped.
			if (useMpro7Net)
			{
				// oops! does not exist yet, old version with mpro7dll
				// but not needed anyway, since it works from your smasrtphone...;)
			}
			else
			{
				using(SqlTransaction tr = sqlcon.BeginTransaction())
					{
					try
					{
						string qry = "";
						// One command is reused for every update: the @dt parameter is added once
						// and only CommandText changes per item.
						using(SqlCommand cmd = new SqlCommand(qry, sqlcon, tr))
							{
							cmd.Parameters.AddWithValue("@dt", dt); 
							// Each element must be an MproUpdate; any other type makes the cast
							// throw inside the try, which rolls back every update already made.
							foreach ( MproUpdate u in a )
								{
								// Each audit row named by the update's Id gets its synced column
								// set to dt.
								qry = "update MproAudit set synced=@dt where id=" + u.Id;
								cmd.CommandText = qry;
								cmd.ExecuteNonQuery();
								}
							}
						// The commit comes only after all rows are updated, so the stamping is all
						// or nothing.
						tr.Commit();
						}
					catch(Exception e)
						{
						try { tr.Rollback(); } catch {}
                        MproAppEx.ShowError(e);
						}
					}
			}
		}

		//----------------------------------------------------------------------

		public DataSet GetSyncAudit(DateTime lastSyncDate, Guid lastSyncId)
		{
			DataSet ds = null;

			if (useMpro7Net)
			{
                // The remote call receives the last sync date as text and the last sync id as a
                // guid string.
                ds = GetMpro7NetDataSet("GetSyncAudit", new string[] { "lastSyncDate", lastSyncDate.ToString("yyyyMMddHHmmss"), "lastSyncId", lastSyncId.ToString() });
            }
			else
			{
                ds = new DataSet();
				
				string qry = "";
				using(SqlDataAdapter da = new SqlDataAdapter(qry, sqlcon))
				{
					// Guid.Empty means there is no previous sync, so the whole MproAudit table is
					// returned, newest ticks first.
					if(lastSyncId == Guid.Empty)
					{
						qry = "select * from MproAudit order by ticks desc";
					}
					else
					{
						// Otherwise only entries newer than the last sync date's ticks are kept,
						// and entries whose sourceid equals lastSyncId are left out.
						qry = "select * from MproAudit where ticks>@ts and sourceid<>@src order by ticks desc";
						da.SelectCommand.Parameters.AddWithValue("@ts", lastSyncDate.Ticks);
						da.SelectCommand.Parameters.AddWithValue("@src", lastSyncId);
					}
					// The adapter is created with an empty query, so the real text is set here
					// once the branch above has chosen it.
					da.SelectCommand.CommandText = qry;
                    da.SelectCommand.CommandTimeout = 600;
                    // The rows land in a table named "audit", not the default table name.
                    da.Fill(ds, "audit");					
				} // using
			}

            return ds;
		}
			
		public string ProcessSyncReturn(string s, MproGenericSyncType st)
		{
			// use as input the result 's' of a sync operatrion
			// if all went fine, no result is expected.. reset
			// the last sync so that it points to this one
			// if authentication failed, set it to an invalid number...
			// Returns a message string for debugging with the success message

			string msg = "";
			// Only remote mode processes the result; in local mode nothing happens and an empty
			// message is returned.
			if (useMpro7Net)
			{
				msg = mpro7Net.ProcessSyncReturn(mpro7NetGuid, s, st.ToString());
                // loadedItems is cleared after a remote sync result so cached items are not
                // reused.
                loadedItems.Clear();
			}
			return msg;
		}

        //----------------------------------------------------------------------

        public Guid GuidFromData(MproDataType dataType, string title, DateTime start, DateTime due)
        {
            // attempt to get object with same title within radius
            Guid g = Guid.Empty;

            if (useMpro7Net)
            {
                // In remote mode the object returned is cast to Guid; null leaves Guid.Empty.
                object o = GetMpro7NetObject("GuidFromData", new string[] { "dataType", dataType.ToString(), "title", title, "start", start.ToString("yyyyMMddHHmmss"), "due", due.ToString("yyyyMMddHHmmss") });
                if (o != null)
                {
                    g = (Guid)o;
                }
            }
            else
            {
                string qry = "";
                switch (dataType)
                {
                    case MproDataType.Goal:
                        qry = "select top 1 guid from MproGoals where title like @title and start=@start and due=@due and deleted=0";
                        using (SqlCommand cmd = new SqlCommand(qry, sqlcon))
                        {
                            cmd.CommandTimeout = 600;
                            cmd.Parameters.AddWithValue("@title", title);
                            cmd.Parameters.AddWithValue("@start", start);
                            cmd.Parameters.AddWithValue("@due", due);
                            object o = cmd.ExecuteScalar();

                            // ExecuteScalar gives null when no row matches and DBNull when the
                            // guid column is null; both leave Guid.Empty.
                            if (o != null && o != DBNull.Value)
                            {
                                g = (Guid)o;
                            } 
                        } // using

                        break;
                    case MproDataType.Todo:
                        qry = "select top 1 guid from MproTodos where title like @title and due=@due and deleted=0";
                        using (SqlCommand cmd = new SqlCommand(qry, sqlcon))
                        {
                            cmd.CommandTimeout = 600;
                            cmd.Parameters.AddWithValue("@title", title);
                            cmd.Parameters.AddWithValue("@due", due);
                            object o = cmd.ExecuteScalar();

                            if (o != null && o != DBNull.Value)
                            {
                                g = (Guid)o;
                            }
                        } // using

                        break;
                    case MproDataType.Event:
                        qry = "select top 1 guid from MproEvents where title like @title and start=@start and due=@due and deleted=0";
                        using (SqlCommand cmd = new SqlCommand(qry, sqlcon))
                        {
                            cmd.CommandTimeout = 600;
                            cmd.Parameters.AddWithValue("@title", title);
                            cmd.Parameters.AddWithValue("@start", start);
                            cmd.Parameters.AddWithValue("@due", due);
                            object o = cmd.ExecuteScalar();

                            if (o != null && o != DBNull.Value)
                            {
                                g = (Guid)o;
                            }
                        } // using
                        break;
                } // switch
            }

            return g;
        }

        public DataSet GetProgressUpdateList(Guid user, ArrayList ids, bool excludeCreator)
        {
            DataSet ds = null;

            if (useMpro7Net)
            {
                // The ids are serialized with SerializeArrayList for the remote record list call,
                // which returns data handed to GetRemoteDataSet.
                ds = GetRemoteDataSet(mpro7Net.GetRecordList(mpro7NetGuid, MproDataType.Progress.ToString(), user, SerializeArrayList(ids), excludeCreator));
            }
            else
            {
                // Builds a quoted, comma-separated guid list for the in clause; for two ids it
                // reads 'id1','id2'.
                StringBuilder sb = new StringBuilder();
                int n = 0;
                // Each element of ids must be a Guid, or the cast in the loop throws.
                foreach (Guid g in ids)
                {
                    if (++n > 1)
                        sb.Append(',');

                    sb.Append("'" + g.ToString() + "'");
                }

                // Progress rows are kept only when their goal's who column contains the user's
                // guid text and their own guid is in the list.
                string qry = "select * from MproProgress where deleted=0 and goal in (select guid from mprogoals where who like '%" + user.ToString() + "%') and guid in (" + sb.ToString() + ")";

                // When excludeCreator is set, rows whose whosource equals the user are also left
                // out; the @user parameter is added only in that case so the query and parameters
                // match.
                if (excludeCreator)
                {
                    qry += " and whosource<>@user ";
                }

                ds = new DataSet();
                using (SqlDataAdapter da = new SqlDataAdapter(qry, sqlcon))
                {
                    da.SelectCommand.CommandTimeout = 600;
                    if (excludeCreator)
                    {
                        da.SelectCommand.Parameters.AddWithValue("@user", user);
                    }
                    da.Fill(ds);
                }
            }

            return ds;
        }

        public DataSet GetTodoList(Guid user, ArrayList ids, bool excludeCreator)
        {
            // pull todo list for given parameters
            // use to fill mast list
            DataSet ds = null;

            if (useMpro7Net)
            {
                ds = GetRemoteDataSet(mpro7Net.GetRecordList(mpro7NetGuid, MproDataType.Todo.ToString(), user, SerializeArrayList(ids), excludeCreator));
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                int n = 0;
                foreach (Guid g in ids)
                {
                    if (++n > 1)
                        sb.Append(',');

                    sb.Append("'" + g.ToString() + "'");
                }

                string qry = "select * from MproTodos where deleted=0 and who like '%" + user.ToString() + "%' and guid in (" + sb.ToString() + ")";

                if (excludeCreator)
                {
                    // Only here is the creator column compared, and @user is supplied below under
                    // the same condition.
                    qry += " and creator<>@user";
                }
                ds = new DataSet();
                using (SqlDataAdapter da = new SqlDataAdapter(qry, sqlcon))
                {
                    da.SelectCommand.CommandTimeout = 600;
                    if (excludeCreator)
                    {
                        da.SelectCommand.Parameters.AddWithValue("@user", user);
                    }
                    da.Fill(ds);
                }
            }
            return ds;
        }

        public DataSet GetEventList(Guid user, ArrayList ids, bool excludeCreator)
        {
            // pull event list for given parameters
            // use to fill mast list
            DataSet ds = null;

            if (useMpro7Net)
            {
                // Same remote call as the other lists, with the Event data type.
                ds = GetRemoteDataSet(mpro7Net.GetRecordList(mpro7NetGuid, MproDataType.Event.ToString(), user, SerializeArrayList(ids), excludeCreator));
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                int n = 0;
                foreach (Guid g in ids)
                {
                    if (++n > 1)
                        sb.Append(',');

                    sb.Append("'" + g.ToString() + "'");
                }

                // Same filter as GetTodoList, applied to MproEvents.
                string qry = "select * from MproEvents where deleted=0 and who like '%" + user.ToString() + "%' and guid in (" + sb.ToString() + ")";

                if (excludeCreator)
                {
                    qry += " and creator<>@user";
                }
                ds = new DataSet();
                using (SqlDataAdapter da = new SqlDataAdapter(qry, sqlcon))
                {
                    da.SelectCommand.CommandTimeout = 600;
                    if (excludeCreator)
                    {
                        da.SelectCommand.Parameters.AddWithValue("@user", user);
                    }
                    da.Fill(ds);
                }
            }
            return ds;
        }

		public ArrayList GetNewRecordsSince(MproDataType dataType, DateTime date)
		{
			ArrayList a;

			if (useMpro7Net)
			{
                // The remote result is compressed data that DeSerializeArrayList turns back into
                // the list.
                a = DeSerializeArrayList(GetMpro7NetZipData("GetNewRecordsSince", new string[] { "dataType", dataType.ToString(), "date", date.ToString("yyyyMMddHHmmss") }));
			}
			else
			{
				a = new ArrayList();
                // Collects the record ids of Insert audit entries for this data type logged after
                // the given date's ticks; there is no distinct, so one record may appear more than
                // once.
                string qry = "select recordid from mproAudit where type='" + MproAuditEntryType.Insert.ToString() + "' and datatype='" + dataType.ToString() + "' and ticks>@ticks";
                using (SqlCommand cmd = new SqlCommand(qry, sqlcon))
                {
                    cmd.Parameters.AddWithValue("@ticks", date.Ticks);
                    using (SqlDataReader rd = cmd.ExecuteReader())
                    {
                        while (rd.Read())
                        {
                            // The recordid column is read as a Guid, so each list element is a
                            // Guid.
                            a.Add(rd.GetGuid(0));
                        }
                        rd.Close();
                    }
                }
			}

            return a;
		}

		public ArrayList GetFieldUpdatesSince(MproDataType dataType, string field, DateTime date)
		{
			ArrayList a;

			if (useMpro7Net)
			{
                a = DeSerializeArrayList(GetMpro7NetZipData("GetFieldUpdatesSince", new string[] { "dataType", dataType.ToString(), "field", field, "date", date.ToString("yyyyMMddHHmmss") }));
			}
			else
			{
				a = new ArrayList();

                // Same as GetNewRecordsSince but for Update entries, limited to the column named
                // by field.
                string qry = "select recordid from mproAudit where type='" + MproAuditEntryType.Update.ToString() + "' and datatype='" + dataType.ToString() + "' and ticks>@ticks and col=@col";
                using (SqlCommand cmd = new SqlCommand(qry, sqlcon))
                {
                    cmd.Parameters.AddWithValue("@ticks", date.Ticks);
                    cmd.Parameters.AddWithValue("@col", field);
                    using (SqlDataReader rd = cmd.ExecuteReader())
                    {
                        while (rd.Read())
                        {
                            a.Add(rd.GetGuid(0));
                        }
                        rd.Close();
                    }
                }
			} 

            return a;
        }

		public ArrayList GetAuditUpdatesSince(MproDataType dataType, DateTime lastSync, Guid user)
		{
			ArrayList a;

			if (useMpro7Net)
			{
                a = DeSerializeArrayList(GetMpro7NetZipData("GetAuditUpdatesSince", new string[] { "dataType", dataType.ToString(), "lastSync", lastSync.ToString("yyyyMMddHHmmss"), "user", user.ToString() }));
			}
			else
			{
				a = new ArrayList();
                // Distinct ids of updated records after lastSync whose record is still undeleted
                // and has the user's guid text in its who column; GetTableName picks the table
                // from the data type.
                string qry = "select distinct recordid from mproAudit where type='" + MproAuditEntryType.Update.ToString() + "' and datatype='" + dataType.ToString() + "' and ticks>@ticks and recordid in (select guid from " + GetTableName(dataType) + " where deleted=0 and who like '%" + user.ToString() + "%')";
                using (SqlCommand cmd = new SqlCommand(qry, sqlcon))
                {
                    cmd.Parameters.AddWithValue("@ticks", lastSync.Ticks);
                    cmd.Parameters.AddWithValue("@user", user);
                    using (SqlDataReader rd = cmd.ExecuteReader())
                    {
                        while (rd.Read())
                        {
                            a.Add(rd.GetGuid(0));
                        }
                        rd.Close();
                    }
                }
			}

            return a;
		}

        public ArrayList GetAuditDeletionsSince(MproDataType dataType, DateTime lastSync, Guid user)
        {
            ArrayList a;

			if (useMpro7Net)
			{
                a = DeSerializeArrayList(GetMpro7NetZipData("GetAuditDeletionsSince", new string[] { "dataType", dataType.ToString(), "lastSync", lastSync.ToString("yyyyMMddHHmmss"), "user", user.ToString() }));
			}	
			else
			{
                a = new ArrayList();
                // Like GetAuditUpdatesSince but for Delete entries, and the record must now have
                // deleted=1.
                string qry = "select distinct recordid from mproAudit where type='" + MproAuditEntryType.Delete.ToString() + "' and datatype='" + dataType.ToString() + "' and ticks>@ticks and recordid in (select guid from " + GetTableName(dataType) + " where deleted=1 and who like '%" + user.ToString() + "%')";
                using (SqlCommand cmd = new SqlCommand(qry, sqlcon))
                {
                    cmd.Parameters.AddWithValue("@ticks", lastSync.Ticks);
                    cmd.Parameters.AddWithValue("@user", user);
                    using (SqlDataReader rd = cmd.ExecuteReader())
                    {
                        while (rd.Read())
                        {
                            a.Add(rd.GetGuid(0));
                        }
                        rd.Close();
                    }
                }
			}

			return a;
		}
	
		public ArrayList GetAllGuids(MproDataType dataType, Guid user)
		{
			ArrayList a;

			if (useMpro7Net)
			{
                a = DeSerializeArrayList(GetMpro7NetZipData("GetAllGuids", new string[] { "dataType", dataType.ToString(), "user", user.ToString() }));
			}
			else
			{
				a = new ArrayList();
				// Returns every undeleted record of the type assigned to the user whose status is
				// not the done value chosen below.
				string qry = "select guid from " + GetTableName(dataType) + 
					" where deleted=0 and status<>@done and who like '%" + 
					user.ToString() + "%'";
				using(SqlCommand cmd = new SqlCommand(qry, sqlcon))
				{
					Guid done = Guid.Empty;
					switch(dataType)
					{
						case MproDataType.Todo: 
                        case MproDataType.Event: 
                            done = todoDoneGuid; 
							break;
						case MproDataType.Goal: 
							done = goalDoneGuid; 
							break;
					}
					cmd.Parameters.AddWithValue("@user", user);
					cmd.Parameters.AddWithValue("@done", done);
					using(SqlDataReader rd = cmd.ExecuteReader())
					{
						while(rd.Read())
						{
							a.Add(rd.GetGuid(0));
						}
						rd.Close();
					}
				}
			}

			return a;
		}

        //----------------------------------------------------------------------
        //----------------------------------------------------------------------
        //----------------------------------------------------------------------

        public void UpdateSyncId(MproGenericSyncType syncType, MproDataType dataType, Guid user, Guid guid, string id)
		{
			if (useMpro7Net)
			{
                // In remote mode the whole update is delegated, with the sync id passed as given.
                CallMpro7NetMethod("UpdateSyncId", new string[] { "syncType", syncType.ToString(), "dataType", dataType.ToString(), "user", user.ToString(), "guid", guid.ToString(), "id", id });
			}
			else
			{
				// The existing sync XML is read inside the same transaction that later writes it
				// back.
				string qry = "select xsync from " + GetTableName(dataType) + " where guid=@gui";
				string xsync = "";
				using(SqlTransaction tr = sqlcon.BeginTransaction())
				{
					try
					{
 			            // first we fecth the sync string, which could not exist
			            using(SqlCommand cmd = new SqlCommand(qry, sqlcon, tr))
			            {
				            cmd.Parameters.AddWithValue("@gui", guid);
				            object o = cmd.ExecuteScalar();
				            // A missing row or a null xsync leaves xsync empty, so a new document
				            // is built.
				            if(o != null && o != System.DBNull.Value)
				            {
					            xsync = (string)o;
				            }
			            } // using
	
			            // then we do XML stuff
			            XmlDocument xml = new XmlDocument();
			            // The XML has the shape sync, then one element per sync type name, then
			            // user elements with guid and id attributes, for example a user element
			            // with guid set to the user and id set to the external key.
			            if(xsync != "")
			            {
				            // load old string
				            xml.LoadXml(xsync);
			            }
			            else
			            {
				            // need to create from scratch
				            XmlNode nd = xml.CreateElement("sync");
				            xml.AppendChild(nd);					
			            }
			            // The element name is syncType.ToString(), so each sync type keeps its own
			            // list of users.
			            XmlNode synctype = xml.DocumentElement.SelectSingleNode(syncType.ToString());
			            if(synctype == null)
			            {				
				            // doesn't exist, create
				            synctype = xml.CreateElement(syncType.ToString());
				            xml.DocumentElement.AppendChild(synctype);
			            }
			            XmlNode nuser = null;
			            foreach(XmlNode u in synctype.SelectNodes("user"))
			            {
				            // The guid attribute is parsed and compared as a Guid, so differing
				            // letter case in the stored text still matches; a user element lacking
				            // the attribute would throw here.
				            if(new Guid(u.Attributes["guid"].Value)==user)
				            {
					            nuser = u;
					            // found
					            break;
				            }
			            }
			            if(nuser == null)
			            {
				            nuser = xml.CreateElement("user");
				            XmlAttribute a = xml.CreateAttribute("guid");
				            a.Value = user.ToString();
				            nuser.Attributes.Append(a);
				            synctype.AppendChild(nuser);
			            }
			            if(nuser.Attributes["id"] == null)
			            {
				            XmlAttribute a = xml.CreateAttribute("id");
				            nuser.Attributes.Append(a);
			            }
			            // An existing id is overwritten, so each user holds exactly one id per
			            // sync type on this record.
			            nuser.Attributes["id"].Value = id;

			            // all done? then update, flush, and go home
			            xsync = xml.OuterXml;
			            // The whole document is written back; if no row has this guid the update
			            // changes nothing and no error is raised.
			            qry = "update " + GetTableName(dataType) + 
				            " set xsync=@xsync where guid=@gui";
			            using(SqlCommand cmd = new SqlCommand(qry, sqlcon, tr))
			            {
				            cmd.Parameters.AddWithValue("@xsync", xsync);
				            cmd.Parameters.AddWithValue("@gui", guid);
				            cmd.ExecuteNonQuery();
			            } // using
			            // The commit makes the read and the write one unit; on failure the catch
			            // below rolls back and shows the error.
			            tr.Commit();
		            }
		            catch(Exception e) 
		            {
			            try { tr.Rollback(); } catch {}
			            MproAppEx.ShowError(e);
		            }
	            }
            }
		}

		public Guid GuidFromSyncId(MproGenericSyncType syncType, MproDataType dataType, Guid user, string id)
		{
			// for given data, key, user, service (?), check if we have an item
			// which matches the key and return the local guid
			Guid g = Guid.Empty;

			// Note that in order to have a clean logical layout
			// (and possibly future configurations), we do query all applicable
			// records and then (CPU waste) scan guids sync'ed for the given user

			if (useMpro7Net)
			{
                // In remote mode the returned object is cast to Guid; null leaves Guid.Empty.
                object o = GetMpro7NetObject("GuidFromSyncId", new string[] { "syncType", syncType.ToString(), "dataType", dataType.ToString(), "user", user.ToString(), "id", id });
                if (o != null)
                {
                    g = (Guid)o;
                }
			}
			else
			{
				// The LIKE filters only narrow the rows to those whose xsync text mentions the
				// sync type name and the user guid; the exact match is done on the parsed XML
				// below.
				string qry = "select guid,xsync from " + GetTableName(dataType) + " where xsync like '%" + 
					syncType.ToString() + "%' and xsync like '%" + 
					user.ToString() + "%'";
				DataSet ds = new DataSet();
				using(SqlDataAdapter da = new SqlDataAdapter(qry, sqlcon))
				{
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds);
				}

				foreach(DataRow dr in ds.Tables[0].Rows)
				{
					// load the sync string and compare...
					XmlDocument xml = new XmlDocument();
					// Rows reaching here have a non-null xsync, since LIKE never matches null, so
					// the string cast and LoadXml get text.
					xml.LoadXml((string)dr["xsync"]);
					XmlNode synctype = xml.DocumentElement.SelectSingleNode(syncType.ToString());
					if(synctype != null)
					{
						XmlNode nuser = null;
						foreach(XmlNode u in synctype.SelectNodes("user"))
						{
							if(new Guid(u.Attributes["guid"].Value)==user)
							{
								nuser = u;
								break;
							}
						}
						if(nuser != null)
						{
							// The external id is compared as an exact, case-sensitive string.
							if(nuser.Attributes["id"].Value == id)
							{
								// The first matching row wins and the scan stops; the query has no
								// order by, so with several matches the choice is not fixed.
								g = (Guid)dr["guid"];
								break;
							}
						}
					}
				} 
			}
            // Guid.Empty means no record holds this id for the user and sync type.
            return g;
		}	
	}
}
