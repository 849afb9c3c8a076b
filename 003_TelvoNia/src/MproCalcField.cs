/*
 * Defines a calculated field whose settings are stored in a DataRow and which derives a value from
 * columns of another row passed in by the caller. Each typed property reads or writes one column
 * of that settings row, and each write records the column through AddChanged so Update can persist
 * it; Load and Update then clear that record. Load also parses the XData text into an XmlDocument,
 * which later supplies an expression, a selected goal and a percentage flag. GetDoubleValue yields
 * the raw number (hours for dates and durations), GetValue formats a result for display, and
 * GetScoreColor tests the raw number against green, yellow and red thresholds in that order.
 */
using System;
using System.Data;
using System.Collections;
using System.Xml;
using HFW;
using System.Drawing;

namespace TelvoNia
{
	/// <summary>
	/// Holds one calculated-field definition and evaluates it against a data row; settings are read
	/// from the inherited row dr, and xdoc caches the parsed XData used by the expression,
	/// selected-goal and percentage logic.
	/// </summary>
	public class MproCalcField : MproItem
	{
		// Calc Field settings
		private XmlDocument xdoc = null;
		/// <summary>
		/// Chooses which branch runs in GetValue, GetDoubleValue and GetScoreColor; Int has no
		/// branch of its own, so GetValue returns "(Error)" and GetDoubleValue returns 0 for it.
		/// </summary>
		public enum CalcFieldDataType {Int, Decimal, Date, Duration}
		public enum CalcFieldFormat {Number, Currency, Percentage, Date, Duration}
		public enum CalcFieldOperator {Add, Divide, Multiply, Subtract, RollupNotDoneOldest, RollupNotDoneLatest, RollupNotDone, SubtractDays, AddDays, FromToday, FromSelectedGoal, Expression}
		/// <summary>
		/// Unit of a score threshold: with Days, GetScoreColor divides the hour-based result by 24
		/// before comparing, while Hours compares it unchanged.
		/// </summary>
		public enum CalcFieldScoreType {Hours, Days}


		/// <summary>
		/// Marks the item as a calculated field and keeps the application object, which supplies
		/// the database and the holiday list used by the date operators.
		/// </summary>
		public MproCalcField(MproAppEx_ a)
		{
			dataType = MproDataType.CalcField;
			MproAppEx = a;
		}

		public override void Create()
		{
			// Inserts this item with Guid.Empty as its identifier argument.
			MproAppEx.Database.InsertItem(this, Guid.Empty);
		}

