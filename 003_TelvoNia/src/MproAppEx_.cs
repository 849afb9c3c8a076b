/*
 * Holds per-session application state and the events through which the data layer reaches the user
 * interface. Most setters store a value locally and forward it to the `TelvoNia` object in
 * `Database`, some only when it reports `UseMpro7Net`. The raising methods invoke their events
 * directly, so a handler must be attached to each event before its method is called. Two static
 * fields, `BuildNumber` and `Mpro7NetUtc`, are shared by every instance; the UTC offset drives
 * `ToLocalTime`. The Base64 helpers report failures through `ShowError` and return an empty or
 * null result instead of throwing.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;

namespace TelvoNia
{
	public class MproAppEx_
	{
        /// <summary>
        /// Raised by both `ShowError` overloads and by `ShowVersionError`; the args tell a handler
        /// whether it carries an exception or a message.
        /// </summary>
        public delegate void AppExError(MproAppEx_ app, MproAppExErrorEventArgs e);
        public event AppExError MproAppExError;

        public delegate void AppExBeginWait(MproAppEx_ app, EventArgs e);
        public event AppExBeginWait MproAppExBeginWait;

        public delegate void AppExEndWait(MproAppEx_ app, EventArgs e);
        public event AppExEndWait MproAppExEndWait;

        public delegate void AppExCloseDatabase(MproAppEx_ app, EventArgs e);
        public event AppExCloseDatabase MproAppExCloseDatabase;

        public delegate void AppExShowProgress(MproAppEx_ app, MproAppExShowProgressArgs e);
        public event AppExShowProgress MproAppExShowProgress;

        public delegate void AppExHideProgress(MproAppEx_ app);
        public event AppExHideProgress MproAppExHideProgress;

        /// <summary>
        /// Raised by `Mpro7NetMessage`, with caption, text and a shutdown flag.
        /// </summary>
        public delegate void AppExMpro7NetMessage(MproAppEx_ app, MproAppExMessageEventArgs e);
        public event AppExMpro7NetMessage MproAppExMpro7NetMessage;

        public delegate void AppExMpro7NetSyncNotification(MproAppEx_ app, MproAppExSyncNotificationEventArgs e);
        public event AppExMpro7NetSyncNotification MproAppExMpro7NetSyncNotification;

        private System.Collections.ArrayList holidays = new System.Collections.ArrayList();
        public ArrayList Holidays
        {
            get { return holidays; }
            // The getter returns this same list reference. Assigning a new list also pushes it to
            // `database`, so `Database` must be set before assigning.
            set { holidays = value; database.SetHolidays(value); }
        }

        private bool analysisExists = false;
        public bool AnalysisExists
        {
            get { return analysisExists; }
            set { analysisExists = value; }
        }
        private bool analysisV3Exists = false;
        public bool AnalysisV3Exists
        {
            get { return analysisV3Exists; }
            set { analysisV3Exists = value; }
        }

        private bool analysisV4Exists = false;
        public bool AnalysisV4Exists
        {
            get { return analysisV4Exists; }
            set { analysisV4Exists = value; }
        }

        /// <summary>
        /// Static, so the value is shared by every instance rather than held per session.
        /// </summary>
        private static int buildNumber = 0;
        public static int BuildNumber
        {
            get { return buildNumber; }
            set { buildNumber = value; }
        }

        /// <summary>
        /// Offset in minutes added by `ToLocalTime`. Zero means no offset is known, and the
        /// framework conversion is used instead.
        /// </summary>
        private static int mpro7NetUtc = 0;
        public static int Mpro7NetUtc
        {
            get { return mpro7NetUtc; }
            set { mpro7NetUtc = value; }
        }


        /// <summary>
        /// `MproAudit` reads this as the creator of an audit when no user is passed, and it is used
        /// there for permissions.
        /// </summary>
        private Guid loginUser = Guid.Empty;
        public Guid LoginUser
        {
            get { return loginUser; }
            set { loginUser = value; database.SetLoginUser(value); }
        }


        private bool enableAudit = true;
        public bool EnableAudit
        {
            get { return enableAudit; }
            set { enableAudit = value; }
        }

        private bool enableRollup = true;
        public bool EnableRollup
        {
            get { return enableRollup; }
            set { enableRollup = value; }
        }


        private bool hideDone = true;
        public bool HideDone
        {
            get { return hideDone; }
            set { hideDone = value; database.SetHideDone(value); }
        }

        private bool needListRollup = false;
        public bool NeedListRollup
        {
            get { return needListRollup; }
            set { needListRollup = value; }
        }

        private Guid activeGroup = Guid.Empty;
        public Guid ActiveGroup
        {
            get { return activeGroup; }
            set { activeGroup = value; database.SetActiveGroup(value); }
        }

        private Guid activeUsersGroup = Guid.Empty;
        public Guid ActiveUsersGroup
        {
            get { return activeUsersGroup; }
            set { activeUsersGroup = value; database.SetActiveUsersGroup(value); }
        }

        private Guid activeUser = Guid.Empty;
        public Guid ActiveUser
        {
            get { return activeUser; }
            set { activeUser = value; database.SetActiveUser(value); }
        }

        private Guid leadPerson = Guid.Empty;
        public Guid LeadPerson
        {
            get { return leadPerson; }
            // Unlike `ActiveGroup` or `ActiveUser`, this is forwarded to the database only when
            // `UseMpro7Net` is true; otherwise it is kept locally.
            set { leadPerson = value; if (database.UseMpro7Net) database.SetLeadPerson(value); }
        }

        private Guid activeSync = Guid.Empty;
        /// <summary>
        /// `MproAudit` stamps every audit it creates with this value, so it filters audits by sync
        /// partner. It is never forwarded to the database.
        /// </summary>
        public Guid ActiveSync
        {
            get { return activeSync; }
            set { activeSync = value; }
        }

        private bool enableDatabaseEvents = true;
        public bool EnableDatabaseEvents
        {
            get { return enableDatabaseEvents; }
            set { enableDatabaseEvents = value; }
        }

        public bool EnablePermanentIndexes
        {
            // Reads always return false, and assignments are ignored.
            get{ return false; }
            set{ }
        }

        private MproUserAccessType loginAccessType = MproUserAccessType.User;
        public MproUserAccessType LoginAccessType
        {
            get { return loginAccessType; }
            set { loginAccessType = value; if (database.UseMpro7Net) database.SetLoginAccessType(value); }
        }

        private ArrayList loginDirectReports = null;
        public ArrayList LoginDirectReports
        {
            get { return loginDirectReports; }
            set { loginDirectReports = value; if(database.UseMpro7Net) database.SetLoginDirectReports(value); }
        }

        private ArrayList loginBusinessGroups = null;
        public ArrayList LoginBusinessGroups
        {
            get { return loginBusinessGroups; }
            set { loginBusinessGroups = value; if (database.UseMpro7Net) database.SetLoginBusinessGroups(value); }
        }

        private ArrayList bridgeGoals = new ArrayList();
        public ArrayList BridgeGoals
        {
            get
            {
                // With `UseMpro7Net`, each read replaces the cached list with the database's list.
                // Otherwise the local list is returned unchanged.
                if (database.UseMpro7Net) bridgeGoals = database.GetBridgeGoalsEx();
                return bridgeGoals; 
            }
        }

        public void ClearBridgeGoals()
        {
            // Clears whichever list was last cached, which may be the one the database returned
            // earlier, before asking the database to clear its own copy.
            bridgeGoals.Clear();
            if (database.UseMpro7Net) database.ClearBridgeGoalsEx();
        }

        /// <summary>
        /// Null until assigned. Every setter above that forwards a value dereferences it, so this
        /// must be set first.
        /// </summary>
        private TelvoNia database = null;
        public TelvoNia Database
        {
            get { return database; }
            set { database = value; }
        }



        public class MproAppExErrorEventArgs : EventArgs
        {
            private string error = "";
            private Exception ex = null;
            private bool isException = false;
            /// <summary>
            /// Defaults to true, so the string-only and exception constructors both report a
            /// restart.
            /// </summary>
            private bool isRestart = true;
            private bool isDbVersion = false;

            public MproAppExErrorEventArgs(string err)
            {
                isException = false;
                error = err;
            }

            public MproAppExErrorEventArgs(string err, bool ir)
            {
                isException = false;
                error = err;
                isRestart = ir;
            }

            public MproAppExErrorEventArgs(string err, bool ir, bool isdb)
            {
                isException = false;
                error = err;
                isRestart = ir;
                isDbVersion = isdb;
            }

            /// <summary>
            /// Leaves `Error` as an empty string; handlers must read `Ex` when `IsException` is
            /// true.
            /// </summary>
            public MproAppExErrorEventArgs(Exception e)
            {
                isException = true;
                ex = e;
            }

            public bool IsDbVersion { get { return isDbVersion; } }

            public bool IsException { get { return isException; } }

            public string Error { get { return error; } }

            public Exception Ex { get { return ex; } }

            public bool IsRestart { get { return isRestart; } }
        }


        public class MproAppExShowProgressArgs : EventArgs
        {
            private string msg1 = "";
            private string msg2 = "";

            public MproAppExShowProgressArgs(string m1, string m2)
            {
                msg1 = m1;
                msg2 = m2;
            }

            public string Message1 { get { return msg1; } }

            public string Message2 { get { return msg2; } }
        }



        public class MproAppExMessageEventArgs : EventArgs
        {
            private string message = "";
            private string caption = "";
            private bool isShutdown = false;

            /// <summary>
            /// Argument order is caption, then message, then the shutdown flag, which is not the
            /// order the fields are assigned in.
            /// </summary>
            public MproAppExMessageEventArgs(string c, string m, bool sd)
            {
                isShutdown = sd;
                message = m;
                caption = c;
            }

            public bool IsShutDown { get { return isShutdown; } }

            public string Message { get { return message; } }

            public string Caption { get { return caption; } }
        }



        public class MproAppExSyncNotificationEventArgs : EventArgs
        {
            private bool configSynced = false;

            /// <summary>
            /// `cs` states whether the configuration was part of the sync being reported.
            /// </summary>
            public MproAppExSyncNotificationEventArgs(bool cs)
            {
                configSynced = cs;
            }

            public bool ConfigSynced { get { return configSynced; } }
        }



        public void Mpro7NetMessage(string c, string m, bool sd)
        {
            MproAppExMpro7NetMessage(this, new MproAppExMessageEventArgs(c, m, sd));
        }

        public void Mpro7NetSyncNotifcation(bool configSync)
        {
            MproAppExMpro7NetSyncNotification(this, new MproAppExSyncNotificationEventArgs(configSync));
        }


        /// <summary>
        /// Converts a time using the `Mpro7NetUtc` minute offset when one is set. If the shifted
        /// time and the current time fall on different sides of daylight saving, it corrects by one
        /// hour.
        /// </summary>
        public static DateTime ToLocalTime(DateTime dt)
        {
            // Mpro7.Net internal algorithm assumes everything in local time
            // Mpro7.Net only gives us the UTC to bridge the gap for 
            // global teams to understand
            if (mpro7NetUtc != 0)
            {
                // For example, with `Mpro7NetUtc` at -300, 12:00 becomes 07:00 here.
                DateTime dtResult = dt.AddMinutes(mpro7NetUtc);
                bool timeDaylightSaving = dtResult.IsDaylightSavingTime();
                // `IsDaylightSavingTime` uses this machine's time zone rules, so the correction
                // depends on where the code runs.
                if ((System.DateTime.Now.IsDaylightSavingTime() == timeDaylightSaving) == false)
                {
                    // Adjusted time and local time differ in Daylight Saving
                    // we need to do a daylight saving adjustment
                    if (mpro7NetUtc < 0)
                    {
                        // With a negative offset, a result in daylight saving gains an hour.
                        // Continuing the example, if 07:00 is in daylight saving and now is not,
                        // the result is 08:00.
                        dtResult = dtResult.AddHours(timeDaylightSaving ? 1 : -1);
                    }
                    else
                    {
                        // With a positive offset the direction reverses: a result in daylight
                        // saving loses an hour.
                        dtResult = dtResult.AddHours(timeDaylightSaving ? -1 : 1);
                    }
                }
                return dtResult;
            }
            else return dt.ToLocalTime();
        }

        /// <summary>
        /// Applies only the framework conversion. `Mpro7NetUtc` plays no part here, so this is not
        /// the inverse of `ToLocalTime` when an offset is set.
        /// </summary>
        public static DateTime ToUniversalTime(DateTime dt)
        {
            return dt.ToUniversalTime();
        }

        /// <summary>
        /// Matches by suffix, so "logo.png" finds a resource named "TelvoNia.Images.logo.png". The
        /// first name in enumeration order wins, and null means no name matched.
        /// </summary>
        public System.IO.Stream GetResourceStream(string resource)
        {
            Assembly a = Assembly.GetExecutingAssembly();
            foreach(string s in a.GetManifestResourceNames())
            {
                if(s.EndsWith(resource)) return a.GetManifestResourceStream(s);
            }
            return null;
        }


        /// <summary>
        /// A null array throws inside the try block, is reported through `ShowError`, and yields
        /// "".
        /// </summary>
        public string base64Encode(byte[] data)
        {
          try
          {
            string base64;
            base64 = System.Convert.ToBase64String(data);
            return base64;
          }
          catch (Exception ex)
          {
            ShowError(ex);
            return "";
          }
        }
                                                                              
        /// <summary>
        /// Encodes the UTF-8 bytes of the text. For example, "Hi" gives bytes 0x48 0x69 and the
        /// result "SGk=".
        /// </summary>
        public string base64Encode(string data)
        {
          try
          {
            byte[] _data = new byte[data.Length];
            // Replaces the array allocated on the line above with the encoder's own result.
            _data = System.Text.Encoding.UTF8.GetBytes(data);
                                                                              
            string base64;
            base64 = System.Convert.ToBase64String(_data);
            return base64;
          }
          catch (Exception ex)
          {
            ShowError(ex);
            return "";
          }
        }
                                                                              
                                                                              
        /// <summary>
        /// Reverses the string overload of `base64Encode`. Invalid Base64 throws a
        /// `FormatException`, which is reported through `ShowError` and yields "". An empty input
        /// also yields "", so callers cannot tell the two apart from the result.
        /// </summary>
        public string base64Decode(String data)
        {
          try
          {
            System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();
            System.Text.Decoder utf8Decode = encoder.GetDecoder();
            byte[] _data = System.Convert.FromBase64String(data);
            // Sizes the character buffer exactly from the decoded bytes, so a multi-byte UTF-8
            // sequence takes one char, not one per byte.
            int charCount = utf8Decode.GetCharCount(_data, 0, _data.Length);
            char[] pother = new Char[charCount];
            utf8Decode.GetChars(_data, 0, _data.Length, pother, 0);
            string result = new String(pother);
            return result;
          }
          catch (Exception ex)
          {
            ShowError(ex);
            return "";
          }
        }

        /// <summary>
        /// Returns the raw bytes, or null on failure. A valid empty input returns an empty array,
        /// so failure stays distinguishable here.
        /// </summary>
        public byte[] base64DecodeEx(String data)
        {
            try
            {
                byte[] result = System.Convert.FromBase64String(data);
                return result;
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return null;
            }
        }

        public void ShowError(Exception ex)
        {
            MproAppExError(this, new MproAppExErrorEventArgs(ex));
        }

        /// <summary>
        /// The message arrives with `IsRestart` true and `IsDbVersion` false.
        /// </summary>
        public void ShowError(string err)
        {
            MproAppExError(this, new MproAppExErrorEventArgs(err));
        }

        /// <summary>
        /// `who` is a comma-separated list of GUID strings, and blank entries are skipped. Every
        /// initials value is followed by a comma, so two members give "AB,CD,". A malformed GUID
        /// makes `new Guid` throw, and nothing here catches it.
        /// </summary>
        public string GetWhoInitials(string who)
        {
            string result = "";
            string[] team = who.Split(',');
            for (int i = 0; i < team.Length; ++i)
            {
                string member = team[i].Trim();
                if (member == "") continue;
                result += database.GetResourceInitialsFromGuid(new Guid(member)) + ",";
            }
            return result;
        }

        public string GetWhoInitialsEx(string who)
        {
            // Hands the whole list to the database rather than resolving each member here.
            string result = database.GetWhoInitials(who);
            return result;
        }

        public bool InTeam(Guid user, string who)
        {
            // This is an ordinal, case-sensitive substring test against the lowercase hyphenated
            // form of the GUID. A `who` string holding uppercase GUIDs will not match.
            return who.Contains(user.ToString());
        }

        public void BeginWait()
        {
            MproAppExBeginWait(this, new System.EventArgs());
        }

        public void EndWait()
        {
            MproAppExEndWait(this, new System.EventArgs());
        }

        public void CloseDatabase()
        {
            MproAppExCloseDatabase(this, new System.EventArgs());
        }

        /// <summary>
        /// Raises the progress-hide event with no args object.
        /// </summary>
        internal void HideGlobalProgress()
        {
            MproAppExHideProgress(this);
        }

        internal void ShowGlobalProgress(string p, string p_2)
        {
            MproAppExShowProgress(this, new MproAppExShowProgressArgs(p, p_2));
        }

        internal void ShowVersionError()
        {
            // Passes `isRestart` false and `isDbVersion` true, so handlers can tell a database
            // version mismatch from other errors.
            MproAppExError(this, new MproAppExErrorEventArgs("This version of ManagePro is not compatible with the database you are trying to open\nPlease contact your System Administrator for assistance", false, true));
        }
    }
}
