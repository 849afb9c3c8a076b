using System;

namespace TelvoNia
{
    /// <summary>
    /// One entry that RPNEnumerator reads from a filter's reverse Polish notation: its text and
    /// whether it is an operand or an operation.
    /// </summary>
    internal class RPNValue
    {
        public string val;
        public RPNValueType type;
    }
}
