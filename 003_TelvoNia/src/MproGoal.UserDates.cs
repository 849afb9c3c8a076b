/*
 * Maps the numbered user date fields userdate8 to userdate65 of dr onto DateTime properties, one
 * property per field. Every getter takes the same path: if dr is null, or the field holds DBNull,
 * it returns a fallback date freshly parsed from text. Otherwise it unboxes the stored DateTime
 * and passes it through MproAppEx_.ToLocalTime. Every setter does nothing when dr is null.
 * Otherwise it stores MproAppEx_.ToUniversalTime of the value and then reports the field name
 * to AddChanged as a Date field. dr is the only state the properties share, and they need no
 * particular order of calls.
 */
using System;

namespace TelvoNia {
    public partial class MproGoal : MproItem {

        #region userdate
        /// <summary>
        /// UserDate8 reads and writes only userdate8. That literal appears in both getter lookups,
        /// in the setter's assignment and in the AddChanged call, so renaming the field means
        /// changing all four places.
        /// </summary>
        public DateTime UserDate8 {
            get {
                // This test returns before dr is indexed, so reading the property never throws
                // just because dr is null.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // DBNull marks an empty field. The fallback returned here is not passed
                    // through MproAppEx_.ToLocalTime, unlike stored values, so callers get it
                    // exactly as parsed.
                    if (dr["userdate8"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate8"]);
                }
            }
            set {
                // When dr is null, the assignment is dropped silently and nothing is recorded as
                // changed.
                if (dr != null) {
                    dr["userdate8"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate8");
                }
            }
        }

        public DateTime UserDate9 {
            get {
                // DateTime.Parse runs on every call, so each read builds a new DateTime from the
                // text, with its time at midnight and its Kind Unspecified.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // The cast below unboxes the stored object and throws InvalidCastException if
                    // userdate9 holds anything other than a DateTime. Only DBNull is treated as
                    // empty.
                    if (dr["userdate9"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate9"]);
                }
            }
            set {
                if (dr != null) {
                    // The value is converted before it is stored, so userdate9 holds what
                    // MproAppEx_.ToUniversalTime returned, not the caller's own value.
                    dr["userdate9"] = MproAppEx_.ToUniversalTime(value);
                    // Change tracking runs after the assignment, so if storing into userdate9
                    // throws, AddChanged is never reached.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate9");
                }
            }
        }

        /// <summary>
        /// Reading UserDate10 never calls AddChanged. Only the setter marks userdate10 as changed.
        /// </summary>
        public DateTime UserDate10 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate10"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate10"]);
                }
            }
            set {
                if (dr != null) {
                    // The setter never writes DBNull. Reading an empty userdate10 and assigning
                    // the result back therefore stores the fallback as a real date instead of
                    // leaving the field empty.
                    dr["userdate10"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate10");
                }
            }
        }

        public DateTime UserDate11 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // The getter cannot return null, so a caller can detect an empty userdate11
                    // only by comparing with the fallback. A stored value that reads back as that
                    // same moment cannot be told apart from an empty field.
                    if (dr["userdate11"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate11"]);
                }
            }
            set {
                if (dr != null) {
                    // The new value is not compared with the current content, so assigning the
                    // value already held still rewrites userdate11 and calls AddChanged again.
                    dr["userdate11"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate11");
                }
            }
        }

