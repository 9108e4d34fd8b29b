/*
 * Builds fixed number and date formats, set in code rather than taken from the machine culture,
 * and offers static helpers that read the current culture's separators. Its string helpers rewrite
 * a decimal separator into the current culture's one before parsing. The instance properties
 * return the same mutable format objects each time, so any change by a caller affects every later
 * use of them.
 */
using System;
using System.Globalization;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Fixed number and date formats plus helpers for culture dependent separators.
	/// </summary>
	public class LanguageConversion
	{
		/// <summary>
		/// Filled by SetupNumberFormat in the constructor; callers pass it to ToString or Parse for
		/// output that does not depend on the culture.
		/// </summary>
		private NumberFormatInfo m_nfiDefault = new NumberFormatInfo();
		private DateTimeFormatInfo m_dtfiDefault = new DateTimeFormatInfo();

		public LanguageConversion()
		{
			SetupNumberFormat();
			SetupDateTimeFormat();
		}

		public NumberFormatInfo NumberFormat
		{
			get
			{
				return m_nfiDefault;
			}
		}

		public DateTimeFormatInfo DateTimeFormat
		{
			get
			{
				return m_dtfiDefault;
			}
		}

		/// <summary>
		/// These static separators read CurrentInfo on each call, so they follow any change to the
		/// thread's culture.
		/// </summary>
		public static string NumberDecimalSeparator
		{
			get
			{
				return NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
			}
		}

		public static string TimeSeparator
		{
			get
			{
				return DateTimeFormatInfo.CurrentInfo.TimeSeparator;
			}
		}

		public static string DateSeparator
		{
			get
			{
				return DateTimeFormatInfo.CurrentInfo.DateSeparator;
			}
		}

		private void SetupNumberFormat()
		{
			m_nfiDefault.CurrencyDecimalDigits = 2;
			m_nfiDefault.CurrencyDecimalSeparator = m_nfiDefault.PercentDecimalSeparator = m_nfiDefault.PercentDecimalSeparator = ".";
			m_nfiDefault.CurrencyGroupSeparator = m_nfiDefault.NumberGroupSeparator = m_nfiDefault.PercentGroupSeparator = ",";
			m_nfiDefault.CurrencyGroupSizes = m_nfiDefault.NumberGroupSizes = m_nfiDefault.PercentGroupSizes = new int[] { 3 };
			m_nfiDefault.CurrencyNegativePattern = m_nfiDefault.NumberNegativePattern = 1;
			m_nfiDefault.CurrencyPositivePattern = m_nfiDefault.PercentNegativePattern = m_nfiDefault.PercentPositivePattern = 0;
			m_nfiDefault.NumberDecimalDigits = m_nfiDefault.PercentDecimalDigits = 2;
			// Fixes the currency symbol to the pound sign whatever the machine culture is.
			m_nfiDefault.CurrencySymbol = "£";
			m_nfiDefault.NaNSymbol = "NaN";
			m_nfiDefault.PositiveInfinitySymbol = "Infinity";
			m_nfiDefault.NegativeInfinitySymbol = "-Infinity";
			m_nfiDefault.PositiveSign = "+";
			m_nfiDefault.NegativeSign = "-";
			m_nfiDefault.PercentSymbol = "%";
			m_nfiDefault.PerMilleSymbol = "‰";
		}

		private void SetupDateTimeFormat()
		{
			m_dtfiDefault.AbbreviatedDayNames = new string[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
			// DateTimeFormatInfo needs 13 month names to cover 13-month calendars, so the final
			// empty entry is required.
			m_dtfiDefault.AbbreviatedMonthNames = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec", "" };
			m_dtfiDefault.AMDesignator = "AM";
			m_dtfiDefault.CalendarWeekRule = CalendarWeekRule.FirstDay;
			m_dtfiDefault.DateSeparator = "/";
			m_dtfiDefault.DayNames = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
			m_dtfiDefault.FirstDayOfWeek = DayOfWeek.Monday;
			m_dtfiDefault.FullDateTimePattern = "dd MMMM yyyy HH:mm:ss";
			m_dtfiDefault.LongDatePattern = "dd MMMM yyyy";
			m_dtfiDefault.LongTimePattern = "HH:mm:ss";
			m_dtfiDefault.MonthDayPattern = "dd MMMM";
			m_dtfiDefault.MonthNames = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December", "" };
			m_dtfiDefault.PMDesignator = "PM";
			m_dtfiDefault.ShortDatePattern = "dd/MM/yyyy";
			m_dtfiDefault.ShortTimePattern = "HH:mm";
			m_dtfiDefault.TimeSeparator = ":";
			m_dtfiDefault.YearMonthPattern = "MMMM yyyy";
		}

		/// <summary>
		/// Replaces the decimal separator in a value with the current culture's one.
		/// </summary>
		/// <param name="a_strValue"></param>
		/// <returns></returns>
		public static string NumberSeparator(string a_strValue)
		{
			// A comma counts only after position 0. With "," as the current separator, "1.5"
			// becomes "1,5" and "1,5" stays as it is; "1.234,5" has only its comma replaced. A
			// null value throws here.
			if (a_strValue.IndexOf(",", 0, a_strValue.Length) > 0)
			{
				return a_strValue.Replace(",", NumberDecimalSeparator);
			}
			return a_strValue.Replace(".", NumberDecimalSeparator);
		}

		public static double NumberSeparatorDouble(string a_strValue)
		{
			try
			{
				// Any parse failure, including an empty string or a null value, is swallowed and
				// gives 0, which callers cannot tell apart from a real zero.
				return double.Parse(NumberSeparator(a_strValue));
			}
			catch
			{
			}
			return 0d;
		}

		public static float NumberSeparatorFloat(string a_strValue)
		{
			try
			{
				return float.Parse(NumberSeparator(a_strValue));
			}
			catch
			{
			}
			return 0f;
		}
	}
}
