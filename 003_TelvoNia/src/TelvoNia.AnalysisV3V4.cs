/*
 * Upgrades the application's SQL Server schema one version at a time. UpgradeDatabase takes the
 * stored version and runs every UpdateDatabaseVn step from that number through V21, in ascending
 * order. Each step works on the shared connection sqlcon and shows a global progress message. It
 * runs its DDL and a bump of the telvoNia version row inside one transaction, and it either
 * commits or rolls back, shows the error and rethrows. The CreateAnalysisExtensions methods add
 * user columns to MproGoals. Unless columnsOnly is set, they also add field definitions to the
 * "goalfields" config XML and save it after their own transaction commits.
 */
using System;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.IO;
using System.Management;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Security.Cryptography;

using Chilkat;


namespace TelvoNia
{
	public partial class TelvoNia
	{
		/// <summary>
		/// version is the version currently stored in the database. Case n runs UpdateDatabaseVn
		/// and then every later step up to V21. For example, version 18 runs V18, V19, V20 and V21,
		/// which leaves the stored version at 22. A value outside 0 to 21, including 22 itself,
		/// matches no case and runs nothing. A step that fails rethrows, so the rest of the chain
		/// is skipped. Because each step commits its own version bump, the database stays at the
		/// last version that committed.
		/// </summary>
		void UpgradeDatabase(int version)
		{
			try
			{
				switch (version)
				{
					// The order matters. Each step bumps the version with "where version=N", so a
					// step that ran before its predecessor would match no row and leave the
					// version unchanged.
					case 0:
						UpdateDatabaseV0();
						UpdateDatabaseV1();
						UpdateDatabaseV2();
						UpdateDatabaseV3();
						UpdateDatabaseV4();
						UpdateDatabaseV5();
						UpdateDatabaseV6();
						UpdateDatabaseV7();
						UpdateDatabaseV8();
						UpdateDatabaseV9();
						UpdateDatabaseV10();
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 1:
						UpdateDatabaseV1();
						UpdateDatabaseV2();
						UpdateDatabaseV3();
						UpdateDatabaseV4();
						UpdateDatabaseV5();
						UpdateDatabaseV6();
						UpdateDatabaseV7();
						UpdateDatabaseV8();
						UpdateDatabaseV9();
						UpdateDatabaseV10();
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 2:
						UpdateDatabaseV2();
						UpdateDatabaseV3();
						UpdateDatabaseV4();
						UpdateDatabaseV5();
						UpdateDatabaseV6();
						UpdateDatabaseV7();
						UpdateDatabaseV8();
						UpdateDatabaseV9();
						UpdateDatabaseV10();
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 3:
						UpdateDatabaseV3();
						UpdateDatabaseV4();
						UpdateDatabaseV5();
						UpdateDatabaseV6();
						UpdateDatabaseV7();
						UpdateDatabaseV8();
						UpdateDatabaseV9();
						UpdateDatabaseV10();
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 4:
						UpdateDatabaseV4();
						UpdateDatabaseV5();
						UpdateDatabaseV6();
						UpdateDatabaseV7();
						UpdateDatabaseV8();
						UpdateDatabaseV9();
						UpdateDatabaseV10();
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 5:
						UpdateDatabaseV5();
						UpdateDatabaseV6();
						UpdateDatabaseV7();
						UpdateDatabaseV8();
						UpdateDatabaseV9();
						UpdateDatabaseV10();
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 6:
						UpdateDatabaseV6();
						UpdateDatabaseV7();
						UpdateDatabaseV8();
						UpdateDatabaseV9();
						UpdateDatabaseV10();
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 7:
						UpdateDatabaseV7();
						UpdateDatabaseV8();
						UpdateDatabaseV9();
						UpdateDatabaseV10();
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 8:
						UpdateDatabaseV8();
						UpdateDatabaseV9();
						UpdateDatabaseV10();
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 9:
						UpdateDatabaseV9();
						UpdateDatabaseV10();
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 10:
						UpdateDatabaseV10();
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 11:
						UpdateDatabaseV11();
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 12:
						UpdateDatabaseV12();
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 13:
						UpdateDatabaseV13();
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 14:
						UpdateDatabaseV14();
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 15:
						UpdateDatabaseV15();
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 16:
						UpdateDatabaseV16();
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 17:
						UpdateDatabaseV17();
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 18:
						UpdateDatabaseV18();
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 19:
						UpdateDatabaseV19();
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 20:
						UpdateDatabaseV20();
						UpdateDatabaseV21();
						break;
					case 21:
						UpdateDatabaseV21();
						break;
				}
			}
			finally
			{
			}
		}

