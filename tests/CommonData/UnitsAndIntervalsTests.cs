/*
 * Checks the unit conversions and reading-interval helpers. Values convert within a unit group
 * through DataUnitsType, and conversion across groups is refused. Units and reading types
 * round-trip between enum values and text, and reading-interval text parses into
 * ReadingIntervalEnum values whatever its letter case.
 */
using System;
using System.Linq;
using DalleRex.CommonData;
using Xunit;

namespace Valmebex.Tests.CommonData
{
    public class UnitsAndIntervalsTests
    {
        [Theory]
        [InlineData(DataUnitsEnum.MicroSiemens, DataUnitsEnum.MilliSiemens, 100, 0.1)]
        [InlineData(DataUnitsEnum.DegreesCentigrade, DataUnitsEnum.DegreesKelvin, 0, 273.15)]
        [InlineData(DataUnitsEnum.DegreesKelvin, DataUnitsEnum.DegreesCentigrade, 300, 26.85)]
        [InlineData(DataUnitsEnum.DegreesCentigrade, DataUnitsEnum.DegreesFarenheit, 100, 212)]
        [InlineData(DataUnitsEnum.KilowattHour, DataUnitsEnum.WattHour, 2, 2000)]
        public void ConvertsBetweenUnitsOfAGroup(DataUnitsEnum from, DataUnitsEnum to, double value, double expected)
        {
            // The third argument compares to six decimal places, so 300 K less 273.15 giving 26.85
            // passes despite binary rounding of the result.
            Assert.Equal(expected, DataUnitsType.ConvertUnits(value, from, to), 6);
        }

        [Fact]
        public void UnitsOfDifferentGroupsDoNotConvert()
        {
            double result;
            // Bar and Litres sit in different groups, so TryConvertUnits answers false rather than
            // throwing or converting.
            Assert.False(DataUnitsType.TryConvertUnits(1.0, DataUnitsEnum.Bar, DataUnitsEnum.Litres, out result));
        }

        [Fact]
        public void DescribesUnitsFromTheStringTable()
        {
            Assert.Equal("Joules", DataUnitsType.GetDescription(DataUnitsEnum.Joules, false));
            // Parse must map the described text back to the same enum value, so descriptions and
            // parsing have to stay in step.
            Assert.Equal(DataUnitsEnum.Joules, DataUnitsType.Parse("Joules"));
        }

        [Fact]
        public void AUnitListsTheUnitsItConvertsTo()
        {
            // GetConvertableUnits returns items that must be cast back to DataUnitsEnum before
            // comparing; LitresPerHour is expected in the list and Bar is not.
            DataUnitsEnum[] units = new DataUnitsType(DataUnitsEnum.LitresPerSecond).GetConvertableUnits().Select(u => (DataUnitsEnum)u).ToArray();
            Assert.Contains(DataUnitsEnum.LitresPerHour, units);
            Assert.DoesNotContain(DataUnitsEnum.Bar, units);
        }

        [Theory]
        [InlineData("5 Minutes", ReadingIntervalEnum.ri5min)]
        [InlineData("15 min", ReadingIntervalEnum.ri15min)]
        [InlineData("1 hour", ReadingIntervalEnum.ri1hour)]
        [InlineData("30 SECONDS", ReadingIntervalEnum.ri30sec)]
        public void ParsesReadingIntervalsWhateverTheirCase(string text, ReadingIntervalEnum expected)
        {
            // Both full words and abbreviations such as "15 min" are accepted, in any letter case.
            Assert.Equal(expected, ReadingInterval.Parse(text));
        }

        [Fact]
        public void AnUnknownReadingIntervalIsRefused()
        {
            // Text that matches no interval throws LoggedDataException instead of returning a
            // value.
            Assert.Throws<LoggedDataException>(() => ReadingInterval.Parse("5 fortnights"));
        }

        [Fact]
        public void AvailableReadingIntervalsRunFromOneSecondToTheLongest()
        {
            ReadingIntervalEnum[] intervals = ReadingInterval.GetAvailableReadingIntervals();

            Assert.Equal(ReadingIntervalEnum.ri1sec, intervals.First());
            Assert.DoesNotContain(ReadingIntervalEnum.riUnknown, intervals);
            // The last entry must equal the largest enum value other than riUnknown, so the list
            // runs from ri1sec up to the longest defined interval.
            Assert.Equal(Enum.GetValues(typeof(ReadingIntervalEnum)).Cast<ReadingIntervalEnum>().Where(r => r != ReadingIntervalEnum.riUnknown).Max(), intervals.Last());
        }

        [Fact]
        public void ReadingTypesAndIntervalsDescribeThemselves()
        {
            Assert.Equal("Comparison", new ReadingsType(ReadingsTypeEnum.Comparison).ToString());
            Assert.Equal("5 Minutes", new ReadingInterval(ReadingIntervalEnum.ri5min).ToString());
            // ToString(true) gives text that Parse reads back to Comparison, while plain ToString
            // gives the display name.
            Assert.Equal(ReadingsTypeEnum.Comparison, ReadingsType.Parse(new ReadingsType(ReadingsTypeEnum.Comparison).ToString(true)));
        }
    }
}
