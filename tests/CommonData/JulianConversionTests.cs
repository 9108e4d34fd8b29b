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
    }
}