		/// <summary>
		/// Changes no schema. It only moves the stored version from 21 to 22.
		/// </summary>
		public void UpdateDatabaseV21()
		{
			try
			{
				// The progress message is hidden in the outer finally, so it goes away even when
				// the step throws.
				MproAppEx.ShowGlobalProgress("Upgrading Database..", "Please Wait...");
				try
				{
					// Events stay off while the transaction runs. The finally below sets them back
					// to true whatever their earlier value was.
					MproAppEx.EnableDatabaseEvents = false;
					// sqlcon must already be open. The command below is enlisted in this
					// transaction so that its statement commits or rolls back with it.
					using (SqlTransaction sqlt = sqlcon.BeginTransaction())
					{
						try
						{
							string sql = "";
							using (SqlCommand sqlc = new SqlCommand(sql, sqlcon, sqlt))
							{
								// If the stored version is not 21, this update matches zero rows
								// without raising an error, and the transaction still commits.
								sql = "update telvoNia set version=22 where version=21";
								sqlc.CommandText = sql;
								// The timeout is in seconds, so each statement may run for up to
								// ten minutes.
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();
							}
							sqlt.Commit();

						}
						catch (Exception e)
						{
							try
							{
								// Rollback can itself throw, for example when the server has
								// already ended the transaction. That exception is swallowed so
								// that the original error is the one shown and rethrown.
								sqlt.Rollback();
							}
							catch { }
							// A failure is rolled back, shown to the user and passed on, so
							// UpgradeDatabase runs no later step.
							MproAppEx.ShowError(e);
							throw;
						}
					}
				}
				finally
				{
					MproAppEx.EnableDatabaseEvents = true;
				}

			}
			finally
			{
				MproAppEx.HideGlobalProgress();
			}
		}

