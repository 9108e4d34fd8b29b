/*
 * Tests the conversion between dates and logger time: a count of seconds from 1 January 1976, and
 * a packed form with the day count in the high bits and the seconds of the day in the low 17 bits.
 */
using System;
using DalleRex.CommonData;
using Xunit;

namespace Valmebex.Tests.CommonData
{
    public class JulianConversionTests
    {
        [Fact]
        public void LoggerSecondsCountFrom1976()
        {
            JulianConversion conversion = new JulianConversion();
            DateTime when = new DateTime(2000, 3, 1, 10, 20, 0);

            long seconds = conversion.DateTimeToJulSecs(when);

            Assert.Equal((long)(when - new DateTime(1976, 1, 1)).TotalSeconds, seconds);
            Assert.Equal(when, conversion.JulianToDateTime(seconds));
        }

        [Fact]
        public void LoggerFormatHoldsDaysSince1976AboveTheSecondsOfTheDay()
        {
            JulianConversion conversion = new JulianConversion();
            long seconds = conversion.DateTimeToJulSecs(new DateTime(2024, 3, 15, 9, 30, 0));

            // 15 March 2024 is 17532 + 74 = 17606 days after 1976, and 9:30 is 34200 seconds,
            // which fits below 2^17 (131072).
            Assert.Equal((17606u << 17) + 34200u, conversion.GetTimeLoggerFormat(seconds));
            // Shifting right by 17 drops the seconds of the day and leaves today's day count.
            Assert.Equal((uint)(DateTime.Now - new DateTime(1976, 1, 1)).TotalDays, conversion.GetCurTimeLoggerFormat(0) >> 17);
        }
    }
}
