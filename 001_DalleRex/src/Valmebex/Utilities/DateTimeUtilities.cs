using System;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Basic DateTime Utility functions.
	/// </summary>
	public class DateTimeUtilities
	{
		#region Constants
		private static DateTime C_BASE_DATE = new DateTime(1970,1,1,0,0,0);
		#endregion

		#region Functions

		/// <summary>
		/// Rounds a Datetime value down to the nearest interval.
		/// </summary>
		/// <param name="dtValue">DateTime to Round down.</param>
		/// <param name="tsInterval">Rounding Interval.</param>
		/// <returns></returns>
		public static DateTime RoundDateTimeDown(DateTime dtValue, TimeSpan tsInterval)
		{
			// remove anything smaller than seconds
			DateTime dtRoundedValue = dtValue.AddTicks(-(dtValue.Ticks % TimeSpan.TicksPerSecond));

			// If we are rounding to a year or more, set the whole years portion.
			if (tsInterval.Days >= 365)
			{
				dtRoundedValue -= new TimeSpan(dtRoundedValue.DayOfYear - 1,0,0,0,0);
				dtRoundedValue -= dtRoundedValue.TimeOfDay;
			}
				// If rounding up to a month or more, set the months portion.
			else if (tsInterval.Days >= 28)
			{
				dtRoundedValue -= new TimeSpan(dtRoundedValue.Day - 1,0,0,0,0);
				dtRoundedValue -= dtRoundedValue.TimeOfDay;
			}
				// If rounding up to a week or more, get back to day of week 1.
			else if (tsInterval.Days >= 7)
			{
				while (dtRoundedValue.DayOfWeek != DayOfWeek.Monday)
				{
					dtRoundedValue -= new TimeSpan(1,0,0,0,0);
				}
				dtRoundedValue -= dtRoundedValue.TimeOfDay;
			}
				// If we 're rounding up to a day or more, get back to midnight.
			else if (tsInterval.Days > 0)
			{
				dtRoundedValue = new DateTime(dtValue.Year, dtValue.Month, dtValue.Day, 0,0,0,0);
			}
				// Round down to the nearest interval.
			else
			{
				dtRoundedValue = dtRoundedValue.AddSeconds(-(((int)Math.Round(dtRoundedValue.TimeOfDay.TotalSeconds)) % (int)tsInterval.TotalSeconds));
			}

			return dtRoundedValue;
		}

		/// <summary>
		/// Returns a DateTime value given a time_t number.
		/// </summary>
		/// <param name="time_t"></param>
		/// <returns></returns>
		public static DateTime GetDateTimeFromTimeT(uint time_t)
		{
			return C_BASE_DATE.AddSeconds(time_t);
		}

		public static DateTime GetDateTimeFromTimeT(uint time_t, int iDLLFunctionResult)
		{
            DateTime dtResult;

            if (iDLLFunctionResult == 0)
            {
                dtResult = GetDateTimeFromTimeT(time_t);
            }
            else
            {
                dtResult = new DateTime(0);
            }

            return dtResult;
		}

		/// <summary>
		/// Returns a TimeT given a DateTime.
		/// </summary>
		/// <param name="dtValue"></param>
		/// <returns></returns>
		public static uint GetTimeTFromDateTime(DateTime dtValue)
		{
			return (uint)(dtValue - C_BASE_DATE).TotalSeconds;
		}

		#endregion
	}
}
