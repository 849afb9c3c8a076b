/*
 * Persists a goal through the shared MproAppEx.Database and lets callers set its fields by name.
 * Create inserts a row, or, for a guid that Exists reports, loads that row instead. Load and
 * Update read and write the row and then empty the inherited changed collection, so after either
 * call nothing counts as pending. SetVal maps a lowercase field name onto the matching typed
 * property by unboxing the value, and ignores any name it does not list. Changing the parent
 * through SetVal writes the goal with Update first and only then calls SetParent, so values set
 * earlier reach the database before the move.
 */
using System;

namespace TelvoNia
{
    public partial class MproGoal : MproItem
    {
        /// <summary>
        /// Inserts a goal row with this goal's values (the defaults while it has no row yet).
        /// </summary>
        public override void Create()
        {
            // Guid.Empty stands where Create(Guid) passes the caller's guid, so this overload
            // hands InsertItem no identity of its own. The changed collection is not touched here,
            // unlike in Load and Update.
            MproAppEx.Database.InsertItem(this, Guid.Empty);
        }

        /// <summary>
        /// Inserts a goal row with the given guid, or loads it when that goal already exists.
        /// </summary>
        public override void Create(Guid guid)
        {
            // When Exists reports the guid, nothing is inserted. Load then overwrites this
            // object's in-memory values with the stored row and clears changed, so values set
            // before the call are replaced rather than written. Calling Create twice with the same
            // guid therefore inserts the first time and loads the second time.
            if (!Exists(guid))
                MproAppEx.Database.InsertItem(this, guid);
            else
                Load(guid);
        }

        /// <summary>
        /// Fills this goal from the row with the given guid through the shared database object.
        /// Reading uses the generic LoadItem, while saving goes through the goal-specific
        /// UpdateGoal.
        /// </summary>
        public override void Load(Guid guid)
        {
            MproAppEx.Database.LoadItem(this, guid);
            // Cleared after the read so the values just loaded are not treated as edits waiting to
            // be saved. If LoadItem throws, this line is skipped and changed keeps what it held.
            changed.Clear();
        }

        /// <summary>
        /// Writes this goal's current values with UpdateGoal, then forgets pending changes. SetVal
        /// calls this when the parent changes, so Update can run in the middle of a caller's series
        /// of SetVal calls.
        /// </summary>
        public override void Update()
        {
            MproAppEx.Database.UpdateGoal(this);
            // Runs only after UpdateGoal returns. An exception from the write leaves changed
            // intact, so a later Update still sees the same pending entries.
            changed.Clear();
        }

