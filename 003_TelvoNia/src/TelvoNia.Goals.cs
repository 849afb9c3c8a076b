/*
 * Reads and updates rows of the MproGoals table, either over direct SQL on the shared connection
 * sqlcon or, when useMpro7Net is set, by forwarding each call to the mpro7Net remote service.
 * UpdateGoal writes only the fields listed in goal.Changed, audits them, runs ProcessGoalUpdate
 * inside one transaction and then raises onItemUpdated. The Get methods build one select string
 * step by step from the active user, the active group and a hide-done flag, and fill a table named
 * "goals". The Ex variants repeat that logic but select only the caller's column list.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Data.Common;

namespace TelvoNia
{
	/// <summary>
	/// Thie is the database component of Mission Pro
	/// </summary>
	public partial class TelvoNia
	{
		#region public methods

		/// <summary>
		/// Update the passed items in the db
		/// </summary>
		public void UpdateGoal(MproGoal goal)
		{
			bool sendSpecial = false; // indicates whether the generic event has already been sent to clients, therefore they don't need to receive a specific one for this item

			if ( useMpro7Net )
			{
				LogMpro7NetStart("UpdateGoal", goal.Id.ToString());
				// Remote path: the changed values and their FieldInfo entries are serialized as
				// two lists in the same order, so the service can pair each value with its field
				// by position.
				ArrayList changedValues = new ArrayList();
				foreach ( FieldInfo field in goal.Changed )
				{
					changedValues.Add(goal.Dr[field.FieldName]);
				}
				mpro7Net.UpdateGoal(mpro7NetGuid, SerializeArrayList(changedValues), SerializeArrayList(goal.Changed), goal.Id);
				// Cached entries for this goal are cleared so the next read fetches fresh data
				// rather than the state before the update.
				loadedItems[goal.Id] = null;
				goalTrendIndicators[goal.Id] = null;
				LogMpro7NetEnd();
			}
			else
			{
				ArrayList changed = goal.Changed;
				// With nothing changed, the method returns before any SQL runs, so no event is
				// raised either.
				if (changed.Count == 0)
					return;

				SqlCommand cmd = new SqlCommand("",sqlcon);
				// The timestamp column is always set to the current UTC tick count, which is why
				// every changed field is appended after a leading comma.
				string sql = "update MproGoals set timestamp=@ticks,";
				cmd.Parameters.AddWithValue("@ticks",DateTime.UtcNow.Ticks);
				//build up the update statement
				int i = 0;
				foreach ( FieldInfo field in changed )
				{
					if ( i > 0 )
						sql += ",";
					// Each changed field gets its own numbered parameter; with Changed = [title,
					// status] the text becomes "update MproGoals set
					// timestamp=@ticks,title=@d0,status=@d1 where guid=@gui".
					string assn = "@d" + i;
					sql += field.FieldName + "=" + assn;
					cmd.Parameters.AddWithValue(assn,goal.Dr[field.FieldName]);
					i++;
				}
				//finally add in the goal guid
				sql += " where guid=@gui";
				cmd.Parameters.AddWithValue("@gui", goal.Id);

				// The update, the audit entries and ProcessGoalUpdate share this one transaction,
				// so they are committed or rolled back together.
				SqlTransaction trans = sqlcon.BeginTransaction();

				try	
				{
					cmd.CommandText = sql;
					// SqlClient requires a command on a connection with a pending local
					// transaction to be enlisted in it, otherwise ExecuteNonQuery throws.
					cmd.Transaction = trans;
					//execute the dynamic sql update of the goal
					cmd.ExecuteNonQuery();
					//now we need to audit each changed field
					if ( MproAppEx.EnableAudit )
					{
						foreach ( FieldInfo field in changed )
						{
							// One MproAudit is built per changed field, passing the open
							// transaction and the field's value as rendered by DataToString.
							MproAudit audit = new MproAudit(MproDataType.Goal,goal.Id,MproAppEx.LoginUser,field.FieldName,
								MproAuditEntryType.Update,DataToString(field,goal.Dr),trans,this);
						}
					}
					//other database operations interested in update of goal
					ProcessGoalUpdate(goal,trans,ref sendSpecial);
					// The cached trend indicator for this goal is cleared before the commit;
					// ProcessGoalUpdate may have set sendSpecial to true through its ref argument.
					goalTrendIndicators[goal.Id] = null;
					trans.Commit();
				}
				catch (Exception e )
				{
					// A failure during rollback is swallowed so that the original exception is
					// still the one shown to the user.
					try
					{
						trans.Rollback();
					}
					catch {}
					MproAppEx.ShowError(e);
				}
			}
			
			//raise a database event to inform clients the item has been changed
			if ( MproAppEx.EnableDatabaseEvents )
			{
				// This event block runs after either branch, whether the transaction committed or
				// rolled back. When sendSpecial is true, a generic Any event with an empty guid
				// goes out in place of the goal-specific one.
				if ( sendSpecial )
				{
					onItemUpdated(this,new MproItemEventArgs(MproDataType.Any,Guid.Empty,MproAuditEntryType.Update));
				}
				else
				{
					onItemUpdated(this,new MproItemEventArgs(MproDataType.Goal,goal.Id,MproAuditEntryType.Update));
				}
			}
		}

		/// <summary>
		/// Called by a client to load the given goal
		/// </summary>
		public void LoadGoal(MproGoal goal, Guid guid, SqlTransaction trans)
		{
			// Fills the goal's data row from the single row whose guid matches, running the select
			// inside the caller's transaction.
			DataSet ds = new DataSet();
			//issue the search for goal matching guid
			string select = "select * from MproGoals where guid='" + guid.ToString() + "'";
			using ( SqlDataAdapter da = new SqlDataAdapter(select,sqlcon) )
			{
				//set the command transaction to be passed one so we are not caught in a transaction deadlock
				da.SelectCommand.Transaction = trans;
				// CommandTimeout is in seconds, so the select may run for up to ten minutes.
				da.SelectCommand.CommandTimeout= 600;
				da.Fill(ds);
			}

			// If no row matches the guid, indexing Rows[0] throws; the goal's Dr is replaced only
			// on success.
			goal.Dr = ds.Tables[0].Rows[0];
		}


		/// <summary>
		/// Returnt the goals that have no parents
		/// </summary>
		public DataSet GetTopLevelGoals(bool visible, bool hideDone)
		{
			// Returns goals that have no parent, filtered by visibility when visible is true,
			// ordered by idx.
			DataSet ds = null;

			if ( useMpro7Net )
			{
				LogMpro7NetStart("GetTopLevelGoals", "");
				// The remote result is converted by GetRemoteDataSet, with the call wrapped in the
				// start and end logging used by UpdateGoal.
				ds = GetRemoteDataSet(mpro7Net.GetTopLevelGoals(mpro7NetGuid, visible, hideDone));
				LogMpro7NetEnd();
			}
			else
			{
				ds = new DataSet();
				//special case the year goals, these are identified as having an empty guid and we need to find those
				string sel = "select * from MproGoals where deleted=0 and (parent is null or parent=@empty)";
				// Set only when the select text refers to @done, so the parameter is added only
				// when the query uses it.
				bool hideDoneX = false;

				if ( visible )
				{
					// When the active user and the active group are both the system-wide ones, no
					// visibility clause is added; only done goals can be filtered out by status
					// and substatus.
					if ( IsSystemAllResource(MproAppEx.ActiveUser) && MproAppEx.ActiveGroup == systemAllGroup )
					{
						if ( hideDone )
						{
							sel += " and status<>@done and substatus<>@done";
							hideDoneX = true;
						}
					}
					else if ( IsSystemAllResource(MproAppEx.ActiveUser) )
					{
						// A system-wide user viewing a specific group sees goals whose visibility
						// text contains the group, the everybody id, or any member's guid. If the
						// group has no members, no visibility clause is added at all.
						DataSet dsx = GetGroupUsers(MproAppEx.ActiveGroup,false);
						if ( dsx.Tables["resource"] != null && dsx.Tables["resource"].Rows.Count > 0 )
						{
							// Example with group G and members M1, M2, hideDone false: "and
							// (visibility like '%G%' or visibility like '%ALL%'  or visibility
							// like '%M1%' or visibility like '%M2%')". The donevisibility column
							// is matched in place of visibility when hideDone is true.
							sel += " and (";

							// Active Group
							if ( MproAppEx.ActiveGroup != systemAllGroup )
							{
								if ( hideDone )
								{
									sel += "donevisibility like '%" + MproAppEx.ActiveGroup.ToString() + "%' or ";
								}
								else
									sel += "visibility like '%" + MproAppEx.ActiveGroup.ToString() + "%' or ";
							}

							//Everybody
							if ( hideDone )
							{
								sel += "donevisibility like '%" + systemAllUser.ToString() + "%' ";
							}
							else
								sel += "visibility like '%" + systemAllUser.ToString() + "%' ";

							//Group children
							foreach ( DataRow dr in dsx.Tables["resource"].Rows )
							{
								sel += " or ";
								if ( hideDone )
								{
									sel += "donevisibility like '%" + ((Guid)dr["guid"]).ToString() + "%'";
								}
								else
									sel += "visibility like '%" + ((Guid)dr["guid"]).ToString() + "%'";
							}

							sel += ")";
						}
					}
					else
					{
						// An ordinary user sees goals visible to their own group (when they have
						// one), to everybody, or to themselves. The last term has no trailing " or
						// ", so the parenthesis closes cleanly.
						sel += " and (";

						//Active Users Group
						if ( MproAppEx.ActiveUsersGroup != System.Guid.Empty )
						{
							if ( hideDone )
							{
								sel += "donevisibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
							}
							else
								sel += "visibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
						}

						//everybody
						if ( hideDone )
						{
							sel += "donevisibility like '%" + systemAllUser.ToString() + "%' or ";
						}
						else
							sel += "visibility like '%" + systemAllUser.ToString() + "%' or ";
						
						//user
						if ( hideDone )
						{
							sel += "donevisibility like '%" + MproAppEx.ActiveUser + "%'";
						}
						else
							sel += "visibility like '%" + MproAppEx.ActiveUser + "%'";

						sel += ")";
					}
				}

				// Parameters are added after the text is complete; @empty is always needed by the
				// top-level parent test.
				sel += " order by idx";
				using ( SqlDataAdapter da = new SqlDataAdapter(sel,sqlcon) )
				{
					da.SelectCommand.Parameters.AddWithValue("@empty",System.Guid.Empty);
					if ( hideDoneX )
					{
						da.SelectCommand.Parameters.AddWithValue("@done",goalDoneGuid);
					}
					da.SelectCommand.CommandTimeout= 600;
					da.Fill(ds,"goals");
				}
			}
			return ds;
		}



		/// <summary>
		/// Returnt the goals that have no parents
		/// </summary>
		public DataSet GetTopLevelGoalsEx(bool visible, bool hideDone, string fields)
		{
			// Same selection rules as GetTopLevelGoals, but only the columns in fields are
			// returned.
			DataSet ds = null;
			if ( useMpro7Net )
			{
				// The remote call passes each argument as a name and string value pair.
				ds = GetMpro7NetDataSet("GetTopLevelGoalsEx","visible",visible.ToString(),"hideDone",hideDone.ToString(),"fields",fields);
			}
			else
			{
				ds = new DataSet();
				//special case the year goals, these are identified as having an empty guid and we need to find those
				string sel = "select " + fields + " from MproGoals where deleted=0 and (parent is null or parent=@empty)";
				bool hideDoneX = false;

				if ( visible )
				{
					if ( IsSystemAllResource(MproAppEx.ActiveUser) && MproAppEx.ActiveGroup == systemAllGroup )
					{
						if ( hideDone )
						{
							sel += " and status<>@done and substatus<>@done";
							hideDoneX = true;
						}
					}
					else if ( IsSystemAllResource(MproAppEx.ActiveUser) )
					{
						DataSet dsx = GetGroupUsers(MproAppEx.ActiveGroup,false);
						if ( dsx.Tables["resource"] != null && dsx.Tables["resource"].Rows.Count > 0 )
						{
							sel += " and (";

							// Active Group
							if ( MproAppEx.ActiveGroup != systemAllGroup )
							{
								if ( hideDone )
								{
									sel += "donevisibility like '%" + MproAppEx.ActiveGroup.ToString() + "%' or ";
								}
								else
									sel += "visibility like '%" + MproAppEx.ActiveGroup.ToString() + "%' or ";
							}

							//Everybody
							if ( hideDone )
							{
								sel += "donevisibility like '%" + systemAllUser.ToString() + "%' ";
							}
							else
								sel += "visibility like '%" + systemAllUser.ToString() + "%' ";

							//Group children
							foreach ( DataRow dr in dsx.Tables["resource"].Rows )
							{
								sel += " or ";
								if ( hideDone )
								{
									sel += "donevisibility like '%" + ((Guid)dr["guid"]).ToString() + "%'";
								}
								else
									sel += "visibility like '%" + ((Guid)dr["guid"]).ToString() + "%'";
							}

							sel += ")";
						}
					}
					else
					{
						sel += " and (";

						//Active Users Group
						if ( MproAppEx.ActiveUsersGroup != System.Guid.Empty )
						{
							if ( hideDone )
							{
								sel += "donevisibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
							}
							else
								sel += "visibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
						}

						//everybody
						if ( hideDone )
						{
							sel += "donevisibility like '%" + systemAllUser.ToString() + "%' or ";
						}
						else
							sel += "visibility like '%" + systemAllUser.ToString() + "%' or ";

						//user
						if ( hideDone )
						{
							sel += "donevisibility like '%" + MproAppEx.ActiveUser + "%'";
						}
						else
							sel += "visibility like '%" + MproAppEx.ActiveUser + "%'";

						sel += ")";
					}
				}

				sel += " order by idx";
				using ( SqlDataAdapter da = new SqlDataAdapter(sel,sqlcon) )
				{
					da.SelectCommand.Parameters.AddWithValue("@empty",System.Guid.Empty);
					if ( hideDoneX )
					{
						da.SelectCommand.Parameters.AddWithValue("@done",goalDoneGuid);
					}
					da.SelectCommand.CommandTimeout= 600;
					da.Fill(ds,"goals");
				}
			}
			return ds;
		}


		/// <summary>
		/// Retrieve all goals
		/// </summary>
		public DataSet GetAllGoals(bool isFlatList)
		{
			// Returns every non-deleted goal the current user may see, ordered by the first
			// hundred characters of the title. isFlatList chooses between the GetWhoClause filter
			// and the visibility-column filter.
			DataSet ds = null;

			if ( useMpro7Net )
			{
				ds = GetMpro7NetDataSet("GetAllGoals","isFlatList",isFlatList.ToString());
			}
			else
			{
				ds = new DataSet();
				string sel = "";
				// The hide-done setting is read from MproAppEx rather than passed in.
				bool b_hideDone = MproAppEx.HideDone;

				// The adapter starts with an empty command so that @done can be added to its
				// SelectCommand while the text is built; CommandText is assigned once the text is
				// complete.
				using ( SqlDataAdapter da = new SqlDataAdapter(sel,sqlcon) )
				{
					sel = "select * from MproGoals where deleted=0";

					//another big if - someone is not running the who query when the root is unrestricted
					if ( IsSystemAllResource(MproAppEx.ActiveUser) && IsSystemAllGroup(MproAppEx.ActiveGroup) &&
						(MproAppEx.LoginAccessType == MproUserAccessType.ProjectContribute ||
						MproAppEx.LoginAccessType == MproUserAccessType.EnterpriseManager) )
					{
						// Unrestricted case: system-wide user, system-wide group and a
						// contributing or enterprise-manager login type. Only the done filter can
						// apply here.
						if ( b_hideDone )
						{
							sel += " and status<>@done";
							da.SelectCommand.Parameters.AddWithValue("@done",goalDoneGuid);
						}
					}
					else
					{
						// Flat lists filter by done status and then append whatever GetWhoClause
						// returns for the active user.
						if ( isFlatList )
						{
							if ( b_hideDone )
							{
								sel += " and status<>@done";
								da.SelectCommand.Parameters.AddWithValue("@done",goalDoneGuid);
							}
							sel += GetWhoClause(MproAppEx.ActiveUser);
						}
						else
						{
							if ( IsSystemAllResource(MproAppEx.ActiveUser) )
							{
								sel += " and (";
								// count records how many terms have been written, so " or " goes
								// only between terms. After the everybody term count is at least
								// 1, so each member term is prefixed with " or ".
								int count = 0;
								if ( MproAppEx.ActiveGroup != systemAllGroup )
								{
									if ( MproAppEx.HideDone )
									{
										sel += "donevisibility like '%" + MproAppEx.ActiveGroup.ToString() + "%'";
									}
									else
										sel += "visibility like '%" + MproAppEx.ActiveGroup.ToString() + "%'";
									count++;
								}
						
								if ( count > 0)
								{
									sel += " or ";
								}

								if ( MproAppEx.HideDone )
								{
									sel += "donevisibility like '%" + systemAllUser.ToString() + "%' ";
									count++;
								}
								else
								{
									sel += "visibility like '%" + systemAllUser.ToString() + "%' ";
									count++;
								}

								DataSet dsx = GetGroupUsers(MproAppEx.ActiveGroup,false);
								if ( dsx.Tables["resource"] != null && dsx.Tables["resource"].Rows.Count > 0 )
								{
									foreach ( DataRow dr in dsx.Tables["resource"].Rows )
									{
										// With group G, two members and HideDone off, this yields
										// "visibility like '%G%' or visibility like '%ALL%'  or
										// visibility like '%M1%' or visibility like '%M2%'".
										if ( ++count > 1 )
										{
											sel += " or ";
										}

										if ( MproAppEx.HideDone )
										{
											sel += "donevisibility like '%" + ((Guid)dr["guid"]).ToString() + "%'";
										}
										else
											sel += "visibility like '%" + ((Guid)dr["guid"]).ToString() + "%'";
									}
								}
						
								sel += ")";
							}
							else
							{
								// Non-flat lists for ordinary users use the same three terms as
								// GetTopLevelGoals: own group when set, everybody, and the user.
								sel += " and (";

								//Active Users Group
								if ( MproAppEx.ActiveUsersGroup != System.Guid.Empty )
								{
									if ( MproAppEx.HideDone )
									{
										sel += "donevisibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
									}
									else
										sel += "visibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
								}

								//everybody
								if ( MproAppEx.HideDone )
								{
									sel += "donevisibility like '%" + systemAllUser.ToString() + "%' or ";
								}
								else
									sel += "visibility like '%" + systemAllUser.ToString() + "%' or ";
								
								//user
								if ( MproAppEx.HideDone )
								{
									sel += "donevisibility like '%" + MproAppEx.ActiveUser + "%'";
								}
								else
									sel += "visibility like '%" + MproAppEx.ActiveUser + "%'";
								
								sel += ")";
							}
						}
					}
				
					// Ordering uses only the first hundred characters of title.
					sel += " order by substring(title,1,100)"; //okay so its not the real title index

					// The finished text replaces the empty command text while keeping any @done
					// parameter added above.
					da.SelectCommand.CommandText = sel;
				
					da.SelectCommand.CommandTimeout= 600;
					da.Fill(ds,"goals");
				}
			}
			
			return ds;
		}


		/// <summary>
		/// Retrieve all goals
		/// </summary>
		public DataSet GetAllGoalsEx(bool isFlatList, string fields)
		{
			// Same selection and ordering rules as GetAllGoals, returning only the columns named
			// in fields.
			DataSet ds = null;
			if ( useMpro7Net )
			{
				ds = GetMpro7NetDataSet("GetAllGoalsEx","isFlatList",isFlatList.ToString(),"fields",fields);
			}
			else
			{
				ds = new DataSet();
				string sel = "";
				bool b_hideDone = MproAppEx.HideDone;

				using ( SqlDataAdapter da = new SqlDataAdapter(sel,sqlcon) )
				{
					// The column list is taken verbatim from fields; the filter clauses that
					// follow are identical to GetAllGoals.
					sel = "select " + fields + " from MproGoals where deleted=0";

					//another big if - someone is not running the who query when the root is unrestricted
					if ( IsSystemAllResource(MproAppEx.ActiveUser) && IsSystemAllGroup(MproAppEx.ActiveGroup) &&
						(MproAppEx.LoginAccessType == MproUserAccessType.ProjectContribute ||
						MproAppEx.LoginAccessType == MproUserAccessType.EnterpriseManager) )
					{
						if ( b_hideDone )
						{
							sel += " and status<>@done";
							da.SelectCommand.Parameters.AddWithValue("@done",goalDoneGuid);
						}
					}
					else
					{
						if ( isFlatList )
						{
							if ( b_hideDone )
							{
								sel += " and status<>@done";
								da.SelectCommand.Parameters.AddWithValue("@done",goalDoneGuid);
							}
							sel += GetWhoClause(MproAppEx.ActiveUser);
						}
						else
						{
							if ( IsSystemAllResource(MproAppEx.ActiveUser) )
							{
								sel += " and (";
								int count = 0;
								if ( MproAppEx.ActiveGroup != systemAllGroup )
								{
									if ( MproAppEx.HideDone )
									{
										sel += "donevisibility like '%" + MproAppEx.ActiveGroup.ToString() + "%'";
									}
									else
										sel += "visibility like '%" + MproAppEx.ActiveGroup.ToString() + "%'";
									count++;
								}
						
								if ( count > 0)
								{
									sel += " or ";
								}

								if ( MproAppEx.HideDone )
								{
									sel += "donevisibility like '%" + systemAllUser.ToString() + "%' ";
									count++;
								}
								else
								{
									sel += "visibility like '%" + systemAllUser.ToString() + "%' ";
									count++;
								}

								DataSet dsx = GetGroupUsers(MproAppEx.ActiveGroup,false);
								if ( dsx.Tables["resource"] != null && dsx.Tables["resource"].Rows.Count > 0 )
								{
									foreach ( DataRow dr in dsx.Tables["resource"].Rows )
									{
										if ( ++count > 1 )
										{
											sel += " or ";
										}

										if ( MproAppEx.HideDone )
										{
											sel += "donevisibility like '%" + ((Guid)dr["guid"]).ToString() + "%'";
										}
										else
											sel += "visibility like '%" + ((Guid)dr["guid"]).ToString() + "%'";
									}
								}
						
								sel += ")";
							}
							else
							{
								sel += " and (";

								//Active Users Group
								if ( MproAppEx.ActiveUsersGroup != System.Guid.Empty )
								{
									if ( MproAppEx.HideDone )
									{
										sel += "donevisibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
									}
									else
										sel += "visibility like '%" + MproAppEx.ActiveUsersGroup.ToString() + "%' or ";
								}

								//everybody
								if ( MproAppEx.HideDone )
								{
									sel += "donevisibility like '%" + systemAllUser.ToString() + "%' or ";
								}
								else
									sel += "visibility like '%" + systemAllUser.ToString() + "%' or ";
								
								//user
								if ( MproAppEx.HideDone )
								{
									sel += "donevisibility like '%" + MproAppEx.ActiveUser + "%'";
								}
								else
									sel += "visibility like '%" + MproAppEx.ActiveUser + "%'";
								
								sel += ")";
							}
						}
					}
				
					sel += " order by substring(title,1,100)"; //okay so its not the real title index

					da.SelectCommand.CommandText = sel;
				
					da.SelectCommand.CommandTimeout= 600;
					da.Fill(ds,"goals");
				}
			}
			return ds;
		}
		#endregion
	} // end class


} // end namespace