        public DateTime UserDate12 {
            get {
                // Worked case: dr is null, so UserDate12 returns 1 January 1899 at 00:00 with Kind
                // Unspecified, and MproAppEx_.ToLocalTime is not called.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate12"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate12"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate12"] = MproAppEx_.ToUniversalTime(value);
                    // FieldDataType.Date tags the entry as a date field. The name passed here must
                    // match the field written on the line above.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate12");
                }
            }
        }

        public DateTime UserDate13 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Worked case: userdate13 holds a DateTime, so this test fails. The else
                    // branch unboxes the value and returns whatever MproAppEx_.ToLocalTime
                    // gives for it.
                    if (dr["userdate13"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate13"]);
                }
            }
            set {
                // One null check guards both the store and the change record, so when dr is null
                // neither step runs for userdate13.
                if (dr != null) {
                    dr["userdate13"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate13");
                }
            }
        }

        /// <summary>
        /// Reads of userdate14 go through MproAppEx_.ToLocalTime and writes go through
        /// MproAppEx_.ToUniversalTime, so the stored form and the form callers see differ by
        /// that conversion.
        /// </summary>
        public DateTime UserDate14 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate14"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate14"]);
                }
            }
            set {
                // When dr is null, a value set here is lost, and later reads keep returning the
                // fallback.
                if (dr != null) {
                    dr["userdate14"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate14");
                }
            }
        }

        public DateTime UserDate15 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // This test runs only after the null check, because indexing a null dr would
                    // throw NullReferenceException.
                    if (dr["userdate15"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate15"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate15"] = MproAppEx_.ToUniversalTime(value);
                    // AddChanged runs after the store, so userdate15 already holds the converted
                    // value when it is called.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate15");
                }
            }
        }

        public DateTime UserDate16 {
            get {
                // The fallback comes from DateTime.Parse on year-month-day text, using the current
                // culture's parsing rules.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate16"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate16"]);
                }
            }
            set {
                // Skipped when dr is null, and UserDate16 then keeps returning the fallback.
                if (dr != null) {
                    dr["userdate16"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate16");
                }
            }
        }

        public DateTime UserDate17 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // An empty userdate17 gives the same result as a null dr, so a caller cannot
                    // tell which case produced the fallback.
                    if (dr["userdate17"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate17"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate17"] = MproAppEx_.ToUniversalTime(value);
                    // Each assignment to UserDate17 calls AddChanged once, with the Date type and
                    // the name userdate17.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate17");
                }
            }
        }

        public DateTime UserDate18 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Only DBNull counts as empty. Any DateTime stored, however early, is
                    // converted and returned.
                    if (dr["userdate18"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate18"]);
                }
            }
            set {
                if (dr != null) {
                    // Example: setting UserDate18 stores MproAppEx_.ToUniversalTime(value),
                    // and the next read returns MproAppEx_.ToLocalTime of that stored value.
                    dr["userdate18"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate18");
                }
            }
        }

        public DateTime UserDate19 {
            get {
                // When dr is null, the fallback is returned and dr is never indexed.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate19"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate19"]);
                }
            }
            set {
                if (dr != null) {
                    // Writing back the fallback read from an empty userdate19 stores it as a
                    // converted real date, because DBNull is never written.
                    dr["userdate19"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate19");
                }
            }
        }

        public DateTime UserDate20 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // The else path uses a (DateTime) cast, so a value of any other boxed type
                    // makes this getter throw instead of returning the fallback.
                    if (dr["userdate20"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate20"]);
                }
            }
            set {
                if (dr != null) {
                    // Only the converted value reaches dr. The argument itself is not stored.
                    dr["userdate20"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate20");
                }
            }
        }

        public DateTime UserDate21 {
            get {
                // Two separate checks return the same fallback, first for a null dr and then for
                // an empty field, so dr is indexed only when it is not null.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate21"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate21"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate21"] = MproAppEx_.ToUniversalTime(value);
                    // This name must stay equal to the field assigned above, or the reported name
                    // will differ from the field actually written.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate21");
                }
            }
        }

        public DateTime UserDate22 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // A filled userdate22 is handed to MproAppEx_.ToLocalTime, while the
                    // fallback never goes through that conversion.
                    if (dr["userdate22"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate22"]);
                }
            }
            set {
                // When dr is null, this setter does nothing and raises no exception.
                if (dr != null) {
                    dr["userdate22"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate22");
                }
            }
        }

        public DateTime UserDate23 {
            get {
                // Worked case: with dr null, reading UserDate23 twice parses the fallback twice
                // and yields two equal DateTime values.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate23"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate23"]);
                }
            }
            set {
                if (dr != null) {
                    // The store and the change record run only together, both inside the null
                    // check.
                    dr["userdate23"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate23");
                }
            }
        }

        public DateTime UserDate24 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // DBNull and a null dr are handled alike, so comparing with the fallback is
                    // the only way to detect an unset userdate24.
                    if (dr["userdate24"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate24"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate24"] = MproAppEx_.ToUniversalTime(value);
                    // The Date type constant and the literal field name form the same pair that
                    // every setter here passes.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate24");
                }
            }
        }

        public DateTime UserDate25 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // A non-DateTime value in userdate25 makes the cast throw
                    // InvalidCastException, and no fallback is returned in that case.
                    if (dr["userdate25"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate25"]);
                }
            }
            set {
                // When dr is null the value is discarded, so assigning UserDate25 then has no
                // lasting effect.
                if (dr != null) {
                    dr["userdate25"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate25");
                }
            }
        }

        public DateTime UserDate26 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // An empty userdate26 yields the fallback unconverted, while a filled one is
                    // unboxed and converted.
                    if (dr["userdate26"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate26"]);
                }
            }
            set {
                if (dr != null) {
                    // Example: reading an empty userdate26 and writing the result back replaces
                    // DBNull with MproAppEx_.ToUniversalTime of the fallback, and AddChanged
                    // then reports userdate26.
                    dr["userdate26"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate26");
                }
            }
        }

        public DateTime UserDate27 {
            get {
                // Checked first so the indexer below never runs on a null dr.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate27"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate27"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate27"] = MproAppEx_.ToUniversalTime(value);
                    // Assigning UserDate27 always records a change, even when the stored value
                    // stays the same, since no comparison is made first.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate27");
                }
            }
        }

        public DateTime UserDate28 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Only userdate28 is consulted. No other field affects this result.
                    if (dr["userdate28"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate28"]);
                }
            }
            set {
                if (dr != null) {
                    // The value is written first, and AddChanged is called only if that write did
                    // not throw.
                    dr["userdate28"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate28");
                }
            }
        }

        public DateTime UserDate29 {
            get {
                // A null dr yields the fallback at midnight, built by DateTime.Parse each time.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate29"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate29"]);
                }
            }
            set {
                if (dr != null) {
                    // userdate29 receives the universal form, and a later read passes it back
                    // through MproAppEx_.ToLocalTime.
                    dr["userdate29"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate29");
                }
            }
        }

        public DateTime UserDate30 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Apart from a null dr, DBNull in userdate30 is the only case that returns the
                    // fallback.
                    if (dr["userdate30"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate30"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate30"] = MproAppEx_.ToUniversalTime(value);
                    // The change entry is typed Date, matching the DateTime held in userdate30.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate30");
                }
            }
        }

        public DateTime UserDate31 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // The getter neither writes to dr nor records a change.
                    if (dr["userdate31"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate31"]);
                }
            }
            set {
                // This check guards both the store and the change record, so with dr null neither
                // runs.
                if (dr != null) {
                    dr["userdate31"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate31");
                }
            }
        }

        public DateTime UserDate32 {
            get {
                // DateTime is a value type, so a null dr yields the parsed fallback, never null.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate32"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate32"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate32"] = MproAppEx_.ToUniversalTime(value);
                    // Called after storing. The recorded change names userdate32 and uses the Date
                    // field type.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate32");
                }
            }
        }

        public DateTime UserDate33 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Worked case: userdate33 is DBNull, so this test succeeds and the fallback is
                    // returned without calling MproAppEx_.ToLocalTime.
                    if (dr["userdate33"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate33"]);
                }
            }
            set {
                if (dr != null) {
                    // The assignment replaces whatever userdate33 held, including DBNull, with the
                    // converted value.
                    dr["userdate33"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate33");
                }
            }
        }

        public DateTime UserDate34 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // A stored userdate34 is unboxed, converted and returned directly.
                    if (dr["userdate34"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate34"]);
                }
            }
            set {
                if (dr != null) {
                    // DBNull is never written here, so once set, userdate34 cannot be emptied
                    // through this property.
                    dr["userdate34"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate34");
                }
            }
        }

        public DateTime UserDate35 {
            get {
                // A null dr returns the fallback before any field is read.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate35"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate35"]);
                }
            }
            set {
                if (dr != null) {
                    // The write to userdate35 happens only when dr is not null. Otherwise the call
                    // does nothing.
                    dr["userdate35"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate35");
                }
            }
        }

        public DateTime UserDate36 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // An empty field and a null dr give identical results, so the getter alone
                    // cannot show which happened.
                    if (dr["userdate36"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate36"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate36"] = MproAppEx_.ToUniversalTime(value);
                    // Each assignment adds a change entry for userdate36, tagged Date.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate36");
                }
            }
        }

        public DateTime UserDate37 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // An InvalidCastException from the cast below reaches the caller, since
                    // nothing here catches it.
                    if (dr["userdate37"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate37"]);
                }
            }
            set {
                if (dr != null) {
                    // The conversion happens before storage, so userdate37 holds
                    // MproAppEx_.ToUniversalTime(value).
                    dr["userdate37"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate37");
                }
            }
        }

        public DateTime UserDate38 {
            get {
                // Returns the fallback when dr is null, so the indexer is not reached.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate38"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate38"]);
                }
            }
            set {
                if (dr != null) {
                    // Storing and change tracking are tied together: both happen, or, with dr
                    // null, neither does.
                    dr["userdate38"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate38");
                }
            }
        }

        public DateTime UserDate39 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Returns the fallback for DBNull, and the converted stored date otherwise.
                    if (dr["userdate39"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate39"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate39"] = MproAppEx_.ToUniversalTime(value);
                    // Reported after the write, naming userdate39 with the Date field type.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate39");
                }
            }
        }

        public DateTime UserDate40 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Example: if userdate40 was set earlier through this property, the value
                    // returned is MproAppEx_.ToLocalTime applied to
                    // MproAppEx_.ToUniversalTime of that earlier value.
                    if (dr["userdate40"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate40"]);
                }
            }
            set {
                if (dr != null) {
                    // When dr is null, the value is dropped and no change is recorded.
                    dr["userdate40"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate40");
                }
            }
        }

        public DateTime UserDate41 {
            get {
                // A null dr gives the fallback, parsed again on each call.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate41"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate41"]);
                }
            }
            set {
                if (dr != null) {
                    // Each repeated assignment rewrites userdate41 and calls AddChanged again.
                    dr["userdate41"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate41");
                }
            }
        }

        public DateTime UserDate42 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // This test follows the null check because indexing a null dr would throw.
                    if (dr["userdate42"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate42"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate42"] = MproAppEx_.ToUniversalTime(value);
                    // The literal passed here must match the field written above.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate42");
                }
            }
        }

        public DateTime UserDate43 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Any DateTime in userdate43 is returned converted. Only DBNull maps to the
                    // fallback.
                    if (dr["userdate43"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate43"]);
                }
            }
            set {
                // With dr null, the setter returns without effect and without error.
                if (dr != null) {
                    dr["userdate43"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate43");
                }
            }
        }

        public DateTime UserDate44 {
            get {
                // A null dr yields midnight of the fallback date, with Kind Unspecified.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate44"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate44"]);
                }
            }
            set {
                if (dr != null) {
                    // Example: assigning the fallback read from an empty userdate44 stores its
                    // universal form, after which the field is no longer DBNull.
                    dr["userdate44"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate44");
                }
            }
        }

        public DateTime UserDate45 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Reading UserDate45 leaves dr untouched and records no change.
                    if (dr["userdate45"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate45"]);
                }
            }
            set {
                if (dr != null) {
                    // The stored form is whatever MproAppEx_.ToUniversalTime returns.
                    dr["userdate45"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate45");
                }
            }
        }

        public DateTime UserDate46 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Returns the fallback for an empty userdate46 and the converted value
                    // otherwise.
                    if (dr["userdate46"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate46"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate46"] = MproAppEx_.ToUniversalTime(value);
                    // The change for userdate46 is reported only after its value is in dr.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate46");
                }
            }
        }

        public DateTime UserDate47 {
            get {
                // When dr is null, the fallback is returned without any field access.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate47"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate47"]);
                }
            }
            set {
                if (dr != null) {
                    // The assignment and AddChanged both sit inside the null check, so a null dr
                    // skips both.
                    dr["userdate47"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate47");
                }
            }
        }

        public DateTime UserDate48 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // DBNull is the only value treated as empty, and any non-DateTime value makes
                    // the cast throw.
                    if (dr["userdate48"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate48"]);
                }
            }
            set {
                if (dr != null) {
                    // Every assignment rewrites userdate48 and reports it, with no check for an
                    // unchanged value.
                    dr["userdate48"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate48");
                }
            }
        }

        public DateTime UserDate49 {
            get {
                // DateTime.Parse builds the fallback from text on every read while dr is null.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate49"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate49"]);
                }
            }
            set {
                if (dr != null) {
                    // The universal form goes into userdate49, and reads convert it back with
                    // MproAppEx_.ToLocalTime.
                    dr["userdate49"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate49");
                }
            }
        }

        public DateTime UserDate50 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // An empty userdate50 returns the fallback exactly as parsed, with no time
                    // conversion.
                    if (dr["userdate50"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate50"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate50"] = MproAppEx_.ToUniversalTime(value);
                    // Tagged as a Date change for userdate50.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate50");
                }
            }
        }

        public DateTime UserDate51 {
            get {
                // Guards the indexer below against a null dr.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate51"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate51"]);
                }
            }
            set {
                if (dr != null) {
                    // The setter cannot clear userdate51 back to DBNull, because any assigned
                    // value is stored as a date.
                    dr["userdate51"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate51");
                }
            }
        }

        public DateTime UserDate52 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // userdate52 is looked up only after dr is known to be non-null.
                    if (dr["userdate52"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate52"]);
                }
            }
            set {
                if (dr != null) {
                    // The value is converted, stored and then recorded, so dr already holds the
                    // new content when AddChanged runs.
                    dr["userdate52"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate52");
                }
            }
        }

        public DateTime UserDate53 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Returns the fallback for DBNull. A stored value is unboxed and converted.
                    if (dr["userdate53"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate53"]);
                }
            }
            set {
                if (dr != null) {
                    // Skipped entirely when dr is null.
                    dr["userdate53"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate53");
                }
            }
        }

        public DateTime UserDate54 {
            get {
                // A null dr returns the fallback, not an exception.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate54"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate54"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate54"] = MproAppEx_.ToUniversalTime(value);
                    // Reports userdate54 as a changed Date field on every assignment.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate54");
                }
            }
        }

        public DateTime UserDate55 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // An empty userdate55 and a null dr both read as the fallback.
                    if (dr["userdate55"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate55"]);
                }
            }
            set {
                if (dr != null) {
                    // The universal form is stored, not the caller's value as given.
                    dr["userdate55"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate55");
                }
            }
        }

        public DateTime UserDate56 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Any value other than DBNull must be a DateTime for the cast to succeed.
                    if (dr["userdate56"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate56"]);
                }
            }
            set {
                if (dr != null) {
                    // Universal time is written into userdate56 only when dr is not null.
                    dr["userdate56"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate56");
                }
            }
        }

        public DateTime UserDate57 {
            get {
                // When dr is null, the parsed fallback is returned.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate57"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate57"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate57"] = MproAppEx_.ToUniversalTime(value);
                    // Called after storing, so a failed write leaves no change entry for
                    // userdate57.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate57");
                }
            }
        }

        public DateTime UserDate58 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // Returns the fallback for an empty userdate58.
                    if (dr["userdate58"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate58"]);
                }
            }
            set {
                if (dr != null) {
                    // Writing the fallback back stores it as a real date rather than emptying the
                    // field.
                    dr["userdate58"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate58");
                }
            }
        }

        public DateTime UserDate59 {
            get {
                // Returns the fallback when dr is null, parsed anew on each call.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate59"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate59"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate59"] = MproAppEx_.ToUniversalTime(value);
                    // Marks userdate59 as a changed Date field.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate59");
                }
            }
        }

        public DateTime UserDate60 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // A filled userdate60 is returned converted, while the fallback skips
                    // conversion.
                    if (dr["userdate60"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate60"]);
                }
            }
            set {
                // When dr is null, the value is ignored and nothing is marked changed.
                if (dr != null) {
                    dr["userdate60"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate60");
                }
            }
        }

        public DateTime UserDate61 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // DBNull maps to the fallback. Any other content must be a DateTime for the
                    // cast to succeed.
                    if (dr["userdate61"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate61"]);
                }
            }
            set {
                if (dr != null) {
                    // Stores MproAppEx_.ToUniversalTime(value) in userdate61.
                    dr["userdate61"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate61");
                }
            }
        }

        public DateTime UserDate62 {
            get {
                // A null dr returns the fallback before the field is touched.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate62"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate62"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate62"] = MproAppEx_.ToUniversalTime(value);
                    // The field name here must match the one written above.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate62");
                }
            }
        }

        public DateTime UserDate63 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // An empty userdate63 reads as the fallback.
                    if (dr["userdate63"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate63"]);
                }
            }
            set {
                if (dr != null) {
                    // No comparison with the old value is made, so each assignment rewrites and
                    // reports userdate63.
                    dr["userdate63"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate63");
                }
            }
        }

        public DateTime UserDate64 {
            get {
                // Returns the fallback when dr is null.
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    if (dr["userdate64"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate64"]);
                }
            }
            set {
                if (dr != null) {
                    dr["userdate64"] = MproAppEx_.ToUniversalTime(value);
                    // Reported after the write, as a Date change named userdate64.
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate64");
                }
            }
        }

        public DateTime UserDate65 {
            get {
                if (dr == null) return DateTime.Parse("1899-1-1");
                else {
                    // userdate65 is the last field of the range and follows the same rule: empty,
                    // or dr null, reads as the fallback.
                    if (dr["userdate65"] == DBNull.Value) return DateTime.Parse("1899-1-1");
                    else return MproAppEx_.ToLocalTime((DateTime)dr["userdate65"]);
                }
            }
            set {
                if (dr != null) {
                    // When dr is not null, userdate65 receives universal time and is then marked
                    // changed. When dr is null, nothing happens.
                    dr["userdate65"] = MproAppEx_.ToUniversalTime(value);
                    AddChanged(FieldInfo.FieldDataType.Date, "userdate65");
                }
            }
        }
        #endregion
    }
}
