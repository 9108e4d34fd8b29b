/*
 * Converts between calendar dates and a count of seconds since the start of 1976, and between that
 * count and a packed 32-bit logger time. The parsers read fixed character positions from date
 * strings and map two-digit years into 1976–2075. They then add up seconds for whole years, whole
 * months of the target year and elapsed days, using NumDays and MonthDays. The packed format keeps
 * the day count above bit 17 and the seconds of the day in the low 17 bits, and
 * GetTimeLoggerFormat and LoggerTimeToJulian undo each other for in-range values. The remaining
 * methods format durations and validate date and time strings.
 */
using System;

namespace DalleRex.CommonData
{
    public class JulianConversion
    {
        /// <summary>
        /// Day zero for every seconds count in this class; each year loop starts at 1976 to match
        /// it.
        /// </summary>
        readonly DateTime BaseDate = new DateTime(1976, 1, 1);
        /// <summary>
        /// The low 17 bits, enough room for the 86,399 seconds in one day.
        /// </summary>
        const long LOGGER_TIME_MASK = 131071;

        //------------------------------------------------------
        public System.DateTime JulianToDateTime(long a_lngJulian)
        {
            DateTime objOut;
            // Adds the count to BaseDate; 86400, for example, gives midnight of the day after the
            // base.
            objOut = BaseDate.AddSeconds((double)a_lngJulian);
            return objOut;
        }

        //------------------------------------------------------
        public int StrToJulSecsShort(string a_strDataTime)
        {
            // Same summation as StrToJulSecs but stopping at the day, so the result is midnight of
            // the date.
            int i;
            int lngJulSecs = 0;
            int intDay = Convert.ToInt32(a_strDataTime.Substring(0, 2));
            int intMonth = Convert.ToInt32(a_strDataTime.Substring(3, 2));
            int intYear = Convert.ToInt32(a_strDataTime.Substring(6, 2));

            // A year below 76 is re-read as four characters, so "1999" first reads 19 and becomes
            // 1999, while a two-digit "99" stays 99 and gets its century below.
            if (intYear < 76)
                intYear = Convert.ToInt32(a_strDataTime.Substring(6, 4));

            if (intYear < 1900)
            {
                if ((intYear) >= 76)
                    intYear += 1900;
                else
                    intYear += 2000;
            }

            // Each full year before the target adds 365 or 366 days' worth of seconds.
            for (i = 1976; i < intYear; i++)
                lngJulSecs += Convert.ToInt32(NumDays(i) * (60 * 60 * 24));

            bool blnLeapYear = (NumDays(intYear) == 366);

            // Whole months before the target month use the target year's leap flag for February.
            for (i = 1; i < intMonth; i++)
                lngJulSecs += Convert.ToInt32(MonthDays(i, blnLeapYear) * (60 * 60 * 24));

            // Only elapsed days count, so day 1 adds nothing.
            lngJulSecs += Convert.ToInt32((intDay - 1) * 86400);

            return lngJulSecs;
        }

