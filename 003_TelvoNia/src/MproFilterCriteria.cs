/*
 * Stores one filter criterion as a database-backed item and turns it into readable text. Its
 * values live in the inherited row dr. GetFields, GetFieldInfo, GetVal and SetVal expose them by
 * lower-case name to the database layer. Each property setter calls AddChanged so that a later
 * Update writes the changed columns. CriteriaText builds a sentence from the field's caption, the
 * match type's wording and a translated value. GetValidMatchTypes lists the match types allowed
 * for a field type, each wrapped in MproMatchTypeInfo, which pairs the enum name with the text
 * from GetMatchTypeText.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace TelvoNia
{
	/// <summary>
	/// A criterion row holding a group number, a QCType flag value, a column name, a match type, a
	/// value type and a value string. The QC_ constants below are distinct powers of two, so
	/// several can be held together in QCType and tested as separate bits.
	/// </summary>
	public class MproFilterCriteria : MproItem
    {
        // QCType values
        public const int QC_INCLUDE = 1;
        public const int QC_EXCLUDE = 2;
        public const int QC_SYSZERO = 4;
        public const int QC_ANDLOGIC = 8;
        public const int QC_ORLOGIC = 16;
        public const int QC_QUERYSPEC = 32;
        public const int QC_NOTGENERIC = 64;
        /// <summary>
        /// Neither inserts nor loads a row. Call Create or Load before setting GroupNum, QCType,
        /// GenericField, Column or Value, because those setters write to dr without checking it for
        /// null.
        /// </summary>
        public MproFilterCriteria(MproAppEx_ a)
		{
            dataType = MproDataType.Criteria;
            MproAppEx = a;
        }
        /// <summary>
        /// Copies another criterion into a new stored record. Create must run first so that a row
        /// exists before the setters write to dr. Update then saves the copied values as changes.
        /// The copy gets its own identity, and Custom is not carried over.
        /// </summary>
        public MproFilterCriteria(MproFilterCriteria crit)
        {
            dataType = MproDataType.Criteria;
            MproAppEx = crit.MproAppEx;
            Create();
            GroupNum = crit.GroupNum;
            QCType = crit.QCType;
            GenericField = crit.GenericField;
            MatchType = crit.MatchType;
            Column = crit.Column;
            ValueType = crit.ValueType;
            Value = crit.Value;
            Update();
        }

        /// <summary>
        /// Passes Guid.Empty instead of a chosen id, so the database layer decides the new record's
        /// key.
        /// </summary>
        public override void Create()
        {
            MproAppEx.Database.InsertItem(this, Guid.Empty); 
        }

        /// <summary>
        /// Avoids a duplicate insert: if a record with this guid already exists, its data is loaded
        /// into this object instead.
        /// </summary>
        public override void Create(Guid guid)
        {
            if (Exists(guid))
            {
                Load(guid);
            }
            else
            {
                MproAppEx.Database.InsertItem(this, guid);
            }
        }

        /// <summary>
        /// Gives the storage type for each field name; names not handled here go to the base class.
        /// The match type and value type enums are stored as String columns holding the enum member
        /// name.
        /// </summary>
        public override FieldInfo GetFieldInfo(string name)
        {
            switch (name)
            {
                case "groupnum": return new FieldInfo(FieldInfo.FieldDataType.Int, "groupnum");
                case "qctype": return new FieldInfo(FieldInfo.FieldDataType.Int, "qctype");
                case "genericfield": return new FieldInfo(FieldInfo.FieldDataType.Int, "genericfield");
                case "matchtype": return new FieldInfo(FieldInfo.FieldDataType.String, "matchtype");
                case "col": return new FieldInfo(FieldInfo.FieldDataType.String, "col");
                case "valuetype": return new FieldInfo(FieldInfo.FieldDataType.String, "valuetype");
                case "value": return new FieldInfo(FieldInfo.FieldDataType.String, "value");
                default: return base.GetFieldInfo(name);
            }
        }

        /// <summary>
        /// Lists the seven field names the database layer reads and writes through GetVal and
        /// SetVal. "custom" is not among them, so Custom is reached only through its property.
        /// </summary>
        public override ArrayList GetFields()
        {
            ArrayList arr = new ArrayList();
            arr.Add("groupnum");
            arr.Add("qctype");
            arr.Add("genericfield");
            arr.Add("matchtype");
            arr.Add("col");
            arr.Add("valuetype");
            arr.Add("value");
            return arr;
        }

        /// <summary>
        /// Returns the enum properties as enum values, not as their stored strings. An unknown name
        /// returns null.
        /// </summary>
        public override object GetVal(string name)
        {
            switch (name)
            {
                case "groupnum": return GroupNum;
                case "qctype": return QCType;
                case "genericfield": return GenericField;
                case "matchtype": return MatchType;
                case "col": return Column;
                case "valuetype": return ValueType;
                case "value": return Value;
            }
            return null;
        }

        /// <summary>
        /// Ints are unboxed directly, so val must be a boxed int; a long or a string there throws
        /// InvalidCastException. The enum fields accept either the member name as a string, parsed
        /// with Enum.Parse (which throws ArgumentException for an unknown name), or an enum value.
        /// Names not listed are ignored without error.
        /// </summary>
        public override void SetVal(string name, object val)
        {
            switch (name)
            {
                case "groupnum": GroupNum = (int)val; break;
                case "qctype": QCType = (int)val; break;
                case "genericfield": GenericField = (int)val; break;
                // Example: both "QCM_EQUAL" and MproFilterMatchType.QCM_EQUAL give the same
                // MatchType. A null val throws NullReferenceException at GetType.
                case "matchtype": if (val.GetType() == typeof(string)) MatchType = (MproFilterMatchType)Enum.Parse(typeof(MproFilterMatchType), (string)val); else MatchType = (MproFilterMatchType)val; break;
                case "col": Column = (string)val; break;
                case "valuetype": if (val.GetType() == typeof(string)) ValueType = (MproCriteriaValueType)Enum.Parse(typeof(MproCriteriaValueType), (string)val); else ValueType = (MproCriteriaValueType)val; break;
                case "value": Value = (string)val; break;
            }
        }

        public override void Load(Guid guid)
        {
            MproAppEx.Database.LoadItem(this, guid);
        }

        public override void Update()
        {
            MproAppEx.Database.UpdateItem(this);
        }

        /// <summary>
        /// Reads 0 when no row is loaded. The setter records the column with AddChanged so that
        /// Update includes it.
        /// </summary>
        public int GroupNum
        {
            get { if (dr == null) return 0; else return (int)dr["groupnum"]; }
            set
            {
                dr["groupnum"] = value;
                AddChanged(FieldInfo.FieldDataType.Int, "groupnum");
            }
        }

        public int QCType
        {
            get { if (dr == null) return 0; else return (int)dr["qctype"]; }
            set
            {
                dr["qctype"] = value;
                AddChanged(FieldInfo.FieldDataType.Int, "qctype");
            }
        }

        public int GenericField
        {
            get { if (dr == null) return 0; else return (int)dr["genericfield"]; }
            set
            {
                dr["genericfield"] = value;
                AddChanged(FieldInfo.FieldDataType.Int, "genericfield");
            }
        }

        /// <summary>
        /// Stored as the enum name, for example QCM_GT is kept as "QCM_GT" and parsed back on each
        /// read. The getter gives QCM_UNKNOWN without a row, and the setter does nothing without a
        /// row.
        /// </summary>
        public MproFilterMatchType MatchType
        {
            get { if (dr == null) return MproFilterMatchType.QCM_UNKNOWN; else return (MproFilterMatchType)Enum.Parse(typeof(MproFilterMatchType), (string)dr["matchtype"]); }
            set
            {
                if (dr != null)
                {
                    dr["matchtype"] = value.ToString();
                    AddChanged(FieldInfo.FieldDataType.String, "matchtype");
                }
            }
        }

        public string Column
        {
            // Returns an empty string when there is no row. CriteriaText compares this value
            // against config field names and checks it for a "calc_" prefix.
            get { if (dr == null) return ""; else { string s = (string)dr["col"]; return s; } }
            set
            {
                dr["col"] = value;
                AddChanged(FieldInfo.FieldDataType.String, "col");
            }
        }

        /// <summary>
        /// Defaults to Int when no row is loaded. Like MatchType, it is kept as the enum name and
        /// the setter is skipped when there is no row.
        /// </summary>
        public MproCriteriaValueType ValueType
        {
            get { if (dr == null) return MproCriteriaValueType.Int; else return (MproCriteriaValueType)Enum.Parse(typeof(MproCriteriaValueType), (string)dr["valuetype"]); }
            set
            {
                if (dr != null)
                {
                    dr["valuetype"] = value.ToString();
                    AddChanged(FieldInfo.FieldDataType.String, "valuetype");
                }
            }
        }

        /// <summary>
        /// Holds the criterion value as text in a format set by ValueType: a Guid string for Choice
        /// and some Object columns, or a 14-digit yyyyMMddHHmmss stamp for Date.
        /// </summary>
        public string Value
        {
            get { if (dr == null) return ""; else return (string)dr["value"]; }
            set
            {
                dr["value"] = value;
                AddChanged(FieldInfo.FieldDataType.String, "value");
            }
        }

        /// <summary>
        /// Reads and writes the "custom" column directly. It does not go through GetFields or
        /// GetVal.
        /// </summary>
        public bool Custom
        {
            get { if (dr == null) return false; else return (bool)dr["custom"]; }
            set
            {
                if (dr != null)
                {
                    dr["custom"] = value;
                    AddChanged(FieldInfo.FieldDataType.Bool, "custom");
                }
            }
        }

        /// <summary>
        /// Builds "&lt;field caption&gt; &lt;match text&gt; &lt;value&gt;". For example, Column
        /// "priority" with config caption "Priority", MatchType QCM_GT, ValueType Int and Value "3"
        /// gives "Priority Greater Than 3". A column with no caption and no calc_ prefix shows its
        /// raw name.
        /// </summary>
        public string CriteriaText
        {
            get
            {
                string fldname = this.Column;
                // Any failure while loading or parsing the goalfields config is swallowed, and
                // fldname stays the column name. The loop does not stop at the first match, so if
                // several field nodes share the name, the caption of the last one wins.
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(MproAppEx.Database.GetConfig("goalfields", "*", "*"));
                    foreach (XmlNode node in doc.DocumentElement.SelectSingleNode("fields").SelectNodes("field"))
                    {
                        if (node.Attributes["name"].Value == fldname)
                        {
                            if (node.SelectSingleNode("caption") != null)
                            {
                                fldname = node.SelectSingleNode("caption").InnerText;
                            }
                        }
                    }
                }
                catch
                {
                }
                // Used only when no caption changed the name. The text after "calc_" is parsed as
                // a Guid and the calculated field's caption is loaded from it. This block is
                // outside any try, so a malformed Guid there throws FormatException out of the
                // getter.
                if (fldname == this.Column)
                {
                    if (fldname.StartsWith("calc_"))
                    {
                        MproCalcField fld = new MproCalcField(MproAppEx);
                        Guid guid = new Guid(fldname.Substring(5));
                        fld.Load(guid);
                        fldname = fld.Caption;
                    }
                }
                string s = fldname + " " + GetMatchTypeText(MatchType);
                string val = Value;
                // If any lookup or parse here fails, the exception is swallowed and the raw stored
                // value is shown.
                try
                {
                    switch (ValueType)
                    {
                        case MproCriteriaValueType.Object:
                            // Only the five listed columns are translated: "who", "whosource" and
                            // "creator" to resource initials, "goal" and "strategiclink" to a goal
                            // title. Any other Object column shows its stored string.
                            switch (Column)
                            {
                                case "who": 
                                case "whosource":
                                case "creator": 
                                    val = MproAppEx.Database.GetResourceInitialsFromGuid(new Guid(val));
                                    break;
                                case "goal":
                                case "strategiclink":
                                    val = MproAppEx.Database.GetGoalTitle(new Guid(val));
                                    break;
                            }
                            break;
                        case MproCriteriaValueType.Choice:
                            val = MproAppEx.Database.GetChoiceText(new Guid(val));
                            break;
                        case MproCriteriaValueType.Date:
                            // Turns the 14-digit stored stamp into a short date string. The null
                            // format provider means the current culture decides the date layout.
                            val = DateTime.ParseExact(val, "yyyyMMddHHmmss", null).ToString("d");
                            break;
                        // Int, Float, Interval and String values are shown exactly as stored.
                        case MproCriteriaValueType.Int:
                            break;
                        case MproCriteriaValueType.Float:
                            break;
                        case MproCriteriaValueType.Interval:
                            break;
                        case MproCriteriaValueType.String:
                            break;
                    }
                }
                catch
                {
                }
                s += " " + val;
                return s;
            }
        }

        /// <summary>
        /// Returns MproMatchTypeInfo entries in a fixed order for the given field type. A field
        /// type not listed, such as one without a case below, gets an empty list. The result
        /// depends only on fieldType, not on this criterion's stored data.
        /// </summary>
        public ArrayList GetValidMatchTypes(MproFieldType fieldType)
        {
            ArrayList arr = new ArrayList();
            switch (fieldType)
            {
                case MproFieldType.DFT_CHOICE:
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_EQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_NOTEQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_LT));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_GT));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_LTEQ));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_GE));
                    break;
                case MproFieldType.DFT_ID:
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_EQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_NOTEQUAL));
                    break;
                case MproFieldType.DFT_VSTRING:
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_EQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_NOTEQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_CONTAINS));
                    break;
                // Dates offer the six comparisons plus five relative forms that GetMatchTypeText
                // words as "within the next", "within the last", or earlier or later than today's
                // date plus or minus a value.
                case MproFieldType.DFT_DATE:
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_EQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_NOTEQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_LT));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_GT));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_LTEQ));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_GE));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_WITHIN));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_WITHINLAST));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_BEYOND));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_BEFOREFROM));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_BEFOREPRIOR));
                    break;
                case MproFieldType.DFT_REAL:
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_EQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_NOTEQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_LT));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_GT));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_LTEQ));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_GE));
                    break;
                // Score fields add threshold, colour, existence and alert tests to the six
                // comparisons, for twelve entries in all.
                case MproFieldType.DFT_SCORE:
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_EQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_NOTEQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_LT));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_GT));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_LTEQ));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_GE));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_SCORE_LESSTHAN33));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_SCORE_LESSTHAN66));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_SCORE_RED));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_SCORE_YELLOW));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_SCOREEXISTS));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_ALERTEXISTS));
                    break;
                // List-valued fields take equality, contains, empty and not-empty tests, plus
                // three lead or responsible person tests.
                case MproFieldType.DFT_ARRAY:
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_EQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_NOTEQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_CONTAINS));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_EMPTY));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_NOTEMPTY));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_NOTLEADLOGIN));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_RESPONSIBLE));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_LEADPERSON));
                    break;
                case MproFieldType.DFT_BOOL:
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_TRUE));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_FALSE));
                    break;
                case MproFieldType.DFT_INTERVAL:
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_EQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_NOTEQUAL));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_LT));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_GT));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_LTEQ));
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_GE));
                    break;
                // Only strategic alignment is offered here.
                case MproFieldType.DFT_STRATEGICID:
                    arr.Add(new MproMatchTypeInfo(MproFilterMatchType.QCM_STRATEGICALIGN));
                    break;
            }
            return arr;
        }

        /// <summary>
        /// Static, so MproMatchTypeInfo can use it without a criterion instance. Any match type
        /// without a case falls back to its enum identifier, for example a member not listed
        /// returns its own name such as "QCM_UNKNOWN".
        /// </summary>
        public static string GetMatchTypeText(MproFilterMatchType matchType)
        {
            switch (matchType)
            {
                case MproFilterMatchType.QCM_EXISTS:        return "Exists";
                case MproFilterMatchType.QCM_EQUAL:        return "Equal";
                case MproFilterMatchType.QCM_NOTEQUAL:        return "Not Equal";
                case MproFilterMatchType.QCM_CONTAINS:        return "Contains the Text";
                case MproFilterMatchType.QCM_LT:        return "Less Than";
                case MproFilterMatchType.QCM_GT:        return "Greater Than";
                case MproFilterMatchType.QCM_LTEQ:        return "Less Than or Equal To";
                case MproFilterMatchType.QCM_GE:        return "Greater Than or Equal To";
                case MproFilterMatchType.QCM_EQUALSYS:        return "Is a Special Object";
                case MproFilterMatchType.QCM_NOTEQUALSYS:        return "Is Not a Special Object";
                case MproFilterMatchType.QCM_OBJSTATEQ:        return "Status is Equal To";
                case MproFilterMatchType.QCM_OBJSTATNE:        return "Status is Not Equal To";
                case MproFilterMatchType.QCM_EQCURRENT:        return "Is Current Object";
                case MproFilterMatchType.QCM_NECURRENT:        return "Is Not Current Object";
                case MproFilterMatchType.QCM_WITHIN:        return "Within the next";
                case MproFilterMatchType.QCM_BEYOND:        return "Later Than: Today's Date plus";
                case MproFilterMatchType.QCM_WITHINLAST:        return "Within the last";
                case MproFilterMatchType.QCM_NOTLINKED:        return "Not Linked";
                case MproFilterMatchType.QCM_MEMBER:        return "Includes a Member of Team";
                case MproFilterMatchType.QCM_NOTMEMBER:        return "Does Not Include a Member of Team";
                case MproFilterMatchType.QCM_BEFOREPRIOR:        return "Earlier Than: Today's Date minus";
                case MproFilterMatchType.QCM_BEFOREFROM:        return "Earlier Than: Today's Date plus";
                case MproFilterMatchType.QCM_NOTLOGIN:        return "Not Equal to Logged in Person";
                case MproFilterMatchType.QCM_EMPTY:        return "List is Empty";
                case MproFilterMatchType.QCM_NOTEMPTY:        return "List is Not Empty";
                case MproFilterMatchType.QCM_ISREVIEW:        return "Is Marked for Review";
                case MproFilterMatchType.QCM_ONLY:        return "Only";
                case MproFilterMatchType.QCM_ISRESOURCEALLOC:        return "Is Marked for Resource Allocation";
                case MproFilterMatchType.QCM_ISTODAYSPLAN:        return "Marked for Today's Calendar";
                case MproFilterMatchType.QCM_SCORE_YELLOW:        return "Score - is yellow";
                case MproFilterMatchType.QCM_SCORE_RED:        return "Score - is red";
                case MproFilterMatchType.QCM_SCORE_LESSTHAN33:        return "Score - less than 33";
                case MproFilterMatchType.QCM_SCORE_LESSTHAN66:        return "Score - less than 66";
                case MproFilterMatchType.QCM_RESPONSIBLE:        return "Lead Person Equals";
                case MproFilterMatchType.QCM_NOTLEADLOGIN:        return "Lead Equal to logged in person";
                case MproFilterMatchType.QCM_LEADPERSON:        return "Lead Equal to Active User";
                case MproFilterMatchType.QCM_ISSTRATEGIC:        return "Strategic Goal Equals";
                case MproFilterMatchType.QCM_STRATEGICALIGN:        return "Strategic Alignment";
                case MproFilterMatchType.QCM_SCOREEXISTS:        return "Score - exists";
                case MproFilterMatchType.QCM_ALERTEXISTS:        return "Has Alerts";
                case MproFilterMatchType.QCM_TRUE:        return "True";
                case MproFilterMatchType.QCM_FALSE:        return "False";
                default:  return matchType.ToString();
            }
        }
    }

    /// <summary>
    /// Pairs a match type's enum name with its display wording, for example QCM_LTEQ gives Value
    /// "QCM_LTEQ" and Text "Less Than or Equal To".
    /// </summary>
    public class MproMatchTypeInfo
    {
        private MproFilterMatchType val;
        private string text;
        /// <summary>
        /// The text is looked up once, here. Value keeps the same name format as the stored
        /// matchtype column, so it can be passed straight to SetVal("matchtype", ...) and parsed
        /// back.
        /// </summary>
        public MproMatchTypeInfo(MproFilterMatchType mt)
        {
            val = mt;
            text = MproFilterCriteria.GetMatchTypeText(val);
        }
        public string Value
        {
            get { return val.ToString(); }
        }
        public string Text
        {
            get { return text; }
        }
    }
}
