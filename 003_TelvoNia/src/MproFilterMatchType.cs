/*
 * Lists the comparisons a filter criterion can make, one member per match type, numbered from zero
 * in declaration order.
 */
using System;

namespace TelvoNia
{
    /// <summary>
    /// How a filter criterion compares a field with its value. Criteria store the name in MproCriteria.matchtype.
    /// </summary>
    public enum MproFilterMatchType
    {
        /// <summary>
        /// QCM_UNKNOWN is value 0, so it is the default for any unset field of this type.
        /// </summary>
        QCM_UNKNOWN,
        /// <summary>
        /// Criteria store these names as text, so renaming a member would leave saved names that no
        /// longer match it.
        /// </summary>
        QCM_EQUAL,
        QCM_NOTEQUAL,
        QCM_LT,
        QCM_GT,
        QCM_LTEQ,
        QCM_GE,
        QCM_CONTAINS,
        QCM_EMPTY,
        QCM_NOTEMPTY,
        QCM_TRUE,
        QCM_FALSE,
        QCM_EXISTS,
        QCM_WITHIN,
        QCM_WITHINLAST,
        QCM_BEYOND,
        QCM_BEFOREFROM,
        QCM_BEFOREPRIOR,
        QCM_EQUALSYS,
        QCM_NOTEQUALSYS,
        QCM_OBJSTATEQ,
        QCM_OBJSTATNE,
        QCM_EQCURRENT,
        QCM_NECURRENT,
        QCM_MEMBER,
        QCM_NOTMEMBER,
        QCM_ONLY,
        QCM_NOTLOGIN,
        QCM_NOTLEADLOGIN,
        QCM_RESPONSIBLE,
        QCM_LEADPERSON,
        QCM_NOTLINKED,
        QCM_ISSTRATEGIC,
        QCM_STRATEGICALIGN,
        QCM_ISREVIEW,
        QCM_ISTODAYSPLAN,
        QCM_ISRESOURCEALLOC,
        QCM_SCOREEXISTS,
        QCM_SCORE_LESSTHAN33,
        QCM_SCORE_LESSTHAN66,
        QCM_SCORE_RED,
        QCM_SCORE_YELLOW,
        QCM_ALERTEXISTS
    }
}
