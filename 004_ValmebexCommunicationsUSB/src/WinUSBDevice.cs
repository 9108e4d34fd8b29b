using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32.SafeHandles;

namespace Valmebex.Communications.USB
{
    /// <summary>
    /// Represents a WinUSB device 
    /// </summary>
    /// <remarks> Use the static method <see cref="InitialiseDevice"/> to generate an instance of this class</remarks>
    /// <seealso cref="InitialiseDevice" />
    public class WinUSBDevice:IDisposable
    {
        private bool _handleOpen;
        /// <summary>
        /// Handle to the WinUSB device object
        /// </summary>
        private IntPtr _deviceHandle;

        /// <summary>
        /// Handle to the file object
        /// </summary>
        private IntPtr _fileHandle;

        /// <summary>
        /// Vendor ID string
        /// </summary>
        private String _vid;

        /// <summary>
        /// Product ID string
        /// </summary>
        private String _pid;

        /// <summary>
        /// Device file path
        /// </summary>
        private String _devicePath;

        /// <summary>
        /// Device speed, low/full/high
        /// </summary>
        /// <seealso cref="DeviceSpeed"/>
        private DeviceSpeed _deviceSpeed;

        /// <summary>
        /// Device Interface/Configuration descriptor
        /// </summary>
        /// <seealso cref="UsbInterfaceDescriptor"/>
        private UsbInterfaceDescriptor _interfaceDescriptor;

        /// <summary>
        /// Device pipe array
        /// </summary>
        /// <seealso cref="UsbPipeInformation"/>
        private WinUSBPipe[] _pipeInformation;

        /// <summary>
        /// Regex filter for device hw ids, example case-blind "VID_([0-9A-F]+).??(?:PID_)([0-9A-F]+)"
        /// </summary>
        static String _IDRegex = @"(?:VID|vid)_([0-9A-Fa-f]+).??(?:PID|pid)_([0-9A-Fa-f]+)";

        [DllImport("winusb.dll")]
        private static extern int WinUsb_Free(IntPtr interfaceHandle);

        [DllImport("kernel32.dll")]
        private static extern void SetLastError(uint errorCode);

        [DllImport("kernel32.dll")]
        private static extern uint GetLastError();

        [DllImport("kernel32.dll")]
        private static extern int CloseHandle(IntPtr handle);