		/// <summary>
		/// This adds the date columns userdate51 to userdate70 to MproGoals. When columnsOnly
		/// is false, it also appends matching field definitions to the "goalfields" config and
		/// saves them.
		/// </summary>
		public void CreateAnalysisExtensionsV4(bool columnsOnly)
		{
			// The config is read before any transaction starts, so a LoadXml failure here
			// propagates to the caller and nothing is changed. The XML must have a "fields"
			// element under its root. If it does not, fields is null and the first AppendChild
			// throws inside the try below, which rolls the columns back.
			XmlDocument doc = new XmlDocument();

			doc.LoadXml(GetConfig("goalfields", "*", "*"));
			XmlNode fields = doc.DocumentElement.SelectSingleNode("fields");

			using (SqlTransaction sqlt = sqlcon.BeginTransaction())
			{
				try
				{
					string sql = "";
					using (SqlCommand sqlc = new SqlCommand(sql, sqlcon, sqlt))
					{

						StringBuilder sb = new StringBuilder();
						sb.Append("alter table MproGoals add ");
						// i runs from 51 to 70, so twenty columns are added in one ALTER
						// statement, from [userdate51] to [userdate70].
						for (int i = 51; i < 51 + 20; i++)
						{
							sb.Append("[userdate" + i.ToString() + "] datetime null,");
						}
						sql = sb.ToString();
						// Each column clause ends with a comma, so the last character is cut off
						// before the statement runs.
						sql = sql.Substring(0, sql.Length - 1);
						sqlc.CommandText = sql;
						sqlc.CommandTimeout = 600;
						sqlc.ExecuteNonQuery();

						sb = new StringBuilder();
						sb.Append("update MproGoals set ");
						for (int i = 51; i < 51 + 20; i++)
						{
							// Every existing row gets 0 in each new column. SQL Server converts
							// this integer to the datetime 1900-01-01, so the columns are not left
							// null.
							sb.Append("[userdate" + i.ToString() + "]=0,");
						}
						sql = sb.ToString();
						sql = sql.Substring(0, sql.Length - 1);
						sqlc.CommandText = sql;
						sqlc.CommandTimeout = 600;
						sqlc.ExecuteNonQuery();


						// The field definitions are only added to the in-memory document here.
						// They are saved after the commit, in the block after the using.
						if (columnsOnly == false)
						{
							for (int i = 51; i < 51 + 20; i++)
							{
								XmlAttribute attr;
								// Each field element gets mproid "0", a name, type "datetime" and
								// a caption child. For example, i=51 gives name userdate51 with
								// the caption "User Defined Date 51".
								XmlNode node = doc.CreateElement("field");

								attr = doc.CreateAttribute("mproid");
								attr.Value = "0";
								node.Attributes.Append(attr);

								attr = doc.CreateAttribute("name");
								attr.Value = "userdate" + i.ToString();
								node.Attributes.Append(attr);

								attr = doc.CreateAttribute("type");
								attr.Value = "datetime";
								node.Attributes.Append(attr);

								XmlNode caption = doc.CreateElement("caption");
								caption.InnerXml = "User Defined Date " + i.ToString();
								node.AppendChild(caption);

								fields.AppendChild(node);
							}
						}

					}

					// The audit record is built with sqlt, so it belongs to the same transaction
					// as the schema change. It is written only when auditing is enabled and
					// columnsOnly is false.
					if (MproAppEx.EnableAudit && columnsOnly == false)
					{
						MproAudit audit = new MproAudit(MproDataType.Goal, Guid.Empty, "", MproAuditEntryType.AnalysisExtensions, "", sqlt, this);


					}
					sqlt.Commit();





				}
				catch (Exception e)
				{
					// On failure, the method rolls back, shows the error and returns without
					// rethrowing, so the caller does not see the exception. The config below is
					// then never saved.
					try { sqlt.Rollback(); }
					catch { }
					MproAppEx.ShowError(e);
					return;
				}
			}

			// The config is saved outside the transaction, and only after the schema change
			// above committed.
			if (columnsOnly == false)
			{
				// The same XML is stored twice: through PutConfig, and in the MproGeneric record
				// whose type is "goalfields" and tag is "Fields".
				PutConfig("goalfields", "*", "*", doc.OuterXml);


				MproGeneric configg = new MproGeneric(MproAppEx);
				string tag = "goalfields";
				// If no record with that type and tag exists, a new one is created and keyed
				// before XData is set. Update then writes either the new record or the existing
				// one.
				if (configg.Find(tag, "Fields") == false)
				{
					configg.Create();
					configg.Type = tag;
					configg.Tag = "Fields";
				}
				configg.XData = doc.OuterXml;
				configg.Update();
			}



		}

