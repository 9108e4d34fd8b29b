/*
 * Wraps the native calls that find, open and drive a USB device through WinUSB. GetDevicePaths
 * asks SetupAPI for the paths of present devices exposing an interface. InitialiseDevice opens one
 * with CreateFile and hands the file handle to WinUsb_Initialize, and every other method works on
 * the interface handle that call returns. Pipe descriptions come from alternate setting 0 and
 * writes are synchronous. Reads either go synchronously into a managed array or overlapped into
 * unmanaged memory, waited on with an event. The caller keeps both handles and decides when to
 * release them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Valmebex.Communications.USB
{
    /// <summary>
    /// The calls into winusb.dll, kernel32.dll and setupapi.dll that open a device, describe it and move data on its pipes
    /// </summary>
    public partial class WinUSB
    {
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        /// <summary>
        /// FILE_SHARE_READ (1) and FILE_SHARE_WRITE (2) together.
        /// </summary>
        private const uint FILE_SHARE_READ_WRITE = 0x00000003;
        private const uint OPEN_EXISTING = 3;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;
        private const uint FILE_FLAG_OVERLAPPED = 0x40000000;
        /// <summary>
        /// Information type for WinUsb_QueryDeviceInformation that returns the device speed in one
        /// byte.
        /// </summary>
        private const uint DEVICE_SPEED = 1;
        private const uint DIGCF_PRESENT = 0x02;
        /// <summary>
        /// Together these list only devices present now, matched by device interface class rather
        /// than by setup class.
        /// </summary>
        private const uint DIGCF_DEVICEINTERFACE = 0x10;
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// Mirrors SP_DEVICE_INTERFACE_DATA. Size must hold the marshalled size before enumeration,
        /// and the pointer-sized Reserved field makes that size differ between 32-bit and 64-bit
        /// processes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SpDeviceInterfaceData
        {
            public int Size;
            public Guid InterfaceClassGuid;
            public int Flags;
            public IntPtr Reserved;
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why an open failed.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFileA", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll")]
        private static extern int CloseHandle(IntPtr handle);

        [DllImport("winusb.dll")]
        private static extern int WinUsb_Initialize(IntPtr deviceHandle, out IntPtr interfaceHandle);

        [DllImport("winusb.dll")]
        private static extern int WinUsb_QueryDeviceInformation(IntPtr interfaceHandle, uint informationType, ref uint bufferLength, out byte buffer);

        [DllImport("winusb.dll")]
        private static extern int WinUsb_QueryInterfaceSettings(IntPtr interfaceHandle, byte alternateInterfaceNumber, out UsbInterfaceDescriptor usbAltInterfaceDescriptor);

        [DllImport("winusb.dll")]
        private static extern int WinUsb_QueryPipe(IntPtr interfaceHandle, byte alternateInterfaceNumber, byte pipeIndex, out UsbPipeInformation pipeInformation);

        [DllImport("winusb.dll", SetLastError = true)]
        private static extern int WinUsb_WritePipe(IntPtr interfaceHandle, byte pipeId, byte[] buffer, uint bufferLength, out uint lengthTransferred, IntPtr overlapped);

        [DllImport("winusb.dll", SetLastError = true)]
        private static extern int WinUsb_ReadPipe(IntPtr interfaceHandle, byte pipeId, byte[] buffer, uint bufferLength, out uint lengthTransferred, IntPtr overlapped);

        /// <summary>
        /// This overload takes an unmanaged buffer, which stays at one address while an overlapped
        /// read is still pending; the array overload serves the synchronous read.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true)]
        private static extern int WinUsb_ReadPipe(IntPtr interfaceHandle, byte pipeId, IntPtr buffer, uint bufferLength, out uint lengthTransferred, IntPtr overlapped);

        /// <summary>
        /// A nonzero wait blocks until the overlapped operation has finished.
        /// </summary>
        [DllImport("winusb.dll")]
        private static extern int WinUsb_GetOverlappedResult(IntPtr interfaceHandle, IntPtr overlapped, out uint lengthTransferred, int wait);

        [DllImport("winusb.dll")]
        private static extern int WinUsb_ResetPipe(IntPtr interfaceHandle, byte pipeId);

        [DllImport("winusb.dll")]
        private static extern int WinUsb_FlushPipe(IntPtr interfaceHandle, byte pipeId);

        [DllImport("winusb.dll")]
        private static extern int WinUsb_AbortPipe(IntPtr interfaceHandle, byte pipeId);

        [DllImport("setupapi.dll")]
        private static extern IntPtr SetupDiGetClassDevsA(ref Guid classGuid, IntPtr enumerator, IntPtr parent, uint flags);

        [DllImport("setupapi.dll")]
        private static extern int SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid, uint memberIndex, ref SpDeviceInterfaceData deviceInterfaceData);

        [DllImport("setupapi.dll")]
        private static extern int SetupDiGetDeviceInterfaceDetailA(IntPtr deviceInfoSet, ref SpDeviceInterfaceData deviceInterfaceData, IntPtr detail, uint detailSize, out uint requiredSize, IntPtr deviceInfoData);

        [DllImport("setupapi.dll")]
        private static extern int SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        /// <summary>
        /// Lists the paths of the present devices that expose the given device interface
        /// </summary>
        public static List<string> GetDevicePaths(Guid interfaceGuid)
        {
            List<string> paths = new List<string>();
            // Returns INVALID_HANDLE_VALUE on failure, in which case the empty list is returned.
            IntPtr deviceInfoSet = SetupDiGetClassDevsA(ref interfaceGuid, IntPtr.Zero, IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
            if (deviceInfoSet == INVALID_HANDLE_VALUE)
            {
                return paths;
            }
            SpDeviceInterfaceData interfaceData = new SpDeviceInterfaceData();
            interfaceData.Size = Marshal.SizeOf(interfaceData);
            // The member index grows from 0 until enumeration returns 0, which happens at once
            // when no device matches.
            for (uint index = 0; SetupDiEnumDeviceInterfaces(deviceInfoSet, IntPtr.Zero, ref interfaceGuid, index, ref interfaceData) != 0; index++)
            {
                uint requiredSize;
                // This first call passes no buffer and only reports the size needed for the detail
                // structure with its path.
                SetupDiGetDeviceInterfaceDetailA(deviceInfoSet, ref interfaceData, IntPtr.Zero, 0, out requiredSize, IntPtr.Zero);
                IntPtr detail = Marshal.AllocHGlobal((int)requiredSize);
                try
                {
                    // cbSize of SP_DEVICE_INTERFACE_DETAIL_DATA_A: the DWORD and one character, padded on 64-bit
                    Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 5);
                    if (SetupDiGetDeviceInterfaceDetailA(deviceInfoSet, ref interfaceData, detail, requiredSize, out requiredSize, IntPtr.Zero) != 0)
                    {
                        // The path follows the 4-byte cbSize field.
                        paths.Add(Marshal.PtrToStringAnsi(new IntPtr(detail.ToInt64() + 4)));
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(detail);
                }
            }
            // The device list is freed only after all interfaces are read; each detail buffer is
            // freed in its own iteration.
            SetupDiDestroyDeviceInfoList(deviceInfoSet);
            return paths;
        }

        /// <summary>
        /// Opens the device file and initialises WinUSB on it
        /// </summary>
        /// <returns>True if both handles were obtained</returns>
        public static bool InitialiseDevice(string devicePath, ref IntPtr deviceHandle, ref IntPtr fileHandle)
        {
            // The overlapped flag lets the read methods pass an OVERLAPPED structure on this
            // handle. OPEN_EXISTING fails rather than creating anything when the path is gone.
            fileHandle = CreateFile(devicePath, GENERIC_READ | GENERIC_WRITE, FILE_SHARE_READ_WRITE, IntPtr.Zero, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL | FILE_FLAG_OVERLAPPED, IntPtr.Zero);
            if (fileHandle == INVALID_HANDLE_VALUE || fileHandle == IntPtr.Zero)
            {
                fileHandle = IntPtr.Zero;
                return false;
            }
            // On failure the already opened file handle is closed and both handles are zeroed, so
            // a false result leaves nothing to release.
            if (WinUsb_Initialize(fileHandle, out deviceHandle) == 0)
            {
                CloseHandle(fileHandle);
                fileHandle = IntPtr.Zero;
                deviceHandle = IntPtr.Zero;
                return false;
            }
            return true;
        }

        /// <summary>
        /// A device that has gone away no longer answers a query of its speed
        /// </summary>
        public static bool CheckDeviceConnection(IntPtr deviceHandle)
        {
            uint length = 1;
            byte speed;
            // Only the call's success is used; the speed byte is discarded.
            return WinUsb_QueryDeviceInformation(deviceHandle, DEVICE_SPEED, ref length, out speed) != 0;
        }

        public static DeviceSpeed QueryDeviceSpeed(IntPtr deviceHandle)
        {
            uint length = 1;
            byte speed = 0;
            WinUsb_QueryDeviceInformation(deviceHandle, DEVICE_SPEED, ref length, out speed);
            // The single byte written by the query is cast straight to DeviceSpeed.
            return (DeviceSpeed)speed;
        }

        public static bool QueryDeviceInterface(IntPtr deviceHandle, ref UsbInterfaceDescriptor interfaceDescriptor)
        {
            // Only alternate setting 0 is read.
            return WinUsb_QueryInterfaceSettings(deviceHandle, 0, out interfaceDescriptor) != 0;
        }

        /// <summary>
        /// Describes the pipe at the given index; the top bit of its id gives its direction
        /// </summary>
        public static bool QueryPipeInformation(IntPtr deviceHandle, byte pipeIndex, ref UsbPipeInformation pipeInformation)
        {
            bool result = WinUsb_QueryPipe(deviceHandle, 0, pipeIndex, out pipeInformation) != 0;
            // Direction is set even when the query failed; for example, id 0x81 is In and 0x02 is
            // Out.
            pipeInformation.Direction = (pipeInformation.PipeId & 0x80) != 0 ? PipeDirection.In : PipeDirection.Out;
            return result;
        }

        public static bool WriteToBulkPipe(IntPtr deviceHandle, UsbPipeInformation pipeInformation, byte[] data, ref long lengthTransferred)
        {
            uint transferred;
            // A null OVERLAPPED makes the write block until it completes; lengthTransferred
            // receives the count the driver reports.
            bool result = WinUsb_WritePipe(deviceHandle, pipeInformation.PipeId, data, (uint)data.Length, out transferred, IntPtr.Zero) != 0;
            lengthTransferred = transferred;
            return result;
        }

        /// <summary>
        /// Reads once from the pipe
        /// </summary>
        /// <returns>The bytes transferred, an empty array when none were</returns>
        public static byte[] ReadFromBulkPipeSynchronous(IntPtr deviceHandle, UsbPipeInformation pipeInformation, long bufferLength)
        {
            byte[] buffer = new byte[bufferLength];
            uint transferred;
            // A failed read counts as zero bytes, so Trim returns an empty array.
            if (WinUsb_ReadPipe(deviceHandle, pipeInformation.PipeId, buffer, (uint)bufferLength, out transferred, IntPtr.Zero) == 0)
            {
                transferred = 0;
            }
            return Trim(buffer, transferred);
        }

        /// <summary>
        /// Reads once from the pipe with overlapped IO, waiting for a pending read to complete
        /// </summary>
        /// <returns>The bytes transferred, an empty array when none were</returns>
        public static byte[] ReadFromBulkPipeOverlapped(IntPtr deviceHandle, UsbPipeInformation pipeInformation, long bufferLength)
        {
            // Both the data buffer and the OVERLAPPED live in unmanaged memory because the driver
            // may write to them after WinUsb_ReadPipe returns while the read is pending.
            IntPtr buffer = Marshal.AllocHGlobal((int)bufferLength);
            IntPtr overlapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(System.Threading.NativeOverlapped)));
            try
            {
                using (System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false))
                {
                    System.Threading.NativeOverlapped state = new System.Threading.NativeOverlapped();
                    // The event is signalled when the read completes; the using block keeps it
                    // alive until the wait below has returned.
                    state.EventHandle = done.SafeWaitHandle.DangerousGetHandle();
                    Marshal.StructureToPtr(state, overlapped, false);
                    uint transferred;
                    if (WinUsb_ReadPipe(deviceHandle, pipeInformation.PipeId, buffer, (uint)bufferLength, out transferred, overlapped) == 0)
                    {
                        // The last error is read straight after the failed call. IO pending means
                        // the read was queued and GetOverlappedResult waits for it; any other
                        // error, or a failed wait, yields an empty array.
                        if (Marshal.GetLastWin32Error() != (int)OverlappedIOState.IOPending ||
                            WinUsb_GetOverlappedResult(deviceHandle, overlapped, out transferred, 1) == 0)
                        {
                            transferred = 0;
                        }
                    }
                    byte[] data = new byte[transferred];
                    Marshal.Copy(buffer, data, 0, (int)transferred);
                    return data;
                }
            }
            finally
            {
                // Freed on every exit, including an exception, after the copy out of the buffer
                // has been made.
                Marshal.FreeHGlobal(overlapped);
                Marshal.FreeHGlobal(buffer);
            }
        }

        private static byte[] Trim(byte[] buffer, uint length)
        {
            // Copies the first length bytes: 10 transferred into a 64-byte buffer give a 10-byte
            // array.
            byte[] data = new byte[length];
            Array.Copy(buffer, data, length);
            return data;
        }
    }
}
