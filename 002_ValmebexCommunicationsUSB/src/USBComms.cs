/*
 * The USB communications class: the one place that opens devices as USBDevice sessions. A polling
 * thread lists the paths of the devices that show the device interface and carry the VID and PID,
 * opens each new one, and reports it Connected; a device whose session notices it gone, or whose path
 * is no longer listed, is reported Disconnected, and is opened anew when its path comes back.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Valmebex.Communications.USB
{
    public delegate void ConnectionChangedDelegate(USBComms sender, USBDevice device, ConnectionAction action);

    public class USBComms
    {
        private const int POLL_INTERVAL = 250;

        private readonly Guid m_InterfaceGuid;
        private readonly string m_VendorID;
        private readonly string m_ProductID;
        private readonly Dictionary<string, USBDevice> m_Devices = new Dictionary<string, USBDevice>();
        private readonly ManualResetEvent m_StopEvent = new ManualResetEvent(false);
        private Thread m_PollThread;

        public event ConnectionChangedDelegate ConnectionChanged;

        /// <param name="vendorID">VID in hex without VID_, or null for any</param>
        /// <param name="productID">PID in hex without PID_, or null for any</param>
        public USBComms(Guid interfaceGuid, string vendorID, string productID)
        {
            m_InterfaceGuid = interfaceGuid;
            m_VendorID = vendorID;
            m_ProductID = productID;
        }

        /// <summary>
        /// The sessions of the devices that are connected now
        /// </summary>
        public List<USBDevice> Devices
        {
            get
            {
                lock (m_Devices)
                {
                    return new List<USBDevice>(m_Devices.Values);
                }
            }
        }

        public void Start()
        {
            if (m_PollThread != null)
            {
                return;
            }
            m_StopEvent.Reset();
            m_PollThread = new Thread(PollLoop);
            m_PollThread.Name = "USB device detection";
            m_PollThread.IsBackground = true;
            m_PollThread.Start();
        }

        /// <summary>
        /// Ends detection and closes every session
        /// </summary>
        public void Stop()
        {
            if (m_PollThread == null)
            {
                return;
            }
            m_StopEvent.Set();
            m_PollThread.Join();
            m_PollThread = null;
            foreach (USBDevice device in Devices)
            {
                device.Disconnected -= Device_Disconnected;
                device.Stop();
            }
            lock (m_Devices)
            {
                m_Devices.Clear();
            }
        }

        private void PollLoop()
        {
            do
            {
                Poll();
            }
            while (!m_StopEvent.WaitOne(POLL_INTERVAL));
        }

        private void Poll()
        {
            List<string> paths = WinUSB.GetDevicePaths(m_InterfaceGuid).FindAll(p => WinUSBDevice.CheckIDs(p, m_VendorID, m_ProductID));
            foreach (string path in paths)
            {
                bool known;
                lock (m_Devices)
                {
                    known = m_Devices.ContainsKey(path);
                }
                if (!known)
                {
                    WinUSBDevice winUSBDevice = WinUSBDevice.InitialiseDevice(path);
                    if (winUSBDevice != null)
                    {
                        USBDevice device = new USBDevice(winUSBDevice);
                        lock (m_Devices)
                        {
                            m_Devices[path] = device;
                        }
                        device.Disconnected += Device_Disconnected;
                        USBEvents.NotifyCommsEventOccured(this, "Device connected: " + path, MessageType.Basic);
                        OnConnectionChanged(device, ConnectionAction.Connected);
                    }
                }
            }
            foreach (USBDevice device in Devices)
            {
                if (!paths.Contains(device.WinUSBDevice.Path))
                {
                    device.DisconnectDevice();
                }
            }
        }

        private void Device_Disconnected(USBDevice device)
        {
            bool removed;
            lock (m_Devices)
            {
                USBDevice current;
                removed = m_Devices.TryGetValue(device.WinUSBDevice.Path, out current) && current == device && m_Devices.Remove(device.WinUSBDevice.Path);
            }
            if (removed)
            {
                USBEvents.NotifyCommsEventOccured(this, "Device disconnected: " + device.WinUSBDevice.Path, MessageType.Basic);
                OnConnectionChanged(device, ConnectionAction.Disconnected);
            }
        }

        private void OnConnectionChanged(USBDevice device, ConnectionAction action)
        {
            ConnectionChangedDelegate handler = ConnectionChanged;
            if (handler != null)
            {
                handler(this, device, action);
            }
        }
    }
}
