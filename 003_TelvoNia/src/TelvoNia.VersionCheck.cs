/*
 * Maintains derived columns on the MproGoals goal tree and provides schema helpers, all through
 * the shared sqlcon connection. RefreshDoneVisibilityIndex walks the tree depth-first. It gathers
 * the lowercased guid text from who and creator of every goal that is not done, stores each goal's
 * list in donevisibility, and merges it upward through a ref string. RefreshSubStatus and
 * RefreshSubRisk start from a set of top goals and recurse through SetSubStatus and SetSubRisk,
 * which keep the highest choice by GetChoiceIndex, write it to substatus or subrisk, and hand it
 * to the caller. RenumberGoals rewrites idx into a dense sequence, GetTableName and
 * GetInsertAdapter build an insert-then-select adapter for an item, and CheckDatabaseVersion
 * upgrades or rejects the schema by its stored version. Every update also stamps timestamp with
 * DateTime.UtcNow.Ticks.
 */
using System;
using System.Text;
using System.Collections;

namespace TelvoNia
{
	public partial class TelvoNia
	{
        /// <summary>
        /// Recursive pass over one goal and its subtree; v is the caller's accumulator, and on
        /// return it has this goal's entries appended where absent. A Guid.Empty parent reads no
        /// row and writes nothing; it only walks the goals whose parent is Guid.Empty. Example: a
        /// goal that is not done, with who "A, b" and creator c and no children, stores "a,b,c,"
        /// and appends a, b and c to v.
        /// </summary>
        private void RefreshDoneVisibilityIndex(Guid parent, ref string v)
        {
            //First for this particular parent
            string sql = "";
            System.Data.SqlClient.SqlDataAdapter da = null;
            System.Data.DataSet ds = null;
            System.Data.DataRow dr = null;

            if (parent != Guid.Empty)
            {
                sql = "select title,who,creator,status,donevisibility,parent from MproGoals where guid=@gui";
                da = new System.Data.SqlClient.SqlDataAdapter(sql, sqlcon);
				da.SelectCommand.Parameters.AddWithValue("@gui", parent);
                ds = new System.Data.DataSet();
				da.SelectCommand.CommandTimeout = 600;
				da.Fill(ds,"goal");
                // Rows[0] throws IndexOutOfRangeException when no goal has this guid, so the guid
                // must exist.
                dr = ds.Tables["goal"].Rows[0];
            }

            //First figure out if this goal is top level
            if (dr != null)
            {
                // A null or Guid.Empty parent column marks a top-level goal; for such a goal the
                // caller's accumulator is cleared before this goal merges into it.
                if (dr["parent"] == DBNull.Value || ((Guid)dr["parent"]) == Guid.Empty)
                {
                    v = "";
                }
            }

            // Filled first by the recursive calls below with the descendants' entries, then with
            // this goal's own who and creator, so a goal's list also covers its subtree.
            string myVisibility = "";

            //now do for sub goals
            sql = "select title,guid,who,creator,status,donevisibility,parent from MproGoals where parent=@gui and deleted=0";
            da = new System.Data.SqlClient.SqlDataAdapter(sql, sqlcon);
			da.SelectCommand.Parameters.AddWithValue("@gui", parent);
            ds = new System.Data.DataSet();
			da.SelectCommand.CommandTimeout = 600;
			da.Fill(ds,"goal");
            foreach (System.Data.DataRow drow in ds.Tables["goal"].Rows)
            {
                // Each child refreshes and writes its own row before its entries are appended here
                // through the ref argument.
                RefreshDoneVisibilityIndex((Guid)drow["guid"], ref myVisibility);
            }

            //Now finish with parent
            System.Data.SqlClient.SqlTransaction trans;
            System.Data.SqlClient.SqlCommand cmd;
            Exception r;
            string[] r2;
			if (parent != Guid.Empty) {
				// A done goal gets an empty donevisibility and adds nothing to v, though its
				// descendants were still refreshed above; the cast needs status to be non-null.
				if ((Guid)dr["status"] != goalDoneGuid) {
					if (dr["who"] != DBNull.Value) {
						// who holds comma-separated guid text; each piece is trimmed and
						// lowercased, and blank pieces are skipped.
						string[] c = ((string)dr["who"]).Split(',');
						foreach (string s in c) {
							string l = s.Trim().ToLower();
							if (l == "")
							{
								continue;
							}
						    // Parsing is used only to skip the empty guid; the trimmed text l, not
						    // x, is what gets appended, and text that is not a guid makes the
						    // constructor throw.
						    Guid x = new Guid(l);
                            if (x == Guid.Empty) {
                                continue;
						    }
						    // Duplicates are filtered by a substring search over the list built so
						    // far.
						    if (myVisibility.IndexOf(l) == -1)
						        myVisibility = myVisibility + l + ",";
						}
					}
					if (dr["creator"] != DBNull.Value) {
						if ((Guid)dr["creator"] != Guid.Empty) {
							// Guid.ToString yields the lowercase hyphenated form, matching the
							// lowercased who entries.
							string s = ((Guid)dr["creator"]).ToString().Trim().ToLower();
							if (myVisibility.IndexOf(s) == -1)
								myVisibility = myVisibility + s + ",";
						}
					}
					// The row is written only when the stored list differs, so timestamp is not
					// bumped for an unchanged list.
					if (dr["donevisibility"] == DBNull.Value || (string)dr["donevisibility"] != myVisibility) {
						sql = "update MproGoals set donevisibility=@v,timestamp=@ticks where guid=@gui";
						// Each write runs in its own transaction; a failure is rolled back,
						// reported through ShowError, and the walk carries on.
						trans = sqlcon.BeginTransaction();
						try {
							cmd = new System.Data.SqlClient.SqlCommand(sql, sqlcon, trans);
							cmd.Parameters.AddWithValue("@v", myVisibility);
							cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
							cmd.Parameters.AddWithValue("@gui", parent);
							cmd.ExecuteNonQuery();
							trans.Commit();
						} catch (Exception e) {
							r = e;
							try {
								trans.Rollback();
							} catch {
							}
							MproAppEx.ShowError(r);
						}
					}
					// The trailing comma leaves an empty last piece, which is skipped while
					// merging into the caller's list.
					r2 = myVisibility.Split(',');
					for (int i = 0; i < r2.Length; i++) {
						if (r2[i] == "")
						{
							continue;
						}
						if (v.IndexOf(r2[i]) == -1)
							v = v + r2[i] + ",";
					}
				} else {
					    // A done goal's list is cleared on every pass, without comparing it to the
					    // stored value.
					    sql = "update MproGoals set donevisibility=@v,timestamp=@ticks where guid=@gui";
					    trans = sqlcon.BeginTransaction();
					    try {
						    cmd = new System.Data.SqlClient.SqlCommand(sql, sqlcon, trans);
						    cmd.Parameters.AddWithValue("@v", "");
						    cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
						    cmd.Parameters.AddWithValue("@gui", parent);
						    cmd.ExecuteNonQuery();
						    trans.Commit();
					    } catch (Exception e) {
						    r = e;
						    try {
							    trans.Rollback();
						    } catch {
						    }
						    MproAppEx.ShowError(r);
					    }
				}
			}
        }

