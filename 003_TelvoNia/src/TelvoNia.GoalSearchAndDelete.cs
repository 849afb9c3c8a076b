/*
 * Keyword search over goals and documents, plus fetch-by-id and soft-delete, run either through
 * the remote service (when useMpro7Net is set) or as SQL on sqlcon. SearchAllGoals builds one
 * visibility clause (or GetWhoClause for flat lists) and one keyword clause per field, runs the
 * query, narrows the rows with the view and active filters, and copies them into a fixed
 * ten-column table. Matching documents are then added only when at least one visible goal still
 * lists them. The Get* methods build a guid IN list. DeleteRecord flags the row, adjusts its
 * parent goal inside one transaction, audits and commits, then renumbers goals and raises a delete
 * event.
 */
using System;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using TelvoNia.Mpro7Net;
using System.Data;
using System.Data.SqlClient;

namespace TelvoNia
{
	public partial class TelvoNia
	{
		/// <summary>
		/// Event payload that wraps a SelrerioRecordUpdate built from the data type, record guid
		/// and audit entry type; DeleteRecord raises it with the Delete entry type.
		/// </summary>
		public class MproItemEventArgs :  EventArgs
		{
			SelrerioRecordUpdate upd;

			public MproItemEventArgs(MproDataType d, Guid g, MproAuditEntryType t)
			{
				upd=new SelrerioRecordUpdate(d,g,t);
			}

			/// <summary>
			/// Returns the same SelrerioRecordUpdate instance that the constructor built, on every
			/// read.
			/// </summary>
			public SelrerioRecordUpdate Update
			{
				get
				{
					return(upd);
				}
			}
		}

		/// <summary>
		/// Carries a message and an active flag; the constructor sets both fields, so the field
		/// defaults hold only until construction finishes.
		/// </summary>
		public class Mpro7NetEventArgs:  EventArgs
		{
			string msg="";
			bool active=false;

			public Mpro7NetEventArgs(string m, bool a)
			{
				msg=m;
				active=a;
			}

			public string Message
			{
				get
				{
					return(msg);
				}
			}

			public bool Active
			{
				get
				{
					return(active);
				}
			}
		}

		/// <summary>
		/// Exception that only carries the message passed to the base Exception.
		/// </summary>
		public class FilterMatchTypeNotImplemented: Exception
		{
			public FilterMatchTypeNotImplemented(string m): base(m)
			{
			}
		}

		/// <summary>
		/// Exception that only carries the message passed to the base Exception.
		/// </summary>
		public class FilterCalcFieldNotSupported: Exception
		{
			public FilterCalcFieldNotSupported(string m): base(m)
			{
			}
		}