        /// <summary>
        /// Create an instance of this class
        /// </summary>
        /// <param name="devicePath">The device file path with which to initalise the device</param>
        /// <returns>An instance of this class if successful, null (Nothing) if not</returns>
        /// <seealso cref="ReopenDevice(String)"/>
        /// <seealso cref="ParseDevicePath"/>
        /// <seealso cref="DevicePath"/>
        /// <seealso cref="VendorID"/>
        /// <seealso cref="ProductID"/>
        public static WinUSBDevice InitialiseDevice(String devicePath)
        {
            WinUSBDevice newDevice;
            IntPtr deviceHandle = new IntPtr();
            IntPtr fileHandle = new IntPtr();

            if (WinUSB.InitialiseDevice(devicePath, ref deviceHandle, ref fileHandle))
            {
                if (deviceHandle != IntPtr.Zero)
                {
                    newDevice = new WinUSBDevice(deviceHandle, fileHandle, devicePath);
                    if (newDevice.ParseDevicePath(devicePath))
                    {
                        return newDevice;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Checks the device path to see if it contains the specified VID and PID
        /// </summary>
        /// <param name="devicePath">The path to check against</param>
        /// <param name="vendorID">VID, in case-insensitive hex format without VID_</param>
        /// <param name="productID">PID, in case-insensitive hex format without PID_</param>
        /// <returns>True if devicePath contains both IDs, false if not</returns>
        /// <remarks>You may specify vid/pid as null in which case that check is assumed true</remarks>
        /// <seealso cref="VendorID"/>
        /// <seealso cref="ProductID"/>
        public static bool CheckIDs(String devicePath, String vendorID, String productID)
        {
            Match m = Regex.Match(devicePath.ToUpper(), _IDRegex);
            if (m.Success)
            {
                if (vendorID != null)
                {
                    if (vendorID.ToUpper() != m.Groups[1].Value)
                    {
                        return false;
                    }
                }
                if (productID != null)
                {
                    if (productID.ToUpper() != m.Groups[2].Value)
                    {
                        return false; 
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the device is still conected to the host system
        /// </summary>
        /// <returns>True if the device is connected</returns>
        public bool CheckDeviceConnection()
        {
            if (!_handleOpen)
            {
                return false;
            }

            return WinUSB.CheckDeviceConnection(_deviceHandle);
        }

        /// <summary>
        /// Gets the device file path associated with this device
        /// </summary>
        public String Path
        {
            get
            {
                return _devicePath;
            }
        }

        /// <summary>
        /// Gets the VID of this device
        /// </summary>
        public String VendorID
        {
            get
            {
                return _vid;
            }
        }

        /// <summary>
        /// Gets the PID of this device
        /// </summary>
        public String ProductID
        {
            get
            {
                return _pid;
            }
        }

        /// <summary>
        /// Gets the WinUSB handle with which this class is associated
        /// </summary>
        /// <remarks>Do not use this Handle once this class has been closed or disposed of; undefined behaviour may occur.</remarks>
        /// <seealso cref="Close"/>
        /// <seealso cref="Dispose(Boolean)"/>
        public IntPtr Handle
        {
            get
            {
                return _deviceHandle;
            }
        }

        /// <summary>
        /// Gets the interface descriptor for this device
        /// </summary>
        /// <seealso cref="UsbInterfaceDescriptor"/>
        public UsbInterfaceDescriptor InterfaceDescription
        {
            get
            {
                return _interfaceDescriptor;
            }
        }

        /// <summary>
        /// Gets the pipes for this device
        /// </summary>
        /// <seealso cref="WinUSBPipe"/>
        /// <returns>An independant copy of the pipe information for this device</returns>
        public WinUSBPipe[] Pipes
        {
            get
            {
                return (WinUSBPipe[])_pipeInformation.Clone();
            }
        }

        /// <summary>
        /// Gets the device speed
        /// </summary>
        /// <seealso cref="DeviceSpeed"/>
        public DeviceSpeed DeviceSpeed
        {
            get
            {
                return _deviceSpeed;
            }
        }

        /// <summary>
        /// Called after a device has been reset or configured to retrieve the device descriptor, pipes and other information
        /// </summary>
        public void RequeryDeviceInformation()
        {
            this._deviceSpeed = WinUSB.QueryDeviceSpeed(_deviceHandle);
            WinUSB.QueryDeviceInterface(_deviceHandle, ref this._interfaceDescriptor);
            UsbPipeInformation info = new UsbPipeInformation();
            WinUSBPipe[] pipes = new WinUSBPipe[this._interfaceDescriptor.NumEndpoints];
            for (int i = 0; i < this._interfaceDescriptor.NumEndpoints; i++)
            {
                WinUSB.QueryPipeInformation(_deviceHandle, (byte)i, ref info);
                switch (info.PipeType)
                {
                    case UsbPipeType.Control:
                    case UsbPipeType.Isochronous:
                    case UsbPipeType.Interrupt:
                        pipes[i] = new WinUSBPipe(_deviceHandle, info);
                        break;
                    case UsbPipeType.Bulk:
                        pipes[i] = new WinUSBBulkPipe(_deviceHandle, info);
                        break;
                }
            }
            this._pipeInformation = pipes;
        }

        /// <summary>
        /// Reopens the class after it been closed
        /// </summary>
        /// <param name="newPath">The device file path to use when reopening</param>
        /// <returns>True if the class was successfully reopened, false if not</returns>
        /// <seealso cref="InitialiseDevice"/>
        /// <seealso cref="Close"/>
        /// <seealso cref="Dispose(Boolean)"/>
        public bool ReopenDevice(String newPath)
        {
            if (!WinUSB.InitialiseDevice(newPath, ref _deviceHandle, ref _fileHandle))
            {
                _deviceHandle = IntPtr.Zero;
                return false;
            }
            this._devicePath = newPath;
            this._handleOpen = true;
            // the pipes and their IDs are those of the new handle
            RequeryDeviceInformation();
            return true;
        }

        /// <summary>
        /// Reopens the class after it been closed
        /// </summary>
        /// <returns>True if the class was successfully reopened, false if not</returns>
        /// <seealso cref="ReopenDevice(String)"/>
        /// <seealso cref="Close"/>
        public bool ReopenDevice()
        {
            if (!WinUSB.InitialiseDevice(this._devicePath, ref this._deviceHandle, ref this._fileHandle))
            {
                _deviceHandle = IntPtr.Zero;
                _fileHandle = IntPtr.Zero;
                return false;
            }
            this._handleOpen = true;
            // the pipes and their IDs are those of the new handle
            RequeryDeviceInformation();
            return true;
        }

        /// <summary>
        /// Closes this class, freeing the handles and freeing the memory it is using
        /// </summary>
        /// <returns>True if closed successfully, false if not</returns>
        /// <remarks>Once this has been called any variables that relied on <see cref="Handle"/> will no longer be valid</remarks>
        /// <seealso cref="Dispose(Boolean)"/>
        public bool Close()
        {
            if (this._handleOpen)
            {
                for (int i = 0; i < this._interfaceDescriptor.NumEndpoints; i++)
                {
                    _pipeInformation[i].AbortPipe();
                }

                SetLastError(0);
                if (WinUsb_Free(_deviceHandle) != 0)
                {
                    GetLastError();
                    if (CloseHandle(_fileHandle) == 0)
                    {
                        return false;
                    }
                    this._handleOpen = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Class deconstructor
        /// </summary>
        /// <seealso cref="Close"/>
        /// <seealso cref="Dispose(Boolean)"/>
        ~WinUSBDevice()
        {
            Close();
        }

        /// <summary>
        /// Internal constructor, after the Wrapper Methods have successfully initialised a device
        /// </summary>
        /// <param name="deviceHandle">The device handle</param>
        /// <param name="fileHandle">Device file handle</param>
        /// <param name="devicePath">Device file path</param>
        internal WinUSBDevice(IntPtr deviceHandle, IntPtr fileHandle, String devicePath)
        {
            this._deviceHandle = deviceHandle;
            this._fileHandle = fileHandle;
            this._devicePath = devicePath;
            RequeryDeviceInformation();
            this._handleOpen = true;
        }

        /// <summary>
        /// Parses the device path to extract VID and PID
        /// </summary>
        /// <param name="devicePath">The path to parse</param>
        /// <returns>True if both values are successfully found, false if not</returns>
        private bool ParseDevicePath(String devicePath)
        {
            Match m = Regex.Match(devicePath.ToUpper(), _IDRegex);
            if (m.Success)
            {
                this._vid = m.Groups[1].Value;
                this._pid = m.Groups[2].Value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Implements IDisposable pattern
        /// </summary>
        /// <param name="disposing">The only time you should set this to false is when Dispose is called by the deconstructor with which to make sure
        /// anything happens in this class</param>
        /// <seealso cref="Close"/>
        /// <seealso cref="Dispose" />
        protected virtual void Dispose(bool disposing)
        {
            this.Close();
        }

        /// <summary>
        /// IDisposbale patter implementation
        /// </summary>
        /// <seealso cref="Close"/>
        /// <seealso cref="Dispose(bool)"/>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Status of overlapped IO when a read or write times out
    /// </summary>
    public enum OverlappedIOState
    {
        NotEnoughMemory = 8,
        IOPending = 997,
        InvalidHandle = 6,
        Timeout = 121
    }
}