        /// <summary>
        /// For each row of topGoals' "goals" table (guid column required), stores in substatus the
        /// highest-ranked status found among its descendants. The top goal's own status is not
        /// folded in here, unlike in SetSubStatus.
        /// </summary>
        private void RefreshSubStatus(System.Data.DataSet topGoals)
        {
            foreach (System.Data.DataRow drow in topGoals.Tables["goals"].Rows)
            {
                Guid risk = Guid.Empty;
                string sql = "select guid from MproGoals where parent=@gui and deleted=0";
                using (var da = new System.Data.SqlClient.SqlDataAdapter(sql, sqlcon)) {
					da.SelectCommand.Parameters.AddWithValue("@gui", (Guid)drow["guid"]);
					var ds = new System.Data.DataSet();
					da.SelectCommand.CommandTimeout = 600;
					da.Fill(ds,"goals");
					foreach (System.Data.DataRow drow2 in ds.Tables["goals"].Rows)
					{
						Guid c = Guid.Empty;
						// c starts empty so each child reports the maximum over its own subtree
						// including itself.
						SetSubStatus((Guid)drow2["guid"], ref c);
						// Only a strictly higher GetChoiceIndex replaces the current value, so on
						// ties the earlier child's choice stays.
						if (GetChoiceIndex(c) > GetChoiceIndex(risk))
						{
							risk = c;
						}
					}

					// Written even when the goal has no children, in which case Guid.Empty is
					// stored.
					sql = "update MproGoals set substatus=@s,timestamp=@ticks where guid=@gui";
					using (var trans = sqlcon.BeginTransaction()) {
						try {
							using (var cmd = new System.Data.SqlClient.SqlCommand(sql, sqlcon, trans)) {
								cmd.Parameters.AddWithValue("@s", risk);
								cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
								cmd.Parameters.AddWithValue("@gui", drow["guid"]);
								cmd.ExecuteNonQuery();
							}
							trans.Commit();
						} catch (Exception e) {
							try {
								trans.Rollback();
							} catch {
							}
							MproAppEx.ShowError(e);
						}
					}
				}
            }
        }
        
