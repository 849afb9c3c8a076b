/*
 * Names how a field's value is presented, and Text, at zero, is what an unset variable of this
 * enum holds.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace TelvoNia
{
    public enum MproFieldTypeEx
    {
        Text            = 0,    // default
        LongText        = 1,
        Who             = 2,
        List            = 3,
        WhoId           = 4,
        Date            = 5,
        Decimal         = 6
    }
}
