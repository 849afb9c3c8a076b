using System;
using System.Collections;

namespace TelvoNia
{
	public partial class MproGoal : MproItem
	{
		/// <summary>
		/// A goal's working day: durations count 8 hours for each working day, as
		/// ToDurationString and FromDurationString read them.
		/// </summary>
		const long WorkingDayTicks = 8 * TicksPerHour;

		/// <summary>
		/// True while a rollup writes a value, so the setter does not pin that value as manual.
		/// </summary>
		bool inRollup = false;

		public MproGoal(MproAppEx_ a)
		{
			dataType = MproDataType.Goal;

			MproAppEx = a;
		}

		/// <summary>
		/// Working time in ticks from start to due, both as stored. Each whole day stepped from start
		/// adds 8 hours when it is a working day, and a part day left at the end adds its hours, up to
		/// 8. Unset dates (1900 or earlier) and a due before start give 0.
		/// </summary>
		public static long GetWorkingDuration(DateTime start, DateTime due, ArrayList holidays)
		{
			long ticks = 0;
			if (start.Year < 1901 || due.Year < 1901)
			{
				return 0;
			}
			DateTime d = start;
			while (d.AddDays(1) <= due)
			{
				d = d.AddDays(1);
				if (IsWorkingDay(d, holidays))
				{
					ticks += WorkingDayTicks;
				}
			}
			TimeSpan rest = due - d;
			if (rest.Ticks > 0 && IsWorkingDay(due, holidays))
			{
				ticks += Math.Min(rest.Ticks, WorkingDayTicks);
			}
			return ticks;
		}

		/// <summary>
		/// The due date that lies the given working time after the stored start: one working day per
		/// 8 hours, then the hours left over. Returned in local time, like the calculated-field date
		/// shifts, so the caller converts it back for storage.
		/// </summary>
		public static DateTime GetWorkingDue(DateTime start, TimeSpan duration, ArrayList holidays)
		{
			DateTime d = start;
			long days = duration.Ticks / WorkingDayTicks;
			while (days > 0)
			{
				d = d.AddDays(1);
				if (IsWorkingDay(d, holidays))
				{
					days--;
				}
			}
			d = d.AddTicks(duration.Ticks % WorkingDayTicks);
			return MproAppEx_.ToLocalTime(d);
		}

		/// <summary>
		/// Holidays are matched against the stored value and weekends by the local day, as in the
		/// calculated fields' working-day shifts.
		/// </summary>
		static bool IsWorkingDay(DateTime d, ArrayList holidays)
		{
			if (holidays.Contains(d))
			{
				return false;
			}
			DateTime ld = MproAppEx_.ToLocalTime(d);
			return ld.DayOfWeek != DayOfWeek.Saturday && ld.DayOfWeek != DayOfWeek.Sunday;
		}
	}
}