        /// <summary>
        /// stat is both input and output. The substatus written for guid is the maximum of the
        /// incoming stat and all descendants' results. Afterwards the goal's own status is also
        /// compared, so the caller receives the maximum including this goal. Example: children
        /// return ranks 2 and 5 and the own status ranks 3, so substatus gets the rank-5 choice and
        /// stat returns it.
        /// </summary>
        private void SetSubStatus(Guid guid, ref Guid stat)
        {
            string sql = "select guid from MproGoals where parent=@gui and deleted=0";
			Guid c;
			using (var da = new System.Data.SqlClient.SqlDataAdapter(sql, sqlcon)) {
				da.SelectCommand.Parameters.AddWithValue("@gui", guid);
				var ds = new System.Data.DataSet();
				da.SelectCommand.CommandTimeout = 600;
				da.Fill(ds,"goals");
				foreach (System.Data.DataRow drow in ds.Tables["goals"].Rows) {
                    c = Guid.Empty;
                    SetSubStatus((Guid)drow["guid"], ref c);
					if (GetChoiceIndex(c) > GetChoiceIndex(stat))
						stat = c;
				}
			}
            // Committed per goal, so a failure deep in the tree leaves the rows written so far in
            // place.
            sql = "update MproGoals set substatus=@s,timestamp=@ticks where guid=@gui";
			using (var trans = sqlcon.BeginTransaction()) {
				try {
					using (var cmd = new System.Data.SqlClient.SqlCommand(sql, sqlcon, trans)) {
						cmd.Parameters.AddWithValue("@s", stat);
						cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
						cmd.Parameters.AddWithValue("@gui", guid);
						cmd.ExecuteNonQuery();
					}
					trans.Commit();
				} catch (Exception e) {
					try {
						trans.Rollback();
					} catch {
					}
					MproAppEx.ShowError(e);
				}
			}

            // The own status is read after the update, so it raises only the value returned to the
            // caller, never this goal's own substatus; the unboxing requires a non-null status.
            sql = "select status from MproGoals where guid=@gui";
            using (System.Data.SqlClient.SqlCommand cmd2 = new System.Data.SqlClient.SqlCommand(sql, sqlcon)) {
                cmd2.Parameters.AddWithValue("@gui", guid);
                c = (Guid)cmd2.ExecuteScalar();
                if (GetChoiceIndex(c) > GetChoiceIndex(stat))
                {
                    stat = c;
                }
            }
        }

