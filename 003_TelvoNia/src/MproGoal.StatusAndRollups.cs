/*
 * Computes a goal's score colour and score, and manages its rolled-up fields, all stored in the
 * data row dr and recorded through AddChanged. Colouring parses the goal's XML score settings,
 * tests the score against red, yellow and green bands, and maps the winning band to a drawing
 * colour. RecalcScore reads the same score element to decide how Score is computed. Each rolled-up
 * value pairs with a Manual flag: a direct write through the value setter sets the flag, and
 * clearing the flag on a goal with sub-goals pulls the rolled-up value from the database. The
 * shared inRollup field marks writes made during such a pull so that they do not set the flag
 * again.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Xml;
using System.Drawing;

namespace TelvoNia
{
	/// <summary>
	/// Summary description for MproGoal.
	/// </summary>
	public partial class MproGoal : MproItem 
	{
		#region XML methods

		/// <summary>
		/// Tests score against the red, yellow and green child elements of xscore in that order,
		/// each holding an operator name and an expression threshold. A later band that matches
		/// overwrites an earlier one, so green beats yellow and yellow beats red. Example: with red
		/// LT 50, yellow LT 80 and green GE 80, a score of 40 matches red and then yellow and ends
		/// Yellow, while 85 ends Green. A score that no band matches stays White.
		/// </summary>
		private static MproTrendColor GetScoreColor(decimal score, XmlNode xscore)
		{
			MproTrendColor color = MproTrendColor.White;

			// red
			XmlNode xRed = xscore.SelectSingleNode("red");
			// The threshold stays 0 when the expression attribute is missing or is not a decimal,
			// because the empty catch swallows the conversion error.
			decimal expRed = 0;
			try 
			{
				expRed = Convert.ToDecimal(xRed.Attributes["expression"].Value);
			} 
			catch 
			{
			}
			// The operator attribute must hold the exact name of a MproScoreOperator member. A
			// member with no case here leaves the colour as it was.
			switch ((MproScoreOperator)Enum.Parse(typeof(MproScoreOperator), xRed.Attributes["operator"].Value))
			{
				case MproScoreOperator.EQ:
					if (score == expRed) 
					{
						color = MproTrendColor.Red;
					}
					break;
				case MproScoreOperator.GE:
					if (score >= expRed) 
					{
						color = MproTrendColor.Red;
					}
					break;
				case MproScoreOperator.GT:
					if (score > expRed) 
					{
						color = MproTrendColor.Red;
					}
					break;
				case MproScoreOperator.LE:
					if (score <= expRed) 
					{
						color = MproTrendColor.Red;
					}
					break;
				case MproScoreOperator.LT:
					if (score < expRed) 
					{
						color = MproTrendColor.Red;
					}
					break;
			}

			// yellow
			XmlNode xYellow = xscore.SelectSingleNode("yellow");
			// Parsed the same way as the red threshold, with 0 as the fallback.
			decimal expYellow = 0;
			try 
			{
				expYellow = Convert.ToDecimal(xYellow.Attributes["expression"].Value);
			} 
			catch 
			{
			}
			// Runs after the red test, so a yellow match replaces a red one.
			switch ((MproScoreOperator)Enum.Parse(typeof(MproScoreOperator), xYellow.Attributes["operator"].Value))
			{
				case MproScoreOperator.EQ:
					if (score == expYellow) 
					{
						color = MproTrendColor.Yellow;
					}
					break;
				case MproScoreOperator.GE:
					if (score >= expYellow) 
					{
						color = MproTrendColor.Yellow;
					}
					break;
				case MproScoreOperator.GT:
					if (score > expYellow) 
					{
						color = MproTrendColor.Yellow;
					}
					break;
				case MproScoreOperator.LE:
					if (score <= expYellow) 
					{
						color = MproTrendColor.Yellow;
					}
					break;
				case MproScoreOperator.LT:
					if (score < expYellow) 
					{
						color = MproTrendColor.Yellow;
					}
					break;
			}

			// green
			XmlNode xGreen = xscore.SelectSingleNode("green");
			decimal expGreen = 0;
			try 
			{
				expGreen = Convert.ToDecimal(xGreen.Attributes["expression"].Value);
			} 
			catch 
			{
			}
			// Runs last, so a green match wins over both earlier bands.
			switch ((MproScoreOperator)Enum.Parse(typeof(MproScoreOperator), xGreen.Attributes["operator"].Value))
			{
				case MproScoreOperator.EQ:
					if (score == expGreen) 
					{
						color = MproTrendColor.Green;
					}
					break;
				case MproScoreOperator.GE:
					if (score >= expGreen) 
					{
						color = MproTrendColor.Green;
					}
					break;
				case MproScoreOperator.GT:
					if (score > expGreen) 
					{
						color = MproTrendColor.Green;
					}
					break;
				case MproScoreOperator.LE:
					if (score <= expGreen) 
					{
						color = MproTrendColor.Green;
					}
					break;
				case MproScoreOperator.LT:
					if (score < expGreen) 
					{
						color = MproTrendColor.Green;
					}
					break;
			}

			return color;
		}

		/// <summary>
		/// Public entry point that takes the goal's raw XML. It returns White when xdata is null,
		/// is not well-formed XML, or has no score element under the root. Otherwise it maps the
		/// band chosen by the private overload to a drawing colour.
		/// </summary>
		public static Color GetScoreColor(decimal score, string xdata)
		{

			Color color = Color.White;

			if (xdata == null) 
			{
				return color;
			}

			XmlDocument xdoc = new XmlDocument();
			try
			{
				xdoc.LoadXml(xdata);
			}
			catch
			{
				return color;
			}

			// Only a score element that is a direct child of the document element is examined.
			XmlNode xscore = xdoc.DocumentElement.SelectSingleNode("score");
			if (xscore == null) 
			{
				return color;
			}

			// Green maps to LightGreen, not Green. White, or any value without a case, keeps the
			// initial Color.White.
			switch (GetScoreColor(score, xscore)) 
			{
				case MproTrendColor.Green:
					color = Color.LightGreen;
					break;
				case MproTrendColor.Red:
					color = Color.Red;
					break;
				case MproTrendColor.Yellow:
					color = Color.Yellow;
					break;
			}

			return color;

		}

		#endregion

		#region Score Methods

		/// <summary>
		/// Recomputes Score from the score element in XData, choosing the method from its
		/// scorebasis attribute. An empty XData, XML that fails to load, or a missing score element
		/// leaves Score unchanged.
		/// </summary>
		public void RecalcScore(bool force)
		{

			if (this.XData == "")
			{
				return;
			}

			XmlDocument xdoc = new XmlDocument();
			try
			{
				xdoc.LoadXml(this.XData);
			}
			catch
			{
				return;
			}

			XmlNode xscore = xdoc.DocumentElement.SelectSingleNode("score");
			if (xscore == null) return;

			// Results is the basis used when the scorebasis attribute is absent.
			MproScoreBasis basis = MproScoreBasis.Results;
			if (xscore.Attributes["scorebasis"] != null)
			{
				basis = (MproScoreBasis)Enum.Parse(typeof(MproScoreBasis), xscore.Attributes["scorebasis"].Value);
			}

			switch (basis)
			{
				case MproScoreBasis.Results:
					// The Results basis expects a baseline attribute on the score element.
					decimal baseline = Convert.ToDecimal(xscore.Attributes["baseline"].Value);
					// Score is the progress from baseline to Target, as a percentage. Example:
					// baseline 20, Target 120 and Results 70 give (70 - 20) / 100 * 100 = 50.
					// Results 130 gives 110, so the result is not clamped. When Target equals
					// baseline, the range becomes 1 to avoid dividing by zero: baseline 20, Target
					// 20 and Results 21 give 100.
					decimal range = (this.Target == baseline ? 1 : this.Target - baseline);
					this.Score = (this.Results - baseline) / range * 100.0M;
					break;
				case MproScoreBasis.SubGoalAverage:
				case MproScoreBasis.SubGoalWeightedAverage:
					// Sub-goal averages are read back from the database's score roll-up only when
					// force is true. Otherwise the stored Score is kept.
					if (force)
					{
						this.Score = (decimal)this.MproAppEx.Database.GetRollupValue(this.Id, new FieldInfo(FieldInfo.FieldDataType.Decimal, "score", FieldInfo.FieldRollType.Score));
					}
					break;
				case MproScoreBasis.StrategicWeightedAverage:
					// The strategic weighted average is computed by the database on every call,
					// regardless of force.
					this.Score = this.MproAppEx.Database.RecalcScore(Id);
					break;
			}

		}

		#endregion

		#region Roll-up methods

		/// <summary>
		/// Builds a new list of descriptors for the roll-up columns. Each descriptor gives a
		/// column's data type, its name, and the roll type that decides how it is aggregated. A
		/// fresh ArrayList is returned on each call, so a caller that changes it does not affect
		/// later calls.
		/// </summary>
		public static ArrayList GetRollupFields()
		{

			ArrayList fields = new ArrayList();

			fields.Add(new FieldInfo(FieldInfo.FieldDataType.GUID, "status", FieldInfo.FieldRollType.Index));
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.GUID, "risk", FieldInfo.FieldRollType.Index));

			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "rollupnum1", FieldInfo.FieldRollType.Number));
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "rollupnum2", FieldInfo.FieldRollType.Number));
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "rollupnum3", FieldInfo.FieldRollType.Number));
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "budget", FieldInfo.FieldRollType.Number));
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "actual", FieldInfo.FieldRollType.Number));
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "forecast", FieldInfo.FieldRollType.Number));
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "hoursrequired", FieldInfo.FieldRollType.Number));
			// hoursactual alone uses the Cumulative roll type. The other hour and money columns
			// use Number.
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "hoursactual", FieldInfo.FieldRollType.Cumulative));
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "hoursallocated", FieldInfo.FieldRollType.Number));
			// percentcomplete is Weighted, which ties it to Weight: the Weight setter also records
			// this column as changed.
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "percentcomplete", FieldInfo.FieldRollType.Weighted));

			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Date, "start", FieldInfo.FieldRollType.StartDate));
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.Date, "due", FieldInfo.FieldRollType.DueDate));

			// This is the only string column and the only one with the RollDown type.
			fields.Add(new FieldInfo(FieldInfo.FieldDataType.String, "rolldowntext1", FieldInfo.FieldRollType.RollDown));

            // score uses the same descriptor that RecalcScore passes to GetRollupValue for
            // sub-goal averages.
            fields.Add(new FieldInfo(FieldInfo.FieldDataType.Decimal, "score", FieldInfo.FieldRollType.Score));

			return fields;

		}

		#endregion

		#region General Goal

		#region Demote / Promote

		/// <summary>
		/// make the goal a subgoal of given parent
		/// </summary>
		/// <param name="p">new parent</param>
		public void Demote(Guid p)
		{
			// Does nothing for an empty parent id. Errors from SetParent are shown through
			// MproAppEx.ShowError and not rethrown, so callers cannot tell success from failure.
			try 
			{
				if (p == Guid.Empty) return;
				// Passes -1 as the index rather than a position under the new parent.
				SetParent(p, -1);
			} 
			catch (Exception ex) 
			{
				MproAppEx.ShowError(ex);
			}
		}

		/// <summary>
		/// make the goal a subgoal of its parent's parent
		/// </summary>
		public void Promote()
		{
			// A goal with no parent stays where it is. Otherwise the goal becomes a sibling of its
			// current parent, placed at the parent's index plus one: for a parent at index 3, the
			// goal moves to index 4 under the grandparent. Exceptions, including a failed load, go
			// to ShowError.
			try 
			{
				if (Parent == Guid.Empty) return;
				// A separate MproGoal instance is loaded to read the parent's own Parent and Index
				// without touching this goal's row.
				MproGoal parent = new MproGoal(MproAppEx);
				parent.Load(Parent);
				SetParent(parent.Parent, parent.Index + 1);
			} 
			catch (Exception ex) 
			{
				MproAppEx.ShowError(ex);
			}
		}
		#endregion

		#region Props

		/// <summary>
		/// Guid.Empty stands both for no row loaded and for no parent (a DBNull column).
		/// </summary>
		public Guid Parent
		{
			get 
			{
				if (dr == null) return Guid.Empty;
				if (dr["parent"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["parent"];
			}
			set
			{
				if (dr == null) return;
				// Writing the value already stored returns early, so a no-op assignment records no
				// change.
				if ((dr["parent"] != System.DBNull.Value) && (((Guid)dr["parent"]) == value)) return;
				dr["parent"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "parent");
			}
		}

		/// <summary>
		/// Returns -1 when there is no row or the idx column is DBNull.
		/// </summary>
		public int Index
		{
			get 
			{
				if (dr == null) 
				{
					return -1;
				}
				else 
				{
					if (dr["idx"] == System.DBNull.Value) 
					{
						return -1;
					}
					else 
					{
						return (int)dr["idx"];
					}
				}
			}
			set
			{
				if (dr == null) return;
				// When a position already exists and auditing is on, the move goes straight to the
				// database through SetGoalPosition with the old and new index. The row is then
				// updated without adding idx to the changed fields.
				if ((dr["idx"] != System.DBNull.Value) && (MproAppEx.EnableAudit)) 
				{
					MproAppEx.Database.SetGoalPosition(Id, Parent, (int)dr["idx"], value);
					dr["idx"] = value;
				} 
				else 
				{
					// A first position, or any move with auditing off, is recorded as an ordinary
					// changed field.
					dr["idx"] = value;
					AddChanged(FieldInfo.FieldDataType.Int, "idx");
				}
			}
		}

		#endregion

		#endregion

		#region Goal

		#region Fields

		/// <summary>
		/// With no row loaded, the getter returns the database's default choice for this list. A
		/// loaded row with a DBNull column returns Guid.Empty instead. The other choice getters
		/// below follow the same pattern with their own list argument.
		/// </summary>
		public Guid Type
		{
			get 
			{
				if (dr == null) return MproAppEx.Database.GetDefaultChoice(43);
				if (dr["type"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["type"];
			}
			set
			{
				if (dr == null) return;
				dr["type"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "type");
			}
		}

		public Guid Status
		{
			get 
			{
				if (dr == null) return MproAppEx.Database.GetDefaultChoice(30);
				if (dr["status"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["status"];
			}
			set
			{
				if (dr == null) return;
				dr["status"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "status", FieldInfo.FieldRollType.Index);
				// A direct write, made outside a roll-up pull while roll-up is enabled, marks the
				// status as manual. Writes made by StatusManual while inRollup is true skip this
				// step, which keeps the two setters from undoing each other.
				if ((inRollup == false) && (MproAppEx.EnableRollup))
				{
					if (StatusManual == false)
					{
						StatusManual = true;
					}
				}
			}
		}

		/// <summary>
		/// SubStatus has no default choice and no manual flag, yet it is still recorded with the
		/// Index roll type.
		/// </summary>
		public Guid SubStatus
		{
			get 
			{
				if (dr == null) return Guid.Empty;
				if (dr["substatus"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["substatus"];
			}
			set
			{
				if (dr == null) return;
				dr["substatus"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "substatus", FieldInfo.FieldRollType.Index);
			}
		}

		public Guid Risk
		{
			get 
			{
				if (dr == null) return MproAppEx.Database.GetDefaultChoice(40);
				if (dr["risk"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["risk"];
			}
			set
			{
				if (dr == null) return;
				dr["risk"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "risk", FieldInfo.FieldRollType.Index);
				// Works the same way as Status: a direct write sets RiskManual.
				if ((inRollup == false) && (MproAppEx.EnableRollup))
				{
					if (RiskManual == false)
					{
						RiskManual = true;
					}
				}
			}
		}

		public Guid SubRisk
		{
			get 
			{
				if (dr == null) return Guid.Empty;
				if (dr["subrisk"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["subrisk"];
			}
			set
			{
				if (dr == null) return;
				dr["subrisk"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "subrisk", FieldInfo.FieldRollType.Index);
			}
		}

		#region Flags

		/// <summary>
		/// Returns false when no row is loaded or the column is DBNull.
		/// </summary>
		public bool RiskManual
		{
			get 
			{
				if (dr == null) return false;
				if (dr["riskmanual"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["riskmanual"]));
			}
			set
			{
				if (dr == null) return;
				// Clearing the flag on a goal with sub-goals while roll-up is enabled replaces
				// Risk with the value rolled up from the database. inRollup is raised around that
				// write so the Risk setter does not set the flag straight back to true. The flag
				// itself is stored only after the pull.
				if (!value && Subs > 0 && MproAppEx.EnableRollup)
				{
					this.inRollup = true;
					this.Risk = (Guid)this.MproAppEx.Database.GetRollupValue(this.Id, 
						new FieldInfo(FieldInfo.FieldDataType.GUID, "risk", FieldInfo.FieldRollType.Index));
					this.inRollup = false;
				}
				dr["riskmanual"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "riskmanual");
			}
		}

		public bool RiskIgnore
		{
			get 
			{
				if (dr == null) return false;
				if (dr["riskignore"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["riskignore"]));
			}
			set
			{
				if (dr == null) return;
				dr["riskignore"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "riskignore");
				// Also records risk as a changed Index roll-up field, although its value did not
				// change, so toggling the ignore flag travels with the risk roll-up.
				AddChanged(FieldInfo.FieldDataType.GUID, "risk", FieldInfo.FieldRollType.Index);
			}
		}

		public bool StatusManual
		{
			get 
			{
				if (dr == null) return false;
				if (dr["statusmanual"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["statusmanual"]));
			}
			set
			{
				if (dr == null) return;
				// Mirrors RiskManual: dropping the manual flag pulls Status from the children's
				// roll-up.
				if (!value && Subs > 0 && MproAppEx.EnableRollup)
				{
					inRollup = true;
					Status = (Guid)this.MproAppEx.Database.GetRollupValue(this.Id, 
						new FieldInfo(FieldInfo.FieldDataType.GUID, "status", FieldInfo.FieldRollType.Index));
					inRollup = false;
				}
				dr["statusmanual"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "statusmanual");
			}
		}

		public bool StatusIgnore
		{
			get 
			{
				if (dr == null) return false;
				if (dr["statusignore"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["statusignore"]));
			}
			set
			{
				if (dr == null) return;
				dr["statusignore"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "statusignore");
				// As with RiskIgnore, status is recorded as changed with the Index roll type.
				AddChanged(FieldInfo.FieldDataType.GUID, "status", FieldInfo.FieldRollType.Index);
			}
		}

		public bool StartManual
		{
			get 
			{
				if (dr == null) return false;
				if (dr["startmanual"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["startmanual"]));
			}
			set
			{
				if (dr == null) return;
				// Start is pulled with the StartDate roll type. The flag change is recorded with
				// the RollupFlag roll type, unlike the status and risk flags.
				if (!value && Subs > 0 && MproAppEx.EnableRollup)
				{
					inRollup = true;
					this.Start = (DateTime)this.MproAppEx.Database.GetRollupValue(this.Id, 
						new FieldInfo(FieldInfo.FieldDataType.Date, "start", FieldInfo.FieldRollType.StartDate));
					inRollup = false;
				}
				dr["startmanual"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "startmanual", FieldInfo.FieldRollType.RollupFlag);
			}
		}

		public bool DueManual
		{
			get 
			{
				if (dr == null) return false;
				if (dr["duemanual"] == System.DBNull.Value) return false;
				return (Convert.ToBoolean(dr["duemanual"]));
			}
			set
			{
				if (dr == null) return;
				if (!value && Subs > 0 && MproAppEx.EnableRollup)
				{
					inRollup = true;
					// Due is pulled the same way, with the DueDate roll type.
					this.Due = (DateTime)this.MproAppEx.Database.GetRollupValue(this.Id, 
						new FieldInfo(FieldInfo.FieldDataType.Date, "due", FieldInfo.FieldRollType.DueDate));
					inRollup = false;
				}
				dr["duemanual"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "duemanual", FieldInfo.FieldRollType.RollupFlag);
			}
		}

		#endregion

		#region Choice fields

		/// <summary>
		/// The choice fields in this region return a default from GetDefaultChoice when no row is
		/// loaded and Guid.Empty for DBNull. A write records a plain changed field with no roll
		/// type and no manual flag.
		/// </summary>
		public Guid CommonList1
		{
			get 
			{
				if (dr == null) return MproAppEx.Database.GetDefaultChoice(4500);
				if (dr["commonlist1"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["commonlist1"];
			}
			set
			{
				if (dr == null) return;
				dr["commonlist1"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "commonlist1");
			}
		}

		public Guid CommonList2
		{
			get 
			{
				if (dr == null) return MproAppEx.Database.GetDefaultChoice(4501);
				if (dr["commonlist2"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["commonlist2"];
			}
			set
			{
				if (dr == null) return;
				dr["commonlist2"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "commonlist2");
			}
		}

		public Guid Rating
		{
			get 
			{
				if (dr == null) return MproAppEx.Database.GetDefaultChoice(34);
				if (dr["rating"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["rating"];
			}
			set
			{
				if (dr == null) return;
				dr["rating"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "rating");
			}
		}

		public Guid ScheduleStatus
		{
			get 
			{
				if (dr == null) return MproAppEx.Database.GetDefaultChoice(36);
				if (dr["schedulestatus"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["schedulestatus"];
			}
			set
			{
				if (dr == null) return;
				dr["schedulestatus"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "schedulestatus");
			}
		}

		/// <summary>
		/// Load Factor
		/// </summary>
		public Guid LoadFactor
		{
			get 
			{
				if (dr == null) return MproAppEx.Database.GetDefaultChoice(33);
				if (dr["loadfactor"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["loadfactor"];
			}
			set
			{
				if (dr == null) return;
				dr["loadfactor"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "loadfactor");
			}
		}

		public Guid Category
		{
			get 
			{
				if (dr == null) return MproAppEx.Database.GetDefaultChoice(59);
				if (dr["category"] == System.DBNull.Value) return Guid.Empty;
				return (Guid) dr["category"];
			}
			set
			{
				if (dr == null) return;
				dr["category"] = value;
				AddChanged(FieldInfo.FieldDataType.GUID, "category");
			}
		}

		#endregion

		#region User-entered numeric fields (private)

		/// <summary>
		/// These numeric getters return 0 both when no row is loaded and for DBNull, so an unset
		/// value and a stored zero read the same.
		/// </summary>
		public decimal UserNum1
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["usernum1"] == System.DBNull.Value) return 0;
				return (decimal) dr["usernum1"];
			}
			set
			{
				if (dr == null) return;
				dr["usernum1"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "usernum1");
			}
		}

		public decimal Weight
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["weight"] == System.DBNull.Value) return 0;
				return (decimal) dr["weight"];
			}
			set
			{
				if (dr == null) return;
				dr["weight"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "weight");
				// percentcomplete is recorded as changed with the Weighted roll type even though
				// its own value is untouched.
				AddChanged(FieldInfo.FieldDataType.Decimal, "percentcomplete", FieldInfo.FieldRollType.Weighted);
			}
		}

		public decimal UserNum2
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["usernum2"] == System.DBNull.Value) return 0;
				return (decimal) dr["usernum2"];
			}
			set
			{
				if (dr == null) return;
				dr["usernum2"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "usernum2");
			}
		}

		public decimal UserNum3
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["usernum3"] == System.DBNull.Value) return 0;
				return (decimal) dr["usernum3"];
			}
			set
			{
				if (dr == null) return;
				dr["usernum3"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "usernum3");
			}
		}

		public decimal UserNum4
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["usernum4"] == System.DBNull.Value) return 0;
				return (decimal) dr["usernum4"];
			}
			set
			{
				if (dr == null) return;
				dr["usernum4"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "usernum4");
			}
		}

		public decimal UserNum5
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["usernum5"] == System.DBNull.Value) return 0;
				return (decimal) dr["usernum5"];
			}
			set
			{
				if (dr == null) return;
				dr["usernum5"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "usernum5");
			}
		}

		public decimal CommonNum1
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["commonnum1"] == System.DBNull.Value) return 0;
				return (decimal) dr["commonnum1"];
			}
			set
			{
				if (dr == null) return;
				dr["commonnum1"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "commonnum1");
			}
		}

		#endregion

		#region Roll-up fields

		/// <summary>
		/// forecast, or spent to date
		/// </summary>
		public decimal RollupNum1
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["rollupnum1"] == System.DBNull.Value) return 0;
				return (decimal) dr["rollupnum1"];
			}
			set
			{
				if (dr == null) return;
				dr["rollupnum1"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "rollupnum1", FieldInfo.FieldRollType.Number);
				// Works like Status: a direct write sets RollupNum1Manual. Writes from the flag
				// setter run with inRollup true and leave the flag alone.
				if ((inRollup == false) && (MproAppEx.EnableRollup))
				{
					if (RollupNum1Manual == false)
					{
						RollupNum1Manual = true;
					}
				}
			}
		}

		/// <summary>
		/// target
		/// </summary>
		public decimal RollupNum2
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["rollupnum2"] == System.DBNull.Value) return 0;
				return (decimal) dr["rollupnum2"];
			}
			set
			{
				if (dr == null) return;
				dr["rollupnum2"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "rollupnum2", FieldInfo.FieldRollType.Number);
				// Same manual flagging as RollupNum1.
				if ((inRollup == false) && (MproAppEx.EnableRollup))
				{
					if (RollupNum2Manual == false)
					{
						RollupNum2Manual = true;
					}
				}
			}
		}

		/// <summary>
		/// results
		/// </summary>
		public decimal RollupNum3
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["rollupnum3"] == System.DBNull.Value) return 0;
				return (decimal) dr["rollupnum3"];
			}
			set
			{
				if (dr == null) return;
				dr["rollupnum3"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "rollupnum3", FieldInfo.FieldRollType.Number);
				// Same manual flagging as RollupNum1.
				if ((inRollup == false) && (MproAppEx.EnableRollup))
				{
					if (RollupNum3Manual == false)
					{
						RollupNum3Manual = true;
					}
				}
			}
		}

		public bool Private
		{
			get 
			{
				if (dr == null) return false;
				if (dr["private"] == System.DBNull.Value) return false;
				return (Convert.ToBoolean(dr["private"]));
			}
			set
			{
				if (dr == null) return;
				dr["private"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "private");
			}
		}

		#region Flags

		public bool RollupNum1Manual
		{
			get 
			{
				if (dr == null) return false;
				if (dr["rollupnum1manual"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["rollupnum1manual"]));
			}
			set
			{
				if (dr == null) return;
				// Clearing the flag with sub-goals present and roll-up enabled reloads RollupNum1
				// from the database's Number roll-up. Setting the flag to true keeps the current
				// value.
				if (!value && Subs > 0 && this.MproAppEx.EnableRollup)
				{
					this.inRollup = true;
					this.RollupNum1 = (decimal)this.MproAppEx.Database.GetRollupValue(this.Id, 
						new FieldInfo(FieldInfo.FieldDataType.Decimal, "rollupnum1", FieldInfo.FieldRollType.Number));
					this.inRollup = false;
				}
				dr["rollupnum1manual"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "rollupnum1manual");
			}
		}

		public bool RollupNum2Manual
		{
			get 
			{
				if (dr == null) return false;
				if (dr["rollupnum2manual"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["rollupnum2manual"]));
			}
			set
			{
				if (dr == null) return;
				if (!value && Subs > 0 && MproAppEx.EnableRollup)
				{
					this.inRollup = true;
					// Same pull as RollupNum1Manual, for rollupnum2.
					this.RollupNum2 = (decimal)this.MproAppEx.Database.GetRollupValue(this.Id, 
						new FieldInfo(FieldInfo.FieldDataType.Decimal, "rollupnum2", FieldInfo.FieldRollType.Number));
					this.inRollup = false;
				}
				dr["rollupnum2manual"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "rollupnum2manual");
			}
		}

		public bool RollupNum3Manual
		{
			get 
			{
				if (dr == null) return false;
				if (dr["rollupnum3manual"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["rollupnum3manual"]));
			}
			set
			{
				if (dr == null) return;
				if (!value && Subs > 0 && MproAppEx.EnableRollup)
				{
					this.inRollup = true;
					// Same pull as RollupNum1Manual, for rollupnum3.
					this.RollupNum3 = (decimal)this.MproAppEx.Database.GetRollupValue(this.Id, 
						new FieldInfo(FieldInfo.FieldDataType.Decimal, "rollupnum3", FieldInfo.FieldRollType.Number));
					this.inRollup = false;
				}
				dr["rollupnum3manual"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "rollupnum3manual");
			}
		}

		public decimal PercentComplete
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["percentcomplete"] == System.DBNull.Value) return 0;
				return (decimal) dr["percentcomplete"];
			}
			set
			{
				if (dr == null) return;
				dr["percentcomplete"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "percentcomplete", FieldInfo.FieldRollType.Weighted);
				// A direct write sets PercentCompleteManual, so the weighted roll-up no longer
				// replaces this value.
				if ((inRollup == false) && (MproAppEx.EnableRollup))
				{
					if (PercentCompleteManual == false)
					{
						PercentCompleteManual = true;
					}
				}
			}
		}

		public bool PercentCompleteManual
		{
			get 
			{
				if (dr == null) return false;
				if (dr["percentcompletemanual"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["percentcompletemanual"]));
			}
			set
			{
				if (dr == null) return;
				if (!value && Subs > 0 && MproAppEx.EnableRollup)
				{
					this.inRollup = true;
					// The pulled value uses the Weighted roll type, matching the descriptor in
					// GetRollupFields.
					this.PercentComplete = (decimal)this.MproAppEx.Database.GetRollupValue(this.Id, 
						new FieldInfo(FieldInfo.FieldDataType.Decimal, "percentcomplete", FieldInfo.FieldRollType.Weighted));
					this.inRollup = false;
				}
				dr["percentcompletemanual"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "percentcompletemanual");
			}
		}

		public bool HoursAllocatedManual
		{
			get 
			{
				if (dr == null) return false;
				if (dr["hoursallocatedmanual"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["hoursallocatedmanual"]));
			}
			set
			{
				if (dr == null) return;
				// Clearing the flag pulls the Number roll-up, as the other flags do.
				if (!value && Subs > 0 && MproAppEx.EnableRollup)
				{
					this.inRollup = true;
					this.HoursAllocated = (decimal)this.MproAppEx.Database.GetRollupValue(this.Id, 
						new FieldInfo(FieldInfo.FieldDataType.Decimal, "hoursallocated", FieldInfo.FieldRollType.Number));
					this.inRollup = false;
				} 
				else
				{
					// This branch runs whenever the flag is set to true on a goal with sub-goals,
					// even with roll-up disabled, and calls UpdateAllocatedHours with inRollup
					// raised. A direct write to HoursAllocated that sets this flag also reaches
					// this branch. Setting the flag to false with roll-up disabled skips both
					// branches.
					if (value && Subs > 0)
					{
						inRollup = true;
						UpdateAllocatedHours();
						inRollup = false;
					}
				}
				dr["hoursallocatedmanual"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "hoursallocatedmanual");
			}
		}

		public decimal HoursAllocated
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["hoursallocated"] == System.DBNull.Value) return 0;
				return (decimal) dr["hoursallocated"];
			}
			set
			{
				if (dr == null) return;
				dr["hoursallocated"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "hoursallocated", FieldInfo.FieldRollType.Number);
				// A direct write sets HoursAllocatedManual, which in turn triggers
				// UpdateAllocatedHours on a goal with sub-goals.
				if ((inRollup == false) && (MproAppEx.EnableRollup))
				{
					if (HoursAllocatedManual == false)
					{
						HoursAllocatedManual = true;
					}
				}
			}
		}

		public bool BudgetManual
		{
			get 
			{
				if (dr == null) return false;
				if (dr["budgetmanual"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["budgetmanual"]));
			}
			set
			{
				if (dr == null) return;
				// Clearing the flag replaces Budget with the database's Number roll-up under
				// inRollup.
				if (!value && Subs > 0 && MproAppEx.EnableRollup)
				{
					this.inRollup = true;
					this.Budget = (decimal)this.MproAppEx.Database.GetRollupValue(this.Id, 
						new FieldInfo(FieldInfo.FieldDataType.Decimal, "budget", FieldInfo.FieldRollType.Number));
					this.inRollup = false;
				}
				dr["budgetmanual"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "budgetmanual");
			}
		}

		public decimal Budget
		{
			get 
			{
				if (dr == null) return 0;
				if (dr["budget"] == System.DBNull.Value) return 0;
				return (decimal) dr["budget"];
			}
			set
			{
				if (dr == null) return;
				dr["budget"] = value;
				AddChanged(FieldInfo.FieldDataType.Decimal, "budget", FieldInfo.FieldRollType.Number);
				// A direct write sets BudgetManual.
				if ((inRollup == false) && (MproAppEx.EnableRollup))
				{
					if (BudgetManual == false)
					{
						BudgetManual = true;
					}
				}
			}
		}

		public bool ForecastManual
		{
			get 
			{
				if (dr == null) return false;
				if (dr["forecastmanual"] == System.DBNull.Value) return false;
				return (System.Convert.ToBoolean(dr["forecastmanual"]));
			}
			set
			{
				if (dr == null) return;
				// Clearing the flag replaces Forecast with the database's Number roll-up under
				// inRollup.
				if (!value && Subs > 0 && MproAppEx.EnableRollup)
				{
					this.inRollup = true;
					this.Forecast = (decimal)this.MproAppEx.Database.GetRollupValue(this.Id, 
						new FieldInfo(FieldInfo.FieldDataType.Decimal, "forecast", FieldInfo.FieldRollType.Number));
					this.inRollup = false;
				}
				dr["forecastmanual"] = value;
				AddChanged(FieldInfo.FieldDataType.Bool, "forecastmanual");
			}
		}

		#endregion

		#endregion

		#endregion

		#endregion
	}
}