        /// <summary>
        /// Reads the day at position 0, month at 3, year at 6, hour at 11 and minute at 14. Example
        /// for 10:30 on day 2 of month 3 of 1976 with a four-digit year: no whole years; leap-year
        /// January and February add 60 days, or 5,184,000 seconds; one elapsed day adds 86,400, the
        /// hour 36,000 and the minutes 1,800, giving 5,308,200.
        /// </summary>
        public int StrToJulSecs(string a_strDataTime)
        {
            int i;
            int lngJulSecs = 0;
            int intDay = Convert.ToInt32(a_strDataTime.Substring(0, 2));
            int intMonth = Convert.ToInt32(a_strDataTime.Substring(3, 2));
            int intYear = Convert.ToInt32(a_strDataTime.Substring(6, 2));

            int intHour = Convert.ToInt32(a_strDataTime.Substring(11, 2));
            int intMinute = Convert.ToInt32(a_strDataTime.Substring(14, 2));

            if (intYear < 76)
                intYear = Convert.ToInt32(a_strDataTime.Substring(6, 4));

            // Only years still below 1900 get a century: 76–99 become 19xx and 0–75 become 20xx.
            if (intYear < 1900)
            {
                if ((intYear) >= 76)
                    intYear += 1900;
                else
                    intYear += 2000;
            }

            for (i = 1976; i < intYear; i++)
                lngJulSecs += Convert.ToInt32(NumDays(i) * (60 * 60 * 24));

            bool blnLeapYear = (NumDays(intYear) == 366);
            for (i = 1; i < intMonth; i++)
                lngJulSecs += Convert.ToInt32(MonthDays(i, blnLeapYear) * (60 * 60 * 24));

            lngJulSecs += Convert.ToInt32((intDay - 1) * 86400);
            lngJulSecs += Convert.ToInt32(intHour * 3600);
            lngJulSecs += Convert.ToInt32(intMinute * 60);

            return lngJulSecs;
        }


        //------------------------------------------------------
        public long DateTimeToJulSecs(System.DateTime a_objDateTime)
        {
            // Builds the count from a DateTime's parts; its seconds are not added, so the result
            // lands on the whole minute.
            int i;
            long lngJulSecs = 0;
            int intDay = a_objDateTime.Day;
            int intMonth = a_objDateTime.Month;
            int intYear = a_objDateTime.Year;
            int intHour = a_objDateTime.Hour;
            int intMinute = a_objDateTime.Minute;

            if (intYear < 1900)
            {
                if ((intYear) >= 76)
                    intYear += 1900;
                else
                    intYear += 2000;
            }

            for (i = 1976; i < intYear; i++)
                lngJulSecs += Convert.ToInt64(NumDays(i) * (60 * 60 * 24));

            bool blnLeapYear = (NumDays(intYear) == 366);

            for (i = 1; i < intMonth; i++)
                lngJulSecs += Convert.ToInt64(MonthDays(i, blnLeapYear) * (60 * 60 * 24));

            lngJulSecs += Convert.ToInt64((intDay - 1) * 86400);
            lngJulSecs += Convert.ToInt64(intHour * 3600);
            lngJulSecs += Convert.ToInt64(intMinute * 60);

            return lngJulSecs;
        }

