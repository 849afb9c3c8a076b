using System;

namespace TelvoNia
{
    /// <summary>
    /// Order of a list's choices; the name is stored in MproLists.direction.
    /// </summary>
    public enum MproListDir
    {
        GIVENORDER
    }
}
