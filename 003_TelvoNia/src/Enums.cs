/*
 * Defines integer-valued enumerations for alerts, audit entries, email body assembly and filter
 * criteria. Each member's number is given explicitly, so reordering members does not change the
 * integer any member maps to.
 */
using System;

namespace TelvoNia
{
    /// <summary>
    /// Marks a body part's position: first of several, a middle part, the last one, or a body that
    /// is complete on its own.
    /// </summary>
    public enum EmailBodyMode
    {
        First   = 0,
        Next    = 1,
        Last    = 2,
        Single  = 3
    }

    public enum MproAlertDateAlertType
    {
        DaysBefore  = 0,
        DaysAfter   = 1
    }

    public enum MproAlertType
    {
        DateAlert       = 0,
        OverdueAlert    = 1,
        ProgressAlert   = 2,
        DocumentAlert   = 3,
        ScoreAlert      = 4,
        StatusAlert     = 5,
        CustomAlert     = 6
    }

    public enum MproAlertUserEx
    {
        Assigned    = 0,
        Lead        = 1,
        User        = 2
    }

    public enum MproAlertScoreAlertType
    {
        DropsBelow  = 0,
        RisesAbove  = 1
    }

    public enum MproAlertUserType
    {
        AllUsers        = 0,
        LeadUsers       = 1,
        SelectedUsers   = 2
    }

    /// <summary>
    /// Kinds of audit entry; inserting a new to-do with auditing enabled goes through
    /// Database.AuditList.
    /// </summary>
    public enum MproAuditEntryType
    {
        Update              = 0,
        Insert              = 1,
        Delete              = 2,
        Undelete            = 3,
        ArrayOrder          = 4,
        GoalMove            = 5,
        DatabaseId          = 6,
        AnalysisExtensions  = 7
    }

    /// <summary>
    /// None is numbered last, so it is not the zero default a fresh variable of this type holds;
    /// that default is Choice.
    /// </summary>
    public enum MproCriteriaValueType
    {
        Choice  = 0,
        Int     = 1,
        Float   = 2,
        Date    = 3,
        Interval= 4,
        Object  = 5,
        String  = 6,
        Bool    = 7,
        None    = 8
    }

    public enum MproDisplayRange
    {
        Last30Days  = 0,
        Last60Days  = 1,
        Last90Days  = 2,
        All         = 3
    }

    public enum MproFilterBoolean
    {
        AND = 0,
        OR  = 1
    }

    /// <summary>
    /// Comparison operators a filter criterion can use; filters combine criteria with
    /// MproFilterBoolean.
    /// </summary>
    public enum MproFilterCompare
    {
        Equal       = 0,
        GreaterThan = 1,
        GreaterThanEqual = 2,
        LessThan    = 3,
        LessThanEqual = 4,
        Within      = 5,
        WithinNext  = 6,
        Contains    = 7
    }
}
