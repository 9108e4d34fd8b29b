using System;
using System.Collections.Generic;
using System.Threading;
using Valmebex.Communications.USB;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries
{
    /// <summary>
    /// What is known of a logger: its name settings and its information
    /// </summary>
    public class DeltaConfig
    {
        public DeltaConfig(NameSection name, InformationSection loggerInformation)
        {
            Name = name;
            LoggerInformation = loggerInformation;
        }

        public NameSection Name { get; private set; }

        public InformationSection LoggerInformation { get; private set; }
    }

    /// <summary>
    /// A logger on USB: sends it commands over its USB session, one at a time
    /// </summary>
    public class DeltaLogger
    {
        /// <summary>
        /// Milliseconds to wait for the logger's answer to a command
        /// </summary>
        private const int RESPONSE_TIMEOUT = 10000;

        private readonly object m_CommandLock = new object();

        internal DeltaLogger(USBDevice device)
        {
            CommsDevice = device;
            Config = new DeltaConfig(new NameSection(), new InformationSection());
        }

        public USBDevice CommsDevice { get; private set; }

        public DeltaConfig Config { get; private set; }

        public bool IsConnected
        {
            get { return CommsDevice.IsConnected; }
        }

        public bool SendCommand(DeltaCommand command)
        {
            return SendCommand(command, null);
        }

        /// <summary>
        /// Sends the command's line after the prompt, waits for the logger's answer and fills the command's reply
        /// fields; the events the logger reports meanwhile go into eventReports
        /// </summary>
        /// <returns>True if the logger accepted the command; false if it refused it, did not answer or is gone</returns>
        public bool SendCommand(DeltaCommand command, List<EventReport> eventReports)
        {
            string line = command.ToString(default(CommandFormat));
            lock (m_CommandLock)
            {
                USBDevice device = CommsDevice;
                if (!device.IsConnected)
                {
                    return false;
                }
                string response = null;
                ManualResetEvent answered = new ManualResetEvent(false);
                USBDevice.ForwardMessageDelegate onResponse = (sender, e) =>
                {
                    // The logger's answer starts with the command line; prompts that answer other requests are passed over
                    if (e.Data == line || e.Data.StartsWith(line + "\r\n"))
                    {
                        response = e.Data;
                        answered.Set();
                    }
                };
                USBDevice.DisconnectedDelegate onDisconnected = d => answered.Set();
                device.ResponseReceived += onResponse;
                device.Disconnected += onDisconnected;
                try
                {
                    if (!device.SendAsync(line) || !answered.WaitOne(RESPONSE_TIMEOUT) || response == null)
                    {
                        return false;
                    }
                }
                finally
                {
                    device.ResponseReceived -= onResponse;
                    device.Disconnected -= onDisconnected;
                }

                string[] lines = response.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                List<string> reply = new List<string>();
                for (int i = 1; i < lines.Length - 1; i++)
                {
                    if (lines[i].StartsWith("!"))
                    {
                        if (eventReports != null)
                        {
                            eventReports.Add(new EventReport(lines[i].Substring(1)));
                        }
                    }
                    else
                    {
                        reply.Add(lines[i]);
                    }
                }
                command.ReadReply(reply);
                return lines.Length > 1 && lines[lines.Length - 1] == "OK";
            }
        }

        /// <summary>
        /// Reads the logger's name and information into Config
        /// </summary>
        internal bool ReadInformation()
        {
            ReadInformation read = new ReadInformation("#", "d");
            if (!SendCommand(read))
            {
                return false;
            }
            Config = new DeltaConfig(read.Name, read.LoggerInformation);
            return true;
        }

        /// <summary>
        /// Takes over the session of the same logger come back, with what it now tells of itself
        /// </summary>
        internal void Attach(DeltaLogger cameBack)
        {
            CommsDevice = cameBack.CommsDevice;
            Config = cameBack.Config;
        }
    }
}
