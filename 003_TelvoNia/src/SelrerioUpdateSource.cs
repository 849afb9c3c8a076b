using System;

namespace TelvoNia
{
    /// <summary>
    /// Where an MproUpdate was read from. The code only stores and hands on the value given to
    /// the MproUpdate constructors and names no member of its own.
    /// </summary>
    public enum SelrerioUpdateSource
    {
    }
}
