using System;

namespace TelvoNia
{
    /// <summary>
    /// What a goal's trend is worked out from; the name is stored in the "type" attribute of the trend XML.
    /// </summary>
    public enum MproTrendType
    {
        Last2Updates,
        LastNDays,
        ResultsHistory,
        SubGoalAverage
    }
}
