using System;
using System.Collections.Generic;
using System.Globalization;

namespace TelvoNia
{
    public enum MproDataType
    {
        Goal        = 0,
        Todo        = 1,
        Event       = 2,
        Progress    = 3,
        Resource    = 4,
        Document    = 5,
        Calendar    = 6,
        Report      = 7,
        Unknown     = 8,
        List        = 9,
        Choice      = 10,
        Filter      = 11,
        Criteria    = 12,
        View        = 13,
        TimeCard    = 14,
        Group       = 15,
        Feedback    = 16,
        Recognition = 17,
        Generic     = 18,
        CalcField   = 19,
        Alert       = 20,
        AlertUser   = 21,
        Any         = 22
    }


}
