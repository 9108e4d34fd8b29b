/*
 * Tests LoggingFunction: reading its blocks back through the first/next reading calls, unit
 * conversion, how new blocks replace or overlap old ones, filled flags, the value range,
 * sub-second intervals and the XML round trip. Most tests start from the same two-block flow
 * series built by Flow and walk it with the Readings helper. The first reading call sets the units
 * and starting point, and each next call advances until it returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DalleRex.CommonData;
using Xunit;

namespace Valmebex.Tests.CommonData
{
    public class LoggingFunctionTests
    {
        static readonly DateTime Start = new DateTime(2024, 3, 1, 9, 0, 0);

        static LoggingFunction Flow()
        {
            // Readings are fifteen minutes apart, so the first block covers 9:00–9:30 and the
            // second 11:00–11:15, with a gap between.
            LoggingFunction flow = new LoggingFunction("Flow", "Reservoir", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average,
                                                       DataUnitsEnum.LitresPerSecond, TimeSpan.FromMinutes(15));
            flow.AddLoggedDataBlock(Start, new double[] { 1.5, 2.5, 3.5 }, DataUnitsEnum.LitresPerSecond);
            flow.AddLoggedDataBlock(Start.AddHours(2), new double[] { 4.5, 5.5 }, DataUnitsEnum.LitresPerSecond);
            return flow;
        }

        /// <summary>
        /// GetFirstReading fetches the first value itself, so a do-while loop adds it before any
        /// GetNextReading call; an empty series gives an empty list.
        /// </summary>
        static List<KeyValuePair<DateTime, double>> Readings(LoggingFunction function, DataUnitsEnum units)
        {
            List<KeyValuePair<DateTime, double>> readings = new List<KeyValuePair<DateTime, double>>();
            double reading;
            DateTime time;
            if (function.GetFirstReading(out reading, out time, units))
            {
                do
                {
                    readings.Add(new KeyValuePair<DateTime, double>(time, reading));
                }
                while (function.GetNextReading(out reading, out time));
            }
            return readings;
        }

        [Fact]
        public void IteratesItsBlocksAtTheIntervalWithGapsAsNoValue()
        {
            List<KeyValuePair<DateTime, double>> readings = Readings(Flow(), DataUnitsEnum.LitresPerSecond);

            Assert.Equal(Start, readings[0].Key);
            Assert.Equal(1.5, readings[0].Value);
            Assert.Equal(Start.AddMinutes(15), readings[1].Key);
            Assert.Equal(Start.AddHours(2).AddMinutes(15), readings[readings.Count - 1].Key);
            Assert.Equal(5.5, readings[readings.Count - 1].Value);
            // Walking at the interval fills the gap with NO_VALUE readings, such as the one at
            // 10:00.
            Assert.Contains(readings, r => r.Key == Start.AddHours(1) && r.Value == LoggingFunction.NO_VALUE);
        }

        [Fact]
        public void ConvertsReadingsToOtherUnits()
        {
            List<KeyValuePair<DateTime, double>> readings = Readings(Flow(), DataUnitsEnum.LitresPerHour);

            // Litres per second times 3600 gives litres per hour: 1.5 becomes 5400, compared to
            // six decimal places.
            Assert.Equal(1.5 * 3600, readings[0].Value, 6);
        }

        [Fact]
        public void ABlockThatCoversAnotherReplacesIt()
        {
            LoggingFunction flow = Flow();
            // The new block starts at 10:45 and holds four readings to 11:30, covering the whole
            // 11:00–11:15 block, which it replaces, leaving two blocks.
            flow.AddLoggedDataBlock(Start.AddMinutes(105), new double[] { 7, 8, 9, 10 }, DataUnitsEnum.LitresPerSecond);

            List<KeyValuePair<DateTime, double>> readings = Readings(flow, DataUnitsEnum.LitresPerSecond);
            Assert.Equal(2, flow.GetDataBlocks().Count);
            Assert.Equal(1.5, readings[0].Value);
            Assert.Equal(new[] { 7.0, 8, 9, 10 }, readings.Where(r => r.Key >= Start.AddMinutes(105)).Select(r => r.Value).ToArray());
        }

        [Fact]
        public void OverlappingBlocksKeepTheirFilledFlagsWithTheirReadings()
        {
            LoggingFunction flow = new LoggingFunction("Flow", "Reservoir", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average,
                                                       DataUnitsEnum.LitresPerSecond, TimeSpan.FromMinutes(15));
            // The blocks share 9:30: the first has flags false, true, false at 9:00, 9:15, 9:30
            // and the second true, false at 9:30, 9:45.
            flow.AddLoggedDataBlock(Start, new ArrayList { 1.0, 2.0, 3.0 }, DataUnitsEnum.LitresPerSecond, new[] { false, true, false });
            flow.AddLoggedDataBlock(Start.AddMinutes(30), new ArrayList { 4.0, 5.0 }, DataUnitsEnum.LitresPerSecond, new[] { true, false });

            List<bool> filled = new List<bool>();
            double reading;
            DateTime time;
            bool isFilled, valid = false;
            Assert.True(flow.GetFirstReading(out reading, out time, Start, (DataUnitsType)DataUnitsEnum.LitresPerSecond, false, false, out isFilled));
            do
            {
                filled.Add(isFilled);
            }
            while (flow.GetNextReading(out reading, out time, flow.DataFinish, ref valid, out isFilled));
            // Four readings, not five, and true at 9:30 show that the shared slot takes the second
            // block's reading together with its flag.
            Assert.Equal(new[] { false, true, true, false }, filled);
        }

        [Fact]
        public void ReadingAgainStartsAtTheStartAsked()
        {
            LoggingFunction flow = Flow();
            double reading;
            DateTime time;
            flow.GetFirstReading(out reading, out time, DataUnitsEnum.LitresPerSecond);
            flow.GetNextReading(out reading, out time);

            // Asking for the first reading again from an explicit start must reset a walk already
            // under way.
            Assert.True(flow.GetFirstReading(out reading, out time, Start, (DataUnitsType)DataUnitsEnum.LitresPerSecond, false));
            Assert.Equal(Start, time);
            Assert.Equal(1.5, reading);
        }

        [Fact]
        public void ReadingsWithoutIntervalsKeepTheirTimes()
        {
            LoggingFunction flow = Flow();
            flow.IgnoreIntervalsForReadingsRetrieval = true;

            List<KeyValuePair<DateTime, double>> readings = Readings(flow, DataUnitsEnum.LitresPerSecond);
            // With intervals ignored, only the five stored times come back and the gap produces no
            // NO_VALUE readings.
            Assert.Equal(new[] { Start, Start.AddMinutes(15), Start.AddMinutes(30), Start.AddHours(2), Start.AddHours(2).AddMinutes(15) },
                         readings.Select(r => r.Key).ToArray());
            Assert.Equal(new[] { 1.5, 2.5, 3.5, 4.5, 5.5 }, readings.Select(r => r.Value).ToArray());
        }

        [Fact]
        public void TheRangeFollowsTheData()
        {
            LoggingFunction flow = Flow();
            Assert.Equal(1.5, flow.RangeMin);
            Assert.Equal(5.5, flow.RangeMax);

            // Clearing the blocks resets the range, and it is then worked out from the new data
            // alone, 7 to 8, not from the cleared values.
            flow.ClearDataBlocks();
            Assert.Equal(LoggingFunction.NO_VALUE, flow.RangeMin);
            flow.AddLoggedDataBlock(Start, new double[] { 7, 8 }, DataUnitsEnum.LitresPerSecond);
            Assert.Equal(7, flow.RangeMin);
            Assert.Equal(8, flow.RangeMax);
        }

        [Fact]
        public void BlocksOfAnotherFunctionAreAddedInThisOnesUnits()
        {
            LoggingFunction flow = Flow();
            LoggingFunction hourly = new LoggingFunction("Flow", "Reservoir", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average,
                                                         DataUnitsEnum.LitresPerHour, TimeSpan.FromMinutes(15));
            // Blocks taken from the per-second series are converted into this series' litres per
            // hour, while the source keeps its own values.
            hourly.AddLoggedDataBlock(flow);

            Assert.Equal(1.5 * 3600, Readings(hourly, DataUnitsEnum.LitresPerHour)[0].Value, 6);
            Assert.Equal(1.5, Readings(flow, DataUnitsEnum.LitresPerSecond)[0].Value);
        }

        [Fact]
        public void BlocksOfASubSecondIntervalAreAddedInPhase()
        {
            LoggingFunction pressure = new LoggingFunction("Pressure", "Main", LoggingFunctionEnum.Pressure, ReadingsTypeEnum.Average,
                                                           DataUnitsEnum.Metres, TimeSpan.FromMilliseconds(500));
            pressure.AddLoggedDataBlock(Start, new double[] { 1, 2 }, DataUnitsEnum.Metres);
            // With a 500 ms interval, a start 10 s later is 20 whole intervals from the first
            // block, so it is accepted as a second block.
            pressure.AddLoggedDataBlock(Start.AddSeconds(10), new double[] { 3, 4 }, DataUnitsEnum.Metres);

            Assert.Equal(2, pressure.GetDataBlocks().Count);
            // 20.25 s is 40.5 intervals from the start, off the reading grid, so the block is
            // refused.
            Assert.Throws<LoggedDataException>(() => pressure.AddLoggedDataBlock(Start.AddMilliseconds(20250), new double[] { 5 }, DataUnitsEnum.Metres));
        }

        [Fact]
        public void SavesAndLoadsItsXml()
        {
            LoggingFunction flow = Flow();
            XmlDocument xml = flow.GetXMLData();

            LoggingFunction loaded = new LoggingFunction();
            Assert.True(loaded.LoadXMLData(xml));
            Assert.True(flow.IsEqualTo(loaded));
            Assert.Equal("Reservoir", loaded.SiteName);
            Assert.Equal(TimeSpan.FromMinutes(15), loaded.DataInterval);
            // The loaded series must give the same readings at the same times, gaps included.
            Assert.Equal(Readings(flow, DataUnitsEnum.LitresPerSecond), Readings(loaded, DataUnitsEnum.LitresPerSecond));
        }
    }
}