        /// <summary>
        /// Set value of a goal field/property
        /// Value will be saved to database when the goal is updated
        /// </summary>
        /// <param name="name">Field/property name</param>
        /// <param name="val">Field/property value</param>
        public override void SetVal(string name, object val)
        {
            // The match is exact and case-sensitive: "Title" or "title " matches no case, and the
            // call then does nothing and raises no error. Each case unboxes val, so its runtime
            // type must be exactly the property's type. A boxed int 5 passed for "weight" throws
            // InvalidCastException because decimal is required. A null val throws for every
            // value-type case, while the string cases accept null.
            switch (name)
            {
                // This is the only case that does more than assign a property: moving a goal
                // writes to the database, not just to this object.
                case "parent":
                    // Comparing first makes passing the current parent a no-op, so no write
                    // happens. A null or non-Guid val throws here, before anything is saved.
                    if (Parent != (Guid)val)
                    {
                        // Saves the goal and clears changed before reparenting, so fields set by
                        // earlier SetVal calls are written while the old parent is still in place.
                        // Without this step they would still be pending when SetParent runs.
                        Update();
                        // Parent is not assigned directly anywhere in this method. The new value
                        // reaches the goal only through SetParent, which this path always calls
                        // with 0 as its second argument.
                        SetParent((Guid)val, 0);
                    }
                    break;
                case "idx": Index = (int)val; break;
                // Lookup-style fields such as type, status and risk take Guid values. Guid.Empty
                // is accepted like any other value, since nothing here checks it.
                case "type": Type = (Guid)val; break;
                case "status": Status = (Guid)val; break;
                case "risk": Risk = (Guid)val; break;
                // The manual and ignore flags are plain bools, set independently of the values
                // they sit beside. Setting "riskmanual" here does not change Risk, and setting
                // "risk" does not change RiskManual.
                case "riskmanual": RiskManual = (bool)val; break;
                case "riskignore": RiskIgnore = (bool)val; break;
                case "statusmanual": StatusManual = (bool)val; break;
                case "statusignore": StatusIgnore = (bool)val; break;
                // String cases accept null as well as any text. No length or format check is made
                // here.
                case "title": Title = (string)val; break;
                case "startmanual": StartManual = (bool)val; break;
                case "duemanual": DueManual = (bool)val; break;
                case "goalindex": GoalIndex = (string)val; break;
                case "commonlist1": CommonList1 = (Guid)val; break;
                case "commonlist2": CommonList2 = (Guid)val; break;
                case "rating": Rating = (Guid)val; break;
                case "schedulestatus": ScheduleStatus = (Guid)val; break;
                case "loadfactor": LoadFactor = (Guid)val; break;
                case "requirements": Requirements = (string)val; break;
                case "issues": Issues = (string)val; break;
                case "summarycomment": SummaryComment = (string)val; break;
                case "userlongtext2": UserLongText2 = (string)val; break;
                case "multipick1": MultiPick1 = (string)val; break;
                case "commontext1": CommonText1 = (string)val; break;
                case "rolldowntext1": RollDownText1 = (string)val; break;
                case "usertext1": UserText1 = (string)val; break;
                case "usertext2": UserText2 = (string)val; break;
                case "editors": Editors = (string)val; break;
                case "category": Category = (Guid)val; break;
                case "usernum1": UserNum1 = (decimal)val; break;
                case "weight": Weight = (decimal)val; break;
                case "usernum2": UserNum2 = (decimal)val; break;
                case "usernum3": UserNum3 = (decimal)val; break;
                case "usernum4": UserNum4 = (decimal)val; break;
                case "usernum5": UserNum5 = (decimal)val; break;
                case "commonnum1": CommonNum1 = (decimal)val; break;
                case "rollupnum1": RollupNum1 = (decimal)val; break;
                case "rollupnum2": RollupNum2 = (decimal)val; break;
                case "rollupnum3": RollupNum3 = (decimal)val; break;
                case "private": Private = (bool)val; break;
                case "done": Done = (bool)val; break;
                case "rollupnum1manual": RollupNum1Manual = (bool)val; break;
                case "rollupnum2manual": RollupNum2Manual = (bool)val; break;
                case "rollupnum3manual": RollupNum3Manual = (bool)val; break;
                // PercentComplete takes any decimal. Nothing here limits it to a range, so 150m or
                // -1m is stored as given.
                case "percentcomplete": PercentComplete = (decimal)val; break;
                case "percentcompletemanual": PercentCompleteManual = (bool)val; break;
                case "hoursallocatedmanual": HoursAllocatedManual = (bool)val; break;
                case "hoursallocated": HoursAllocated = (decimal)val; break;
                case "budgetmanual": BudgetManual = (bool)val; break;
                case "budget": Budget = (decimal)val; break;
                case "forecastmanual": ForecastManual = (bool)val; break;
                case "forecast": Forecast = (decimal)val; break;
                case "actualmanual": ActualManual = (bool)val; break;
                case "actual": Actual = (decimal)val; break;
                case "priority": Priority = (Guid)val; break;
                case "target": Target = (decimal)val; break;
                case "results": Results = (decimal)val; break;
                case "measurementbasis": MeasurementBasis = (string)val; break;
                case "who": Who = (string)val; break;
                case "creator": Creator = (Guid)val; break;
                // Date cases need a boxed DateTime. A date passed as text throws
                // InvalidCastException rather than being parsed.
                case "start": Start = (DateTime)val; break;
                case "due": Due = (DateTime)val; break;
                case "commondate1": CommonDate1 = (DateTime)val; break;
                case "goalcompleted": GoalCompleted = (DateTime)val; break;
                case "goalremind": GoalRemind = (DateTime)val; break;
                // LastUpdate changes only when a caller passes it by name. Neither this method nor
                // Update in this file sets it on its own.
                case "lastupdate": LastUpdate = (DateTime)val; break;
                case "nextdate": NextDate = (DateTime)val; break;
                case "userdate1": UserDate1 = (DateTime)val; break;
                case "userdate2": UserDate2 = (DateTime)val; break;
                case "hoursrequiredmanual": HoursRequiredManual = (bool)val; break;
                case "hoursactualmanual": HoursActualManual = (bool)val; break;
                case "hoursrequired": HoursRequired = (decimal)val; break;
                case "hoursactual": HoursActual = (decimal)val; break;
                case "originaldue": OriginalDue = (DateTime)val; break;
                case "percentresourced": PercentResourced = (decimal)val; break;
                case "documents": Documents = (string)val; break;
                case "notes": Notes = (string)val; break;
                case "subs": Subs = (int)val; break;
                case "todos": Todos = (int)val; break;
                case "alerts": Alerts = (int)val; break;
                case "events": Events = (int)val; break;
                case "progs": Progs = (int)val; break;
                case "xdata": XData = (string)val; break;
                case "score": Score = (decimal)val; break;
                case "scoreset": ScoreSet = (bool)val; break;
                case "leadwho": LeadWho = (string)val; break;
                case "visibility": Visibility = (string)val; break;
                case "donevisibility": DoneVisibility = (string)val; break;
                case "substatus": SubStatus = (Guid)val; break;
                case "subrisk": SubRisk = (Guid)val; break;
                // This is the one case that accepts two types. A boxed Int64 is read as a tick
                // count: 36000000000 becomes one hour, since there are 10,000,000 ticks per second
                // and 3600 seconds in an hour. A boxed TimeSpan is unboxed directly. A boxed int
                // such as 60 fails the Int64 type test and then fails the TimeSpan cast, and a
                // null val throws on GetType.
                case "duration": Duration = (val.GetType() == typeof(Int64)) ? new TimeSpan((Int64)val) : (TimeSpan)val; break;
                case "predecessors": Predecessors = (string)val; break;
                case "resourceallocation": ResourceAllocation = (bool)val; break;
                case "review": Review = (bool)val; break;
                case "strategic": Strategic = (bool)val; break;
                case "strategiclink": StrategicLink = (Guid)val; break;
                case "nosync": NoSync = (bool)val; break;
                // userdate3 to userdate70 continue userdate1 and userdate2 from above. Like every
                // date case, they require a boxed DateTime.
                case "userdate3": UserDate3 = (DateTime)val; break;
                case "userdate4": UserDate4 = (DateTime)val; break;
                case "userdate5": UserDate5 = (DateTime)val; break;
                case "userdate6": UserDate6 = (DateTime)val; break;
                case "userdate7": UserDate7 = (DateTime)val; break;
                case "userdate8": UserDate8 = (DateTime)val; break;
                case "userdate9": UserDate9 = (DateTime)val; break;
                case "userdate10": UserDate10 = (DateTime)val; break;
                case "userdate11": UserDate11 = (DateTime)val; break;
                case "userdate12": UserDate12 = (DateTime)val; break;
                case "userdate13": UserDate13 = (DateTime)val; break;
                case "userdate14": UserDate14 = (DateTime)val; break;
                case "userdate15": UserDate15 = (DateTime)val; break;
                case "userdate16": UserDate16 = (DateTime)val; break;
                case "userdate17": UserDate17 = (DateTime)val; break;
                case "userdate18": UserDate18 = (DateTime)val; break;
                case "userdate19": UserDate19 = (DateTime)val; break;
                case "userdate20": UserDate20 = (DateTime)val; break;
                case "userdate21": UserDate21 = (DateTime)val; break;
                case "userdate22": UserDate22 = (DateTime)val; break;
                case "userdate23": UserDate23 = (DateTime)val; break;
                case "userdate24": UserDate24 = (DateTime)val; break;
                case "userdate25": UserDate25 = (DateTime)val; break;
                case "userdate26": UserDate26 = (DateTime)val; break;
                case "userdate27": UserDate27 = (DateTime)val; break;
                case "userdate28": UserDate28 = (DateTime)val; break;
                case "userdate29": UserDate29 = (DateTime)val; break;
                case "userdate30": UserDate30 = (DateTime)val; break;
                case "userdate31": UserDate31 = (DateTime)val; break;
                case "userdate32": UserDate32 = (DateTime)val; break;
                case "userdate33": UserDate33 = (DateTime)val; break;
                case "userdate34": UserDate34 = (DateTime)val; break;
                case "userdate35": UserDate35 = (DateTime)val; break;
                case "userdate36": UserDate36 = (DateTime)val; break;
                case "userdate37": UserDate37 = (DateTime)val; break;
                case "userdate38": UserDate38 = (DateTime)val; break;
                case "userdate39": UserDate39 = (DateTime)val; break;
                case "userdate40": UserDate40 = (DateTime)val; break;
                case "userdate41": UserDate41 = (DateTime)val; break;
                case "userdate42": UserDate42 = (DateTime)val; break;
                case "userdate43": UserDate43 = (DateTime)val; break;
                case "userdate44": UserDate44 = (DateTime)val; break;
                case "userdate45": UserDate45 = (DateTime)val; break;
                case "userdate46": UserDate46 = (DateTime)val; break;
                case "userdate47": UserDate47 = (DateTime)val; break;
                case "userdate48": UserDate48 = (DateTime)val; break;
                case "userdate49": UserDate49 = (DateTime)val; break;
                case "userdate50": UserDate50 = (DateTime)val; break;
                case "userdate51": UserDate51 = (DateTime)val; break;
                case "userdate52": UserDate52 = (DateTime)val; break;
                case "userdate53": UserDate53 = (DateTime)val; break;
                case "userdate54": UserDate54 = (DateTime)val; break;
                case "userdate55": UserDate55 = (DateTime)val; break;
                case "userdate56": UserDate56 = (DateTime)val; break;
                case "userdate57": UserDate57 = (DateTime)val; break;
                case "userdate58": UserDate58 = (DateTime)val; break;
                case "userdate59": UserDate59 = (DateTime)val; break;
                case "userdate60": UserDate60 = (DateTime)val; break;
                case "userdate61": UserDate61 = (DateTime)val; break;
                case "userdate62": UserDate62 = (DateTime)val; break;
                case "userdate63": UserDate63 = (DateTime)val; break;
                case "userdate64": UserDate64 = (DateTime)val; break;
                case "userdate65": UserDate65 = (DateTime)val; break;
                case "userdate66": UserDate66 = (DateTime)val; break;
                case "userdate67": UserDate67 = (DateTime)val; break;
                case "userdate68": UserDate68 = (DateTime)val; break;
                case "userdate69": UserDate69 = (DateTime)val; break;
                case "userdate70": UserDate70 = (DateTime)val; break;
                // The numbered blocks differ in type. userwhoid1 to userwhoid15 take Guid values,
                // while userwho1 to userwho5 below take strings. Passing a Guid for a "userwho"
                // name, or a string for a "userwhoid" name, therefore throws.
                case "userwhoid1": UserWhoId1 = (Guid)val; break;
                case "userwhoid2": UserWhoId2 = (Guid)val; break;
                case "userwhoid3": UserWhoId3 = (Guid)val; break;
                case "userwhoid4": UserWhoId4 = (Guid)val; break;
                case "userwhoid5": UserWhoId5 = (Guid)val; break;
                case "userwhoid6": UserWhoId6 = (Guid)val; break;
                case "userwhoid7": UserWhoId7 = (Guid)val; break;
                case "userwhoid8": UserWhoId8 = (Guid)val; break;
                case "userwhoid9": UserWhoId9 = (Guid)val; break;
                case "userwhoid10": UserWhoId10 = (Guid)val; break;
                case "userwhoid11": UserWhoId11 = (Guid)val; break;
                case "userwhoid12": UserWhoId12 = (Guid)val; break;
                case "userwhoid13": UserWhoId13 = (Guid)val; break;
                case "userwhoid14": UserWhoId14 = (Guid)val; break;
                case "userwhoid15": UserWhoId15 = (Guid)val; break;
                case "userwho1": UserWho1 = (string)val; break;
                case "userwho2": UserWho2 = (string)val; break;
                case "userwho3": UserWho3 = (string)val; break;
                case "userwho4": UserWho4 = (string)val; break;
                case "userwho5": UserWho5 = (string)val; break;
                // userlist1 to userlist30 take Guid values, like the other list fields earlier in
                // the switch.
                case "userlist1": UserList1 = (Guid)val; break;
                case "userlist2": UserList2 = (Guid)val; break;
                case "userlist3": UserList3 = (Guid)val; break;
                case "userlist4": UserList4 = (Guid)val; break;
                case "userlist5": UserList5 = (Guid)val; break;
                case "userlist6": UserList6 = (Guid)val; break;
                case "userlist7": UserList7 = (Guid)val; break;
                case "userlist8": UserList8 = (Guid)val; break;
                case "userlist9": UserList9 = (Guid)val; break;
                case "userlist10": UserList10 = (Guid)val; break;
                case "userlist11": UserList11 = (Guid)val; break;
                case "userlist12": UserList12 = (Guid)val; break;
                case "userlist13": UserList13 = (Guid)val; break;
                case "userlist14": UserList14 = (Guid)val; break;
                case "userlist15": UserList15 = (Guid)val; break;
                case "userlist16": UserList16 = (Guid)val; break;
                case "userlist17": UserList17 = (Guid)val; break;
                case "userlist18": UserList18 = (Guid)val; break;
                case "userlist19": UserList19 = (Guid)val; break;
                case "userlist20": UserList20 = (Guid)val; break;
                case "userlist21": UserList21 = (Guid)val; break;
                case "userlist22": UserList22 = (Guid)val; break;
                case "userlist23": UserList23 = (Guid)val; break;
                case "userlist24": UserList24 = (Guid)val; break;
                case "userlist25": UserList25 = (Guid)val; break;
                case "userlist26": UserList26 = (Guid)val; break;
                case "userlist27": UserList27 = (Guid)val; break;
                case "userlist28": UserList28 = (Guid)val; break;
                case "userlist29": UserList29 = (Guid)val; break;
                case "userlist30": UserList30 = (Guid)val; break;
                // usernum6 to usernum86 continue usernum1 to usernum5 from earlier in the switch.
                // Each needs a boxed decimal, so a double such as 2.5 must be converted to 2.5m
                // before the call.
                case "usernum6": UserNum6 = (decimal)val; break;
                case "usernum7": UserNum7 = (decimal)val; break;
                case "usernum8": UserNum8 = (decimal)val; break;
                case "usernum9": UserNum9 = (decimal)val; break;
                case "usernum10": UserNum10 = (decimal)val; break;
                case "usernum11": UserNum11 = (decimal)val; break;
                case "usernum12": UserNum12 = (decimal)val; break;
                case "usernum13": UserNum13 = (decimal)val; break;
                case "usernum14": UserNum14 = (decimal)val; break;
                case "usernum15": UserNum15 = (decimal)val; break;
                case "usernum16": UserNum16 = (decimal)val; break;
                case "usernum17": UserNum17 = (decimal)val; break;
                case "usernum18": UserNum18 = (decimal)val; break;
                case "usernum19": UserNum19 = (decimal)val; break;
                case "usernum20": UserNum20 = (decimal)val; break;
                case "usernum21": UserNum21 = (decimal)val; break;
                case "usernum22": UserNum22 = (decimal)val; break;
                case "usernum23": UserNum23 = (decimal)val; break;
                case "usernum24": UserNum24 = (decimal)val; break;
                case "usernum25": UserNum25 = (decimal)val; break;
                case "usernum26": UserNum26 = (decimal)val; break;
                case "usernum27": UserNum27 = (decimal)val; break;
                case "usernum28": UserNum28 = (decimal)val; break;
                case "usernum29": UserNum29 = (decimal)val; break;
                case "usernum30": UserNum30 = (decimal)val; break;
                case "usernum31": UserNum31 = (decimal)val; break;
                case "usernum32": UserNum32 = (decimal)val; break;
                case "usernum33": UserNum33 = (decimal)val; break;
                case "usernum34": UserNum34 = (decimal)val; break;
                case "usernum35": UserNum35 = (decimal)val; break;
                case "usernum36": UserNum36 = (decimal)val; break;
                case "usernum37": UserNum37 = (decimal)val; break;
                case "usernum38": UserNum38 = (decimal)val; break;
                case "usernum39": UserNum39 = (decimal)val; break;
                case "usernum40": UserNum40 = (decimal)val; break;
                case "usernum41": UserNum41 = (decimal)val; break;
                case "usernum42": UserNum42 = (decimal)val; break;
                case "usernum43": UserNum43 = (decimal)val; break;
                case "usernum44": UserNum44 = (decimal)val; break;
                case "usernum45": UserNum45 = (decimal)val; break;
                case "usernum46": UserNum46 = (decimal)val; break;
                case "usernum47": UserNum47 = (decimal)val; break;
                case "usernum48": UserNum48 = (decimal)val; break;
                case "usernum49": UserNum49 = (decimal)val; break;
                case "usernum50": UserNum50 = (decimal)val; break;
                case "usernum51": UserNum51 = (decimal)val; break;
                case "usernum52": UserNum52 = (decimal)val; break;
                case "usernum53": UserNum53 = (decimal)val; break;
                case "usernum54": UserNum54 = (decimal)val; break;
                case "usernum55": UserNum55 = (decimal)val; break;
                case "usernum56": UserNum56 = (decimal)val; break;
                case "usernum57": UserNum57 = (decimal)val; break;
                case "usernum58": UserNum58 = (decimal)val; break;
                case "usernum59": UserNum59 = (decimal)val; break;
                case "usernum60": UserNum60 = (decimal)val; break;
                case "usernum61": UserNum61 = (decimal)val; break;
                case "usernum62": UserNum62 = (decimal)val; break;
                case "usernum63": UserNum63 = (decimal)val; break;
                case "usernum64": UserNum64 = (decimal)val; break;
                case "usernum65": UserNum65 = (decimal)val; break;
                case "usernum66": UserNum66 = (decimal)val; break;
                case "usernum67": UserNum67 = (decimal)val; break;
                case "usernum68": UserNum68 = (decimal)val; break;
                case "usernum69": UserNum69 = (decimal)val; break;
                case "usernum70": UserNum70 = (decimal)val; break;
                case "usernum71": UserNum71 = (decimal)val; break;
                case "usernum72": UserNum72 = (decimal)val; break;
                case "usernum73": UserNum73 = (decimal)val; break;
                case "usernum74": UserNum74 = (decimal)val; break;
                case "usernum75": UserNum75 = (decimal)val; break;
                case "usernum76": UserNum76 = (decimal)val; break;
                case "usernum77": UserNum77 = (decimal)val; break;
                case "usernum78": UserNum78 = (decimal)val; break;
                case "usernum79": UserNum79 = (decimal)val; break;
                case "usernum80": UserNum80 = (decimal)val; break;
                case "usernum81": UserNum81 = (decimal)val; break;
                case "usernum82": UserNum82 = (decimal)val; break;
                case "usernum83": UserNum83 = (decimal)val; break;
                case "usernum84": UserNum84 = (decimal)val; break;
                case "usernum85": UserNum85 = (decimal)val; break;
                case "usernum86": UserNum86 = (decimal)val; break;
                // userresults1 to userresults10 also unbox decimals. Names past the last listed
                // number, such as "userresults11" or "usernum87", fall out of the switch without
                // assigning anything.
                case "userresults1": UserResults1 = (decimal)val; break;
                case "userresults2": UserResults2 = (decimal)val; break;
                case "userresults3": UserResults3 = (decimal)val; break;
                case "userresults4": UserResults4 = (decimal)val; break;
                case "userresults5": UserResults5 = (decimal)val; break;
                case "userresults6": UserResults6 = (decimal)val; break;
                case "userresults7": UserResults7 = (decimal)val; break;
                case "userresults8": UserResults8 = (decimal)val; break;
                case "userresults9": UserResults9 = (decimal)val; break;
                case "userresults10": UserResults10 = (decimal)val; break;
            }
        }
    }
}