		public override void Create(Guid guid)
		{
			// When a record with this guid already exists it is loaded instead, so calling Create
			// twice with one guid does not insert a second copy.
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
		/// Maps a settings column to its storage type; enum-valued settings such as operator and
		/// format are stored as strings holding the enum name, and unknown names fall through to
		/// the base class.
		/// </summary>
		public override FieldInfo GetFieldInfo(string name)
		{
			switch (name)
			{
				case "name":
					return new FieldInfo(FieldInfo.FieldDataType.String, "name");
				case "caption":
					return new FieldInfo(FieldInfo.FieldDataType.String, "caption");
				case "ownerdatatype":
					return new FieldInfo(FieldInfo.FieldDataType.String, "ownerdatatype");
				case "fielddatatype":
					return new FieldInfo(FieldInfo.FieldDataType.String, "fielddatatype");
				case "field1":
					return new FieldInfo(FieldInfo.FieldDataType.String, "field1");
				case "field2":
					return new FieldInfo(FieldInfo.FieldDataType.String, "field2");
				case "operator":
					return new FieldInfo(FieldInfo.FieldDataType.String, "operator");
				case "format":
					return new FieldInfo(FieldInfo.FieldDataType.String, "format");
				case "precision":
					return new FieldInfo(FieldInfo.FieldDataType.Int, "precision");
				case "workinghours":
					return new FieldInfo(FieldInfo.FieldDataType.Bool, "workinghours");
				case "enableredscore":	
					return new FieldInfo(FieldInfo.FieldDataType.Bool, "enableredscore");
				case "enableyellowscore":	
					return new FieldInfo(FieldInfo.FieldDataType.Bool, "enableyellowscore");
				case "enablegreenscore":	
					return new FieldInfo(FieldInfo.FieldDataType.Bool, "enablegreenscore");
				case "redop":
					return new FieldInfo(FieldInfo.FieldDataType.String, "redop");
				case "redvalue":
					return new FieldInfo(FieldInfo.FieldDataType.String, "redvalue");
				case "redvaluetype":
					return new FieldInfo(FieldInfo.FieldDataType.String, "redvaluetype");
				case "yellowop":
					return new FieldInfo(FieldInfo.FieldDataType.String, "yellowop");
				case "yellowvalue":
					return new FieldInfo(FieldInfo.FieldDataType.String, "yellowvalue");
				case "yellowvaluetype":
					return new FieldInfo(FieldInfo.FieldDataType.String, "yellowvaluetype");
				case "greenop":
					return new FieldInfo(FieldInfo.FieldDataType.String, "greenop");
				case "greenvalue":
					return new FieldInfo(FieldInfo.FieldDataType.String, "greenvalue");
				case "greenvaluetype":
					return new FieldInfo(FieldInfo.FieldDataType.String, "greenvaluetype");
				case "field2override":
					return new FieldInfo(FieldInfo.FieldDataType.Bool, "field2override");
				case "calcvalue":
					return new FieldInfo(FieldInfo.FieldDataType.String, "calcvalue");		
				case "xdata":
					return new FieldInfo(FieldInfo.FieldDataType.String, "xdata");

				default: 
					return base.GetFieldInfo(name);
			}
		}

		/// <summary>
		/// Lists the settings columns in a fixed order, each name matching a case handled by GetVal
		/// and SetVal.
		/// </summary>
		public override ArrayList GetFields()
		{
			ArrayList list = new ArrayList();
			list.Add("name");
			list.Add("caption");
			list.Add("ownerdatatype");
			list.Add("fielddatatype");
			list.Add("field1");
			list.Add("field2");
			list.Add("operator");
			list.Add("format");
			list.Add("precision");
			list.Add("workinghours");
			list.Add("enableredscore");
			list.Add("enableyellowscore");
			list.Add("enablegreenscore");
			list.Add("redop");
			list.Add("redvalue");
			list.Add("redvaluetype");
			list.Add("yellowop");
			list.Add("yellowvalue");
			list.Add("yellowvaluetype");
			list.Add("greenop");
			list.Add("greenvalue");
			list.Add("greenvaluetype");
			list.Add("field2override");
			list.Add("calcvalue");

		
			return list;
		}

		/// <summary>
		/// Returns enum-valued settings as enum objects rather than their stored strings; any name
		/// not listed here yields null.
		/// </summary>
		public override object GetVal(string name)
		{
			switch (name)
			{
				case "name":
					return Name;
				case "caption":
					return Caption;
				case "ownerdatatype":
					return OwnerDataType;
				case "fielddatatype":
					return FieldDataType;
				case "field1":
					return Field1;
				case "field2":
					return Field2;
				case "operator":
					return Operator;
				case "format":
					return Format;
				case "precision":
					return Precision;
				case "workinghours":
					return WorkingHours;
				case "enableredscore":
					return EnableRedScore;
				case "enableyellowscore":
					return EnableYellowScore;
				case "enablegreenscore":
					return EnableGreenScore;
				case "redop":
					return RedOperator;
				case "redvalue":
					return RedValue;
				case "redvaluetype":
					return RedValueType;
				case "yellowop":
					return YellowOperator;
				case "yellowvalue":
					return YellowValue;
				case "yellowvaluetype":
					return YellowValueType;
				case "greenop":
					return GreenOperator;
				case "greenvalue":
					return GreenValue;
				case "greenvaluetype":
					return GreenValueType;
				case "field2override":
					return Field2Override;
				case "calcvalue":
					return CalcValue;
				default: 
					return null;
			}
		}
		

		/// <summary>
		/// Enum settings accept either the enum value or its name as a string; an unknown name
		/// makes Enum.Parse throw, a value of the wrong type makes the cast throw, and a null val
		/// throws at GetType. Unknown names are ignored.
		/// </summary>
		public override void SetVal(string name, object val)
		{
			switch (name)
			{
				case "name":
					Name = (string)val;
					break;
				case "caption":
					Caption = (string)val;
					break;
				case "ownerdatatype":
					if (val.GetType() == typeof(string))
						OwnerDataType = (MproDataType)Enum.Parse(typeof(MproDataType), (string)val);
					else
						OwnerDataType = (MproDataType)val;
					break;
				case "fielddatatype":
					if (val.GetType() == typeof(string))
						FieldDataType = (CalcFieldDataType)Enum.Parse(typeof(CalcFieldDataType), (string)val);
					else
						FieldDataType = (CalcFieldDataType)val;
					break;
				case "field1":
					Field1 = (string)val;
					break;
				case "field2":
					Field2 = (string)val;
					break;
				case "operator":
					if (val.GetType() == typeof(string))
						Operator = (CalcFieldOperator)Enum.Parse(typeof(CalcFieldOperator), (string)val);
					else
						Operator = (CalcFieldOperator)val;
					break;
				case "format":
					if (val.GetType() == typeof(string))
						Format = (CalcFieldFormat)Enum.Parse(typeof(CalcFieldFormat), (string)val);
					else
						Format = (CalcFieldFormat)val;
					break;
				case "precision":
					Precision = (int)val;
					break;
				case "workinghours":
					WorkingHours = (bool)val;
					break;
				case "enableredscore":
					EnableRedScore = (bool)val;
					break;
				case "enableyellowscore":
					EnableYellowScore = (bool)val;
					break;
				case "enablegreenscore":
					EnableGreenScore = (bool)val;
					break;
				case "redop":
					if (val.GetType() == typeof(string))
						RedOperator = (MproScoreOperator)Enum.Parse(typeof(MproScoreOperator), (string)val);
					else
						RedOperator = (MproScoreOperator)val;
					break;
				case "redvalue":
					RedValue = (string)val;
					break;
				case "redvaluetype":
					if (val.GetType() == typeof(string))
						RedValueType = (CalcFieldScoreType)Enum.Parse(typeof(CalcFieldScoreType), (string)val);
					else
						RedValueType = (CalcFieldScoreType)val;
					break;
				case "yellowop":
					if (val.GetType() == typeof(string))
						YellowOperator = (MproScoreOperator)Enum.Parse(typeof(MproScoreOperator), (string)val);
					else
						YellowOperator = (MproScoreOperator)val;
					break;
				case "yellowvalue":
					YellowValue = (string)val;
					break;
				case "yellowvaluetype":
					if (val.GetType() == typeof(string))
						YellowValueType = (CalcFieldScoreType)Enum.Parse(typeof(CalcFieldScoreType), (string)val);
					else
						YellowValueType = (CalcFieldScoreType)val;
					break;
				case "greenop":
					if (val.GetType() == typeof(string))
						GreenOperator = (MproScoreOperator)Enum.Parse(typeof(MproScoreOperator), (string)val);
					else
						GreenOperator = (MproScoreOperator)val;
					break;
				case "greenvalue":
					GreenValue = (string)val;
					break;
				case "greenvaluetype":
					if (val.GetType() == typeof(string))
						GreenValueType = (CalcFieldScoreType)Enum.Parse(typeof(CalcFieldScoreType), (string)val);
					else
						GreenValueType = (CalcFieldScoreType)val;
					break;
				case "field2override":
					Field2Override = (bool)val;
					break;
				case "calcvalue":
					CalcValue = (string)val;
					break;
			}	
		}

		/// <summary>
		/// Adopts an already fetched row without a database read, so the row must carry every
		/// settings column the properties read.
		/// </summary>
		public void Load(DataRow _dr)
		{
			dr = _dr;
			changed.Clear();

			if (XData != "")
			{
				// xdoc is replaced before parsing, so malformed XData leaves an empty document
				// with no DocumentElement, which the later readers either check for or catch; when
				// XData is empty xdoc keeps its previous value, null on a fresh instance.
				try
				{
					xdoc = new XmlDocument();
					xdoc.LoadXml(XData);
				}
				catch {}
			}
		}

		/// <summary>
		/// Same parsing as the DataRow overload, after the database fills the row for this guid.
		/// </summary>
		public override void Load(Guid guid)
		{
			MproAppEx.Database.LoadItem(this, guid);
			changed.Clear();

			if (XData != "")
			{
				try
				{
					xdoc = new XmlDocument();
					xdoc.LoadXml(XData);
				}
				catch {}
			}
		}

		/// <summary>
		/// Clearing changed after the write means only edits made after this point are sent by the
		/// next Update.
		/// </summary>
		public override void Update()
		{
			MproAppEx.Database.UpdateItem(this);
			changed.Clear();
		}

		/// <summary>
		/// With allowOverride true this is GetValue(dr); otherwise only a Date field using
		/// SubtractDays or AddDays gets a value, ignoring Field2Override, and every other case
		/// returns null.
		/// </summary>
		public object GetValue(DataRow dr, bool allowOverride)
		{
			if (allowOverride)
				return GetValue(dr);

			if (FieldDataType == CalcFieldDataType.Date)
			{ 
				// Both columns must exist even though only Field1 is read here.
				if (dr.Table.Columns.Contains(Field1) && dr.Table.Columns.Contains(Field2))
				{
					DateTime d1 = (DateTime)dr[Field1];

					// A year before 1901 marks an unset date; it is returned as stored, with no
					// shifting and no local-time conversion.
					if (d1.Year < 1901)
						return d1;

					switch (Operator)
					{
						case CalcFieldOperator.SubtractDays :
							// The working-day count comes from CalcValue; text that is not an
							// integer leaves w at 0, so the loop is skipped and d1 is returned
							// unchanged apart from the conversion to local time.
							int w = 0;
							try
							{
								w = Convert.ToInt32(CalcValue);
							}
							catch {}

							// Each step back counts only a weekday that is not a holiday. Example:
							// from a Monday with w = 3, Sunday and Saturday are skipped, then
							// Friday, Thursday and Wednesday count, giving Wednesday.
							while (w > 0)
							{			
								d1 = d1.AddDays(-1);

								if (MproAppEx.Holidays.Contains(d1))
									continue;

								// The weekend test uses the local-time copy, while the holiday
								// lookup uses d1 as stored.
								DateTime ld = MproAppEx_.ToLocalTime(d1);
								if (ld.DayOfWeek == DayOfWeek.Saturday || ld.DayOfWeek == DayOfWeek.Sunday)
								{
									continue;
								}
								w--;
							}
						
							// Only the returned value is converted to local time; d1 itself stays
							// in its stored form throughout the loop.
							return MproAppEx_.ToLocalTime(d1);

						case CalcFieldOperator.AddDays :
							w = 0;
							try
							{
								w = Convert.ToInt32(CalcValue);
							}
							catch {}

							while (w > 0)
							{
								// Mirror of SubtractDays, stepping forward: from a Friday with w =
								// 1, Saturday and Sunday are skipped and Monday is returned.
								d1 = d1.AddDays(1);

								if (MproAppEx.Holidays.Contains(d1))
									continue;
							
								DateTime ld = MproAppEx_.ToLocalTime(d1);
								if (ld.DayOfWeek == DayOfWeek.Saturday || ld.DayOfWeek == DayOfWeek.Sunday)
								{
									continue;
								}
								w--;
							}
						
							return MproAppEx_.ToLocalTime(d1);
					} 
				}
			}
			return null; 
		}

		/// <summary>
		/// Produces the display value: a shifted DateTime for Date fields, a calendar duration
		/// string for Duration fields, and a formatted number string for Decimal fields. "Error"
		/// means a required column is missing; "(Error)" means no branch produced a value.
		/// </summary>
		public object GetValue(DataRow dr)
		{
			switch (FieldDataType)
			{		
				case CalcFieldDataType.Date:

					DateTime d1 = DateTime.Now;
					DateTime d2 = DateTime.Now;

					// With no second field, no override and a day-shift operator, only Field1 is
					// needed; a missing Field1 column here throws rather than returning "Error".
					if (Field2 == "" && !Field2Override && (Operator == CalcFieldOperator.SubtractDays || Operator == CalcFieldOperator.AddDays))
						d1 = (DateTime)dr[Field1];
					else
					{
						if (dr.Table.Columns.Contains(Field1) && dr.Table.Columns.Contains(Field2))
						{
							d1 = (DateTime)dr[Field1];
							d2 = (DateTime)dr[Field2];
						}
						else
							return "Error";
					}

					// An unset start date (year before 1901) is returned untouched.
					if (d1.Year < 1901)
						return d1;

					// When the override is on and the Field2 date is set, that date wins over the
					// calculated one and is returned without local-time conversion.
					if (Field2Override && d2.Year > 1901)
						return d2;

					// Only SubtractDays and AddDays produce a Date result; any other operator
					// breaks out and ends at "(Error)".
					switch (Operator)
					{
						
						case CalcFieldOperator.SubtractDays :
							int w = 0;
							try
							{
								w = Convert.ToInt32(CalcValue);
							}
							catch {}

							while (w > 0)
							{			
								d1 = d1.AddDays(-1);

								if (MproAppEx.Holidays.Contains(d1))
									continue;

								DateTime ld = MproAppEx_.ToLocalTime(d1);
								if (ld.DayOfWeek == DayOfWeek.Saturday || ld.DayOfWeek == DayOfWeek.Sunday)
								{
									continue;
								}
								
								w--;
							}
						
							return MproAppEx_.ToLocalTime(d1);

						case CalcFieldOperator.AddDays :
							w = 0;
							try
							{
								w = Convert.ToInt32(CalcValue);
							}
							catch {}

							while (w > 0)
							{
								d1 = d1.AddDays(1);

								if (MproAppEx.Holidays.Contains(d1))
									continue;
							
								DateTime ld = MproAppEx_.ToLocalTime(d1);
								if (ld.DayOfWeek == DayOfWeek.Saturday || ld.DayOfWeek == DayOfWeek.Sunday)
								{
									continue;
								}
								
								w--;
							}
						
							return MproAppEx_.ToLocalTime(d1);
					}
					break;

				// The span stays zero unless an operator fills it, so an unset date or an
				// unsupported operator is shown as a zero duration.
				case CalcFieldDataType.Duration :

					TimeSpan span = new TimeSpan();

					switch (Operator)
					{
						// Span is the Field1 date minus the current UTC time, so it is negative
						// once that date has passed; an unset date leaves it zero.
						case CalcFieldOperator.FromToday :
							if (dr.Table.Columns.Contains(Field1))
							{
								d1 = (DateTime)dr[Field1];
								
								if (d1.Year > 1901)
								{
									span = d1.Subtract(DateTime.UtcNow);
								}
							}
							break;
						// Reads a goal guid from the selectedgoal element of XData, loads that
						// goal, and measures from this row's Field1 date to the goal's Field2
						// date. Any failure along the way (no element, bad guid, missing column)
						// is caught and leaves a zero span.
						case CalcFieldOperator.FromSelectedGoal :
							if (XData != "")
							{
								try
								{
									d1 = (DateTime)dr[Field1];
								
									if (d1.Year > 1901)
									{
										XmlNode node = xdoc.DocumentElement.SelectSingleNode("selectedgoal");
										Guid guid = new Guid(node.Attributes["guid"].Value);

										MproGoal goal = new MproGoal(MproAppEx);
										goal.Load(guid);

										d2 = (DateTime)goal.Dr[Field2];

										if (d2.Year > 1901)
											span = d2.Subtract(d1);
									}
								}
								catch {}
							}
							break;
						// Both dates must exist and be set; only Subtract fills the span (Field1
						// minus Field2), and an unset date makes the whole result an empty string.
						default :
							if (dr.Table.Columns.Contains(Field1) && dr.Table.Columns.Contains(Field2))
							{
								d1 = (DateTime)dr[Field1];
								d2 = (DateTime)dr[Field2];
						
								if (d1.Year > 1901 && d2.Year > 1901)
								{
									switch (Operator)
									{
										case CalcFieldOperator.Subtract :
											span = d1.Subtract(d2);
											break;
									}
								}
								else
									return "";
							}
							break;
					}			
				
					return MproItem.ToCalendarDurationString(span);
	
				// A non-expression operator needs both columns, and a value that fails to convert
				// counts as 0; if either column is missing the result stays 0 and is still
				// formatted.
				case CalcFieldDataType.Decimal :

					decimal result1 = new decimal(0);

					// The expression path reuses GetDoubleValue, and any conversion failure leaves
					// 0.
					if (Operator == CalcFieldOperator.Expression)
					{
						try
						{
							result1 = Convert.ToDecimal(GetDoubleValue(dr));
						}
						catch {}
					}
					else
					{
						if (dr.Table.Columns.Contains(Field1) && dr.Table.Columns.Contains(Field2))
						{
							decimal r1 = new decimal(0);

							try
							{
								r1 = Convert.ToDecimal(dr[Field1]);
							}
							catch {}

							decimal r2 = new decimal(0);

							try
							{
								r2 = Convert.ToDecimal(dr[Field2]);
							}
							catch {}

							switch (Operator)
							{
								case CalcFieldOperator.Add :
									result1 = r1 + r2;
									break;
								case CalcFieldOperator.Subtract :
									result1 = r1 - r2;
									break;
								case CalcFieldOperator.Divide :
									// Division runs only when both operands are nonzero; otherwise
									// the result stays 0, so 0 divided by 5 and 5 divided by 0
									// both give 0.
									if (r1 != new decimal(0) && r2 != new decimal(0))
										result1 = r1 / r2;
									break;
								case CalcFieldOperator.Multiply :
									result1 = r1 * r2;
									break;
							}
						}
					}
				
					// Number format builds a pattern from Precision: precision 2 gives "{0:0.00}",
					// so 3.14159 shows as "3.14", and precision 0 gives "{0:0}", showing 3.
					switch (Format)
					{
						case CalcFieldFormat.Number :
							int p1 = Precision;
							string p = "{0:0";
							if (p1 > 0)
							{
								p += ".";
								for (int i = 0; i < p1; i++)
								{
									p += "0";
								}
							}
							p += "}";
							return string.Format(p, result1);
						// When the format element of XData has multiply set to true the fraction
						// is scaled by 100 first: 0.256 with precision 1 becomes 25.6 under
						// "{0:0.0}%" and shows as "25.6%".
						case CalcFieldFormat.Percentage :
							if (xdoc != null)
							{
								if (xdoc.DocumentElement != null)
								{
									if (xdoc.DocumentElement.SelectSingleNode("format") != null)
									{
										try
										{
											if (Convert.ToBoolean(xdoc.DocumentElement.SelectSingleNode("format").Attributes["multiply"].Value))
											{
												result1 *= new decimal(100);
											}
										}
										catch {}		
									}
								}
							}
							

							int p9 = Precision;
							string p0 = "{0:0";
							if (p9 > 0)
							{
								p0 += ".";
								for (int i = 0; i < p9; i++)
								{
									p0 += "0";
								}
							}
							p0 += "}%";
							return string.Format(p0, result1);
						// Currency uses the standard "c" format with Precision decimals, such as
						// "c2", in the current culture.
						case CalcFieldFormat.Currency :
							string f2 = "c" + Precision;
							return result1.ToString(f2);
					}
					break;
			}		

			// Reached for Int fields, for Date operators other than the day shifts, and for
			// Decimal fields whose Format is Date or Duration.
			return "(Error)";
		}

		/// <summary>
		/// Returns the raw numeric value used for scoring: hours for Date and Duration fields, the
		/// arithmetic or expression result for Decimal fields, and 0 for Int.
		/// </summary>
		public double GetDoubleValue(DataRow dr)
		{
			double result = 0.0f;

			switch (FieldDataType)
			{		
				case CalcFieldDataType.Date :
				case CalcFieldDataType.Duration :

					TimeSpan span = new TimeSpan();
				
					switch (Operator)
					{
						case CalcFieldOperator.FromToday :
							if (dr.Table.Columns.Contains(Field1))
							{
								DateTime d1 = (DateTime)dr[Field1];
							
								if (d1.Year > 1901)
								{
									span = d1.Subtract(DateTime.UtcNow);
								}
							}
							break;
						case CalcFieldOperator.FromSelectedGoal :
							if (XData != "")
							{
								try
								{
									DateTime d1 = (DateTime)dr[Field1];
								
									if (d1.Year > 1901)
									{
										XmlNode node = xdoc.DocumentElement.SelectSingleNode("selectedgoal");
										Guid guid = new Guid(node.Attributes["guid"].Value);

										MproGoal goal = new MproGoal(MproAppEx);
										goal.Load(guid);

										DateTime d2 = (DateTime)goal.Dr[Field2];

										if (d2.Year > 1901)
											span = d2.Subtract(d1);
									}
								}
								catch {}
							}
							break;
						default :
							if (dr.Table.Columns.Contains(Field1) && dr.Table.Columns.Contains(Field2))
							{
								DateTime d1 = (DateTime)dr[Field1];
								DateTime d2 = (DateTime)dr[Field2];
						
								switch (Operator)
								{
									case CalcFieldOperator.Subtract :
										span = d1.Subtract(d2);
										break;
								}
							}
							break;
					}
				
					// Durations are reported in hours; a span of one day and twelve hours gives
					// 36.
					result = span.TotalHours;				

					break;
				
				case CalcFieldDataType.Decimal :
						
					// A null xdoc or one with no DocumentElement throws inside the try and leaves
					// the result at 0; a missing expression element also gives 0.
					if (Operator == CalcFieldOperator.Expression)
					{
						try
						{
							if (xdoc.DocumentElement.SelectSingleNode("expression") == null)
								result = 0;
							else
							{
								string exp = xdoc.DocumentElement.SelectSingleNode("expression").InnerText;
								result = Evaluate(dr, exp);
							}
						}
						catch {}
					}
					else
					{
						if (dr.Table.Columns.Contains(Field1) && dr.Table.Columns.Contains(Field2))
						{
							// DBNull counts as 0, but any other value that cannot convert throws
							// out to the caller, since this branch has no try.
							decimal r1 = dr.IsNull(Field1) ? new decimal(0) : Convert.ToDecimal(dr[Field1]);
							decimal r2 = dr.IsNull(Field2) ? new decimal(0) : Convert.ToDecimal(dr[Field2]);

							switch (Operator)
							{
								case CalcFieldOperator.Add :
									result = Convert.ToDouble(r1 + r2);
									break;
								case CalcFieldOperator.Subtract :
									result = Convert.ToDouble(r1 - r2);
									break;
								case CalcFieldOperator.Divide :
									// Unlike GetValue, only a zero divisor is guarded here, so 0
									// divided by 5 returns 0 from the division itself.
									if (r2 != new decimal(0))
										result = Convert.ToDouble(r1 / r2);
									break;
								case CalcFieldOperator.Multiply :
									result = Convert.ToDouble(r1 * r2);
									break;
							}
						}
					}
					break;
			}		

			return result;
		}

		/// <summary>
		/// Picks a highlight colour for the row: Gray when a required date is unset, otherwise the
		/// first enabled threshold that matches, tested green, yellow, red, and Transparent when
		/// none match.
		/// </summary>
		public Color GetScoreColor(DataRow dr)
		{
			switch (FieldDataType)
			{		
				case CalcFieldDataType.Date :
				case CalcFieldDataType.Duration :
					
					if (dr.Table.Columns.Contains(Field1) && dr.Table.Columns.Contains(Field2))
					{
						DateTime d1 = (DateTime)dr[Field1];
						DateTime d2 = (DateTime)dr[Field2];
						
						// Gray is returned before any threshold is read, so an unset date never
						// gets green, yellow or red.
						if (d1.Year < 1901 || d2.Year < 1901)
							return Color.Gray;
					}

					break;
			}

			// The raw value is computed once and reused by all three checks; each check starts
			// from it again so a Days conversion in one check does not carry into the next.
			double result = GetDoubleValue(dr);
			double value = result;

			// If a threshold's text fails to parse, score keeps the value from the previous check,
			// or 0 for the first one.
			double score = 0f;

			// Check green
			if (EnableGreenScore)
			{
				try
				{
					score = Convert.ToDouble(GreenValue);
				}
				catch {}
	
				switch (FieldDataType)
				{		
					case CalcFieldDataType.Date :
					case CalcFieldDataType.Duration :
						if (GreenValueType == CalcFieldScoreType.Days)
						{
							// With a Days threshold the hour result is turned into days: 36 hours
							// against "green when LE 2" becomes 1.5, which passes.
							value = result / 24;
						}
					break;
				}
				
				// The first matching colour returns immediately, so overlapping ranges resolve in
				// favour of green, then yellow.
				if (TestCondition(GreenOperator, score, value))
					return Color.Green;				
			}

			// Check yellow
			if (EnableYellowScore)
			{
				try
				{
					score = Convert.ToDouble(YellowValue);
				}
				catch {}
				value = result;
	
				switch (FieldDataType)
				{		
					case CalcFieldDataType.Date :
					case CalcFieldDataType.Duration :
						if (YellowValueType == CalcFieldScoreType.Days)
						{
							value = result / 24;
						}
						break;
				}
				
				if (TestCondition(YellowOperator, score, value))
					return Color.Yellow;				
			}

			
			if (EnableRedScore)
			{
				try
				{
					score = Convert.ToDouble(RedValue);
				}
				catch {}
				value = result;
	
				switch (FieldDataType)
				{		
					case CalcFieldDataType.Date :
					case CalcFieldDataType.Duration :
						if (RedValueType == CalcFieldScoreType.Days)
						{
							value = result / 24;
						}
						break;
				}
				
				if (TestCondition(RedOperator, score, value))
					return Color.Red;				
			}

			return Color.Transparent;
		}

		/// <summary>
		/// Formats an already computed decimal with the same rules as the Decimal branch of
		/// GetValue, including the XData multiply flag for percentages.
		/// </summary>
		public string FormatValue(decimal r)
		{
			switch (Format)
			{
				case CalcFieldFormat.Number :
					int p1 = Precision;
					string p = "{0:0";
					if (p1 > 0)
					{
						p += ".";
						for (int i = 0; i < p1; i++)
						{
							p += "0";
						}
					}
					p += "}";
					return string.Format(p, r);
				case CalcFieldFormat.Percentage :
					if (xdoc != null)
					{
						if (xdoc.DocumentElement != null)
						{
							if (xdoc.DocumentElement.SelectSingleNode("format") != null)
							{
								try
								{
									if (Convert.ToBoolean(xdoc.DocumentElement.SelectSingleNode("format").Attributes["multiply"].Value))
									{	
										r *= new decimal(100);
									}
								}
								catch {}		
							}
						}
					}

					int p9 = Precision;
					string p0 = "{0:0";
					if (p9 > 0)
					{
						p0 += ".";
						for (int i = 0; i < p9; i++)
						{
							p0 += "0";
						}
					}
					p0 += "}%";
					return string.Format(p0, r);
				case CalcFieldFormat.Currency :
					string f2 = "c" + Precision;
					return r.ToString(f2);
			}

			// Date and Duration formats have no numeric pattern, so they give an empty string.
			return "";
		}

		/// <summary>
		/// Compares the measured value r against the threshold v; an operator not listed here never
		/// matches.
		/// </summary>
		private bool TestCondition(MproScoreOperator op, double v, double r)
		{
			switch (op)
			{
				case MproScoreOperator.EQ :
					return r == v;
				case MproScoreOperator.GE :
					return r >= v;
				case MproScoreOperator.GT :
					return r > v;
				case MproScoreOperator.LE :
					return r <= v;
				case MproScoreOperator.LT :
					return r < v;
			}

			return false;
		}

		/// <summary>
		/// Extracts the column names referenced by the stored expression: each run that starts with
		/// a letter and continues with letters or digits, so "cost*2+a1" gives cost and a1.
		/// Repeated names are listed again, and xdoc must hold an expression element or this
		/// throws.
		/// </summary>
		public ArrayList GetExpressionFields()
		{
			ArrayList list = new ArrayList();	
			
			string exp = xdoc.DocumentElement.SelectSingleNode("expression").InnerText;

			bool gatherLetter = false;
			bool gatherNumber = false;
			string letters = "";

			foreach (char c in exp)
			{
				if (char.IsLetter(c))
				{
					if (!gatherLetter)
					{
						letters = "";
						letters += c;
						gatherLetter = true;						
					}
					else
						letters += c;					
				}
				else if (char.IsNumber(c))
				{
					// A digit after letters extends the current name, while a digit after a
					// non-letter starts a number literal that is skipped until the next other
					// character.
					if (gatherLetter)
					{
						letters += c;						
					}
					else
					{
						if (gatherNumber)
							continue;
						else
							gatherNumber = true;					
					}					
				}
				else
				{
					if (gatherLetter)
					{
						list.Add(letters);
						gatherLetter = false;
					}
					else if (gatherNumber)
					{
						gatherNumber = false;						
					}					
				}
			}

			// A name that ends the expression has no closing character, so it is added here.
			if (gatherLetter)
			{
				list.Add(letters);
			}

			return list;
		}

		/// <summary>
		/// Rewrites the expression so each column name becomes that column's value in braces and
		/// each digit run becomes braces around its digits, drops spaces, and hands the result to
		/// Expression.Eval. With cost = 10 and percentcomplete = 50, "cost * 2 + percentcomplete"
		/// becomes "{10}*{2}+{0.5}".
		/// </summary>
		private double Evaluate(DataRow dr, string exp)
		{
			double result = 0.0f;			

			try
			{
				string exprString = "";
			
				bool gatherLetter = false;
				bool gatherNumber = false;
				string letters = "";			
			
				foreach (char c in exp)
				{
					if (char.IsLetter(c))
					{
						if (!gatherLetter)
						{
							letters = "";
							letters += c;
							gatherLetter = true;
							exprString += "{";
						}
						else
							letters += c;
					}
					else if (char.IsNumber(c))
					{
						if (gatherLetter)
						{
							letters += c;
						}
						else if (gatherNumber)
						{
							exprString += c;
						}
						else
						{
							gatherNumber = true;
							exprString += "{";
							exprString += c;
						}
					}
					else
					{
						if (gatherLetter)
						{
							// The name is complete once a non-letter, non-digit character arrives,
							// so its value is substituted and the brace closed before that
							// character is copied.
							exprString += GetColumnValue(dr, letters);
							exprString += "}";
							gatherLetter = false;
						}
						else if (gatherNumber)
						{
							exprString += "}";
							gatherNumber = false;						
						}												

                        // Spaces are dropped; every other separator or operator character is
                        // copied as written.
                        if (c != ' ')
						    exprString += c;
					}					
				}

				if (gatherLetter)
				{
					exprString += GetColumnValue(dr, letters);
					exprString += "}";
				} 
				else if (gatherNumber)
				{
					exprString += "}";
				}
				
				result = Expression.Eval(exprString);

				try
				{
					// A result that cannot become a decimal, such as an infinity or NaN from
					// division by zero, is replaced by 0.
					decimal r2 = Convert.ToDecimal(result);
				}
				catch
				{
					result = 0.0f;
				}
			}
			catch
			{
				// Any other failure while rewriting or evaluating gives -9999, so callers see that
				// value rather than an exception.
				result = -9999;
			}
		
			return result;
		}

		/// <summary>
		/// Returns the column value as decimal text; a missing column or a value that cannot
		/// convert gives "0".
		/// </summary>
		private string GetColumnValue(DataRow dr, string col)
		{
			decimal value = new decimal(0);

			try
			{
				value = Convert.ToDecimal(dr[col]);
			}
			catch {}

			// The percentcomplete column is turned into a fraction: 75 becomes 0.75.
			if (col == "percentcomplete")
			{ 
				value /= new decimal(100);
			}

			return value.ToString();
		}

		/// <summary>
		/// Every setting property follows this pattern: the getter returns a default when no row is
		/// loaded and the setter does nothing without a row, so values assigned before Load or
		/// Create are lost.
		/// </summary>
		public string Name
		{
			get
			{
				if (dr == null)
					return "";
			
				return (string)dr["name"];
			}
			set
			{
				if (dr != null)
				{
					dr["name"] = value;
					AddChanged(FieldInfo.FieldDataType.String, "name");
				}
			}
		}
			
		public string Caption
		{
			get
			{
				if (dr == null)
					return "";
			
				return (string)dr["caption"];
			}
			set
			{
				if (dr != null)
				{
					dr["caption"] = value;
					AddChanged(FieldInfo.FieldDataType.String, "caption");
				}
			}
		}

		/// <summary>
		/// Stored as the enum name; the getter parses it back, and an unknown name makes Enum.Parse
		/// throw.
		/// </summary>
		public MproDataType OwnerDataType
		{
			get
			{
				if (dr == null)
					return MproDataType.Goal;

				return (MproDataType)Enum.Parse(typeof(MproDataType), (string)dr["ownerdatatype"]);
			}
			set
			{
				if (dr != null)
				{
					dr["ownerdatatype"] = value.ToString();
					AddChanged(FieldInfo.FieldDataType.String, "ownerdatatype");
				}
			}
		}

		/// <summary>
		/// Defaults to Int without a row, which sends GetValue to "(Error)" and GetDoubleValue to
		/// 0.
		/// </summary>
		public CalcFieldDataType FieldDataType
		{
			get
			{
				if (dr == null)
					return CalcFieldDataType.Int;

				return (CalcFieldDataType)Enum.Parse(typeof(CalcFieldDataType), (string)dr["fielddatatype"]);
			}
			set
			{
				if (dr != null)
				{
					dr["fielddatatype"] = value.ToString();
					AddChanged(FieldInfo.FieldDataType.String, "fielddatatype");
				}
			}
		}

		public string Field1
		{
			get
			{
				if (dr == null)
					return "";
			
				return (string)dr["field1"];
			}
			set
			{
				if (dr != null)
				{
					dr["field1"] = value;
					AddChanged(FieldInfo.FieldDataType.String, "field1");
				}
			}
		}

		public string Field2
		{
			get
			{
				if (dr == null)
					return "";
			
				return (string)dr["field2"];
			}
			set
			{
				if (dr != null)
				{
					dr["field2"] = value;
					AddChanged(FieldInfo.FieldDataType.String, "field2");
				}
			}
		}

		/// <summary>
		/// Defaults to Subtract without a row, the only operator the Date and Duration default
		/// paths use.
		/// </summary>
		public CalcFieldOperator Operator
		{
			get
			{
				if (dr == null)
					return CalcFieldOperator.Subtract;

				return (CalcFieldOperator)Enum.Parse(typeof(CalcFieldOperator), (string)dr["operator"]);
			}
			set
			{
				if (dr != null)
				{
					dr["operator"] = value.ToString();
					AddChanged(FieldInfo.FieldDataType.String, "operator");
				}
			}
		}

		public CalcFieldFormat Format
		{
			get
			{
				if (dr == null)
					return CalcFieldFormat.Number;

				return (CalcFieldFormat)Enum.Parse(typeof(CalcFieldFormat), (string)dr["format"]);
			}
			set
			{
				if (dr != null)
				{
					dr["format"] = value.ToString();
					AddChanged(FieldInfo.FieldDataType.String, "format");
				}
			}
		}

		/// <summary>
		/// The column must hold an int, since the getter unboxes it directly; it sets the decimal
		/// places used by all three number formats.
		/// </summary>
		public int Precision
		{
			get
			{
				if (dr == null)
					return 0;
				
				return (int)dr["precision"];
			}
			set
			{
				if (dr != null)
				{
					dr["precision"] = value;
					AddChanged(FieldInfo.FieldDataType.Int, "precision");
				}
			}
		}

		public bool WorkingHours
		{
			get
			{
				if (dr == null)
					return false;
				
				return (bool)dr["workinghours"];
			}
			set
			{
				if (dr != null)
				{
					dr["workinghours"] = value;
					AddChanged(FieldInfo.FieldDataType.Bool, "workinghours");
				}
			}
		}

		/// <summary>
		/// When true and the Field2 date is set, GetValue returns that date in place of the
		/// calculated one.
		/// </summary>
		public bool Field2Override
		{
			get
			{
				if (dr == null)
					return false;
				
				return (bool)dr["field2override"];
			}
			set
			{
				if (dr != null)
				{
					dr["field2override"] = value;
					AddChanged(FieldInfo.FieldDataType.Bool, "field2override");
				}
			}
		}

		public bool EnableRedScore
		{
			get
			{
				if (dr == null)
					return false;
				
				return (bool)dr["enableredscore"];
			}
			set
			{
				if (dr != null)
				{
					dr["enableredscore"] = value;
					AddChanged(FieldInfo.FieldDataType.Bool, "enableredscore");
				}
			}
		}

		public bool EnableYellowScore
		{
			get
			{
				if (dr == null)
					return false;
				
				return (bool)dr["enableyellowscore"];
			}
			set
			{
				if (dr != null)
				{
					dr["enableyellowscore"] = value;
					AddChanged(FieldInfo.FieldDataType.Bool, "enableyellowscore");
				}
			}
		}

		public bool EnableGreenScore
		{
			get
			{
				if (dr == null)
					return false;
				
				return (bool)dr["enablegreenscore"];
			}
			set
			{
				if (dr != null)
				{
					dr["enablegreenscore"] = value;
					AddChanged(FieldInfo.FieldDataType.Bool, "enablegreenscore");
				}
			}
		}

		/// <summary>
		/// Score operators are stored as enum names and default to EQ without a row.
		/// </summary>
		public MproScoreOperator RedOperator
		{
			get
			{
				if (dr == null)
					return MproScoreOperator.EQ;

				return (MproScoreOperator)Enum.Parse(typeof(MproScoreOperator), (string)dr["redop"]);
			}
			set
			{
				if (dr != null)
				{
					dr["redop"] = value.ToString();
					AddChanged(FieldInfo.FieldDataType.String, "redop");
				}
			}
		}

		public MproScoreOperator YellowOperator
		{
			get
			{
				if (dr == null)
					return MproScoreOperator.EQ;

				return (MproScoreOperator)Enum.Parse(typeof(MproScoreOperator), (string)dr["yellowop"]);
			}
			set
			{
				if (dr != null)
				{
					dr["yellowop"] = value.ToString();
					AddChanged(FieldInfo.FieldDataType.String, "yellowop");
				}
			}
		}

		public MproScoreOperator GreenOperator
		{
			get
			{
				if (dr == null)
					return MproScoreOperator.EQ;

				return (MproScoreOperator)Enum.Parse(typeof(MproScoreOperator), (string)dr["greenop"]);
			}
			set
			{
				if (dr != null)
				{
					dr["greenop"] = value.ToString();
					AddChanged(FieldInfo.FieldDataType.String, "greenop");
				}
			}
		}

		public string RedValue
		{
			get
			{
				if (dr == null)
					return "";
			
				return (string)dr["redvalue"];
			}
			set
			{
				if (dr != null)
				{
					dr["redvalue"] = value;
					AddChanged(FieldInfo.FieldDataType.String, "redvalue");
				}
			}
		}

		public string YellowValue
		{
			get
			{
				if (dr == null)
					return "";
			
				return (string)dr["yellowvalue"];
			}
			set
			{
				if (dr != null)
				{
					dr["yellowvalue"] = value;
					AddChanged(FieldInfo.FieldDataType.String, "yellowvalue");
				}
			}
		}

		public string GreenValue
		{
			get
			{
				if (dr == null)
					return "";
			
				return (string)dr["greenvalue"];
			}
			set
			{
				if (dr != null)
				{
					dr["greenvalue"] = value;
					AddChanged(FieldInfo.FieldDataType.String, "greenvalue");
				}
			}
		}

		/// <summary>
		/// Holds the working-day count read by SubtractDays and AddDays; text that is not an
		/// integer means no shift.
		/// </summary>
		public string CalcValue
		{
			get
			{
				if (dr == null)
					return "";
			
				return (string)dr["calcvalue"];
			}
			set
			{
				if (dr != null)
				{
					dr["calcvalue"] = value;
					AddChanged(FieldInfo.FieldDataType.String, "calcvalue");
				}
			}
		}

		/// <summary>
		/// Threshold units default to Hours, meaning no division by 24 in GetScoreColor.
		/// </summary>
		public CalcFieldScoreType RedValueType
		{
			get
			{
				if (dr == null)
					return CalcFieldScoreType.Hours;

				return (CalcFieldScoreType)Enum.Parse(typeof(CalcFieldScoreType), (string)dr["redvaluetype"]);
			}
			set
			{
				if (dr != null)
				{
					dr["redvaluetype"] = value.ToString();
					AddChanged(FieldInfo.FieldDataType.String, "redvaluetype");
				}
			}
		}

		public CalcFieldScoreType YellowValueType
		{
			get
			{
				if (dr == null)
					return CalcFieldScoreType.Hours;

				return (CalcFieldScoreType)Enum.Parse(typeof(CalcFieldScoreType), (string)dr["yellowvaluetype"]);
			}
			set
			{
				if (dr != null)
				{
					dr["yellowvaluetype"] = value.ToString();
					AddChanged(FieldInfo.FieldDataType.String, "yellowvaluetype");
				}
			}
		}

		public CalcFieldScoreType GreenValueType
		{
			get
			{
				if (dr == null)
					return CalcFieldScoreType.Hours;

				return (CalcFieldScoreType)Enum.Parse(typeof(CalcFieldScoreType), (string)dr["greenvaluetype"]);
			}
			set
			{
				if (dr != null)
				{
					dr["greenvaluetype"] = value.ToString();
					AddChanged(FieldInfo.FieldDataType.String, "greenvaluetype");
				}
			}
		}


	}
}
