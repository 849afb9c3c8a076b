/*
 * Maps a set of MproGoal properties onto named values in dr: five dates (userdate66–70), fifteen
 * Guid ids (userwhoid1–15), five strings (userwho1–5), thirty list Guids (userlist1–30) and
 * nineteen decimals (usernum6–24). Every getter first checks dr and returns a fixed fallback when
 * it is null. The date, list and number getters also substitute a fallback when the stored value
 * is DBNull. Every setter writes only when dr is non-null, then calls AddChanged with a data type
 * tag and the same column name it just wrote. Dates pass through MproAppEx_.ToUniversalTime on
 * write and MproAppEx_.ToLocalTime on read, so both directions of the conversion live in this
 * file.
 */
using System;
using System.Reflection;

namespace TelvoNia
{
    public partial class MproGoal : MproItem
    {
        /// <summary>
        ///    用户日期66
        /// </summary>
        public DateTime UserDate66
        {
            // Returns 1899-01-01 both when dr is null and when userdate66 holds DBNull, so a
            // missing row and an empty date give the same result. Otherwise the stored value is
            // cast to DateTime and passed through MproAppEx_.ToLocalTime; the cast needs the value
            // to be a boxed DateTime.
            get { if (dr == null) return new DateTime(1899, 1, 1); else { if (dr["userdate66"] == DBNull.Value) return new DateTime(1899, 1, 1); else return MproAppEx_.ToLocalTime((DateTime)dr["userdate66"]); } }
            // With dr null the assigned value is dropped and AddChanged is not called. The value
            // is converted by MproAppEx_.ToUniversalTime before storage, the counterpart of the
            // ToLocalTime applied on read. AddChanged runs only after the write, tagged Date.
            set { if (dr != null) { dr["userdate66"] = MproAppEx_.ToUniversalTime(value); AddChanged(FieldInfo.FieldDataType.Date, "userdate66"); } }
        }
        /// <summary>
        ///    用户日期67
        /// </summary>
        public DateTime UserDate67
        {
            // The fallback new DateTime(1899, 1, 1) has Kind Unspecified and is returned as is,
            // without ToLocalTime. Only a stored value goes through the conversion.
            get { if (dr == null) return new DateTime(1899, 1, 1); else { if (dr["userdate67"] == DBNull.Value) return new DateTime(1899, 1, 1); else return MproAppEx_.ToLocalTime((DateTime)dr["userdate67"]); } }
            // Assigning 1899-01-01 stores a converted date, not DBNull. A later read therefore
            // takes the ToLocalTime branch instead of the DBNull branch.
            set { if (dr != null) { dr["userdate67"] = MproAppEx_.ToUniversalTime(value); AddChanged(FieldInfo.FieldDataType.Date, "userdate67"); } }
        }
        /// <summary>
        ///    用户日期68
        /// </summary>
        public DateTime UserDate68
        {
            // Same null and DBNull handling as the other date getters, here on column userdate68.
            // The column string here and in the setter must match.
            get { if (dr == null) return new DateTime(1899, 1, 1); else { if (dr["userdate68"] == DBNull.Value) return new DateTime(1899, 1, 1); else return MproAppEx_.ToLocalTime((DateTime)dr["userdate68"]); } }
            // The string "userdate68" appears twice in this setter, once for the write and once
            // for AddChanged. Renaming one without the other would write one column but report
            // another.
            set { if (dr != null) { dr["userdate68"] = MproAppEx_.ToUniversalTime(value); AddChanged(FieldInfo.FieldDataType.Date, "userdate68"); } }
        }
        /// <summary>
        ///    用户日期69
        /// </summary>
        public DateTime UserDate69
        {
            // For userdate69, a stored value comes back through MproAppEx_.ToLocalTime, so the
            // caller never sees the raw stored form.
            get { if (dr == null) return new DateTime(1899, 1, 1); else { if (dr["userdate69"] == DBNull.Value) return new DateTime(1899, 1, 1); else return MproAppEx_.ToLocalTime((DateTime)dr["userdate69"]); } }
            // ToUniversalTime is applied to every assigned value, whatever its Kind, before the
            // write and the Date-tagged AddChanged call.
            set { if (dr != null) { dr["userdate69"] = MproAppEx_.ToUniversalTime(value); AddChanged(FieldInfo.FieldDataType.Date, "userdate69"); } }
        }
        /// <summary>
        ///    用户日期70
        /// </summary>
        public DateTime UserDate70
        {
            // Last date property in this file; userdate70 follows the same rule of returning
            // 1899-01-01 for a null dr or DBNull.
            get { if (dr == null) return new DateTime(1899, 1, 1); else { if (dr["userdate70"] == DBNull.Value) return new DateTime(1899, 1, 1); else return MproAppEx_.ToLocalTime((DateTime)dr["userdate70"]); } }
            // Nothing is written or reported when dr is null, so setting this property before dr
            // exists has no lasting effect.
            set { if (dr != null) { dr["userdate70"] = MproAppEx_.ToUniversalTime(value); AddChanged(FieldInfo.FieldDataType.Date, "userdate70"); } }
        }
        /// <summary>
        ///    用户谁1
        /// </summary>
        public Guid UserWhoId1
        {
            // Returns Guid.Empty only when dr is null. There is no DBNull branch, so userwhoid1
            // must hold a boxed Guid; unboxing DBNull.Value to Guid throws InvalidCastException.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid1"]; }
            // Stores the Guid as given, with no conversion, and tags the change as GUID. Assigning
            // Guid.Empty writes Guid.Empty rather than DBNull.
            set { if (dr != null) { dr["userwhoid1"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid1"); } }
        }
        /// <summary>
        ///    用户谁2
        /// </summary>
        public Guid UserWhoId2
        {
            // Like UserWhoId1, this getter needs userwhoid2 to hold a Guid whenever dr is present,
            // because the direct cast has no DBNull check.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid2"]; }
            // The write comes before AddChanged, so the value is already in dr when the GUID
            // change for userwhoid2 is reported.
            set { if (dr != null) { dr["userwhoid2"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid2"); } }
        }
        /// <summary>
        ///    用户谁3
        /// </summary>
        public Guid UserWhoId3
        {
            // A null dr gives Guid.Empty. Reading userwhoid3 never calls out to a default
            // provider, unlike the UserList getters.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid3"]; }
            // No check is made on the Guid value; any Guid, including Guid.Empty, is written to
            // userwhoid3.
            set { if (dr != null) { dr["userwhoid3"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid3"); } }
        }
        /// <summary>
        ///    用户谁4
        /// </summary>
        public Guid UserWhoId4
        {
            // Direct cast of userwhoid4; the value must be a Guid for the read to succeed.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid4"]; }
            // Skipped entirely when dr is null, like every setter in this class part.
            set { if (dr != null) { dr["userwhoid4"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid4"); } }
        }
        /// <summary>
        ///    用户谁5
        /// </summary>
        public Guid UserWhoId5
        {
            // Same shape as the other UserWhoId getters, on userwhoid5.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid5"]; }
            // Tagged GUID with column name userwhoid5, matching the indexer key.
            set { if (dr != null) { dr["userwhoid5"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid5"); } }
        }
        /// <summary>
        ///    用户谁6
        /// </summary>
        public Guid UserWhoId6
        {
            // Returns the stored userwhoid6 Guid unchanged, or Guid.Empty if dr is null.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid6"]; }
            set { if (dr != null) { dr["userwhoid6"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid6"); } }
        }
        /// <summary>
        ///    用户谁7
        /// </summary>
        public Guid UserWhoId7
        {
            // Reads userwhoid7; a DBNull there would make the cast throw.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid7"]; }
            set { if (dr != null) { dr["userwhoid7"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid7"); } }
        }
        /// <summary>
        ///    用户谁8
        /// </summary>
        public Guid UserWhoId8
        {
            // Reads userwhoid8 with the same single null check on dr.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid8"]; }
            set { if (dr != null) { dr["userwhoid8"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid8"); } }
        }
        /// <summary>
        ///    用户谁9
        /// </summary>
        public Guid UserWhoId9
        {
            // Reads userwhoid9; Guid.Empty is returned only for a null dr, never for an empty
            // column.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid9"]; }
            set { if (dr != null) { dr["userwhoid9"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid9"); } }
        }
        /// <summary>
        ///    用户谁10
        /// </summary>
        public Guid UserWhoId10
        {
            // Reads userwhoid10, where the column name's index has two digits; the key string must
            // match the setter's exactly.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid10"]; }
            // Writes and reports userwhoid10; the key must match the getter's.
            set { if (dr != null) { dr["userwhoid10"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid10"); } }
        }
        /// <summary>
        ///    用户谁11
        /// </summary>
        public Guid UserWhoId11
        {
            // Reads userwhoid11 by direct unboxing.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid11"]; }
            set { if (dr != null) { dr["userwhoid11"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid11"); } }
        }
        /// <summary>
        ///    用户谁12
        /// </summary>
        public Guid UserWhoId12
        {
            // Reads userwhoid12 by direct unboxing.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid12"]; }
            set { if (dr != null) { dr["userwhoid12"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid12"); } }
        }
        /// <summary>
        ///    用户谁13
        /// </summary>
        public Guid UserWhoId13
        {
            // Reads userwhoid13 by direct unboxing.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid13"]; }
            set { if (dr != null) { dr["userwhoid13"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid13"); } }
        }
        /// <summary>
        ///    用户谁14
        /// </summary>
        public Guid UserWhoId14
        {
            // Reads userwhoid14 by direct unboxing.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid14"]; }
            set { if (dr != null) { dr["userwhoid14"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid14"); } }
        }
        /// <summary>
        ///    用户谁15
        /// </summary>
        public Guid UserWhoId15
        {
            // Last of the fifteen UserWhoId getters; userwhoid15 follows the same rules.
            get { if (dr == null) { return Guid.Empty; } else return (Guid)dr["userwhoid15"]; }
            // Writes userwhoid15 and reports it with the GUID tag.
            set { if (dr != null) { dr["userwhoid15"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userwhoid15"); } }
        }
        /// <summary>
        ///    用户谁1
        /// </summary>
        public string UserWho1
        {
            // Returns "" only when dr is null. A DBNull in userwho1 is cast straight to string,
            // which throws InvalidCastException. Unlike the list and number getters, this one
            // relies on the column never holding DBNull.
            get { if (dr == null) { return ""; } else return (string)dr["userwho1"]; }
            // Passes the value to the indexer unchanged, including null, and tags the change as
            // String. No trimming or length check is applied.
            set { if (dr != null) { dr["userwho1"] = value; AddChanged(FieldInfo.FieldDataType.String, "userwho1"); } }
        }
        /// <summary>
        ///    用户谁2
        /// </summary>
        public string UserWho2
        {
            // Same direct string cast on userwho2; an empty string is returned only for a null dr.
            get { if (dr == null) { return ""; } else return (string)dr["userwho2"]; }
            // Writes userwho2 as given and reports it with the String tag.
            set { if (dr != null) { dr["userwho2"] = value; AddChanged(FieldInfo.FieldDataType.String, "userwho2"); } }
        }
        /// <summary>
        ///    用户谁3
        /// </summary>
        public string UserWho3
        {
            // Direct string cast on userwho3.
            get { if (dr == null) { return ""; } else return (string)dr["userwho3"]; }
            set { if (dr != null) { dr["userwho3"] = value; AddChanged(FieldInfo.FieldDataType.String, "userwho3"); } }
        }
        /// <summary>
        ///    用户谁4
        /// </summary>
        public string UserWho4
        {
            // Direct string cast on userwho4.
            get { if (dr == null) { return ""; } else return (string)dr["userwho4"]; }
            set { if (dr != null) { dr["userwho4"] = value; AddChanged(FieldInfo.FieldDataType.String, "userwho4"); } }
        }
        /// <summary>
        ///    用户谁5
        /// </summary>
        public string UserWho5
        {
            // Last of the UserWho strings; userwho5 uses the same null-dr fallback of "".
            get { if (dr == null) { return ""; } else return (string)dr["userwho5"]; }
            // Writes userwho5 as given and reports it with the String tag.
            set { if (dr != null) { dr["userwho5"] = value; AddChanged(FieldInfo.FieldDataType.String, "userwho5"); } }
        }
        /// <summary>
        ///    用户列表1
        /// </summary>
        public Guid UserList1
        {
            // Uses two different fallbacks. With dr null it returns
            // MproAppEx.Database.GetDefaultChoice(5001). With dr present and userlist1 DBNull it
            // returns Guid.Empty. So an unset value on an existing row does not pick up the
            // default choice.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5001); } else { if (dr["userlist1"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist1"]; } }
            // Writes the Guid as given. Assigning Guid.Empty stores Guid.Empty, not DBNull, and a
            // later read returns it through the cast branch.
            set { if (dr != null) { dr["userlist1"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist1"); } }
        }
        /// <summary>
        ///    用户列表2
        /// </summary>
        public Guid UserList2
        {
            // The GetDefaultChoice argument tracks the list number: 5002 here for UserList2,
            // continuing up to 5030 for UserList30. A copied getter needs both the number and the
            // column name updated.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5002); } else { if (dr["userlist2"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist2"]; } }
            // Tagged GUID, the same tag as the UserWhoId setters, so list and who ids are reported
            // the same way.
            set { if (dr != null) { dr["userlist2"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist2"); } }
        }
        /// <summary>
        ///    用户列表3
        /// </summary>
        public Guid UserList3
        {
            // For UserList3, a null dr calls GetDefaultChoice(5003), which queries
            // MproAppEx.Database on every read.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5003); } else { if (dr["userlist3"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist3"]; } }
            set { if (dr != null) { dr["userlist3"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist3"); } }
        }
        /// <summary>
        ///    用户列表4
        /// </summary>
        public Guid UserList4
        {
            // DBNull in userlist4 reads as Guid.Empty; any other value must be a boxed Guid for
            // the cast.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5004); } else { if (dr["userlist4"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist4"]; } }
            set { if (dr != null) { dr["userlist4"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist4"); } }
        }
        /// <summary>
        ///    用户列表5
        /// </summary>
        public Guid UserList5
        {
            // Uses argument 5005 for userlist5.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5005); } else { if (dr["userlist5"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist5"]; } }
            set { if (dr != null) { dr["userlist5"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist5"); } }
        }
        /// <summary>
        ///    用户列表6
        /// </summary>
        public Guid UserList6
        {
            // Uses argument 5006 for userlist6.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5006); } else { if (dr["userlist6"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist6"]; } }
            set { if (dr != null) { dr["userlist6"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist6"); } }
        }
        /// <summary>
        ///    用户列表7
        /// </summary>
        public Guid UserList7
        {
            // Uses argument 5007 for userlist7.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5007); } else { if (dr["userlist7"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist7"]; } }
            set { if (dr != null) { dr["userlist7"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist7"); } }
        }
        /// <summary>
        ///    用户列表8
        /// </summary>
        public Guid UserList8
        {
            // Uses argument 5008 for userlist8.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5008); } else { if (dr["userlist8"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist8"]; } }
            set { if (dr != null) { dr["userlist8"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist8"); } }
        }
        /// <summary>
        ///    用户列表9
        /// </summary>
        public Guid UserList9
        {
            // Uses argument 5009 for userlist9.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5009); } else { if (dr["userlist9"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist9"]; } }
            set { if (dr != null) { dr["userlist9"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist9"); } }
        }
        /// <summary>
        ///    用户列表10
        /// </summary>
        public Guid UserList10
        {
            // The argument becomes 5010 here as the list number reaches two digits; it follows the
            // column number userlist10.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5010); } else { if (dr["userlist10"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist10"]; } }
            // Writes userlist10; no lookup or default is involved on the set path.
            set { if (dr != null) { dr["userlist10"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist10"); } }
        }
        /// <summary>
        ///    用户列表11
        /// </summary>
        public Guid UserList11
        {
            // Uses argument 5011 for userlist11, with the same DBNull-to-Guid.Empty rule.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5011); } else { if (dr["userlist11"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist11"]; } }
            set { if (dr != null) { dr["userlist11"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist11"); } }
        }
        /// <summary>
        ///    用户列表12
        /// </summary>
        public Guid UserList12
        {
            // Uses argument 5012 for userlist12.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5012); } else { if (dr["userlist12"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist12"]; } }
            set { if (dr != null) { dr["userlist12"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist12"); } }
        }
        /// <summary>
        ///    用户列表13
        /// </summary>
        public Guid UserList13
        {
            // Uses argument 5013 for userlist13.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5013); } else { if (dr["userlist13"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist13"]; } }
            set { if (dr != null) { dr["userlist13"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist13"); } }
        }
        /// <summary>
        ///    用户列表14
        /// </summary>
        public Guid UserList14
        {
            // Uses argument 5014 for userlist14.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5014); } else { if (dr["userlist14"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist14"]; } }
            set { if (dr != null) { dr["userlist14"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist14"); } }
        }
        /// <summary>
        ///    用户列表15
        /// </summary>
        public Guid UserList15
        {
            // Uses argument 5015 for userlist15.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5015); } else { if (dr["userlist15"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist15"]; } }
            set { if (dr != null) { dr["userlist15"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist15"); } }
        }
        /// <summary>
        ///    用户列表16
        /// </summary>
        public Guid UserList16
        {
            // Uses argument 5016 for userlist16.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5016); } else { if (dr["userlist16"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist16"]; } }
            set { if (dr != null) { dr["userlist16"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist16"); } }
        }
        /// <summary>
        ///    用户列表17
        /// </summary>
        public Guid UserList17
        {
            // Uses argument 5017 for userlist17.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5017); } else { if (dr["userlist17"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist17"]; } }
            set { if (dr != null) { dr["userlist17"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist17"); } }
        }
        /// <summary>
        ///    用户列表18
        /// </summary>
        public Guid UserList18
        {
            // Uses argument 5018 for userlist18.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5018); } else { if (dr["userlist18"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist18"]; } }
            set { if (dr != null) { dr["userlist18"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist18"); } }
        }
        /// <summary>
        ///    用户列表19
        /// </summary>
        public Guid UserList19
        {
            // Uses argument 5019 for userlist19.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5019); } else { if (dr["userlist19"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist19"]; } }
            set { if (dr != null) { dr["userlist19"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist19"); } }
        }
        /// <summary>
        ///    用户列表20
        /// </summary>
        public Guid UserList20
        {
            // Uses argument 5020 for userlist20.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5020); } else { if (dr["userlist20"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist20"]; } }
            set { if (dr != null) { dr["userlist20"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist20"); } }
        }
        /// <summary>
        ///    用户列表21
        /// </summary>
        public Guid UserList21
        {
            // Uses argument 5021 for userlist21.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5021); } else { if (dr["userlist21"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist21"]; } }
            set { if (dr != null) { dr["userlist21"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist21"); } }
        }
        /// <summary>
        ///    用户列表22
        /// </summary>
        public Guid UserList22
        {
            // Uses argument 5022 for userlist22.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5022); } else { if (dr["userlist22"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist22"]; } }
            set { if (dr != null) { dr["userlist22"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist22"); } }
        }
        /// <summary>
        ///    用户列表23
        /// </summary>
        public Guid UserList23
        {
            // Uses argument 5023 for userlist23.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5023); } else { if (dr["userlist23"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist23"]; } }
            set { if (dr != null) { dr["userlist23"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist23"); } }
        }
        /// <summary>
        ///    用户列表24
        /// </summary>
        public Guid UserList24
        {
            // Uses argument 5024 for userlist24.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5024); } else { if (dr["userlist24"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist24"]; } }
            set { if (dr != null) { dr["userlist24"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist24"); } }
        }
        /// <summary>
        ///    用户列表25
        /// </summary>
        public Guid UserList25
        {
            // Uses argument 5025 for userlist25.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5025); } else { if (dr["userlist25"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist25"]; } }
            set { if (dr != null) { dr["userlist25"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist25"); } }
        }
        /// <summary>
        ///    用户列表26
        /// </summary>
        public Guid UserList26
        {
            // Uses argument 5026 for userlist26.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5026); } else { if (dr["userlist26"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist26"]; } }
            set { if (dr != null) { dr["userlist26"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist26"); } }
        }
        /// <summary>
        ///    用户列表27
        /// </summary>
        public Guid UserList27
        {
            // Uses argument 5027 for userlist27.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5027); } else { if (dr["userlist27"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist27"]; } }
            set { if (dr != null) { dr["userlist27"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist27"); } }
        }
        /// <summary>
        ///    用户列表28
        /// </summary>
        public Guid UserList28
        {
            // Uses argument 5028 for userlist28.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5028); } else { if (dr["userlist28"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist28"]; } }
            set { if (dr != null) { dr["userlist28"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist28"); } }
        }
        /// <summary>
        ///    用户列表29
        /// </summary>
        public Guid UserList29
        {
            // Uses argument 5029 for userlist29.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5029); } else { if (dr["userlist29"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist29"]; } }
            set { if (dr != null) { dr["userlist29"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist29"); } }
        }
        /// <summary>
        ///    用户列表30
        /// </summary>
        public Guid UserList30
        {
            // Last list getter: argument 5030 for userlist30. As with the others, DBNull on a
            // present dr yields Guid.Empty, not the default.
            get { if (dr == null) { return MproAppEx.Database.GetDefaultChoice(5030); } else { if (dr["userlist30"] == DBNull.Value) return Guid.Empty; else return (Guid)dr["userlist30"]; } }
            // Writes userlist30 and reports it with the GUID tag.
            set { if (dr != null) { dr["userlist30"] = value; AddChanged(FieldInfo.FieldDataType.GUID, "userlist30"); } }
        }
        /// <summary>
        ///    用户数量6
        /// </summary>
        public decimal UserNum6
        {
            // Both a null dr and a DBNull in usernum6 read as 0, so a cleared value and a stored
            // zero look the same to callers. Any other value is unboxed as decimal; a boxed double
            // or int there would throw InvalidCastException.
            get { if (dr == null) return 0; else { if (dr["usernum6"] == DBNull.Value) return 0; else return (decimal)dr["usernum6"]; } }
            // Stores the decimal as given with the Decimal tag. Assigning 0 stores 0 rather than
            // DBNull.
            set { if (dr != null) { dr["usernum6"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum6"); } }
        }
        /// <summary>
        ///    用户数量7
        /// </summary>
        public decimal UserNum7
        {
            // No rounding is applied: if usernum7 holds 3.250m, the getter returns 3.250m with its
            // scale kept.
            get { if (dr == null) return 0; else { if (dr["usernum7"] == DBNull.Value) return 0; else return (decimal)dr["usernum7"]; } }
            set { if (dr != null) { dr["usernum7"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum7"); } }
        }
        /// <summary>
        ///    用户数量8
        /// </summary>
        public decimal UserNum8
        {
            // Same zero fallback for usernum8. No default provider is consulted, unlike the
            // UserList getters.
            get { if (dr == null) return 0; else { if (dr["usernum8"] == DBNull.Value) return 0; else return (decimal)dr["usernum8"]; } }
            set { if (dr != null) { dr["usernum8"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum8"); } }
        }
        /// <summary>
        ///    用户数量9
        /// </summary>
        public decimal UserNum9
        {
            // Reads usernum9 and returns 0 for a null dr or DBNull.
            get { if (dr == null) return 0; else { if (dr["usernum9"] == DBNull.Value) return 0; else return (decimal)dr["usernum9"]; } }
            set { if (dr != null) { dr["usernum9"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum9"); } }
        }
        /// <summary>
        ///    用户数量10
        /// </summary>
        public decimal UserNum10
        {
            // Reads usernum10; 0 stands for a null dr, DBNull or a real zero alike.
            get { if (dr == null) return 0; else { if (dr["usernum10"] == DBNull.Value) return 0; else return (decimal)dr["usernum10"]; } }
            set { if (dr != null) { dr["usernum10"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum10"); } }
        }
        /// <summary>
        ///    用户数量11
        /// </summary>
        public decimal UserNum11
        {
            // Reads usernum11 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum11"] == DBNull.Value) return 0; else return (decimal)dr["usernum11"]; } }
            set { if (dr != null) { dr["usernum11"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum11"); } }
        }
        /// <summary>
        ///    用户数量12
        /// </summary>
        public decimal UserNum12
        {
            // Reads usernum12; a stored -1.5m comes back as -1.5m, with no clamping to a range.
            get { if (dr == null) return 0; else { if (dr["usernum12"] == DBNull.Value) return 0; else return (decimal)dr["usernum12"]; } }
            set { if (dr != null) { dr["usernum12"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum12"); } }
        }
        /// <summary>
        ///    用户数量13
        /// </summary>
        public decimal UserNum13
        {
            // Reads usernum13 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum13"] == DBNull.Value) return 0; else return (decimal)dr["usernum13"]; } }
            set { if (dr != null) { dr["usernum13"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum13"); } }
        }
        /// <summary>
        ///    用户数量14
        /// </summary>
        public decimal UserNum14
        {
            // Reads usernum14 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum14"] == DBNull.Value) return 0; else return (decimal)dr["usernum14"]; } }
            set { if (dr != null) { dr["usernum14"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum14"); } }
        }
        /// <summary>
        ///    用户数量15
        /// </summary>
        public decimal UserNum15
        {
            // Reads usernum15 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum15"] == DBNull.Value) return 0; else return (decimal)dr["usernum15"]; } }
            set { if (dr != null) { dr["usernum15"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum15"); } }
        }
        /// <summary>
        ///    用户数量16
        /// </summary>
        public decimal UserNum16
        {
            // Reads usernum16 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum16"] == DBNull.Value) return 0; else return (decimal)dr["usernum16"]; } }
            set { if (dr != null) { dr["usernum16"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum16"); } }
        }
        /// <summary>
        ///    用户数量17
        /// </summary>
        public decimal UserNum17
        {
            // Reads usernum17 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum17"] == DBNull.Value) return 0; else return (decimal)dr["usernum17"]; } }
            set { if (dr != null) { dr["usernum17"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum17"); } }
        }
        /// <summary>
        ///    用户数量18
        /// </summary>
        public decimal UserNum18
        {
            // Reads usernum18 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum18"] == DBNull.Value) return 0; else return (decimal)dr["usernum18"]; } }
            set { if (dr != null) { dr["usernum18"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum18"); } }
        }
        /// <summary>
        ///    用户数量19
        /// </summary>
        public decimal UserNum19
        {
            // Reads usernum19 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum19"] == DBNull.Value) return 0; else return (decimal)dr["usernum19"]; } }
            set { if (dr != null) { dr["usernum19"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum19"); } }
        }
        /// <summary>
        ///    用户数量20
        /// </summary>
        public decimal UserNum20
        {
            // Reads usernum20 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum20"] == DBNull.Value) return 0; else return (decimal)dr["usernum20"]; } }
            set { if (dr != null) { dr["usernum20"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum20"); } }
        }
        /// <summary>
        ///    用户数量21
        /// </summary>
        public decimal UserNum21
        {
            // Reads usernum21 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum21"] == DBNull.Value) return 0; else return (decimal)dr["usernum21"]; } }
            set { if (dr != null) { dr["usernum21"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum21"); } }
        }
        /// <summary>
        ///    用户数量22
        /// </summary>
        public decimal UserNum22
        {
            // Reads usernum22 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum22"] == DBNull.Value) return 0; else return (decimal)dr["usernum22"]; } }
            set { if (dr != null) { dr["usernum22"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum22"); } }
        }
        /// <summary>
        ///    用户数量23
        /// </summary>
        public decimal UserNum23
        {
            // Reads usernum23 by unboxing to decimal.
            get { if (dr == null) return 0; else { if (dr["usernum23"] == DBNull.Value) return 0; else return (decimal)dr["usernum23"]; } }
            set { if (dr != null) { dr["usernum23"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum23"); } }
        }
        /// <summary>
        ///    用户数量24
        /// </summary>
        public decimal UserNum24
        {
            // Last number getter; usernum24 returns 0 for a null dr or DBNull, otherwise the
            // stored decimal.
            get { if (dr == null) return 0; else { if (dr["usernum24"] == DBNull.Value) return 0; else return (decimal)dr["usernum24"]; } }
            // Writes usernum24 and reports it with the Decimal tag only when dr is non-null.
            set { if (dr != null) { dr["usernum24"] = value; AddChanged(FieldInfo.FieldDataType.Decimal, "usernum24"); } }
        }

    }
}
