/*
 * Numbers the storage kinds of a field, such as integer, date, choice and string. It is separate
 * from FieldInfo.FieldDataType, which the item classes use in GetFieldInfo and AddChanged. The
 * explicit values keep each number fixed.
 */
using System.Data.Common;

namespace TelvoNia
{
    public enum MproFieldType
    {
            DFT_NONE                =       0,
            DFT_INTEGER             =       1,  
            DFT_BOOL                =       2,
            DFT_REAL                =       3,  
            DFT_DATE                =       4,
            DFT_INTERVAL            =       5,
            DFT_CHOICE              =       6,  
            DFT_FSTRING             =       7,
            DFT_VSTRING             =       8,  
            DFT_ID                  =       9,
            DFT_ARRAY               =      10,
            DFT_RATE                =      11,
            DFT_FUNCTIONVIEW        =      12,   
            DFT_STRATEGICID         =      13,   
            DFT_SCORE               =      14,   
            DFT_CUSTOM              =      15
    }
}
