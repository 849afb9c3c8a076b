using System;

namespace TelvoNia
{
    /// <summary>
    /// Outside system that records are synchronised with; the name is the element name under sync in the database XML.
    /// </summary>
    public enum MproGenericSyncType
    {
        outlook,
        groupwise,
        lotus,
        mpro7link
    }
}
