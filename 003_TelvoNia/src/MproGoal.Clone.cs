using System;
using System.IO;
using System.Xml;
using System.Management;
using System.Timers;
using System.Data.OleDb;
namespace TelvoNia
{
public partial class MproGoal : MproItem
{
public enum MproFormatNumberType
  {
  Number,
  Percent,
  Currency,
  }
private enum MproTrendColor
  {
  White,
  Green,
  Yellow,
  Red,
  }
public enum MproTrendIndicator
  {
  Red,
  RedFlat,
  RedUp,
  RedDown,
  Green,
  GreenFlat,
  GreenUp,
  GreenDown,
  Yellow,
  YellowFlat,
  YellowUp,
  YellowDown,
  Null,
  Error,
  NotFound,
  }

/// <summary>
/// Builds and saves a copy of this goal through the same application object, so the caller gets a
/// stored record rather than an unsaved object. The clone is created first, then given the property
/// values in the region below, a new goal index, and a reduced XData holding only the format and
/// score elements. Update then saves it, and the caller receives the saved clone.
/// </summary>
public MproGoal Clone()
{
 // Copy data members to the new goal.
 MproGoal GoalClone = new MproGoal(MproAppEx);
 // Create the goal record.
 GoalClone.Create();
 // Set all of the data members.
 #region clone object properties
 GoalClone.Title = Title;
 GoalClone.Requirements  = Requirements;
 GoalClone.Issues  = Issues;
 GoalClone.Who = Who;
 GoalClone.Status = Status;
 GoalClone.Risk = Risk;
 GoalClone.Priority = Priority;
 GoalClone.Start = Start;
 GoalClone.Due = Due;
 GoalClone.StartManual = StartManual;
 GoalClone.DueManual = DueManual;
 GoalClone.StatusManual = StatusManual;
 GoalClone.StatusIgnore = StatusIgnore;
 GoalClone.RiskManual = RiskManual;
 GoalClone.RiskIgnore = RiskIgnore;
 GoalClone.Type = Type;
 GoalClone.Predecessors  = Predecessors;
 GoalClone.CommonList1 = CommonList1;
 GoalClone.CommonList2 = CommonList2;
 GoalClone.Rating = Rating;
 GoalClone.ScheduleStatus = ScheduleStatus;
 GoalClone.LoadFactor = LoadFactor;
 GoalClone.Category = Category;
 GoalClone.UserNum1 = UserNum1;
 GoalClone.Weight = Weight;
 GoalClone.UserNum2 = UserNum2;
 GoalClone.UserNum3 = UserNum3;
 GoalClone.UserNum4 = UserNum4;
 GoalClone.UserNum5 = UserNum5;
 GoalClone.CommonNum1 = CommonNum1;
 GoalClone.RollupNum1 = RollupNum1;
 GoalClone.RollupNum2 = RollupNum2;
 GoalClone.RollupNum3 = RollupNum3;
 GoalClone.RollupNum1Manual = RollupNum1Manual;
 GoalClone.RollupNum2Manual = RollupNum2Manual;
 GoalClone.RollupNum3Manual = RollupNum3Manual;
 GoalClone.PercentComplete = PercentComplete;
 GoalClone.PercentCompleteManual = PercentCompleteManual;
 GoalClone.BudgetManual = BudgetManual;
 GoalClone.Budget = Budget;
 GoalClone.ForecastManual = ForecastManual;
 GoalClone.Forecast = Forecast;
 GoalClone.ActualManual = ActualManual;
 GoalClone.Actual = Actual;
 GoalClone.Target = Target;
 GoalClone.HoursActualManual = HoursActualManual;
 GoalClone.HoursRequiredManual = HoursRequiredManual;
 GoalClone.HoursRequired = HoursRequired;
 GoalClone.SummaryComment  = SummaryComment;
 GoalClone.UserLongText2  = UserLongText2;
 GoalClone.CommonText1  = CommonText1;
 GoalClone.RollDownText1  = RollDownText1;
 GoalClone.UserText1  = UserText1;
 GoalClone.UserText2  = UserText2;
 GoalClone.Editors  = Editors;
 GoalClone.MeasurementBasis  = MeasurementBasis;
 GoalClone.CommonDate1 = CommonDate1;
 GoalClone.GoalRemind = GoalRemind;
 GoalClone.LastUpdate = LastUpdate;
 GoalClone.NextDate = NextDate;
 GoalClone.UserDate1 = UserDate1;
 GoalClone.UserDate2 = UserDate2;
 GoalClone.Notes  = Notes;
 GoalClone.LeadWho  = LeadWho;
 GoalClone.ResourceAllocation = ResourceAllocation;
 GoalClone.Review = Review;
 #endregion
 // The current event setting is kept so it can be put back after Update. Events stay off while the
 // index is taken and the clone is written.
 bool prevEvents = MproAppEx.EnableDatabaseEvents;
 MproAppEx.EnableDatabaseEvents = false;
 // The index is not copied from this goal. It comes from the database's next-goal lookup, called
 // with Guid.Empty.
 GoalClone.Index = MproAppEx.Database.GetNextGoalIndex(Guid.Empty);
 // When XData is empty the XML step is skipped, so the clone keeps whatever XData it had after
 // Create and the property copies.
 if (XData != "")
   {
   // Set all of the XData from the special fields from the copied goal.
   try
     {
     // Only the format and score children of the source's root element are carried over, wrapped
     // in a new goal element. For example, a root holding format, score and notes children gives a
     // goal element with just format, then score. WriteRaw inserts their markup unchanged.
     XmlDocument oxDoc = new XmlDocument();
     oxDoc.LoadXml(this.XData);
     using (StringWriter oStrWrite = new StringWriter())
       {
       using (XmlTextWriter oWriter = new XmlTextWriter(oStrWrite))
         {
         oWriter.WriteStartElement("goal");
         oWriter.WriteRaw(oxDoc.DocumentElement.SelectSingleNode("format").OuterXml);
         oWriter.WriteRaw(oxDoc.DocumentElement.SelectSingleNode("score").OuterXml);
         oWriter.WriteEndElement();
         oWriter.Flush();
         }
       GoalClone.XData = oStrWrite.ToString();
       }
     }
   catch
     {
     }
   }
 GoalClone.Update();
 // Putting the saved value back leaves the flag as it was before the call, even if events were
 // already off.
 MproAppEx.EnableDatabaseEvents = prevEvents;
 return GoalClone;
}
}
}
