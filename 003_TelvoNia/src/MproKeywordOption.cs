using System;

namespace TelvoNia
{
    /// <summary>
    /// How the words of a keyword search must match.
    /// </summary>
    public enum MproKeywordOption
    {
        Any,
        All,
        Exact
    }
}
