/*
 * Exposes an MproGoal's stored values by lowercase string name, lists which of those names
 * currently apply, moves the goal under a new parent through the database, and works out a cached
 * trend indicator that pairs a colour with a direction. The indicator is built from the goal's XML
 * settings and its progress history. GetVal and GetFields work as a pair: GetFields supplies the
 * names a caller walks through, and GetVal maps each one back to a property. A name added to one
 * of them therefore needs a matching entry in the other. GetFields depends on the static MproAppEx
 * analysis flags, while GetVal answers every name whatever the flags say. GetTrendIndicator is
 * static and works only through the database object passed to it: it reads a cached indicator
 * first and writes the result back before each normal return.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

namespace TelvoNia
{
public partial class MproGoal: MproItem
{
	/// <summary>
	/// Looks up one value by its exact, case-sensitive lowercase name through a flat switch, and
	/// each case returns the matching property boxed as object. Any name without a case ends at the
	/// final return null. A caller therefore cannot tell an unknown name from a property whose
	/// value is itself null. A new property needs a case here and, to be listed, a name in
	/// GetFields.
	/// </summary>
	public override object GetVal(string name)
	{
		switch (name)
		{
			case "parent":
				return Parent;
                
			case "idx":
				return Index;
                
			case "type":
				return Type;
                
			case "status":
				return Status;
                
			case "risk":
				return Risk;
                
			// The manual and ignore names are separate entries, read independently of the risk and
			// status values above. This accessor applies no precedence between them; it only
			// returns what each property holds.
			case "riskmanual":
				return RiskManual;
                
			case "riskignore":
				return RiskIgnore;
                
			case "statusmanual":
				return StatusManual;
                
			case "statusignore":
				return StatusIgnore;
                
			case "startmanual":
				return StartManual;
                
			case "duemanual":
				return DueManual;
                
			case "commonlist1":
				return CommonList1;
                
			case "commonlist2":
				return CommonList2;
                
			case "rating":
				return Rating;
                
			case "schedulestatus":
				return ScheduleStatus;
                
			case "loadfactor":
				return LoadFactor;
                
			case "category":
				return Category;
                
			case "usernum1":
				return UserNum1;
                
			case "weight":
				return Weight;
                
			case "usernum2":
				return UserNum2;
                
			case "usernum3":
				return UserNum3;
                
			case "usernum4":
				return UserNum4;
                
			case "usernum5":
				return UserNum5;
                
			case "commonnum1":
				return CommonNum1;
                
			case "rollupnum1":
				return RollupNum1;
                
			case "rollupnum2":
				return RollupNum2;
                
			case "rollupnum3":
				return RollupNum3;
                
			case "private":
				return Private;
                
			// Each rollup number has its own manual counterpart, returned as a separate value.
			// Nothing here chooses between the plain and the manual value.
			case "rollupnum1manual":
				return RollupNum1Manual;
                
			case "rollupnum2manual":
				return RollupNum2Manual;
                
			case "rollupnum3manual":
				return RollupNum3Manual;
                
			case "percentcomplete":
				return PercentComplete;
                
			case "percentcompletemanual":
				return PercentCompleteManual;
                
			case "hoursallocatedmanual":
				return HoursAllocatedManual;
                
			case "hoursallocated":
				return HoursAllocated;
                
			case "budgetmanual":
				return BudgetManual;
                
			case "budget":
				return Budget;
                
			case "forecastmanual":
				return ForecastManual;
                
			case "forecast":
				return Forecast;
                
			case "actualmanual":
				return ActualManual;
                
			case "actual":
				return Actual;
                
			case "target":
				return Target;
                
			case "results":
				return Results;
                
			case "hoursactualmanual":
				return HoursActualManual;
                
			case "hoursrequiredmanual":
				return HoursRequiredManual;
                
			case "hoursrequired":
				return HoursRequired;
                
			case "hoursactual":
				return HoursActual;
                
			case "percentresourced":
				return PercentResourced;
                
			case "priority":
				return Priority;
                
			case "title":
				return Title;
                
			case "goalindex":
				return GoalIndex;
                
			case "requirements":
				return Requirements;
                
			case "issues":
				return Issues;
                
			case "summarycomment":
				return SummaryComment;
                
			case "userlongtext2":
				return UserLongText2;
                
			case "multipick1":
				return MultiPick1;
                
			case "commontext1":
				return CommonText1;
                
			case "rolldowntext1":
				return RollDownText1;
                
			case "usertext1":
				return UserText1;
                
			case "usertext2":
				return UserText2;
                
			case "editors":
				return Editors;
                
			case "measurementbasis":
				return MeasurementBasis;
                
			case "who":
				return Who;
                
			case "creator":
				return Creator;
                
			case "start":
				return Start;
                
			case "due":
				return Due;
                
			case "commondate1":
				return CommonDate1;
                
			case "goalcompleted":
				return GoalCompleted;
                
			case "goalremind":
				return GoalRemind;
                
			case "lastupdate":
				return LastUpdate;
                
			case "nextdate":
				return NextDate;
                
			case "userdate1":
				return UserDate1;
                
			case "userdate2":
				return UserDate2;
                
			case "originaldue":
				return OriginalDue;
                
			case "documents":
				return Documents;
                
			case "notes":
				return Notes;
                
			case "subs":
				return Subs;
                
			case "todos":
				return Todos;
                
			case "alerts":
				return Alerts;
                
			case "events":
				return Events;
                
			case "progs":
				return Progs;
                
			case "xdata":
				return XData;
                
			case "score":
				return Score;
                
			case "scoreset":
				return ScoreSet;
                
			case "leadwho":
				return LeadWho;

			// Done is checked here, near the end of the fixed names. GetFields, however, lists it
			// straight after private, so the order of these cases has no effect on the order
			// callers receive names in.
			case "done":
				return Done;
                
			case "visibility":
				return Visibility;
                
			case "donevisibility":
				return DoneVisibility;
                
			case "substatus":
				return SubStatus;
                
			case "subrisk":
				return SubRisk;
                
			case "duration":
				// Duration is the only case converted before it is returned: callers get its Ticks
				// count, not the Duration value itself. Code that writes this value back, or
				// compares it, must treat it as a tick count.
				return Duration.Ticks;
                
			case "predecessors":
				return Predecessors;
                
			case "resourceallocation":
				return ResourceAllocation;
							
			case "review":
				return Review;
               
			case "strategic":
				return Strategic;
                
			case "strategiclink":
				return StrategicLink;
                
			case "nosync":
				return NoSync;
				                
			// This case and every numbered user field below it are answered here unconditionally.
			// GetFields, by contrast, lists them only when the MproAppEx analysis flags are on, so
			// a caller can still read them by name while they are not enumerated.
			case "userdate3":
				return UserDate3;
                
			case "userdate4":
				return UserDate4;
                
			case "userdate5":
				return UserDate5;
                
			case "userdate6":
				return UserDate6;
                
			case "userdate7":
				return UserDate7;
                
			case "userdate8":
				return UserDate8;
                
			case "userdate9":
				return UserDate9;
                
			case "userdate10":
				return UserDate10;
                
			case "userdate11":
				return UserDate11;
                
			case "userdate12":
				return UserDate12;
                
			case "userdate13":
				return UserDate13;
                
			case "userdate14":
				return UserDate14;
                
			case "userdate15":
				return UserDate15;
                
			case "userdate16":
				return UserDate16;
                
			case "userdate17":
				return UserDate17;
                
			case "userdate18":
				return UserDate18;
                
			case "userdate19":
				return UserDate19;
                
			case "userdate20":
				return UserDate20;
                
			case "userdate21":
				return UserDate21;
                
			case "userdate22":
				return UserDate22;
                
			case "userdate23":
				return UserDate23;
                
			case "userdate24":
				return UserDate24;
                
			case "userdate25":
				return UserDate25;
                
			case "userdate26":
				return UserDate26;
                
			case "userdate27":
				return UserDate27;
                
			case "userdate28":
				return UserDate28;
                
			case "userdate29":
				return UserDate29;
                
			case "userdate30":
				return UserDate30;
                
			case "userdate31":
				return UserDate31;
                
			case "userdate32":
				return UserDate32;
                
			case "userdate33":
				return UserDate33;
                
			case "userdate34":
				return UserDate34;
                
			case "userdate35":
				return UserDate35;
                
			case "userdate36":
				return UserDate36;
                
			case "userdate37":
				return UserDate37;
                
			case "userdate38":
				return UserDate38;
                
			case "userdate39":
				return UserDate39;
                
			case "userdate40":
				return UserDate40;
                
			case "userdate41":
				return UserDate41;
                
			case "userdate42":
				return UserDate42;
                
			case "userdate43":
				return UserDate43;
                
			case "userdate44":
				return UserDate44;
                
			case "userdate45":
				return UserDate45;
                
			case "userdate46":
				return UserDate46;
                
			case "userdate47":
				return UserDate47;
                
			case "userdate48":
				return UserDate48;
                
			case "userdate49":
				return UserDate49;
                
			case "userdate50":
				return UserDate50;
                
			case "userdate51":
				return UserDate51;
                
			case "userdate52":
				return UserDate52;
                
			case "userdate53":
				return UserDate53;
                
			case "userdate54":
				return UserDate54;
                
			case "userdate55":
				return UserDate55;
                
			case "userdate56":
				return UserDate56;
                
			case "userdate57":
				return UserDate57;
                
			case "userdate58":
				return UserDate58;
                
			case "userdate59":
				return UserDate59;
                
			case "userdate60":
				return UserDate60;
                
			case "userdate61":
				return UserDate61;
                
			case "userdate62":
				return UserDate62;
                
			case "userdate63":
				return UserDate63;
                
			case "userdate64":
				return UserDate64;
                
			case "userdate65":
				return UserDate65;
                
			case "userdate66":
				return UserDate66;
                
			case "userdate67":
				return UserDate67;
                
			case "userdate68":
				return UserDate68;
                
			case "userdate69":
				return UserDate69;
				                
			case "userdate70":
				return UserDate70;
                
			// The fifteen userwhoid names and the five userwho names are separate properties.
			// Reading one does not consult the other.
			case "userwhoid1":
				return UserWhoId1;
                
			case "userwhoid2":
				return UserWhoId2;
                
			case "userwhoid3":
				return UserWhoId3;
                
			case "userwhoid4":
				return UserWhoId4;
                
			case "userwhoid5":
				return UserWhoId5;
                
			case "userwhoid6":
				return UserWhoId6;
                
			case "userwhoid7":
				return UserWhoId7;
                
			case "userwhoid8":
				return UserWhoId8;
                
			case "userwhoid9":
				return UserWhoId9;
                
			case "userwhoid10":
				return UserWhoId10;
                
			case "userwhoid11":
				return UserWhoId11;
                
			case "userwhoid12":
				return UserWhoId12;
                
			case "userwhoid13":
				return UserWhoId13;
                
			case "userwhoid14":
				return UserWhoId14;
                
			case "userwhoid15":
				return UserWhoId15;
                
			case "userwho1":
				return UserWho1;
                
			case "userwho2":
				return UserWho2;
                
			case "userwho3":
				return UserWho3;
                
			case "userwho4":
				return UserWho4;
                
			case "userwho5":
				return UserWho5;
                
			// The cases for userlist21 to userlist30 are reached here regardless of flags.
			// GetFields lists those names only when AnalysisV3Exists is also true.
			case "userlist1":
				return UserList1;
                
			case "userlist2":
				return UserList2;
                
			case "userlist3":
				return UserList3;
                
			case "userlist4":
				return UserList4;
                
			case "userlist5":
				return UserList5;
                
			case "userlist6":
				return UserList6;
                
			case "userlist7":
				return UserList7;
                
			case "userlist8":
				return UserList8;
                
			case "userlist9":
				return UserList9;
                
			case "userlist10":
				return UserList10;
                
			case "userlist11":
				return UserList11;
                
			case "userlist12":
				return UserList12;
                
			case "userlist13":
				return UserList13;
                
			case "userlist14":
				return UserList14;
                
			case "userlist15":
				return UserList15;
                
			case "userlist16":
				return UserList16;
                
			case "userlist17":
				return UserList17;
                
			case "userlist18":
				return UserList18;
                
			case "userlist19":
				return UserList19;
                
			case "userlist20":
				return UserList20;
                
			case "userlist21":
				return UserList21;
                
			case "userlist22":
				return UserList22;
                
			case "userlist23":
				return UserList23;
                
			case "userlist24":
				return UserList24;
                
			case "userlist25":
				return UserList25;
                
			case "userlist26":
				return UserList26;
                
			case "userlist27":
				return UserList27;
                
			case "userlist28":
				return UserList28;
                
			case "userlist29":
				return UserList29;
				                
			case "userlist30":
				return UserList30;
                
			// Continues the numbered series begun by usernum1 to usernum5 near the top. Only those
			// first five are in the set that GetFields always returns.
			case "usernum6":
				return UserNum6;
                
			case "usernum7":
				return UserNum7;
                
			case "usernum8":
				return UserNum8;
                
			case "usernum9":
				return UserNum9;
                
			case "usernum10":
				return UserNum10;
                
			case "usernum11":
				return UserNum11;
                
			case "usernum12":
				return UserNum12;
                
			case "usernum13":
				return UserNum13;
                
			case "usernum14":
				return UserNum14;
                
			case "usernum15":
				return UserNum15;
                
			case "usernum16":
				return UserNum16;
                
			case "usernum17":
				return UserNum17;
                
			case "usernum18":
				return UserNum18;
                
			case "usernum19":
				return UserNum19;
                
			case "usernum20":
				return UserNum20;
                
			case "usernum21":
				return UserNum21;
                
			case "usernum22":
				return UserNum22;
                
			case "usernum23":
				return UserNum23;
                
			case "usernum24":
				return UserNum24;
                
			case "usernum25":
				return UserNum25;
                
			case "usernum26":
				return UserNum26;
                
			case "usernum27":
				return UserNum27;
                
			case "usernum28":
				return UserNum28;
                
			case "usernum29":
				return UserNum29;
                
			case "usernum30":
				return UserNum30;
                
			case "usernum31":
				return UserNum31;
                
			case "usernum32":
				return UserNum32;
                
			case "usernum33":
				return UserNum33;
                
			case "usernum34":
				return UserNum34;
                
			case "usernum35":
				return UserNum35;
                
			case "usernum36":
				return UserNum36;
                
			case "usernum37":
				return UserNum37;
                
			case "usernum38":
				return UserNum38;
                
			case "usernum39":
				return UserNum39;
                
			case "usernum40":
				return UserNum40;
                
			case "usernum41":
				return UserNum41;
                
			case "usernum42":
				return UserNum42;
                
			case "usernum43":
				return UserNum43;
                
			case "usernum44":
				return UserNum44;
                
			case "usernum45":
				return UserNum45;
                
			case "usernum46":
				return UserNum46;
                
			case "usernum47":
				return UserNum47;
                
			case "usernum48":
				return UserNum48;
                
			case "usernum49":
				return UserNum49;
                
			case "usernum50":
				return UserNum50;
                
			case "usernum51":
				return UserNum51;
                
			case "usernum52":
				return UserNum52;
                
			case "usernum53":
				return UserNum53;
                
			case "usernum54":
				return UserNum54;
                
			case "usernum55":
				return UserNum55;
                
			case "usernum56":
				return UserNum56;
                
			case "usernum57":
				return UserNum57;
                
			case "usernum58":
				return UserNum58;
                
			case "usernum59":
				return UserNum59;
                
			case "usernum60":
				return UserNum60;
                
			case "usernum61":
				return UserNum61;
                
			case "usernum62":
				return UserNum62;
                
			case "usernum63":
				return UserNum63;
                
			case "usernum64":
				return UserNum64;
                
			case "usernum65":
				return UserNum65;
                
			case "usernum66":
				return UserNum66;
                
			case "usernum67":
				return UserNum67;
                
			case "usernum68":
				return UserNum68;
                
			case "usernum69":
				return UserNum69;
                
			case "usernum70":
				return UserNum70;
                
			case "usernum71":
				return UserNum71;
                
			case "usernum72":
				return UserNum72;
                
			case "usernum73":
				return UserNum73;
                
			case "usernum74":
				return UserNum74;
                
			case "usernum75":
				return UserNum75;
                
			case "usernum76":
				return UserNum76;
                
			case "usernum77":
				return UserNum77;
                
			case "usernum78":
				return UserNum78;
                
			case "usernum79":
				return UserNum79;
                
			case "usernum80":
				return UserNum80;
                
			case "usernum81":
				return UserNum81;
                
			case "usernum82":
				return UserNum82;
                
			case "usernum83":
				return UserNum83;
                
			case "usernum84":
				return UserNum84;
                
			case "usernum85":
				return UserNum85;
                
			case "usernum86":
				return UserNum86;
                
			case "userresults1":
				return UserResults1;
                
			case "userresults2":
				return UserResults2;
                
			case "userresults3":
				return UserResults3;
                
			case "userresults4":
				return UserResults4;
                
			case "userresults5":
				return UserResults5;
                
			case "userresults6":
				return UserResults6;
                
			case "userresults7":
				return UserResults7;
                
			case "userresults8":
				return UserResults8;
                
			case "userresults9":
				return UserResults9;
                
			case "userresults10":
				return UserResults10;
                
		}
		// Reached only for a name with no case above, so null here stands for an unrecognised
		// name.
		return null;
	}

	/// <summary>
	/// Builds a new ArrayList of field names on every call, so a caller may change the returned
	/// list without affecting later calls. The first 97 names are always present. The numbered user
	/// fields are appended only when MproAppEx.AnalysisExists is true, and two further ranges
	/// depend on the V4 and V3 flags nested inside that check. Every name added here must have a
	/// case in GetVal, or enumerating the fields yields null for it.
	/// </summary>
	public override ArrayList GetFields()
	{
		ArrayList list = new ArrayList();
		list.Add("parent");
		list.Add("idx");
		list.Add("type");
		list.Add("status");
		list.Add("risk");
		list.Add("riskmanual");
		list.Add("riskignore");
		list.Add("statusmanual");
		list.Add("statusignore");
		list.Add("startmanual");
		list.Add("duemanual");
		list.Add("commonlist1");
		list.Add("commonlist2");
		list.Add("rating");
		list.Add("schedulestatus");
		list.Add("loadfactor");
		list.Add("category");
		list.Add("usernum1");
		list.Add("weight");
		list.Add("usernum2");
		list.Add("usernum3");
		list.Add("usernum4");
		list.Add("usernum5");
		list.Add("commonnum1");
		list.Add("rollupnum1");
		list.Add("rollupnum2");
		list.Add("rollupnum3");
		list.Add("private");
		// Done sits here, after private, although GetVal checks it much later. The order of this
		// list is the order callers see.
		list.Add("done");
		list.Add("rollupnum1manual");
		list.Add("rollupnum2manual");
		list.Add("rollupnum3manual");
		list.Add("percentcomplete");
		list.Add("percentcompletemanual");
		list.Add("hoursallocatedmanual");
		list.Add("hoursallocated");
		list.Add("budgetmanual");
		list.Add("budget");
		list.Add("forecastmanual");
		list.Add("forecast");
		list.Add("actualmanual");
		list.Add("actual");
		list.Add("target");
		list.Add("results");
		list.Add("hoursactualmanual");
		list.Add("hoursrequiredmanual");
		list.Add("hoursrequired");
		list.Add("hoursactual");
		list.Add("percentresourced");
		list.Add("priority");
		list.Add("title");
		list.Add("goalindex");
		list.Add("requirements");
		list.Add("issues");
		list.Add("summarycomment");
		list.Add("userlongtext2");
		list.Add("multipick1");
		list.Add("commontext1");
		list.Add("rolldowntext1");
		list.Add("usertext1");
		list.Add("usertext2");
		list.Add("editors");
		list.Add("measurementbasis");
		list.Add("who");
		list.Add("creator");
		list.Add("start");
		list.Add("due");
		list.Add("commondate1");
		list.Add("goalcompleted");
		list.Add("goalremind");
		list.Add("lastupdate");
		list.Add("nextdate");
		// userdate1 and userdate2 belong to the set that is always present. The rest of the
		// userdate series starts inside the analysis block below.
		list.Add("userdate1");
		list.Add("userdate2");
		list.Add("originaldue");
		list.Add("documents");
		list.Add("notes");
		list.Add("subs");
		list.Add("todos");
		list.Add("alerts");
		list.Add("events");
		list.Add("progs");
		list.Add("xdata");
		list.Add("score");
		list.Add("scoreset");
		list.Add("leadwho");
		list.Add("visibility");
		list.Add("donevisibility");
		list.Add("substatus");
		list.Add("subrisk");
		list.Add("duration");
		list.Add("predecessors");
		list.Add("resourceallocation");
		list.Add("review");
		list.Add("strategic");
		list.Add("strategiclink");
		list.Add("nosync");
		// Everything from here to the closing brace is skipped when AnalysisExists is false, which
		// leaves 97 names. With it true but neither nested flag set, 179 more names are added.
		// With both nested flags true, 209 are added, for 306 in total.
		if (MproAppEx.AnalysisExists) {
			list.Add("userdate3");
			list.Add("userdate4");
			list.Add("userdate5");
			list.Add("userdate6");
			list.Add("userdate7");
			list.Add("userdate8");
			list.Add("userdate9");
			list.Add("userdate10");
			list.Add("userdate11");
			list.Add("userdate12");
			list.Add("userdate13");
			list.Add("userdate14");
			list.Add("userdate15");
			list.Add("userdate16");
			list.Add("userdate17");
			list.Add("userdate18");
			list.Add("userdate19");
			list.Add("userdate20");
			list.Add("userdate21");
			list.Add("userdate22");
			list.Add("userdate23");
			list.Add("userdate24");
			list.Add("userdate25");
			list.Add("userdate26");
			list.Add("userdate27");
			list.Add("userdate28");
			list.Add("userdate29");
			list.Add("userdate30");
			list.Add("userdate31");
			list.Add("userdate32");
			list.Add("userdate33");
			list.Add("userdate34");
			list.Add("userdate35");
			list.Add("userdate36");
			list.Add("userdate37");
			list.Add("userdate38");
			list.Add("userdate39");
			list.Add("userdate40");
			list.Add("userdate41");
			list.Add("userdate42");
			list.Add("userdate43");
			list.Add("userdate44");
			list.Add("userdate45");
			list.Add("userdate46");
			list.Add("userdate47");
			list.Add("userdate48");
			list.Add("userdate49");
			list.Add("userdate50");
			// Because this check is nested inside AnalysisExists, userdate51 to userdate70 appear
			// only when both flags are true. AnalysisV4Exists on its own adds nothing.
			if (MproAppEx.AnalysisV4Exists) {
				list.Add("userdate51");
				list.Add("userdate52");
				list.Add("userdate53");
				list.Add("userdate54");
				list.Add("userdate55");
				list.Add("userdate56");
				list.Add("userdate57");
				list.Add("userdate58");
				list.Add("userdate59");
				list.Add("userdate60");
				list.Add("userdate61");
				list.Add("userdate62");
				list.Add("userdate63");
				list.Add("userdate64");
				list.Add("userdate65");
				list.Add("userdate66");
				list.Add("userdate67");
				list.Add("userdate68");
				list.Add("userdate69");
				list.Add("userdate70");
			}
			// These names follow the date block whether or not the V4 dates were added, so their
			// positions shift with that flag. With only the analysis flag, userwhoid1 sits at
			// index 145 (97 base names plus userdate3 to userdate50). With V4 as well, it sits at
			// index 165.
			list.Add("userwhoid1");
			list.Add("userwhoid2");
			list.Add("userwhoid3");
			list.Add("userwhoid4");
			list.Add("userwhoid5");
			list.Add("userwhoid6");
			list.Add("userwhoid7");
			list.Add("userwhoid8");
			list.Add("userwhoid9");
			list.Add("userwhoid10");
			list.Add("userwhoid11");
			list.Add("userwhoid12");
			list.Add("userwhoid13");
			list.Add("userwhoid14");
			list.Add("userwhoid15");
			list.Add("userwho1");
			list.Add("userwho2");
			list.Add("userwho3");
			list.Add("userwho4");
			list.Add("userwho5");
			list.Add("userlist1");
			list.Add("userlist2");
			list.Add("userlist3");
			list.Add("userlist4");
			list.Add("userlist5");
			list.Add("userlist6");
			list.Add("userlist7");
			list.Add("userlist8");
			list.Add("userlist9");
			list.Add("userlist10");
			list.Add("userlist11");
			list.Add("userlist12");
			list.Add("userlist13");
			list.Add("userlist14");
			list.Add("userlist15");
			list.Add("userlist16");
			list.Add("userlist17");
			list.Add("userlist18");
			list.Add("userlist19");
			list.Add("userlist20");
			// As with V4, the V3 flag is consulted only inside the analysis block. It inserts
			// userlist21 to userlist30 between userlist20 and usernum6, which shifts every later
			// index by ten.
			if (MproAppEx.AnalysisV3Exists) {
				list.Add("userlist21");
				list.Add("userlist22");
				list.Add("userlist23");
				list.Add("userlist24");
				list.Add("userlist25");
				list.Add("userlist26");
				list.Add("userlist27");
				list.Add("userlist28");
				list.Add("userlist29");
				list.Add("userlist30");
			}
			// usernum6 to usernum86, then userresults1 to userresults10, close the list. usernum1
			// to usernum5 are already in the base set.
			list.Add("usernum6");
			list.Add("usernum7");
			list.Add("usernum8");
			list.Add("usernum9");
			list.Add("usernum10");
			list.Add("usernum11");
			list.Add("usernum12");
			list.Add("usernum13");
			list.Add("usernum14");
			list.Add("usernum15");
			list.Add("usernum16");
			list.Add("usernum17");
			list.Add("usernum18");
			list.Add("usernum19");
			list.Add("usernum20");
			list.Add("usernum21");
			list.Add("usernum22");
			list.Add("usernum23");
			list.Add("usernum24");
			list.Add("usernum25");
			list.Add("usernum26");
			list.Add("usernum27");
			list.Add("usernum28");
			list.Add("usernum29");
			list.Add("usernum30");
			list.Add("usernum31");
			list.Add("usernum32");
			list.Add("usernum33");
			list.Add("usernum34");
			list.Add("usernum35");
			list.Add("usernum36");
			list.Add("usernum37");
			list.Add("usernum38");
			list.Add("usernum39");
			list.Add("usernum40");
			list.Add("usernum41");
			list.Add("usernum42");
			list.Add("usernum43");
			list.Add("usernum44");
			list.Add("usernum45");
			list.Add("usernum46");
			list.Add("usernum47");
			list.Add("usernum48");
			list.Add("usernum49");
			list.Add("usernum50");
			list.Add("usernum51");
			list.Add("usernum52");
			list.Add("usernum53");
			list.Add("usernum54");
			list.Add("usernum55");
			list.Add("usernum56");
			list.Add("usernum57");
			list.Add("usernum58");
			list.Add("usernum59");
			list.Add("usernum60");
			list.Add("usernum61");
			list.Add("usernum62");
			list.Add("usernum63");
			list.Add("usernum64");
			list.Add("usernum65");
			list.Add("usernum66");
			list.Add("usernum67");
			list.Add("usernum68");
			list.Add("usernum69");
			list.Add("usernum70");
			list.Add("usernum71");
			list.Add("usernum72");
			list.Add("usernum73");
			list.Add("usernum74");
			list.Add("usernum75");
			list.Add("usernum76");
			list.Add("usernum77");
			list.Add("usernum78");
			list.Add("usernum79");
			list.Add("usernum80");
			list.Add("usernum81");
			list.Add("usernum82");
			list.Add("usernum83");
			list.Add("usernum84");
			list.Add("usernum85");
			list.Add("usernum86");
			list.Add("userresults1");
			list.Add("userresults2");
			list.Add("userresults3");
			list.Add("userresults4");
			list.Add("userresults5");
			list.Add("userresults6");
			list.Add("userresults7");
			list.Add("userresults8");
			list.Add("userresults9");
			list.Add("userresults10");
		}
		return list;
	}
	
	/// <summary>
	/// Passes this goal, the parent Guid and the index straight to the database object held by
	/// MproAppEx. The method assigns no property itself, so Parent and Index reflect the move only
	/// if that database call updates them.
	/// </summary>
	public void SetParent(Guid parent, int idx)
	{
		// sets this MproGoal's new parent
		MproAppEx.Database.SetGoalParent(this, parent, idx);
	}

	
	
	/// <summary>
	/// Returns a goal's trend indicator by combining the colour of its score with the direction of
	/// its recent values. The result is memoised per Guid in db: a stored value other than NotFound
	/// is returned at once. Each normal return stores its result first, so later calls skip the XML
	/// parsing and progress queries. The score and progs arguments are used as given; only xdata is
	/// parsed.
	/// </summary>
	public static MproGoal.MproTrendIndicator GetTrendIndicator(Guid guid, decimal score, string xdata, int progs, TelvoNia db)
	{
		// before calculating, check for value to be set already
		//  and return that value
		// after calc, store value
		MproGoal.MproTrendIndicator trendValue = db.GetTrendIndicator(guid); 
		// NotFound is the only value that means nothing is stored. Any other value, including Null
		// and Error, counts as a cached answer and ends the method here.
		if (trendValue != MproGoal.MproTrendIndicator.NotFound) return trendValue;
		// The default result, kept for a score colour that none of the cases below match.
		trendValue = MproTrendIndicator.Null;		
		
		// Missing XML is cached as Null, the same result as unparsable XML or XML without a score
		// element.
		if (xdata == null) {
			db.SetTrendIndicator(guid, MproTrendIndicator.Null);
			return MproTrendIndicator.Null;
		}
		XmlDocument xdoc = new XmlDocument();
		// Any exception from LoadXml is caught, not only one caused by malformed text, and is
		// cached as Null.
		try {
			xdoc.LoadXml(xdata);
		} catch {
			db.SetTrendIndicator(guid, MproTrendIndicator.Null);
			return MproTrendIndicator.Null;
		}
		// The score element must be a direct child of the root. A bare name in SelectSingleNode
		// does not search deeper levels.
		XmlNode xscore = xdoc.DocumentElement.SelectSingleNode("score");
		if (xscore == null) {
			db.SetTrendIndicator(guid, MproTrendIndicator.Null);
			return MproTrendIndicator.Null;
		}
		MproTrend trend = MproTrend.Null;
		XmlNode xtrend = xscore.SelectSingleNode("trend");
		// A score element without a trend child is cached as Error. This is the only path that
		// stores Error.
		if (xtrend == null) {
			db.SetTrendIndicator(guid, MproTrendIndicator.Error);
			return MproTrendIndicator.Error;
		}
		// The type attribute must exist and parse as an MproTrendType, compared case-sensitively
		// because Enum.Parse is called without ignoreCase. A missing attribute or an unparsable
		// value throws here, and then nothing is cached. A parsed type that none of these cases
		// handles leaves trend at Null.
		switch ((MproTrendType) Enum.Parse(typeof(MproTrendType), (string) xtrend.Attributes["type"].Value)) {
			case MproTrendType.ResultsHistory:
				// This type, like LastNDays, requires a days attribute that Convert.ToInt32 can
				// parse. The trend itself is computed entirely by db.
				trend = db.GetResultsTrend(guid, Convert.ToInt32((string) xtrend.Attributes["days"].Value));
				break;
			case MproTrendType.SubGoalAverage:
				// This type yields no direction, so the score colour alone decides the indicator.
				trend = MproTrend.Null;
				break;
			case MproTrendType.Last2Updates:
				// With one or no progress updates, no query is made and trend stays Null.
				if (progs > 1) {
					DataSet ds = db.GetProgressLast2(guid);
					// A missing progress table, or any row count other than exactly two, leaves
					// trend at Null.
					if (ds.Tables["progress"] != null) {
						if (ds.Tables["progress"].Rows.Count == 2) {
							// Each usernum4 cell must hold a decimal, because this is an unboxing
							// cast; a DBNull value would throw here. Row 1 is compared against row
							// 0.
							decimal val1 = (decimal) ds.Tables["progress"].Rows[1]["usernum4"];
							decimal val2 = (decimal) ds.Tables["progress"].Rows[0]["usernum4"];
							if (val1 == val2) {
								trend = MproTrend.Flat;
							} else if (val1 > val2) {
								trend = MproTrend.Down;
							} else {
								trend = MproTrend.Up;
							}
						}					
					} 
				}
				break;
			case MproTrendType.LastNDays:
				if (progs > 1) {
					// The days attribute bounds the query. The progs check above still requires
					// more than one update before any query is made.
					DataSet ds = db.GetProgressLastNDays(guid, Convert.ToInt32((string) xtrend.Attributes["days"].Value));
					if (ds.Tables["progress"] != null) {
						// Requiring at least two rows keeps both halves non-empty, so neither
						// division below is by zero.
						if (ds.Tables["progress"].Rows.Count > 1) {
							// split rows at the midpoint and average each half
							Int32 medianIdx = ds.Tables["progress"].Rows.Count/2;
							// Integer division puts the extra row of an odd count into the second
							// half. With 5 rows, medianIdx is 2, so rows 0 and 1 are averaged into
							// avg1 and rows 2 to 4 into avg2.
							decimal avg1 = 0.0M;
							decimal avg2 = 0.0M;
							for (var i=0; i < medianIdx; i++) {
								avg1 += (decimal) ds.Tables["progress"].Rows[i]["usernum4"];
							}
							avg1 /= (decimal) medianIdx;
							for (var i=medianIdx; i < ds.Tables["progress"].Rows.Count; i++) {
								avg2 += (decimal) ds.Tables["progress"].Rows[i]["usernum4"];
							}
							// The cast binds before the subtraction, so this divides by the second
							// half's row count: with 5 rows, 5 - 2 = 3.
							avg2 /= (decimal) ds.Tables["progress"].Rows.Count - medianIdx;
							// Convert.ToInt32 rounds each average to the nearest whole number,
							// with halves going to the even number. Averages of 10.2 and 10.4 both
							// become 10 and count as Flat, and 14.5 becomes 14.
							int val1 = Convert.ToInt32(avg1);
							int val2 = Convert.ToInt32(avg2);
							if (val1 == val2) {
								trend = MproTrend.Flat;
							} else if (val1 < val2) {
								trend = MproTrend.Down;
							} else {
								trend = MproTrend.Up;
							}
						}
					}
				}
				break;
		}
		// The colour comes from GetScoreColor, given the score argument and the score element. A
		// colour that none of these cases match leaves trendValue at Null.
		switch (GetScoreColor(score, xscore)) {
			// White maps every direction to Null, so a White score never carries a direction.
			case MproTrendColor.White:
				switch (trend) {
					case MproTrend.Down:
						trendValue = MproTrendIndicator.Null;
						break;
					case MproTrend.Flat:
						trendValue = MproTrendIndicator.Null;
						break;
					case MproTrend.Null:
						trendValue = MproTrendIndicator.Null;
						break;
					case MproTrend.Up:
						trendValue = MproTrendIndicator.Null;
						break;
				}
				break;
			// For each coloured case, a Null trend gives the plain colour indicator, and each
			// direction gives the matching colour-plus-direction value.
			case MproTrendColor.Green:
				switch (trend) {
					case MproTrend.Down:
						trendValue = MproTrendIndicator.GreenDown;
						break;
					case MproTrend.Flat:
						trendValue = MproTrendIndicator.GreenFlat;
						break;
					case MproTrend.Null:
						trendValue = MproTrendIndicator.Green;
						break;
					case MproTrend.Up:
						trendValue = MproTrendIndicator.GreenUp;
						break;
				}
				break;
			// Same mapping as Green, using the Yellow values.
			case MproTrendColor.Yellow:
				switch (trend) {
					case MproTrend.Down:
						trendValue = MproTrendIndicator.YellowDown;
						break;
					case MproTrend.Flat:
						trendValue = MproTrendIndicator.YellowFlat;
						break;
					case MproTrend.Null:
						trendValue = MproTrendIndicator.Yellow;
						break;
					case MproTrend.Up:
						trendValue = MproTrendIndicator.YellowUp;
						break;
				}
				break;
			// Same mapping again, using the Red values.
			case MproTrendColor.Red:
				switch (trend) {
					case MproTrend.Down:
						trendValue = MproTrendIndicator.RedDown;
						break;
					case MproTrend.Flat:
						trendValue = MproTrendIndicator.RedFlat;
						break;
					case MproTrend.Null:
						trendValue = MproTrendIndicator.Red;
						break;
					case MproTrend.Up:
						trendValue = MproTrendIndicator.RedUp;
						break;
				}
				break;
		}
		// Stores whatever was chosen, Null included. Later calls return this value until db
		// reports NotFound for the Guid again, so new progress or a changed score is not picked up
		// before then.
		db.SetTrendIndicator(guid, trendValue);
		return trendValue;
	}

}

}
