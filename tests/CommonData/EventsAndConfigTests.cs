using System;
using System.Collections;
using System.Linq;
using System.Xml;
using DalleRex.CommonData;
using Xunit;

namespace Valmebex.Tests.CommonData
{
    public class EventsAndConfigTests
    {
        static readonly DateTime When = new DateTime(2024, 3, 1, 9, 30, 0);
        static readonly short[] Three = { 1, 2, 3 };

        [Fact]
        public void EventDataSavesAndLoadsItsEntries()
        {
            EventData events = new EventData();
            events.AddEventDataBlock(new ArrayList
            {
                new ThresholdEventEntry(When, ThresholdEventState.AboveHighThreshold, "1", 12.5, 10, true),
                new SystemEventEntry(When.AddMinutes(5), SystemEventState.LowBattery),
                new NoiseEventEntry(When.AddMinutes(10), 3, 40, 'A'),
                new PhocusAlarmEventEntry(When.AddMinutes(15), "7", "Leak", 4, 41, "Main St", "3.6", 20, Three, Three, Three, Three, Three, Three),
            });

            EventData loaded = new EventData();
            Assert.True(loaded.LoadXMLData(events.GetXMLData(), EventDataBlockTypes.All));

            EventEntry[] entries = loaded.EventDataBlocks.Cast<EventDataBlock>().SelectMany(b => b.EventDataEntries.Cast<EventEntry>()).OrderBy(e => e.EventTime).ToArray();
            Assert.Equal(new[] { EventType.Threshold, EventType.System, EventType.Noise, EventType.Alarm }, entries.Select(e => e.EventType).ToArray());
            Assert.Equal(When, entries[0].EventTime);
            Assert.Equal(12.5, ((ThresholdEventEntry)entries[0]).Value);
            Assert.Equal(SystemEventState.LowBattery, ((SystemEventEntry)entries[1]).EventState);
            Assert.Equal("Noise", entries[2].Description);
            Assert.Equal("Leak", ((PhocusAlarmEventEntry)entries[3]).AlarmType);
            Assert.Equal(3, ((PhocusAlarmEventEntry)entries[3]).Epochs[2].CNV);
        }

        [Theory]
        [InlineData("Rain Gauge", EventDataBlockTypes.RainGauge)]
        [InlineData("Pump", EventDataBlockTypes.Pump)]
        public void EventDataBlockTypesParseFromTheirDescriptions(string text, EventDataBlockTypes expected)
        {
            Assert.Equal(expected, EventDataBlock.Parse(text));
        }

        [Fact]
        public void LoggerConfigSavesLoadsAndTracksChanges()
        {
            LoggerConfig config = new LoggerConfig("Reservoir");
            config.SerialNumber = "A100";
            config.SoftwareVersion = "1.40";

            LoggerConfig loaded = new LoggerConfig();
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(config.GetXMLData());
            Assert.True(loaded.LoadXMLData(xml));
            Assert.Equal("Reservoir", loaded.SiteName);
            Assert.Equal("A100", loaded.SerialNumber);
            Assert.Equal("1.40", loaded.SoftwareVersion);

            loaded.AcceptChanges();
            Assert.False(loaded.IsDirty);
            loaded.SiteName = "Tower";
            Assert.Equal(new[] { "SiteName" }, loaded.GetModifiedProperties());
            loaded.RejectChanges();
            Assert.Equal("Reservoir", loaded.SiteName);

            LoggerConfig clone = config.Clone();
            clone.SiteName = "Copy";
            Assert.Equal("Reservoir", config.SiteName);
        }
    }
}