        /// <summary>
        /// Same computation as SetSubStatus, but every read and write is enlisted in trans and
        /// nothing is committed or rolled back here. The caller owns the transaction, and any
        /// exception is rethrown to it.
        /// </summary>
        private void SetSubStatus(Guid guid, ref Guid stat, System.Data.SqlClient.SqlTransaction trans)
        {
            try {
                string sql = "select guid from MproGoals where parent=@gui and deleted=0";
                Guid c;
                using (var da = new System.Data.SqlClient.SqlDataAdapter(sql, sqlcon)) {
                    // SqlClient requires a command on a connection with a pending local
                    // transaction to carry that transaction, or execution fails with
                    // InvalidOperationException.
                    da.SelectCommand.Transaction = trans;
                    da.SelectCommand.Parameters.AddWithValue("@gui", guid);
                    var ds = new System.Data.DataSet();
                    da.SelectCommand.CommandTimeout = 600;
                    da.Fill(ds,"goals");
                    foreach (System.Data.DataRow drow in ds.Tables["goals"].Rows) {
                        c = Guid.Empty;
                        SetSubStatus((Guid)drow["guid"], ref c, trans);
                        if (GetChoiceIndex(c) > GetChoiceIndex(stat))
                            stat = c;
                    }
                }
                sql = "update MproGoals set substatus=@s,timestamp=@ticks where guid=@gui";
                using (var cmd = new System.Data.SqlClient.SqlCommand(sql, sqlcon, trans)) {
                    cmd.Parameters.AddWithValue("@s", stat);
                    cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                    cmd.Parameters.AddWithValue("@gui", guid);
                    cmd.ExecuteNonQuery();
                }

                sql = "select status from MproGoals where guid=@gui";
                using (var cmd2 = new System.Data.SqlClient.SqlCommand(sql, sqlcon, trans)) {
                    cmd2.Parameters.AddWithValue("@gui", guid);
                    c = (Guid)cmd2.ExecuteScalar();
                    if (GetChoiceIndex(c) > GetChoiceIndex(stat))
                    {
                        stat = c;
                    }
                }
            } catch (Exception e) {
                throw e;
            }
        }
        
        /// <summary>
        /// Mirrors RefreshSubStatus for the risk column: each top goal's subrisk becomes the
        /// highest-ranked risk among its descendants, and Guid.Empty when it has none.
        /// </summary>
        private void RefreshSubRisk(System.Data.DataSet topGoals)
        {
            foreach (System.Data.DataRow drow in topGoals.Tables["goals"].Rows)
            {
                Guid risk = Guid.Empty;
                string sql = "select guid from MproGoals where parent=@gui and deleted=0";
                using (var da = new System.Data.SqlClient.SqlDataAdapter(sql, sqlcon)) {
					da.SelectCommand.Parameters.AddWithValue("@gui", (Guid)drow["guid"]);
					var ds = new System.Data.DataSet();
					da.SelectCommand.CommandTimeout = 600;
					da.Fill(ds,"goals");
					foreach (System.Data.DataRow drow2 in ds.Tables["goals"].Rows)
					{
						Guid c = Guid.Empty;
						// c starts empty so the child returns its subtree maximum including its
						// own risk.
						SetSubRisk((Guid)drow2["guid"], ref c);
						if (GetChoiceIndex(c) > GetChoiceIndex(risk))
						{
							risk = c;
						}
					}

					sql = "update MproGoals set subrisk=@s,timestamp=@ticks where guid=@gui";
					using (var trans = sqlcon.BeginTransaction()) {
						try {
							using (var cmd = new System.Data.SqlClient.SqlCommand(sql, sqlcon, trans)) {
								cmd.Parameters.AddWithValue("@s", risk);
								cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
								cmd.Parameters.AddWithValue("@gui", drow["guid"]);
								cmd.ExecuteNonQuery();
							}
							trans.Commit();
						} catch (Exception e) {
							try {
								trans.Rollback();
							} catch {
							}
							MproAppEx.ShowError(e);
						}
					}
				}
            }
        }
        
