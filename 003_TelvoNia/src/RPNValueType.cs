using System;

namespace TelvoNia
{
    /// <summary>
    /// Kind of an entry of a filter's reverse Polish notation.
    /// </summary>
    public enum RPNValueType
    {
        OPERAND,
        OPERATION
    }
}