		/// <summary>
		/// Returns one table whose goal rows have record set to Guid.Empty, and whose document rows
		/// have record set to the guid of one visible goal listing the document. An empty fields
		/// list skips the goal search, and documents=false skips the document search. Guid.Empty
		/// for viewf or activef skips that filter. whosource is always Guid.Empty.
		/// </summary>
		public DataSet SearchAllGoals(ArrayList fields, string[] keyWords, MproKeywordOption opt, bool isFlatList, bool documents, Guid viewf, Guid activef, Guid user, Guid group, bool hideDone)
		{
			DataSet stlist=null;
			
			// The remote path sends fields in serialized form and opt as its enum name, and
			// returns whatever DataSet the service yields, without the local column layout below.
			if (useMpro7Net==true)
			{
				LogMpro7NetStart("SearchAllGoals","");
				stlist=GetRemoteDataSet(mpro7Net.SearchAllGoalsEx(mpro7NetGuid, 
					SerializeArrayList(fields),keyWords,opt.ToString(),isFlatList,documents,viewf,activef,user,group,hideDone));
				LogMpro7NetEnd();
				return(stlist);
			}

			stlist=new DataSet();

			// The column order here must match the object arrays added for goals and documents
			// further down, because rows are added by position.
			DataTable dt=new DataTable();
			dt.Columns.Add("guid",typeof(Guid));
			dt.Columns.Add("datatype",typeof(string));
			dt.Columns.Add("title",typeof(string));
			dt.Columns.Add("description",typeof(string));
			dt.Columns.Add("type",typeof(string));
			dt.Columns.Add("record",typeof(Guid));
			dt.Columns.Add("who",typeof(string));
			dt.Columns.Add("creator",typeof(Guid));	
			dt.Columns.Add("private",typeof(bool));
			dt.Columns.Add("whosource",typeof(Guid));
	
			stlist.Tables.Add(dt);

            StringBuilder strbldr=new StringBuilder(4096);

            // Set when a keyword needed escaping and cleared once its ESCAPE clause is written, so
            // the clause attaches only to the LIKE term that needs it.
            bool useEscape = false;
			
			// A single adapter and command serve every query in this method, and
			// AddKeywordParameter numbers new parameters from the command's current count.
			// Parameters added for the goal query therefore remain while the document query is
			// built.
			using (SqlDataAdapter da = new SqlDataAdapter("", sqlcon))
			{
				if (fields.Count>0)
				{
					//search goals
					using(DataSet ds=new DataSet())
					{

						strbldr.Append("select * from MproGoals where deleted=0");
						// A None or EnterpriseManager login asking for all users and all groups
						// sees every undeleted goal, so the only condition added is the optional
						// done-status exclusion.
						if (IsSystemAllResource(user)==true && IsSystemAllGroup(group)==true
							&& (MproAppEx.LoginAccessType==MproUserAccessType.None
							|| MproAppEx.LoginAccessType==MproUserAccessType.EnterpriseManager))
						{
							if (hideDone==true)
							{
								strbldr.Append(" and status<>@done");
								da.SelectCommand.Parameters.AddWithValue("@done",goalDoneGuid);
							}
						}
						else
						{
							// A flat list limits rows through the who column and excludes done
							// goals by status. The tree view instead matches guids inside
							// visibility, or inside donevisibility when hideDone is set, and adds
							// no status test.
							if (isFlatList==true)
							{
								if (hideDone==true)
								{
									strbldr.Append(" and status<>@done");
									da.SelectCommand.Parameters.AddWithValue("@done",goalDoneGuid);
								}
								strbldr.Append(GetWhoClause(user,group));
							} 
							else
							{
								// vcnt counts the terms written so far, so " or " goes before
								// every term but the first. With a specific group and two users
								// the clause is (group or allUser or u1 or u2). With the all group
								// it is (allUser or u1 or u2).
								int vcnt=0;
								if (IsSystemAllResource(user)==true)
								{
									strbldr.Append(" and (");

									vcnt=0;

									if (group!=systemAllGroup)
									{
										if (hideDone==true)
										{
											strbldr.AppendFormat("donevisibility like '%{0}%'",group);
										}
										else
										{
											strbldr.AppendFormat("visibility like '%{0}%'",group);
										}
										vcnt++;
									}

									if (vcnt>0)
									{
										strbldr.Append(" or ");
									}

									if (hideDone==true)
									{
										strbldr.AppendFormat("donevisibility like '%{0}%'",systemAllUser);
										vcnt++;
									}
									else
									{
										strbldr.AppendFormat("visibility like '%{0}%'",systemAllUser);
										vcnt++;
									}
									 
									// If the resource table is missing or empty, the clause keeps
									// only the group and all-user terms.
									DataSet userList=GetGroupUsers(group,false);

									if (userList.Tables["resource"]!=null && userList.Tables["resource"].Rows.Count>0)
									{
										foreach (DataRow dr in userList.Tables["resource"].Rows)
										{
											vcnt++;

											if (vcnt>1)
											{
												strbldr.Append(" or ");
											}
											if (hideDone==true)
											{
												strbldr.AppendFormat("donevisibility like '%{0}%'",dr["guid"]);
											}
											else
											{
												strbldr.AppendFormat("visibility like '%{0}%'",dr["guid"]);
											}

										}
									}
									strbldr.Append(")");
								} 
								else
								{
									// For a specific user the clause is group (if one is given),
									// then the all-user guid, then the user. Example: " and
									// (visibility like '%G%' or visibility like '%A%' or
									// visibility like '%U%')".
									strbldr.Append(" and (");

									if (group!=Guid.Empty)
									{
										if (hideDone==true)
										{
											strbldr.AppendFormat("donevisibility like '%{0}%' or ",group);
										}
										else
										{
											strbldr.AppendFormat("visibility like '%{0}%' or ",group);
										}
									}

									if (hideDone==true)
									{
										strbldr.AppendFormat("donevisibility like '%{0}%' or ",systemAllUser);
										strbldr.AppendFormat("donevisibility like '%{0}%'",user);
									}
									else
									{
										strbldr.AppendFormat("visibility like '%{0}%' or ",systemAllUser);
										strbldr.AppendFormat("visibility like '%{0}%'",user);
									}

									strbldr.Append(")");
								}
								
							}
						}

						// Each searched field becomes one parenthesised group, and the groups are
						// joined by OR. Example with fields title and requirements, option All,
						// keywords "a" and "b", and no @done: (([title] like @kw0 and [title] like
						// @kw1) or ([requirements] like @kw2 and [requirements] like @kw3)).
						strbldr.Append(" and (");

						int cnt=0;

						foreach (string s in fields)
						{
							if (cnt>0)
							{
								strbldr.Append(" or ");
							}
							strbldr.Append("(");

							switch (opt)
							{
								case MproKeywordOption.Any:
									int s1=0;

									// Keywords are trimmed, and any that become empty add no term,
									// so s1 counts only the terms actually written.
									for (int i=0;i<keyWords.Length;i++)
									{
										string s9=keyWords[i].Trim();

                                        //escape character issue
                                        if (s9.Contains("%"))
                                        {
                                            // The tilde marks the following % as literal in LIKE.
                                            // Example: "50%" becomes "50~%", which is then sent as
                                            // "%50~%%" together with escape '~'.
                                            s9 = s9.Replace("%", "~%");
                                            useEscape = true;
                                        }

                                        if (s9.Contains("_"))
                                        {
                                            s9 = s9.Replace("_", "~_");
                                            useEscape = true;
                                        }
                                        
                                        if(s9!="")
										{
											if (s1>0)
											{
												strbldr.Append(" or ");
											}
											strbldr.AppendFormat("{0} like {1}",QuoteFieldName(s),AddKeywordParameter(da.SelectCommand,s9));

                                            // The ESCAPE clause goes right after this keyword's
                                            // LIKE term, and the flag is reset so the next clean
                                            // keyword gets none.
                                            if (useEscape==true)
                                            {
                                                strbldr.Append(" escape '~'");
                                                useEscape = false;
                                            }

											s1++;
										}
									}
									if (s1==0) strbldr.AppendFormat("{0} like {1}",QuoteFieldName(s),AddKeywordParameter(da.SelectCommand,""));
								break;

								case MproKeywordOption.All:
									// Same per-keyword handling as Any, except terms are joined
									// with AND, so one field must contain every keyword.
									int s2=0;

									for (int i=0;i<keyWords.Length;i++)
									{
										string s9=keyWords[i].Trim();

                                        //escape character issue
                                        if (s9.Contains("%"))
                                        {
                                            s9 = s9.Replace("%", "~%");
                                            useEscape = true;
                                        }

                                        if (s9.Contains("_"))
                                        {
                                            s9 = s9.Replace("_", "~_");
                                            useEscape = true;
                                        }
                                    
                                        if(s9!="")
										{
											if (s2>0)
											{
												strbldr.Append(" and ");
											}
											strbldr.AppendFormat("{0} like {1}",QuoteFieldName(s),AddKeywordParameter(da.SelectCommand,s9));

                                            if (useEscape==true)
                                            {
                                                strbldr.Append(" escape '~'");
                                                useEscape = false;
                                            }

											s2++;
										}
									}
									if (s2==0) strbldr.AppendFormat("{0} like {1}",QuoteFieldName(s),AddKeywordParameter(da.SelectCommand,""));
								break;

								// Exact joins the trimmed, non-empty keywords with single spaces
								// into one phrase. Example: [" big ", "", "plan"] gives "big
								// plan", matched as one contains-pattern.
								case MproKeywordOption.Exact:
									string s3="";

									for (int i=0;i<keyWords.Length;i++)
									{
										string s9=keyWords[i].Trim();

                                        //escape character issue
                                        if (s9.Contains("%"))
                                        {
                                            s9 = s9.Replace("%", "~%");
                                            useEscape = true;
                                        }

                                        if (s9.Contains("_"))
                                        {
                                            s9 = s9.Replace("_", "~_");
                                            useEscape = true;
                                        }
                                        
                                        if(s9!="")
										{
											s3=s3+s9+" ";
										}
									}
									// Drops the trailing space left by the join. If every keyword
									// was blank, s3 stays empty and the pattern "%%" matches any
									// non-null value of the field.
									if (s3.Length>0 && s3.LastIndexOf(' ')==s3.Length-1)
									{
										s3=s3.Remove(s3.Length-1,1);
									}
					
									strbldr.AppendFormat("{0} like {1}",QuoteFieldName(s),AddKeywordParameter(da.SelectCommand,s3));

                                    // useEscape here is set if any keyword in the phrase contained
                                    // % or _, and the single ESCAPE clause covers the whole
                                    // phrase.
                                    if (useEscape==true)
                                    {
                                        strbldr.Append(" escape '~'");
                                        useEscape = false;
                                    }
								break;
							}
                            
							strbldr.Append(")");
							cnt++;
						}
						strbldr.Append(" )");

						da.SelectCommand.CommandText=strbldr.ToString();
						// CommandTimeout is in seconds, so the query may run for up to ten
						// minutes.
						da.SelectCommand.CommandTimeout=600;
						
						da.Fill(ds);

						// The view filter runs first, then the active filter, on the same filled
						// DataSet. The second FilterDataSet argument is always true for the view
						// filter and follows hideDone for the active filter.
						if (viewf!=Guid.Empty)
						{
							MproFilter mf=GetFilter(viewf);

							FilterDataSet(MproDataType.Goal,ds,mf,true,true,false);
						}

						if (activef!=Guid.Empty)
						{
							MproFilter mf=GetFilter(activef);

							FilterDataSet(MproDataType.Goal,ds,mf,true,hideDone,false);
						}

						if (ds.Tables.Count>0)
						{
							foreach (DataRow dr in ds.Tables[0].Rows)
							{
								// The goal's requirements column fills description, and the type
								// guid is turned into display text by GetChoiceText, so a null
								// type would fail this cast.
								stlist.Tables[0].Rows.Add(new object[]{
																		  dr["guid"],
																		  dr["datatype"],
																		  dr["title"],
																		  dr["requirements"],
																		  GetChoiceText((Guid)dr["type"]),
																		  Guid.Empty,
																		  dr["who"],
																		  dr["creator"],
																		  dr["private"],
																		  Guid.Empty
																	  });
							}
						}
					}
				}

				// Documents are searched whenever requested, even when fields was empty. Each
				// keyword is matched against both description and title.
				if (documents==true)
				{
					//search documents to get goals

                    strbldr = new StringBuilder(4096);
					// In Any mode the keyword terms form one flat OR list inside these
					// parentheses. Example: (description like @kwN or title like @kwN+1 or
					// description like ...).
					strbldr.Append("select guid,datatype,title,description,private,userid from mprodocuments where deleted=0 and (");
					switch (opt)
					{

						case MproKeywordOption.Any:
							int s1=0;

							for (int i=0;i<keyWords.Length;i++)
							{
								string s9=keyWords[i].Trim();
                                if (s9.Contains("%"))
                                {
                                    s9 = s9.Replace("%", "~%");
                                    useEscape = true;
                                }

                                if (s9.Contains("_"))
                                {
                                    s9 = s9.Replace("_", "~_");
                                    useEscape = true;
                                }
                                                                        
                                if(s9!="")
								{
									if (s1>0)
									{
										strbldr.Append(" or ");
									}
									// useEscape stays set after the description term so that the
									// title term for the same keyword also gets escape '~'. It is
									// reset only after the title term.
									strbldr.AppendFormat("description like {0}",AddKeywordParameter(da.SelectCommand,s9));
                                    if (useEscape == true)
                                    {
                                        strbldr.Append(" escape '~'");
                                    }
									
                                    strbldr.AppendFormat(" or title like {0}",AddKeywordParameter(da.SelectCommand,s9));
                                    if (useEscape == true)
                                    {
                                        strbldr.Append(" escape '~'");
                                        useEscape = false;
                                    }
									
                                    s1++;
								}
							}
								if (s1==0) strbldr.AppendFormat("description like {0}",AddKeywordParameter(da.SelectCommand,""));
							break;

						// In All mode each keyword becomes a parenthesised (description or title)
						// pair, and the pairs are joined by AND, so every keyword must appear in
						// one of the two columns.
						case MproKeywordOption.All:
							int s2=0;

							for (int i=0;i<keyWords.Length;i++)
							{
								string s9=keyWords[i].Trim();
                                if (s9.Contains("%"))
                                {
                                    s9 = s9.Replace("%", "~%");
                                    useEscape = true;
                                }

                                if (s9.Contains("_"))
                                {
                                    s9 = s9.Replace("_", "~_");
                                    useEscape = true;
                                }
                                                                        
                                if(s9!="")
								{
									if (s2>0)
									{
										strbldr.Append(" and ");
									}

									strbldr.Append("(");
									strbldr.AppendFormat("description like {0}",AddKeywordParameter(da.SelectCommand,s9));
                                    if (useEscape == true)
                                    {
                                        strbldr.Append(" escape '~'");
                                    }
									
                                    strbldr.AppendFormat(" or title like {0}",AddKeywordParameter(da.SelectCommand,s9));
                                    if (useEscape == true)
                                    {
                                        strbldr.Append(" escape '~'");
                                        useEscape = false;
                                    }

                                    strbldr.Append(")");
                                    s2++;
								}
							}
								if (s2==0) strbldr.AppendFormat("description like {0}",AddKeywordParameter(da.SelectCommand,""));
							break;

						// Same phrase building as the goal Exact case; the single phrase is tested
						// against description and title.
						case MproKeywordOption.Exact:
							string s3="";

							for (int i=0;i<keyWords.Length;i++)
							{
								string s9=keyWords[i].Trim();

                                //escape character issue
                                if (s9.Contains("%"))
                                {
                                    s9 = s9.Replace("%", "~%");
                                    useEscape = true;
                                }

                                if (s9.Contains("_"))
                                {
                                    s9 = s9.Replace("_", "~_");
                                    useEscape = true;
                                }
                                
                                if(s9!="")
								{
									s3=s3+s9+" ";
								}
							}
							if (s3.Length>0 && s3.LastIndexOf(' ')==s3.Length-1)
							{
								s3=s3.Remove(s3.Length-1,1);
							}
					
							strbldr.AppendFormat("description like {0}",AddKeywordParameter(da.SelectCommand,s3));
							if (useEscape == true)
                            {
                                strbldr.Append(" escape '~'");
                            }

                            strbldr.AppendFormat(" or title like {0}",AddKeywordParameter(da.SelectCommand,s3));
                            if (useEscape == true)
                            {
                                strbldr.Append(" escape '~'");
                                useEscape = false;
                            }
							break;

					}
					strbldr.Append(")");

					// d holds every matching document. Each one then gets its own goal query to
					// find a goal that references it and that the caller may see.
					using (DataSet d = new DataSet())
					{
						da.SelectCommand.CommandText=strbldr.ToString();
						da.SelectCommand.CommandTimeout=600;
						da.Fill(d);
						
						//search goals for documents found
						foreach (DataRow dr in d.Tables[0].Rows)
						{
							strbldr=new StringBuilder(4096);
							// Clearing here removes the keyword parameters and any earlier @done,
							// so each per-document goal query carries only the parameters it adds
							// itself.
							da.SelectCommand.Parameters.Clear();
							// A goal is linked to a document when the document guid appears
							// anywhere in the goal's documents text.
							strbldr.AppendFormat("select * from MproGoals where deleted=0 and documents like '%{0}%'",dr["guid"]);

							if (IsSystemAllResource(user)==true && IsSystemAllGroup(group)==true
								&& (MproAppEx.LoginAccessType==MproUserAccessType.None
								|| MproAppEx.LoginAccessType==MproUserAccessType.EnterpriseManager))
							{
								if (hideDone==true)
								{
									strbldr.Append(" and status<>@done");
									da.SelectCommand.Parameters.AddWithValue("@done",goalDoneGuid);
								}
							}
							else
							{
								if (isFlatList==true)
								{
									if (hideDone==true)
									{
										strbldr.Append(" and status<>@done");
										da.SelectCommand.Parameters.AddWithValue("@done",goalDoneGuid);
									}
									strbldr.Append(GetWhoClause(user,group));
								} 
								else
								{
									// Same visibility rules as the goal search above, rebuilt for
									// each document row.
									int cnt=0;
									if (IsSystemAllResource(user)==true)
									{
										strbldr.Append(" and (");

										cnt=0;

										if (group!=systemAllGroup)
										{
											if (hideDone==true)
											{
												strbldr.AppendFormat("donevisibility like '%{0}%'",group);
											}
											else
											{
												strbldr.AppendFormat("visibility like '%{0}%'",group);
											}
											cnt++;
										}

										if (cnt>0)
										{
											strbldr.Append(" or ");
										}

										if (hideDone==true)
										{
											strbldr.AppendFormat("donevisibility like '%{0}%'",systemAllUser);
										}
										else
										{
											strbldr.AppendFormat("visibility like '%{0}%'",systemAllUser);
										}
										cnt++;
									 
										DataSet userList=GetGroupUsers(group,false);

										if (userList.Tables["resource"]!=null && userList.Tables["resource"].Rows.Count>0)
										{
											foreach (DataRow dr2 in userList.Tables["resource"].Rows)
											{
												cnt++;

												if (cnt>1)
												{
													strbldr.Append(" or ");
												}
												if (hideDone==true)
												{
													strbldr.AppendFormat("donevisibility like '%{0}%'",dr2["guid"]);
												}
												else
												{
													strbldr.AppendFormat("visibility like '%{0}%'",dr2["guid"]);
												}

											}
										}
										strbldr.Append(")");
									} 
									else
									{
										strbldr.Append(" and (");
										if (group!=Guid.Empty)
										{
											if (hideDone==true)
											{
												strbldr.AppendFormat("donevisibility like '%{0}%' or ",group);
											}
											else
											{
												strbldr.AppendFormat("visibility like '%{0}%' or ",group);
											}
										}

										if (hideDone==true)
										{
											strbldr.AppendFormat("donevisibility like '%{0}%' or ",systemAllUser);
											strbldr.AppendFormat("donevisibility like '%{0}%'",user);
										}
										else
										{
											strbldr.AppendFormat("visibility like '%{0}%' or ",systemAllUser);
											strbldr.AppendFormat("visibility like '%{0}%'",user);
										}
										strbldr.Append(")");
									}
								
								}
							}
							using(DataSet ds=new DataSet())
							{
								da.SelectCommand.CommandText=strbldr.ToString();
								da.SelectCommand.CommandTimeout=600;
								da.Fill(ds);

								if (viewf!=Guid.Empty)
								{
									MproFilter mf=GetFilter(viewf);

									FilterDataSet(MproDataType.Goal,ds,mf,true,true,false);
								}

								if (activef!=Guid.Empty)
								{
									MproFilter mf=GetFilter(activef);

									FilterDataSet(MproDataType.Goal,ds,mf,true,hideDone,false);
								}

								// The document row is added only if at least one goal survives the
								// visibility clause and both filters. Its record is the guid of
								// the first such row, and any further matching goals are ignored.
								if (ds.Tables[0].Rows.Count>0)
								{
									// For document rows, type and who are empty strings and
									// creator comes from the document's userid.
									stlist.Tables[0].Rows.Add(new object[]{
																			  dr["guid"],
																			  dr["datatype"],
																			  dr["title"],
																			  dr["description"],
																			  "",
																			  ds.Tables[0].Rows[0]["guid"],
																			  "",
																			  dr["userid"],
																			  dr["private"],
																			  Guid.Empty
																		  });
								}
							}
						}
					}
				}
			}
			

			return(stlist);
		}
		