        /// <summary>
        /// Reads the day at position 0, month at 4 and a two-digit year at 7, so it expects wider
        /// separators than the other parsers; the result is midnight of that date.
        /// </summary>
        public long DateStrToJulSecs(string a_strDataTime)
        {
            int i;
            long lngJulSecs = 0;
            int intDay = Convert.ToInt32(a_strDataTime.Substring(0, 2));
            int intMonth = Convert.ToInt32(a_strDataTime.Substring(4, 2));
            int intYear = Convert.ToInt32(a_strDataTime.Substring(7, 2));

            if (intYear < 1900)
            {
                if ((intYear) >= 76)
                    intYear += 1900;
                else
                    intYear += 2000;
            }

            for (i = 1976; i < intYear; i++)
                lngJulSecs += Convert.ToInt64(NumDays(i) * (60 * 60 * 24));

            bool blnLeapYear = (NumDays(intYear) == 366);

            for (i = 1; i < intMonth; i++)
                lngJulSecs += Convert.ToInt64(MonthDays(i, blnLeapYear) * (60 * 60 * 24));

            lngJulSecs += Convert.ToInt64((intDay - 1) * 86400);

            return lngJulSecs;
        }
        //------------------------------------------------------
        public UInt32 GetCurTimeLoggerFormat(int a_intOffset)
        {
            // Packs the current local time plus a_intOffset seconds. Example: 12:00:00 on the
            // tenth day of 1976 with no offset gives 9 << 17 = 1,179,648 plus 43,200 seconds =
            // 1,222,848.
            int i;
            long lngSeconds = 0;
            UInt32 untLoggerTime;

            System.DateTime objCurDateTime = DateTime.Now;
            lngSeconds += Convert.ToInt64(objCurDateTime.Hour * 3600);
            lngSeconds += Convert.ToInt64(objCurDateTime.Minute * 60);
            lngSeconds += Convert.ToInt64(objCurDateTime.Second);
            lngSeconds += a_intOffset;

            // we need to add it to the days
            if (lngSeconds >= 86400)
            {
                // A single subtraction moves a time pushed past midnight into the next day, and
                // the date advances so that the day count below uses it.
                lngSeconds -= 86400;
                objCurDateTime = objCurDateTime.AddDays((double)1);
            }

            int days = 0;
            for (i = 1976; i < objCurDateTime.Year; i++)
                days += NumDays(i);

            bool blnLeapYear = (NumDays(objCurDateTime.Year) == 366);
            for (i = 1; i < objCurDateTime.Month; i++)
                days += MonthDays(i, blnLeapYear);

            days += Convert.ToInt32(objCurDateTime.Day - 1);

            // Days occupy the bits from 17 upward; the seconds below them fit without carrying.
            untLoggerTime = Convert.ToUInt32(days) << 17;
            untLoggerTime += Convert.ToUInt32(lngSeconds);
            return untLoggerTime;
        }
        /// <summary>
        /// Splits a seconds count into whole days and leftover seconds and packs them; 820,800
        /// gives 9 days and 43,200 seconds, which is 1,222,848.
        /// </summary>
        public UInt32 GetTimeLoggerFormat(long a_lngJulTime)
        {
            UInt32 untLoggerTime;

            int e = Convert.ToInt32(a_lngJulTime / 86400);


            untLoggerTime = Convert.ToUInt32(e) << 17;
            untLoggerTime += Convert.ToUInt32(a_lngJulTime % 86400);

            return untLoggerTime;
        }
        public int LoggerTimeToJulian(UInt32 a_untLoggerTime)
        {
            // Unpacks in reverse: 1,222,848 gives 43,200 seconds and 9 days, and 9 × 86,400 +
            // 43,200 = 820,800, the input of the GetTimeLoggerFormat example.
            int lngSeconds = Convert.ToInt32(a_untLoggerTime & LOGGER_TIME_MASK);
            int untDays = Convert.ToInt32(a_untLoggerTime >> 17);
            untDays = untDays * (60 * 60 * 24);
            untDays += lngSeconds;
            return untDays;
        }
        /// <summary>
        /// Current local time as plain seconds since 1976, including seconds, added up directly in
        /// a UInt32 and not packed.
        /// </summary>
        public UInt32 GetCurrentJulianTime()
        {
            int i;
            UInt32 untLoggerTime = 0;
            System.DateTime objCurDateTime = DateTime.Now;

            for (i = 1976; i < objCurDateTime.Year; i++)
                untLoggerTime += (UInt32)(NumDays(i) * (60 * 60 * 24));

            bool blnLeapYear = (NumDays(objCurDateTime.Year) == 366);

            for (i = 1; i < objCurDateTime.Month; i++)
                untLoggerTime += (UInt32)(MonthDays(i, blnLeapYear) * (60 * 60 * 24));

            untLoggerTime += (UInt32)((objCurDateTime.Day - 1) * 86400);

            untLoggerTime += (UInt32)(objCurDateTime.Hour * 3600);
            untLoggerTime += (UInt32)(objCurDateTime.Minute * 60);
            untLoggerTime += (UInt32)objCurDateTime.Second;

            return untLoggerTime;
        }

        //------------------------------------------------------
        public string lngJulSecsToDurationStr(long a_lngJulSecs)
        {
            // Hours are not wrapped at 24: 3,725 gives "01:02:05" and 90,000 gives "25:00:00".
            int hour = Convert.ToInt32(a_lngJulSecs / 3600);
            a_lngJulSecs = a_lngJulSecs - (hour * 3600);
            int min = Convert.ToInt32(a_lngJulSecs / 60);
            int secs = Convert.ToInt32(a_lngJulSecs - (min * 60));

            return String.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, secs);
        }

