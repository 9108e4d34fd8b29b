using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.Communications.USB;
using Xunit;

namespace Valmebex.Tests.Usb
{
    public class USBCommsTests
    {
        // The stand-in's placeholder device interface, VID and PID
        static readonly Guid LoggerInterface = new Guid("8a3b5f10-0000-4000-8000-00000000d17a");

        [Fact]
        public void FindsOpensTalksToAndLosesADevice()
        {
            using (StandInLoggers loggers = new StandInLoggers())
            {
                loggers.PlugIn("one", "A100");
                List<KeyValuePair<USBDevice, ConnectionAction>> changes = new List<KeyValuePair<USBDevice, ConnectionAction>>();
                USBComms comms = new USBComms(LoggerInterface, "ffff", "0001");
                // Entries are added under a lock on the list, in event order, so index 0 is the
                // first connect, 1 the unplug and 2 the replug.
                comms.ConnectionChanged += (sender, device, action) => { lock (changes) changes.Add(new KeyValuePair<USBDevice, ConnectionAction>(device, action)); };
                // Subscribing before Start means the Connected event for the logger that is
                // already plugged in has a handler when it is raised.
                comms.Start();
                try
                {
                    Assert.True(StandInLoggers.WaitFor(() => changes.Count == 1));
                    USBDevice session = changes[0].Key;
                    Assert.Equal(ConnectionAction.Connected, changes[0].Value);
                    // The device path carries the logger's folder name between '#' characters, and
                    // the vendor ID comes back upper-cased although it was given as "ffff".
                    Assert.Contains("#one#", session.WinUSBDevice.Path);
                    Assert.Equal("FFFF", session.WinUSBDevice.VendorID);
                    Assert.Equal("0001", session.WinUSBDevice.ProductID);
                    Assert.Equal(DeviceSpeed.Full, session.WinUSBDevice.DeviceSpeed);
                    WinUSBPipe[] pipes = session.WinUSBDevice.Pipes;
                    Assert.Equal(2, pipes.Length);
                    Assert.All(pipes, p => Assert.IsType<WinUSBBulkPipe>(p));
                    // Exactly two bulk pipes are expected, with the In pipe listed before the Out
                    // pipe.
                    Assert.Equal(new[] { PipeDirection.In, PipeDirection.Out }, pipes.Select(p => p.PipeInformation.Direction).ToArray());

                    string response = null;
                    // The prompt that answers the session's prompt request comes with an empty response
                    session.ResponseReceived += (sender, e) => { if (e.Data.Length > 0) response = e.Data; };
                    Assert.True(session.SendAsync("x"));
                    Assert.True(StandInLoggers.WaitFor(() => response != null));
                    // An unknown command comes back as its echo, a CRLF and then the error line.
                    Assert.Equal("x\r\nERR unknown command", response);

                    bool sessionLost = false;
                    session.Disconnected += d => sessionLost = true;
                    loggers.PullOut("one");
                    // Both the session's own Disconnected event and the second ConnectionChanged
                    // entry must arrive, and that entry refers to the same session object.
                    Assert.True(StandInLoggers.WaitFor(() => sessionLost && changes.Count == 2));
                    Assert.Equal(ConnectionAction.Disconnected, changes[1].Value);
                    Assert.Same(session, changes[1].Key);
                    Assert.False(session.SendAsync("x", false));

                    loggers.PlugIn("one", "A100");
                    // Plugging the same folder name back in raises a third change, Connected, and
                    // leaves a single entry in Devices.
                    Assert.True(StandInLoggers.WaitFor(() => changes.Count == 3));
                    Assert.Equal(ConnectionAction.Connected, changes[2].Value);
                    Assert.Single(comms.Devices);
                }
                finally
                {
                    // Stop in finally runs even when an assertion throws, and it runs before the
                    // using block disposes of the loggers.
                    comms.Stop();
                }
            }
        }

        /// <summary>
        /// Runs use on the session that USBComms opens for one stand-in logger, "one"
        /// </summary>
        static void WithOneSession(Action<StandInLoggers, USBDevice> use)
        {
            using (StandInLoggers loggers = new StandInLoggers())
            {
                loggers.PlugIn("one", "A100");
                USBComms comms = new USBComms(LoggerInterface, "ffff", "0001");
                comms.Start();
                try
                {
                    // Polls the Devices list rather than an event, so use receives the first and
                    // only device found.
                    Assert.True(StandInLoggers.WaitFor(() => comms.Devices.Count == 1));
                    use(loggers, comms.Devices[0]);
                }
                finally
                {
                    comms.Stop();
                }
            }
        }

        [Fact]
        public void ASessionReconnectsToTheDevicePluggedBackIn()
        {
            WithOneSession((loggers, session) =>
            {
                bool lost = false, reconnected = false;
                string response = null;
                session.Disconnected += d => lost = true;
                session.Reconnected += d => reconnected = true;
                session.ResponseReceived += (sender, e) => { if (e.Data.Length > 0) response = e.Data; };
                loggers.PullOut("one");
                Assert.True(StandInLoggers.WaitFor(() => lost && !session.IsConnected));
                loggers.PlugIn("one", "A100");

                // The replugged device is reopened and its new handle is passed to Reconnect.
                // Reconnected and IsConnected are checked without waiting, so the test expects
                // both to be set by the time Reconnect returns.
                Assert.True(session.WinUSBDevice.ReopenDevice());
                session.Reconnect(session.WinUSBDevice.Handle);
                Assert.True(reconnected);
                Assert.True(session.IsConnected);
                Assert.True(session.SendAsync("#INFO"));
                Assert.True(StandInLoggers.WaitFor(() => response != null));
                Assert.StartsWith("#INFO\r\n", response);
                Assert.EndsWith("OK", response);
            });
        }

        [Fact]
        public void TheSessionReportsRawWritesEchoesAndSimulatedOutput()
        {
            WithOneSession((loggers, session) =>
            {
                List<InputReceivedEventArgs> activity = new List<InputReceivedEventArgs>();
                string response = null;
                session.Activity += (sender, e) => { lock (activity) activity.Add(e); };
                session.ResponseReceived += (sender, e) => { if (e.Data.Length > 0) response = e.Data; };

                // Both simulated calls report activity marked as not from the device, unlike the
                // prompt the logger sends back.
                session.SimulateEcho("hello");
                session.SimulateOutput("12.5", false);
                long sent = 0;
                // Nine bytes go straight to the default pipe: the eight characters of "#FLIST d"
                // plus the carriage return. In the response that carriage return is followed by a
                // line feed and OK.
                Assert.True(session.WriteToDefaultPipe(USBDevice.Encoding.GetBytes("#FLIST d\r"), ref sent));
                Assert.Equal(9, sent);
                Assert.True(StandInLoggers.WaitFor(() => response != null));
                Assert.Equal("#FLIST d\r\nOK", response);

                // Uses the same lock that the Activity handler takes while adding.
                lock (activity)
                {
                    Assert.Contains(activity, e => e.Type == OutputType.Echo && e.Data == "hello" && !e.FromDevice);
                    Assert.Contains(activity, e => e.Type == OutputType.Data && e.Data == "12.5" && !e.FromDevice);
                    Assert.Contains(activity, e => e.Type == OutputType.Prompt && e.FromDevice);
                }

                // Pausing and resuming show in IsReadPaused as soon as each call returns.
                session.PauseRead();
                Assert.True(session.IsReadPaused);
                session.ResumeRead();
                Assert.False(session.IsReadPaused);
            });
        }
    }
}
