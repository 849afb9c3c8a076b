using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace TelvoNia
{
    public partial class TelvoNia
    {
        /// <summary>
        /// Reads the text of a MproConfig row (for example "goalfields","*","*"). Values are
        /// cached in config until the database is closed or the remote session refreshed. A
        /// missing row or a NULL data column gives "".
        /// </summary>
        public string GetConfig(string type, string userid, string groupid)
        {
            string key = type + "," + userid + "," + groupid;
            object o = this.config[key];
            if (o != null)
            {
                return (string) o;
            }
            object result = null;
            if (this.useMpro7Net)
            {
                result = this.GetMpro7NetObject("GetConfig", "type", type, "userid", userid, "groupid", groupid);
            }
            else
            {
                string cmdText = "select xdata from MproConfig where type=@type and userid=@userid and groupid=@groupid";
                using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon))
                {
                    command.CommandTimeout = 600;
                    command.Parameters.AddWithValue("@type", type);
                    command.Parameters.AddWithValue("@userid", userid);
                    command.Parameters.AddWithValue("@groupid", groupid);
                    result = command.ExecuteScalar();
                }
            }
            string data = ((result == null) || (result == DBNull.Value)) ? "" : ((string) result);
            this.config[key] = data;
            return data;
        }

        /// <summary>
        /// Writes the text of a MproConfig row, adding the row when there is none yet.
        /// </summary>
        public void PutConfig(string type, string userid, string groupid, string data)
        {
            string key = type + "," + userid + "," + groupid;
            if (this.useMpro7Net)
            {
                this.CallMpro7NetMethod("PutConfig", "type", type, "userid", userid, "groupid", groupid, "data", data);
                this.config[key] = data;
                return;
            }
            using (SqlTransaction transaction = this.sqlcon.BeginTransaction())
            {
                try
                {
                    string cmdText = "update MproConfig set xdata=@data where type=@type and userid=@userid and groupid=@groupid";
                    using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon, transaction))
                    {
                        command.CommandTimeout = 600;
                        command.Parameters.AddWithValue("@data", data);
                        command.Parameters.AddWithValue("@type", type);
                        command.Parameters.AddWithValue("@userid", userid);
                        command.Parameters.AddWithValue("@groupid", groupid);
                        if (command.ExecuteNonQuery() == 0)
                        {
                            command.CommandText = "insert into MproConfig (type,userid,groupid,xdata) values (@type,@userid,@groupid,@data)";
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                    this.config[key] = data;
                }
                catch (Exception ex)
                {
                    try
                    {
                        transaction.Rollback();
                    }
                    catch {}
                    this.MproAppEx.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// All lists that are not deleted, in table "lists".
        /// </summary>
        public DataSet GetLists()
        {
            DataSet set = null;
            if (this.useMpro7Net)
            {
                set = this.GetMpro7NetDataSet("GetLists", new string[0]);
            }
            else
            {
                set = new DataSet();
                using (SqlDataAdapter adapter = new SqlDataAdapter("select * from MproLists where deleted=0", this.sqlcon))
                {
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(set, "lists");
                }
            }
            return set;
        }

        /// <summary>
        /// All choices that are not deleted, in table "choices". In remote mode the result is
        /// also kept as the cache that GetChoices(list) filters.
        /// </summary>
        public DataSet GetChoices()
        {
            DataSet set = null;
            if (this.useMpro7Net)
            {
                set = this.GetMpro7NetDataSet("GetChoices", new string[0]);
                this.allChoicesDataSet = set;
                this.choiceTableTemplate = set.Tables["choices"].Clone();
            }
            else
            {
                set = new DataSet();
                using (SqlDataAdapter adapter = new SqlDataAdapter("select * from MproChoices where deleted=0 order by idx", this.sqlcon))
                {
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(set, "choices");
                }
            }
            return set;
        }

        /// <summary>
        /// The choices of one list ordered by idx, in table "choices". Each list's result is kept
        /// in choices until ClearChoicesCache or the next LoadListLookupTables.
        /// </summary>
        public DataSet GetChoices(Guid list)
        {
            DataSet set = (DataSet) this.choices[list];
            if (set != null)
            {
                return set;
            }
            set = new DataSet();
            if (this.useMpro7Net)
            {
                set.Tables.Add(this.choiceTableTemplate.Clone());
                DataRow[] rowArray = this.allChoicesDataSet.Tables["choices"].Select("list='" + list.ToString() + "'", "idx");
                for (int i = 0; i < rowArray.Length; i++)
                {
                    set.Tables[0].ImportRow(rowArray[i]);
                }
            }
            else
            {
                using (SqlDataAdapter adapter = new SqlDataAdapter("select * from MproChoices where list=@lst and deleted=0 order by idx", this.sqlcon))
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@lst", list);
                    adapter.SelectCommand.CommandTimeout = 600;
                    adapter.Fill(set, "choices");
                }
            }
            this.choices[list] = set;
            return set;
        }

        /// <summary>
        /// The guid of the list with this mproid, or Guid.Empty for an unknown one.
        /// </summary>
        public Guid GetListGuid(int mproid)
        {
            object o = this.listLookupTable[mproid];
            return (o == null) ? Guid.Empty : ((Guid) o);
        }

        /// <summary>
        /// The idx of a choice, or -1 for Guid.Empty and unknown choices, so that any loaded
        /// choice ranks above them.
        /// </summary>
        public int GetChoiceIndex(Guid choice)
        {
            object o = this.choiceIndexLookup[choice];
            return (o == null) ? -1 : ((int) o);
        }

        /// <summary>
        /// The text of a choice, or "" for an unknown one.
        /// </summary>
        public string GetChoiceText(Guid choice)
        {
            object o = this.choiceTextLookupTable[choice];
            return (o == null) ? "" : ((string) o);
        }

        /// <summary>
        /// The choice flagged defaultchoice in the list with this mproid, or Guid.Empty when the
        /// list has none.
        /// </summary>
        public Guid GetDefaultChoice(int mproid)
        {
            foreach (DataRow row in this.GetChoices(this.GetListGuid(mproid)).Tables["choices"].Rows)
            {
                if ((row["defaultchoice"] != DBNull.Value) && ((bool) row["defaultchoice"]))
                {
                    return (Guid) row["guid"];
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// The default category of a data type: goals and events take their category from list
        /// 59; other types have no category default.
        /// </summary>
        public Guid GetDefaultChoice(MproDataType dataType)
        {
            switch (dataType)
            {
                case MproDataType.Goal:
                case MproDataType.Event:
                    return this.GetDefaultChoice(59);
            }
            return Guid.Empty;
        }

        /// <summary>
        /// The name of a group, or "" when no group has this guid. Names found are kept in
        /// groupNames until the database is closed.
        /// </summary>
        public string GetGroupName(Guid guid)
        {
            object o = this.groupNames[guid];
            if (o != null)
            {
                return (string) o;
            }
            if (this.useMpro7Net)
            {
                o = this.GetMpro7NetObject("GetGroupName", "guid", guid.ToString());
            }
            else
            {
                using (SqlCommand command = new SqlCommand("select name from MproGroups where guid=@gui", this.sqlcon))
                {
                    command.Parameters.AddWithValue("@gui", guid);
                    o = command.ExecuteScalar();
                }
            }
            if ((o == null) || (o == DBNull.Value) || ((string) o == ""))
            {
                return "";
            }
            this.groupNames[guid] = o;
            return (string) o;
        }

        /// <summary>
        /// True when the table of this data type holds a row with this guid, deleted or not.
        /// </summary>
        public bool Exists(MproDataType dataType, Guid guid)
        {
            bool flag = false;
            if (this.useMpro7Net)
            {
                flag = (bool) this.GetMpro7NetObject("Exists", "dataType", dataType.ToString(), "guid", guid.ToString());
            }
            else
            {
                string cmdText = "select count(guid) from " + this.GetTableName(dataType) + " where guid=@gui";
                using (SqlCommand command = new SqlCommand(cmdText, this.sqlcon))
                {
                    command.Parameters.AddWithValue("@gui", guid);
                    flag = ((int) command.ExecuteScalar()) > 0;
                }
            }
            return flag;
        }

        /// <summary>
        /// Puts a long-text field value into the box: DBNull gives an empty box, XML-wrapped
        /// (and compressed) text is unwrapped first, and text that starts as RTF is loaded as RTF,
        /// anything else as plain text.
        /// </summary>
        public void SetRtbTxt(RichTextBox rtb, object val)
        {
            string s = MproItem.GetLongText(val);
            if (s.StartsWith(@"{\rtf"))
            {
                rtb.Rtf = s;
            }
            else
            {
                rtb.Text = s;
            }
        }
    }
}
