/*
 * Checks conversion between DateTime and 32-bit Unix time.
 */
using System;
using Valmebex.Utilities;
using Xunit;

namespace Valmebex.Tests.CommonLib
{
    public class DateTimeUtilitiesTests
    {
        [Fact]
        public void TimeTRoundTripsThroughDateTime()
        {
            DateTime when = new DateTime(2020, 1, 1, 12, 30, 15);
            uint timeT = DateTimeUtilities.GetTimeTFromDateTime(when);

            // Midnight on 1 January 2020 is 1577836800 seconds after 1970, and 12:30:15 adds
            // 45015, giving 1577881815 with no local offset applied.
            Assert.Equal(1577881815u, timeT);
            Assert.Equal(when, DateTimeUtilities.GetDateTimeFromTimeT(timeT));
            Assert.Equal(new DateTime(0), DateTimeUtilities.GetDateTimeFromTimeT(timeT, 1));
        }
    }
}