        /// <summary>
        /// Same shape as SetSubStatus over risk and subrisk: the written subrisk covers the
        /// incoming risk and the descendants, and the returned risk also includes this goal's own
        /// risk.
        /// </summary>
        private void SetSubRisk(Guid guid, ref Guid risk)
        {
            string sql = "select guid from MproGoals where parent=@gui and deleted=0";
			Guid c;
			using (var da = new System.Data.SqlClient.SqlDataAdapter(sql, sqlcon)) {
				da.SelectCommand.Parameters.AddWithValue("@gui", guid);
				var ds = new System.Data.DataSet();
				da.SelectCommand.CommandTimeout = 600;
				da.Fill(ds,"goals");
				foreach (System.Data.DataRow drow in ds.Tables["goals"].Rows) {
                    c = Guid.Empty;
                    SetSubRisk((Guid)drow["guid"], ref c);
					if (GetChoiceIndex(c) > GetChoiceIndex(risk))
						risk = c;
				}
			}
            // Each goal's subrisk commits separately; a failure is rolled back, reported, and the
            // recursion still returns a value.
            sql = "update MproGoals set subrisk=@s,timestamp=@ticks where guid=@gui";
			using (var trans = sqlcon.BeginTransaction()) {
				try {
					using (var cmd = new System.Data.SqlClient.SqlCommand(sql, sqlcon, trans)) {
						cmd.Parameters.AddWithValue("@s", risk);
						cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
						cmd.Parameters.AddWithValue("@gui", guid);
						cmd.ExecuteNonQuery();
					}
					trans.Commit();
				} catch (Exception e) {
					try {
						trans.Rollback();
					} catch {
					}
					MproAppEx.ShowError(e);
				}
			}

            // Read after the update, so the goal's own risk reaches only the caller; a null risk
            // fails the unboxing.
            sql = "select risk from MproGoals where guid=@gui";
            using (System.Data.SqlClient.SqlCommand cmd2 = new System.Data.SqlClient.SqlCommand(sql, sqlcon)) {
                cmd2.Parameters.AddWithValue("@gui", guid);
                c = (Guid)cmd2.ExecuteScalar();
                if (GetChoiceIndex(c) > GetChoiceIndex(risk))
                {
                    risk = c;
                }
            }
        }

        /// <summary>
        /// Transaction-enlisted variant of SetSubRisk; it has no catch, so failures go to the
        /// caller, which owns trans and decides on commit or rollback.
        /// </summary>
        private void SetSubRisk(Guid guid, ref Guid risk, System.Data.SqlClient.SqlTransaction trans)
        {
            string sql = "select guid from MproGoals where parent=@gui and deleted=0";
            Guid c;
            using (var da = new System.Data.SqlClient.SqlDataAdapter(sql, sqlcon)) {
                da.SelectCommand.Transaction = trans;
                da.SelectCommand.Parameters.AddWithValue("@gui", guid);
                var ds = new System.Data.DataSet();
                da.SelectCommand.CommandTimeout = 600;
                da.Fill(ds,"goals");
                foreach (System.Data.DataRow drow in ds.Tables["goals"].Rows) {
                    c = Guid.Empty;
                    SetSubRisk((Guid)drow["guid"], ref c, trans);
                    if (GetChoiceIndex(c) > GetChoiceIndex(risk))
                        risk = c;
                }
            }
            sql = "update MproGoals set subrisk=@s,timestamp=@ticks where guid=@gui";
            using (var cmd = new System.Data.SqlClient.SqlCommand(sql, sqlcon, trans)) {
                cmd.Parameters.AddWithValue("@s", risk);
                cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
                cmd.Parameters.AddWithValue("@gui", guid);
                cmd.ExecuteNonQuery();
            }

            sql = "select risk from MproGoals where guid=@gui";
            using (System.Data.SqlClient.SqlCommand cmd2 = new System.Data.SqlClient.SqlCommand(sql, sqlcon, trans)) {
                cmd2.Parameters.AddWithValue("@gui", guid);
                c = (Guid)cmd2.ExecuteScalar();
                if (GetChoiceIndex(c) > GetChoiceIndex(risk)) {
                    risk = c;
                }
            }
        }
        