		/// <summary>
		/// This adds the list columns userlist21 to userlist30. When columnsOnly is false, it also
		/// creates a list for each column and registers field definitions. With useMpro7Net
		/// set, the work goes to CallMpro7NetMethod instead, and columnsOnly is not passed on.
		/// </summary>
		public void CreateAnalysisExtensionsV3(bool columnsOnly)
		{
			// With useMpro7Net set, none of the local work runs, including the toggling of the
			// events flag.
			if (useMpro7Net)
			{
				CallMpro7NetMethod("CreateAnalysisExtensionsV3");
			}
			else
			{
				// The earlier events setting is kept and restored at the end. The upgrade steps,
				// by contrast, always set events back to true.
				bool prevEvents = MproAppEx.EnableDatabaseEvents;
				MproAppEx.EnableDatabaseEvents = false;

				XmlDocument doc = new XmlDocument();

				doc.LoadXml(GetConfig("goalfields", "*", "*"));
				XmlNode fields = doc.DocumentElement.SelectSingleNode("fields");

				using (SqlTransaction sqlt = sqlcon.BeginTransaction())
				{
					try
					{
						string sql = "";
						using (SqlCommand sqlc = new SqlCommand(sql, sqlcon, sqlt))
						{

							StringBuilder sb = new StringBuilder();
							sb.Append("alter table MproGoals add ");
							// i runs from 21 to 30, so ten uniqueidentifier columns are added,
							// from [userlist21] to [userlist30].
							for (int i = 21; i < 21 + 10; i++)
							{
								sb.Append("[userlist" + i.ToString() + "] uniqueidentifier null,");
							}
							sql = sb.ToString();
							sql = sql.Substring(0, sql.Length - 1);
							sqlc.CommandText = sql;
							sqlc.CommandTimeout = 600;
							// The parameter list is cleared before the @empty parameter is added
							// below. That parameter stays on the command for the rest of its use.
							sqlc.Parameters.Clear();
							sqlc.ExecuteNonQuery();

							sb = new StringBuilder();
							sb.Append("update MproGoals set ");
							for (int i = 21; i < 21 + 10; i++)
							{
								sb.Append("[userlist" + i.ToString() + "]=@empty,");
							}
							sql = sb.ToString();
							sql = sql.Substring(0, sql.Length - 1);
							sqlc.CommandText = sql;
							sqlc.CommandTimeout = 600;
							// All existing rows get Guid.Empty in the ten new columns through one
							// parameter, rather than null.
							sqlc.Parameters.AddWithValue("@empty", Guid.Empty);
							sqlc.ExecuteNonQuery();

							if (columnsOnly == false)
							{
								for (int i = 21; i < 21 + 10; i++)
								{
									XmlAttribute attr;
									XmlNode node = doc.CreateElement("field");

									attr = doc.CreateAttribute("mproid");
									attr.Value = "0";
									node.Attributes.Append(attr);

									attr = doc.CreateAttribute("name");
									attr.Value = "userlist" + i.ToString();
									node.Attributes.Append(attr);

									// List fields carry type "list" and an extra "list" attribute,
									// which the date fields in V4 do not have.
									attr = doc.CreateAttribute("type");
									attr.Value = "list";
									node.Attributes.Append(attr);

									attr = doc.CreateAttribute("list");
									// The list id is 5000 plus the column number. For example,
									// userlist21 uses list 5021, which is the same MproId
									// given to the list created after the commit.
									attr.Value = (5000 + i).ToString();
									node.Attributes.Append(attr);

									XmlNode caption = doc.CreateElement("caption");
									caption.InnerXml = "User Defined List " + i.ToString();
									node.AppendChild(caption);

									fields.AppendChild(node);
								}
							}

						}

						// As in V4, the audit record joins sqlt and is skipped when columnsOnly is
						// set.
						if (MproAppEx.EnableAudit && columnsOnly == false)
						{
							MproAudit audit = new MproAudit(MproDataType.Goal, Guid.Empty, "", MproAuditEntryType.AnalysisExtensions, "", sqlt, this);


						}
						sqlt.Commit();

						// The lists and the config are written after the commit, still inside this
						// try. If one of them fails, the catch below calls Rollback on a
						// transaction that has already committed. That call throws and is
						// swallowed, so the new columns stay in place and only the error is shown.
						if (columnsOnly == false)
						{
							for (int i = 21; i < 21 + 10; i++)
							{
								// The lists get MproIds 5021 to 5030, with captions that match the
								// field definitions built above. For example, i=30 gives MproId
								// 5030 and "User Defined List 30".
								MproList l = new MproList(MproAppEx);
								l.Create();
								l.MproId = 5000 + i;
								l.Text = "User Defined List " + i.ToString();
								l.Update();
							}

							PutConfig("goalfields", "*", "*", doc.OuterXml);
							MproGeneric configg = new MproGeneric(MproAppEx);
							string tag = "goalfields";
							if (configg.Find(tag, "Fields") == false)
							{
								configg.Create();
								configg.Type = tag;
								configg.Tag = "Fields";
							}
							configg.XData = doc.OuterXml;
							configg.Update();
						}


					}
					catch (Exception e)
					{
						// This catch shows the error and does not rethrow, so the method returns
						// normally after a failure.
						try { sqlt.Rollback(); }
						catch { }
						MproAppEx.ShowError(e);
					}
				}
				// This restore is not in a finally. It runs after the using block, once the
				// try/catch above has handled any error.
				MproAppEx.EnableDatabaseEvents = prevEvents;
			}
		}
		/// <summary>
		/// This step runs from version 20 to 21. It may add analysis extension columns, then adds
		/// field2override and calcvalue to MproCalcFields.
		/// </summary>
		void UpdateDatabaseV20()
		{
			try
			{
				MproAppEx.ShowGlobalProgress("Upgrading Database..", "Please Wait...");
				try
				{
					// The database lock is taken before any work starts and is released in the
					// finally. It is held across both the analysis extension call and this step's
					// transaction.
					LockDatabase();
					MproAppEx.EnableDatabaseEvents = false;



					// The analysis extension call runs in its own transaction before the one
					// below. Its changes stay committed even if a later statement in this step
					// fails and rolls back.
					if (AnalysisExists())
					{
						CreateAnalysisExtensionsV2(false);
					}

					using (SqlTransaction sqlt = sqlcon.BeginTransaction())
					{
						try
						{
							string sql = "";
							using (SqlCommand sqlc = new SqlCommand(sql, sqlcon, sqlt))
							{

								// Both columns are added in one ALTER statement. calcvalue is a
								// text column with an explicit collation.
								sql = "alter table MproCalcFields add [field2override] bit null,[calcvalue] text COLLATE Latin1_General_CI_AS NULL";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();

								// Existing rows get field2override 0 and the string '0' in
								// calcvalue, so neither column is left null.
								sql = "update MproCalcFields set field2override=0,calcvalue='0'";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();

								// The version bump shares the transaction with the column changes
								// above, so they commit or roll back together.
								sql = "update telvoNia set version=21 where version=20";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();
							}
							sqlt.Commit();

						}
						catch (Exception e)
						{
							try
							{
								sqlt.Rollback();
							}
							catch { }
							MproAppEx.ShowError(e);
							throw;
						}
					}
				}
				finally
				{
					UnlockDatabase();
					// The lock is released first, and then events are set back to true, whatever
					// their earlier value was.
					MproAppEx.EnableDatabaseEvents = true;
				}

			}
			finally
			{
				MproAppEx.HideGlobalProgress();
			}
		}
		/// <summary>
		/// This step runs from version 19 to 20. It resets the default view layout, may create a
		/// default Analysis pivot view, and adds the MproAlertUsers table. It also reshapes
		/// MproAlerts and adds an alerts counter to mprogoals.
		/// </summary>
		void UpdateDatabaseV19()
		{
			try
			{
				MproAppEx.ShowGlobalProgress("Upgrading Database..", "Please Wait...");
				try
				{
					LockDatabase();
					MproAppEx.EnableDatabaseEvents = false;




					// This replaces the whole "views" config. It is written before the
					// transaction, so it stays in place even if the schema changes below roll
					// back.
					string views = "<views><upperleft name=\"upperleft\" caption=\"Management\"><view name=\"tree\" caption=\"Planning and Meetings\" type=\"Tree\" datatype=\"Goal\"/><view name=\"mindmap\" caption=\"Goal Management\" type=\"Mindmap\" datatype=\"Goal\"/><view name=\"gantt\" caption=\"Project Timeline\" type=\"Gantt\" datatype=\"Goal\"/><view name=\"performance\" caption=\"Performance\" type=\"Performance\" datatype=\"Goal\"/><view name=\"pivot\" caption=\"Analysis\" type=\"Pivot\" datatype=\"Goal\"/><view name=\"admin\" caption=\"Admin\" type=\"Admin\" datatype=\"Resource\"/></upperleft><lowerleft name=\"lowerleft\" caption=\"Goal Related Data and Details\"><view name=\"goaldetails\" caption=\"Goal Details\" type=\"Details\" datatype=\"Goal\">  <subview name=\"goaldetails\" caption=\"Details\" image=\"9\"/></view><view name=\"relprog\" caption=\"Progress\" type=\"GoalProgress\" datatype=\"Progress\"/><view name=\"reltodo\" caption=\"Todos\" type=\"GoalTodos\" datatype=\"Todo\"/><view name=\"relevent\" caption=\"Event\" type=\"GoalEvents\" datatype=\"Event\"/></lowerleft><lowerleftuser name=\"lowerleftuser\" caption=\"People &amp; Meetings Related Data and Details\"><view name=\"persondetails\" caption=\"Details\" type=\"Details\" datatype=\"Resource\">  <subview name=\"persondetails\" caption=\"Details\" image=\"9\"/></view><view name=\"relfeedback\" caption=\"Feedback\" type=\"UserFeedback\" datatype=\"Feedback\"/><view name=\"relrecognition\" caption=\"Recognition\" type=\"UserRecognition\" datatype=\"Recognition\"/></lowerleftuser><upperright name=\"upperright\" caption=\"Calendar\"><view name=\"calendar\" caption=\"Calendar\" type=\"Calendar\" datatype=\"Event\">  <subview name=\"daycalendar\" caption=\"Day\" image=\"5\"/>  <subview name=\"weekcalendar\" caption=\"Week\" image=\"5\"/>  <subview name=\"monthcalendar\" caption=\"Month\" image=\"5\"/></view></upperright><lowerright name=\"lowerright\" caption=\"User Data\">  <view name=\"usertodos\" caption=\"Todos\" type=\"UserTodos\" datatype=\"Todo\"/>  <view name=\"userevents\" caption=\"Events\" type=\"UserEvents\" datatype=\"Event\"/>  <view name=\"userprogress\" caption=\"Progress\" type=\"UserProgress\" datatype=\"Progress\"/></lowerright></views>";
					PutConfig("views", "*", "*", views);

					bool syncMp7l = false;
					// An empty string means there is no stored database data, so syncMp7l stays
					// false.
					string old = GetDatabaseXData();
					if (old != "")
					{
						XmlDocument docdata = new XmlDocument();
						docdata.LoadXml(old);

						try
						{
							// This reads the enable attribute of the mpro7link element under the
							// root's sync element. If any node is missing, the lookup throws. If
							// the text is not a boolean, Convert throws. In either case the empty
							// catch leaves syncMp7l false. For example, enable="true" gives true,
							// and the Analysis view below is skipped.
							syncMp7l = Convert.ToBoolean(docdata.DocumentElement.SelectSingleNode("sync").SelectSingleNode(MproGenericSyncType.mpro7link.ToString()).Attributes["enable"].Value);
						}
						catch { }
					}

					// The default Analysis pivot view is created only when mpro7link sync is
					// not enabled. It is saved outside the transaction.
					if (syncMp7l == false)
					{
						// The view is built in memory with Create, filled in, and written by
						// Update.
						MproView analysis = new MproView(MproAppEx);
						analysis.Create();
						analysis.Title = "Analysis";
						analysis.Tag = "analysis";
						analysis.ViewDataType = MproDataType.Goal;
						analysis.ParentViewType = MproViewType.Pivot;
						analysis.ViewType = MproViewType.Pivot;

						analysis.XColumns = CreateViewColumns(new object[] { "title", "", 100, 0 });

						analysis.Index = 1;
						analysis.Update();
					}


					using (SqlTransaction sqlt = sqlcon.BeginTransaction())
					{
						try
						{
							string sql = "";
							using (SqlCommand sqlc = new SqlCommand(sql, sqlcon, sqlt))
							{
								// The new table is keyed by guid. Its goal and who columns get the
								// two nonclustered indexes below.
								sql = "CREATE TABLE [dbo].[MproAlertUsers]([guid] [uniqueidentifier] NOT NULL,[datatype] [varchar](50) COLLATE Latin1_General_CI_AS NULL,[deleted] [bit] NULL,[system] [bit] NULL,[xdata] [text] COLLATE Latin1_General_CI_AS NULL,[timestamp] [bigint] NULL,[alert] [uniqueidentifier] NULL,[goal] [uniqueidentifier] NULL,[who] [uniqueidentifier] NULL,[active] [bit] NULL,[fired] [datetime] NULL, CONSTRAINT [PK_MproAlertUsers] PRIMARY KEY CLUSTERED ( [guid] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();

								sql = "CREATE NONCLUSTERED INDEX [IX_MproAlertUsers] ON [dbo].[MproAlertUsers] (\t[goal] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();

								sql = "CREATE NONCLUSTERED INDEX [IX_MproAlertUsers_1] ON [dbo].[MproAlertUsers] (\t[who] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();

								// The alerts column is added as nullable and then set to 0 on
								// every existing row.
								sql = "alter table mprogoals add alerts int null";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();

								sql = "update mprogoals set alerts=0";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();

								// The drop comes first and runs in the same transaction as the two
								// added columns and the version bump. If any of these fails, the
								// records column comes back on rollback.
								sql = "alter table MproAlerts drop column records";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();

								sql = "alter table MproAlerts add [goal] uniqueidentifier null,[bwav] image null";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();

								// After the commit, a rerun of this step would fail at the CREATE
								// TABLE above, because MproAlertUsers would already exist.
								sql = "update telvoNia set version=20 where version=19";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();
							}
							sqlt.Commit();

						}
						catch (Exception e)
						{
							try
							{
								sqlt.Rollback();
							}
							catch { }
							MproAppEx.ShowError(e);
							throw;
						}
					}
				}
				finally
				{
					UnlockDatabase();
					MproAppEx.EnableDatabaseEvents = true;
				}

			}
			finally
			{
				MproAppEx.HideGlobalProgress();
			}
		}
		/// <summary>
		/// This step runs from version 18 to 19 and creates the MproAlerts and MproEmails
		/// tables. Unlike the later steps, it leaves database events enabled.
		/// </summary>
		void UpdateDatabaseV18()
		{
			try
			{
				MproAppEx.ShowGlobalProgress("Upgrading Database..", "Please Wait...");
				try
				{
					// Only the database lock is taken here. Database events stay as they are.
					LockDatabase();
					using (SqlTransaction sqlt = sqlcon.BeginTransaction())
					{
						try
						{
							string sql = "";
							using (SqlCommand sqlc = new SqlCommand(sql, sqlcon, sqlt))
							{
								// MproAlerts is created here with a records column, which the
								// next step drops again.
								sql = "CREATE TABLE [dbo].[MproAlerts]([guid] [uniqueidentifier] NOT NULL,\t[datatype] [varchar](50) COLLATE Latin1_General_CI_AS NULL,\t[deleted] [bit] NULL,\t[system] [bit] NOT NULL,[timestamp] [bigint] NULL,\t[creator] [uniqueidentifier] NULL,\t[xdata] [text] COLLATE Latin1_General_CI_AS NULL,\t[alertdatatype] [varchar](50) COLLATE Latin1_General_CI_AS NULL,\t[active] [bit] NULL,\t[email] [bit] NULL,\t[desktop] [bit] NULL,\t[sms] [bit] NULL,\t[audio] [bit] NULL,\t[event] [bit] NULL,\t[fired] [datetime] NULL,\t[records] [text] COLLATE Latin1_General_CI_AS NULL,\t[users] [varchar](50) COLLATE Latin1_General_CI_AS NULL,\t[who] [text] COLLATE Latin1_General_CI_AS NULL,\t[filter] [uniqueidentifier] NULL,\t[wav] [text] COLLATE Latin1_General_CI_AS NULL, CONSTRAINT [PK_MproAlerts] PRIMARY KEY CLUSTERED (\t[guid] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();

								// MproEmails is created in the same transaction as MproAlerts, so
								// the two tables and the version bump commit or roll back
								// together.
								sql = "CREATE TABLE [dbo].[MproEmails]([guid] [uniqueidentifier] NOT NULL,\t[datatype] [varchar](50) COLLATE Latin1_General_CI_AS NULL,\t[deleted] [bit] NULL,\t[system] [bit] NULL,[timestamp] [bigint] NULL,\t[xdata] [text] COLLATE Latin1_General_CI_AS NULL,\t[bdata] [image] NULL,\t[records] [text] COLLATE Latin1_General_CI_AS NULL,\t[sent] [datetime] NULL,\t[subject] [text] COLLATE Latin1_General_CI_AS NULL,\t[to] [text] COLLATE Latin1_General_CI_AS NULL,[cc] [text] COLLATE Latin1_General_CI_AS NULL,\t[body] [text] COLLATE Latin1_General_CI_AS NULL,\t[documents] [text] COLLATE Latin1_General_CI_AS NULL, CONSTRAINT [PK_MproEmails] PRIMARY KEY CLUSTERED (\t[guid] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();

								// This moves the stored version from 18 to 19. If the version is
								// not 18, it updates nothing.
								sql = "update telvoNia set version=19 where version=18";
								sqlc.CommandText = sql;
								sqlc.CommandTimeout = 600;
								sqlc.Parameters.Clear();
								sqlc.ExecuteNonQuery();
							}
							sqlt.Commit();

						}
						catch (Exception e)
						{
							try
							{
								sqlt.Rollback();
							}
							catch { }
							MproAppEx.ShowError(e);
							throw;
						}
					}
				}
				finally
				{
					// The lock is released even when the transaction fails and rethrows. The outer
					// finally then hides the progress message.
					UnlockDatabase();
				}
			}
			finally
			{
				MproAppEx.HideGlobalProgress();
			}
		}
	}
}
