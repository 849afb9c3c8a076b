/*
 * Maps a goal field name to a FieldInfo that pairs the name with one of seven storage types: GUID,
 * Int, Long, Decimal, Bool, String or Date. The single override compares the name against a fixed
 * set of string literals and builds a fresh FieldInfo for the match. Any other name goes unchanged
 * to the MproItem implementation, so goal-specific names are always resolved before inherited
 * ones. No state is read or written, so calls may come in any order. Large numbered families of
 * user fields make up most of the table.
 */
using System;

namespace TelvoNia
{ 
    public partial class MproGoal : MproItem
    {
        /// <summary>
        /// Looks the name up once and returns on the first match. Every case passes its own label
        /// as the FieldInfo name, so for a known field the returned name is exactly the string the
        /// caller passed: GetFieldInfo("budget") yields a Decimal FieldInfo named "budget". A new
        /// instance is created on each call, so two calls for the same name never return the same
        /// object. A name handled both here and in MproItem resolves to the entry here, because the
        /// base is only consulted from the default branch.
        /// </summary>
        public override FieldInfo GetFieldInfo(string name)
        {
            // A C# switch on a string matches by exact ordinal comparison, so the lookup is
            // case-sensitive and does not trim. "Status" or " status" miss every label and go to
            // the base method. A null name matches no case label, so it also reaches the default
            // branch without throwing here. Each label may appear only once, because a repeated
            // case label is a compile error; a field therefore cannot be given two types by
            // accident.
            switch (name)
            {
                // The parent link is typed GUID, not Int, so code that branches on FieldDataType
                // treats it like the other GUID fields in this table.
                case "parent":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "parent");
                case "idx":
                    return new FieldInfo(FieldInfo.FieldDataType.Int, "idx");
                // type is GUID like parent, so both fields at the top of the table share one
                // FieldDataType.
                case "type":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "type");
                // status and risk are GUID fields. Each has two Bool companions declared as
                // separate cases (statusmanual/statusignore and riskmanual/riskignore), so
                // renaming or removing a value field leaves its flags resolving on their own.
                case "status":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "status");
                case "risk":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "risk");
                // Nothing in this method ties a flag to its value field.
                // GetFieldInfo("riskmanual") returns a Bool FieldInfo whether or not a caller ever
                // asks for "risk".
                case "riskmanual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "riskmanual");
                case "riskignore":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "riskignore");
                case "statusmanual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "statusmanual");
                case "statusignore":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "statusignore");
                // The value fields for startmanual and duemanual are start and due, declared much
                // further down as Date. The pairing exists only in the names. Either half can be
                // moved within the switch without changing any result, because case order does not
                // affect string matching.
                case "startmanual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "startmanual");
                case "duemanual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "duemanual");
                // The common fields are spread over several groups with different types:
                // commonlist as GUID, commonnum as Decimal, commontext as String and commondate as
                // Date. Only commonlist1 and commonlist2 have labels, so "commonlist3" reaches the
                // base lookup.
                case "commonlist1":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "commonlist1");
                case "commonlist2":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "commonlist2");
                // rating, schedulestatus, loadfactor and category share the GUID type with status
                // and risk, so code that branches on FieldDataType treats all six alike.
                case "rating":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "rating");
                case "schedulestatus":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "schedulestatus");
                case "loadfactor":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "loadfactor");
                case "category":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "category");
                // usernum1 through usernum5 are declared here, and usernum6 through usernum86 much
                // later. Together the family covers 86 Decimal fields, so "usernum86" resolves in
                // this method and "usernum87" falls to the base method.
                case "usernum1":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum1");
                // weight is Decimal, so values such as 0.25 or 1.5 keep their fraction. It sits
                // inside the usernum run only by position, which has no effect on matching.
                case "weight":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "weight");
                case "usernum2":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum2");
                case "usernum3":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum3");
                case "usernum4":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum4");
                case "usernum5":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum5");
                // commonnum1 is a single Decimal field, and "commonnum2" matches no label here.
                case "commonnum1":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "commonnum1");
                // rollupnum1 to rollupnum3 are Decimal, and each has a Bool flag with a manual
                // suffix a few cases below. Only three of each have labels, so "rollupnum4" and
                // "rollupnum4manual" are both left to the base lookup.
                case "rollupnum1":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "rollupnum1");
                case "rollupnum2":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "rollupnum2");
                case "rollupnum3":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "rollupnum3");
                // private and done are plain Bool fields with no companion value field. The label
                // "private" is only string data, so sharing a spelling with a C# keyword has no
                // effect on matching.
                case "private":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "private");
                case "done":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "done");
                // The three rollup flags are Bool while the fields they are named after are
                // Decimal, so a flag and its value field never share a type in this table.
                case "rollupnum1manual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "rollupnum1manual");
                case "rollupnum2manual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "rollupnum2manual");
                case "rollupnum3manual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "rollupnum3manual");
                // percentcomplete is Decimal rather than Int, so fractional values such as 37.5
                // fit the declared type. Its manual flag is the Bool case right after it.
                case "percentcomplete":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "percentcomplete");
                case "percentcompletemanual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "percentcompletemanual");
                // The hours and money groups follow one layout: a Bool flag with the manual suffix
                // next to a Decimal value field, as for hoursallocated, budget, forecast and
                // actual. The flag comes before its value here but after it for percentcomplete;
                // either order gives the same result.
                case "hoursallocatedmanual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "hoursallocatedmanual");
                case "hoursallocated":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "hoursallocated");
                case "budgetmanual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "budgetmanual");
                // The flag for budget is one case above it. GetFieldInfo("budgetmanual") and
                // GetFieldInfo("budget") give a Bool and a Decimal FieldInfo, each built fresh on
                // the call.
                case "budget":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "budget");
                case "forecastmanual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "forecastmanual");
                case "forecast":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "forecast");
                case "actualmanual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "actualmanual");
                case "actual":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "actual");
                // target and results are Decimal with no manual flag, unlike budget, forecast and
                // actual just above.
                case "target":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "target");
                case "results":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "results");
                // hoursrequired has its manual flag here, hoursactual gets its flag much later as
                // hoursactualmanual, and percentresourced has none. The three hours values are all
                // Decimal.
                case "hoursrequiredmanual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "hoursrequiredmanual");
                case "hoursrequired":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "hoursrequired");
                case "hoursactual":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "hoursactual");
                case "percentresourced":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "percentresourced");
                // priority is GUID, matching the other list-style fields such as status and
                // category.
                case "priority":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "priority");
                // The String group holds title, goalindex, requirements, issues, summarycomment
                // and similar fields. goalindex is a String, not an Int, and is unrelated to idx:
                // if its values are compared as strings, "10" sorts before "9".
                case "title":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "title");
                case "goalindex":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "goalindex");
                case "requirements":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "requirements");
                case "issues":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "issues");
                case "summarycomment":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "summarycomment");
                case "userlongtext2":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "userlongtext2");
                // multipick1, commontext1 and rolldowntext1 are String. Each is a single numbered
                // entry, so the same names ending in 2 reach the base method.
                case "multipick1":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "multipick1");
                case "commontext1":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "commontext1");
                case "rolldowntext1":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "rolldowntext1");
                // usertext1 and usertext2 are the numbered user text fields here. userlongtext2
                // above is also String, but a name like "userlongtext1" matches no label and goes
                // to the base lookup.
                case "usertext1":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "usertext1");
                case "usertext2":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "usertext2");
                // editors, measurementbasis and who are String while creator is GUID. Code that
                // converts values by FieldDataType must therefore treat these neighbouring fields
                // differently.
                case "editors":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "editors");
                case "measurementbasis":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "measurementbasis");
                case "who":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "who");
                // creator is the only GUID among the nearby String fields who, editors and
                // leadwho.
                case "creator":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "creator");
                // start and due are Date fields whose Bool manual flags sit near the top of the
                // switch. Changing the type here leaves the flags untouched.
                case "start":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "start");
                case "due":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "due");
                case "commondate1":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "commondate1");
                // goalcompleted, goalremind, lastupdate and nextdate are all Date. Every date
                // field of a goal in this table therefore shares one FieldDataType value, and any
                // code that switches on it handles them on one path.
                case "goalcompleted":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "goalcompleted");
                case "goalremind":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "goalremind");
                case "lastupdate":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "lastupdate");
                case "nextdate":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "nextdate");
                case "userdate1":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate1");
                case "userdate2":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate2");
                // This is the last single date case before the text fields. Like due it is Date,
                // but it has no manual flag.
                case "originaldue":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "originaldue");
                // documents and notes are String, the same type as short text like title.
                // FieldInfo here carries only a type and a name, so this lookup states no length
                // limit for any text field.
                case "documents":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "documents");
                case "notes":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "notes");
                case "subs":
                    return new FieldInfo(FieldInfo.FieldDataType.Int, "subs");
                case "todos":
                    return new FieldInfo(FieldInfo.FieldDataType.Int, "todos");
                case "alerts":
                    return new FieldInfo(FieldInfo.FieldDataType.Int, "alerts");
                case "events":
                    return new FieldInfo(FieldInfo.FieldDataType.Int, "events");
                case "progs":
                    return new FieldInfo(FieldInfo.FieldDataType.Int, "progs");
                // xdata is String like the other text fields. This lookup says nothing about its
                // contents, only that it has the String type.
                case "xdata":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "xdata");
                // score is Decimal and scoreset is a Bool beside it. Unlike the manual flags,
                // their names carry no suffix that pairs them.
                case "score":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "score");
                case "scoreset":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "scoreset");
                // leadwho, visibility and donevisibility are String. visibility and donevisibility
                // are separate cases, so changing the type of one does not change the other.
                case "leadwho":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "leadwho");
                case "visibility":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "visibility");
                case "donevisibility":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "donevisibility");
                // substatus and subrisk are GUID, the same type as status and risk, so a caller
                // can treat all four with one GUID path.
                case "substatus":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "substatus");
                case "subrisk":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "subrisk");
                // duration is the only Long in the table. Long holds values up to
                // 9,223,372,036,854,775,807, far beyond the Int range of idx and the count fields,
                // so declaring it Int would narrow every value this field can carry.
                case "duration":
                    return new FieldInfo(FieldInfo.FieldDataType.Long, "duration");
                // predecessors is String, so whatever set of links it holds is typed as text; this
                // lookup neither splits nor checks it.
                case "predecessors":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "predecessors");
                // resourceallocation and the two Bool cases after it form a run of independent
                // flags. Each could be reordered or removed alone without affecting the others.
                case "resourceallocation":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "resourceallocation");
                case "review":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "review");
                // strategic is Bool while strategiclink right after it is GUID. The pair needs two
                // different types even though the names share a stem.
                case "strategic":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "strategic");
                case "strategiclink":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "strategiclink");
                // nosync is a Bool with no companion field; this method only reports its type.
                case "nosync":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "nosync");
                // hoursactualmanual sits here, far from hoursactual. The two still resolve
                // independently, as Bool and Decimal.
                case "hoursactualmanual":
                    return new FieldInfo(FieldInfo.FieldDataType.Bool, "hoursactualmanual");
                // userdate1 and userdate2 sit earlier among the other dates, and userdate3 through
                // userdate70 start here, so the family covers 70 Date fields. For example
                // "userdate45" returns Date and "userdate71" goes to the default branch. Extending
                // the family means one more case whose label and name strings match.
                case "userdate3":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate3");
                case "userdate4":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate4");
                case "userdate5":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate5");
                case "userdate6":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate6");
                case "userdate7":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate7");
                case "userdate8":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate8");
                case "userdate9":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate9");
                case "userdate10":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate10");
                case "userdate11":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate11");
                case "userdate12":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate12");
                case "userdate13":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate13");
                case "userdate14":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate14");
                case "userdate15":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate15");
                case "userdate16":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate16");
                case "userdate17":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate17");
                case "userdate18":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate18");
                case "userdate19":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate19");
                case "userdate20":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate20");
                case "userdate21":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate21");
                case "userdate22":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate22");
                case "userdate23":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate23");
                case "userdate24":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate24");
                case "userdate25":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate25");
                case "userdate26":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate26");
                case "userdate27":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate27");
                case "userdate28":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate28");
                case "userdate29":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate29");
                case "userdate30":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate30");
                case "userdate31":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate31");
                case "userdate32":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate32");
                case "userdate33":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate33");
                case "userdate34":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate34");
                case "userdate35":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate35");
                case "userdate36":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate36");
                case "userdate37":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate37");
                case "userdate38":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate38");
                case "userdate39":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate39");
                case "userdate40":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate40");
                case "userdate41":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate41");
                case "userdate42":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate42");
                case "userdate43":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate43");
                case "userdate44":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate44");
                case "userdate45":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate45");
                case "userdate46":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate46");
                case "userdate47":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate47");
                case "userdate48":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate48");
                case "userdate49":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate49");
                case "userdate50":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate50");
                case "userdate51":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate51");
                case "userdate52":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate52");
                case "userdate53":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate53");
                case "userdate54":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate54");
                case "userdate55":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate55");
                case "userdate56":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate56");
                case "userdate57":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate57");
                case "userdate58":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate58");
                case "userdate59":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate59");
                case "userdate60":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate60");
                case "userdate61":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate61");
                case "userdate62":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate62");
                case "userdate63":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate63");
                case "userdate64":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate64");
                case "userdate65":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate65");
                case "userdate66":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate66");
                case "userdate67":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate67");
                case "userdate68":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate68");
                case "userdate69":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate69");
                case "userdate70":
                    return new FieldInfo(FieldInfo.FieldDataType.Date, "userdate70");
                // userwhoid1 to userwhoid15 are GUID, while userwho1 to userwho5 after them are
                // String. The two families differ in both type and count, so "userwhoid10"
                // resolves here but "userwho10" reaches the base method.
                case "userwhoid1":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid1");
                case "userwhoid2":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid2");
                case "userwhoid3":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid3");
                case "userwhoid4":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid4");
                case "userwhoid5":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid5");
                case "userwhoid6":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid6");
                case "userwhoid7":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid7");
                case "userwhoid8":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid8");
                case "userwhoid9":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid9");
                case "userwhoid10":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid10");
                case "userwhoid11":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid11");
                case "userwhoid12":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid12");
                case "userwhoid13":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid13");
                case "userwhoid14":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid14");
                case "userwhoid15":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userwhoid15");
                // The five userwho entries are String like who and leadwho, not GUID like the
                // userwhoid family just above.
                case "userwho1":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "userwho1");
                case "userwho2":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "userwho2");
                case "userwho3":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "userwho3");
                case "userwho4":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "userwho4");
                case "userwho5":
                    return new FieldInfo(FieldInfo.FieldDataType.String, "userwho5");
                // userlist1 through userlist30 are GUID, the same type as status, rating and
                // category. "userlist31" matches no label here.
                case "userlist1":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist1");
                case "userlist2":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist2");
                case "userlist3":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist3");
                case "userlist4":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist4");
                case "userlist5":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist5");
                case "userlist6":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist6");
                case "userlist7":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist7");
                case "userlist8":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist8");
                case "userlist9":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist9");
                case "userlist10":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist10");
                case "userlist11":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist11");
                case "userlist12":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist12");
                case "userlist13":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist13");
                case "userlist14":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist14");
                case "userlist15":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist15");
                case "userlist16":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist16");
                case "userlist17":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist17");
                case "userlist18":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist18");
                case "userlist19":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist19");
                case "userlist20":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist20");
                case "userlist21":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist21");
                case "userlist22":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist22");
                case "userlist23":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist23");
                case "userlist24":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist24");
                case "userlist25":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist25");
                case "userlist26":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist26");
                case "userlist27":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist27");
                case "userlist28":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist28");
                case "userlist29":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist29");
                case "userlist30":
                    return new FieldInfo(FieldInfo.FieldDataType.GUID, "userlist30");
                // usernum6 through usernum86 continue the Decimal family begun by usernum1 to
                // usernum5 near the top. The range has no gaps, so every number from 1 to 86 is
                // covered, and a usernum87 would need its own case.
                case "usernum6":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum6");
                case "usernum7":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum7");
                case "usernum8":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum8");
                case "usernum9":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum9");
                case "usernum10":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum10");
                case "usernum11":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum11");
                case "usernum12":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum12");
                case "usernum13":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum13");
                case "usernum14":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum14");
                case "usernum15":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum15");
                case "usernum16":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum16");
                case "usernum17":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum17");
                case "usernum18":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum18");
                case "usernum19":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum19");
                case "usernum20":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum20");
                case "usernum21":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum21");
                case "usernum22":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum22");
                case "usernum23":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum23");
                case "usernum24":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum24");
                case "usernum25":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum25");
                case "usernum26":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum26");
                case "usernum27":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum27");
                case "usernum28":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum28");
                case "usernum29":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum29");
                case "usernum30":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum30");
                case "usernum31":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum31");
                case "usernum32":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum32");
                case "usernum33":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum33");
                case "usernum34":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum34");
                case "usernum35":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum35");
                case "usernum36":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum36");
                case "usernum37":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum37");
                case "usernum38":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum38");
                case "usernum39":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum39");
                case "usernum40":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum40");
                case "usernum41":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum41");
                case "usernum42":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum42");
                case "usernum43":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum43");
                case "usernum44":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum44");
                case "usernum45":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum45");
                case "usernum46":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum46");
                case "usernum47":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum47");
                case "usernum48":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum48");
                case "usernum49":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum49");
                case "usernum50":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum50");
                case "usernum51":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum51");
                case "usernum52":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum52");
                case "usernum53":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum53");
                case "usernum54":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum54");
                case "usernum55":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum55");
                case "usernum56":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum56");
                case "usernum57":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum57");
                case "usernum58":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum58");
                case "usernum59":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum59");
                case "usernum60":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum60");
                case "usernum61":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum61");
                case "usernum62":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum62");
                case "usernum63":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum63");
                case "usernum64":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum64");
                case "usernum65":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum65");
                case "usernum66":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum66");
                case "usernum67":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum67");
                case "usernum68":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum68");
                case "usernum69":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum69");
                case "usernum70":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum70");
                case "usernum71":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum71");
                case "usernum72":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum72");
                case "usernum73":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum73");
                case "usernum74":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum74");
                case "usernum75":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum75");
                case "usernum76":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum76");
                case "usernum77":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum77");
                case "usernum78":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum78");
                case "usernum79":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum79");
                case "usernum80":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum80");
                case "usernum81":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum81");
                case "usernum82":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum82");
                case "usernum83":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum83");
                case "usernum84":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum84");
                case "usernum85":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum85");
                case "usernum86":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "usernum86");
                // userresults1 to userresults10 are Decimal like results; "userresults11" reaches
                // the base lookup.
                case "userresults1":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "userresults1");
                case "userresults2":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "userresults2");
                case "userresults3":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "userresults3");
                case "userresults4":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "userresults4");
                case "userresults5":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "userresults5");
                case "userresults6":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "userresults6");
                case "userresults7":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "userresults7");
                case "userresults8":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "userresults8");
                case "userresults9":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "userresults9");
                case "userresults10":
                    return new FieldInfo(FieldInfo.FieldDataType.Decimal, "userresults10");
                // Any name with no case above arrives here, including null and any spelling that
                // differs only in letter case. It is passed on unchanged, so this method never
                // rejects a name itself.
                default:
                    // The base result is returned as is, so whatever MproItem does with names it
                    // does not recognise also applies to goals.
                    return base.GetFieldInfo(name);
            }
        }
    }
}
