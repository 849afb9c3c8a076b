using System;

namespace TelvoNia
{
    /// <summary>
    /// What a goal's score is worked out from; the name is stored in the "scorebasis" attribute.
    /// </summary>
    public enum MproScoreBasis
    {
        Results,
        SubGoalAverage,
        SubGoalWeightedAverage,
        StrategicWeightedAverage
    }
}
