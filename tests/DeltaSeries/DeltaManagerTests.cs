/*
 * Runs one DeltaManager against a logger plugged in through StandInLoggers and follows that logger
 * through detection, a file write, a listing and a delete, a clock set, a restart and a pull-out.
 * Detected and disconnected loggers arrive through the manager's events and are collected in
 * locked lists, and the test waits on their counts. The manager is started before any wait and
 * stopped in finally, before the using block disposes the loggers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.Commands;
using Xunit;

namespace Valmebex.Tests.DeltaSeries
{
    public class DeltaManagerTests
    {
        [Fact]
        public void DetectsALoggerAndRunsItsFileClockAndRestartCommands()
        {
            using (StandInLoggers loggers = new StandInLoggers())
            {
                loggers.PlugIn("one", "A100", bootLoader: "2.1", hasModem: true, channels: 3, siteName: "Reservoir", application: "1.40");
                List<DeltaLogger> detected = new List<DeltaLogger>();
                List<DeltaLogger> lost = new List<DeltaLogger>();
                DeltaManager manager = new DeltaManager(new DeltaProperties(), false, false);
                // Each add is locked so that the count checks in the wait conditions see a
                // consistent list.
                manager.LocalLoggerDetected += (s, e) => { lock (detected) detected.Add(e.ChangedLogger); };
                manager.LocalLoggerDisconnected += (s, e) => { lock (lost) lost.Add(e.ChangedLogger); };
                manager.Start();
                try
                {
                    Assert.True(StandInLoggers.WaitFor(() => detected.Count == 1));
                    DeltaLogger logger = detected[0];
                    Assert.Equal("A100", logger.Config.LoggerInformation.SerialNumber.Value);
                    Assert.Equal("Reservoir", logger.Config.Name.SiteName.Value);
                    Assert.Equal("1.40", logger.Config.LoggerInformation.ApplicationVersion.Value);
                    Assert.Equal("2.1", logger.Config.LoggerInformation.BootLoaderVersion.Value);
                    Assert.True(logger.Config.LoggerInformation.HasModem.Value.Value);
                    Assert.Equal(3, logger.Config.LoggerInformation.LoggerMaxChannels.Value);

                    // FileWrite takes the raw bytes up to the first 0 byte, as the upgrade page sends them
                    string data = new string('A', 1000);
                    long sent = 0;
                    // The command text goes first, ended by a carriage return; then come the data
                    // with trailing zeros and one more zero byte. Only the 1000 A characters
                    // before the first zero count, so the listing reports a size of 1000.
                    Assert.True(logger.CommsDevice.WriteToDefaultPipe(Encoding(new FileWrite("#", "d", "data.txt").ToString(CommandFormat.Text) + "\r"), ref sent));
                    Assert.True(logger.CommsDevice.WriteToDefaultPipe(Encoding(data + "\0\0\0"), ref sent));
                    Assert.True(logger.CommsDevice.WriteToDefaultPipe(new byte[] { 0 }, ref sent));
                    ListDirectory list = new ListDirectory("#", "d");
                    Assert.True(logger.SendCommand(list));
                    DeltaContents file = list.Contents.Single();
                    Assert.Equal("data.txt", file.Name);
                    Assert.Equal(1000L, file.Size.Value);

                    FileDelete delete = new FileDelete("#", "d");
                    delete.FilePath.Value = "data.txt";
                    Assert.True(logger.SendCommand(delete));
                    Assert.False(File.Exists(Path.Combine(loggers.Folder("one"), "store", "data.txt")));
                    // A second delete of the same file fails because the file no longer exists.
                    Assert.False(logger.SendCommand(delete));

                    DateAndTime clock = new DateAndTime("#", "d");
                    clock.LoggerDate.Value = new DateTime(2026, 12, 18);
                    clock.LoggerTime.Value = new DateTime(1, 1, 1, 10, 20, 30);
                    Assert.True(logger.SendCommand(clock));
                    // The clock file combines the date from LoggerDate with the time from
                    // LoggerTime, written day first.
                    Assert.Equal("18/12/2026 10:20:30", File.ReadAllText(Path.Combine(loggers.Folder("one"), "clock")).Trim());

                    List<EventReport> events = new List<EventReport>();
                    Assert.True(logger.SendCommand(new Restart(), events));
                    Assert.Equal("RESTARTING", events.Single().Text);
                    // The restart drops the connection and the logger is found again: one loss and
                    // two detections, and the same DeltaLogger object comes back.
                    Assert.True(StandInLoggers.WaitFor(() => lost.Count == 1 && detected.Count == 2));
                    Assert.Same(logger, lost[0]);
                    Assert.Same(logger, detected[1]);
                    Assert.Equal("A100", detected[1].Config.LoggerInformation.SerialNumber.Value);
                    Assert.True(logger.IsConnected);

                    loggers.PullOut("one");
                    Assert.True(StandInLoggers.WaitFor(() => lost.Count == 2));
                    // Once the logger is pulled out, commands sent to it fail.
                    Assert.False(logger.SendCommand(new ListDirectory("#", "d")));
                }
                finally
                {
                    manager.Stop();
                }
            }
        }

        /// <summary>
        /// Uses the USB device's own encoding, so the bytes match the text the logger reads.
        /// </summary>
        static byte[] Encoding(string text)
        {
            return Valmebex.Communications.USB.USBDevice.Encoding.GetBytes(text);
        }
    }
}
