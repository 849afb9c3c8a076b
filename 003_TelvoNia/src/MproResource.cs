/*
 * Keeps one resource record in the row dr: names, contact details, job data, salaries, flags and
 * numbered user text, number and date fields. The record is persisted through MproAppEx.Database.
 * Create, Load and Update pass the whole object to the database layer; Load and Update then clear
 * the changed set. Each property setter writes its cell and records the column in that set through
 * AddChanged. GetFields, GetVal, GetFieldInfo and SetVal give access by column name, and every
 * switch goes through the typed properties, so trimming, date conversion and DBNull defaults apply
 * to name-based access too. Every property checks dr first: with no row, getters return a default
 * and setters do nothing.
 */
using System;
using System.Collections;

namespace TelvoNia
{
  /// <summary>
  /// Resource item.
  /// </summary>
  public class MproResource : MproItem
  {
    /// <summary>
    /// Nothing here assigns dr. Until it is set elsewhere, every getter returns its default ("",
    /// Guid.Empty, 0, 1899-01-01 or false) and every setter silently drops its value without
    /// marking anything changed.
    /// </summary>
    public MproResource(MproAppEx_ app)
    {
      this.dataType = MproDataType.Resource;
      this.MproAppEx = app;
    }
    //===================== Standard ============================
    public override void Create(Guid guid)
    {
      // When Exists reports the id, the stored record is loaded into this object instead of
      // inserted again. Calling Create twice with the same id therefore leads to a load on the
      // second call.
      if (!Exists(guid))
      {
        // Unlike Load and Update, this path leaves the changed set as it is after InsertItem
        // returns.
        MproAppEx.Database.InsertItem(this, guid);
      }
      else
      {
        // The load path goes through Load below, so on this branch the changed set is cleared
        // after reading.
        this.Load(guid);
      }
    }
    public override void Create()
    {
      // Guid.Empty is passed as the id and Exists is not consulted, so every call to this overload
      // reaches InsertItem.
      MproAppEx.Database.InsertItem(this, Guid.Empty);
    }
    public override void Load(Guid guid)
    {
      try
      {
        // The row is filled by the database layer. The clear on the next line runs only if
        // LoadItem returns normally.
        MproAppEx.Database.LoadItem(this,guid);
        // Clearing after the load keeps the freshly read values from being reported as edits. If
        // LoadItem throws, the catch below passes the exception on and changed keeps whatever it
        // held before.
        this.changed.Clear();
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }
    public override void Update()
    {
      // The changed set is cleared only after UpdateItem returns. If the write throws, the
      // recorded column names stay in place for the caller to see.
      MproAppEx.Database.UpdateItem(this);
      this.changed.Clear();
    }
    public override ArrayList GetFields()
    {
      // A new ArrayList is built on every call, so a caller may add to or remove from the result
      // without affecting later calls.
      ArrayList temp = new ArrayList();
      // The 66 names added here are the lowercase keys used by the switches below and by the dr
      // columns the properties read. "documents" and "notes" are accepted by GetVal, SetVal and
      // GetFieldInfo but are not part of this list.
      temp.Add("initials");
      temp.Add("employeeid");
      temp.Add("firstname");
      temp.Add("lastname");
      temp.Add("email");
      temp.Add("password");
      temp.Add("teamusertext1");
      temp.Add("teamusertext2");
      temp.Add("teamusertext3");
      temp.Add("teamuserlongtext1");
      temp.Add("teamuserlongtext2");
      temp.Add("jobtitle");
      temp.Add("jobdescription");
      temp.Add("joblevel");
      temp.Add("jobprevious");
      temp.Add("jobusertext1");
      temp.Add("jobusertext2");
      temp.Add("jobusertext3");
      temp.Add("jobuserlongtext1");
      temp.Add("phone");
      temp.Add("fax");
      temp.Add("mobile");
      temp.Add("homeaddress1");
      temp.Add("homeaddress2");
      temp.Add("homephone");
      temp.Add("emergencyphone");
      temp.Add("otherinformation");
      temp.Add("socialsecurity");
      temp.Add("persusertext1");
      temp.Add("persusertext2");
      temp.Add("persusertext3");
      temp.Add("persuserlongtext1");
      // City and state are the last of the string columns before the GUID group.
      temp.Add("city");
      temp.Add("state");
      // Department through employmentstatus form the block of GUID-typed fields, matching
      // FieldDataType.GUID in GetFieldInfo.
      temp.Add("department");
      temp.Add("category");
      temp.Add("skillsstatus");
      temp.Add("commonlist1");
      temp.Add("commonlist2");
      temp.Add("employmentstatus");
      // Thirteen decimal fields follow, from teamusernum1 to persusernum3, including the two
      // salary columns.
      temp.Add("teamusernum1");
      temp.Add("teamusernum2");
      temp.Add("teamusernum3");
      temp.Add("teamusernum4");
      temp.Add("teamusernum5");
      temp.Add("lastsalary");
      temp.Add("plannedsalary");
      temp.Add("jobusernum1");
      temp.Add("jobusernum2");
      temp.Add("jobusernum3");
      temp.Add("persusernum1");
      temp.Add("persusernum2");
      temp.Add("persusernum3");
      // Seven date fields follow. Their properties convert between the stored form and the form
      // callers see.
      temp.Add("teamuserdate1");
      temp.Add("teamuserdate2");
      temp.Add("jobstart");
      temp.Add("hiredate");
      temp.Add("jobuserdate1");
      temp.Add("jobuserdate2");
      temp.Add("persuserdate1");
      // The last six names mix types: two Bool, one GUID and three String, as GetFieldInfo reports
      // them.
      temp.Add("meeting");
      temp.Add("xdata");
      temp.Add("login");
      temp.Add("personallist");
      temp.Add("businessgroup");
      temp.Add("progressupdatequality");
      return temp;
    }
    public override object GetVal(string name)
    {
      // A string switch in C# compares ordinally and case-sensitively. For example, "HireDate"
      // matches no case and yields null, while "hiredate" returns the HireDate property.
      switch (name)
      {
      case "initials":
        // Values come from the typed properties, not straight from dr. A DBNull decimal therefore
        // arrives as a boxed 0, and a date arrives already passed through MproAppEx_.ToLocalTime.
        return this.Initials;
      case "employeeid":
        return this.EmployeeId;
      case "firstname":
        return this.FirstName;
      case "lastname":
        return this.LastName;
      case "email":
        return this.Email;
      case "password":
        return this.Password;
      case "teamusertext1":
        return this.TeamUserText1;
      case "teamusertext2":
        return this.TeamUserText2;
      case "teamusertext3":
        return this.TeamUserText3;
      case "teamuserlongtext1":
        return this.TeamUserLongText1;
      case "teamuserlongtext2":
        return this.TeamUserLongText2;
      case "jobtitle":
        return this.JobTitle;
      case "jobdescription":
        return this.JobDescription;
      case "joblevel":
        return this.JobLevel;
      case "jobprevious":
        return this.JobPrevious;
      case "jobusertext1":
        return this.JobUserText1;
      case "jobusertext2":
        return this.JobUserText2;
      case "jobusertext3":
        return this.JobUserText3;
      case "jobuserlongtext1":
        return this.JobUserLongText1;
      case "phone":
        return this.Phone;
      case "fax":
        return this.Fax;
      case "mobile":
        return this.Mobile;
      case "homeaddress1":
        return this.HomeAddress1;
      case "homeaddress2":
        return this.HomeAddress2;
      case "homephone":
        return this.HomePhone;
      case "emergencyphone":
        return this.EmergencyPhone;
      case "otherinformation":
        return this.OtherInformation;
      case "socialsecurity":
        return this.SocialSecurity;
      case "persusertext1":
        return this.PersUserText1;
      case "persusertext2":
        return this.PersUserText2;
      case "persusertext3":
        return this.PersUserText3;
      case "persuserlongtext1":
        return this.PersUserLongText1;
      case "city":
        return this.City;
      case "state":
        return this.State;
      case "department":
        return this.Department;
      case "category":
        return this.Category;
      case "skillsstatus":
        return this.SkillsStatus;
      case "commonlist1":
        return this.CommonList1;
      case "commonlist2":
        return this.CommonList2;
      case "employmentstatus":
        return this.EmploymentStatus;
      // Decimal properties are returned boxed as decimal, so a caller unboxing the result must
      // cast to decimal, not to int or double.
      case "teamusernum1":
        return this.TeamUserNum1;
      case "teamusernum2":
        return this.TeamUserNum2;
      case "teamusernum3":
        return this.TeamUserNum3;
      case "teamusernum4":
        return this.TeamUserNum4;
      case "teamusernum5":
        return this.TeamUserNum5;
      case "lastsalary":
        return this.LastSalary;
      case "plannedsalary":
        return this.PlannedSalary;
      case "jobusernum1":
        return this.JobUserNum1;
      case "jobusernum2":
        return this.JobUserNum2;
      case "jobusernum3":
        return this.JobUserNum3;
      case "persusernum1":
        return this.PersUserNum1;
      case "persusernum2":
        return this.PersUserNum2;
      case "persusernum3":
        return this.PersUserNum3;
      // Dates come back as boxed DateTime. A missing value shows up as 1899-01-01, not as null or
      // DBNull.
      case "teamuserdate1":
        return this.TeamUserDate1;
      case "teamuserdate2":
        return this.TeamUserDate2;
      case "jobstart":
        return this.JobStart;
      case "hiredate":
        return this.HireDate;
      case "jobuserdate1":
        return this.JobUserDate1;
      case "jobuserdate2":
        return this.JobUserDate2;
      case "persuserdate1":
        return this.PersUserDate1;
      // Meeting and Login return boxed bool after Convert.ToBoolean has normalised the stored
      // cell.
      case "meeting":
        return this.Meeting;
      case "xdata":
        return this.XData;
      case "login":
        return this.Login;
      case "personallist":
        return this.PersonalList;
      case "businessgroup":
        return this.BusinessGroup;
      case "progressupdatequality":
        return this.ProgressUpdateQuality;
      // These two names are handled here and in SetVal and GetFieldInfo, even though GetFields
      // does not list them.
      case "documents":
        return this.Documents;
      case "notes":
        return this.Notes;
      default:
        // An unknown name gives null here, whereas GetFieldInfo hands unknown names to the base
        // class. The two methods can therefore disagree about which names exist.
        return null;
      }     
    }
    public override FieldInfo GetFieldInfo(string name)
    {
      // Each case pairs a FieldDataType with the same lowercase column name. These are the same
      // types the property setters pass to AddChanged, so a field's described type matches what is
      // recorded when it changes.
      switch (name)
      {
      case "initials":
        // All free-text and contact fields from initials to state are typed String.
        return new FieldInfo(FieldInfo.FieldDataType.String,"initials");
      case "employeeid":
        return new FieldInfo(FieldInfo.FieldDataType.String,"employeeid");
      case "firstname":
        return new FieldInfo(FieldInfo.FieldDataType.String,"firstname");
      case "lastname":
        return new FieldInfo(FieldInfo.FieldDataType.String,"lastname");
      case "email":
        return new FieldInfo(FieldInfo.FieldDataType.String,"email");
      case "password":
        return new FieldInfo(FieldInfo.FieldDataType.String,"password");
      case "teamusertext1":
        return new FieldInfo(FieldInfo.FieldDataType.String,"teamusertext1");
      case "teamusertext2":
        return new FieldInfo(FieldInfo.FieldDataType.String,"teamusertext2");
      case "teamusertext3":
        return new FieldInfo(FieldInfo.FieldDataType.String,"teamusertext3");
      case "teamuserlongtext1":
        return new FieldInfo(FieldInfo.FieldDataType.String,"teamuserlongtext1");
      case "teamuserlongtext2":
        return new FieldInfo(FieldInfo.FieldDataType.String,"teamuserlongtext2");
      case "jobtitle":
        return new FieldInfo(FieldInfo.FieldDataType.String,"jobtitle");
      case "jobdescription":
        return new FieldInfo(FieldInfo.FieldDataType.String,"jobdescription");
      case "joblevel":
        return new FieldInfo(FieldInfo.FieldDataType.String,"joblevel");
      case "jobprevious":
        return new FieldInfo(FieldInfo.FieldDataType.String,"jobprevious");
      case "jobusertext1":
        return new FieldInfo(FieldInfo.FieldDataType.String,"jobusertext1");
      case "jobusertext2":
        return new FieldInfo(FieldInfo.FieldDataType.String,"jobusertext2");
      case "jobusertext3":
        return new FieldInfo(FieldInfo.FieldDataType.String,"jobusertext3");
      case "jobuserlongtext1":
        return new FieldInfo(FieldInfo.FieldDataType.String,"jobuserlongtext1");
      case "phone":
        return new FieldInfo(FieldInfo.FieldDataType.String,"phone");
      case "fax":
        return new FieldInfo(FieldInfo.FieldDataType.String,"fax");
      case "mobile":
        return new FieldInfo(FieldInfo.FieldDataType.String,"mobile");
      case "homeaddress1":
        return new FieldInfo(FieldInfo.FieldDataType.String,"homeaddress1");
      case "homeaddress2":
        return new FieldInfo(FieldInfo.FieldDataType.String,"homeaddress2");
      case "homephone":
        return new FieldInfo(FieldInfo.FieldDataType.String,"homephone");
      case "emergencyphone":
        return new FieldInfo(FieldInfo.FieldDataType.String,"emergencyphone");
      case "otherinformation":
        return new FieldInfo(FieldInfo.FieldDataType.String,"otherinformation");
      case "socialsecurity":
        return new FieldInfo(FieldInfo.FieldDataType.String,"socialsecurity");
      case "persusertext1":
        return new FieldInfo(FieldInfo.FieldDataType.String,"persusertext1");
      case "persusertext2":
        return new FieldInfo(FieldInfo.FieldDataType.String,"persusertext2");
      case "persusertext3":
        return new FieldInfo(FieldInfo.FieldDataType.String,"persusertext3");
      case "persuserlongtext1":
        return new FieldInfo(FieldInfo.FieldDataType.String,"persuserlongtext1");
      case "city":
        return new FieldInfo(FieldInfo.FieldDataType.String,"city");
      case "state":
        return new FieldInfo(FieldInfo.FieldDataType.String,"state");
      case "department":
        // The six reference fields are typed GUID, matching the Guid properties that cast the cell
        // with (Guid).
        return new FieldInfo(FieldInfo.FieldDataType.GUID,"department");
      case "category":
        return new FieldInfo(FieldInfo.FieldDataType.GUID,"category");
      case "skillsstatus":
        return new FieldInfo(FieldInfo.FieldDataType.GUID,"skillsstatus");
      case "commonlist1":
        return new FieldInfo(FieldInfo.FieldDataType.GUID,"commonlist1");
      case "commonlist2":
        return new FieldInfo(FieldInfo.FieldDataType.GUID,"commonlist2");
      case "employmentstatus":
        return new FieldInfo(FieldInfo.FieldDataType.GUID,"employmentstatus");
      case "teamusernum1":
        // Numeric fields, including lastsalary and plannedsalary, are typed Decimal, matching the
        // decimal properties and SetVal's (decimal) unboxing.
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"teamusernum1");
      case "teamusernum2":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"teamusernum2");
      case "teamusernum3":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"teamusernum3");
      case "teamusernum4":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"teamusernum4");
      case "teamusernum5":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"teamusernum5");
      case "lastsalary":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"lastsalary");
      case "plannedsalary":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"plannedsalary");
      case "jobusernum1":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"jobusernum1");
      case "jobusernum2":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"jobusernum2");
      case "jobusernum3":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"jobusernum3");
      case "persusernum1":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"persusernum1");
      case "persusernum2":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"persusernum2");
      case "persusernum3":
        return new FieldInfo(FieldInfo.FieldDataType.Decimal,"persusernum3");
      case "teamuserdate1":
        // Date fields are typed Date. The property setters convert them with
        // MproAppEx_.ToUniversalTime before storing.
        return new FieldInfo(FieldInfo.FieldDataType.Date,"teamuserdate1");
      case "teamuserdate2":
        return new FieldInfo(FieldInfo.FieldDataType.Date,"teamuserdate2");
      case "jobstart":
        return new FieldInfo(FieldInfo.FieldDataType.Date,"jobstart");
      case "hiredate":
        return new FieldInfo(FieldInfo.FieldDataType.Date,"hiredate");
      case "jobuserdate1":
        return new FieldInfo(FieldInfo.FieldDataType.Date,"jobuserdate1");
      case "jobuserdate2":
        return new FieldInfo(FieldInfo.FieldDataType.Date,"jobuserdate2");
      case "persuserdate1":
        return new FieldInfo(FieldInfo.FieldDataType.Date,"persuserdate1");
      case "meeting":
        // meeting and login are typed Bool. xdata, personallist and progressupdatequality are
        // typed String.
        return new FieldInfo(FieldInfo.FieldDataType.Bool,"meeting");
      case "xdata":
        return new FieldInfo(FieldInfo.FieldDataType.String,"xdata");
      case "login":
        return new FieldInfo(FieldInfo.FieldDataType.Bool,"login");
      case "personallist":
        return new FieldInfo(FieldInfo.FieldDataType.String,"personallist");
      case "businessgroup":
        // businessgroup is the one GUID field outside the earlier GUID block.
        return new FieldInfo(FieldInfo.FieldDataType.GUID,"businessgroup");
      case "progressupdatequality":
        return new FieldInfo(FieldInfo.FieldDataType.String,"progressupdatequality");
      // notes and documents are described as String here although GetFields does not list them.
      case "notes":
        return new FieldInfo(FieldInfo.FieldDataType.String,"notes");
      case "documents":
        return new FieldInfo(FieldInfo.FieldDataType.String,"documents");
      default:
        // Names not matched above are handed to MproItem's GetFieldInfo, so the result depends on
        // the base class rather than being null.
        return base.GetFieldInfo(name);
      }
    }
    public override void SetVal(string name,object val)
    {
      // Each case unboxes val to the property's exact type. A boxed int passed for "lastsalary"
      // throws InvalidCastException, because an int cannot be unboxed as decimal. A null val for
      // any Guid, decimal, DateTime or bool field throws NullReferenceException. A null val for a
      // string field passes through the cast unchanged.
      switch (name)
      {
      case "initials":
        // Assignment goes through the property setter, so the value is recorded in changed only
        // when dr is not null.
        this.Initials = (string)val;
        break;
      case "employeeid":
        this.EmployeeId = (string)val;
        break;
      case "firstname":
        this.FirstName = (string)val;
        break;
      case "lastname":
        this.LastName = (string)val;
        break;
      case "email":
        // The Email setter calls Trim on the value, so a null val here throws. A non-null val is
        // stored trimmed.
        this.Email = (string)val;
        break;
      case "password":
        this.Password = (string)val;
        break;
      case "teamusertext1":
        this.TeamUserText1 = (string)val;
        break;
      case "teamusertext2":
        this.TeamUserText2 = (string)val;
        break;
      case "teamusertext3":
        this.TeamUserText3 = (string)val;
        break;
      case "teamuserlongtext1":
        this.TeamUserLongText1 = (string)val;
        break;
      case "teamuserlongtext2":
        this.TeamUserLongText2 = (string)val;
        break;
      case "jobtitle":
        this.JobTitle = (string)val;
        break;
      case "jobdescription":
        this.JobDescription = (string)val;
        break;
      case "joblevel":
        this.JobLevel = (string)val;
        break;
      case "jobprevious":
        this.JobPrevious = (string)val;
        break;
      case "jobusertext1":
        this.JobUserText1 = (string)val;
        break;
      case "jobusertext2":
        this.JobUserText2 = (string)val;
        break;
      case "jobusertext3":
        this.JobUserText3 = (string)val;
        break;
      case "jobuserlongtext1":
        this.JobUserLongText1 = (string)val;
        break;
      case "phone":
        this.Phone = (string)val;
        break;
      case "fax":
        this.Fax = (string)val;
        break;
      case "mobile":
        this.Mobile = (string)val;
        break;
      case "homeaddress1":
        this.HomeAddress1 = (string)val;
        break;
      case "homeaddress2":
        this.HomeAddress2 = (string)val;
        break;
      case "homephone":
        this.HomePhone = (string)val;
        break;
      case "emergencyphone":
        this.EmergencyPhone = (string)val;
        break;
      case "otherinformation":
        this.OtherInformation = (string)val;
        break;
      case "socialsecurity":
        this.SocialSecurity = (string)val;
        break;
      case "persusertext1":
        this.PersUserText1 = (string)val;
        break;
      case "persusertext2":
        this.PersUserText2 = (string)val;
        break;
      case "persusertext3":
        this.PersUserText3 = (string)val;
        break;
      case "persuserlongtext1":
        this.PersUserLongText1 = (string)val;
        break;
      case "city":
        this.City = (string)val;
        break;
      case "state":
        this.State = (string)val;
        break;
      case "department":
        // val must be a boxed Guid. A string form of a Guid is not parsed and fails the cast.
        this.Department = (Guid)val;
        break;
      case "category":
        this.Category = (Guid)val;
        break;
      case "skillsstatus":
        this.SkillsStatus = (Guid)val;
        break;
      case "commonlist1":
        this.CommonList1 = (Guid)val;
        break;
      case "commonlist2":
        this.CommonList2 = (Guid)val;
        break;
      case "employmentstatus":
        this.EmploymentStatus = (Guid)val;
        break;
      case "teamusernum1":
        // val must be a boxed decimal. Values read through GetVal for these fields already are, so
        // copying one field to another by name works.
        this.TeamUserNum1 = (decimal)val;
        break;
      case "teamusernum2":
        this.TeamUserNum2 = (decimal)val;
        break;
      case "teamusernum3":
        this.TeamUserNum3 = (decimal)val;
        break;
      case "teamusernum4":
        this.TeamUserNum4 = (decimal)val;
        break;
      case "teamusernum5":
        this.TeamUserNum5 = (decimal)val;
        break;
      case "lastsalary":
        this.LastSalary = (decimal)val;
        break;
      case "plannedsalary":
        this.PlannedSalary = (decimal)val;
        break;
      case "jobusernum1":
        this.JobUserNum1 = (decimal)val;
        break;
      case "jobusernum2":
        this.JobUserNum2 = (decimal)val;
        break;
      case "jobusernum3":
        this.JobUserNum3 = (decimal)val;
        break;
      case "persusernum1":
        this.PersUserNum1 = (decimal)val;
        break;
      case "persusernum2":
        this.PersUserNum2 = (decimal)val;
        break;
      case "persusernum3":
        this.PersUserNum3 = (decimal)val;
        break;
      case "teamuserdate1":
        // The DateTime given here is passed through MproAppEx_.ToUniversalTime by the property. A
        // value obtained from GetVal, which has been through ToLocalTime, can therefore be written
        // back directly.
        this.TeamUserDate1 = (DateTime)val;
        break;
      case "teamuserdate2":
        this.TeamUserDate2 = (DateTime)val;
        break;
      case "jobstart":
        this.JobStart = (DateTime)val;
        break;
      case "hiredate":
        this.HireDate = (DateTime)val;
        break;
      case "jobuserdate1":
        this.JobUserDate1 = (DateTime)val;
        break;
      case "jobuserdate2":
        this.JobUserDate2 = (DateTime)val;
        break;
      case "persuserdate1":
        this.PersUserDate1 = (DateTime)val;
        break;
      case "meeting":
        // val must be a boxed bool. A 0 or 1 integer fails the unboxing even though the getter
        // accepts numeric cells through Convert.ToBoolean.
        this.Meeting = (bool)val;
        break;
      case "xdata":
        this.XData = (string)val;
        break;
      case "login":
        this.Login = (bool)val;
        break;
      case "personallist":
        this.PersonalList = (string)val;
        break;
      case "businessgroup":
        this.BusinessGroup = (Guid)val;
        break;
      case "progressupdatequality":
        this.ProgressUpdateQuality = (string)val;
        break;
      // These two names assign through Documents and Notes like any other field.
      case "documents":
        this.Documents = (string)val;
        break;
      case "notes":
        this.Notes = (string)val;
        // A name matching no case falls out of the switch with no assignment, no exception and no
        // entry in changed.
        break;
      }
    }
    //===================== Others ==============================
    #region Getters & Setters
    /// Initials.
    public string Initials
    {
      // With no row the getter returns "". Otherwise the cell is cast to string with no DBNull
      // check, so the column must hold a string for the cast to succeed.
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["initials"];
      }
      // The cell is written before AddChanged records the column with type String. Both steps are
      // skipped together when dr is null, so changed never lists a column that was not written.
      set 
      { 
        if (this.dr != null) 
        {
          this.dr["initials"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"initials");
        }
      }          
    }
    /// EmployeeId
    public string EmployeeId
    {
      get 
      { 
        // Same rule as Initials: "" without a row, and a direct string cast of the employeeid cell
        // otherwise.
        if (this.dr == null) 
        {
          return "";
        }
        else
          return (string)this.dr["employeeid"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Records employeeid as a String change after writing the cell.
          this.dr["employeeid"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"employeeid");
        }
      }          
    }
    /// FirstName.
    public string FirstName
    {
      get 
      { 
        // Returns the firstname cell as a string, or "" when no row is present.
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["firstname"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes firstname and records it. A null value is stored as given, since no trimming
          // happens here.
          this.dr["firstname"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"firstname");
        }
      }          
    }
    /// LastName.
    public string LastName
    {
      get 
      { 
        // Returns the lastname cell as a string, or "" when no row is present.
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["lastname"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes lastname and records the change with type String.
          this.dr["lastname"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"lastname");
        }
      }          
    }
    /// Email.
    public string Email
    {
      get 
      { 
        // Reads the value the setter stored, which has already been trimmed.
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["email"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // The value is trimmed before storing, so "  x  " is stored and later read back as "x".
          // Trim is called on the value directly, so a null value throws NullReferenceException
          // and nothing is written or recorded.
          this.dr["email"] = value.Trim();
          this.AddChanged(FieldInfo.FieldDataType.String,"email");
        }
      }          
    }
    /// Password.
    public string Password
    {
      get 
      { 
        // Returns the password cell cast to string, or "" when no row is present.
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["password"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // The value is placed in the row exactly as passed; this class applies no transformation
          // to it.
          this.dr["password"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"password");
        }
      }          
    }
    /// TeamUserText1.
    public string TeamUserText1
    {
      get 
      { 
        // The team, job and personal user text fields below all follow the Initials pattern: ""
        // without a row, and a direct string cast otherwise.
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["teamusertext1"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes teamusertext1 and records it as a String change.
          this.dr["teamusertext1"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"teamusertext1");
        }
      }          
    }
    /// TeamUserText2.
    public string TeamUserText2
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["teamusertext2"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes teamusertext2 and records it as a String change.
          this.dr["teamusertext2"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"teamusertext2");
        }
      }          
    }
    /// TeamUserText3.
    public string TeamUserText3
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["teamusertext3"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes teamusertext3 and records it as a String change.
          this.dr["teamusertext3"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"teamusertext3");
        }
      }          
    }
    /// TeamUserLongText1.
    public string TeamUserLongText1
    {
      get 
      { 
        // Long-text fields use the same string cast as the short ones. No length rule is applied
        // in this class.
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["teamuserlongtext1"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes teamuserlongtext1 and records it as a String change.
          this.dr["teamuserlongtext1"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"teamuserlongtext1");
        }
      }          
    }
    /// TeamUserLongText2.
    public string TeamUserLongText2
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["teamuserlongtext2"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes teamuserlongtext2 and records it as a String change.
          this.dr["teamuserlongtext2"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"teamuserlongtext2");
        }
      }          
    }
    /// JobTitle.
    public string JobTitle
    {
      get 
      { 
        // Returns the jobtitle cell, or "" when no row is present.
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["jobtitle"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes jobtitle and records it as a String change.
          this.dr["jobtitle"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"jobtitle");
        }
      }          
    }
    /// JobDescription.
    public string JobDescription
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["jobdescription"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes jobdescription and records it as a String change.
          this.dr["jobdescription"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"jobdescription");
        }
      }          
    }
    /// JobLevel.
    public string JobLevel
    {
      get 
      { 
        // joblevel is kept as text here, not as a number or reference, and GetFieldInfo reports it
        // as String.
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["joblevel"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes joblevel and records it as a String change.
          this.dr["joblevel"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"joblevel");
        }
      }          
    }
    /// JobPrevious.
    public string JobPrevious
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["jobprevious"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes jobprevious and records it as a String change.
          this.dr["jobprevious"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"jobprevious");
        }
      }          
    }
    /// JobUserText1.
    public string JobUserText1
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["jobusertext1"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes jobusertext1 and records it as a String change.
          this.dr["jobusertext1"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"jobusertext1");
        }
      }          
    }
    /// JobUserText2.
    public string JobUserText2
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["jobusertext2"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes jobusertext2 and records it as a String change.
          this.dr["jobusertext2"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"jobusertext2");
        }
      }          
    }
    /// JobUserText3.
    public string JobUserText3
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["jobusertext3"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes jobusertext3 and records it as a String change.
          this.dr["jobusertext3"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"jobusertext3");
        }
      }          
    }
    /// JobUserLongText1.
    public string JobUserLongText1
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["jobuserlongtext1"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes jobuserlongtext1 and records it as a String change.
          this.dr["jobuserlongtext1"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"jobuserlongtext1");
        }
      }          
    }
    /// Phone
    public string Phone
    {
      get 
      { 
        // Contact numbers are plain strings. Unlike Email, nothing here trims or checks the
        // format.
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["phone"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the phone value as given and records the change.
          this.dr["phone"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"phone");
        }
      }          
    }
    /// Fax
    public string Fax
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["fax"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the fax value as given and records the change.
          this.dr["fax"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"fax");
        }
      }          
    }
    /// Mobile
    public string Mobile
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["mobile"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the mobile value as given and records the change.
          this.dr["mobile"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"mobile");
        }
      }          
    }
    /// HomeAddress1.
    public string HomeAddress1
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["homeaddress1"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Two address lines are kept in separate columns. Each setter records only its own
          // column.
          this.dr["homeaddress1"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"homeaddress1");
        }
      }          
    }
    /// HomeAddress2.
    public string HomeAddress2
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["homeaddress2"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes homeaddress2 and records it as a String change.
          this.dr["homeaddress2"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"homeaddress2");
        }
      }          
    }
    /// HomePhone
    public string HomePhone
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["homephone"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the homephone value as given and records the change.
          this.dr["homephone"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"homephone");
        }
      }          
    }
    /// EmergencyPhone.
    public string EmergencyPhone
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["emergencyphone"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the emergencyphone value as given and records the change.
          this.dr["emergencyphone"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"emergencyphone");
        }
      }          
    }
    /// OtherInformation.
    public string OtherInformation
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["otherinformation"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes otherinformation and records it as a String change.
          this.dr["otherinformation"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"otherinformation");
        }
      }          
    }
    /// SocialSecurity.
    public string SocialSecurity
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["socialsecurity"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stored as given in the row, with the same String change entry as the other text
          // fields.
          this.dr["socialsecurity"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"socialsecurity");
        }
      }          
    }
    /// PersUserText1.
    public string PersUserText1
    {
      get 
      { 
        // The personal user text fields follow the same "" default and direct string cast as the
        // team and job ones.
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["persusertext1"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes persusertext1 and records it as a String change.
          this.dr["persusertext1"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"persusertext1");
        }
      }          
    }
    /// PersUserText2.
    public string PersUserText2
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["persusertext2"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes persusertext2 and records it as a String change.
          this.dr["persusertext2"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"persusertext2");
        }
      }          
    }
    /// PersUserText3.
    public string PersUserText3
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["persusertext3"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes persusertext3 and records it as a String change.
          this.dr["persusertext3"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"persusertext3");
        }
      }          
    }
    /// PersUserLongText1.
    public string PersUserLongText1
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["persuserlongtext1"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes persuserlongtext1 and records it as a String change.
          this.dr["persuserlongtext1"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"persuserlongtext1");
        }
      }          
    }
    /// PersonalList
    public string PersonalList
    {
      get 
      { 
        // personallist is held as a single string cell. Whatever structure it has is not
        // interpreted in this class.
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["personallist"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes personallist and records it as a String change.
          this.dr["personallist"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"personallist");
        }
      }          
    }
    /// City.
    public string City
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["city"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes city and records it as a String change.
          this.dr["city"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"city");
        }
      }          
    }
    /// State
    public string State
    {
      get 
      { 
        if (this.dr == null) 
          return "";
        else
          return (string)this.dr["state"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes state and records it as a String change.
          this.dr["state"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"state");
        }
      }          
    }
    /// Department.
    public Guid Department
    {
      get 
      { 
        // Without a row this returns Guid.Empty. Otherwise the cell is unboxed with (Guid) and no
        // DBNull check, so the column must hold a Guid.
        if (this.dr == null) 
          return Guid.Empty;
        else
          return (Guid)this.dr["department"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the Guid and records the column with type GUID, matching what GetFieldInfo
          // reports for department.
          this.dr["department"] = value;
          this.AddChanged(FieldInfo.FieldDataType.GUID,"department");
        }
      }          
    }
    /// Category.
    public Guid Category
    {
      get 
      { 
        // Same rule as Department: Guid.Empty with no row, a direct Guid unboxing otherwise.
        if (this.dr == null) 
          return Guid.Empty;
        else
          return (Guid)this.dr["category"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes category and records a GUID change.
          this.dr["category"] = value;
          this.AddChanged(FieldInfo.FieldDataType.GUID,"category");
        }
      }          
    }
    /// SkillsStatus.
    public Guid SkillsStatus
    {
      get 
      { 
        if (this.dr == null) 
          return Guid.Empty;
        else
          return (Guid)this.dr["skillsstatus"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes skillsstatus and records a GUID change.
          this.dr["skillsstatus"] = value;
          this.AddChanged(FieldInfo.FieldDataType.GUID,"skillsstatus");
        }
      }          
    }
    /// CommonList1.
    public Guid CommonList1
    {
      get 
      { 
        if (this.dr == null) 
          return Guid.Empty;
        else
          return (Guid)this.dr["commonlist1"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes commonlist1 and records a GUID change.
          this.dr["commonlist1"] = value;
          this.AddChanged(FieldInfo.FieldDataType.GUID,"commonlist1");
        }
      }          
    }
    /// CommonList2.
    public Guid CommonList2
    {
      get 
      { 
        if (this.dr == null) 
          return Guid.Empty;
        else
          return (Guid)this.dr["commonlist2"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes commonlist2 and records a GUID change.
          this.dr["commonlist2"] = value;
          this.AddChanged(FieldInfo.FieldDataType.GUID,"commonlist2");
        }
      }          
    }
    /// EmploymentStatus.
    public Guid EmploymentStatus
    {
      get 
      { 
        if (this.dr == null) 
          return Guid.Empty;
        else
          return (Guid)this.dr["employmentstatus"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes employmentstatus and records a GUID change.
          this.dr["employmentstatus"] = value;
          this.AddChanged(FieldInfo.FieldDataType.GUID,"employmentstatus");
        }
      }          
    }
    /// BusinessGroup.
    public Guid BusinessGroup
    {
      get 
      { 
        // Follows the Guid pattern even though it sits apart from the other GUID fields in
        // GetFields.
        if (this.dr == null) 
          return Guid.Empty;
        else
          return (Guid)this.dr["businessgroup"];
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes businessgroup and records a GUID change.
          this.dr["businessgroup"] = value;
          this.AddChanged(FieldInfo.FieldDataType.GUID,"businessgroup");
        }
      }          
    }
    /// TeamUserNum1.
    public decimal TeamUserNum1
    {
      get 
      { 
        // Numeric getters return 0 both when there is no row and when the cell holds DBNull. A
        // stored 0 and an empty cell therefore read the same.
        if (this.dr == null) 
          return 0;
        else
        {
          // The DBNull check must come before the (decimal) unboxing, because unboxing
          // DBNull.Value as decimal would throw.
          if (this.dr["teamusernum1"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["teamusernum1"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Setting 0 stores a real 0, not DBNull. After any assignment the cell is no longer
          // empty, even if it reads the same as before.
          this.dr["teamusernum1"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"teamusernum1");
        }
      }          
    }
    /// TeamUserNum2.
    public decimal TeamUserNum2
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          // Same DBNull-to-0 rule as TeamUserNum1.
          if (this.dr["teamusernum2"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["teamusernum2"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes teamusernum2 and records a Decimal change.
          this.dr["teamusernum2"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"teamusernum2");
        }
      }          
    }
    /// TeamUserNum3.
    public decimal TeamUserNum3
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          if (this.dr["teamusernum3"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["teamusernum3"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes teamusernum3 and records a Decimal change.
          this.dr["teamusernum3"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"teamusernum3");
        }
      }          
    }
    /// TeamUserNum4.
    public decimal TeamUserNum4
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          if (this.dr["teamusernum4"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["teamusernum4"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes teamusernum4 and records a Decimal change.
          this.dr["teamusernum4"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"teamusernum4");
        }
      }          
    }
    /// TeamUserNum5.
    public decimal TeamUserNum5
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          if (this.dr["teamusernum5"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["teamusernum5"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes teamusernum5 and records a Decimal change.
          this.dr["teamusernum5"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"teamusernum5");
        }
      }          
    }
    /// LastSalary.
    public decimal LastSalary
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          // An empty lastsalary cell reads as 0, so a caller cannot tell "no salary stored" from a
          // stored 0 through this property.
          if (this.dr["lastsalary"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["lastsalary"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes lastsalary and records a Decimal change. No range or sign check is applied
          // here.
          this.dr["lastsalary"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"lastsalary");
        }
      }          
    }
    /// PlannedSalary.
    public decimal PlannedSalary
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          // An empty plannedsalary cell reads as 0, following the same rule as lastsalary.
          if (this.dr["plannedsalary"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["plannedsalary"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes plannedsalary and records a Decimal change.
          this.dr["plannedsalary"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"plannedsalary");
        }
      }          
    }
    /// JobUserNum1.
    public decimal JobUserNum1
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          // Same DBNull-to-0 rule as the team numeric fields.
          if (this.dr["jobusernum1"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["jobusernum1"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes jobusernum1 and records a Decimal change.
          this.dr["jobusernum1"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"jobusernum1");
        }
      }          
    }
    /// JobUserNum2.
    public decimal JobUserNum2
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          if (this.dr["jobusernum2"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["jobusernum2"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes jobusernum2 and records a Decimal change.
          this.dr["jobusernum2"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"jobusernum2");
        }
      }          
    }
    /// JobUserNum3.
    public decimal JobUserNum3
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          if (this.dr["jobusernum3"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["jobusernum3"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes jobusernum3 and records a Decimal change.
          this.dr["jobusernum3"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"jobusernum3");
        }
      }          
    }
    /// PersUserNum1.
    public decimal PersUserNum1
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          // Same DBNull-to-0 rule as the other numeric fields.
          if (this.dr["persusernum1"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["persusernum1"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes persusernum1 and records a Decimal change.
          this.dr["persusernum1"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"persusernum1");
        }
      }          
    }
    /// PersUserNum2.
    public decimal PersUserNum2
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          if (this.dr["persusernum2"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["persusernum2"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes persusernum2 and records a Decimal change.
          this.dr["persusernum2"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"persusernum2");
        }
      }          
    }
    /// PersUserNum3.
    public decimal PersUserNum3
    {
      get 
      { 
        if (this.dr == null) 
          return 0;
        else
        {
          if (this.dr["persusernum3"] == DBNull.Value)
            return 0;
          else
            return (decimal)this.dr["persusernum3"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes persusernum3 and records a Decimal change.
          this.dr["persusernum3"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Decimal,"persusernum3");
        }
      }          
    }
    /// TeamUserDate1.
    public DateTime TeamUserDate1
    {
      get 
      { 
        // Both a missing row and a DBNull cell yield 1899-01-01, so that date stands for "no
        // value" in both cases. The placeholder is returned without going through ToLocalTime.
        if (this.dr == null) 
          return new System.DateTime(1899,1,1);
        else
        {
          if (this.dr["teamuserdate1"] == DBNull.Value)
            return new DateTime(1899,1,1);
          else
            return MproAppEx_.ToLocalTime((DateTime)this.dr["teamuserdate1"]);
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // The value is converted with MproAppEx_.ToUniversalTime before storing. Writing back
          // the 1899-01-01 placeholder stores a converted date, not DBNull, so the cell stops
          // being empty.
          this.dr["teamuserdate1"] = MproAppEx_.ToUniversalTime(value);
          this.AddChanged(FieldInfo.FieldDataType.Date,"teamuserdate1");
        }
      }          
    }
    /// TeamUserDate2.
    public DateTime TeamUserDate2
    {
      get 
      { 
        if (this.dr == null) 
          return new System.DateTime(1899,1,1);
        else
        {
          // Same placeholder and ToLocalTime conversion as TeamUserDate1.
          if (this.dr["teamuserdate2"] == DBNull.Value)
            return new DateTime(1899,1,1);
          else
            return MproAppEx_.ToLocalTime((DateTime)this.dr["teamuserdate2"]);
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the ToUniversalTime form and records a Date change.
          this.dr["teamuserdate2"] = MproAppEx_.ToUniversalTime(value);
          this.AddChanged(FieldInfo.FieldDataType.Date,"teamuserdate2");
        }
      }          
    }
    /// JobStart.
    public DateTime JobStart
    {
      get 
      { 
        if (this.dr == null) 
          return new System.DateTime(1899,1,1);
        else
        {
          // Returns 1899-01-01 when there is no row or the cell is DBNull; otherwise returns the
          // converted stored date.
          if (this.dr["jobstart"] == DBNull.Value)
            return new DateTime(1899,1,1);
          else
            return MproAppEx_.ToLocalTime((DateTime)this.dr["jobstart"]);
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the ToUniversalTime form of jobstart and records a Date change.
          this.dr["jobstart"] = MproAppEx_.ToUniversalTime(value);
          this.AddChanged(FieldInfo.FieldDataType.Date,"jobstart");
        }
      }          
    }
    /// HireDate.
    public DateTime HireDate
    {
      get 
      { 
        if (this.dr == null) 
          return new System.DateTime(1899,1,1);
        else
        {
          // Same placeholder rule: 1899-01-01 for an empty hiredate, the converted stored value
          // otherwise.
          if (this.dr["hiredate"] == DBNull.Value)
            return new DateTime(1899,1,1);
          else
            return MproAppEx_.ToLocalTime((DateTime)this.dr["hiredate"]);
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the ToUniversalTime form of hiredate and records a Date change.
          this.dr["hiredate"] = MproAppEx_.ToUniversalTime(value);
          this.AddChanged(FieldInfo.FieldDataType.Date,"hiredate");
        }
      }          
    }
    /// JobUserDate1.
    public DateTime JobUserDate1
    {
      get 
      { 
        if (this.dr == null) 
          return new System.DateTime(1899,1,1);
        else
        {
          if (this.dr["jobuserdate1"] == DBNull.Value)
            return new DateTime(1899,1,1);
          else
            return MproAppEx_.ToLocalTime((DateTime)this.dr["jobuserdate1"]);
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the ToUniversalTime form of jobuserdate1 and records a Date change.
          this.dr["jobuserdate1"] = MproAppEx_.ToUniversalTime(value);
          this.AddChanged(FieldInfo.FieldDataType.Date,"jobuserdate1");
        }
      }          
    }
    /// JobUserDate2.
    public DateTime JobUserDate2
    {
      get 
      { 
        if (this.dr == null) 
          return new System.DateTime(1899,1,1);
        else
        {
          if (this.dr["jobuserdate2"] == DBNull.Value)
            return new DateTime(1899,1,1);
          else
            return MproAppEx_.ToLocalTime((DateTime)this.dr["jobuserdate2"]);
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the ToUniversalTime form of jobuserdate2 and records a Date change.
          this.dr["jobuserdate2"] = MproAppEx_.ToUniversalTime(value);
          this.AddChanged(FieldInfo.FieldDataType.Date,"jobuserdate2");
        }
      }          
    }
    /// PersUserDate1.
    public DateTime PersUserDate1
    {
      get 
      { 
        if (this.dr == null) 
          return new System.DateTime(1899,1,1);
        else
        {
          if (this.dr["persuserdate1"] == DBNull.Value)
            return new DateTime(1899,1,1);
          else
            return MproAppEx_.ToLocalTime((DateTime)this.dr["persuserdate1"]);
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Stores the ToUniversalTime form of persuserdate1 and records a Date change.
          this.dr["persuserdate1"] = MproAppEx_.ToUniversalTime(value);
          this.AddChanged(FieldInfo.FieldDataType.Date,"persuserdate1");
        }
      }          
    }
    /// Meeting.
    public bool Meeting
    {
      get 
      { 
        // false is returned with no row and also for DBNull, so an empty cell reads as false.
        if (this.dr == null) 
          return false;
        else
        {
          if (this.dr["meeting"] == DBNull.Value)
            return false;
          else
            return Convert.ToBoolean(this.dr["meeting"]);
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // The setter always stores a bool, whatever form the cell had when it was read.
          this.dr["meeting"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Bool,"meeting");
        }
      }          
    }
    /// Login.
    public bool Login
    {
      get 
      { 
        if (this.dr == null) 
          return false;
        else
        {
          // An empty login cell reads as false, the same as an explicit false.
          if (this.dr["login"] == DBNull.Value)
            return false;
          else
            return Convert.ToBoolean(this.dr["login"]);
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Writes login as a bool and records a Bool change.
          this.dr["login"] = value;
          this.AddChanged(FieldInfo.FieldDataType.Bool,"login");
        }
      }          
    }
    /// ProgressUpdateQuality.
    public string ProgressUpdateQuality
    {
      get 
      { 
        // Among the string properties here, this is the one that checks for DBNull, returning ""
        // for both a missing row and an empty cell instead of attempting the string cast.
        if (this.dr == null) 
          return "";
        else if (this.dr["progressupdatequality"] == DBNull.Value)
          return "";
        else
        { 
          return (string)this.dr["progressupdatequality"];
        }
      }
      set 
      { 
        if (this.dr != null) 
        {
          // Storing "" writes an empty string, not DBNull, so the getter's two empty cases no
          // longer apply after a set.
          this.dr["progressupdatequality"] = value;
          this.AddChanged(FieldInfo.FieldDataType.String,"progressupdatequality");
        }
      }          
    }          
    #endregion
  }       
}