        /// <summary>
        /// Rewrites idx for the live children of parent as 0, 1, 2 and so on, in their current idx
        /// order, recursing depth-first. Example: siblings with idx 3, 7 and 10 become 0, 1 and 2.
        /// </summary>
        private void RenumberGoals(Guid parent)
        {
            string sql = "select guid,parent from MproGoals where parent=@prnt and deleted=0 order by idx";
            System.Data.DataSet ds = new System.Data.DataSet();
			using (var da = new System.Data.SqlClient.SqlDataAdapter(sql, sqlcon)) {
				da.SelectCommand.Parameters.AddWithValue("@prnt", parent);
				da.SelectCommand.CommandTimeout = 600;
				da.Fill(ds);
				int sort = 0;
                System.Data.SqlClient.SqlTransaction trans;
				foreach (System.Data.DataRow dr in ds.Tables[0].Rows) {
					// Each child's own subtree is renumbered before the child's idx is written.
					RenumberGoals((Guid)dr["guid"]);
					trans = sqlcon.BeginTransaction();
					// The using disposes the transaction after commit or rollback. A failed update
					// is reported, and sort still advances, leaving that slot unused.
					using (trans) {
						sql = "update MproGoals set idx=@idx,timestamp=@ticks where guid=@gui";
						try {
							using (var cmd = new System.Data.SqlClient.SqlCommand(sql, sqlcon, trans)) {
								cmd.Parameters.AddWithValue("@idx", sort);
								cmd.Parameters.AddWithValue("@ticks", DateTime.UtcNow.Ticks);
								cmd.Parameters.AddWithValue("@gui", (Guid)dr["guid"]);
								cmd.ExecuteNonQuery();
							}
							trans.Commit();
						} catch (Exception e) {
							try {
								trans.Rollback();
							} catch {
							}
							MproAppEx.ShowError(e);
						}
					}
					sort++;
				}
			}
        }
        
        /// <summary>
        /// Maps an item type to its table name; any type not listed yields an empty string.
        /// </summary>
        private string GetTableName(MproDataType type)
        {
            string table = "";
            switch (type) {
                case MproDataType.Goal:
                    table = "MproGoals";
                    break;
                case MproDataType.Event:
                    table = "MproEvents";
                    break;
                case MproDataType.Progress:
                    table = "MproProgress";
                    break;
                case MproDataType.Resource:
                    table = "MproResources";
                    break;
                case MproDataType.Todo:
                    table = "MproTodos";
                    break;
                case MproDataType.Document:
                    table = "MproDocuments";
                    break;
                case MproDataType.Calendar:
                    table = "MproCalendarItems";
                    break;
                case MproDataType.Report:
                    table = "MproReports";
                    break;
                case MproDataType.List:
                    table = "MproLists";
                    break;
                case MproDataType.Choice:
                    table = "MproChoices";
                    break;
                case MproDataType.Criteria:
                    table = "MproCriteria";
                    break;
                case MproDataType.Filter:
                    table = "MproFilters";
                    break;
                case MproDataType.View:
                    table = "MproViews";
                    break;
                case MproDataType.TimeCard:
                    table = "MproTimeCards";
                    break;
                case MproDataType.Group:
                    table = "MproGroups";
                    break;
                case MproDataType.Feedback:
                    table = "MproFeedbacks";
                    break;
                case MproDataType.Recognition:
                    table = "MproRecognitions";
                    break;
                case MproDataType.Generic:
                    table = "MproGeneric";
                    break;
                case MproDataType.CalcField:
                    table = "MproCalcFields";
                    break;
                case MproDataType.Alert:
                    table = "MproAlerts";
                    break;
                case MproDataType.AlertUser:
                    table = "MproAlertUsers";
                    break;
            }
            return table;
        }

