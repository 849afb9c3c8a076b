/*
 * Maps a progress entry onto the MproItem data row, with typed properties for each field and the
 * string-keyed GetFieldInfo, GetFields, GetVal and SetVal for access by name. Setters write the
 * row and record each field with AddChanged. Update saves through UpdateProgress and then clears
 * that list, and the parameterless Create can also write an audit entry. Status and percent
 * complete are coupled, so that a done status raises the percentage to 100 and a percentage of 100
 * or more sets the done status. Changing the goal by name saves pending edits first and then moves
 * the link in the database directly.
 */
using System;
using System.Collections;
using System.Reflection;

namespace TelvoNia
{
	/// <summary>
	/// Summary description for Progress.
	/// </summary>
	/// 
	public class MproProgress:MproItem
	{
		/// <summary>
		/// Tags the item as Progress and keeps the application object used for every database call
		/// below.
		/// </summary>
		public MproProgress(MproAppEx_ a)
		{
			dataType=MproDataType.Progress;
			MproAppEx=a;
		}
		/// <summary>
		/// Loads instead of inserting when the id already exists; unlike the parameterless Create,
		/// this path writes no audit entry.
		/// </summary>
		public override void Create (Guid guid)
		{
			if (!Exists(guid))
			{
				MproAppEx.Database.InsertItem(this,guid);
			}
			else
			{
				Load(guid);
			}
		}

		/// <summary>
		/// Inserts with Guid.Empty as the id argument; only when auditing is enabled does it then
		/// pass the whosource, creator and date field descriptions, together with this item, to
		/// AuditList.
		/// </summary>
		public override void Create()
		{
			MproAppEx.Database.InsertItem(this,Guid.Empty);
			//if audit
			if (MproAppEx.EnableAudit)
			{
				// The descriptions come from GetFieldInfo below, so their storage types are the
				// same ones the setters record.
				ArrayList auditFields=new ArrayList() ;
				auditFields.Add(GetFieldInfo("whosource"));
				auditFields.Add(GetFieldInfo("creator"));
				auditFields.Add(GetFieldInfo("date"));
				MproAppEx.Database.AuditList(auditFields,this);
			}
			//End Audit
		}