		/// <summary>
		/// Builds an " and (...)" condition on the who column for flat lists. It returns an empty
		/// string for a None or EnterpriseManager login asking for all users and all groups. For
		/// a specific user it yields " and (who like '%G%' or who like '%A%'  or who like '%U%')".
		/// </summary>
		string GetWhoClause(Guid user, Guid group)
		{
			string s="";

			if (user==systemAllUser)
			{
				if (group==systemAllGroup
					&& (MproAppEx.LoginAccessType==MproUserAccessType.None
					|| MproAppEx.LoginAccessType==MproUserAccessType.EnterpriseManager))
				{
					;
				}
				else
				{
					// For all users in a given group, the terms are the group (unless it is the
					// all group), the all-user guid, and every guid in the group's resource table.
					s+=" and (";
					if (group!=systemAllGroup)
					{
						s=s+"who like '%"+group+"%' or ";  
					}

					s=s+"who like '%"+systemAllUser.ToString()+"%' ";  
					DataSet userList=GetGroupUsers(group,false);

					if (userList.Tables["resource"]!=null && userList.Tables["resource"].Rows.Count>0)
					{
						foreach (DataRow dr in userList.Tables["resource"].Rows)
						{
							s=s+" or who like '%"+((Guid)dr["guid"]).ToString()+"%'";  
						}
					}
					s+=")";
				}
			}
			else
			{
				s+=" and (";
				if (group!=Guid.Empty)
				{
					s=s+"who like '%"+group.ToString()+"%' or ";  
				}
				s=s+"who like '%"+systemAllUser.ToString()+"%' ";  
				s=s+" or who like '%"+user.ToString()+"%'";  
				s+=")";
			}

		
			return(s);
		}

