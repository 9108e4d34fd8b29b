/*
 * Watches USB through a USBComms, filtered by DeltaProperties' interface GUID, vendor ID and
 * product ID, and turns its connection changes into logger events. A device that is plugged in
 * gets a DeltaLogger whose information is read before LocalLoggerDetected is raised. If that read
 * fails, no event is raised. Three collections share m_Lock: the logger for each device, the
 * logger for each serial number, and the devices already reported. Only reported devices raise
 * LocalLoggerDisconnected, and both events are raised outside the lock.
 */
using System;
using System.Collections.Generic;
using Valmebex.Communications.USB;

namespace Valmebex.Logger.DeltaSeries
{
    /// <summary>
    /// Finds the loggers on USB: reports each one plugged in, once its information is read, and each one pulled out.
    /// A logger that comes back with the same serial number is reported as the same DeltaLogger.
    /// </summary>
    public class DeltaManager
    {
        private readonly DeltaProperties m_Properties;
        private readonly object m_Lock = new object();
        /// <summary>
        /// Filled before the information read, so a removal during the read can be noticed
        /// afterwards.
        /// </summary>
        private readonly Dictionary<USBDevice, DeltaLogger> m_ByDevice = new Dictionary<USBDevice, DeltaLogger>();
        /// <summary>
        /// Stop does not clear this, so a logger that comes back after a restart is matched to the
        /// same DeltaLogger object.
        /// </summary>
        private readonly Dictionary<string, DeltaLogger> m_BySerial = new Dictionary<string, DeltaLogger>();
        /// <summary>
        /// Only devices whose detection was raised can raise a disconnect.
        /// </summary>
        private readonly HashSet<USBDevice> m_Reported = new HashSet<USBDevice>();
        /// <summary>
        /// Null while stopped, which makes a second Start do nothing.
        /// </summary>
        private USBComms m_Comms;

        public event LoggerConnectedDelegate LocalLoggerDetected;

        public event LoggerStateChangedDelegate LocalLoggerDisconnected;

        /// <param name="autoStart">Start detection now</param>
        /// <param name="includeNetworkLoggers">Loggers on the network too: not supported, only USB is searched</param>
        public DeltaManager(DeltaProperties properties, bool autoStart, bool includeNetworkLoggers)
        {
            if (includeNetworkLoggers)
            {
                throw new NotSupportedException("Only loggers on USB are detected.");
            }
            m_Properties = properties;
            if (autoStart)
            {
                Start();
            }
        }

        public void Start()
        {
            if (m_Comms != null)
            {
                return;
            }
            m_Comms = new USBComms(m_Properties.InterfaceGuid, m_Properties.VendorID, m_Properties.ProductID);
            m_Comms.ConnectionChanged += Comms_ConnectionChanged;
            m_Comms.Start();
        }

        /// <summary>
        /// Ends detection and closes the loggers' sessions
        /// </summary>
        public void Stop()
        {
            USBComms comms = m_Comms;
            if (comms == null)
            {
                return;
            }
            m_Comms = null;
            comms.ConnectionChanged -= Comms_ConnectionChanged;
            comms.Stop();
            lock (m_Lock)
            {
                // No disconnect events are raised for the devices dropped here.
                m_ByDevice.Clear();
                m_Reported.Clear();
            }
        }

        private void Comms_ConnectionChanged(USBComms sender, USBDevice device, ConnectionAction action)
        {
            if (action == ConnectionAction.Connected)
            {
                LoggerPluggedIn(device);
            }
            else
            {
                DeltaLogger logger;
                bool reported;
                lock (m_Lock)
                {
                    m_ByDevice.TryGetValue(device, out logger);
                    m_ByDevice.Remove(device);
                    // This is true only for a reported device, so removing the same device a
                    // second time raises nothing.
                    reported = m_Reported.Remove(device);
                }
                // The handler is copied to a local so that an unsubscribe after the null check
                // cannot leave a null call.
                LoggerStateChangedDelegate handler = LocalLoggerDisconnected;
                if (reported && handler != null)
                {
                    handler(this, new ConnectionChangedEventArgs(logger));
                }
            }
        }

        private void LoggerPluggedIn(USBDevice device)
        {
            DeltaLogger found = new DeltaLogger(device);
            lock (m_Lock)
            {
                m_ByDevice[device] = found;
            }
            // The read runs outside the lock because SendCommand can wait up to 10 seconds for an
            // answer.
            bool read = found.ReadInformation();
            DeltaLogger logger = null;
            lock (m_Lock)
            {
                // A logger pulled out while it was read is not reported
                if (read && m_ByDevice.ContainsKey(device))
                {
                    // A logger with no serial number uses the empty-string key, so all such
                    // loggers share one entry.
                    string serial = found.Config.LoggerInformation.SerialNumber.Value ?? string.Empty;
                    // An earlier logger is reused only if it is disconnected; if it is still
                    // connected, the new logger replaces it in the map.
                    if (m_BySerial.TryGetValue(serial, out logger) && !logger.IsConnected)
                    {
                        // The old object takes over the new session and Config, so holders of it
                        // keep working, and found is dropped.
                        logger.Attach(found);
                    }
                    else
                    {
                        logger = found;
                        m_BySerial[serial] = found;
                    }
                    m_ByDevice[device] = logger;
                    m_Reported.Add(device);
                }
            }
            LoggerConnectedDelegate handler = LocalLoggerDetected;
            if (logger != null && handler != null)
            {
                handler(this, new LoggerConnectedEventArgs(logger));
            }
        }
    }
}