		/// <summary>
		/// Clearing after the load keeps the values just read from counting as pending changes.
		/// </summary>
		public override void Load(Guid guid)
		{
			try
			{
				MproAppEx.Database.LoadItem(this,guid);
				changed.Clear();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// The change list is cleared only after UpdateProgress returns; if that call throws, the
		/// pending changes stay recorded.
		/// </summary>
		public override void Update()
		{
				MproAppEx.Database.UpdateProgress(this);
				//Call	Clear changed Collecton
				changed.Clear();
			
		}

		/// <summary>
		/// Values are unboxed with direct casts, so the boxed type must match: an int 5 passed for
		/// usernum1 throws InvalidCastException, since only a boxed decimal unboxes to decimal.
		/// Names not listed are silently ignored.
		/// </summary>
		public override void SetVal(string name,object val)
		{
			switch (name)
			{
				case "goal":
					// Update runs before SetGoal, so any edits still pending are saved and the
					// change list is emptied before the goal link is moved.
					Update();
					SetGoal((Guid)val);
					break;
				case "title":
					Title=(string)val;
					break;
				case "whosource":
					WhoSource=(Guid)val;
					break;
				case "creator":
					Creator=(Guid)val;
					break;
				case "comment":
					Comment=(string)val;
					break;
				case "usertext1":
					UserText1=(string)val;
					break;
				case "usertext2":
					UserText2=(string)val;
					break;
				case "usertext3":
					UserText3=(string)val;
					break;
				case "topics":
					Topics=(string)val;
					break;
				case "type":
					Type=(Guid)val;
					break;
				case "category":
					Category=(Guid)val;
					break;
				// Marking a progress entry done also raises PercentComplete to 100 when it is below
				// that, through the setter below, which writes usernum5 and records it as changed.
				case "status":
					Status=(Guid)val;
					break;
				case "date":
					Date=(DateTime)val;
					break;
				case "due":
					Due=(DateTime)val;
					break;
				case "communicated":
					Communicated=(DateTime)val;
					break;
				case "userdate1":
					UserDate1=(DateTime)val;
					break;
				case "userdate2":
					UserDate2=(DateTime)val;
					break;
				case "usernum1":
					UserNum1=(decimal)val;
					break;
				case "usernum2":
					UserNum2=(decimal)val;
					break;
				case "usernum3":
					UserNum3=(decimal)val;
					break;
				case "usernum4":
					UserNum4=(decimal)val;
					break;
				case "usernum5":
					UserNum5=(decimal)val;
					break;
				case "documents":
					Documents=(string)val;
					break;
				case "notes":
					Notes=(string)val;
					break;
				case "risk":
					Risk=(Guid)val;
					break;
				case "measurementbasis":
					MeasurementBasis=(string)val;
					break;
				case "xdata":
					XData=(string)val;
					break;
				case "userresults1":
					UserResults1=(decimal)val;
					break;
				case "userresults2":
					UserResults2=(decimal)val;
					break;
				case "userresults3":
					UserResults3=(decimal)val;
					break;
				case "userresults4":
					UserResults4=(decimal)val;
					break;
				case "userresults5":
					UserResults5=(decimal)val;
					break;
				case "userresults6":
					UserResults6=(decimal)val;
					break;
				case "userresults7":
					UserResults7=(decimal)val;
					break;
				case "userresults8":
					UserResults8=(decimal)val;
					break;
				case "userresults9":
					UserResults9=(decimal)val;
					break;
				case "userresults10":
					UserResults10=(decimal)val;
					break;
			}
		}

		private void SetGoal(Guid guid)
		{
			// The link is moved from the goal currently in the row to the new one (row and both
			// goals' counters); the row copy then takes the new value, so a later Update rolls
			// the entry into its new goal.
			MproAppEx.Database.SetGoal(this.Id,MproDataType.Progress,this.Goal,guid);
			// Written straight to the row rather than through the Goal setter, so the goal is not
			// added to the change list and OldGoal keeps its earlier value.
			if (dr!=null) dr["goal"]=guid;
		}

		/// <summary>
		/// Gives each field's storage type, matching the type each setter passes to AddChanged;
		/// other names go to the base class. The userresults fields are described even when
		/// GetFields leaves them out.
		/// </summary>
		public override FieldInfo GetFieldInfo(string name)
		{
			switch (name)
			{
				case "goal":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"goal");
				case "title":
					return new FieldInfo(FieldInfo.FieldDataType.String,"title");
				case "whosource":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"whosource");
				case "creator":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"creator");
				case "comment":
					return new FieldInfo(FieldInfo.FieldDataType.String,"comment");
				case "usertext1":
					return new FieldInfo(FieldInfo.FieldDataType.String,"usertext1");
				case "usertext2":
					return new FieldInfo(FieldInfo.FieldDataType.String,"usertext2");
				case "usertext3":
					return new FieldInfo(FieldInfo.FieldDataType.String,"usertext3");
				case "topics":
					return new FieldInfo(FieldInfo.FieldDataType.String,"topics");
				case "type":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"type");
				case "category":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"category");
				case "status":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"status");
				case "date":
					return new FieldInfo(FieldInfo.FieldDataType.Date,"date");
				case "due":
					return new FieldInfo(FieldInfo.FieldDataType.Date,"due");
				case "communicated":
					return new FieldInfo(FieldInfo.FieldDataType.Date,"communicated");
				case "userdate1":
					return new FieldInfo(FieldInfo.FieldDataType.Date,"userdate1");
				case "userdate2":
					return new FieldInfo(FieldInfo.FieldDataType.Date,"userdate2");
				case "usernum1":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"usernum1");
				case "usernum2":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"usernum2");
				case "usernum3":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"usernum3");
				case "usernum4":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"usernum4");
				case "usernum5":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"usernum5");
				case "documents":
					return new FieldInfo(FieldInfo.FieldDataType.String,"documents");
				case "notes":
					return new FieldInfo(FieldInfo.FieldDataType.String,"notes");
				case "risk":
					return new FieldInfo(FieldInfo.FieldDataType.GUID,"risk");
				case "measurementbasis":
					return new FieldInfo(FieldInfo.FieldDataType.String,"measurementbasis");
				case "xdata":
					return new FieldInfo(FieldInfo.FieldDataType.String,"xdata");
				case "userresults1":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"userresults1");
				case "userresults2":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"userresults2");
				case "userresults3":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"userresults3");
				case "userresults4":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"userresults4");
				case "userresults5":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"userresults5");
				case "userresults6":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"userresults6");
				case "userresults7":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"userresults7");
				case "userresults8":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"userresults8");
				case "userresults9":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"userresults9");
				case "userresults10":
					return new FieldInfo(FieldInfo.FieldDataType.Decimal,"userresults10");
				default:
					return base.GetFieldInfo(name);
			}
		}

		/// <summary>
		/// Unknown names return null; the userresults values are returned whether or not analysis
		/// is enabled.
		/// </summary>
		public override object GetVal(string name)
		{
			switch (name)
			{
				case "goal":
					return Goal;
				case "title":
					return Title;
				case "whosource":
					return WhoSource;
				case "creator":
					return Creator;
				case "comment":
					return Comment;
				case "usertext1":
					return UserText1;
				case "usertext2":
					return UserText2;
				case "usertext3":
					return UserText3;
				case "topics":
					return Topics;
				case "type":
					return Type;
				case "category":
					return Category;
				case "status":
					return Status;
				case "date":
					return Date;
				case "due":
					return Due;
				case "communicated":
					return Communicated;
				case "userdate1":
					return UserDate1;
				case "userdate2":
					return UserDate2;
				case "usernum1":
					return UserNum1;
				case "usernum2":
					return UserNum2;
				case "usernum3":
					return UserNum3;
				case "usernum4":
					return UserNum4;
				case "usernum5":
					return UserNum5;
				case "documents":
					return Documents;
				case "notes":
					return Notes;
				case "risk":
					return Risk;
				case "measurementbasis":
					return MeasurementBasis;
				case "xdata":
					return XData;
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
				default:
					return null;
			}
		}

		/// <summary>
		/// Builds a new list on each call: 27 base fields, plus the ten userresults fields only
		/// when MproAppEx.AnalysisExists is true, giving 37.
		/// </summary>
		public override ArrayList GetFields()
		{
			ArrayList ar=new ArrayList();
			ar.Add("goal");
			ar.Add("title");
			ar.Add("whosource");
			ar.Add("creator");
			ar.Add("comment");
			ar.Add("usertext1");
			ar.Add("usertext2");
			ar.Add("usertext3");
			ar.Add("topics");
			ar.Add("type");
			ar.Add("category");
			ar.Add("status");
			ar.Add("date");
			ar.Add("due");
			ar.Add("communicated");
			ar.Add("userdate1");
			ar.Add("userdate2");
			ar.Add("usernum1");
			ar.Add("usernum2");
			ar.Add("usernum3");
			ar.Add("usernum4");
			ar.Add("usernum5");
			ar.Add("documents");
			ar.Add("notes");
			ar.Add("risk");
			ar.Add("measurementbasis");
			ar.Add("xdata");
			if (MproAppEx.AnalysisExists)
			{
				ar.Add("userresults1");
				ar.Add("userresults2");
				ar.Add("userresults3");
				ar.Add("userresults4");
				ar.Add("userresults5");
				ar.Add("userresults6");
				ar.Add("userresults7");
				ar.Add("userresults8");
				ar.Add("userresults9");
				ar.Add("userresults10");
			}

			return ar;
		}

		/// <summary>
		/// Holds the goal the row had just before the last assignment through the Goal setter; it
		/// starts as Guid.Empty, and SetGoal never changes it.
		/// </summary>
		private Guid oldGoal= Guid.Empty;
		public Guid OldGoal
		{
			get { return oldGoal; }
		}
		
		public Guid Goal
		{
			// A null goal column reads as Guid.Empty, the same value returned when no row is
			// loaded.
			get { if (dr==null)return Guid.Empty; else
				  { if (dr["goal"]==System.DBNull.Value) return Guid.Empty; else	
						return (Guid)dr["goal"];
				  }
				}
			// The previous goal is captured before the row is overwritten, so OldGoal reads the
			// goal being replaced; with no row nothing is captured.
			set { if (dr!=null) 
					{ 
						oldGoal=Goal;
						dr["goal"]=value;
						AddChanged(FieldInfo.FieldDataType.GUID,"goal");
					}
			}
		}
	
		/// <summary>
		/// Like every setter in this class, writes only while a row is loaded; with no row the
		/// value is dropped and no change is recorded.
		/// </summary>
		public string Title
		{
			get {if (dr==null)return ""; else
					return (string)dr["title"];}
			set { if (dr!=null) 
					{ 
						dr["title"]=value;
						AddChanged(FieldInfo.FieldDataType.String,"title");
					}
			}
		}

		public Guid WhoSource
		{
			// With no row loaded, the current login user is returned instead of an empty id.
			get {  if (dr==null)
				   { 
						return MproAppEx.LoginUser;
				   }
						else
						return (Guid)dr["whosource"];
				}
			set { if (dr!=null) 
					{ 
						dr["whosource"]=value;
						AddChanged(FieldInfo.FieldDataType.GUID,"whosource");
					}
			}
		}

		public Guid Creator
		{
			get { if (dr==null)return Guid.Empty; else
				  	return (Guid)dr["creator"];}
			set { if (dr!=null) 
					{ 
						dr["creator"]=value;
						AddChanged(FieldInfo.FieldDataType.GUID,"creator");
					}
			}
		}

		public string Comment
		{
			get {if (dr==null)return ""; else
					return (string)dr["comment"];}
			set { if (dr!=null) 
					{ 
						dr["comment"]=value;
						AddChanged(FieldInfo.FieldDataType.String,"comment");
					}
			}
		}

		public string UserText1
		{
			get {if (dr==null)return ""; else
					return (string)dr["usertext1"];}
			set { if (dr!=null) 
					{ 
						dr["usertext1"]=value;
						AddChanged(FieldInfo.FieldDataType.String,"usertext1");
					}
			}
		}
		
		public string UserText2
		{
			get {if (dr==null)return ""; else
					return (string)dr["usertext2"];}
			set { if (dr!=null) 
					{ 
						dr["usertext2"]=value;
						AddChanged(FieldInfo.FieldDataType.String,"usertext2");
					}
			}
		}
		
		public string UserText3
		{
			get {if (dr==null)return ""; else
					return (string)dr["usertext3"];}
			set { if (dr!=null) 
					{ 
						dr["usertext3"]=value;
						AddChanged(FieldInfo.FieldDataType.String,"usertext3");
					}
			}
		}

		public string Topics
		{
			get {if (dr==null)return ""; else
					return (string)dr["topics"];}
			set { if (dr!=null) 
					{ 
						dr["topics"]=value;
						AddChanged(FieldInfo.FieldDataType.String,"topics");
					}
			}
		}

		public string MeasurementBasis
		{
			get {if (dr==null)return ""; else
					return (string)dr["measurementbasis"];}
			set { if (dr!=null) 
					{ 
						dr["measurementbasis"]=value;
						AddChanged(FieldInfo.FieldDataType.String,"measurementbasis");
					}
			}
		}

		public Guid Type
		{
			get { if (dr==null)return Guid.Empty; else
					return (Guid)dr["type"];}

			set { if (dr!=null) 
					{ 
						dr["type"]=value;
						AddChanged(FieldInfo.FieldDataType.GUID,"type");
					}
			}
		}

		public Guid Category
		{
			// With no row loaded, this asks the database for the default choice of the Goal data
			// type.
			get { if (dr==null)return MproAppEx.Database.GetDefaultChoice(MproDataType.Goal); else
					return (Guid)dr["category"];}

			set { if (dr!=null) 
					{ 
						dr["category"]=value;
						AddChanged(FieldInfo.FieldDataType.GUID,"category");
					}
			}
		}

		public Guid Status
		{
			get { if (dr==null)return Guid.Empty; else
					return (Guid)dr["status"];}

			// The row is written before PercentComplete is touched, so the UserNum5 setter finds
			// the done status already stored and does not set Status again; this order keeps the
			// two setters from calling each other without end.
			set { if (dr!=null) 
					{ 
						dr["status"]=value;
						AddChanged(FieldInfo.FieldDataType.GUID,"status");
						//If Done then set percentComplete to 100
						if (value==MproAppEx.Database.GoalDoneGuid && PercentComplete<100)
						{
							this.PercentComplete=100;
						}
					}
			}
		}

		public Guid Risk
		{
			get { if (dr==null)return Guid.Empty; else
					return (Guid)dr["risk"];}

			set { if (dr!=null) 
					{ 
						dr["risk"]=value;
						AddChanged(FieldInfo.FieldDataType.GUID,"risk");
					}
			}
		}

		public DateTime Date
		{
			// Unlike the other dates, a missing row reads as the current time, while a null column
			// still reads as 1 January 1899.
			get { if (dr==null) { return DateTime.Now;} else {if (dr["date"] ==System.DBNull.Value) return new DateTime(1899,1,1); else return MproAppEx_.ToLocalTime((DateTime)dr["date"]);}}
			// The row holds the value converted by ToUniversalTime, and the getter applies
			// ToLocalTime on the way out; Due, Communicated and the user dates follow the same
			// pattern.
			set { if (dr!=null) {dr["date"]=MproAppEx_.ToUniversalTime(value); AddChanged(FieldInfo.FieldDataType.Date,"date");}}
		}
		
		public DateTime Due
		{
			// A missing row or a null column reads as 1 January 1899, as it does for Communicated
			// and both user dates.
			get { if (dr==null) return new DateTime(1899,1,1); else { if (dr["due"] ==System.DBNull.Value) return new DateTime(1899,1,1); else return MproAppEx_.ToLocalTime((DateTime)dr["due"]);}}
			set { if (dr!=null) {dr["due"]=MproAppEx_.ToUniversalTime(value); AddChanged(FieldInfo.FieldDataType.Date,"due");}}
		}

		public DateTime Communicated
		{
			get { if (dr==null) return new DateTime(1899,1,1); else {if (dr["communicated"] ==System.DBNull.Value) return new DateTime(1899,1,1); else return MproAppEx_.ToLocalTime((DateTime)dr["communicated"]);}}
			set { if (dr!=null) 
					  { 
						  dr["communicated"]=MproAppEx_.ToUniversalTime(value); 
						  AddChanged(FieldInfo.FieldDataType.Date,"communicated");
						  
					  }
				}
		}

		public DateTime UserDate1
		{
			get { if (dr==null) return new DateTime(1899,1,1); else {if (dr["userdate1"] ==System.DBNull.Value) return new DateTime(1899,1,1); else return MproAppEx_.ToLocalTime((DateTime)dr["userdate1"]);}}
			set { if (dr!=null) {dr["userdate1"]=MproAppEx_.ToUniversalTime(value); AddChanged(FieldInfo.FieldDataType.Date,"userdate1");}}
		}

		public DateTime UserDate2
		{
			get { if (dr==null) return new DateTime(1899,1,1); else {if (dr["userdate2"] ==System.DBNull.Value) return new DateTime(1899,1,1); else return MproAppEx_.ToLocalTime((DateTime)dr["userdate2"]);}}
			set { if (dr!=null) {dr["userdate2"]=MproAppEx_.ToUniversalTime(value); AddChanged(FieldInfo.FieldDataType.Date,"userdate2");}}
		}

		public decimal UserNum1
		{
			// A missing row or a null column reads as 0, both here and for every other number
			// field below.
			get { if (dr==null) return 0; else { if (dr["usernum1"] == System.DBNull.Value) return 0; else return (decimal)dr["usernum1"];}}
			set { if (dr!=null) { dr["usernum1"]=value; AddChanged(FieldInfo.FieldDataType.Decimal,"usernum1");}}
		}

		public decimal UserNum2
		{
			get { if (dr==null) return 0; else { if (dr["usernum2"] == System.DBNull.Value) return 0; else return (decimal)dr["usernum2"];}}
			set { if (dr!=null) { dr["usernum2"]=value;AddChanged(FieldInfo.FieldDataType.Decimal,"usernum2");}}
		}

		public decimal UserNum3
		{
			get { if (dr==null) return 0; else { if (dr["usernum3"] == System.DBNull.Value) return 0; else return (decimal)dr["usernum3"];}}
			set { if (dr!=null) { dr["usernum3"]=value; AddChanged(FieldInfo.FieldDataType.Decimal,"usernum3");}}
		}

		public decimal UserNum4
		{
			get { if (dr==null) return 0; else { if (dr["usernum4"] == System.DBNull.Value) return 0; else return (decimal)dr["usernum4"];}}
			set { if (dr!=null) { dr["usernum4"]=value; AddChanged(FieldInfo.FieldDataType.Decimal,"usernum4");}}
		}

		public decimal UserNum5
		{
			get { if (dr==null) return 0; else { if (dr["usernum5"] == System.DBNull.Value) return 0; else return (decimal)dr["usernum5"];}}
			set { if (dr!=null) 
					{ 
						dr["usernum5"]=value; 
						AddChanged(FieldInfo.FieldDataType.Decimal,"usernum5");
						// Example: setting 120 while the status is not done stores 120 and then
						// sets the done status; the Status setter then finds 120 already in the
						// row and leaves it. Values below 100 never clear a done status.
						if (value>=100 && Status!=MproAppEx.Database.GoalDoneGuid)
						{
							Status=MproAppEx.Database.GoalDoneGuid;
						}
					}
			}
		}

		/// <summary>
		/// Results is another name for UserNum4 and shares its column and change tracking.
		/// </summary>
		public decimal Results
		{
			get { return UserNum4;}
			set { UserNum4=value;}

		}

		/// <summary>
		/// PercentComplete is UserNum5, so writing it also applies that setter's done-status rule.
		/// </summary>
		public decimal PercentComplete
		{
			get { return UserNum5;}
			set { UserNum5=value;} 
		}





		/// <summary>
		/// The ten userresults fields behave alike; GetFields lists them only when analysis exists,
		/// but they can always be read and set by name.
		/// </summary>
		public decimal UserResults1
		{
			get { if (dr==null) return 0; else { if (dr["userresults1"] == System.DBNull.Value) return 0; else return (decimal)dr["userresults1"];}}
			set { if (dr!=null) { dr["userresults1"]=value;AddChanged(FieldInfo.FieldDataType.Decimal,"userresults1");}}
		}

		public decimal UserResults2
		{
			get { if (dr==null) return 0; else { if (dr["userresults2"] == System.DBNull.Value) return 0; else return (decimal)dr["userresults2"];}}
			set { if (dr!=null) { dr["userresults2"]=value;AddChanged(FieldInfo.FieldDataType.Decimal,"userresults2");}}
		}

		public decimal UserResults3
		{
			get { if (dr==null) return 0; else { if (dr["userresults3"] == System.DBNull.Value) return 0; else return (decimal)dr["userresults3"];}}
			set { if (dr!=null) { dr["userresults3"]=value;AddChanged(FieldInfo.FieldDataType.Decimal,"userresults3");}}
		}

		public decimal UserResults4
		{
			get { if (dr==null) return 0; else { if (dr["userresults4"] == System.DBNull.Value) return 0; else return (decimal)dr["userresults4"];}}
			set { if (dr!=null) { dr["userresults4"]=value;AddChanged(FieldInfo.FieldDataType.Decimal,"userresults4");}}
		}



		public decimal UserResults5
		{
			get { if (dr==null) return 0; else { if (dr["userresults5"] == System.DBNull.Value) return 0; else return (decimal)dr["userresults5"];}}
			set { if (dr!=null) { dr["userresults5"]=value;AddChanged(FieldInfo.FieldDataType.Decimal,"userresults5");}}
		}

		public decimal UserResults6
		{
			get { if (dr==null) return 0; else { if (dr["userresults6"] == System.DBNull.Value) return 0; else return (decimal)dr["userresults6"];}}
			set { if (dr!=null) { dr["userresults6"]=value;AddChanged(FieldInfo.FieldDataType.Decimal,"userresults6");}}
		}

		public decimal UserResults7
		{
			get { if (dr==null) return 0; else { if (dr["userresults7"] == System.DBNull.Value) return 0; else return (decimal)dr["userresults7"];}}
			set { if (dr!=null) { dr["userresults7"]=value;AddChanged(FieldInfo.FieldDataType.Decimal,"userresults7");}}
		}

		public decimal UserResults8
		{
			get { if (dr==null) return 0; else { if (dr["userresults8"] == System.DBNull.Value) return 0; else return (decimal)dr["userresults8"];}}
			set { if (dr!=null) { dr["userresults8"]=value;AddChanged(FieldInfo.FieldDataType.Decimal,"userresults8");}}
		}

		public decimal UserResults9
		{
			get { if (dr==null) return 0; else { if (dr["userresults9"] == System.DBNull.Value) return 0; else return (decimal)dr["userresults9"];}}
			set { if (dr!=null) { dr["userresults9"]=value; AddChanged(FieldInfo.FieldDataType.Decimal,"userresults9");}}
		}

		public decimal UserResults10
		{
			get { if (dr==null) return 0; else { if (dr["userresults10"] == System.DBNull.Value) return 0; else return (decimal)dr["userresults10"];}}
			// Like the other result fields, this setter has no link to Status or PercentComplete;
			// only usernum5 carries that coupling.
			set { if (dr!=null) { dr["userresults10"]=value;AddChanged(FieldInfo.FieldDataType.Decimal,"userresults10");}}
		}

		
	}

	
}
