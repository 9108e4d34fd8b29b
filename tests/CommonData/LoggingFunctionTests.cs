using System;
using System.Collections.Generic;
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
            LoggingFunction flow = new LoggingFunction("Flow", "Reservoir", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average,
                                                       DataUnitsEnum.LitresPerSecond, TimeSpan.FromMinutes(15));
            flow.AddLoggedDataBlock(Start, new double[] { 1.5, 2.5, 3.5 }, DataUnitsEnum.LitresPerSecond);
            flow.AddLoggedDataBlock(Start.AddHours(2), new double[] { 4.5, 5.5 }, DataUnitsEnum.LitresPerSecond);
            return flow;
        }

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
            Assert.Contains(readings, r => r.Key == Start.AddHours(1) && r.Value == LoggingFunction.NO_VALUE);
        }

        [Fact]
        public void ConvertsReadingsToOtherUnits()
        {
            List<KeyValuePair<DateTime, double>> readings = Readings(Flow(), DataUnitsEnum.LitresPerHour);

            Assert.Equal(1.5 * 3600, readings[0].Value, 6);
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
            Assert.Equal(Readings(flow, DataUnitsEnum.LitresPerSecond), Readings(loaded, DataUnitsEnum.LitresPerSecond));
        }
    }
}