		/// <summary>
		/// SqlCommandBuilder.QuoteIdentifier wraps the name in square brackets and doubles any
		/// closing bracket, so "title" becomes "[title]" and field names cannot end the identifier
		/// early.
		/// </summary>
		string QuoteFieldName(string field)
		{
			using (SqlCommandBuilder cb=new SqlCommandBuilder())
			{
				return(cb.QuoteIdentifier(field));
			}
		}

		string AddKeywordParameter(SqlCommand cmd, string keyWord)
		{
			string name="@kw"+cmd.Parameters.Count;
			cmd.Parameters.AddWithValue(name,"%"+keyWord+"%");
			return(name);
		}

		/// <summary>
		/// Returns null when the remote service is in use, since only the local branch builds a
		/// DataSet. Otherwise it selects rows whose guid is in the list, each guid written as a
		/// quoted hyphenated literal.
		/// </summary>
		public DataSet GetProgressUpdates(ArrayList a)
		{
			DataSet ds=null;

			if(useMpro7Net==false)
			{
				StringBuilder sb=new StringBuilder(4096);
				sb.Append("select * from mproprogress where guid in (");
				int cnt=0;
				foreach (Guid g in a)
				{
					cnt++;
					if (cnt>1)
					{
						sb.Append(",");
					}
					sb.AppendFormat("'{0}'",g);
				}
				ds=new DataSet();
				sb.Append(")");
				using(SqlDataAdapter da = new SqlDataAdapter(sb.ToString(),sqlcon))
				{
					da.SelectCommand.CommandTimeout=600;

					da.Fill(ds);
				}
			}

			return(ds);
		}

