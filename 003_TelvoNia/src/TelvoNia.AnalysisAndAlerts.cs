namespace TelvoNia {
    using System;
    using System.Text;
    using System.Collections;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.SqlTypes;
    using System.IO;
    using System.Security;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography.X509Certificates;
    using System.Net.Sockets;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;
    using Mpro7Net;
    using Chilkat;
    using Microsoft.Win32;

    public partial class TelvoNia {
        public void ResetSync(MproGenericSyncType syncType, System.Guid user) {
            string sDatabaseXData;
            sDatabaseXData = this.GetDatabaseXData();
            // An empty XData skips only the stamp rewrite; the three ClearSyncIds calls at the end
            // still run.
            if (sDatabaseXData != "") {
                System.Xml.XmlDocument oDoc;
                oDoc = new System.Xml.XmlDocument();
                oDoc.LoadXml(sDatabaseXData);
                System.Xml.XmlNode oUserNode;
                oUserNode = null;
                // syncType.ToString() yields the enum member name, which is used as the element
                // name. Every user element must carry a guid attribute the Guid constructor can
                // parse, or a FormatException is thrown.
                foreach (System.Xml.XmlNode xn in oDoc.DocumentElement.SelectSingleNode("sync").SelectSingleNode(syncType.ToString()).SelectNodes("user")) {
                    if (new System.Guid(xn.Attributes["guid"].Value) == user) {
                        oUserNode = xn;
                        // The first user element with a matching guid is taken. Any later
                        // duplicates for the same user are left unchanged.
                        break;
                    }
                }
                if (oUserNode != null) {
                    // The lastsync attribute is required and is overwritten with a fixed literal.
                    // serverlastsync is optional and is only overwritten when present.
                    oUserNode.Attributes["lastsync"].Value = "20010101010101";
                    if (oUserNode.Attributes["serverlastsync"] != null) {
                        oUserNode.Attributes["serverlastsync"].Value = "18990101000000";
                    }
                    // The document is written back only when a matching user element was found.
                    // Otherwise the stored XData is left untouched.
                    this.PutDatabaseXData(oDoc.OuterXml);
                }
            }
            // Each call runs in its own transaction, so the three clears succeed or fail
            // independently. In the direct SQL path a failed call reports its error and returns
            // normally, so the next clear still runs.
            this.ClearSyncIds(syncType, MproDataType.Todo, user);
            this.ClearSyncIds(syncType, MproDataType.Event, user);
            this.ClearSyncIds(syncType, MproDataType.Goal, user);
        }
        /// <summary>
        /// Removes the user's element under the syncType element from the xsync XML of every record
        /// in the table for dataType. All rewrites for that table commit together.
        /// </summary>
        public void ClearSyncIds(MproGenericSyncType syncType, MproDataType dataType, System.Guid user) {
            System.Data.SqlClient.SqlTransaction cmdTransaction;
            if (this.useMpro7Net) {
                this.CallMpro7NetMethod("ClearSyncIds", new string[] {
                            "syncType", 
                            syncType.ToString(), 
                            "dataType", 
                            dataType.ToString(), 
                            "user", 
                            user.ToString()});
            }
            else {
                // The transaction is opened on the shared sqlcon, so that connection must be open
                // and must not already have a pending transaction. Both the select and every
                // update enlist in it, so the removals either all commit or all roll back.
                cmdTransaction = this.sqlcon.BeginTransaction();
                try {
                    string cmdText;
                    // The LIKE filters are a coarse text prefilter. A row qualifies when its xsync
                    // text contains the sync type name and the user guid anywhere, not necessarily
                    // in the same element; the XML lookup below narrows this. Rows with NULL xsync
                    // cannot satisfy LIKE and never reach the loop.
                    cmdText = "select guid,xsync from " + this.GetTableName(dataType) + " where xsync like @synctype and xsync like @usr";
                    System.Data.DataSet workDataset;
                    workDataset = new System.Data.DataSet();
                    using (System.Data.SqlClient.SqlDataAdapter updAdapter = new System.Data.SqlClient.SqlDataAdapter(cmdText, this.sqlcon)) {
                        // The % wildcards on both sides turn each value into a substring match
                        // against the whole xsync text.
                        updAdapter.SelectCommand.Parameters.AddWithValue("@synctype", "%" + syncType.ToString() + "%");
                        updAdapter.SelectCommand.Parameters.AddWithValue("@usr", "%" + user.ToString() + "%");
                        updAdapter.SelectCommand.Transaction = cmdTransaction;
                        // CommandTimeout is in seconds, so this allows ten minutes for the scan.
                        updAdapter.SelectCommand.CommandTimeout = 600;
                        updAdapter.Fill(workDataset);
                    }
                    // Fill has finished and closed its reader before this loop starts. That lets
                    // the updates below execute on the same connection, which cannot run a command
                    // while a reader is still open on it.
                    foreach (System.Data.DataRow dr in workDataset.Tables[0].Rows) {
                        System.Xml.XmlDocument oDoc;
                        System.Xml.XmlNode syncNode;
                        oDoc = new System.Xml.XmlDocument();
                        // The cast to string holds for every filled row, because NULL xsync values
                        // were excluded by the LIKE filter.
                        oDoc.LoadXml((string)dr["xsync"]);
                        // If the root has no child named after the sync type, the text match was
                        // coincidental and the row is skipped without an update.
                        syncNode = oDoc.DocumentElement.SelectSingleNode(syncType.ToString());
                        if (syncNode != null) {
                            System.Xml.XmlNode oUserNode;
                            oUserNode = null;
                            foreach (System.Xml.XmlNode xn in syncNode.SelectNodes("user")) {
                                if (new System.Guid(xn.Attributes["guid"].Value) == user) {
                                    oUserNode = xn;
                                    break;
                                }
                            }
                            if (oUserNode != null) {
                                // Only the first matching user element is removed. The sync-type
                                // element itself stays in place even when it becomes empty.
                                syncNode.RemoveChild(oUserNode);
                                // An update is issued only for rows whose XML actually changed.
                                // Each update writes the whole rewritten document back by the
                                // row's guid.
                                cmdText = "update " + this.GetTableName(dataType) + " set xsync=@xsync where guid=@gui";
                                using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(cmdText, this.sqlcon, cmdTransaction)) {
                                    cmd.Parameters.AddWithValue("@xsync", oDoc.OuterXml);
                                    cmd.Parameters.AddWithValue("@gui", (System.Guid)dr["guid"]);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    // The commit happens only after every qualifying row has been processed, so a
                    // parse or update error part-way through leaves no row changed.
                    cmdTransaction.Commit();
                }
                catch (System.Exception ex) {
                    // Rollback is wrapped in its own try so that a failed rollback does not hide
                    // the original exception, which is the one reported.
                    try {
                        cmdTransaction.Rollback();
                    }
                    catch {
                    }
                    // The error is shown rather than rethrown, so callers such as ResetSync see a
                    // normal return even when nothing was cleared.
                    this.MproAppEx.ShowError(ex);
                }
                finally {
                    // The transaction is disposed on every path, including after a commit or a
                    // rollback attempt.
                    if ((cmdTransaction != null)) {
                        ((System.IDisposable)(cmdTransaction)).Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Returns goals whose timestamp column is greater than the given value and that the user
        /// has an active alert on. In the direct SQL path the result is a single-table DataSet.
        /// </summary>
        public System.Data.DataSet GetAlertGoals(System.Guid user, long timestamp) {
            System.Data.DataSet workDataset;
            workDataset = null;
            if (this.useMpro7Net) {
                workDataset = this.GetMpro7NetDataSet("GetAlertGoals", new string[] {
                            "user", 
                            user.ToString(), 
                            "timestamp", 
                            timestamp.ToString()});
            }
            else {
                workDataset = new System.Data.DataSet();
                string sqlAlert;
                // timestamp is bracketed because it is a T-SQL type name. The comparison is
                // strict, so passing the highest value already seen returns only newer rows. The
                // subquery restricts results to goals listed in MproAlertUsers for this user with
                // active=1.
                sqlAlert = "select * from MproGoals where [timestamp]>@tstamp and guid in (select goal from MproAlertUsers where active=1 and who=@usr)";
                // A separate connection built from the same connection string keeps this read
                // outside any transaction pending on sqlcon. Fill opens this closed connection
                // itself and closes it again afterwards.
                using (System.Data.SqlClient.SqlConnection xsqlcon = new System.Data.SqlClient.SqlConnection(this.sqlcon.ConnectionString)) {
                    using (System.Data.SqlClient.SqlDataAdapter sqlAlertAdapter = new System.Data.SqlClient.SqlDataAdapter(sqlAlert, xsqlcon)) {
                        sqlAlertAdapter.SelectCommand.Parameters.AddWithValue("@tstamp", timestamp);
                        sqlAlertAdapter.SelectCommand.Parameters.AddWithValue("@usr", user);
                        sqlAlertAdapter.SelectCommand.CommandTimeout = 600;
                        sqlAlertAdapter.Fill(workDataset);
                    }
                    // ClearPool discards the pooled physical connections for this connection
                    // string. Connections still in use, such as sqlcon, are discarded when they
                    // are next closed instead of returning to the pool.
                    System.Data.SqlClient.SqlConnection.ClearPool(xsqlcon);
                    xsqlcon.Close();
                }
            }
            return workDataset;
        }
        public System.Data.DataSet GetAlertTodos(System.Guid user, int advance) {
            System.Data.DataSet workDataset;
            workDataset = null;
            if (this.useMpro7Net) {
                workDataset = this.GetMpro7NetDataSet("GetAlertTodos", new string[] {
                            "user", 
                            user.ToString(), 
                            "advance", 
                            advance.ToString()});
            }
            else {
                workDataset = new System.Data.DataSet();
                string sqlAlert;
                sqlAlert = "select * from MproTodos where who like @who and due>=@now and due<=@soon";
                using (System.Data.SqlClient.SqlConnection xsqlcon = new System.Data.SqlClient.SqlConnection(this.sqlcon.ConnectionString)) {
                    using (System.Data.SqlClient.SqlDataAdapter sqlAlertAdapter = new System.Data.SqlClient.SqlDataAdapter(sqlAlert, xsqlcon)) {
                        // The window runs from the current UTC time to that time plus advance
                        // minutes, with both ends inclusive. For example, at 10:00 UTC with
                        // advance 15 it covers 10:00 to 10:15. Zero matches only an exact due time
                        // of now, and a negative advance makes the upper bound fall below the
                        // lower one, so no row matches.
                        System.DateTime dueLo = System.DateTime.Now.ToUniversalTime();
                        System.DateTime dueHi = dueLo.AddMinutes((double)(advance));
                        sqlAlertAdapter.SelectCommand.Parameters.AddWithValue("@who", "%" + user.ToString() + "%");
                        sqlAlertAdapter.SelectCommand.Parameters.AddWithValue("@now", dueLo);
                        sqlAlertAdapter.SelectCommand.Parameters.AddWithValue("@soon", dueHi);
                        sqlAlertAdapter.SelectCommand.CommandTimeout = 600;
                        sqlAlertAdapter.Fill(workDataset);
                    }
                    // The pool for this connection string is cleared after each query, as in
                    // GetAlertGoals.
                    System.Data.SqlClient.SqlConnection.ClearPool(xsqlcon);
                    xsqlcon.Close();
                }
            }
            return workDataset;
        }
        /// <summary>
        /// Works like GetAlertTodos, but selects from MproEvents and tests the start column against
        /// the same UTC window.
        /// </summary>
        public System.Data.DataSet GetAlertEvents(System.Guid user, int advance) {
            System.Data.DataSet workDataset;
            workDataset = null;
            if (this.useMpro7Net) {
                workDataset = this.GetMpro7NetDataSet("GetAlertEvents", new string[] {
                            "user", 
                            user.ToString(), 
                            "advance", 
                            advance.ToString()});
            }
            else {
                workDataset = new System.Data.DataSet();
                string sqlAlert;
                sqlAlert = "select * from MproEvents where who like @who and start>=@now and start<=@soon";
                using (System.Data.SqlClient.SqlConnection xsqlcon = new System.Data.SqlClient.SqlConnection(this.sqlcon.ConnectionString)) {
                    using (System.Data.SqlClient.SqlDataAdapter sqlAlertAdapter = new System.Data.SqlClient.SqlDataAdapter(sqlAlert, xsqlcon)) {
                        // The window is built the same way as in GetAlertTodos. For example,
                        // advance 60 at 09:30 UTC selects events starting from 09:30 to 10:30
                        // inclusive.
                        System.DateTime dueLo = System.DateTime.Now.ToUniversalTime();
                        System.DateTime dueHi = dueLo.AddMinutes((double)(advance));
                        sqlAlertAdapter.SelectCommand.Parameters.AddWithValue("@who", "%" + user.ToString() + "%");
                        sqlAlertAdapter.SelectCommand.Parameters.AddWithValue("@now", dueLo);
                        sqlAlertAdapter.SelectCommand.Parameters.AddWithValue("@soon", dueHi);
                        sqlAlertAdapter.SelectCommand.CommandTimeout = 600;
                        sqlAlertAdapter.Fill(workDataset);
                    }
                    System.Data.SqlClient.SqlConnection.ClearPool(xsqlcon);
                    xsqlcon.Close();
                }
            }
            return workDataset;
        }
        /// <summary>
        /// True when TelvoNia has the analysis column, which marks the first analysis extension
        /// as applied.
        /// </summary>
        public bool AnalysisExists() {
            // Runs on sqlcon without a transaction, so it must not be called while a transaction
            // is pending on that connection.
            bool rc;
            rc = false;
            string cmdText;
            // COL_LENGTH returns the column's defined length in bytes, or NULL when the table or
            // column is missing. Coalesce turns NULL into 0, and it promotes the smallint result
            // to int, which makes the int cast on ExecuteScalar valid.
            cmdText = "Select Coalesce(Col_length(\'TelvoNia\',\'analysis\'),0)";
            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(cmdText, this.sqlcon))
            {
                int ret;
                ret = (int)cmd.ExecuteScalar();
                // Any positive length means the column exists. For a bit column COL_LENGTH reports
                // 1.
                if ((ret > 0))
                {
                    rc = true;
                }
            }
            return rc;
        }
        /// <summary>
        /// Reports whether MproGoals has userlist21, one of the userlist1 to userlist30 columns
        /// added by CreateAnalysisExtensions. It uses the same Coalesce and Col_length probe as
        /// AnalysisExists.
        /// </summary>
        public bool AnalysisV3Exists() {
            bool rc;
            rc = false;
            string cmdText;
            cmdText = "Select Coalesce(Col_length(\'MproGoals\',\'userlist21\'),0)";
            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(cmdText, this.sqlcon))
            {
                int ret;
                ret = (int)cmd.ExecuteScalar();
                if ((ret > 0))
                {
                    rc = true;
                }
            }
            return rc;
        }
        /// <summary>
        /// Database events are switched off for the whole run and restored in the outer finally.
        /// columnsOnly still performs every schema change, but it skips the field-config entries,
        /// the audit entry and the list records.
        /// </summary>
        public void CreateAnalysisExtensions(bool columnsOnly) {
            bool enableDbEvents;
            enableDbEvents = this.MproAppEx.EnableDatabaseEvents;
            this.MproAppEx.EnableDatabaseEvents = false;
            try {
            System.Xml.XmlDocument goalXDoc;
            goalXDoc = new System.Xml.XmlDocument();
            // Both field configs are parsed before any schema change. When columnsOnly is false,
            // each config's root must have a fields child, because new field elements are appended
            // to those nodes.
            goalXDoc.LoadXml(this.GetConfig("goalfields", "*", "*"));
            System.Xml.XmlNode goalFieldsNode;
            goalFieldsNode = goalXDoc.DocumentElement.SelectSingleNode("fields");
            System.Xml.XmlDocument progressXDoc;
            progressXDoc = new System.Xml.XmlDocument();
            progressXDoc.LoadXml(this.GetConfig("progressfields", "*", "*"));
            System.Xml.XmlNode progressFieldsNode;
            progressFieldsNode = progressXDoc.DocumentElement.SelectSingleNode("fields");
            // One transaction covers every ALTER, every fill-in UPDATE and the analysis flag. Each
            // statement is sent as its own batch, so columns added by one ExecuteNonQuery are
            // visible to the UPDATE that follows.
            using (System.Data.SqlClient.SqlTransaction tran = this.sqlcon.BeginTransaction()) {
                try {
                    string cmdText;
                    // This ALTER fails if the analysis column already exists, which rolls back the
                    // whole transaction. AnalysisExists is the check for whether this step has
                    // already been applied.
                    cmdText = "alter table TelvoNia add [analysis] bit null";
                    using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(cmdText, this.sqlcon, tran)) {
                        System.Text.StringBuilder sb;
                        sb = null;
                        cmd.CommandTimeout = 600;
                        cmd.ExecuteNonQuery();

                        // MproGoals
                        sb = new System.Text.StringBuilder();
                        sb.Append("alter table MproGoals add ");
                        // The loop covers i from 3 to 28, giving 26 columns userdate3 through
                        // userdate28. Every fragment ends with a comma, and the Substring below
                        // removes the last one.
                        for (int i = 3; (i < 29); i++) {
                            sb.Append(("[userdate" + (i.ToString() + "] datetime null,")));
                        }
                        cmdText = sb.ToString();
                        // This strips the trailing comma, so the statement ends "...,[userdate28]
                        // datetime null".
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.ExecuteNonQuery();
                        sb = new System.Text.StringBuilder();
                        sb.Append("update MproGoals set ");
                        for (int i = 3; (i < 29); i++) {
                            // The integer 0 converts implicitly to SQL Server's datetime base
                            // date, so existing goals get a non-NULL value in every new date
                            // column.
                            sb.Append(("[userdate" + (i.ToString() + "]=0,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.ExecuteNonQuery();
                        // Field elements are added to the in-memory config only for a full setup.
                        // They are persisted only after the transaction commits.
                        if (!columnsOnly) {
                            for (int i = 3; (i < 29); i++) {
                                System.Xml.XmlNode fldNode;
                                // Every generated field carries mproid "0", a name equal to the
                                // column name, a type, and a caption child element. The same shape
                                // is repeated for each block below.
                                fldNode = goalXDoc.CreateElement("field");
                                System.Xml.XmlAttribute xa;
                                xa = goalXDoc.CreateAttribute("mproid");
                                xa.Value = "0";
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("name");
                                xa.Value = "userdate" + i.ToString();
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("type");
                                xa.Value = "datetime";
                                fldNode.Attributes.Append(xa);
                                System.Xml.XmlNode fldCaptionNode;
                                fldCaptionNode = goalXDoc.CreateElement("caption");
                                fldCaptionNode.InnerXml = "User Defined Date " + i.ToString();
                                fldNode.AppendChild(fldCaptionNode);
                                goalFieldsNode.AppendChild(fldNode);
                            }
                        }
                        sb = new System.Text.StringBuilder();
                        sb.Append("alter table MproGoals add ");
                        // The loop covers i from 1 to 15, giving userwhoid1 through userwhoid15 as
                        // uniqueidentifier columns.
                        for (int i = 1; (i < 16); i++) {
                            sb.Append(("[userwhoid" + (i.ToString() + "] uniqueidentifier null,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.ExecuteNonQuery();
                        sb = new System.Text.StringBuilder();
                        sb.Append("update MproGoals set ");
                        for (int i = 1; (i < 16); i++) {
                            sb.Append(("[userwhoid" + (i.ToString() + "]=@empty,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        // Guid.Empty fills the new guid columns. The parameter stays on the reused
                        // command until the next Parameters.Clear.
                        cmd.Parameters.AddWithValue("@empty", System.Guid.Empty);
                        cmd.ExecuteNonQuery();
                        if (!columnsOnly) {
                            for (int i = 1; (i < 16); i++) {
                                System.Xml.XmlNode fldNode;
                                fldNode = goalXDoc.CreateElement("field");
                                System.Xml.XmlAttribute xa;
                                xa = goalXDoc.CreateAttribute("mproid");
                                xa.Value = "0";
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("name");
                                xa.Value = "userwhoid" + i.ToString();
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("type");
                                xa.Value = "whoid";
                                fldNode.Attributes.Append(xa);
                                System.Xml.XmlNode fldCaptionNode;
                                fldCaptionNode = goalXDoc.CreateElement("caption");
                                fldCaptionNode.InnerXml = "User Defined Who Id " + i.ToString();
                                fldNode.AppendChild(fldCaptionNode);
                                goalFieldsNode.AppendChild(fldNode);
                            }
                        }
                        sb = new System.Text.StringBuilder();
                        sb.Append("alter table MproGoals add ");
                        for (int i = 1; (i < 6); i++) {
                            // The loop covers i from 1 to 5, giving userwho1 through userwho5 as
                            // text columns with an explicit case-insensitive Latin1 collation.
                            sb.Append(("[userwho" + (i.ToString() + "] text COLLATE Latin1_General_CI_AS NULL,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        // The @empty parameter left from the previous UPDATE is removed before the
                        // ALTER. The following literal '' UPDATE runs with no parameters.
                        cmd.Parameters.Clear();
                        cmd.CommandTimeout = 600;
                        cmd.ExecuteNonQuery();
                        sb = new System.Text.StringBuilder();
                        sb.Append("update MproGoals set ");
                        for (int i = 1; (i < 6); i++) {
                            sb.Append(("[userwho" + (i.ToString() + "]='',")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.ExecuteNonQuery();
                        if (!columnsOnly) {
                            for (int i = 1; (i < 6); i++) {
                                System.Xml.XmlNode fldNode;
                                fldNode = goalXDoc.CreateElement("field");
                                System.Xml.XmlAttribute xa;
                                xa = goalXDoc.CreateAttribute("mproid");
                                xa.Value = "0";
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("name");
                                xa.Value = "userwho" + i.ToString();
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("type");
                                xa.Value = "who";
                                fldNode.Attributes.Append(xa);
                                System.Xml.XmlNode fldCaptionNode;
                                fldCaptionNode = goalXDoc.CreateElement("caption");
                                fldCaptionNode.InnerXml = "User Defined Who " + i.ToString();
                                fldNode.AppendChild(fldCaptionNode);
                                goalFieldsNode.AppendChild(fldNode);
                            }
                        }
                        sb = new System.Text.StringBuilder();
                        sb.Append("alter table MproGoals add ");
                        // The loop covers i from 1 to 30, giving userlist1 through userlist30 as
                        // uniqueidentifier columns, each later filled with Guid.Empty.
                        for (int i = 1; (i < 31); i++) {
                            sb.Append(("[userlist" + (i.ToString() + "] uniqueidentifier null,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.Parameters.Clear();
                        cmd.ExecuteNonQuery();
                        sb = new System.Text.StringBuilder();
                        sb.Append("update MproGoals set ");
                        for (int i = 1; (i < 31); i++) {
                            sb.Append(("[userlist" + (i.ToString() + "]=@empty,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        // @empty is added again because the Clear before the ALTER removed it.
                        cmd.Parameters.AddWithValue("@empty", System.Guid.Empty);
                        cmd.ExecuteNonQuery();
                        if (!columnsOnly) {
                            for (int i = 1; (i < 31); i++) {
                                System.Xml.XmlNode fldNode;
                                fldNode = goalXDoc.CreateElement("field");
                                System.Xml.XmlAttribute xa;
                                xa = goalXDoc.CreateAttribute("mproid");
                                xa.Value = "0";
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("name");
                                xa.Value = "userlist" + i.ToString();
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("type");
                                xa.Value = "list";
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("list");
                                // Each list field points at list id i+5000, so userlist1 gets
                                // "5001" and userlist30 gets "5030". These match the MproId values
                                // given to the lists created after the commit.
                                xa.Value = (i + 5000).ToString();
                                fldNode.Attributes.Append(xa);
                                System.Xml.XmlNode fldCaptionNode;
                                fldCaptionNode = goalXDoc.CreateElement("caption");
                                fldCaptionNode.InnerXml = "User Defined List " + i.ToString();
                                fldNode.AppendChild(fldCaptionNode);
                                goalFieldsNode.AppendChild(fldNode);
                            }
                        }
                        sb = new System.Text.StringBuilder();
                        sb.Append("alter table MproGoals add ");
                        // The loop covers i from 6 to 86, giving 81 columns usernum6 through
                        // usernum86, typed decimal(18,4) and filled with 0.
                        for (int i = 6; (i < 87); i++) {
                            sb.Append(("[usernum" + (i.ToString() + "] decimal(18,4) null,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.Parameters.Clear();
                        cmd.ExecuteNonQuery();
                        sb = new System.Text.StringBuilder();
                        sb.Append("update MproGoals set ");
                        for (int i = 6; (i < 87); i++) {
                            sb.Append(("[usernum" + (i.ToString() + "]=0,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.Parameters.Clear();
                        cmd.ExecuteNonQuery();
                        if (!columnsOnly) {
                            for (int i = 6; (i < 87); i++) {
                                System.Xml.XmlNode fldNode;
                                fldNode = goalXDoc.CreateElement("field");
                                System.Xml.XmlAttribute xa;
                                xa = goalXDoc.CreateAttribute("mproid");
                                xa.Value = "0";
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("name");
                                xa.Value = "usernum" + i.ToString();
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("type");
                                xa.Value = "decimal";
                                fldNode.Attributes.Append(xa);
                                System.Xml.XmlNode fldCaptionNode;
                                fldCaptionNode = goalXDoc.CreateElement("caption");
                                fldCaptionNode.InnerXml = "User Defined Number " + i.ToString();
                                fldNode.AppendChild(fldCaptionNode);
                                goalFieldsNode.AppendChild(fldNode);
                            }
                        }

                        // MproProgress
                        sb = new System.Text.StringBuilder();
                        sb.Append("alter table MproProgress add ");
                        // MproProgress gets userresults1 through userresults10. Their field
                        // entries go into the progress config, not the goal config.
                        for (int i = 1; (i < 11); i++) {
                            sb.Append(("[userresults" + (i.ToString() + "] decimal(18,4) null,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.Parameters.Clear();
                        cmd.ExecuteNonQuery();
                        sb = new System.Text.StringBuilder();
                        sb.Append("update MproProgress set ");
                        for (int i = 1; (i < 11); i++) {
                            sb.Append(("[userresults" + (i.ToString() + "]=0,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.Parameters.Clear();
                        cmd.ExecuteNonQuery();
                        if (!columnsOnly) {
                            for (int i = 1; (i < 11); i++) {
                                System.Xml.XmlNode fldNode;
                                fldNode = progressXDoc.CreateElement("field");
                                System.Xml.XmlAttribute xa;
                                xa = progressXDoc.CreateAttribute("mproid");
                                xa.Value = "0";
                                fldNode.Attributes.Append(xa);
                                xa = progressXDoc.CreateAttribute("name");
                                xa.Value = "userresults" + i.ToString();
                                fldNode.Attributes.Append(xa);
                                xa = progressXDoc.CreateAttribute("type");
                                xa.Value = "decimal";
                                fldNode.Attributes.Append(xa);
                                System.Xml.XmlNode fldCaptionNode;
                                fldCaptionNode = progressXDoc.CreateElement("caption");
                                fldCaptionNode.InnerXml = "User Defined Results " + i.ToString();
                                fldNode.AppendChild(fldCaptionNode);
                                progressFieldsNode.AppendChild(fldNode);
                            }
                        }

                        // MproGoals
                        sb = new System.Text.StringBuilder();
                        // The same ten userresults columns are also added to MproGoals and
                        // registered in the goal config with the same captions.
                        sb.Append("alter table MproGoals add ");
                        for (int i = 1; (i < 11); i++) {
                            sb.Append(("[userresults" + (i.ToString() + "] decimal(18,4) null,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.Parameters.Clear();
                        cmd.ExecuteNonQuery();
                        sb = new System.Text.StringBuilder();
                        sb.Append("update MproGoals set ");
                        for (int i = 1; (i < 11); i++) {
                            sb.Append(("[userresults" + (i.ToString() + "]=0,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.Parameters.Clear();
                        cmd.ExecuteNonQuery();
                        if (!columnsOnly) {
                            for (int i = 1; (i < 11); i++) {
                                System.Xml.XmlNode fldNode;
                                fldNode = goalXDoc.CreateElement("field");
                                System.Xml.XmlAttribute xa;
                                xa = goalXDoc.CreateAttribute("mproid");
                                xa.Value = "0";
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("name");
                                xa.Value = "userresults" + i.ToString();
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("type");
                                xa.Value = "decimal";
                                fldNode.Attributes.Append(xa);
                                System.Xml.XmlNode fldCaptionNode;
                                fldCaptionNode = goalXDoc.CreateElement("caption");
                                fldCaptionNode.InnerXml = "User Defined Results " + i.ToString();
                                fldNode.AppendChild(fldCaptionNode);
                                goalFieldsNode.AppendChild(fldNode);
                            }
                        }
                        // analysis is set on every TelvoNia row inside the same transaction.
                        // AnalysisExists checks only that the column exists, not this value.
                        cmdText = "update TelvoNia set analysis=1";
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.ExecuteNonQuery();
                    }
                    MproAudit auditGoal;
                    // The audit entry is created only for a full setup with auditing on. It is
                    // given tran, which is why it is created before the commit.
                    if (this.MproAppEx.EnableAudit && !columnsOnly) {
                        auditGoal = new MproAudit(MproDataType.Goal, System.Guid.Empty, "", MproAuditEntryType.AnalysisExtensions, "", tran, this);
                    }
                    // Everything after this commit runs outside the transaction. If list creation
                    // or a config write throws, the schema changes stay in place, and the Rollback
                    // attempt in the catch fails and is ignored.
                    tran.Commit();

                    // create lists
                    if (!columnsOnly) {
                        // Creates 30 list records with MproId 5001 to 5030, captioned to match the
                        // userlist fields. Each record is created first and then updated with its
                        // id and text.
                        for (int i = 1; (i < 31); i++) {
                            MproList lst = new MproList(this.MproAppEx);
                            lst.Create();
                            lst.MproId = (5000 + i);
                            lst.Text = "User Defined List " + i.ToString();
                            lst.Update();
                        }
                    }

                    // save goal xdata
                    if (!columnsOnly) {
                        // The goal config is stored twice: through PutConfig, and in an
                        // MproGeneric record of type goalfields with tag Fields. That record is
                        // created when Find returns false and is otherwise overwritten.
                        this.PutConfig("goalfields", "*", "*", goalXDoc.OuterXml);
                        MproGeneric genFld;
                        genFld = new MproGeneric(this.MproAppEx);
                        string type;
                        type = "goalfields";
                        if (!genFld.Find(type, "Fields")) {
                            genFld.Create();
                            genFld.Type = type;
                            genFld.Tag = "Fields";
                        }
                        genFld.XData = goalXDoc.OuterXml;
                        genFld.Update();
                        // save progress xdata
                        this.PutConfig("progressfields", "*", "*", progressXDoc.OuterXml);
                        // A fresh MproGeneric object is used for the progress config, so the
                        // earlier Find result does not carry over.
                        genFld = new MproGeneric(this.MproAppEx);
                        type = "progressfields";
                        if (!genFld.Find(type, "Fields")) {
                            genFld.Create();
                            genFld.Type = type;
                            genFld.Tag = "Fields";
                        }
                        genFld.XData = progressXDoc.OuterXml;
                        genFld.Update();
                    }
                }
                catch (System.Exception ex) {
                    try {
                        tran.Rollback();
                    }
                    catch {
                    }
                    // The error is reported and not rethrown, so execution continues to the V2
                    // step.
                    this.MproAppEx.ShowError(ex);
                }
            }
            // V2 runs whether or not the first transaction committed. It reloads goalfields
            // itself, so after a successful full setup it sees the fields that were just saved.
            this.CreateAnalysisExtensionsV2(columnsOnly);
            }
            finally {
                // Restores whatever EnableDatabaseEvents value was in effect on entry, including
                // after an exception escapes.
                this.MproAppEx.EnableDatabaseEvents = enableDbEvents;
            }
        }
        /// <summary>
        /// Adds userdate29 through userdate70 to MproGoals and, for a full setup, appends their
        /// field entries to the current goal config. The config is saved only when the transaction
        /// committed.
        /// </summary>
        private void CreateAnalysisExtensionsV2(bool columnsOnly) {
            System.Xml.XmlDocument goalXDoc;
            goalXDoc = new System.Xml.XmlDocument();
            goalXDoc.LoadXml(this.GetConfig("goalfields", "*", "*"));
            bool committed;
            committed = false;
            System.Xml.XmlNode goalFieldsNode;
            goalFieldsNode = goalXDoc.DocumentElement.SelectSingleNode("fields");
            // The ALTER and its fill-in UPDATE share one transaction, so the date columns either
            // all arrive filled or none are added.
            using (System.Data.SqlClient.SqlTransaction tran = this.sqlcon.BeginTransaction()) {
                try {
                    string cmdText;
                    cmdText = "";
                    // The command starts with empty text. CommandText is assigned before each
                    // ExecuteNonQuery.
                    using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(cmdText, this.sqlcon, tran)) {
                        System.Text.StringBuilder sb;
                        // MproGoals
                        sb = new System.Text.StringBuilder();
                        sb.Append("alter table MproGoals add ");
                        // The loop covers i from 29 to 70, giving 42 columns that continue the
                        // numbering after userdate28 from the first step.
                        for (int i = 29; (i < 71); i++) {
                            sb.Append(("[userdate" + (i.ToString() + "] datetime null,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.ExecuteNonQuery();
                        sb = new System.Text.StringBuilder();
                        sb.Append("update MproGoals set ");
                        for (int i = 29; (i < 71); i++) {
                            // As in the first step, 0 converts to the datetime base date for
                            // existing rows.
                            sb.Append(("[userdate" + (i.ToString() + "]=0,")));
                        }
                        cmdText = sb.ToString();
                        cmdText = cmdText.Substring(0, (cmdText.Length - 1));
                        cmd.CommandText = cmdText;
                        cmd.CommandTimeout = 600;
                        cmd.ExecuteNonQuery();
                        if (!columnsOnly) {
                            for (int i = 29; (i < 71); i++) {
                                System.Xml.XmlNode fldNode;
                                fldNode = goalXDoc.CreateElement("field");
                                System.Xml.XmlAttribute xa;
                                xa = goalXDoc.CreateAttribute("mproid");
                                xa.Value = "0";
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("name");
                                xa.Value = "userdate" + i.ToString();
                                fldNode.Attributes.Append(xa);
                                xa = goalXDoc.CreateAttribute("type");
                                xa.Value = "datetime";
                                fldNode.Attributes.Append(xa);
                                System.Xml.XmlNode fldCaptionNode;
                                fldCaptionNode = goalXDoc.CreateElement("caption");
                                fldCaptionNode.InnerXml = "User Defined Date " + i.ToString();
                                fldNode.AppendChild(fldCaptionNode);
                                goalFieldsNode.AppendChild(fldNode);
                            }
                        }
                    }
                    // committed becomes true only if Commit returns. An exception in any statement
                    // leaves it false, which suppresses the config save below.
                    tran.Commit();
                    committed = true;
                }
                catch (System.Exception ex) {
                    try {
                        tran.Rollback();
                    }
                    catch {
                    }
                    this.MproAppEx.ShowError(ex);
                }
            }
            // Config is written after the transaction and only for a full setup, and only if
            // the transaction committed.
            if (!columnsOnly && committed) {
                // The config is mirrored to PutConfig and the goalfields MproGeneric record in the
                // same way as the first step.
                this.PutConfig("goalfields", "*", "*", goalXDoc.OuterXml);
                MproGeneric genFld;
                genFld = new MproGeneric(this.MproAppEx);
                string type;
                type = "goalfields";
                if (!genFld.Find(type, "Fields")) {
                    genFld.Create();
                    genFld.Type = type;
                    genFld.Tag = "Fields";
                }
                genFld.XData = goalXDoc.OuterXml;
                genFld.Update();
            }
        }
        /// <summary>
        /// Returns guid, datatype and the requested field columns for the given record ids. fields
        /// must hold MproFieldInfo objects and ids must hold Guid values, or the foreach casts
        /// throw.
        /// </summary>
        public System.Data.DataSet GetDataset(MproDataType dataType, System.Collections.ArrayList fields, System.Collections.ArrayList ids) {
            System.Data.DataSet workDataset;
            workDataset = null;
            if (this.useMpro7Net) {
                workDataset = this.GetRemoteDataSet(this.mpro7Net.GetDataset(this.mpro7NetGuid, dataType.ToString(), this.SerializeArrayList(fields), this.SerializeArrayList(ids)));
            }
            else {
                workDataset = new System.Data.DataSet();
                string cmdText;
                cmdText = "";
                // The adapter is created with empty text so its SelectCommand can collect
                // parameters while the statement is built. The finished text is assigned before
                // Fill.
                using (System.Data.SqlClient.SqlDataAdapter workAdapter = new System.Data.SqlClient.SqlDataAdapter(cmdText, this.sqlcon)) {
                    cmdText = "select guid,datatype";
                    // Field names are concatenated into the select list as given, so each Name
                    // must be a valid column of the target table.
                    foreach (MproFieldInfo fldInfo in fields) {
                        cmdText = (cmdText + ("," + fldInfo.Name));
                    }
                    cmdText = (cmdText + (" from " + (this.GetTableName(dataType) + " where ")));
                    int counter;
                    counter = 0;
                    foreach (System.Guid id in ids) {
                        // The counter is incremented inside the condition, so the first id gets
                        // @gui1 with no "or" before it. For example, two ids produce "where
                        // guid=@gui1 or guid=@gui2", with both parameters bound to the matching
                        // Guid.
                        if (((counter = (counter + 1)) > 1)) {
                            cmdText = (cmdText + " or ");
                        }
                        cmdText = (cmdText + ("guid=@gui" + counter.ToString()));
                        workAdapter.SelectCommand.Parameters.AddWithValue(("@gui" + counter.ToString()), id);
                    }
                    workAdapter.SelectCommand.CommandText = cmdText;
                    workAdapter.SelectCommand.CommandTimeout = 600;
                    // Runs on sqlcon without a transaction, so no transaction may be pending on
                    // that connection.
                    workAdapter.Fill(workDataset);
                }
            }
            return workDataset;
        }
        /// <summary>
        /// Recomputes HoursAllocated from the resource-allocation XData for a selected set of
        /// goals. Database events and auditing are suppressed while goals are updated, and both
        /// flags are restored in finally.
        /// </summary>
        public void RefreshAllocatedHours() {
            bool enableDbEvents;
            enableDbEvents = this.MproAppEx.EnableDatabaseEvents;
            bool enableA;
            enableA = this.MproAppEx.EnableAudit;
            this.MproAppEx.EnableDatabaseEvents = false;
            this.MproAppEx.EnableAudit = false;
            try {
                string cmdText;
                // Picks goals with hoursallocatedmanual=1 or subs=0. All other goals are not
                // touched.
                cmdText = "select * from MproGoals where hoursallocatedmanual=1 or subs=0";
                using (System.Data.DataSet workDataset = new System.Data.DataSet()) {
                    using (System.Data.SqlClient.SqlDataAdapter sqlAdapter = new System.Data.SqlClient.SqlDataAdapter(cmdText, this.sqlcon)) {
                        sqlAdapter.SelectCommand.CommandTimeout = 600;
                        sqlAdapter.Fill(workDataset);
                    }
                    // Each row is wrapped in an MproGoal through Dr. Updates happen one goal at a
                    // time without an enclosing transaction, so goals updated before an exception
                    // keep their new values.
                    foreach (System.Data.DataRow dr in workDataset.Tables[0].Rows) {
                        MproGoal goal;
                        goal = new MproGoal(this.MproAppEx);
                        goal.Dr = dr;
                        decimal goalHoursAllocated;
                        goalHoursAllocated = new decimal(0);
                        // The value starts at 0. A goal with empty XData or with
                        // ResourceAllocation off therefore ends up with 0, and a nonzero stored
                        // value is overwritten.
                        if ((((goal.XData != "") && goal.ResourceAllocation))) {
                            System.Xml.XmlDocument xDoc;
                            xDoc = new System.Xml.XmlDocument();
                            xDoc.LoadXml(goal.XData);
                            System.Xml.XmlNode XRal;
                            XRal = xDoc.DocumentElement.SelectSingleNode("resourceallocation");
                            if (XRal != null) {
                                int goalPcntResourced;
                                goalPcntResourced = 0;
                                // Sums the allocation of each ra entry whose user attribute passes
                                // goal.Who.Contains. Entries with a missing attribute or a
                                // non-integer allocation are skipped by the empty catch.
                                foreach (System.Xml.XmlNode ral in XRal.SelectNodes("ra")) {
                                    try {
                                        if ((goal.Who.Contains(ral.Attributes["user"].Value) == true)) {
                                            goalPcntResourced = (goalPcntResourced + System.Convert.ToInt32(ral.Attributes["allocation"].Value));
                                        }
                                    }
                                    catch {
                                    }
                                }
                                if ((goalPcntResourced > 0)) {
                                    double goalDurationHours;
                                    goalDurationHours = goal.Duration.TotalHours;
                                    // For example, a 40-hour duration with matching allocations of
                                    // 50 and 25 gives 75 percent, and 40 * 75 / 100 = 30 hours.
                                    // Totals above 100 give more hours than the duration.
                                    goalHoursAllocated = System.Convert.ToDecimal((goalDurationHours * goalPcntResourced / 100d));
                                }
                            }
                        }
                        // A goal is written only when the recomputed value differs, which avoids
                        // rewriting unchanged goals.
                        if ((goalHoursAllocated != goal.HoursAllocated)) {
                            goal.HoursAllocated = goalHoursAllocated;
                            goal.Update();
                        }
                    }
                }
            }
            catch (System.Exception ex) {
                // The error is reported and the remaining goals are skipped. The finally block
                // still restores both flags.
                this.MproAppEx.ShowError(ex);
            }
            finally {
                this.MproAppEx.EnableAudit = enableA;
                this.MproAppEx.EnableDatabaseEvents = enableDbEvents;
            }
        }
        /// <summary>
        /// Runs in two phases. First it zeroes percentresourced where the ratio does not apply,
        /// then it recomputes the ratio for the remaining goals and writes only values that
        /// changed.
        /// </summary>
        public void RefreshPercentResourced() {
            bool enableDbEvents;
            enableDbEvents = this.MproAppEx.EnableDatabaseEvents;
            this.MproAppEx.EnableDatabaseEvents = false;
            try {
                string cmdText;
                // Goals with resource allocation off, or with zero required or allocated hours,
                // get 0.
                cmdText = "update MproGoals set percentresourced=0 where resourceallocation=0 or hoursrequired=0 or hoursallocated=0";
                using (System.Data.SqlClient.SqlTransaction tran = this.sqlcon.BeginTransaction()) {
                    try {
                        using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(cmdText, this.sqlcon, tran)) {
                            cmd.CommandTimeout = 600;
                            cmd.ExecuteNonQuery();
                        }
                        // The first phase commits on its own. If it fails, the error is shown and
                        // the recompute phase still runs.
                        tran.Commit();
                    }
                    catch (System.Exception ex) {
                        try {
                            tran.Rollback();
                        }
                        catch {
                        }
                        this.MproAppEx.ShowError(ex);
                    }
                }
                // This is the complement of the zeroing filter. hoursrequired>0 guarantees the
                // division below never divides by zero.
                cmdText = "select guid,hoursallocated,hoursrequired,percentresourced from MproGoals where resourceallocation=1 and hoursrequired>0 and hoursallocated>0";
                using (System.Data.DataSet workDataset = new System.Data.DataSet()) {
                    using (System.Data.SqlClient.SqlDataAdapter sqlAdapter = new System.Data.SqlClient.SqlDataAdapter(cmdText, this.sqlcon)) {
                        sqlAdapter.SelectCommand.CommandTimeout = 600;
                        sqlAdapter.Fill(workDataset);
                    }
                    foreach (System.Data.DataRow dr in workDataset.Tables[0].Rows) {
                        decimal pctResourced;
                        // Both columns must hold decimal values for the unboxing casts. For
                        // example, 30 allocated over 40 required gives 0.75 * 100 = 75.
                        pctResourced = (((decimal)(dr["hoursallocated"])) / ((decimal)(dr["hoursrequired"]))) * 100;
                        decimal drPctResourced;
                        // A NULL stored value counts as 0, so it always differs from the positive
                        // computed value and is written.
                        drPctResourced = ((dr["percentresourced"] == System.DBNull.Value)
                                    ? new decimal(0)
                                    : ((decimal)(dr["percentresourced"])));
                        if ((pctResourced != drPctResourced)) {
                            cmdText = "update MproGoals set percentresourced=@pr where guid=@gui";
                            // Each changed goal is updated in its own short transaction. An
                            // exception leaves the loop through the outer catch, and goals already
                            // committed keep their new values.
                            using (System.Data.SqlClient.SqlTransaction tran = this.sqlcon.BeginTransaction()) {
                                using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(cmdText, this.sqlcon, tran)) {
                                    cmd.Parameters.AddWithValue("@pr", pctResourced);
                                    cmd.Parameters.AddWithValue("@gui", (System.Guid)dr["guid"]);
                                    cmd.CommandTimeout = 600;
                                    cmd.ExecuteNonQuery();
                                }
                                tran.Commit();
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex) {
                this.MproAppEx.ShowError(ex);
            }
            finally {
                // Restores the saved EnableDatabaseEvents value on every exit path.
                this.MproAppEx.EnableDatabaseEvents = enableDbEvents;
            }
        }
    }
}
