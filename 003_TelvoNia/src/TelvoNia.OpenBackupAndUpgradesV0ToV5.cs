/*
 * Upgrades a SQL Server database schema one version at a time and handles opening, backing up,
 * restoring and dropping databases for the TelvoNia class. Each UpdateDatabaseVn step runs its
 * statements in one transaction on the shared sqlcon connection. It ends by moving the stored
 * version from n+1 to n+2 only where the row still holds n+1; V0 instead adds the version column
 * and inserts a row at version 1. Directory work (backup, restore by index, drop, removing
 * entries) goes through the separate dircon connection, opened and closed around each call. Other
 * methods take either the remote path when useMpro7Net is set or a direct query on sqlcon.
 * OpenDatabase fills activeDb, which the ActiveDb* properties read back.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Management;
using System.Web;
using System.Web.Services;
using System.Windows.Forms;
using System.Xml;

namespace TelvoNia
{
	public partial class TelvoNia
	{
		/// <summary>
		/// Adds the MproFeedbacks and MproRecognitions tables, each keyed by a clustered guid
		/// primary key, then moves version 5 to 6. Both CREATE TABLE statements share one
		/// transaction, so if the second fails the first table is rolled back too. If either table
		/// already exists, SQL Server raises an error and the whole step is undone.
		/// </summary>
		private void UpdateDatabaseV5()
		{
			// Database events stay off for the whole step; the outer finally turns them back on
			// after both a commit and a rethrown failure.
			MproAppEx.EnableDatabaseEvents = false;
			try
			{
				using (SqlTransaction tran = sqlcon.BeginTransaction())
				{
					try 
					{
						string q = "";
						// One command object bound to tran is reused, with only CommandText
						// changed, so every statement joins the same transaction.
						using (SqlCommand cmd=new SqlCommand(q,sqlcon,tran))
						{
							//
							// Create new tables
							//
								q = "CREATE TABLE [dbo].[MproFeedbacks]"+
									"("+
									"	[guid] [uniqueidentifier] NOT NULL,"+
									"	[datatype] [varchar](50) COLLATE Latin1_General_CI_AS NULL,"+
									"	[deleted] [bit] NULL,"+
									"	[system] [bit] NULL,"+
									"	[goal] [uniqueidentifier] NULL,"+
									"	[who] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"	[notes] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"	[documents] [text] COLLATE Latin1_General_CI_AS NULL,"+
                                    "[xdata] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"	[name] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"	[description] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"	[topic] [uniqueidentifier] NULL,"+
									"	[type] [uniqueidentifier] NULL,"+
									"	[date] [datetime] NULL,"+
									"	[communicated] [datetime] NULL,"+
									"	[creator] [uniqueidentifier] NULL,"+
									" CONSTRAINT [PK_MproFeedbacks] PRIMARY KEY CLUSTERED "+
									"("+
									"	[guid] ASC"+
									")WITH (PAD_INDEX  = OFF, IGNORE_DUP_KEY = OFF) ON [PRIMARY]"+
									") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]";
								cmd.CommandText=q;
								cmd.CommandTimeout=600;
								cmd.ExecuteNonQuery();

								q = "CREATE TABLE [dbo].[MproRecognitions]"+
									"("+
									"	[guid] [uniqueidentifier] NOT NULL,"+
									"	[datatype] [varchar](50) COLLATE Latin1_General_CI_AS NULL,"+
									"	[deleted] [bit] NULL,"+
									"	[system] [bit] NULL,"+
									"	[goal] [uniqueidentifier] NULL,"+
									"	[who] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"[notes] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"	[documents] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"	[xdata] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"[type] [uniqueidentifier] NULL,"+
									"	[date] [datetime] NULL,"+
									"	[name] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"	[description] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"	[usertext1] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"	[usertext2] [text] COLLATE Latin1_General_CI_AS NULL,"+
									"	[usernum1] [decimal](18, 4) NULL,"+
									"	[usernum2] [decimal](18, 4) NULL,"+
									"	[userdate1] [datetime] NULL,"+
									"	[userdate2] [datetime] NULL,"+
									"	[creator] [uniqueidentifier] NULL,"+
									" CONSTRAINT [PK_MproRecognitions] PRIMARY KEY CLUSTERED "+
									"("+
									"	[guid] ASC"+
									")WITH (PAD_INDEX  = OFF, IGNORE_DUP_KEY = OFF) ON [PRIMARY]"+
									") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]";
								cmd.CommandText=q;
								cmd.CommandTimeout=600;
								cmd.ExecuteNonQuery();

							// The where clause makes the bump change zero rows, without error,
							// when the stored version is not 5.
							q="update telvoNia set version=6 where version=5";
							cmd.CommandText=q;
							cmd.CommandTimeout=600;
							cmd.ExecuteNonQuery();

						}
						tran.Commit();
					}
					catch (Exception ex)
					{
						try
						{
							// A failing rollback is swallowed so the original exception is the one
							// shown and rethrown.
							tran.Rollback();
						}
						catch {}

						// Errors are shown and passed on, so the later steps do not run.
						MproAppEx.ShowError(ex);
						// A bare throw keeps the original stack trace for the caller.
						throw;
					}
				}
			}
			finally
			{
				MproAppEx.EnableDatabaseEvents = true;
			}
		}

		/// <summary>
		/// Adds islink, notify and who columns to MproDocuments, fills them for existing rows, then
		/// moves version 4 to 5, all in one transaction.
		/// </summary>
		private void UpdateDatabaseV4()
		{
			MproAppEx.EnableDatabaseEvents = false;
			try
			{
				using (SqlTransaction tran = sqlcon.BeginTransaction())
				{
					try 
					{
						string q = "";
						using (SqlCommand cmd=new SqlCommand(q,sqlcon,tran))
						{
							//
							// Upgrade tables
							//
							
							q="alter table MproDocuments add islink bit NULL";
							cmd.CommandText=q;
							cmd.CommandTimeout=600;
							cmd.ExecuteNonQuery();

							q="alter table MproDocuments add notify bit NULL";
							cmd.CommandText=q;
							cmd.CommandTimeout=600;
							cmd.ExecuteNonQuery();

							q="alter table MproDocuments add who text NULL";
							cmd.CommandText=q;
							cmd.CommandTimeout=600;
							cmd.ExecuteNonQuery();

							// New columns come in as NULL; with no where clause, every existing
							// row gets islink=0, notify=0 and an empty who.
							q="update MproDocuments set islink=0,notify=0,who=''";
							cmd.CommandText=q;
							cmd.CommandTimeout=600;
							cmd.ExecuteNonQuery();

							q="update telvoNia set version=5 where version=4";
							cmd.CommandText=q;
							cmd.CommandTimeout=600;
							cmd.ExecuteNonQuery();

						}
						tran.Commit();
					}
					catch (Exception ex)
					{
						try
						{
							tran.Rollback();
						}
						catch {}

						MproAppEx.ShowError(ex);
						throw;
					}
				}
			}
			finally
			{
				MproAppEx.EnableDatabaseEvents = true;
			}
		}

		/// <summary>
		/// Works in two parts. It first extends the goal field list XML in memory with four fields.
		/// Then, in one transaction, it marks the filters used by live views as system, adds custom
		/// columns and moves version 3 to 4.
		/// </summary>
		private void UpdateDatabaseV3()
		{
			MproAppEx.EnableDatabaseEvents = false;
			try
			{
				// Update Goal Fields
				XmlDocument doc = new XmlDocument();
				// If the stored document has no fields child, fcont is null and the first
				// AppendChild throws before any transaction starts; the finally still re-enables
				// events.
				doc.LoadXml(GetConfig("goalfields","*","*"));

				XmlNode fcont = doc.DocumentElement.SelectSingleNode("fields");
				// Each new field is built the same way, e.g. <field mproid="0" name="review"
				// type="bool"><caption>Performance Review</caption></field>, and appended under
				// fields.
				XmlNode fld = doc.CreateElement("field");

				XmlAttribute attr = doc.CreateAttribute("mproid");
				attr.Value="0";
				fld.Attributes.Append(attr);

				attr = doc.CreateAttribute("name");
				attr.Value="review";
				fld.Attributes.Append(attr);

				attr = doc.CreateAttribute("type");
				attr.Value="bool";
				fld.Attributes.Append(attr);

				XmlNode cap = doc.CreateElement("caption");
				cap.InnerText="Performance Review";
				fld.AppendChild(cap);

				fcont.AppendChild(fld);

				fld = doc.CreateElement("field");

				attr = doc.CreateAttribute("mproid");
				attr.Value="0";
				fld.Attributes.Append(attr);

				attr = doc.CreateAttribute("name");
				attr.Value="resourceallocation";
				fld.Attributes.Append(attr);

				attr = doc.CreateAttribute("type");
				attr.Value="bool";
				fld.Attributes.Append(attr);

				cap = doc.CreateElement("caption");
				cap.InnerText="Resource Allocation";
				fld.AppendChild(cap);

				fcont.AppendChild(fld);

				fld = doc.CreateElement("field");

				attr = doc.CreateAttribute("mproid");
				attr.Value="0";
				fld.Attributes.Append(attr);

				attr = doc.CreateAttribute("name");
				attr.Value="strategic";
				fld.Attributes.Append(attr);

				attr = doc.CreateAttribute("type");
				attr.Value="bool";
				fld.Attributes.Append(attr);

				cap = doc.CreateElement("caption");
				cap.InnerText="Strategic Goal";
				fld.AppendChild(cap);

				fcont.AppendChild(fld);

				fld = doc.CreateElement("field");

				attr = doc.CreateAttribute("mproid");
				attr.Value="0";
				fld.Attributes.Append(attr);

				attr = doc.CreateAttribute("name");
				attr.Value="strategiclink";
				fld.Attributes.Append(attr);

				// Unlike the three flag fields, this one uses type strategicid instead of bool.
				attr = doc.CreateAttribute("type");
				attr.Value="strategicid";
				fld.Attributes.Append(attr);

				cap = doc.CreateElement("caption");
				cap.InnerText="Strategic Alignment";
				fld.AppendChild(cap);

				fcont.AppendChild(fld);

				// The goal field list is saved through PutConfig only after the transaction
				// commits, so a rerun after a rollback does not add these four fields twice.
				using (SqlTransaction tran = sqlcon.BeginTransaction())
				{
					try 
					{
						//
						// Select custom views
						//
						string q = "select filter from MproViews where deleted=0";
						using (SqlCommand cmd=new SqlCommand(q,sqlcon,tran))
						{
							ArrayList list = new ArrayList();

							using (SqlDataReader sdr = cmd.ExecuteReader())
							{
								while (sdr.Read())
								{
									// GetGuid throws on a NULL filter, which rolls the step back;
									// Guid.Empty values are skipped.
									Guid filter = sdr.GetGuid(0);
									if (filter != Guid.Empty)
									{
										list.Add(sdr.GetGuid(0));
									}
								}
								// The reader must be finished before the same connection runs the
								// updates below; the using block would close it as well.
								sdr.Close();
							}

							// Each collected filter row gets system=1. The parameter list is
							// cleared per pass so @gui is defined once, and a guid listed twice
							// just updates the same row again.
							q="update MproFilters set system=1 where guid=@gui";
							cmd.CommandText=q;
							foreach (Guid filter in list)
							{
								cmd.Parameters.Clear();
								cmd.Parameters.AddWithValue("@gui",filter);
								cmd.CommandTimeout=600;
								cmd.ExecuteNonQuery();
							}
							// Cleared so the ALTER statements that follow run without the leftover
							// @gui value.
							cmd.Parameters.Clear();

							//
							// Upgrade tables
							//
							
							q="alter table MproFilters add custom bit NULL";
							cmd.CommandText=q;
							cmd.CommandTimeout=600;
							cmd.ExecuteNonQuery();

							q="alter table MproCriteria add custom bit NULL";
							cmd.CommandText=q;
							cmd.CommandTimeout=600;
							cmd.ExecuteNonQuery();

							q="update telvoNia set version=4 where version=3";
							cmd.CommandText=q;
							cmd.CommandTimeout=600;
							cmd.ExecuteNonQuery();

						}
						tran.Commit();
						// If PutConfig throws here, the catch calls Rollback on an already
						// committed transaction. That exception is swallowed, so the PutConfig
						// error is shown and rethrown while the schema changes stay in place.
						PutConfig("goalfields","*","*",doc.OuterXml);
					}
					catch (Exception ex)
					{
						try
						{
							tran.Rollback();
						}
						catch {}

						MproAppEx.ShowError(ex);
						throw;
					}
				}
			}
			finally
			{
				MproAppEx.EnableDatabaseEvents = true;
			}
		}

		/// <summary>
		/// Adds a datatype column to MproGroups, sets it to 'Group' on every row, then moves
		/// version 2 to 3. Unlike V3 to V5, it leaves the database events flag as it finds it.
		/// </summary>
		private void UpdateDatabaseV2()
		{
			// Don't enable database events here...
			string q = "alter table MproGroups add datatype varchar(50) NULL";
            using (SqlTransaction tran = sqlcon.BeginTransaction())
			{
				try 
				{
					using (SqlCommand cmd=new SqlCommand(q,sqlcon,tran))
					{
						cmd.CommandTimeout=600;
						cmd.ExecuteNonQuery();

						q="update MproGroups set datatype='Group'";
						cmd.CommandText=q;
						cmd.CommandTimeout=600;
						cmd.ExecuteNonQuery();

						q="update telvoNia set version=3 where version=2";
						cmd.CommandText=q;
						cmd.CommandTimeout=600;
						cmd.ExecuteNonQuery();
					}
					tran.Commit();
				}
				catch (Exception ex)
				{
					try
					{
						tran.Rollback();
					}
					catch {}

					MproAppEx.ShowError(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Passes every stored report layout through MproItem.ZipImage and writes the result back
		/// by guid, then moves version 1 to 2, all in one transaction.
		/// </summary>
		private void UpdateDatabaseV1()
		{
			// Don't enable database events here...
			string q = "select guid,reportlayout from MproReports";
			using (SqlTransaction tran = sqlcon.BeginTransaction())
			{
				try 
				{
					using (DataSet ds=new DataSet())
					{
						using (SqlDataAdapter da=new SqlDataAdapter(q,sqlcon))
						{
							// ADO.NET rejects a command on a connection with a pending local
							// transaction unless the command is given that transaction, so the
							// adapter's select must carry tran.
							da.SelectCommand.Transaction=tran;
							da.SelectCommand.CommandTimeout=600;
							// All reports are loaded into memory first, so the read is complete
							// before the per-row updates run on the same connection.
							da.Fill(ds,"report");
						}

						foreach (DataRow row in ds.Tables["report"].Rows) 
						{
							// A NULL reportlayout fails the byte[] cast, which rolls back every
							// layout already rewritten in this step.
							byte[] layout = MproItem.ZipImage((byte[])row["reportlayout"]);
							
							q = "update MproReports set reportlayout=@layout where guid=@gui";
							using (SqlCommand cmd=new SqlCommand(q,sqlcon,tran))
							{
								cmd.Parameters.AddWithValue("@layout",layout);
								cmd.Parameters.AddWithValue("@gui",(Guid)row["guid"]);
								cmd.CommandTimeout=600;
								cmd.ExecuteNonQuery();
							}
						}
					}

					// This command sets no CommandTimeout, so it uses the ADO.NET default of 30
					// seconds rather than 600.
					q="update telvoNia set version=2 where version=1";
					using (SqlCommand cmd=new SqlCommand(q,sqlcon,tran))
					{
						cmd.ExecuteNonQuery();
					}

					tran.Commit();
				}
				catch (Exception ex)
				{
					try
					{
						tran.Rollback();
					}
					catch {}

					MproAppEx.ShowError(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Adds the version column to TelvoNia and inserts a row holding default sync settings at
		/// version 1. It then adds an xsync text column to MproGoals, MproTodos and MproEvents. A
		/// wait state spans the step and is ended on both paths.
		/// </summary>
		private void UpdateDatabaseV0()
		{
			// Don't enable database events here...

			MproAppEx.BeginWait();

			using (SqlTransaction tran = sqlcon.BeginTransaction())
			{
				try 
				{
					string q = "";
					using (SqlCommand cmd=new SqlCommand(q,sqlcon,tran))
					{
						// Upgrade TelvoNia

						q="alter table TelvoNia add version int NULL";
						cmd.CommandText=q;
						cmd.CommandTimeout=600;
						cmd.ExecuteNonQuery();

						string xdata="<managepro><sync>"+
							"<outlook enable=\"false\"/>"+
							"<groupwise enable=\"false\"/>"+
							"<lotus enable=\"false\"/>"+
							"</sync></managepro>";
						
						// A new row is inserted rather than updated, so any earlier TelvoNia
						// rows remain; GetDatabaseXData reads only the top one.
						q="insert into TelvoNia (xdata,version) values (@xdata,1)";
						cmd.CommandText=q;
						cmd.CommandTimeout=600;
						cmd.Parameters.AddWithValue("@xdata",xdata);
						cmd.ExecuteNonQuery();
						// Cleared so @xdata is not carried into the ALTER commands that follow.
						cmd.Parameters.Clear();
						
						
						// Upgrade Goals, Todos, Events		
				
						q="alter table MproGoals add xsync text NULL";
						cmd.CommandText=q;
						cmd.CommandTimeout=600;
						cmd.ExecuteNonQuery();

						q="alter table MproTodos add xsync text NULL";
						cmd.CommandText=q;
						cmd.CommandTimeout=600;
						cmd.ExecuteNonQuery();

						q="alter table MproEvents add xsync text NULL";
						cmd.CommandText=q;
						cmd.CommandTimeout=600;
						cmd.ExecuteNonQuery();
					}
					tran.Commit();
				}
				catch (Exception ex)
				{
					try
					{
						tran.Rollback();
					}
					catch {}

					MproAppEx.ShowError(ex);
					// EndWait is called here because the exception skips the EndWait after the
					// using block.
					MproAppEx.EndWait();
					throw;
				}
			}

			MproAppEx.EndWait();
		}

		public void ClearBinaryConfigCache()
		{
			this.binaryConfig.Clear();
		}
		
		/// <summary>
		/// Reports whether any MproGeneric row has the given type and a tag matching by LIKE.
		/// Wildcards in tag therefore act as patterns, e.g. "goal%" matches "goaldetails". In
		/// remote mode the answer comes from the service instead.
		/// </summary>
		public bool GenericExists(string type, string tag)
		{
			bool retval = false;

			if (useMpro7Net)
			{
				retval = (bool)GetMpro7NetObject(
					"GenericExists",
					new string[] {"type",type,"tag",tag});
			}
			else
			{
				string q = "select guid from MproGeneric where type=@type and tag like @tag";

				using (SqlCommand cmd=new SqlCommand(q,sqlcon))
				{
					cmd.Parameters.AddWithValue("@type",type);
					cmd.Parameters.AddWithValue("@tag",tag);

					object result = cmd.ExecuteScalar();
					// ExecuteScalar returns null when no row matches, so only a returned guid
					// counts as found.
					if ((result != null)&&(result != DBNull.Value))
					{
						retval = true;
					}
				}
			}

			return retval;
		}

		/// <summary>
		/// For six detail tags, creates and saves a MproGeneric of type Details that holds the
		/// matching binary config bytes. In remote mode the service method runs instead.
		/// </summary>
		public void ConvertDetails()
		{
			if (useMpro7Net)
			{
				CallMpro7NetMethod("ConvertDetails");
			}
			else 
			{
				MproAppEx.EnableDatabaseEvents = false;

				try
				{
					MproGeneric generic;
					byte[] data = null;

					generic = new MproGeneric(MproAppEx);
					generic.Create();
					generic.Type = "Details";
					generic.Tag = "goaldetails";
					data = GetBinaryConfigEx("goaldetails","*","*");			
					// When no config row exists, the generic is still created and saved, just
					// without BData.
					if (data != null)
					{
						generic.BData = data;
					}
					generic.Update();

					generic = new MproGeneric(MproAppEx);
					generic.Create();
					generic.Type = "Details";
					generic.Tag = "tododetails";
					data = GetBinaryConfigEx("tododetails","*","*");			
					if (data != null)
					{
						generic.BData = data;
					}
					generic.Update();

					generic = new MproGeneric(MproAppEx);
					generic.Create();
					generic.Type = "Details";
					generic.Tag = "eventdetails";
					data = GetBinaryConfigEx("eventdetails","*","*");			
					if (data != null)
					{
						generic.BData = data;
					}
					generic.Update();

					generic = new MproGeneric(MproAppEx);
					generic.Create();
					generic.Type = "Details";
					generic.Tag = "progressdetails";
					data = GetBinaryConfigEx("progressdetails","*","*");			
					if (data != null)
					{
						generic.BData = data;
					}
					generic.Update();

					generic = new MproGeneric(MproAppEx);
					generic.Create();
					generic.Type = "Details";
					generic.Tag = "resourcedetails";
					data = GetBinaryConfigEx("progressdetails","*","*");			
					if (data != null)
					{
						generic.BData = data;
					}
					generic.Update();

					generic = new MproGeneric(MproAppEx);
					generic.Create();
					generic.Type = "Details";
					generic.Tag = "meetingdetails";
					data = GetBinaryConfigEx("progressdetails","*","*");			
					if (data != null)
					{
						generic.BData = data;
					}
					generic.Update();

					// The flag is set only after all six saves succeed. On failure the error is
					// shown but not rethrown, and generics saved before the failure stay saved, as
					// no transaction wraps them.
					newDetailsFormat = true;
				}
				catch(Exception ex)
				{
					MproAppEx.ShowError(ex);
				}
				finally
				{
					MproAppEx.EnableDatabaseEvents = true;
				}
			}
		}

		/// <summary>
		/// Returns the bdata bytes of the MproConfig row matching type, userid and groupid, or null
		/// when there is no row or the value is NULL.
		/// </summary>
		public byte[] GetBinaryConfigEx(string type, string userid, string groupid)
		{
			object result = null;

			string q="select bdata from MproConfig where type=@type "+
				"and userid=@userid and groupid=@groupid";

			using (SqlCommand cmd=new SqlCommand(q,sqlcon))
			{
				// A null argument is sent as DBNull. Under SQL Server's default ANSI_NULLS an
				// equality with NULL never matches, so such a call returns null.
				cmd.Parameters.AddWithValue("@type",(object)type ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@userid",(object)userid ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@groupid",(object)groupid ?? DBNull.Value);
				result = cmd.ExecuteScalar();
			}

			return ((result == null)||(result == DBNull.Value) ? null : (byte[])result);
		}

		public bool IsSQLExpress
		{
			get
			{
				return isSQLExpress;
			}
		}
		
		/// <summary>
		/// Runs q inside a transaction and returns its results. The transaction is committed only
		/// when allowUpdate is true; otherwise it is rolled back, so any data changes q made are
		/// undone while the rows are still returned.
		/// </summary>
		public DataSet ExecuteQuery(string q, bool allowUpdate)
		{
			DataSet ds = new DataSet();

			using (SqlTransaction tran = sqlcon.BeginTransaction())
			{
				try 
				{
					using(SqlDataAdapter sda=new SqlDataAdapter(q,sqlcon))
					{
						sda.SelectCommand.Transaction = tran;
						sda.SelectCommand.CommandTimeout = 600;
						sda.Fill(ds);
					}
				
					if (allowUpdate)
					{
						tran.Commit();
					}
					else 
					{
						tran.Rollback();
					}
				}
				catch (Exception ex)
				{
					try
					{
						tran.Rollback();
					}
					catch {}
					throw ex;
				}
			}
			
			return ds;
		}

		/// <summary>
		/// Returns the xdata of one TelvoNia row, or an empty string when there is no row or the
		/// value is NULL.
		/// </summary>
		public string GetDatabaseXData()
		{
			string retval="";
			object result = null;

			if (useMpro7Net)
			{
				result = GetMpro7NetObject("GetDatabaseXData");
				if ((result != null)&&(result != DBNull.Value))
				{
					retval = (string)result;
				}
			}
			else
			{
				// With no ORDER BY, SQL Server does not guarantee which row top 1 returns when
				// several exist.
				string q = "select top 1 xdata from telvoNia";
				using (SqlCommand cmd=new SqlCommand(q,sqlcon))
				{
					result = cmd.ExecuteScalar();
					if ((result != null)&&(result != DBNull.Value))
					{
						retval = (string)result;
					}
				}
			}

			return retval;
		}

		/// <summary>
		/// Stores xdata on the database row, or via the remote service. A local failure is rolled
		/// back and shown but not rethrown, so the caller cannot tell it failed.
		/// </summary>
		public void PutDatabaseXData(string xdata)
		{
			if (useMpro7Net)
			{
				CallMpro7NetMethod("PutDatabaseXData",new string[] {"xdata",xdata});
			}
			else 
			{
				// With no where clause, every row of TelvoNia gets the same xdata.
				string q = "update TelvoNia set xdata=@xdata";

				using (SqlTransaction tran = sqlcon.BeginTransaction())
				{
					try 
					{
						using (SqlCommand cmd=new SqlCommand(q,sqlcon,tran))
						{
							cmd.Parameters.AddWithValue("@xdata",xdata);
							cmd.ExecuteNonQuery();
						}
						tran.Commit();
					}
					catch (Exception ex)
					{
						try
						{
							tran.Rollback();
						}
						catch {}
						MproAppEx.ShowError(ex);
					}
				}
			}
		}

		/// <summary>
		/// Runs the progress-reporting overload inside a wait state and discards the final
		/// percentage.
		/// </summary>
		public void RefreshRollups(ArrayList rollFields)
		{
			int percentFinished=0;
			MproAppEx.BeginWait();
			RefreshRollups(rollFields,ref percentFinished);
			MproAppEx.EndWait();
		}

		//
		// Public Properties
		//

		public int ActiveDb
		{
			get
			{
				return activeDb;
			}
		}

		/// <summary>
		/// An activeDb of -1, set by OpenDatabase(string), yields "REMOTE" and isWeb yields a fixed
		/// name. Otherwise the name comes from the directory row at index activeDb.
		/// </summary>
		public string ActiveDbName
		{
			get
			{
				if (activeDb==-1)
				{
					return "REMOTE";
				}
				else if (isWeb)
				{
					return "MPro7Net";
				}
				else
				{
					return (string)Directory.Tables["dir"].Rows[activeDb]["name"];
				}
			}
		}

		public string ActiveDbDatabaseName
		{
			get
			{
				if (activeDb==-1)
				{
					return "REMOTE";
				}
				else if (isWeb)
				{
					return "MPro7Net";
				}
				else
				{
					return (string)Directory.Tables["dir"].Rows[activeDb]["dbname"];

				}
			}
		}

		/// <summary>
		/// Unlike the two name properties, this one has no isWeb branch and reads the dbo column
		/// whenever activeDb is not -1.
		/// </summary>
		public string ActiveDbOwner
		{
			get
			{
				if (activeDb==-1)
				{
					return "REMOTE";
				}
				return (string)Directory.Tables["dir"].Rows[activeDb]["dbo"];
			}
		}

		/// <summary>
		/// Backs up the active database through the directory connection. WITH INIT overwrites any
		/// backup sets already in the file, and a timeout of 0 lets the backup run as long as it
		/// needs.
		/// </summary>
		public void CreateSQLBackup(string path)
		{
			dircon.Open();

			string q = "BACKUP DATABASE @dbname to disk=@path WITH INIT";
			using (SqlCommand cmd=new SqlCommand(q,dircon))
			{
				try
				{
					cmd.Parameters.AddWithValue("@dbname",ActiveDbDatabaseName);
					cmd.Parameters.AddWithValue("@path",(object)path ?? DBNull.Value);
					cmd.CommandTimeout=0; // no timeout
					cmd.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					dircon.Close();
				}
			}
		}

		/// <summary>
		/// Restores the backup over the database that sqlcon points at, using an admin connection
		/// string from app settings. The fixed logical files Mpro7Template and Mpro7Template_Log
		/// are moved to files named after the database, e.g. name Sales with SqlDataPath D:\Data
		/// gives D:\Data\Sales_Data.mdf. It then sets the database owner.
		/// </summary>
		public void RestoreSQLBackupEx(string path, string dbowner)
		{
			// The target name is taken from the current connection before CloseDatabase is called.
			string name = this.sqlcon.Database;
			
			CloseDatabase();

			

			string dd = this.sqlDataPath;
			string ld = this.sqlDataPath;

			// The app settings SqlDataPath and SqlLogPath override sqlDataPath for the data and
			// log files separately.
			if (System.Configuration.ConfigurationManager.AppSettings["SqlDataPath"] != null)
			{
				dd = System.Configuration.ConfigurationManager.AppSettings["SqlDataPath"];
			}
			if (System.Configuration.ConfigurationManager.AppSettings["SqlLogPath"] != null)
			{
				ld = System.Configuration.ConfigurationManager.AppSettings["SqlLogPath"];
			}

			string connStr = System.Configuration.ConfigurationManager.AppSettings["SqlAdminConnection"];
			using (SqlConnection scon = new SqlConnection(connStr))
			{
				scon.Open();
				
				string query = "restore database @name from disk=@path with replace, move 'Mpro7Template' to @datafile,move 'Mpro7Template_Log' to @logfile";

				using (SqlCommand cmd=new SqlCommand(query,scon))
				{
					try
					{
						cmd.Parameters.AddWithValue("@name",name);
						cmd.Parameters.AddWithValue("@path",(object)path ?? DBNull.Value);
						cmd.Parameters.AddWithValue("@datafile",System.IO.Path.Combine(dd,name+"_Data.mdf"));
						cmd.Parameters.AddWithValue("@logfile",System.IO.Path.Combine(ld,name+"_Log.ldf"));
						cmd.CommandTimeout=0; // no timeout
						cmd.ExecuteNonQuery();
						
						// Restore database owner
						query = "EXEC sp_changedbowner @owner";
						cmd.CommandText = query;
						cmd.Parameters.Clear();
						cmd.Parameters.AddWithValue("@owner",(object)dbowner ?? DBNull.Value);

						// sp_changedbowner acts on the current database, so the admin connection
						// is switched to the restored one before it runs.
						scon.ChangeDatabase(name);

						try
						{
							cmd.ExecuteNonQuery();
						}
						catch (Exception ex)
						{
							throw ex;
						}
					}
					catch (Exception ex)
					{
						throw ex;
					}

				}


			}
		}

		/// <summary>
		/// Restores the active database from a backup file through the directory connection, with
		/// audit, rollup and database events switched off. They are turned back on whether the
		/// restore succeeds or throws.
		/// </summary>
		public void RestoreSQLBackup(string path)
		{
			MproAppEx.CloseDatabase();
			MproAppEx.EnableAudit = false;
			MproAppEx.EnableRollup = false;
			MproAppEx.EnableDatabaseEvents = false;

			dircon.Open();

			string q = "RESTORE DATABASE @dbname from disk=@path with replace, "+
				"move 'Mpro7Template' to @datafile, "+
				"move 'Mpro7Template_Log' to @logfile";

			using (SqlCommand cmd=new SqlCommand(q,dircon))
			{
				try
				{
					cmd.Parameters.AddWithValue("@dbname",ActiveDbDatabaseName);
					cmd.Parameters.AddWithValue("@path",(object)path ?? DBNull.Value);
					// Paths are joined by plain concatenation, so sqlDataPath needs a trailing
					// separator, e.g. C:\Data\ with Sales gives C:\Data\Sales_data.mdf.
					cmd.Parameters.AddWithValue("@datafile",sqlDataPath+ActiveDbDatabaseName+"_data.mdf");
					cmd.Parameters.AddWithValue("@logfile",sqlDataPath+ActiveDbDatabaseName+"_log.ldf");
					cmd.CommandTimeout=0; // no timeout
					cmd.ExecuteNonQuery();
					
					// The owner is reset only for non-trusted connections. A failure there is
					// shown but not rethrown, and dircon is switched back to the database it was
					// on.
					if (!useTrustedConnection)
					{
						// Restore database owner
						string olddb = dircon.Database;
						dircon.ChangeDatabase(ActiveDbDatabaseName);

						q = "EXEC sp_changedbowner @owner";
						cmd.CommandText = q;
						cmd.Parameters.Clear();
						cmd.Parameters.AddWithValue("@owner",ActiveDbOwner);

						try
						{
							cmd.ExecuteNonQuery();
						}
						catch(Exception changedbowner)
						{
							MproAppEx.ShowError(changedbowner);
						}

						dircon.ChangeDatabase(olddb);
					}
				}
				catch (Exception ex)
				{
					dircon.Close();
					MproAppEx.EnableDatabaseEvents = true;
					MproAppEx.EnableAudit = true;
					MproAppEx.EnableRollup = true;
					throw ex;
				}
			}

			dircon.Close();
			MproAppEx.EnableDatabaseEvents = true;
			MproAppEx.EnableAudit = true;
			MproAppEx.EnableRollup = true;
		}

		/// <summary>
		/// Returns the remote flag of directory row ix, treating NULL as false; an index out of
		/// range throws.
		/// </summary>
		public bool IsRemote(int ix)
		{
			bool retval = false;

			if (Directory.Tables[0].Rows[ix]["remote"] != DBNull.Value)
			{
				retval = (bool)Directory.Tables[0].Rows[ix]["remote"];
			}

			return retval;
		}
		
		public void RemoveDirectoryEntry(int ix,bool drop)
		{
			// The name is read before the row is deleted because the directory is reloaded by
			// OpenDirectory at the end.
			string name = (string)Directory.Tables[0].Rows[ix]["dbname"];

			// Deletes the directory row by guid in its own transaction on dircon, which is closed
			// in the finally even if the delete fails.
			string q = "delete databases where guid=@gui";
			dircon.Open();
			try
			{
            
				using (SqlTransaction tran = dircon.BeginTransaction())
				{
					using (SqlCommand cmd=new SqlCommand(q,dircon, tran))
					{
						cmd.Parameters.AddWithValue("@gui",Directory.Tables[0].Rows[ix]["guid"]);
						cmd.ExecuteNonQuery();
						tran.Commit();
					}
				}
			}
			finally
			{
				dircon.Close();
			}

			// Drop database, if necessary
			if (drop)
			{
				DropDatabase(name);
			}

			OpenDirectory();
		}

		/// <summary>
		/// Closes the active database, drops it and deletes its directory row, then reloads the
		/// directory.
		/// </summary>
		public void DropDatabase()
		{
			string dbname = ActiveDbDatabaseName;

			CloseDatabase();
			
			dircon.Open();
			// DROP DATABASE cannot take a parameter, so the name is bracket-quoted with any ]
			// doubled, e.g. a]b becomes [a]]b].
			string q = "DROP DATABASE ["+dbname.Replace("]","]]")+"]";

			try
			{
				using (SqlCommand cmd=new SqlCommand(q,dircon))
				{
					cmd.ExecuteNonQuery();

					q = "delete Databases where dbname=@dbname";
					cmd.CommandText = q;
					cmd.Parameters.AddWithValue("@dbname",ActiveDbDatabaseName);
					cmd.ExecuteNonQuery();
				}
			}
			finally
			{
				dircon.Close();
			}

			OpenDirectory();
		}

		/// <summary>
		/// In remote mode it starts a service session and checks the reply. In local mode it
		/// connects to directory entry ix and calls CheckDatabaseVersion. Both paths then load
		/// lookup lists, caches and filters and run the goal and calendar routines before marking
		/// the database open. Failures are shown and return false.
		/// </summary>
		public bool OpenDatabase(int ix)
		{
			if (UseMpro7Net) 
			{
				// Each open starts a new session guid, which is passed to CreateApp.
				mpro7NetGuid = System.Guid.NewGuid();
				LogMpro7NetStart("CreateApp","");

				// Add machine id to createapp
				XmlAttribute ndx = xsmrt.CreateAttribute("machine");
				try
				{
					// If reading the machine id throws, a fixed fallback value is sent instead.
					ndx.Value = GetMachineIdEx();
				}
				catch  
				{
					ndx.Value = "XXXX";
				}
				// XmlAttributeCollection.Append replaces an attribute of the same name, so
				// repeated opens update machine and build rather than duplicate them.
				xsmrt.DocumentElement.Attributes.Append(ndx);
				ndx = xsmrt.CreateAttribute("build");
				ndx.Value = MproAppEx_.BuildNumber.ToString();
				xsmrt.DocumentElement.Attributes.Append(ndx);

				string rdata="";
				try 
				{
					// If CreateApp throws, the log line begun by LogMpro7NetStart is left without
					// its end part.
					rdata = this.mpro7Net.CreateApp(mpro7NetGuid, xsmrt.OuterXml);
				}
				catch (Exception exmpro7) 
				{
					MproAppEx.ShowError("Connection to server failed: "+exmpro7.Message);
					return false;
				}

				XmlDocument rd = new XmlDocument();
				rd.LoadXml(rdata);

				// Any reply root text other than "ok" fails the open. A build element means the
				// client is too old and sets buildError; otherwise the error element's text is
				// shown.
				if (rd.DocumentElement.InnerText != "ok") 
				{
					// check for mproinfo retval
					if (rd.DocumentElement.SelectSingleNode("build") != null) 
					{
						MproAppEx.ShowError("Client version is not compatible.  You must have build "+
							rd.DocumentElement.SelectSingleNode("build").Attributes["minimum"].Value+" or later to connect to this server!");
						this.buildError = true;
						return false;
					}
					else 
					{
						MproAppEx.ShowError(rd.DocumentElement.SelectSingleNode("error").InnerText);
						return false;
					}
				}
				// The utc attribute is read unconditionally, so a reply without it throws here;
				// the three analysis flags are changed only when present.
				MproAppEx_.Mpro7NetUtc = System.Convert.ToInt32(rd.DocumentElement.Attributes["utc"].Value);
				if (rd.DocumentElement.Attributes["analysis"] != null) 
				{
					MproAppEx.AnalysisExists = System.Convert.ToBoolean(rd.DocumentElement.Attributes["analysis"].Value);
				}
				if (rd.DocumentElement.Attributes["analysisv3"] != null) 
				{
					MproAppEx.AnalysisV3Exists = System.Convert.ToBoolean(rd.DocumentElement.Attributes["analysisv3"].Value);
				}
				if (rd.DocumentElement.Attributes["analysisv4"] != null) 
				{
					MproAppEx.AnalysisV4Exists = System.Convert.ToBoolean(rd.DocumentElement.Attributes["analysisv4"].Value);
				}
				LogMpro7NetEnd();
			}
			else 
			{
				// Close previous db connection
				if (IsOpen)
					CloseDatabase();

				//attempt to establish a new connection
				try
				{
					// activeDb is set before connecting, so after a failed open it still holds ix
					// even though false is returned.
					this.activeDb=ix;
					connectionString= DirectoryConnection(ix);
					sqlcon=new SqlConnection(connectionString);
					sqlcon.Open();

					CheckDatabaseVersion();
				}
				catch(Exception sqlconnect)
				{
					MproAppEx.ShowError(sqlconnect);
					return false;
				}
			}

			// Progress messages appear only in remote mode; the loading calls below run in both
			// modes.
			if (this.UseMpro7Net) 
			{
                MproAppEx.ShowGlobalProgress("Loading lists..", "Please Wait...");
                
			}
			this.LoadListLookupTables();
			if (this.UseMpro7Net) 
			{
                MproAppEx.ShowGlobalProgress("Loading system caches..", "Please Wait...");
                
			}
			this.LoadCacheItems();
            
			if (this.UseMpro7Net) 
			{
                MproAppEx.ShowGlobalProgress("Loading filters..", "Please Wait...");
                
			}
			this.LoadFilters();
			this.GoalBehindCheck();
			this.RollCalendarItemsForward();
			this.isOpen = true;
			return true;
		}

		/// <summary>
		/// Opens the first directory row whose dbname equals name, using its row position as the
		/// index. The string == compare is ordinal and case-sensitive; no match returns false.
		/// </summary>
		public bool OpenDatabaseByName(string name)
		{
			int ix = 0;

			foreach (DataRow row in this.Directory.Tables[0].Rows) 
			{
				// Compare names..
				if ((string)row["dbname"] == name) 
				{
					return this.OpenDatabase(ix);
				}
				ix++;
			}
			return false;
		}

		/// <summary>
		/// Ends the log line begun by LogMpro7NetStart with the byte count and elapsed seconds.
		/// Ticks are 100 ns, so 25,000,000 ticks gives 2.5. Write errors are swallowed.
		/// </summary>
		private void LogMpro7NetEnd()
		{
			long endTicks = DateTime.Now.Ticks;
			long diffTicks = endTicks - this.mpro7NetLogTicks;
			double secs = diffTicks/10000000.0;
			try
			{
				this.mpro7NetLog.Write(this.mpro7NetLogBytes.ToString()+","+secs.ToString()+"\n");
			}
			catch
			{}
		}

		/// <summary>
		/// Opens Mpro7Net.log on first use and reuses the writer afterwards. It resets the timer
		/// and byte count and writes "method,params," for LogMpro7NetEnd to finish.
		/// </summary>
		private void LogMpro7NetStart(string m, string p)
		{
			try
			{
				if (this.mpro7NetLog == null)
				{
					this.mpro7NetLog = new StreamWriter("Mpro7Net.log");
				}
				this.mpro7NetLogTicks = DateTime.Now.Ticks;
				this.mpro7NetLogBytes = 0;
				this.mpro7NetLog.Write(m+","+p+",");
			}
			catch
			{}
		}

		/// <summary>
		/// Opens a database by a raw connection string. activeDb becomes -1, so the ActiveDb name
		/// properties return "REMOTE". Connection errors are rethrown rather than shown, and no
		/// progress messages are displayed.
		/// </summary>
		public bool OpenDatabase(string cstr)
		{
			if (IsOpen)
				CloseDatabase();

			//attempt to establish a new connection
			try
			{
				this.activeDb=-1;
				connectionString = cstr;
				sqlcon=new SqlConnection(connectionString);
				sqlcon.Open();

				CheckDatabaseVersion();
			}
			catch(Exception ex)
			{
				throw ex;
			}
			this.LoadListLookupTables();
			this.LoadCacheItems();
			this.LoadFilters();
			this.GoalBehindCheck();
			this.RollCalendarItemsForward();
			this.isOpen = true;
			return true;
		}
	}
}