		/// <summary>
		/// Same IN-list lookup as GetProgressUpdates, against mprodocuments. It returns null when
		/// the remote service is in use.
		/// </summary>
		public DataSet GetDocuments(ArrayList a)
		{
			DataSet ds=null;

			if(useMpro7Net==false)
			{
				StringBuilder sb=new StringBuilder(4096);
				sb.Append("select * from mprodocuments where guid in (");
				int cnt=0;
				foreach (Guid g in a)
				{
					cnt++;
					if (cnt>1)
					{
						sb.Append(",");
					}
					sb.AppendFormat("'{0}'",g);
				}
				ds=new DataSet();
				sb.Append(")");
				using(SqlDataAdapter da = new SqlDataAdapter(sb.ToString(),sqlcon))
				{
					da.SelectCommand.CommandTimeout=600;

					da.Fill(ds);
				}
			}

			return(ds);
		}

		/// <summary>
		/// Same IN-list lookup against mprotodos. It returns null when the remote service is in
		/// use.
		/// </summary>
		public DataSet GetTodos(ArrayList a)
		{
			DataSet ds=null;
			if(useMpro7Net==false)
			{
				ds=new DataSet();
				StringBuilder sb=new StringBuilder(4096);
				sb.Append("select * from mprotodos where guid in (");
				int cnt=0;
				foreach (Guid g in a)
				{
					cnt++;
					if (cnt>1)
					{
						sb.Append(",");
					}
					sb.AppendFormat("'{0}'",g);
				}
				sb.Append(")");
				using(SqlDataAdapter da = new SqlDataAdapter(sb.ToString(),sqlcon))
				{
					da.SelectCommand.CommandTimeout=600;

					da.Fill(ds);
				}
			}

			return(ds);
		}

