using System;

namespace Valmebex.Communications.USB
{
    /// <summary>
    /// Wraps the winUSB API for use in C# projects
    /// </summary>
    public partial class WinUSB
    {
        public static byte[] ReadFromBulkPipe(IntPtr deviceHandle, UsbPipeInformation pipeInformation, long bufferLength, bool useOverlappedIO)
        {
            if (useOverlappedIO)
            {
                return ReadFromBulkPipeOverlapped(deviceHandle, pipeInformation, bufferLength);
            }
            else
            {
                return ReadFromBulkPipeSynchronous(deviceHandle, pipeInformation, bufferLength);
            }
        }

        /// <summary>
        /// Resets the pipe
        /// </summary>
        /// <param name="deviceHandle">The device handle with which this pipe is associated</param>
        /// <param name="pipeInformation">The <see cref="UsbPipeInformation"/> object for this pipe</param>
        /// <returns>True if this pipe has been successfully reset, false if not</returns>
        public static bool ResetPipe(IntPtr deviceHandle, UsbPipeInformation pipeInformation)
        {
            return (WinUsb_ResetPipe(deviceHandle, pipeInformation.PipeId) != 0);
        }

        /// <summary>
        /// Flushes the pipe, emptying all outbuffers
        /// </summary>
        /// <param name="deviceHandle">The device handle with which this pipe is associated</param>
        /// <param name="pipeInformation">The <see cref="UsbPipeInformation"/> object for this pipe</param>
        /// <returns>True if this pipe has been successfully flushed, false if not</returns>
        public static bool FlushPipe(IntPtr deviceHandle, UsbPipeInformation pipeInformation)
        {
            return (WinUsb_FlushPipe(deviceHandle, pipeInformation.PipeId) != 0);
        }

        /// <summary>
        /// Aborts the pipe, emptying all outbuffers after cancelling any pending write operations
        /// </summary>
        /// <param name="deviceHandle">The device handle with which this pipe is associated</param>
        /// <param name="pipeInformation">The <see cref="UsbPipeInformation"/> object for this pipe</param>
        /// <returns>True if this pipe has been successfully aborted, false if not</returns>
        public static bool AbortPipe(IntPtr deviceHandle, UsbPipeInformation pipeInformation)
        {
            return (WinUsb_AbortPipe(deviceHandle, pipeInformation.PipeId) != 0);
        }
    }

    /// <summary>
    /// Device speeds as detected on enumeration
    /// </summary>
    public enum DeviceSpeed
    {
        Full = 2,
        High = 3,
        Low =1
    }

    /// <summary>
    /// Pipe transfer direction as obtained from <see cref="UsbPipeInformation"/>
    /// </summary>
    public enum PipeDirection
    {
        Out = 1, //ONLY FOR OUT PIPES
        In = 0 //ONLY FOR IN PIPES
    }

    /// <summary>
    /// Pipe control policies
    /// </summary>
    public enum PipePolicyType
    {
        ResetPipeOnResume = 9,
        RawIO = 7,
        AutoFlush = 6,
        AllowPartialReads = 5,
        IgnoreShortPackets = 4,
        PipeTransferTimeout = 3,
        AutoClearStall = 2,
        ShortPacketTerminate = 1,
        MaximumTransferSize = 8        
    }

    /// <summary>
    /// USB endpoint type
    /// </summary>
    public enum UsbPipeType
    { 
        Isochronous = 1,
        Bulk = 2,
        Interrupt = 3,
        Control = 0
    }

    /// <summary>
    /// Describes a USB pipe
    /// </summary>
    public struct UsbPipeInformation
    {
        /// <summary>
        /// The USB pipe type for this pipe
        /// </summary>
        public UsbPipeType PipeType;
        
        /// <summary>
        /// The address of this pipe as referenced by the USB host
        /// </summary>
        public byte PipeId;

        /// <summary>
        /// The maximum packet size of this pipe
        /// </summary>
        /// <remarks> The documentation refers to this value as 32 bits but its 16 for maximum safety</remarks>
        public ushort MaximumPacketSize;

        /// <summary>
        /// Polling rate of this pipe
        /// </summary>
        public byte Interval;

        public PipeDirection Direction;
    }

    /// <summary>
    /// Describes a USB interface
    /// </summary>
    public struct UsbInterfaceDescriptor
    {
        /// <summary>
        /// The Descriptor length in bytes
        /// </summary>
        public byte Length;
        
        /// <summary>
        /// The Descriptor type (always 0x04 for interfaces)
        /// </summary>
        public byte DescriptorType;

        public byte InterfaceNumber;
        
        /// <summary>
        /// The alternate setting, used to select an alternate or duplicate structure when the class has been configured 
        /// </summary>
        public byte AlternateSetting;

        /// <summary>
        /// Number of endpoints in this interface 
        /// </summary>
        public byte NumEndpoints;

        /// <summary>
        /// The interface class codes, see USB-IF for specifics
        /// </summary>
        public byte InterfaceClass;

        /// <summary>
        /// The interface sub-class codes, see USB-IF for specifics
        /// </summary>
        public byte InterfaceSubClass;
        
        /// <summary>
        /// The interface protocol code, see USB-IF for specifics
        /// </summary>
        public byte InterfaceProtocol;

        /// <summary>
        /// Index of the string descriptor describing this interface
        /// </summary>
        public byte Interface;
    }
}
