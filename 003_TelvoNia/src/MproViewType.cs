using System;

namespace TelvoNia
{
    /// <summary>
    /// Kind of a view. Views store the name in MproViews.viewtype and parentviewtype; the "views" layout in MproConfig names the same kinds in its type attributes.
    /// </summary>
    public enum MproViewType
    {
        Unknown,
        Tree,
        Mindmap,
        Gantt,
        Calendar,
        Pivot,
        Details,
        Admin,
        Performance,
        GoalTodos,
        GoalEvents,
        GoalProgress,
        UserTodos,
        UserEvents,
        UserProgress,
        UserFeedback,
        UserRecognition,
        ResourceDetails
    }
}
