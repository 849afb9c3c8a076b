/*
 * Upgrade steps for the application's SQL Server database, each moving the version number stored
 * in the telvoNia table up by one, from 6 through to 18. Most steps share one pattern: optional
 * edits to XML settings through GetConfig and PutConfig, or new views, then statements run on the
 * shared connection sqlcon under one SqlTransaction, ending with a version update guarded by the
 * old value. If a statement inside the transaction fails, it is rolled back, shown through
 * MproAppEx.ShowError and rethrown. Each step's version update matches only the number the
 * previous step writes, so they take effect in ascending order. Several steps switch
 * MproAppEx.EnableDatabaseEvents off and restore it in a finally block, and the version-17 step
 * also wraps its transaction in LockDatabase and UnlockDatabase, which put the database into
 * single-user mode and back.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Management;

namespace TelvoNia
{
    public partial class TelvoNia
    {
        private void UpdateDatabaseV17( )
        {
            try
            {
                // The outer try has only a finally, so the progress display is hidden on every way
                // out, including when a step below throws; the exception still reaches the caller.
                MproAppEx.ShowGlobalProgress("Upgrading Database..", "Please Wait...");

                XmlDocument xmldoc = new XmlDocument();
                // The same key and the same two "*" arguments are passed to PutConfig later, so
                // the edited text goes back under the key it was read from. Malformed XML makes
                // LoadXml throw an XmlException before anything is written.
                xmldoc.LoadXml(GetConfig("todofields", "*", "*"));
                // Looks for an element named fields directly under the root. If there is none, the
                // result is null and the AppendChild further down throws a NullReferenceException,
                // still before PutConfig runs.
                XmlNode fieldsNode = xmldoc.DocumentElement.SelectSingleNode("fields");

                // Builds <field mproid="0" name="hidetime" type="bool"><caption>Hide
                // Time</caption></field>. Reusing attr1 for each attribute works because Append
                // has already attached the previous XmlAttribute to the node before the variable
                // is reassigned.
                XmlNode node1 = xmldoc.CreateElement("field");
                XmlAttribute attr1 = xmldoc.CreateAttribute("mproid");
                attr1.Value = "0";
                node1.Attributes.Append(attr1);
                attr1 = xmldoc.CreateAttribute("name");
                attr1.Value = "hidetime";
                node1.Attributes.Append(attr1);
                attr1 = xmldoc.CreateAttribute("type");
                attr1.Value = "bool";
                node1.Attributes.Append(attr1);

                XmlNode captionNode = xmldoc.CreateElement("caption");
                captionNode.InnerText = "Hide Time";
                node1.AppendChild(captionNode);
                // Appended as the last child of fields. Nothing checks for an existing field with
                // the same name, so running this block twice leaves two hidetime entries.
                fieldsNode.AppendChild(node1);




                PutConfig("todofields", "*", "*", xmldoc.OuterXml);




                // The same edit for the event field settings needs a fresh XmlDocument, because an
                // XmlNode can only be appended within the document that created it.
                xmldoc = new XmlDocument();
                xmldoc.LoadXml(GetConfig("eventfields", "*", "*"));
                fieldsNode = xmldoc.DocumentElement.SelectSingleNode("fields");

                node1 = xmldoc.CreateElement("field");
                attr1 = xmldoc.CreateAttribute("mproid");
                attr1.Value = "0";
                node1.Attributes.Append(attr1);
                attr1 = xmldoc.CreateAttribute("name");
                attr1.Value = "hidetime";
                node1.Attributes.Append(attr1);
                attr1 = xmldoc.CreateAttribute("type");
                attr1.Value = "bool";
                node1.Attributes.Append(attr1);

                captionNode = xmldoc.CreateElement("caption");
                captionNode.InnerText = "Hide Time";
                node1.AppendChild(captionNode);
                fieldsNode.AppendChild(node1);
                // The event settings are saved before LockDatabase runs, so no settings work
                // happens while the database is in single-user mode.
                PutConfig("eventfields", "*", "*", xmldoc.OuterXml);


                // This try pairs with the finally below, so UnlockDatabase runs whether the
                // transaction commits or throws.
                try  
                {
                    // LockDatabase catches and displays its own errors. If it fails, this step
                    // goes on with the database still in multi-user mode.
                    LockDatabase();

                    // LockDatabase ran its ALTER DATABASE on this same sqlcon, which makes it the
                    // one connection the single-user database admits. Disposing the transaction
                    // without a Commit rolls back whatever it holds.
                    using (SqlTransaction transaction = sqlcon.BeginTransaction())
                    {
                        try
                        {
                            string cmd = "";

                            // One SqlCommand enlisted in the transaction is reused for every
                            // statement. SqlClient requires a command on a connection with a
                            // pending transaction to carry that transaction, which the third
                            // constructor argument supplies. The empty starting text is replaced
                            // before each execution.
                            using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                            {
                                // The column is added as NULL so the ALTER succeeds on a table
                                // that already has rows; those rows hold NULL until the next
                                // statement. CommandTimeout is in seconds, so each statement may
                                // run up to 600 s (ten minutes) before SqlClient aborts it and the
                                // catch rolls back.
                                cmd = "alter table MproTodos add hidetime bit NULL";
                                sqlcom.CommandText = cmd;
                                sqlcom.CommandTimeout = 600;
                                sqlcom.Parameters.Clear();
                                sqlcom.ExecuteNonQuery();

                                cmd = "update MproTodos set hidetime=0";
                                sqlcom.CommandText = cmd;
                                sqlcom.CommandTimeout = 600;
                                sqlcom.Parameters.Clear();
                                sqlcom.ExecuteNonQuery();




                                // Same two statements for events. All of them share the
                                // transaction, and SQL Server DDL is transactional, so if this
                                // ALTER fails, the MproTodos column added above is rolled back as
                                // well.
                                cmd = "alter table MproEvents add hidetime bit NULL";
                                sqlcom.CommandText = cmd;
                                sqlcom.CommandTimeout = 600;
                                sqlcom.Parameters.Clear();
                                sqlcom.ExecuteNonQuery();

                                cmd = "update MproEvents set hidetime=0";
                                sqlcom.CommandText = cmd;
                                sqlcom.CommandTimeout = 600;
                                sqlcom.Parameters.Clear();
                                sqlcom.ExecuteNonQuery();



                                // The WHERE version=17 guard makes this a no-op on any other
                                // stored value. A row holding 17 becomes 18, while a row holding
                                // 16 or 18 is left as it is; ExecuteNonQuery then just reports 0
                                // rows, without an exception.
                                cmd = "update telvoNia set version=18 where version=17";
                                sqlcom.CommandText = cmd;
                                sqlcom.CommandTimeout = 600;
                                sqlcom.Parameters.Clear();
                                sqlcom.ExecuteNonQuery();
                            }

                            // Commit makes all five statements permanent together. It happens
                            // before the finally calls UnlockDatabase, so the database returns to
                            // multi-user only after the changes are in place.
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            // Rollback is wrapped so that an error from it cannot replace the
                            // original exception, which is the one shown and rethrown.
                            try
                            {
                                transaction.Rollback();
                            }
                            catch
                            {
                            }

                            MproAppEx.ShowError(ex);
                            // throw; keeps the original stack trace. The user has already seen the
                            // error when the caller receives it, and the finally blocks still
                            // unlock the database and hide the progress.
                            throw;
                        }
                    }
                }
                finally
                {
                    // Runs after a commit or after the rollback and rethrow. Like LockDatabase, it
                    // reports but swallows its own errors, so an unlock failure does not hide an
                    // upgrade exception.
                    UnlockDatabase();
                }
            }
            finally
            {
                MproAppEx.HideGlobalProgress();
            }
        }

        /// <summary>
        /// Returns the database that sqlcon is using to multi-user mode. Any exception is shown
        /// through MproAppEx.ShowError and then swallowed, so callers get no signal of success or
        /// failure.
        /// </summary>
        public void UnlockDatabase()
        {
            try
            {
                // SqlConnection.Database gives the name of the connection's current database.
                // ALTER DATABASE cannot take that name as a parameter, so it is quoted as a
                // bracketed identifier with each ] doubled: a name a]b becomes [a]]b], which SQL
                // Server reads back as a]b.
                string cmd = "alter database [" + sqlcon.Database.Replace("]", "]]") + "] set multi_user";
                using (SqlCommand cmd1 = new SqlCommand(cmd, sqlcon))
                {
                    // The command carries no transaction, so it must run while sqlcon has none
                    // pending. SqlClient rejects such a command on a connection with an open
                    // transaction, and SQL Server refuses ALTER DATABASE inside a multi-statement
                    // transaction.
                    cmd1.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                MproAppEx.ShowError(ex);
            }
        }

        /// <summary>
        /// Switches the database that sqlcon is using to single-user mode, so only this connection
        /// can use it. Errors are shown and swallowed, so a failed lock does not stop the caller.
        /// </summary>
        public void LockDatabase()
        {
            try
            {
                // WITH ROLLBACK IMMEDIATE makes SQL Server roll back other connections' open
                // transactions and disconnect them. Without it, the ALTER would wait until they
                // finish. The name is escaped the same way as in UnlockDatabase.
                string cmd = "alter database [" + sqlcon.Database.Replace("]", "]]") + "] set single_user with rollback immediate";
                using (SqlCommand cmd1 = new SqlCommand(cmd, sqlcon))
                {
                    cmd1.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                MproAppEx.ShowError(ex);
            }
        }

        /// <summary>
        /// Version 16 to 17 step: appends a text field named progressupdatequality, captioned
        /// Progress Update Quality, to the resource field settings and bumps the version. In this
        /// step only the settings and the version row change; no table is altered and no lock is
        /// taken.
        /// </summary>
        private void UpdateDatabaseV16()
        {
            try
            {
                MproAppEx.ShowGlobalProgress("Upgrading Database..", "Please Wait...");

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(GetConfig("resourcefields", "*", "*"));
                XmlNode fieldsNode = xmldoc.DocumentElement.SelectSingleNode("fields");

                XmlNode node1 = xmldoc.CreateElement("field");
                XmlAttribute attr1 = xmldoc.CreateAttribute("mproid");
                attr1.Value = "0";
                node1.Attributes.Append(attr1);
                attr1 = xmldoc.CreateAttribute("name");
                attr1.Value = "progressupdatequality";
                node1.Attributes.Append(attr1);
                attr1 = xmldoc.CreateAttribute("type");
                attr1.Value = "text";
                node1.Attributes.Append(attr1);

                XmlNode captionNode = xmldoc.CreateElement("caption");
                captionNode.InnerText = "Progress Update Quality";
                node1.AppendChild(captionNode);
                fieldsNode.AppendChild(node1);



                // The settings are saved before the transaction begins, so the rollback below
                // covers only the version update.
                PutConfig("resourcefields", "*", "*", xmldoc.OuterXml);



                using (SqlTransaction transaction = sqlcon.BeginTransaction())
                {
                    try
                    {
                        string cmd = "";

                        using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                        {
                            // Changes 16 to 17 only. On a database at any other version this
                            // affects no rows, and the commit still succeeds.
                            cmd = "update telvoNia set version=17 where version=16";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.Parameters.Clear();
                            sqlcom.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

                        MproAppEx.ShowError(ex);
                        throw;
                    }
                }
            }
            finally
            {
                MproAppEx.HideGlobalProgress();
            }
        }

        /// <summary>
        /// Version 15 to 16 step: detaches every goal whose parent equals its own guid, adds a
        /// check constraint so no goal can be its own parent, and bumps the version, all in one
        /// transaction.
        /// </summary>
        private void UpdateDatabaseV15()
        {
            try
            {
                MproAppEx.ShowGlobalProgress("Upgrading Database..", "Please Wait...");

                using (SqlTransaction transaction = sqlcon.BeginTransaction())
                {
                    try
                    {
                        string cmd = "";
                        using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                        {
                            // This comparison catches only direct self-references; a longer loop
                            // such as A under B under A is left alone. The update has to come
                            // before the constraint, because SQL Server checks existing rows when
                            // adding a CHECK constraint and would reject it while any row still
                            // has parent=guid.
                            cmd = "update MproGoals set parent=@empty where parent=guid";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            // The parent is set to Guid.Empty in its default string form.
                            // AddWithValue with a string infers an NVarChar parameter, which SQL
                            // Server converts when storing it in parent.
                            sqlcom.Parameters.AddWithValue("@empty", Guid.Empty.ToString());
                            sqlcom.ExecuteNonQuery();

                            // Once the constraint named ck_parent exists, any insert or update
                            // that sets a goal's parent equal to its guid fails. A row where
                            // either column is NULL still passes, because a CHECK rejects only a
                            // false result, not an unknown one.
                            cmd = "alter table MproGoals add constraint ck_parent check (parent<>guid)";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            // Removes @empty, which none of the following statements use.
                            sqlcom.Parameters.Clear();
                            sqlcom.ExecuteNonQuery();

                            cmd = "update telvoNia set version=16 where version=15";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.Parameters.Clear();
                            sqlcom.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

                        MproAppEx.ShowError(ex);
                        throw;
                    }
                }
            }
            finally
            {
                MproAppEx.HideGlobalProgress();
            }
        }

        /// <summary>
        /// Version 14 to 15 step: adds a bool field hoursactualmanual, captioned Actual Hours
        /// Manual, to the goal field settings. It then adds a matching bit column to MproGoals,
        /// sets it to 0 on every goal and bumps the version.
        /// </summary>
        private void UpdateDatabaseV14()
        {
            try
            {
                MproAppEx.ShowGlobalProgress("Upgrading Database..", "Please Wait...");

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(GetConfig("goalfields", "*", "*"));
                XmlNode fieldsNode = xmldoc.DocumentElement.SelectSingleNode("fields");

                XmlNode node1 = xmldoc.CreateElement("field");
                XmlAttribute attr1 = xmldoc.CreateAttribute("mproid");
                attr1.Value = "0";
                node1.Attributes.Append(attr1);
                attr1 = xmldoc.CreateAttribute("name");
                attr1.Value = "hoursactualmanual";
                node1.Attributes.Append(attr1);
                attr1 = xmldoc.CreateAttribute("type");
                attr1.Value = "bool";
                node1.Attributes.Append(attr1);

                XmlNode captionNode = xmldoc.CreateElement("caption");
                captionNode.InnerText = "Actual Hours Manual";
                node1.AppendChild(captionNode);
                fieldsNode.AppendChild(node1);
                // The goal settings are saved before the transaction opens, so the rollback below
                // covers only the SQL statements that follow.
                PutConfig("goalfields", "*", "*", xmldoc.OuterXml);

                using (SqlTransaction transaction = sqlcon.BeginTransaction())
                {
                    try
                    {
                        string cmd = "";
                        using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                        {
                            // No nullability is given, so the column follows the session's ANSI
                            // null default. Under SqlClient's usual settings it is nullable, and
                            // existing goals hold NULL until the update below.
                            cmd = "alter table MproGoals add hoursactualmanual bit";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            // Sets the flag to 0 on every goal. The command is reused without
                            // Parameters.Clear, which is harmless here because this method never
                            // adds a parameter.
                            cmd = "update MproGoals set hoursactualmanual=0";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();


                            // Guarded by version=14, like every other step, so only a database at
                            // 14 moves to 15.
                            cmd = "update telvoNia set version=15 where version=14";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

                        MproAppEx.ShowError(ex);
                        throw;
                    }
                }
            }
            finally
            {
                MproAppEx.HideGlobalProgress();
            }
        }

        /// <summary>
        /// Version 13 to 14 step: rebuilds the goal structure and assigns sequence numbers to all
        /// goals starting from the empty GUID, then bumps the version. The renumbering runs before,
        /// and outside, the transaction; only the version update is transactional here.
        /// </summary>
        private void UpdateDatabaseV13()
        {
            // This step shows a longer message than the others, and the progress is hidden again
            // once renumbering returns, before the version update starts.
            MproAppEx.ShowGlobalProgress("Upgrading Database..", "This may take several minutes...");

            // create dag.
            using (GetTopLevelGoals(false, false))
            {
                // assign all goal sequences.
                RenumberGoals(Guid.Empty);
            }

            MproAppEx.HideGlobalProgress();

            try
            {
                // update version.
                using (SqlTransaction transaction = sqlcon.BeginTransaction())
                {
                    try
                    {
                        string cmd = "";
                        using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                        {
                            // A failure here rolls back only this statement and rethrows after
                            // showing the error; the renumbering above is not part of this
                            // transaction.
                            cmd = "update telvoNia set version=14 where version=13";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

                        MproAppEx.ShowError(ex);
                        throw;
                    }
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Version 12 to 13 step: replaces the whole view layout setting and creates feedback and
        /// recognition views unless the sync setting's enable attribute reads true. It also writes
        /// field, details and email layout settings for feedback and recognition, then bumps the
        /// version. Database events are switched off from the start.
        /// </summary>
        private void UpdateDatabaseV12()
        {
            // Switched off before any settings or views are written. It is turned back on in the
            // finally around the version update.
            MproAppEx.EnableDatabaseEvents = false;

            MproAppEx.ShowGlobalProgress("Upgrading Database..", "Please Wait...");

            // The whole view layout is overwritten, not merged, so any earlier customisation of
            // the "views" setting is replaced. "&amp;" is the XML escape for the "&" shown in the
            // caption.
            string zViews = "<views><upperleft name=\"upperleft\" caption=\"Management\">" +
                                 "<view name=\"tree\" caption=\"Planning and Meetings\" type=\"Tree\" datatype=\"Goal\"/>" +
                                 "<view name=\"mindmap\" caption=\"Goal Management\" type=\"Mindmap\" datatype=\"Goal\"/>" +
                                 "<view name=\"gantt\" caption=\"Project Timeline\" type=\"Gantt\" datatype=\"Goal\"/>" +
                                 "<view name=\"performance\" caption=\"Performance\" type=\"Performance\" datatype=\"Goal\"/>" +
                                 "<view name=\"admin\" caption=\"Admin\" type=\"Admin\" datatype=\"Resource\"/>" +
                              "</upperleft>" +
                              "<lowerleft name=\"lowerleft\" caption=\"Goal Related Data and Details\">" +
                                  "<view name=\"goaldetails\" caption=\"Goal Details\" type=\"Details\" datatype=\"Goal\">" +
                                      "  <subview name=\"goaldetails\" caption=\"Details\" image=\"9\"/>" +
                                  "</view>" +
                                  "<view name=\"relprog\" caption=\"Progress\" type=\"GoalProgress\" datatype=\"Progress\"/>" +
                                  "<view name=\"reltodo\" caption=\"Todos\" type=\"GoalTodos\" datatype=\"Todo\"/>" +
                                  "<view name=\"relevent\" caption=\"Event\" type=\"GoalEvents\" datatype=\"Event\"/>" +
                              "</lowerleft>" +
                              "<lowerleftuser name=\"lowerleftuser\" caption=\"People &amp; Meetings Related Data and Details\">" +
                                  "<view name=\"resourcedetails\" caption=\"Details\" type=\"ResourceDetails\" datatype=\"Resource\">" +
                                      "<subview name=\"resourcedetails\" caption=\"Details\" image=\"9\"/>" +
                                  "</view>" +
                                  "<view name=\"relfeedback\" caption=\"Feedback\" type=\"UserFeedback\" datatype=\"Feedback\"/>" +
                                  "<view name=\"relrecognition\" caption=\"Recognition\" type=\"UserRecognition\" datatype=\"Recognition\"/>" +
                              "</lowerleftuser>" +
                              "<upperright name=\"upperright\" caption=\"Calendar\">" +
                                  "<view name=\"calendar\" caption=\"Calendar\" type=\"Calendar\" datatype=\"Event\">" + 
                                      " <subview name=\"daycalendar\" caption=\"Day\" image=\"5\"/>" +
                                      "<subview name=\"weekcalendar\" caption=\"Week\" image=\"5\"/>" +
                                      "<subview name=\"monthcalendar\" caption=\"Month\" image=\"5\"/>" + 
                                  "</view>" +
                              "</upperright>" +
                              "<lowerright name=\"lowerright\" caption=\"User Data\">" +
                                  " <view name=\"usertodos\" caption=\"Todos\" type=\"UserTodos\" datatype=\"Todo\"/>" +
                                  "<view name=\"userevents\" caption=\"Events\" type=\"UserEvents\" datatype=\"Event\"/>" +
                                  "<view name=\"userprogress\" caption=\"Progress\" type=\"UserProgress\" datatype=\"Progress\"/>" +
                              "</lowerright>" +
                          "</views>";
            // The layout's lowerleftuser section names relfeedback and relrecognition, which match
            // the Tag values given to the views created below.
            PutConfig("views", "*", "*", zViews);

            // Starts false, so an empty xdata or any failure while reading the sync setting leads
            // to the views being created.
            bool willSyncFeedbacks = false;
            string xdata = GetDatabaseXData();
            // An empty result skips parsing altogether and leaves willSyncFeedbacks false.
            if (xdata != "")
            {
                XmlDocument docDatabase = new XmlDocument();
                docDatabase.LoadXml(xdata);
                try
                {
                    // The path read is root, then sync, then an element named by
                    // MproGenericSyncType.mpro7link.ToString(), then its enable attribute. A
                    // missing element or attribute raises a NullReferenceException, and text
                    // Convert.ToBoolean cannot read raises a FormatException; the empty catch
                    // turns both into false. Convert.ToBoolean accepts true or false in any case,
                    // with surrounding spaces.
                    willSyncFeedbacks = Convert.ToBoolean(docDatabase.DocumentElement.SelectSingleNode("sync").SelectSingleNode(MproGenericSyncType.mpro7link.ToString()).Attributes["enable"].Value);
                }
                catch
                {
                }
            }

            // With the sync enabled, the layout above still names relfeedback and relrecognition,
            // but no views with those tags are created here.
            if (!willSyncFeedbacks)
            {
                // create views.
                MproView view = null;

                // Both views follow the same order: construct with MproAppEx, call Create, set the
                // properties, then call Update.
                view = new MproView(MproAppEx);
                view.Create();
                view.Title = "Feedback";
                // Matches the view named relfeedback in the lowerleftuser section of the layout
                // written above.
                view.Tag = "relfeedback";
                view.ViewDataType = MproDataType.Feedback;
                view.ParentViewType = MproViewType.UserFeedback;
                view.ViewType = MproViewType.UserFeedback;
                // Arguments come in groups of four per column: a field name, an empty string, a
                // number (100 or 300) and a running position starting at 0. Here date is at
                // position 0 and description at 1.
                view.XColumns = CreateViewColumns(
                    "date", "", 100, 0,
                    "description", "", 300, 1
                    );
                // The value equals the position of description in the column list, the second
                // group counted from 0.
                view.Index = 1; // description
                view.Update();

                view = new MproView(MproAppEx);
                view.Create();
                view.Title = "Recognition";
                // Matches the view named relrecognition in the layout's lowerleftuser section.
                view.Tag = "relrecognition";
                view.ViewDataType = MproDataType.Recognition;
                view.ParentViewType = MproViewType.UserRecognition;
                view.ViewType = MproViewType.UserRecognition;
                view.XColumns = CreateViewColumns(
                    "date", "", 100, 0,
                    "type", "", 100, 1,
                    "description", "", 300, 2
                    );
                // With three columns (date at 0, type at 1, description at 2), the same field name
                // lands at 2.
                view.Index = 2; // description
                view.Update();
            }

            // update fields.
            string feedbackfields = "<details type=\"Feedback\"><fields><field name=\"goal\" type=\"goalid\" ><caption>Related Goal</caption></field><field name=\"name\" type=\"text\" ><caption>Name</caption></field><field name=\"description\" type=\"longtext\" ><caption>Description</caption></field><field name=\"who\" type=\"who\" ><caption>Who</caption></field><field name=\"creator\" type=\"whoid\" ><caption>Creator</caption></field><field name=\"date\" type=\"datetime\" ><caption>Date</caption></field><field name=\"communicated\" type=\"datetime\" ><caption>Date Communicated</caption></field><field name=\"topic\" type=\"list\" list=\"51\" ><caption>Topic</caption></field><field name=\"type\" type=\"list\" list=\"61\" ><caption>Type</caption></field></fields></details>";
            // Of the nine fields defined above, this details layout shows only date and
            // description. The email layout lists seven of them with their own labels, and repeats
            // the list attributes 51 and 61 exactly as the field definitions give them.
            string feedbackdetails = "<details name=\"feedbackdetails\"><field name=\"date\" /><field name=\"description\" /></details>";
            string feedbackemail = "<emaillayout datatype=\"Feedback\"><field name=\"name\" type=\"text\"><label>Title:</label></field><field name=\"who\" type=\"who\"><label>Who:</label></field><field name=\"goal\" type=\"goalid\"><label>Related Goal:</label></field><field name=\"date\" type=\"datetime\"><label>Date:</label></field><field name=\"topic\" type=\"list\" list=\"51\"><label>List:</label></field><field name=\"type\" type=\"list\" list=\"61\"><label>Type:</label></field><field name=\"description\" type=\"longtext\"><label>Description:</label></field></emaillayout>";
            // Each setting is written as one complete string. Nothing from any earlier value under
            // the same key is read or merged.
            PutConfig("feedbackfields", "*", "*", feedbackfields);
            PutConfig("feedbackdetails", "*", "*", feedbackdetails);
            PutConfig("feedbackemail", "*", "*", feedbackemail);

            // The details layout lists date, type and description, the same three fields in the
            // same order as the recognition view columns. The thirteen field definitions include
            // user text, date and number fields that neither layout shows.
            string recognitionfields = "<details type=\"Recognition\"><fields><field name=\"goal\" type=\"goalid\" ><caption>Related Goal</caption></field><field name=\"name\" type=\"text\" ><caption>Name</caption></field><field name=\"description\" type=\"longtext\" ><caption>Description</caption></field><field name=\"usertext1\" type=\"longtext\" ><caption>User Text 1</caption></field><field name=\"usertext2\" type=\"longtext\" ><caption>User Text 2</caption></field><field name=\"who\" type=\"who\" ><caption>Who</caption></field><field name=\"creator\" type=\"whoid\" ><caption>Creator</caption></field><field name=\"date\" type=\"datetime\" ><caption>Date</caption></field><field name=\"userdate1\" type=\"datetime\" ><caption>User Date 1</caption></field><field name=\"userdate2\" type=\"datetime\" ><caption>User Date 2</caption></field><field name=\"type\" type=\"list\" list=\"45\" ><caption>Type</caption></field><field name=\"usernum1\" type=\"decimal\" ><caption>User Num 1</caption></field><field name=\"usernum2\" type=\"decimal\" ><caption>User Num 2</caption></field></fields></details>";
            string recognitiondetails = "<details name=\"recognitiondetails\"><field name=\"date\" /><field name=\"type\" /><field name=\"description\" /></details>";
            string recognitionemail = "<emaillayout datatype=\"Recognition\"><field name=\"name\" type=\"text\"><label>Title:</label></field><field name=\"who\" type=\"who\"><label>Who:</label></field><field name=\"goal\" type=\"goalid\"><label>Related Goal:</label></field><field name=\"date\" type=\"datetime\"><label>Date:</label></field><field name=\"type\" type=\"list\" list=\"45\"><label>Type:</label></field><field name=\"description\" type=\"longtext\"><label>Description:</label></field></emaillayout>";
            PutConfig("recognitionfields", "*", "*", recognitionfields);
            PutConfig("recognitiondetails", "*", "*", recognitiondetails);
            PutConfig("recognitionemail", "*", "*", recognitionemail);

            // Progress is hidden before the version update, so that update runs with no progress
            // shown.
            MproAppEx.HideGlobalProgress();

            try
            {
                // update version.
                using (SqlTransaction transaction = sqlcon.BeginTransaction())
                {
                    try
                    {
                        string cmd = "";
                        using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                        {
                            // Moves 12 to 13 only. The settings and views written above stay in
                            // place even if this statement is rolled back.
                            cmd = "update telvoNia set version=13 where version=12";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

                        MproAppEx.ShowError(ex);
                        throw;
                    }
                }
            }
            finally
            {
                // Runs after the version update commits or fails, switching database events back
                // on.
                MproAppEx.EnableDatabaseEvents = true;
            }
        }

        /// <summary>
        /// Version 11 to 12 step: runs four refresh routines in a fixed order under numbered
        /// progress messages, then bumps the version. Database events stay off for the whole step.
        /// </summary>
        private void UpdateDatabaseV11()
        {
            MproAppEx.EnableDatabaseEvents = false;

            try
            {
            // The inner try ensures the progress is hidden even when a refresh throws. In that
            // case the version update is skipped, and the exception passes through the outer
            // finally, which still re-enables events.
            try
            {
            // The Step n of 4 captions follow the call order: goal durations, actual hours,
            // allocated hours, percent resourced. Any change to the sequence needs the captions
            // kept in line with it.
            MproAppEx.ShowGlobalProgress("Refreshing Goal Durations..", "Step 1 of 4");
            RefreshGoalDurations();

            MproAppEx.ShowGlobalProgress("Refreshing Actual Hours Values..", "Step 2 of 4");
            RefreshActualHours();

            MproAppEx.ShowGlobalProgress("Refreshing Allocated Hours Values..", "Step 3 of 4");
            RefreshAllocatedHours();
            
            MproAppEx.ShowGlobalProgress("Refreshing Percent Resourced Values..", "Step 4 of 4");
            RefreshPercentResourced();
            }
            finally
            {
                MproAppEx.HideGlobalProgress();
            }

                // update version.
                using (SqlTransaction transaction = sqlcon.BeginTransaction())
                {
                    try
                    {
                        string cmd = "";
                        using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                        {
                            // Reached only after all four refreshes have returned, so a failure in
                            // any of them leaves the version at 11.
                            cmd = "update telvoNia set version=12 where version=11";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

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
        /// Version 10 to 11 step: changes nothing but the version number, inside a transaction with
        /// database events off.
        /// </summary>
        private void UpdateDatabaseV10()
        {
            MproAppEx.EnableDatabaseEvents = false;

            try
            {

                using (SqlTransaction transaction = sqlcon.BeginTransaction())
                {
                    try
                    {

                        string cmd = "";

                        using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                        {
                            // A database not at 10 is left unchanged, and the commit still
                            // succeeds.
                            cmd = "update telvoNia set version=11 where version=10";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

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
        /// Version 9 to 10 step: creates the MproCalcFields table and bumps the version, with
        /// database events off.
        /// </summary>
        private void UpdateDatabaseV9()
        {
            MproAppEx.EnableDatabaseEvents = false;

            try
            {

                using (SqlTransaction transaction = sqlcon.BeginTransaction())
                {
                    try
                    {
                        string cmd = "";

                        using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                        {
                            // A single CREATE TABLE statement makes a non-null uniqueidentifier
                            // guid the clustered primary key, with every other column nullable and
                            // the varchar and text columns using Latin1_General_CI_AS collation.
                            // TEXTIMAGE_ON puts the text data on the PRIMARY filegroup. The \t
                            // characters are just whitespace inside the SQL.
                            cmd = "CREATE TABLE [dbo].[MproCalcFields](" +
                                "\t[guid] [uniqueidentifier] NOT NULL," +
                                "\t[datatype] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[deleted] [bit] NULL," +
                                "\t[system] [bit] NULL," +
                                "\t[xdata] [text] COLLATE Latin1_General_CI_AS NULL," +
                                "\t[name] [text] COLLATE Latin1_General_CI_AS NULL," +
                                "\t[caption] [text] COLLATE Latin1_General_CI_AS NULL," +
                                "\t[ownerdatatype] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[fielddatatype] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[field1] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[field2] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[operator] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[format] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[precision] [int] NULL," +
                                "\t[workinghours] [bit] NULL," +
                                "\t[enableredscore] [bit] NULL," +
                                "\t[enableyellowscore] [bit] NULL," +
                                "\t[enablegreenscore] [bit] NULL," +
                                "[redop] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[redvalue] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[redvaluetype] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[yellowop] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[yellowvalue] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[yellowvaluetype] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[greenop] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[greenvalue] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                "\t[greenvaluetype] [varchar](50) COLLATE Latin1_General_CI_AS NULL," +
                                " [timestamp] [bigint] NULL" +
                                " CONSTRAINT [PK_MproCalcFields] PRIMARY KEY CLUSTERED ("
                                + "\t[guid] ASC"
                                + ")WITH (PAD_INDEX  = OFF, IGNORE_DUP_KEY = OFF) ON [PRIMARY]"
                                + ") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            // Any error from CREATE TABLE, such as the table already existing, is
                            // swallowed here, and the version update still runs in the same
                            // transaction.
                            try
                            {
                                sqlcom.ExecuteNonQuery();
                            }
                            catch
                            {
                            }

                            // Bumps 9 to 10 whether or not the table was created above.
                            cmd = "update telvoNia set version=10 where version=9";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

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
        /// Version 8 to 9 step: adds a bigint timestamp column to MproResources, ignoring any
        /// failure, and bumps the version.
        /// </summary>
        private void UpdateDatabaseV8()
        {
            MproAppEx.EnableDatabaseEvents = false;

            try
            {

                using (SqlTransaction transaction = sqlcon.BeginTransaction())
                {
                    try
                    {
                        string cmd = "";

                        using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                        {
                            cmd = "alter table MproResources add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            // UpdateDatabaseV6 adds the same column, so on a database that went
                            // through that step this ALTER fails on the existing name. The empty
                            // catch lets the step continue to the version update.
                            try
                            {
                                sqlcom.ExecuteNonQuery();
                            }
                            catch
                            {
                            }

                            // Moves 8 to 9. Because the ALTER's error was swallowed, this runs
                            // whether or not the column was added.
                            cmd = "update telvoNia set version=9 where version=8";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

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
        /// Version 7 to 8 step: creates the MproGeneric table and bumps the version. Unlike the
        /// version-9 step, a failing CREATE is not caught here, so the step rolls back and rethrows
        /// with the version left at 7.
        /// </summary>
        private void UpdateDatabaseV7()
        {
            MproAppEx.EnableDatabaseEvents = false;

            try
            {

                using (SqlTransaction transaction = sqlcon.BeginTransaction())
                {
                    try
                    {
                        string cmd = "";

                        using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                        {
                            // MproGeneric gets a non-null uniqueidentifier guid as its clustered
                            // primary key and a binary image column bdata. Beside them it holds
                            // the text columns xdata and tag, a varchar type, bit flags system and
                            // deleted, and a bigint timestamp.
                            cmd = "CREATE TABLE [dbo].[MproGeneric]("
                                + "\t[guid] [uniqueidentifier] NOT NULL,"
                                + "\t[datatype] [varchar](50) COLLATE Latin1_General_CI_AS NULL,"
                                + "\t[system] [bit] NULL,"
                                + "\t[deleted] [bit] NULL,"
                                + "\t[xdata] [text] COLLATE Latin1_General_CI_AS NULL,"
                                + "\t[bdata] [image] NULL,"
                                + "\t[tag] [text] COLLATE Latin1_General_CI_AS NULL,"
                                + "\t[type] varchar(50) NULL, [timestamp] [bigint] NULL,"
                                + " CONSTRAINT [PK_MproGeneric] PRIMARY KEY CLUSTERED ("
                                + "\t[guid] ASC"
                                + ")WITH (PAD_INDEX  = OFF, IGNORE_DUP_KEY = OFF) ON [PRIMARY]"
                                + ") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            // Executed inside the transaction. An error goes straight to the catch
                            // below, so the version update is skipped.
                            sqlcom.ExecuteNonQuery();

                            cmd = "update telvoNia set version=8 where version=7";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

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

        private void UpdateDatabaseV6()
        {
            MproAppEx.EnableDatabaseEvents = false;

            try
            {

                using (SqlTransaction transaction = sqlcon.BeginTransaction())
                {
                    try
                    {
                        string cmd = "";

                        using (SqlCommand sqlcom = new SqlCommand(cmd, sqlcon, transaction))
                        {
                            // No default is given and no backfill follows, so existing rows get no
                            // value in any of the columns this step adds.
                            cmd = "alter table MproGoals add nosync bit";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproGoals add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproTodos add nosync bit";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproTodos add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproEvents add nosync bit";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            // Events gain two more bit columns here, occurrence and recurring,
                            // which the other tables do not get.
                            cmd = "alter table MproEvents add occurrence bit";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproEvents add recurring bit";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproEvents add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();


                            cmd = "alter table MproProgress add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproCalendarItems add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproChoices add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproCriteria add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproDocuments add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproFeedbacks add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproFilters add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproGroups add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproLists add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproRecognitions add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproReports add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproTimecards add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            cmd = "alter table MproViews add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();

                            // UpdateDatabaseV8 adds this same column again; it ignores the error
                            // raised when the column already exists.
                            cmd = "alter table MproResources add timestamp bigint";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();



                            // Runs only after all twenty ALTERs have succeeded, moving 6 to 7.
                            cmd = "update telvoNia set version=7 where version=6";
                            sqlcom.CommandText = cmd;
                            sqlcom.CommandTimeout = 600;
                            sqlcom.ExecuteNonQuery();
                        }

                        // Commits the twenty ALTERs and the version update together, as one unit.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

                        MproAppEx.ShowError(ex);
                        throw;
                    }
                }
            }
            finally
            {
                // Switches events back on whether this step committed or threw.
                MproAppEx.EnableDatabaseEvents = true;
            }
        }
    }
}
