/*
 * Exposes a goal's stored fields as typed properties that read from and write to dr by column
 * name. Getters substitute defaults (0, false, an empty string, Guid.Empty, 1 Jan 1899, or values
 * built from the logged-in user) when dr is null or, for most fields, when the value is DBNull.
 * Every setter does nothing when dr is null; otherwise it stores the value and records it through
 * AddChanged with a data type and, for some fields, a roll type. Value fields such as Actual and
 * HoursActual switch their Manual flag on when written outside a rollup. Clearing a Manual flag
 * reloads the value from MproAppEx.Database, with inRollup raised so the reload does not set the
 * flag again. Dates are kept in universal time and shown in local time; the Start, Due and
 * Duration setters keep start no later than due, recompute duration over working time, and the Due
 * and Duration setters also refresh allocated hours from the XML in XData.
 */
using System;
using System.Data.SqlClient;
using System.Xml;
using System.Data.SqlTypes;

namespace TelvoNia
{
    public partial class MproGoal : MproItem
    {
        /// <summary>
        /// Decimal forecast for the goal. It reads 0 both when dr is null and when the stored value
        /// is DBNull, so a caller cannot tell an unset forecast from a zero one.
        /// </summary>
        public decimal Forecast
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["forecast"] == DBNull.Value)
                    return 0;
                else
                    return (decimal)dr["forecast"];
            }

            set
            {
                if (dr != null)
                {
                    dr["forecast"] = value;
                    // The change is recorded with roll type Number, like Actual and HoursRequired;
                    // Target and Results pass no roll type.
                    AddChanged(FieldInfo.FieldDataType.Decimal, "forecast", FieldInfo.FieldRollType.Number);
                    // A write made outside a rollup while rollup is enabled switches
                    // ForecastManual on. The Manual setters make their reloads with inRollup
                    // raised, so a value pulled from a rollup does not mark itself manual.
                    if (!inRollup && MproAppEx.EnableRollup)
                    {
                        if (!ForecastManual)
                        {
                            ForecastManual = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True once Actual has been written outside a rollup with rollup enabled. Reads false when
        /// dr is null or the value is DBNull; Convert.ToBoolean accepts any stored type it can
        /// convert.
        /// </summary>
        public bool ActualManual
        {
            get
            {
                if (dr == null)
                    return false;
                if (dr["actualmanual"] == DBNull.Value)
                    return false;
                else
                    return Convert.ToBoolean(dr["actualmanual"]);
            }

            set
            {
                if (dr != null)
                {
                    // Clearing the flag on a goal with at least one sub-goal (Subs > 0), while
                    // rollup is enabled, replaces Actual with the Number rollup that
                    // GetRollupValue returns for this Id. Setting the flag, or clearing it on a
                    // goal without sub-goals, leaves Actual as it is.
                    if (!value && Subs > 0 && MproAppEx.EnableRollup)
                    {
                        // inRollup is raised around the write so the Actual setter skips its own
                        // Manual logic; the flag itself is written afterwards, so the final stored
                        // value is the one passed in.
                        inRollup = true;
                        Actual = (decimal)MproAppEx.Database.GetRollupValue(Id, new FieldInfo(FieldInfo.FieldDataType.Decimal, "actual", FieldInfo.FieldRollType.Number));
                        inRollup = false;
                    }
                    dr["actualmanual"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "actualmanual");
                }
            }
        }

        /// <summary>
        /// Decimal actual value, 0 when dr is null or the value is DBNull; its setter follows the
        /// same Manual-flag rule as Forecast.
        /// </summary>
        public decimal Actual
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["actual"] == DBNull.Value)
                    return 0;
                else
                    return (decimal)dr["actual"];
            }

            set
            {
                if (dr != null)
                {
                    dr["actual"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "actual", FieldInfo.FieldRollType.Number);
                    if (!inRollup && MproAppEx.EnableRollup)
                    {
                        // The flag is checked before it is set, so the ActualManual setter and its
                        // change record run only on the first direct edit; later edits find it
                        // already true.
                        if (!ActualManual)
                        {
                            ActualManual = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writing Target records no roll type and touches no Manual flag; instead it calls
        /// RecalcScore(false) once the new value is already in dr.
        /// </summary>
        public decimal Target
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["target"] == DBNull.Value)
                    return 0;
                else
                    return (decimal)dr["target"];
            }

            set
            {
                if (dr != null)
                {
                    dr["target"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "target");
                    // RecalcScore runs after the value and its change record are stored, so any
                    // read of Target inside it sees the new number.
                    RecalcScore(false);
                }
            }
        }

        /// <summary>
        /// Same pattern as Target: stored, recorded without a roll type, then RecalcScore(false) is
        /// called.
        /// </summary>
        public decimal Results
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["results"] == DBNull.Value)
                    return 0;
                else
                    return (decimal)dr["results"];
            }

            set
            {
                if (dr != null)
                {
                    dr["results"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "results");
                    RecalcScore(false);
                }
            }
        }

        /// <summary>
        /// True once HoursActual has been written outside a rollup; reads false when dr is null or
        /// the value is DBNull.
        /// </summary>
        public bool HoursActualManual
        {
            get
            {
                if (dr == null)
                    return false;
                if (dr["hoursactualmanual"] == DBNull.Value)
                    return false;
                else
                    return Convert.ToBoolean(dr["hoursactualmanual"]);
            }

            set
            {
                if (dr != null)
                {
                    // When manual is turned off on a parent, the cumulative rollup from the
                    // sub-goals is used. When it is turned off in any other case, HoursActual is
                    // reloaded from the goal's booked hours. Turning it on keeps the value. Either
                    // way inRollup keeps the flag from being set by that write.
                    if (!value && Subs > 0 && MproAppEx.EnableRollup)
                    {
                        inRollup = true;
                        // This reload asks for roll type Cumulative, the same type HoursActual
                        // records in its own change entry, while the other Manual setters reload
                        // with Number.
                        HoursActual = (decimal)MproAppEx.Database.GetRollupValue(Id, new FieldInfo(FieldInfo.FieldDataType.Decimal, "hoursactual", FieldInfo.FieldRollType.Cumulative));
                        inRollup = false;
                    }
                    else if (!value)
                    {
                        inRollup = true;
                        // This branch also covers a goal with sub-goals when rollup is disabled;
                        // the decimal from GetGoalHours, called with null as its second argument,
                        // becomes HoursActual.
                        HoursActual = MproAppEx.Database.GetGoalHours(Id, null);
                        inRollup = false;
                    }
                    dr["hoursactualmanual"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "hoursactualmanual");
                }
            }
        }

        /// <summary>
        /// Follows the ActualManual pattern for HoursRequired: clearing it on a goal with sub-goals
        /// while rollup is enabled reloads HoursRequired from the Number rollup; otherwise only the
        /// flag changes.
        /// </summary>
        public bool HoursRequiredManual
        {
            get
            {
                if (dr == null)
                    return false;
                if (dr["hoursrequiredmanual"] == DBNull.Value)
                    return false;
                else
                    return Convert.ToBoolean(dr["hoursrequiredmanual"]);
            }

            set
            {
                if (dr != null)
                {
                    // Unlike HoursActualManual, there is no fallback reload here: on a goal
                    // without sub-goals the current HoursRequired is kept.
                    if (!value && Subs > 0 && MproAppEx.EnableRollup)
                    {
                        inRollup = true;
                        HoursRequired = (decimal)MproAppEx.Database.GetRollupValue(Id, new FieldInfo(FieldInfo.FieldDataType.Decimal, "hoursrequired", FieldInfo.FieldRollType.Number));
                        inRollup = false;
                    }
                    dr["hoursrequiredmanual"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "hoursrequiredmanual");
                }
            }
        }

        /// <summary>
        /// Decimal hours required, 0 when unset. A direct write outside a rollup switches
        /// HoursRequiredManual on, in the same way Forecast does for its flag.
        /// </summary>
        public decimal HoursRequired
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["hoursrequired"] == DBNull.Value)
                    return 0;
                else
                    return (decimal)dr["hoursrequired"];
            }

            set
            {
                if (dr != null)
                {
                    dr["hoursrequired"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "hoursrequired", FieldInfo.FieldRollType.Number);
                    if (!inRollup && MproAppEx.EnableRollup)
                    {
                        if (!HoursRequiredManual)
                        {
                            HoursRequiredManual = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Decimal hours actually spent, 0 when unset. A direct write outside a rollup switches
        /// HoursActualManual on.
        /// </summary>
        public decimal HoursActual
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["hoursactual"] == DBNull.Value)
                    return 0;
                else
                    return (decimal)dr["hoursactual"];
            }

            set
            {
                if (dr != null)
                {
                    dr["hoursactual"] = value;
                    // This is the only change record in this class that uses roll type Cumulative.
                    AddChanged(FieldInfo.FieldDataType.Decimal, "hoursactual", FieldInfo.FieldRollType.Cumulative);
                    if (!inRollup && MproAppEx.EnableRollup)
                    {
                        if (!HoursActualManual)
                        {
                            HoursActualManual = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stored as given, with no range check; UpdateAllocatedHours neither reads nor writes it.
        /// </summary>
        public decimal PercentResourced
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["percentresourced"] == DBNull.Value)
                    return 0;
                else
                    return (decimal)dr["percentresourced"];
            }

            set
            {
                if (dr != null)
                {
                    dr["percentresourced"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "percentresourced");
                }
            }
        }

        public Guid Priority
        {
            get
            {
                if (dr == null)
                {
                    // GetDefaultChoice(31) supplies the value only when dr is null. A stored
                    // DBNull yields Guid.Empty instead, so a goal without dr and a goal with an
                    // empty priority read differently.
                    return MproAppEx.Database.GetDefaultChoice(31);
                }
                if (dr["priority"] == DBNull.Value)
                    return Guid.Empty;
                else
                    return (Guid)dr["priority"];
            }

            set
            {
                if (dr != null)
                {
                    dr["priority"] = value;
                    AddChanged(FieldInfo.FieldDataType.GUID, "priority");
                }
            }
        }

        /// <summary>
        /// The string properties from here on return an empty string when dr is null and otherwise
        /// cast the stored value directly to string.
        /// </summary>
        public string Title
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["title"];
            }

            set
            {
                if (dr != null)
                {
                    dr["title"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "title");
                }
            }
        }

        /// <summary>
        /// Stored and recorded as plain text; nothing in this class derives it from other fields or
        /// reorders goals when it changes.
        /// </summary>
        public string GoalIndex
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["goalindex"];
            }

            set
            {
                if (dr != null)
                {
                    dr["goalindex"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "goalindex");
                }
            }
        }

        public string Requirements
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["requirements"];
            }

            set
            {
                if (dr != null)
                {
                    dr["requirements"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "requirements");
                }
            }
        }

        public string Issues
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["issues"];
            }

            set
            {
                if (dr != null)
                {
                    dr["issues"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "issues");
                }
            }
        }

        public string SummaryComment
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["summarycomment"];
            }

            set
            {
                if (dr != null)
                {
                    dr["summarycomment"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "summarycomment");
                }
            }
        }

        public string UserLongText2
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["userlongtext2"];
            }

            set
            {
                if (dr != null)
                {
                    dr["userlongtext2"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "userlongtext2");
                }
            }
        }

        public string MultiPick1
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["multipick1"];
            }

            set
            {
                if (dr != null)
                {
                    dr["multipick1"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "multipick1");
                }
            }
        }

        public string CommonText1
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["commontext1"];
            }

            set
            {
                if (dr != null)
                {
                    dr["commontext1"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "commontext1");
                }
            }
        }

        /// <summary>
        /// Text field whose change is recorded with roll type RollDown.
        /// </summary>
        public string RollDownText1
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["rolldowntext1"];
            }

            set
            {
                if (dr != null)
                {
                    dr["rolldowntext1"] = value;
                    // This is the only string field here that passes a roll type to AddChanged.
                    AddChanged(FieldInfo.FieldDataType.String, "rolldowntext1",FieldInfo.FieldRollType.RollDown);
                }
            }
        }

        public string UserText1
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["usertext1"];
            }

            set
            {
                if (dr != null)
                {
                    dr["usertext1"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "usertext1");
                }
            }
        }

        public string UserText2
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["usertext2"];
            }

            set
            {
                if (dr != null)
                {
                    dr["usertext2"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "usertext2");
                }
            }
        }

        public string Editors
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["editors"];
            }

            set
            {
                if (dr != null)
                {
                    dr["editors"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "editors");
                }
            }
        }

        public string MeasurementBasis
        {
            get
            {
                if (dr == null)
                    return "";
                else
                    return (string)dr["measurementbasis"];
            }

            set
            {
                if (dr != null)
                {
                    dr["measurementbasis"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "measurementbasis");
                }
            }
        }

        /// <summary>
        /// Text of the goal's assignees. UpdateAllocatedHours reads it to decide which allocation
        /// nodes count.
        /// </summary>
        public string Who
        {
            get
            {
                if (dr == null)
                {
                    // With dr null the default is the logged-in user's id followed by a comma.
                    // Visibility, DoneVisibility and LeadWho build the same default, which has the
                    // form of a comma-terminated list.
                    return MproAppEx.LoginUser.ToString() + ",";
                }
                else
                    return (string)dr["who"];
            }

            set
            {
                if (dr != null)
                {
                    dr["who"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "who");
                }
            }
        }

        public string Visibility
        {
            get
            {
                if (dr == null)
                {
                    return MproAppEx.LoginUser.ToString() + ",";
                }
                else
                    return (string)dr["visibility"];
            }

            set
            {
                if (dr != null)
                {
                    dr["visibility"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "visibility");
                }
            }
        }

        public string DoneVisibility
        {
            get
            {
                if (dr == null)
                {
                    return MproAppEx.LoginUser.ToString() + ",";
                }
                else
                    return (string)dr["donevisibility"];
            }

            set
            {
                if (dr != null)
                {
                    dr["donevisibility"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "donevisibility");
                }
            }
        }

        /// <summary>
        /// Unlike Who and the visibility fields, Predecessors defaults to an empty string rather
        /// than to the logged-in user.
        /// </summary>
        public string Predecessors
        {
            get
            {
                if (dr == null)
                {
                    return "";
                }
                else
                    return (string)dr["predecessors"];
            }

            set
            {
                if (dr != null)
                {
                    dr["predecessors"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "predecessors");
                }
            }
        }

        public string LeadWho
        {
            get
            {
                if (dr == null)
                {
                    return MproAppEx.LoginUser.ToString() + ",";
                }
                else
                    return (string)dr["leadwho"];
            }

            set
            {
                if (dr != null)
                {
                    dr["leadwho"] = value;
                    AddChanged(FieldInfo.FieldDataType.String, "leadwho");
                }
            }
        }

        public Guid Creator
        {
            get
            {
                if (dr == null)
                {
                    // With dr null the logged-in user is returned. Otherwise the stored Guid is
                    // returned, and the Start, Due and Duration setters compare it with LoginUser
                    // to decide whether to set StartByAuthor or DueByAuthor.
                    return MproAppEx.LoginUser;
                }
                else
                    return (Guid)dr["creator"];
            }

            set
            {
                if (dr != null)
                {
                    dr["creator"] = value;
                    AddChanged(FieldInfo.FieldDataType.GUID, "creator");
                }
            }
        }

        public DateTime Start
        {
            get
            {
                // An unset start reads as 1 Jan 1899. The setters treat any date with a year of
                // 1901 or earlier as having no date, so this value never triggers start/due
                // reconciliation.
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["start"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["start"]);
            }

            set
            {
                if (dr != null)
                {
                    // The stored value is universal time; the getter converts it back with
                    // MproAppEx_.ToLocalTime, so callers read and write Start in local time.
                    dr["start"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "start", FieldInfo.FieldRollType.StartDate);
                    // StartByAuthor is set only when the logged-in user is the creator; edits by
                    // anyone else leave it as it was.
                    if (MproAppEx.LoginUser == Creator)
                    {
                        StartByAuthor = true;
                    }
                    if (!inRollup && MproAppEx.EnableRollup)
                    {
                        if (!StartManual)
                        {
                            StartManual = true;
                        }
                    }
                    // Reconciliation runs only when a real due date exists; DBNull, or a year of
                    // 1901 or earlier such as the 1899 default, skips it and leaves duration
                    // untouched.
                    if (dr["due"] != DBNull.Value)
                    {
                        if (((DateTime)dr["due"]).Year > 1901)
                        {
                            // If the new start is after due, due is pulled to the start and
                            // duration becomes 0. For example, moving start to 12 May while due is
                            // 10 May leaves both on 12 May with a zero duration.
                            if (Due < Start)
                            {
                                dr["due"] = dr["start"];
                                AddChanged(FieldInfo.FieldDataType.Date, "due", FieldInfo.FieldRollType.DueDate);
                                dr["duration"] = 0;
                                AddChanged(FieldInfo.FieldDataType.Long, "duration");
                            }
                            else
                            {
                                // Otherwise duration is recomputed by GetWorkingDuration from the
                                // stored start and due values and MproAppEx.Holidays, and then
                                // recorded as a Long change.
                                dr["duration"] = GetWorkingDuration((DateTime)dr["start"], (DateTime)dr["due"], MproAppEx.Holidays);
                                AddChanged(FieldInfo.FieldDataType.Long, "duration");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set-only counterpart of Start for callers that already hold a universal time. The value
        /// is stored without conversion, and then the same author, Manual-flag and due/duration
        /// steps run as in Start.
        /// </summary>
        public DateTime UtcStart
        {
            set
            {
                if (dr != null)
                {
                    dr["start"] = value;
                    AddChanged(FieldInfo.FieldDataType.Date, "start", FieldInfo.FieldRollType.StartDate);
                    if (MproAppEx.LoginUser == Creator)
                    {
                        StartByAuthor = true;
                    }
                    if (!inRollup && MproAppEx.EnableRollup)
                    {
                        if (!StartManual)
                        {
                            StartManual = true;
                        }
                    }
                    if (dr["due"] != DBNull.Value)
                    {
                        if (((DateTime)dr["due"]).Year > 1901)
                        {
                            if (Due < Start)
                            {
                                dr["due"] = dr["start"];
                                AddChanged(FieldInfo.FieldDataType.Date, "due", FieldInfo.FieldRollType.DueDate);
                                dr["duration"] = 0;
                                AddChanged(FieldInfo.FieldDataType.Long, "duration");
                            }
                            else
                            {
                                dr["duration"] = GetWorkingDuration((DateTime)dr["start"], (DateTime)dr["due"], MproAppEx.Holidays);
                                AddChanged(FieldInfo.FieldDataType.Long, "duration");
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// An unset due reads as 1 Jan 1899, converted from universal to local time like Start.
        /// </summary>
        public DateTime Due
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["due"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["due"]);
            }

            set
            {
                if (dr != null)
                {
                    // The stored value is universal time; the steps below then check author,
                    // originaldue, the Manual flag and the start/due order, in that sequence.
                    dr["due"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "due", FieldInfo.FieldRollType.DueDate);
                    if (MproAppEx.LoginUser == Creator)
                    {
                        DueByAuthor = true;
                    }
                    // originaldue is filled only while it still holds a date before 1901. The
                    // first real due date written is copied there, and later moves of due leave it
                    // in place.
                    if (((DateTime)dr["originaldue"]).Year < 1901)
                    {
                        dr["originaldue"] = dr["due"];
                        AddChanged(FieldInfo.FieldDataType.Date, "originaldue");
                    }
                    // As with the other value fields, a direct write outside a rollup switches
                    // DueManual on.
                    if (!inRollup && MproAppEx.EnableRollup)
                    {
                        if (!DueManual)
                        {
                            DueManual = true;
                        }
                    }
                    // This mirrors the Start setter in the other direction. If the existing start
                    // is after the new due, start is moved to due and duration set to 0; for
                    // example, a start on 12 May with due set to 10 May leaves both on 10 May.
                    if (dr["start"] != DBNull.Value)
                    {
                        if (((DateTime)dr["start"]).Year > 1901)
                        {
                            if (Start > Due)
                            {
                                dr["start"] = dr["due"];
                                AddChanged(FieldInfo.FieldDataType.Date, "start", FieldInfo.FieldRollType.StartDate);
                                dr["duration"] = 0;
                                AddChanged(FieldInfo.FieldDataType.Long, "duration");
                            }
                            else
                            {
                                dr["duration"] = GetWorkingDuration((DateTime)dr["start"], (DateTime)dr["due"], MproAppEx.Holidays);
                                AddChanged(FieldInfo.FieldDataType.Long, "duration");
                            }
                            // Allocated hours are refreshed only after duration has been written,
                            // because UpdateAllocatedHours derives them from Duration. The refresh
                            // happens in both branches, but not when start is unset.
                            UpdateAllocatedHours();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set-only counterpart of Due for universal-time input. The value is stored as given, and
        /// then originaldue, DueManual, the start/due order and allocated hours are handled as in
        /// Due.
        /// </summary>
        public DateTime UtcDue
        {

            set
            {
                if (dr != null)
                {
                    dr["due"] = value;
                    AddChanged(FieldInfo.FieldDataType.Date, "due", FieldInfo.FieldRollType.DueDate);
                    if (MproAppEx.LoginUser == Creator)
                    {
                        DueByAuthor = true;
                    }
                    if (((DateTime)dr["originaldue"]).Year < 1901)
                    {
                        dr["originaldue"] = dr["due"];
                        AddChanged(FieldInfo.FieldDataType.Date, "originaldue");
                    }
                    if (!inRollup && MproAppEx.EnableRollup)
                    {
                        if (!DueManual)
                        {
                            DueManual = true;
                        }
                    }
                    if (dr["start"] != DBNull.Value)
                    {
                        if (((DateTime)dr["start"]).Year > 1901)
                        {
                            if (Start > Due)
                            {
                                dr["start"] = dr["due"];
                                AddChanged(FieldInfo.FieldDataType.Date, "start", FieldInfo.FieldRollType.StartDate);
                                dr["duration"] = 0;
                                AddChanged(FieldInfo.FieldDataType.Long, "duration");
                            }
                            else
                            {
                                dr["duration"] = GetWorkingDuration((DateTime)dr["start"], (DateTime)dr["due"], MproAppEx.Holidays);
                                AddChanged(FieldInfo.FieldDataType.Long, "duration");
                            }
                            UpdateAllocatedHours();
                        }
                    }
                }
            }
        }

        public TimeSpan Duration
        {
            get
            {
                // The stored value is a tick count, turned into a TimeSpan; with dr null the span
                // is zero.
                if (dr == null)
                    return new TimeSpan(0);
                else
                    return new TimeSpan((long)dr["duration"]);
            }

            set
            {
                if (dr != null)
                {
                    // When a start exists, due is derived from it: GetWorkingDue receives the
                    // stored start, the new span and the holidays, and its result is converted to
                    // universal time before storing. Without a start, only the duration is stored.
                    if (dr["start"] != DBNull.Value)
                    {
                        dr["due"] = MproAppEx_.ToUniversalTime(GetWorkingDue((DateTime)dr["start"], value, MproAppEx.Holidays));
                        AddChanged(FieldInfo.FieldDataType.Date, "due", FieldInfo.FieldRollType.DueDate);
                        if (MproAppEx.LoginUser == Creator)
                        {
                            // DueByAuthor follows the same creator test as the Due setter, but
                            // this path changes neither DueManual nor originaldue, and it does not
                            // compare start with due.
                            DueByAuthor = true;
                        }
                    }
                    // Duration is stored as ticks before UpdateAllocatedHours runs, so the
                    // allocation is computed from the new span.
                    dr["duration"] = value.Ticks;
                    AddChanged(FieldInfo.FieldDataType.Long, "duration");
                    UpdateAllocatedHours();
                }
            }
        }

        /// <summary>
        /// Recomputes HoursAllocated from the resource allocation XML in XData. It does nothing
        /// unless ResourceAllocation is on and XData is non-empty; if the document has no
        /// resourceallocation element, HoursAllocated is set to 0.
        /// </summary>
        void UpdateAllocatedHours()
        {
            if (ResourceAllocation)
            {
                if (XData!="")
                {
                    try
                    {
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                        // With XmlResolver set to null, LoadXml does not fetch external resources
                        // such as a referenced DTD while parsing XData.
                        doc.XmlResolver = null;
                        doc.LoadXml(XData);
                        decimal hours = 0;
                        int allocation = 0;
                        // Each ra node whose user attribute occurs anywhere inside the Who text
                        // adds its allocation percentage. This is a substring test, not a split on
                        // commas.
                        string resource = Who;
                        System.Xml.XmlNode ra = doc.DocumentElement.SelectSingleNode("resourceallocation");
                        if (ra != null)
                        {
                            foreach (System.Xml.XmlNode node in ra.SelectNodes("ra"))
                            {
                                try
                                {
                                    // A node with no user or allocation attribute, or with a
                                    // non-numeric allocation, throws inside the inner try and is
                                    // skipped; the nodes after it are still summed.
                                    if (resource.Contains(node.Attributes["user"].Value))
                                    {
                                        allocation += Convert.ToInt32(node.Attributes["allocation"].Value);
                                    }
                                }
                                catch
                                { //wups, node.Attributes["allocation"].Value not a number

                                }
                            }
                            // hours = Duration in hours × summed percentage ÷ 100. For example, a
                            // 40-hour duration with matching allocations of 50 and 25 gives 40 ×
                            // 75 / 100 = 30 hours.
                            hours = Convert.ToDecimal((Duration.TotalHours * allocation) / 100.00);
                        }
                        HoursAllocated = hours;
                    }
                    catch (Exception ex)
                    {
                        // A failure before the assignment, such as XData that is not well-formed,
                        // is passed to MproAppEx.ShowError and leaves HoursAllocated unchanged.
                        MproAppEx.ShowError(ex);
                    }
                }
                
            }
        }

        /// <summary>
        /// Plain date field: universal in storage, local through the property, and 1 Jan 1899 when
        /// unset. Unlike Start and Due, it has no side effects on other fields.
        /// </summary>
        public DateTime CommonDate1
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["commondate1"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["commondate1"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["commondate1"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "commondate1");
                }
            }
        }

        /// <summary>
        /// Stored independently of Done; writing either one leaves the other unchanged.
        /// </summary>
        public DateTime GoalCompleted
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["goalcompleted"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["goalcompleted"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["goalcompleted"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "goalcompleted");
                }
            }
        }

        public DateTime GoalRemind
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["goalremind"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["goalremind"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["goalremind"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "goalremind");
                }
            }
        }

        /// <summary>
        /// Changes only when a caller assigns it; none of the setters in this class update it as a
        /// side effect.
        /// </summary>
        public DateTime LastUpdate
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["lastupdate"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["lastupdate"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["lastupdate"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "lastupdate");
                }
            }
        }

        public DateTime NextDate
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["nextdate"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["nextdate"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["nextdate"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "nextdate");
                }
            }
        }

        public DateTime UserDate1
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["userdate1"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["userdate1"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["userdate1"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate1");
                }
            }
        }

        public DateTime UserDate2
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["userdate2"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["userdate2"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["userdate2"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate2");
                }
            }
        }

        /// <summary>
        /// Writing OriginalDue directly bypasses the once-only rule the Due setter applies, and can
        /// replace a value captured there.
        /// </summary>
        public DateTime OriginalDue
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["originaldue"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["originaldue"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["originaldue"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "originaldue");
                }
            }
        }

        /// <summary>
        /// Stored number of sub-goals, 0 when unset. The Manual setters read it to decide whether
        /// clearing a flag pulls a rollup value; writing it triggers no rollup itself.
        /// </summary>
        public int Subs
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["subs"] == DBNull.Value)
                    return 0;
                else
                    return (int)dr["subs"];
            }

            set
            {
                if (dr != null)
                {
                    dr["subs"] = value;
                    AddChanged(FieldInfo.FieldDataType.Int, "subs");
                }
            }
        }

        public int Todos
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["todos"] == DBNull.Value)
                    return 0;
                else
                    return (int)dr["todos"];
            }

            set
            {
                if (dr != null)
                {
                    dr["todos"] = value;
                    AddChanged(FieldInfo.FieldDataType.Int, "todos");
                }
            }
        }

        public int Events
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["events"] == DBNull.Value)
                    return 0;
                else
                    return (int)dr["events"];
            }

            set
            {
                if (dr != null)
                {
                    dr["events"] = value;
                    AddChanged(FieldInfo.FieldDataType.Int, "events");
                }
            }
        }

        public int Progs
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["progs"] == DBNull.Value)
                    return 0;
                else
                    return (int)dr["progs"];
            }

            set
            {
                if (dr != null)
                {
                    dr["progs"] = value;
                    AddChanged(FieldInfo.FieldDataType.Int, "progs");
                }
            }
        }

        public int Alerts
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["alerts"] == DBNull.Value)
                    return 0;
                else
                    return (int)dr["alerts"];
            }

            set
            {
                if (dr != null)
                {
                    dr["alerts"] = value;
                    AddChanged(FieldInfo.FieldDataType.Int, "alerts");
                }
            }
        }

        /// <summary>
        /// Recorded with roll type Score. Assigning Score directly does not change ScoreSet; the
        /// two are written separately.
        /// </summary>
        public decimal Score
        {
            get
            {
                if (dr == null)
                    return 0;
                if (dr["score"] == DBNull.Value)
                    return 0;
                else
                    return (decimal)dr["score"];
            }

            set
            {
                if (dr != null)
                {
                    dr["score"] = value;
                    AddChanged(FieldInfo.FieldDataType.Decimal, "score", FieldInfo.FieldRollType.Score);
                }
            }
        }

        public bool ScoreSet
        {
            get
            {
                if (dr == null)
                    return false;
                if (dr["scoreset"] == DBNull.Value)
                    return false;
                else
                    return Convert.ToBoolean(dr["scoreset"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["scoreset"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "scoreset");
                }
            }
        }

        public bool Done
        {
            get
            {
                if (dr == null)
                    return false;
                if (dr["done"] == DBNull.Value)
                    return false;
                else
                    return Convert.ToBoolean(dr["done"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["done"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "done");
                }
            }
        }

        /// <summary>
        /// Gate for UpdateAllocatedHours. Turning it on does not itself call UpdateAllocatedHours,
        /// so HoursAllocated keeps its old value until that runs.
        /// </summary>
        public bool ResourceAllocation
        {
            get
            {
                if (dr == null)
                    return false;
                if (dr["resourceallocation"] == DBNull.Value)
                    return false;
                else
                    return Convert.ToBoolean(dr["resourceallocation"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["resourceallocation"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "resourceallocation");
                }
            }
        }

        public bool Review
        {
            get
            {
                if (dr == null)
                    return false;
                if (dr["review"] == DBNull.Value)
                    return false;
                else
                    return Convert.ToBoolean(dr["review"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["review"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "review");
                }
            }
        }

        public bool Strategic
        {
            get
            {
                if (dr == null)
                    return false;
                if (dr["strategic"] == DBNull.Value)
                    return false;
                else
                    return Convert.ToBoolean(dr["strategic"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["strategic"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "strategic");
                }
            }
        }

        /// <summary>
        /// Linked goal id, Guid.Empty both when dr is null and when nothing is stored; it is
        /// independent of the Strategic flag.
        /// </summary>
        public Guid StrategicLink
        {
            get
            {
                if (dr == null)
                    return Guid.Empty;
                if (dr["strategiclink"] == DBNull.Value)
                    return Guid.Empty;
                else
                    return (Guid)dr["strategiclink"];
            }

            set
            {
                if (dr != null)
                {
                    dr["strategiclink"] = value;
                    AddChanged(FieldInfo.FieldDataType.GUID, "strategiclink");
                }
            }
        }


        /// <summary>
        /// Reads the stored value with a direct bool cast rather than Convert.ToBoolean as the
        /// other flags do, so the stored value must already be a boolean.
        /// </summary>
        public bool NoSync
        {
            get
            {
                if (dr == null)
                {
                    return false;
                }
                else
                {
                    if (dr["nosync"] == DBNull.Value)
                    {
                        return false;
                    }
                    else
                        return (bool)dr["nosync"];
                }
            }

            set
            {
                if (dr != null)
                {
                    dr["nosync"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "nosync");
                }
            }
        }

        /// <summary>
        /// UserDate3 to UserDate7 behave like UserDate1: universal time in storage, local time
        /// through the property, and 1 Jan 1899 when dr is null or the value is DBNull.
        /// </summary>
        public DateTime UserDate3
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["userdate3"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["userdate3"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["userdate3"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate3");
                }
            }
        }

        public DateTime UserDate4
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["userdate4"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["userdate4"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["userdate4"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate4");
                }
            }
        }

        public DateTime UserDate5
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["userdate5"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["userdate5"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["userdate5"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate5");
                }
            }
        }

        public DateTime UserDate6
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["userdate6"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["userdate6"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["userdate6"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate6");
                }
            }
        }

        public DateTime UserDate7
        {
            get
            {
                if (dr == null)
                    return new DateTime(1899, 1, 1);
                if (dr["userdate7"] == DBNull.Value)
                    return new DateTime(1899, 1, 1);
                else
                    return MproAppEx_.ToLocalTime((DateTime)dr["userdate7"]);
            }

            set
            {
                if (dr != null)
                {
                    dr["userdate7"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate7");
                }
            }
        }


    }

}
