using System;

namespace TelvoNia
{
    /// <summary>
    /// Direction of a goal's trend.
    /// </summary>
    public enum MproTrend
    {
        Null,
        Up,
        Down,
        Flat
    }
}