        private System.Data.SqlClient.SqlDataAdapter GetInsertAdapter(MproItem item, Guid g)
        {
            Guid guid = g;
            if (guid == Guid.Empty) {
                guid = Guid.NewGuid();
            }
            
            //Add the dataadapter, in addition to the system internals, simply add all the fieldnames.
            //Note: Param names can't have special characters like '.', so we use indexes instead.
            var sql = new StringBuilder();
            sql.Append("insert into ");
            string table = GetTableName(item.DataType);
            sql.Append(table);
            sql.Append(" (guid,datatype,deleted,system,");
            // Field names go into the SQL text as they are, and their values are bound to @p0, @p1
            // and so on in the same order.
            System.Collections.ArrayList fields = item.GetFields();
            for (int i = 0; i < fields.Count; i++) {
                sql.Append((string)fields[i]);
                if (i < fields.Count - 1)
                    sql.Append(",");
            }
            sql.Append(") values (@gui,@dtype,0,0,");
            for (int i = 0; i < fields.Count; i++) {
                string p = "@p" + i;
                sql.Append(p);
                if (i < fields.Count - 1)
                    sql.Append(",");
            }
            sql.Append("); select * from ");
            sql.Append(table);
            sql.Append(" where guid=@gui");

            string insert = sql.ToString();
            var insertda = new System.Data.SqlClient.SqlDataAdapter(insert, sqlcon);
            insertda.SelectCommand.Parameters.Clear();
            insertda.SelectCommand.Parameters.AddWithValue("@gui", guid);
            // datatype is stored as the enum member's name.
            insertda.SelectCommand.Parameters.AddWithValue("@dtype", item.DataType.ToString());
            for (int i = 0; i < fields.Count; i++) {
                string p = "@p" + i;
				object val = item.GetVal((string)fields[i]);
				// Date fields are converted to UTC before binding; the value must be a boxed
				// DateTime for the cast.
				if (item.GetFieldInfo((string)fields[i]).FieldType == FieldInfo.FieldDataType.Date) {
					val = MproAppEx_.ToUniversalTime((DateTime)val);
				}
                insertda.SelectCommand.Parameters.AddWithValue(p, val);
            }
            return insertda;
        }
        
        /// <summary>
        /// COL_LENGTH returns null when the table or column is absent, and Coalesce turns that into
        /// 0. A 0 means a fresh install and upgrades from 0. A lower stored version upgrades from
        /// that version, and a higher one shows a version error. The analysis flags are refreshed
        /// in every case, and exceptions are rethrown to the caller.
        /// </summary>
        private void CheckDatabaseVersion()
        {
            try {
                int col = 0;
                int version = 0;

                string sql = "Select Coalesce(Col_length('TelvoNia','version'),0)";
				using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, sqlcon)) {
					col = (int)cmd.ExecuteScalar();
					if (col > 0) {
						// top 1 with no order by reads whichever row comes first, and the cast
						// needs a non-null int.
						sql = "select top 1 version from TelvoNia";
                        cmd.CommandText = sql;
						version = (int)cmd.ExecuteScalar();
					}
				}
                if (col == 0) {
                    //The TelvoNia table itself doesn't exist, must be a fresh install
                    //Create this table like all the others
                    UpgradeDatabase(0);
                } else if (version < databaseVersion) {
                    UpgradeDatabase(version);
                } else if (version > databaseVersion) {
                    MproAppEx.ShowVersionError();
                }
                // Set after any upgrade, so the flags describe the schema as it stands now.
                MproAppEx.AnalysisExists = AnalysisExists();
                MproAppEx.AnalysisV3Exists = AnalysisV3Exists();
                MproAppEx.AnalysisV4Exists = AnalysisV4Exists();
            } catch (Exception e) {
                throw e;
            }
        }

        private bool AnalysisV4Exists()
        {
            bool exists = false;
            // The presence of column userdate51 on MproGoals is what sets this flag; COL_LENGTH
            // gives 0 through Coalesce when the column is absent.
            string sql = "Select Coalesce(Col_length('MproGoals','userdate51'),0)";
            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, sqlcon)) {
                int col = (int)cmd.ExecuteScalar(); ;
                if (col > 0) {
                    exists = true;
                }
            }
            return exists;
        }
	}

}
