/*
 * Tests event data and logger configuration: saving and loading entries through XML, deriving a
 * pump series from change-of-state events, parsing block types from their descriptions, and the
 * change tracking of configs. Round trips build an object, save it, load the result into a fresh
 * instance and compare fields. The derived-series test swaps the thread culture and restores it in
 * a finally block so later tests on the same thread are unaffected.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using DalleRex.CommonData;
using Xunit;

namespace Valmebex.Tests.CommonData
{
    public class EventsAndConfigTests
    {
        static readonly DateTime When = new DateTime(2024, 3, 1, 9, 30, 0);
        /// <summary>
        /// All six epoch arrays of the alarm entry use this one array.
        /// </summary>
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
            // The loaded entries may sit in different blocks than they were added to, so they are
            // flattened and ordered by time before being compared.
            Assert.True(loaded.LoadXMLData(events.GetXMLData(), EventDataBlockTypes.All));

            EventEntry[] entries = loaded.EventDataBlocks.Cast<EventDataBlock>().SelectMany(b => b.EventDataEntries.Cast<EventEntry>()).OrderBy(e => e.EventTime).ToArray();
            Assert.Equal(new[] { EventType.Threshold, EventType.System, EventType.Noise, EventType.Alarm }, entries.Select(e => e.EventType).ToArray());
            Assert.Equal(When, entries[0].EventTime);
            Assert.Equal(12.5, ((ThresholdEventEntry)entries[0]).Value);
            Assert.Equal(SystemEventState.LowBattery, ((SystemEventEntry)entries[1]).EventState);
            Assert.Equal("Noise", entries[2].Description);
            Assert.Equal("Leak", ((PhocusAlarmEventEntry)entries[3]).AlarmType);
            // Since all six arrays are {1, 2, 3}, the third epoch's value of 3 does not depend on
            // which array feeds CNV.
            Assert.Equal(3, ((PhocusAlarmEventEntry)entries[3]).Epochs[2].CNV);
        }

        [Fact]
        public void ADerivedPumpSeriesLeavesItsEventsAloneAndEndsAtTheLastRead()
        {
            EventData events = new EventData();
            events.AddEvent(new ChangeOfStateEventEntry(When, ChangeOfStateEventState.OneHighLevel, "1", false), EventDataBlockTypes.Pump);
            events.AddEvent(new ChangeOfStateEventEntry(When.AddMinutes(10), ChangeOfStateEventState.ZeroLowLevel, "1", false), EventDataBlockTypes.Pump);
            // The system event goes to its own block, so the pump block "1" holds only the two
            // change-of-state entries.
            events.AddEventDataBlock(new ArrayList { new SystemEventEntry(When.AddMinutes(20), SystemEventState.LoggerReadBack) });
            EventDataBlock pump = events.GetEventDataBlock(EventDataBlockTypes.Pump, "1");
            pump.ExtraParameters["FlowRate"] = "2";
            pump.ExtraParameters["LastRead"] = "01/03/2024 11:00:00";

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Running under de-DE checks that the LastRead text is read the same way whatever the
            // machine's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                LoggingFunction first = events.CreateDerivedLoggingFunction(TimeSpan.FromMinutes(15), EventDataBlockTypes.Pump, "1");
                LoggingFunction second = events.CreateDerivedLoggingFunction(TimeSpan.FromMinutes(15), EventDataBlockTypes.Pump, "1");
                // Deriving twice must leave the pump block at its two entries and give equal
                // series, so deriving adds nothing to the events it reads.
                Assert.Equal(2, pump.EventDataEntries.Count);
                Assert.True(first.IsEqualTo(second));

                LoggingFunction derived = new LoggingFunction();
                derived.PopulateDerivedLoggingFunction(events, "Reservoir", "1", TimeSpan.FromMinutes(15), EventDataBlockTypes.Pump, When, When.AddHours(5));
                // The query runs to When plus five hours (14:30), but the series ends at LastRead,
                // read day-first as 1 March 11:00.
                Assert.Equal(new DateTime(2024, 3, 1, 11, 0, 0), derived.CustomValues["LoggingEndTime"]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("Rain Gauge", EventDataBlockTypes.RainGauge)]
        [InlineData("Pump", EventDataBlockTypes.Pump)]
        public void EventDataBlockTypesParseFromTheirDescriptions(string text, EventDataBlockTypes expected)
        {
            // Descriptions with spaces, such as "Rain Gauge", map to their enum values.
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
            // The config's XML text is loaded into a document first, since LoadXMLData here takes
            // an XmlDocument.
            xml.LoadXml(config.GetXMLData());
            Assert.True(loaded.LoadXMLData(xml));
            Assert.Equal("Reservoir", loaded.SiteName);
            Assert.Equal("A100", loaded.SerialNumber);
            Assert.Equal("1.40", loaded.SoftwareVersion);

            // AcceptChanges sets the baseline; after one edit only SiteName is listed, and
            // RejectChanges returns it to the accepted value.
            loaded.AcceptChanges();
            Assert.False(loaded.IsDirty);
            loaded.SiteName = "Tower";
            Assert.Equal(new[] { "SiteName" }, loaded.GetModifiedProperties());
            loaded.RejectChanges();
            Assert.Equal("Reservoir", loaded.SiteName);

            // The clone is edited to show it does not share its site name with the original.
            LoggerConfig clone = config.Clone();
            clone.SiteName = "Copy";
            Assert.Equal("Reservoir", config.SiteName);
        }

        [Fact]
        public void AnEventConfigTracksItsChanges()
        {
            LoggingFunctionConfig function = new LoggingFunctionConfig(new ChannelConfig(new LoggerConfig("Reservoir")));
            // The threshold given here is 10, which RejectChanges must restore after it is changed
            // to 12.
            EventConfig limit = new EventConfig(function, EventSetupType.GreaterThanThreshold, 10, 2, 1, true);

            limit.AcceptChanges();
            Assert.False(limit.IsDirty);
            limit.Threshold = 12;
            Assert.Equal(new[] { "Threshold" }, limit.GetModifiedProperties());
            limit.RejectChanges();
            Assert.Equal(10, limit.Threshold);
        }

        [Fact]
        public void EventsAreSavedOnceHoweverOftenTheConfigIsSaved()
        {
            // A unique temporary name keeps runs apart, and the finally block deletes the file
            // even when an assertion fails.
            string file = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                LoggerConfig config = new LoggerConfig("Reservoir") { FileName = file };
                ChannelConfig channel = new ChannelConfig(config) { ID = "A1" };
                LoggingFunctionConfig function = new LoggingFunctionConfig(channel) { DataInterval = TimeSpan.FromMinutes(15) };
                function.Events.Add(new EventConfig(function, EventSetupType.GreaterThanThreshold, 10, 2, 1, true));
                channel.LoggingFunctions.Add(function);
                config.Channels.Add(channel);
                File.WriteAllText(file, config.GetXMLData());
                // Calling GetXMLData a second time must not add the event to the output again.
                File.WriteAllText(file, config.GetXMLData());

                LoggerConfig loaded = new LoggerConfig();
                Assert.True(loaded.LoadXMLData(file));
                // One event after loading shows the repeated save did not duplicate it.
                Assert.Single(((LoggingFunctionConfig)((ChannelConfig)loaded.Channels[0]).LoggingFunctions[0]).Events);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
