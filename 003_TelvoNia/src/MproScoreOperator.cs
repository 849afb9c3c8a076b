using System;

namespace TelvoNia
{
    /// <summary>
    /// Comparison of a score threshold; the name is stored in the "operator" attribute of the score XML.
    /// </summary>
    public enum MproScoreOperator
    {
        EQ,
        GT,
        GE,
        LT,
        LE
    }
}