		/// <summary>
		/// Same IN-list lookup against mproevents. It returns null when the remote service is in
		/// use.
		/// </summary>
		public DataSet GetEvents(ArrayList a)
		{
			DataSet ds=null;

			if(useMpro7Net==false)
			{
				StringBuilder sb=new StringBuilder(4096);
				sb.Append("select * from mproevents where guid in (");
				int cnt=0;
				foreach (Guid g in a)
				{
					cnt++;
					if (cnt>1)
					{
						sb.Append(",");
					}
					sb.AppendFormat("'{0}'",g);
				}
				ds=new DataSet();
				sb.Append(")");
				using(SqlDataAdapter da = new SqlDataAdapter(sb.ToString(),sqlcon))
				{
					da.SelectCommand.CommandTimeout=600;

					da.Fill(ds);
				}
			}

			return(ds);
		}

		/// <summary>
		/// Soft-deletes a record by setting deleted=1, and within the same transaction corrects the
		/// counters and links on the goals it belongs to. Failures are shown through ShowError and
		/// not rethrown.
		/// </summary>
		public void DeleteRecord(MproDataType dtype, Guid guid)
		{
			if (useMpro7Net==true)
			{
				CallMpro7NetMethod("DeleteRecord",new string[]{"dtype",dtype.ToString(),"guid",guid.ToString()});
				return;
			}

			string tname=GetTableName(dtype);

			bool isDeleted=false;
			// This check runs before the transaction. A missing row or a null deleted value
			// returns silently, and an already deleted record returns early, so parent counters
			// are never decremented twice.
			using (SqlCommand cmd = new SqlCommand(String.Format("select deleted from {0} where guid=@gui",tname),sqlcon))
			{
				cmd.Parameters.AddWithValue("@gui",guid);
				cmd.CommandTimeout=600;
				object oo=cmd.ExecuteScalar();
				if (oo==null || oo==DBNull.Value)
				{
					return;
				}
				isDeleted=(bool)oo;
			}
			
			if (isDeleted==true)
			{
				return;
			}

			string sql=String.Format("update {0} set deleted=1 where guid=@gui",tname);

			Guid parentGoal=Guid.Empty, parentEvGoal=Guid.Empty;

			// The flag update, every parent adjustment and the audit entry share this transaction,
			// so they commit or roll back together.
			using (SqlTransaction tr=sqlcon.BeginTransaction())
			{			
				using (SqlCommand cmd = new SqlCommand(sql,sqlcon,tr))
				{
					cmd.Parameters.AddWithValue("@gui",guid);

					try
					{
						// The row is flagged first, and the later selects in each case still read
						// its own columns, because soft-deleting leaves the row in place.
						cmd.ExecuteNonQuery();

						switch (dtype)
						{
							case MproDataType.Choice:
								sql="select list from MproChoices where guid=@gui";
								cmd.CommandText=sql;
								// These casts throw if the choice or list row yields null; the
								// exception is caught below and the transaction is rolled back.
								Guid setl=(Guid)cmd.ExecuteScalar();
								sql="select mproid from MproLists where guid=@lst";
								cmd.CommandText=sql;
								cmd.Parameters.Clear();
								cmd.Parameters.AddWithValue("@lst",setl);
								int selrerioId=(int)cmd.ExecuteScalar();
								switch (selrerioId)
								{
									case 30:
									case 40:
										//list choice deleted, set rollup flag to update all goal status or risk
										MproAppEx.NeedListRollup=true;
										break;

									default:
										//do nothing
										break;
								}
								break;

							// Decrements the parent goal's events count. The events>0 condition
							// keeps it from going negative, and the goal's timestamp is set to the
							// current UTC ticks.
							case MproDataType.Event: //decrement goal events
								sql=String.Format("select goal from {0} where guid=@gui",tname);
								cmd.CommandText=sql;
								Guid parent=(Guid)cmd.ExecuteScalar();

								if (parent!=Guid.Empty)
								{
									parentEvGoal=parent;
									sql="update mproGoals set events=events-1,timestamp=@ticks where guid=@gui and events>0";

									cmd.CommandText=sql;
									// Parameters are cleared so that @gui now names the parent
									// goal and not the deleted record.
									cmd.Parameters.Clear();
									cmd.Parameters.AddWithValue("@ticks",DateTime.UtcNow.Ticks);
									cmd.Parameters.AddWithValue("@gui",parent);
									cmd.ExecuteNonQuery();
								}
								break;

							case MproDataType.Todo: //decrement goal todos
								sql="select goal from "+tname+" where guid=@gui";
								cmd.CommandText=sql;
								Guid todoparent=(Guid)cmd.ExecuteScalar();

								if (todoparent!=Guid.Empty)
								{
									parentEvGoal=todoparent;
									sql="update mproGoals set todos=todos-1,timestamp=@ticks where guid=@gui and todos>0";

									cmd.CommandText=sql;
									cmd.Parameters.Clear();
									cmd.Parameters.AddWithValue("@ticks",DateTime.UtcNow.Ticks);
									cmd.Parameters.AddWithValue("@gui",todoparent);
									cmd.ExecuteNonQuery();
								}
								break;

							// Same decrement for alerts. The parameters are then reset so that
							// @gui is the alert again when its mproalertusers rows are flagged
							// deleted.
							case MproDataType.Alert: //decrement goal alerts
								sql="select goal from "+tname+" where guid=@gui";
								cmd.CommandText=sql;
								Guid alertparent=(Guid)cmd.ExecuteScalar();

								if (alertparent!=Guid.Empty)
								{
									parentEvGoal=alertparent;
									sql="update mproGoals set alerts=alerts-1,timestamp=@ticks where guid=@gui and alerts>0";

									cmd.CommandText=sql;
									cmd.Parameters.Clear();
									cmd.Parameters.AddWithValue("@ticks",DateTime.UtcNow.Ticks);
									cmd.Parameters.AddWithValue("@gui",alertparent);
									cmd.ExecuteNonQuery();
								}

								//delete any channel sub-records
								sql="update mproalertusers set deleted=1 where alert=@gui";
								cmd.CommandText=sql;
								cmd.Parameters.Clear();
								cmd.Parameters.AddWithValue("@gui",guid);
								cmd.ExecuteNonQuery();
								break;

							case MproDataType.Goal:
								//clear related assignments
								sql="update MproTodos set goal=@empty,timestamp=@ticks where goal=@gui";
								cmd.CommandText=sql;
								cmd.Parameters.Clear();
								cmd.Parameters.AddWithValue("@gui",guid);
								cmd.Parameters.AddWithValue("@ticks",DateTime.UtcNow.Ticks);
								cmd.Parameters.AddWithValue("@empty",Guid.Empty);
								cmd.ExecuteNonQuery();
								sql="update MproEvents set goal=@empty,timestamp=@ticks where goal=@gui";
								cmd.CommandText=sql;
								cmd.ExecuteNonQuery();
								sql="update MproProgress set goal=@empty,timestamp=@ticks where goal=@gui";
								cmd.CommandText=sql;
								cmd.ExecuteNonQuery();

								//update parent
								sql="select parent from "+tname+" where guid=@gui";
								cmd.CommandText=sql;
								cmd.Parameters.Clear();
								cmd.Parameters.AddWithValue("@gui",guid);
								parentGoal=(Guid)cmd.ExecuteScalar();
								if (parentGoal!=Guid.Empty)
								{
									sql="update mproGoals set subs=subs-1,timestamp=@ticks where guid=@gui and subs>0";
									cmd.CommandText=sql;
									cmd.Parameters.Clear();
									cmd.Parameters.AddWithValue("@ticks",DateTime.UtcNow.Ticks);
									cmd.Parameters.AddWithValue("@gui",parentGoal);
									cmd.ExecuteNonQuery();
								}

								//move sub-goals to next i/o parent
								sql="select count(guid) from MproGoals where parent=@gui and deleted=0";
								cmd.CommandText=sql;
								cmd.Parameters.Clear();
								cmd.Parameters.AddWithValue("@gui",guid);
								int cnt=(int)cmd.ExecuteScalar();

								if (cnt>0)
								{
									sql="update MproGoals set subs=subs+"+cnt+",timestamp=@ticks where guid=@gui";
									cmd.CommandText=sql;
									cmd.Parameters.Clear();
									cmd.Parameters.AddWithValue("@ticks",DateTime.UtcNow.Ticks);
									cmd.Parameters.AddWithValue("@gui",parentGoal);
									cmd.ExecuteNonQuery();

									sql="update MproGoals set parent=@p,timestamp=@ticks where parent=@gui and deleted=0";
									cmd.CommandText=sql;
									cmd.Parameters.Clear();
									cmd.Parameters.AddWithValue("@gui",guid);
									cmd.Parameters.AddWithValue("@ticks",DateTime.UtcNow.Ticks);
									cmd.Parameters.AddWithValue("@p",parentGoal);
									cmd.ExecuteNonQuery();
								}

								// the parent rolls up and takes the visibility of its moved sub-goals too
								if (parentGoal!=Guid.Empty)
								{
									//force iteration of rollup fields after parent goal removal to capture sub-goal missing values
									int ifault=0;
									FastRollup(parentGoal,MproGoal.GetRollupFields(),tr,true,ref ifault);
									
									ArrayList db=new ArrayList();
									db.Add(new FieldInfo(FieldInfo.FieldDataType.GUID,"status"));
									db.Add(new FieldInfo(FieldInfo.FieldDataType.GUID,"risk"));
									FastIndexUpdate(parentGoal,db,tr);
									
									FastVisibilityUpdate(parentGoal,tr);
								}
								break;

							// Decrements progs and sets the parent's results to usernum4 from the
							// latest undeleted progress row, or 0 if none remain.
							// The deleted row is excluded because it was already flagged in this
							// transaction.
							case MproDataType.Progress:
								sql="select goal from "+tname+" where guid=@gui";
								cmd.CommandText=sql;
								Guid progparent=(Guid)cmd.ExecuteScalar();
								decimal latestResult=0;

								if (progparent!=Guid.Empty)
								{
									parentEvGoal=progparent;
									//fetch a result for parent
									sql="select top 1 usernum4 from MproProgress where goal=@gui and deleted=0 order by date desc";
									cmd.CommandText=sql;
									cmd.Parameters.Clear();
									cmd.Parameters.AddWithValue("@gui",progparent);
									object oo2=cmd.ExecuteScalar();
									latestResult=0;
									if (oo2!=null && oo2!=DBNull.Value)
									{
										latestResult=(decimal)oo2;
									}
									sql="update mproGoals set progs=progs-1,results=@results,timestamp=@ticks where guid=@gui and progs>0";

									cmd.CommandText=sql;
									cmd.Parameters.Clear();
									cmd.Parameters.AddWithValue("@gui",progparent);
									cmd.Parameters.AddWithValue("@ticks",DateTime.UtcNow.Ticks);
									cmd.Parameters.AddWithValue("@results",latestResult);
									cmd.ExecuteNonQuery();
								}
								break;

							// Time cards change no counter here; the goal's hours are recomputed
							// by RefreshGoalHours inside the transaction.
							case MproDataType.TimeCard:
								sql="select goal from "+tname+" where guid=@gui";
								cmd.CommandText=sql;
								Guid tcgol=(Guid)cmd.ExecuteScalar();
								if (tcgol!=Guid.Empty)
								{
									RefreshGoalHours(tcgol,tr);
								}
								break;
						}

						// The audit entry is written with the open transaction, so a rollback also
						// removes it.
						if (MproAppEx.EnableAudit==true)
						{
							//new audit entry
							new MproAudit(dtype,guid,"",MproAuditEntryType.Delete,"",tr,this);
						}

						tr.Commit();
					}
					catch(Exception e)
					{
						// Errors thrown by Rollback itself are swallowed so that the original
						// exception is the one shown. The caller sees a normal return either way.
						try
						{
							tr.Rollback();
						}
						catch
						{
							//runtimes have it occur after dropped connections or such- ignore errors
						}
						MproAppEx.ShowError(e);
					}
				}
			}

			// Runs after the transaction whether or not it committed. parentGoal stays Guid.Empty
			// unless a goal with a parent was read above.
			if (dtype==MproDataType.Goal)
			{
				RenumberGoals(parentGoal);
			}

			// signal db events
			if (this.MproAppEx.EnableDatabaseEvents==true)
			{
				// Raised only when database events are enabled, with the data type, record guid
				// and the Delete entry type.
				this.onItemDeleted(this,new MproItemEventArgs(dtype,guid,MproAuditEntryType.Delete));
			}
		}


	}
}