        //------------------------------------------------------
        public bool ValidateDateTime(string a_strDateTime)
        {
            // Expects the date in the first 8 characters and the time starting at position 10;
            // both parts must pass.
            if (!this.ValidateDate(a_strDateTime.Substring(0, 8)))
                return false;

            if (!this.ValidateTime(a_strDateTime.Substring(10, 5)))
                return false;

            return true;
        }

        //------------------------------------------------------
        public bool ValidateTime(string a_strDateTime)
        {
            // Reads hours at position 0 and minutes at 3; 00:00 is rejected along with values
            // outside the ranges below.
            int hour = Convert.ToInt32(a_strDateTime.Substring(0, 2));
            int min = Convert.ToInt32(a_strDateTime.Substring(3, 2));

            // Check they are not all zeros
            if ((hour == 0) && (min == 0))
                return false;

            // The hour range is 0-23
            if ((hour > 23) || (hour < 0))
                return false;

            // The mins range is 0-59
            if ((min > 59) || (min < 0))
                return false;

            return true;
        }

        //------------------------------------------------------
        public bool ValidateDate(string a_strDateTime)
        {
            // Reads a two-digit day, month and year at positions 0, 3 and 6, so the year is 0–99
            // before a century is added.
            int day = Convert.ToInt32(a_strDateTime.Substring(0, 2));
            int month = Convert.ToInt32(a_strDateTime.Substring(3, 2));
            int year = Convert.ToInt32(a_strDateTime.Substring(6, 2));

            // Check they are not all zeros
            if ((day == 0) || (month == 0) || (year == 0))
                return false;

            // Check the year is in the range 1976-2075
            if ((year > 100) && (year < 1976))
                return false;

            // Check the month is in the range 1-12
            if ((month > 12) || (month < 0))
                return false;

            // Uses the same 76 pivot as the parsers, so the leap test uses the full year; day 29
            // of month 2 in year "01" becomes 2001, has only 28 days, and is rejected.
            if (year >= 76)
                year += 1900;
            else
                year += 2000;

            bool blnLeap = (NumDays(year) == 366);

            int numdays = MonthDays(month, blnLeap);

            // Check the day is within the number days for the month
            if ((day <= 0) || (day > (numdays)))
                return false;

            return true;
        }

        //------------------------------------------------------
        int NumDays(Int32 a_intYear)
        {
            // Gregorian leap rule: 1976 and 2000 give 366 days, 1900 gives 365.
            if (a_intYear % 4 != 0)
                return 365;

            if (a_intYear % 400 == 0)
                return 366;

            if (a_intYear % 100 == 0)
                return 365;

            return 366;
        }

        //------------------------------------------------------
        int MonthDays(Int32 a_intMonth, bool a_blnLeap)
        {
            // Any month other than those listed and 2 falls through to 30, including numbers
            // outside 1–12.
            switch (a_intMonth)
            {
                // For these months there are 31 days
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    return 31;
            }

            // For February
            // If Leap year are 29 days
            // If non Leap year there are 28 days
            if (a_intMonth == 2)
            {
                if (!a_blnLeap)
                    return 28;
                else
                    return 29;
            }

            // For the remaining months there are 30 days
            return 30;
        }


        /// <summary>
        /// Same split as lngJulSecsToDurationStr for an int, so 59 gives "00:00:59".
        /// </summary>
        public string JulSecsToDurationStr(int a_intJulSecs)
        {
            int intHour = a_intJulSecs / 3600;
            a_intJulSecs -= (intHour * 3600);
            int intMin = a_intJulSecs / 60;
            int intSecs = a_intJulSecs - (intMin * 60);

            string strOut = String.Format("{0:D2}:{1:D2}:{2:D2}", intHour, intMin, intSecs);
            return strOut;
        }
    }
}
