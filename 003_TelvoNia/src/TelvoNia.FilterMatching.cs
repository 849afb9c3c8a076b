/*
 * Decides whether a data row passes a filter criterion and prunes data sets down to the rows that
 * pass. MatchesCriteria switches on the criterion's match type, then usually on its value type,
 * and compares the row's cell (or a calc field computed from the row) with the criterion's text
 * value. For goal rows outside a flat list, a row that fails gets a second chance if any
 * descendant returned by GetSubGoals matches, and each such ancestor is recorded in the shared
 * MproAppEx.BridgeGoals list. The FilterDataSet overloads and StrategicGoalFilter walk the first
 * table of a DataSet from the last row to the first and remove the rows whose match test returns
 * false; the public overload hands goal sets to FilterGoals instead. Many setup problems, such as
 * a missing column, are reported through ShowError and count as no match.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace TelvoNia
{
    public partial class TelvoNia
    {
        /// <summary>
        /// Returns true when the row satisfies the single criterion crit. DataType and flatList
        /// only decide whether the descendant fallback at the end runs: it runs for goal rows in
        /// non-flat lists. visible and hidedone are only forwarded to GetSubGoals, so the
        /// descendant search sees the same subset of goals as the caller's view. Several branches
        /// return early (missing column, calc-field exceptions, unknown match type), and those
        /// returns skip the descendant fallback entirely.
        /// </summary>
        private bool MatchesCriteria(MproDataType DataType, DataRow dr, MproFilterCriteria crit, bool visible, bool hidedone, bool flatList)
        {
            // Stays false unless a branch proves a match; branches that cannot read or parse a
            // value usually leave it untouched, so a failure reads as no match. The locals below
            // are shared scratch variables reused by many cases.
            bool result = false;
            Guid guidCalcField;
            object oV;
            TimeSpan tsV;
            TimeSpan tsV2;
            decimal decV;
            decimal decV2;
            Exception ex;
            decimal floatV;
            DateTime dtpriorAndNow;
            DateTime dtV;
            DateTime dtV2;
            DateTime dtV3;
            DateTime dtV4;
            string xml;
            Guid work1;
            Guid work2;
            int nAlerts;
            DataSet dsSubs;
            

            switch (crit.MatchType)
            {
                // An unset match type accepts every row immediately, before any column is read, so
                // it never starts the descendant search or touches BridgeGoals.
                case MproFilterMatchType.QCM_UNKNOWN:
                    return true;

                case MproFilterMatchType.QCM_FALSE:
                    // this is a simple column to boolean switch test
                    if (!dr.Table.Columns.Contains(crit.Column))
                    {
                        // A missing column is reported and returns false at once, so the row is
                        // rejected even if one of its descendants would have matched.
                        MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                        return result;
                    }
                    try
                    {
                        // The cell must unbox as bool. A DBNull or non-bool cell throws, the
                        // exception is swallowed and result stays false, so an empty cell does not
                        // count as false here.
                        result = (!((bool)(dr[crit.Column])));
                    }
                    catch
                    {
                    }
                    break;

                case MproFilterMatchType.QCM_TRUE:
                    // this is a simple column to boolean switch test
                    if (!dr.Table.Columns.Contains(crit.Column))
                    {
                        MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                        return result;
                    }
                    try
                    {
                        // Same unboxing rule as the false test, so a DBNull cell leaves the row
                        // unmatched for both QCM_TRUE and QCM_FALSE.
                        result = (bool)(dr[crit.Column]);
                    }
                    catch
                    {
                    }
                    break;

                case MproFilterMatchType.QCM_EXISTS:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_EQUAL:
                case MproFilterMatchType.QCM_NOTEQUAL:
                    // any attribute can automatically be used in a linked via calcfield
                    if (crit.Column.StartsWith("calc_"))
                    {
                        // A column named calc_ followed by GUID text selects a calculated field
                        // instead of a table column. The field is loaded by that id and evaluated
                        // against this row, and the comparison follows the field's declared data
                        // type rather than crit.ValueType.
                        try
                        {
                            MproCalcField mcf = new MproCalcField(mproAppEx);
                            // Substring(5) drops the five-character calc_ prefix; if what remains
                            // is not GUID text, the constructor throws and control lands in the
                            // catch below.
                            guidCalcField = new Guid(crit.Column.Substring(5));
                            mcf.Load(guidCalcField);

                            // When the calc field yields null the inner block is skipped, so
                            // result stays false for EQUAL and, because the inversion sits inside
                            // the same block, for NOTEQUAL as well.
                            oV = mcf.GetValue(dr);
                            if (oV != null)
                            {
                                switch (mcf.FieldDataType)
                                {
                                    case MproCalcField.CalcFieldDataType.Date:
                                        // Exact timestamp equality. The criterion text uses the
                                        // yyyyMMddHHmmss pattern and is parsed with the current
                                        // culture because the provider is null, so unlike the
                                        // plain Date column case there is no whole-day window.
                                        result = ((DateTime)oV == DateTime.ParseExact(crit.Value, "yyyyMMddHHmmss", null));
                                        break;

                                    case MproCalcField.CalcFieldDataType.Duration:
                                        // Both sides go through FromDurationString with
                                        // MproDataType.Goal, so the calc field must return its
                                        // duration as a string in the same form as the criterion
                                        // value; a non-string value makes the cast throw into the
                                        // catch.
                                        tsV = MproItem.FromDurationString(MproDataType.Goal, crit.Value);
                                        tsV2 = MproItem.FromDurationString(MproDataType.Goal, (string)oV);
                                        result = (tsV == tsV2);
                                        break;

                                    case MproCalcField.CalcFieldDataType.Int:
                                    case MproCalcField.CalcFieldDataType.Decimal:
                                        // Int and Decimal fields are both compared as decimal, so
                                        // a criterion of 5 equals a field value of 5 or 5.0.
                                        decV = Convert.ToDecimal(crit.Value);
                                        decV2 = Convert.ToDecimal(oV);
                                        result = (decV == decV2);
                                        break;
                                }
                                // A calc field data type not handled above leaves result false,
                                // and this inversion turns that into true for NOTEQUAL.
                                if (crit.MatchType == MproFilterMatchType.QCM_NOTEQUAL)
                                    result = !result;
                            }
                        }
                        catch (Exception calcEx)
                        {
                            ex = calcEx;
                            mproAppEx.ShowError(ex);
                            // Any failure while loading, evaluating or comparing the calc field is
                            // shown to the user and ends evaluation as a non-match, bypassing the
                            // descendant search at the end.
                            return false;
                        }
                        break;
                    }

                    // this is a simple column to data test
                    // requires logic per ValueType (not done here on Dt)
                    if (!dr.Table.Columns.Contains(crit.Column))
                    {
                        MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                        return result;
                    }
                    // From here the cell is read directly and interpreted according to the
                    // criterion's value type; a value type not listed leaves result false before
                    // the inversion.
                    switch (crit.ValueType)
                    {
                        case MproCriteriaValueType.Object:
                            // Object criteria are keyed by column name; a column not listed here
                            // leaves result false.
                            switch (crit.Column)
                            {
                                case "who":
                                    // Substring test on the who text, ordinal and case-sensitive,
                                    // so a criterion of ab matches a cell of cab. The cast is
                                    // outside any try, so a DBNull cell throws to the caller.
                                    result = ((string)dr[crit.Column]).Contains(crit.Value);
                                    break;

                                case "creator":
                                    try
                                    {
                                        // Creator, whosource and goal cells hold GUIDs. A DBNull
                                        // cell or criterion text that is not a GUID is swallowed
                                        // and leaves result false.
                                        result = ((Guid)dr[crit.Column] == new Guid(crit.Value));
                                    }
                                    catch
                                    {
                                    }
                                    break;

                                case "whosource":
                                    try
                                    {
                                        result = ((Guid)dr[crit.Column] == new Guid(crit.Value));
                                    }
                                    catch
                                    {
                                    }
                                    break;

                                case "goal":
                                    try
                                    {
                                        result = ((Guid)dr[crit.Column] == new Guid(crit.Value));
                                    }
                                    catch
                                    {
                                    }
                                    break;
                            }
                            break;

                        case MproCriteriaValueType.Choice:
                            guidCalcField = new Guid(crit.Value);
                            // Choice values are stored as GUIDs, so equality compares the chosen
                            // option's id. Neither the GUID parse nor the cast is inside a try
                            // here, so failures propagate.
                            result = (guidCalcField == (Guid)dr[crit.Column]);
                            break;

                        case MproCriteriaValueType.String:
                            // C# string equality is ordinal and case-sensitive, so Open does not
                            // equal open; a DBNull cell throws on the cast.
                            result = (crit.Value == (string)dr[crit.Column]);
                            break;

                        case MproCriteriaValueType.Int:
                            try
                            {
                                // The cell must be a boxed int exactly. A long or decimal cell
                                // fails the unboxing just like an unparseable criterion does,
                                // leaving result false.
                                result = (Convert.ToInt32(crit.Value) == (int)dr[crit.Column]);
                            }
                            catch
                            {
                            }
                            break;

                        // When either conversion fails, the row matches neither EQUAL nor
                        // NOTEQUAL.
                        case MproCriteriaValueType.Float:
                            decV = 0M;
                            floatV = 0M;
                            try
                            {
                                decV = Convert.ToDecimal(crit.Value);
                                floatV = ((decimal)dr[crit.Column]);
                                result = (decV == floatV);
                            }
                            catch
                            {
                                // the inversion below turns this into false for NOTEQUAL
                                result = (crit.MatchType == MproFilterMatchType.QCM_NOTEQUAL);
                            }
                            break;

                        case MproCriteriaValueType.Date:
                            // exact match is required here
                            try
                            {
                                // Only the calendar day of the criterion counts; its time of day
                                // is discarded by the two bounds built next.
                                dtV = DateTime.ParseExact(crit.Value, "yyyyMMddHHmmss", null);
                                // The window runs from local midnight to 23:59:59 of that day, and
                                // each bound is converted to UTC because ToUniversalTime treats
                                // these constructed values as local time, so the cell is expected
                                // to hold UTC. The upper bound has zero milliseconds, so a cell at
                                // 23:59:59.5 local time falls outside.
                                dtV2 = (new DateTime(dtV.Year, dtV.Month, dtV.Day, 0, 0, 0, 0)).ToUniversalTime();
                                dtV3 = (new DateTime(dtV.Year, dtV.Month, dtV.Day, 0x17, 0x3b, 0x3b, 0)).ToUniversalTime();
                                dtV4 = (DateTime)dr[crit.Column];
                                result = ((dtV4 >= dtV2) && (dtV4 <= dtV3));
                            }
                            catch
                            {
                            }
                            break;

                        case MproCriteriaValueType.Interval:
                            tsV = MproItem.FromDurationString(MproDataType.Goal, crit.Value);
                            // Interval cells store a tick count as a long; one hour is
                            // 36,000,000,000 ticks (10,000,000 per second times 3,600). The cast
                            // and FromDurationString are outside any try, so a DBNull cell throws
                            // to the caller.
                            tsV2 = new TimeSpan((long)dr[crit.Column]);
                            result = (tsV2 == tsV);
                            break;
                    }
                    // This inversion also turns a result that stayed false after a swallowed cast
                    // failure into true. A criterion value that cannot be parsed therefore makes
                    // NOTEQUAL match, except in the Float case.
                    if (crit.MatchType == MproFilterMatchType.QCM_NOTEQUAL)
                        result = !result;
                    break;

                case MproFilterMatchType.QCM_CONTAINS:
                    // this is a simple column to string test (contains)
                    if (!dr.Table.Columns.Contains(crit.Column))
                    {
                        MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                        return result;
                    }
                    try
                    {
                        // String.Contains is ordinal and case-sensitive, so a cell of Budget
                        // review contains review but not Review. A DBNull cell fails the cast and
                        // the row does not match.
                        result = ((string)(dr[crit.Column])).Contains(crit.Value);
                    }
                    catch
                    {
                    }
                    break;

                case MproFilterMatchType.QCM_LT:
                    // any attribute can automatically be used in a linked via calcfield
                    if (crit.Column.StartsWith("calc_"))
                    {
                        try
                        {
                            // Same calc_ lookup as the equality branch. Ordering tests have no
                            // inversion, so a null calc value or an unhandled field type simply
                            // leaves result false.
                            MproCalcField mcf = new MproCalcField(mproAppEx);
                            guidCalcField = new Guid(crit.Column.Substring(5));
                            mcf.Load(guidCalcField);

                            oV = mcf.GetValue(dr);
                            if (oV != null)
                            {
                                switch (mcf.FieldDataType)
                                {
                                    case MproCalcField.CalcFieldDataType.Date:
                                        // The calc value must be strictly earlier than the exact
                                        // criterion timestamp, with no day window. A parse failure
                                        // goes to the catch, which reports it and returns false.
                                        result = ((DateTime)oV < DateTime.ParseExact(crit.Value, "yyyyMMddHHmmss", null));
                                        break;

                                    case MproCalcField.CalcFieldDataType.Duration:
                                        tsV = MproItem.FromDurationString(MproDataType.Goal, crit.Value);
                                        tsV2 = MproItem.FromDurationString(MproDataType.Goal, (string)oV);
                                        result = (tsV2 < tsV);
                                        break;

                                    case MproCalcField.CalcFieldDataType.Int:
                                    case MproCalcField.CalcFieldDataType.Decimal:
                                        decV = Convert.ToDecimal(crit.Value);
                                        decV2 = Convert.ToDecimal(oV);
                                        // The field value sits on the left: with a criterion of
                                        // 10, a field value of 9.5 matches and 10 does not.
                                        result = (decV2 < decV);
                                        break;
                                }
                            }
                        }
                        catch (Exception calcEx)
                        {
                            ex = calcEx;
                            mproAppEx.ShowError(ex);
                            return false;
                        }
                        break;
                    }

                    // array of sort order values indexed by choice!!!
                    // note: LT only supports choice, float, date, and interval
                    if (!dr.Table.Columns.Contains(crit.Column))
                    {
                        MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                        return result;
                    }
                    switch (crit.ValueType)
                    {
                        case MproCriteriaValueType.Choice:
                            try
                            {
                                // Choices are ordered by the index GetChoiceIndex returns for each
                                // GUID, not by the GUID itself, so less-than means earlier in that
                                // choice order. A cast or parse failure leaves result false.
                                result = (GetChoiceIndex((Guid)dr[crit.Column])
                                            < GetChoiceIndex(new Guid(crit.Value)));
                            }
                            catch
                            {
                            }
                            break;

                        case MproCriteriaValueType.Float:
                            floatV = 0M;
                            try
                            {
                                // If the criterion value cannot be parsed, result stays false.
                                // The cell cast below is outside the try, so a DBNull
                                // cell throws.
                                floatV = Convert.ToDecimal(crit.Value);
                            }
                            catch
                            {
                                break;
                            }
                            result = (((decimal)dr[crit.Column]) < floatV);
                            break;

                        case MproCriteriaValueType.Date:
                            // Compares against the exact criterion timestamp, not the whole-day
                            // window used for equality, so a criterion at noon accepts a cell at
                            // 11:00 on the same day. Neither the cast nor the parse is inside a
                            // try, so a DBNull cell or a malformed criterion throws to the caller.
                            result = (((DateTime)dr[crit.Column])
                                        < DateTime.ParseExact(crit.Value, "yyyyMMddHHmmss", null));
                            break;

                        case MproCriteriaValueType.Interval:
                            // Same tick interpretation as the equality branch: a cell of
                            // 18,000,000,000 ticks (30 minutes) is less than a one-hour criterion.
                            tsV = MproItem.FromDurationString(MproDataType.Goal, crit.Value);
                            tsV2 = new TimeSpan((long)dr[crit.Column]);
                            result = (tsV2 < tsV);
                            break;

                        default:
                            MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_GT:
                    // any attribute can automatically be used in a linked via calcfield
                    if (crit.Column.StartsWith("calc_"))
                    {
                        // Mirror of the less-than calc branch with a strict greater-than; a null
                        // value or an unhandled field type leaves result false.
                        try
                        {
                            MproCalcField mcf = new MproCalcField(mproAppEx);
                            guidCalcField = new Guid(crit.Column.Substring(5));
                            mcf.Load(guidCalcField);

                            oV = mcf.GetValue(dr);
                            if (oV != null)
                            {
                                switch (mcf.FieldDataType)
                                {
                                    case MproCalcField.CalcFieldDataType.Date:
                                        result = ((DateTime)oV > DateTime.ParseExact(crit.Value, "yyyyMMddHHmmss", null));
                                        break;

                                    case MproCalcField.CalcFieldDataType.Duration:
                                        tsV = MproItem.FromDurationString(MproDataType.Goal, crit.Value);
                                        tsV2 = MproItem.FromDurationString(MproDataType.Goal, (string)oV);
                                        result = (tsV2 > tsV);
                                        break;

                                    case MproCalcField.CalcFieldDataType.Int:
                                    case MproCalcField.CalcFieldDataType.Decimal:
                                        decV = Convert.ToDecimal(crit.Value);
                                        decV2 = Convert.ToDecimal(oV);
                                        // With a criterion of 10, a field value of 10.5 matches
                                        // and 10 does not.
                                        result = (decV2 > decV);
                                        break;
                                }
                            }
                        }
                        catch (Exception calcEx)
                        {
                            ex = calcEx;
                            mproAppEx.ShowError(ex);
                            return false;
                        }
                        break;
                    }

                    if (!dr.Table.Columns.Contains(crit.Column))
                    {
                        MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                        return result;
                    }
                    // array of sort order values indexed by choice!!!
                    switch (crit.ValueType)
                    {
                        case MproCriteriaValueType.Choice:
                            try
                            {
                                // The row's option must come later in the choice order than the
                                // criterion's option; equal positions do not match.
                                result = (GetChoiceIndex((Guid)dr[crit.Column])
                                            > GetChoiceIndex(new Guid(crit.Value)));
                            }
                            catch
                            {
                            }
                            break;

                        case MproCriteriaValueType.Float:
                            floatV = 0M;
                            try
                            {
                                // As in the less-than branch, an unparseable criterion leaves
                                // result false through the break out of the value-type switch,
                                // while the cell cast further down is outside the try.
                                floatV = Convert.ToDecimal(crit.Value);
                            }
                            catch
                            {
                                break;
                            }
                            result = (((decimal)dr[crit.Column]) > floatV);
                            break;

                        case MproCriteriaValueType.Date:
                            // Strictly after the exact criterion timestamp; a cell equal to it
                            // does not match.
                            result = (((DateTime)dr[crit.Column])
                                        > DateTime.ParseExact(crit.Value, "yyyyMMddHHmmss", null));
                            break;

                        case MproCriteriaValueType.Interval:
                            tsV = MproItem.FromDurationString(MproDataType.Goal, crit.Value);
                            // A cell of exactly the criterion's duration fails this strict test
                            // but passes the greater-or-equal one.
                            tsV2 = new TimeSpan((long)dr[crit.Column]);
                            result = (tsV2 > tsV);
                            break;

                        default:
                            MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_LTEQ:
                    // any attribute can automatically be used in a linked via calcfield
                    if (crit.Column.StartsWith("calc_"))
                    {
                        // Inclusive version of the less-than calc branch, so equal values now
                        // match.
                        try
                        {
                            MproCalcField mcf = new MproCalcField(mproAppEx);
                            guidCalcField = new Guid(crit.Column.Substring(5));
                            mcf.Load(guidCalcField);

                            oV = mcf.GetValue(dr);
                            if (oV != null)
                            {
                                switch (mcf.FieldDataType)
                                {
                                    case MproCalcField.CalcFieldDataType.Date:
                                        result = ((DateTime)oV <= DateTime.ParseExact(crit.Value, "yyyyMMddHHmmss", null));
                                        break;

                                    case MproCalcField.CalcFieldDataType.Duration:
                                        tsV = MproItem.FromDurationString(MproDataType.Goal, crit.Value);
                                        tsV2 = MproItem.FromDurationString(MproDataType.Goal, (string)oV);
                                        result = (tsV2 <= tsV);
                                        break;

                                    case MproCalcField.CalcFieldDataType.Int:
                                    case MproCalcField.CalcFieldDataType.Decimal:
                                        decV = Convert.ToDecimal(crit.Value);
                                        decV2 = Convert.ToDecimal(oV);
                                        // With a criterion of 10, field values of 10 and 9.5 match
                                        // and 10.5 does not.
                                        result = (decV2 <= decV);
                                        break;
                                }
                            }
                        }
                        catch (Exception calcEx)
                        {
                            ex = calcEx;
                            mproAppEx.ShowError(ex);
                            return false;
                        }
                        break;
                    }

                    if (!dr.Table.Columns.Contains(crit.Column))
                    {
                        MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                        return result;
                    }
                    // array of sort order values indexed by choice!!!
                    switch (crit.ValueType)
                    {
                        case MproCriteriaValueType.Choice:
                            try
                            {
                                // Matches the criterion's own option and every option earlier in
                                // the choice order.
                                result = (GetChoiceIndex((Guid)dr[crit.Column])
                                            <= GetChoiceIndex(new Guid(crit.Value)));
                            }
                            catch
                            {
                            }
                            break;

                        case MproCriteriaValueType.Float:
                            floatV = 0M;
                            try
                            {
                                // Follows the same rule as the other ordering branches: a parse
                                // failure leaves result false.
                                floatV = Convert.ToDecimal(crit.Value);
                            }
                            catch
                            {
                                break;
                            }
                            result = (((decimal)dr[crit.Column]) <= floatV);
                            break;

                        case MproCriteriaValueType.Date:
                            // Inclusive exact-timestamp bound, so a cell equal to the criterion
                            // timestamp matches.
                            result = (((DateTime)dr[crit.Column])
                                        <= DateTime.ParseExact(crit.Value, "yyyyMMddHHmmss", null));
                            break;

                        case MproCriteriaValueType.Interval:
                            tsV = MproItem.FromDurationString(MproDataType.Goal, crit.Value);
                            tsV2 = new TimeSpan((long)dr[crit.Column]);
                            result = (tsV2 <= tsV);
                            break;

                        default:
                            MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_GE:
                    // any attribute can be automatically used in a linked via calcfield
                    if (crit.Column.StartsWith("calc_"))
                    {
                        try
                        {
                            // Inclusive version of the greater-than calc branch.
                            MproCalcField mcf = new MproCalcField(mproAppEx);
                            guidCalcField = new Guid(crit.Column.Substring(5));
                            mcf.Load(guidCalcField);

                            oV = mcf.GetValue(dr);
                            if (oV != null)
                            {
                                switch (mcf.FieldDataType)
                                {
                                    case MproCalcField.CalcFieldDataType.Date:
                                        // Only this branch wraps the date parse in its own try. A
                                        // malformed criterion here leaves result false without
                                        // being reported, instead of going through the outer
                                        // catch.
                                        try
                                        {
                                            result = ((DateTime)oV >= DateTime.ParseExact(crit.Value, "yyyyMMddHHmmss", null));
                                        }
                                        catch
                                        {
                                        }
                                        break;

                                    case MproCalcField.CalcFieldDataType.Duration:
                                        tsV = MproItem.FromDurationString(MproDataType.Goal, crit.Value);
                                        tsV2 = MproItem.FromDurationString(MproDataType.Goal, (string)oV);
                                        result = (tsV2 >= tsV);
                                        break;

                                    case MproCalcField.CalcFieldDataType.Int:
                                    case MproCalcField.CalcFieldDataType.Decimal:
                                        decV = Convert.ToDecimal(crit.Value);
                                        decV2 = Convert.ToDecimal(oV);
                                        result = (decV2 >= decV);
                                        break;
                                }
                            }
                        }
                        catch (Exception calcEx)
                        {
                            ex = calcEx;
                            mproAppEx.ShowError(ex);
                            return false;
                        }
                        break;
                    }

                    if (!dr.Table.Columns.Contains(crit.Column))
                    {
                        MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                        return result;
                    }
                    // array of sort order values indexed by choice!!!
                    switch (crit.ValueType)
                    {
                        case MproCriteriaValueType.Choice:
                            try
                            {
                                // Matches the criterion's own option and every later one in the
                                // choice order.
                                result = (GetChoiceIndex((Guid)dr[crit.Column]) >=
                                                GetChoiceIndex(new Guid(crit.Value)));
                            }
                            catch
                            {
                            }
                            break;

                        case MproCriteriaValueType.Float:
                            floatV = 0M;
                            try
                            {
                                floatV = Convert.ToDecimal(crit.Value);
                            }
                            catch
                            {
                                break;
                            }
                            result = (((decimal)dr[crit.Column]) >= floatV);
                            break;

                        case MproCriteriaValueType.Date:
                            // Inclusive lower bound on the exact timestamp.
                            result = (((DateTime)dr[crit.Column])
                                        >= DateTime.ParseExact(crit.Value, "yyyyMMddHHmmss", null));
                            break;

                        case MproCriteriaValueType.Interval:
                            tsV = MproItem.FromDurationString(MproDataType.Goal, crit.Value);
                            tsV2 = new TimeSpan((long)dr[crit.Column]);
                            result = (tsV2 >= tsV);
                            break;

                        default:
                            MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_EQUALSYS:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_NOTEQUALSYS:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_OBJSTATEQ:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_OBJSTATNE:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_EQCURRENT:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_NECURRENT:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_NOTLINKED:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_MEMBER:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_NOTMEMBER:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_ONLY:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_ISTODAYSPLAN:
                    // not required - redundant...
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_WITHIN:
                    switch (crit.ValueType)
                    {
                        // simplified assumption here is that diff check is only done on intervals
                        case MproCriteriaValueType.Interval:
                            // The duration is parsed with MproDataType.Any, unlike the Goal
                            // context used by the comparison branches, and it is parsed before the
                            // column is checked.
                            tsV = MproItem.FromDurationString(MproDataType.Any, crit.Value);
                            if (dr.Table.Columns.Contains(crit.Column))
                            {
                                // The window is now through now plus the interval, in UTC. With a
                                // seven-day interval, a cell three days ahead matches, while one
                                // eight days ahead or one already past does not; the cell is
                                // expected to hold UTC times.
                                dtpriorAndNow = DateTime.UtcNow.Add(tsV);
                                dtV3 = (DateTime)dr[crit.Column];
                                result = ((dtV3 >= DateTime.UtcNow) && (dtV3 <= dtpriorAndNow));
                            }
                            else
                            {
                                // A missing column here is reported but does not return, so for
                                // goal rows the descendant search below still runs.
                                MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                            }
                            break;

                        default:
                            MproAppEx.ShowError("filter error - Criteria value type not implemented! id=" + crit.Id.ToString());
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_BEYOND:
                    switch (crit.ValueType)
                    {
                        // simplified assumption here is that diff check is only done on intervals
                        case MproCriteriaValueType.Interval:
                            tsV = MproItem.FromDurationString(MproDataType.Any, crit.Value);
                            if (dr.Table.Columns.Contains(crit.Column))
                            {
                                dtpriorAndNow = DateTime.UtcNow.Add(tsV);
                                // The cell must be strictly later than now plus the interval: with
                                // seven days, a cell eight days ahead matches and one exactly at
                                // the bound does not.
                                result = ((DateTime)dr[crit.Column] > dtpriorAndNow);
                            }
                            else
                            {
                                MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                            }
                            break;

                        default:
                            MproAppEx.ShowError("filter error - Criteria value type not implemented! id=" + crit.Id.ToString());
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_WITHINLAST:
                    switch (crit.ValueType)
                    {
                        // simplified assumption here is that diff check is only done on intervals
                        case MproCriteriaValueType.Interval:
                            tsV = MproItem.FromDurationString(MproDataType.Any, crit.Value);
                            if (dr.Table.Columns.Contains(crit.Column))
                            {
                                // The window is now minus the interval through now. With a
                                // seven-day interval, a cell from three days ago matches, while
                                // anything in the future or older than seven days does not.
                                dtpriorAndNow = DateTime.UtcNow.Subtract(tsV);
                                dtV3 = (DateTime)dr[crit.Column];
                                result = ((dtV3 >= dtpriorAndNow) && (dtV3 <= DateTime.UtcNow));
                            }
                            else
                            {
                                MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                            }
                            break;

                        default:
                            MproAppEx.ShowError("filter error - Criteria value type not implemented! id=" + crit.Id.ToString());
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_BEFOREPRIOR:
                    switch (crit.ValueType)
                    {
                        // simplified assumption here is that diff check is only done on intervals
                        case MproCriteriaValueType.Interval:
                            tsV = MproItem.FromDurationString(MproDataType.Any, crit.Value);
                            if (dr.Table.Columns.Contains(crit.Column))
                            {
                                dtpriorAndNow = DateTime.UtcNow.Subtract(tsV);
                                // Accepts cells at or before now minus the interval, so with seven
                                // days only cells at least seven days in the past match.
                                result = ((DateTime)dr[crit.Column] <= dtpriorAndNow);
                            }
                            else
                            {
                                MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                            }
                            break;

                        default:
                            MproAppEx.ShowError("filter error - Criteria value type not implemented! id=" + crit.Id.ToString());
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_BEFOREFROM:
                    switch (crit.ValueType)
                    {
                        // simplified assumption here is that diff check is only done on intervals
                        case MproCriteriaValueType.Interval:
                            tsV = MproItem.FromDurationString(MproDataType.Any, crit.Value);
                            if (dr.Table.Columns.Contains(crit.Column))
                            {
                                dtpriorAndNow = DateTime.UtcNow.Add(tsV);
                                // Accepts cells at or before now plus the interval, which includes
                                // every past cell as well: with two days, anything overdue or due
                                // within the next two days matches.
                                result = ((DateTime)dr[crit.Column] <= dtpriorAndNow);
                            }
                            else
                            {
                                MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                            }
                            break;

                        default:
                            MproAppEx.ShowError("filter error - Criteria value type not implemented! id=" + crit.Id.ToString());
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_NOTLOGIN:
                    MproAppEx.ShowError("filter error - " + crit.MatchType.ToString() + " Criteria not implemented! id=" + crit.Id.ToString());
                    break;

                case MproFilterMatchType.QCM_EMPTY:
                    // this is a simple column value test
                    if (!dr.Table.Columns.Contains(crit.Column))
                    {
                        MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                        return result;
                    }
                    try
                    {
                        // Whitespace-only text counts as empty after Trim. A DBNull cell fails the
                        // cast, so it is treated as neither empty nor non-empty.
                        result = ((string)(dr[crit.Column])).Trim().Length == 0;
                    }
                    catch
                    {
                    }
                    break;

                case MproFilterMatchType.QCM_NOTEMPTY:
                    // this is a simple column value test
                    if (!dr.Table.Columns.Contains(crit.Column))
                    {
                        MproAppEx.ShowError("filter error! DataRow does not contain column " + crit.Column);
                        return result;
                    }
                    try
                    {
                        // Requires at least one non-whitespace character, so a cell of three
                        // spaces fails.
                        result = ((string)(dr[crit.Column])).Trim().Length > 0;
                    }
                    catch
                    {
                    }
                    break;

                case MproFilterMatchType.QCM_ISREVIEW:
                    // special handling required here
                    switch ((MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["datatype"]))
                    {
                        // The datatype column must hold an MproDataType member name for
                        // Enum.Parse; only goal rows can pass, and every other data type is
                        // rejected.
                        case MproDataType.Goal:
                            result = (bool)dr["review"];
                            break;
                        default:
                            result = false;
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_ISRESOURCEALLOC:
                    // special handling required here
                    result = false;
                    switch ((MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["datatype"]))
                    {
                        case MproDataType.Goal:
                            // Resource allocation is a goal-only flag; other data types leave
                            // result false.
                            result = (bool)dr["resourceallocation"];
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_SCORE_RED:
                    // special handling required here
                    result = false;
                    switch ((MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["datatype"]))
                    {
                        case MproDataType.Goal:
                            // Only goals whose xdata text contains a score element are scored, and
                            // without one the row cannot be red. The color comes from
                            // MproGoal.GetScoreColor, given the results value and that xml.
                            xml = (string)dr["xdata"];
                            if (xml.Contains("<score"))
                            {
                                result = (MproGoal.GetScoreColor((decimal)dr["results"], xml) == System.Drawing.Color.Red);
                            }
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_SCORE_YELLOW:
                    // special handling required here
                    result = false;
                    switch ((MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["datatype"]))
                    {
                        case MproDataType.Goal:
                            xml = (string)dr["xdata"];
                            if (xml.Contains("<score"))
                            {
                                // Same gating as the red test; the row matches only when the
                                // reported color is yellow.
                                result = (MproGoal.GetScoreColor((decimal)dr["results"], xml) == System.Drawing.Color.Yellow);
                            }
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_SCORE_LESSTHAN33:
                    // special handling required here
                    result = false;
                    switch ((MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["datatype"]))
                    {
                        case MproDataType.Goal:
                            xml = (string)dr["xdata"];
                            if (xml.Contains("<score"))
                            {
                                // Unlike the color tests, this one reads the score column rather
                                // than results: a score of 20 matches, while 33 and 40 do not.
                                result = ((decimal)dr["score"] < 33);
                            }
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_SCORE_LESSTHAN66:
                    // special handling required here
                    result = false;
                    switch ((MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["datatype"]))
                    {
                        case MproDataType.Goal:
                            xml = (string)dr["xdata"];
                            if (xml.Contains("<score"))
                            {
                                // Same gate. A score of 40 matches here while 66 does not, so
                                // every row that passes the under-33 test also passes this one.
                                result = ((decimal)dr["score"] < 66);
                            }
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_LEADPERSON:
                    try
                    {
                        // Substring test of the leadwho text against the active user's string
                        // form; a DBNull cell leaves the row unmatched.
                        result = ((string)dr["leadwho"]).Contains(MproAppEx.ActiveUser.ToString());
                    }
                    catch
                    {
                    }
                    break;

                case MproFilterMatchType.QCM_RESPONSIBLE:
                    try
                    {
                        // Same substring test, but against the criterion value instead of a user
                        // taken from MproAppEx.
                        result = ((string)dr["leadwho"]).Contains(crit.Value);
                    }
                    catch
                    {
                    }
                    break;

                case MproFilterMatchType.QCM_NOTLEADLOGIN:
                    try
                    {
                        // Compares leadwho with the login user rather than the active user used by
                        // QCM_LEADPERSON; if the text is contained, the row matches.
                        result = ((string)dr["leadwho"]).Contains(MproAppEx.LoginUser.ToString());
                    }
                    catch
                    {
                    }
                    break;

                case MproFilterMatchType.QCM_ISSTRATEGIC:
                    // special handling required here
                    result = false;
                    switch ((MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["datatype"]))
                    {
                        case MproDataType.Goal:
                            // The strategic flag is read only for goals, and the cast is outside
                            // any try, so the column must hold a bool.
                            result = (bool)dr["strategic"];
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_STRATEGICALIGN:
                    // special handling required here
                    result = false;
                    switch ((MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["datatype"]))
                    {
                        case MproDataType.Goal:
                            // An unparseable criterion leaves result false. An unreadable link
                            // falls back to Guid.Empty.
                            work1 = Guid.Empty;
                            try
                            {
                                work1 = new Guid(crit.Value);
                            }
                            catch
                            {
                                break;
                            }
                            work2 = Guid.Empty;
                            try
                            {
                                work2 = (Guid)dr["strategiclink"];
                            }
                            catch
                            {
                            }
                            // Matches the strategic goal itself or any goal whose strategiclink
                            // points at it; the guid column is read without a try.
                            result = (((Guid)dr["guid"]) == work1) || (work2 == work1);
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_SCOREEXISTS:
                    // special handling required here
                    result = false;
                    switch ((MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["datatype"]))
                    {
                        case MproDataType.Goal:
                            xml = (string)dr["xdata"];
                            // Only checks that the xdata text contains a score element; the score
                            // value itself is not examined.
                            result = (xml.Contains("<score"));
                            break;
                    }
                    break;

                case MproFilterMatchType.QCM_ALERTEXISTS:
                    // special handling required here
                    result = false;
                    switch ((MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["datatype"]))
                    {
                        case MproDataType.Goal:
                            // The alerts cell must unbox as int; one or more alerts makes the goal
                            // match.
                            nAlerts = (int)dr["alerts"];
                            result = (nAlerts > 0);
                            break;
                    }
                    break;

            }

            // if its a goal list, then see if we are a member of candidate list through any of our descendants!
            if ((!result) && (DataType == MproDataType.Goal) && (!flatList))
            {
                // Runs only when nothing above matched, the row is a goal and the list is a tree.
                // The subs count decides whether there are children to examine.
                if ((int)dr["subs"] > 0)
                {
                    guidCalcField = (Guid)dr["guid"];
                    // Children come from GetSubGoals with the caller's visible and hidedone flags
                    // and are read from its goals table.
                    dsSubs = GetSubGoals(guidCalcField, visible, hidedone);
                    foreach (DataRow drSub in dsSubs.Tables["goals"].Rows)
                    {
                        // The recursive call applies the same descendant fallback, so a match
                        // anywhere below registers every goal on the path. With A above B above C
                        // where only C matches, the call for B adds B to BridgeGoals and returns
                        // true, and then the call for A adds A. The Contains check keeps each guid
                        // in the list once, and the first matching child ends the loop.
                        if (MatchesCriteria(MproDataType.Goal, drSub, crit, visible, hidedone, false))       // check this descendant
                        {
                            // if a descendant matches, then add to candidate list - its a context thing!
                            if (!MproAppEx.BridgeGoals.Contains((Guid)dr["guid"]))
                                MproAppEx.BridgeGoals.Add((Guid)dr["guid"]);
                            return true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps only the rows of the first table that satisfy f according to MatchesFilter, which
        /// is called with visible, hidedone and flatList all false.
        /// </summary>
        private void FilterDataSet(DataSet ds, MproFilter f, MproDataType dt)
        {
            // Walks backwards so that RemoveAt does not shift rows not yet visited: with three
            // rows, removing index 2 leaves indices 0 and 1 where they were.
            for (int iL = ds.Tables[0].Rows.Count - 1; iL >= 0; iL--)
            {
                DataRow dr = ds.Tables[0].Rows[iL];
                if (!MatchesFilter(dt, dr, f,
                    false, false, false))
                {
                    ds.Tables[0].Rows.RemoveAt(iL);
                }
            }
        }

        /// <summary>
        /// Applies the lead-person filter only when the first table has a leadwho column; otherwise
        /// the set is left as it is. Goal trees go to FilterGoalsLP with hideDone, while flat goal
        /// lists and the other four item types go to FilterDataSetLP. Any other data type is left
        /// unfiltered.
        /// </summary>
        public void FilterDataSetLeadPerson(MproDataType dt, DataSet ds, bool hideDone, bool isTree)
        {
            if (ds.Tables[0].Columns.Contains("leadwho"))
                switch (dt)
                {
                    case MproDataType.Goal:
                        if (isTree)
                        {
                            FilterGoalsLP(ds, hideDone);
                        }
                        else
                        {
                            FilterDataSetLP(ds);
                        }
                        break;

                    case MproDataType.Todo:
                    case MproDataType.Event:
                    case MproDataType.Progress:
                    case MproDataType.Resource:
                        FilterDataSetLP(ds);
                        break;
                }
        }

        /// <summary>
        /// Removes every row of the first table that is neither the strategic goal nor linked to
        /// it, either directly or, outside a flat list, through a descendant. It iterates from the
        /// end for the same index-shift reason as FilterDataSet.
        /// </summary>
        public void StrategicGoalFilter(DataSet ds, Guid strategicGoal, bool isFlatList)
        {
            for (int iL = ds.Tables[0].Rows.Count - 1; iL >= 0; iL--)
            {
                DataRow dr = ds.Tables[0].Rows[iL];
                if (!MatchesStrategicFilter(dr, strategicGoal,
                    isFlatList))
                {
                    ds.Tables[0].Rows.RemoveAt(iL);
                }
            }

        }

        public void FilterDataSet(MproDataType dt, DataSet ds, MproFilter f,
            bool visible, bool hidedone, bool flatList)
        {
            switch (dt)
            {
                case MproDataType.Goal:
                    // special case since goals can show descendants
                    FilterGoals(ds, f, visible, hidedone, flatList);
                    break;

                case MproDataType.Todo:
                case MproDataType.Event:
                case MproDataType.Progress:
                case MproDataType.Resource:
                    FilterDataSet(ds, f, dt);
                    break;
            }
        }

        /// <summary>
        /// Recursive link-or-self test against one strategic goal. Unlike MatchesCriteria, a match
        /// found through a descendant returns true without adding anything to BridgeGoals.
        /// </summary>
        public bool MatchesStrategicFilter(DataRow dr, Guid strategicGoal, bool isFlatList)
        {
            bool result = false;

            // match item to standards and accept if result is true
            try
            {
                // A cast failure on either cell is swallowed and leaves result false before the
                // descendant search.
                result = (((Guid)dr["strategiclink"] == strategicGoal) || ((Guid)dr["guid"] == strategicGoal));
            }
            catch
            {
            }

            // if its a item list, then see if we are a member of candidate list through any of our descendants!
            if ((!result) && (!isFlatList))
            {
                // The subs and guid casts sit outside the try, so these columns must be present
                // and filled on every row that reaches this point.
                if ((int)dr["subs"] > 0)
                {
                    Guid guid = (Guid)dr["guid"];
                    // Children are fetched with visible and hidedone both false, whatever the
                    // caller's list was built with, and the first descendant match ends the
                    // search.
                    DataSet dsSubs = GetSubGoals(guid, false, false);
                    foreach (DataRow drSub in dsSubs.Tables["goals"].Rows)
                    {
                        if (MatchesStrategicFilter(drSub, strategicGoal, false))       // check this descendant
                        {
                            return true;
                        }
                    }
                }
            }

            return result;
        }
    }
}
