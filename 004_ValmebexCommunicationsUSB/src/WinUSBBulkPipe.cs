using System;
using Microsoft.Win32.SafeHandles;

namespace Valmebex.Communications.USB
{
    /// <summary>
    /// Represents a WinUSB bulk pipe, containing specifics functions for reading from and writing to bulk endpoints
    /// </summary>
    public class WinUSBBulkPipe : WinUSBPipe
    {
        private Object _writeLock;
        private Object _readLock;

        /// <summary>
        /// Generates a new WinUSBBulkPipe instance
        /// </summary>
        /// <param name="deviceHandle"> The device handle this pipe is associated with</param>
        /// <param name="pipeInformation">The <see cref="UsbPipeInformation"/> structure describing this pipe</param>
        public WinUSBBulkPipe(IntPtr deviceHandle, UsbPipeInformation pipeInformation) : base(deviceHandle, pipeInformation)
        {
            _writeLock = new Object();
            _readLock = new Object();
        }

        /// <summary>
        /// Writes the given data to a bulk pipe, using locking to prevent simultaneous writes to this pipe
        /// </summary>
        /// <param name="dataToWrite">The data to write to the pipe</param>
        /// <returns>True if the write is suceceful, false if not</returns>
        public bool WriteToPipe(byte[] dataToWrite)
        {
            lock (_writeLock)
            {
                long lengthTransferred = 0;
                return WinUSB.WriteToBulkPipe(base.DeviceHandle, base.PipeInformation, dataToWrite, ref lengthTransferred);
            }
        }

        /// <summary>
        /// Writes the given data to a bulk pipe, using locking to prevent simultaneous writes to this pipe
        /// </summary>
        /// <param name="dataToWrite">The data to write to the pipe</param>
        /// <param name="lengthTransfered">A reference parameter that will contain the number of bytes transferred upon function completion</param>
        /// <returns>True if the write is suceceful, false if not</returns>
        /// <remarks>This implementation is not optimal, it makes use of a synchronous function to implement a call that could be asynchronous</remarks>
        public bool WriteToPipe(byte[] dataToWrite, ref long lengthTransfered)
        {
            lock (_writeLock)
            {
                return WinUSB.WriteToBulkPipe(base.DeviceHandle, base.PipeInformation, dataToWrite, ref lengthTransfered);
            }
        }

        /// <summary>
        /// Reads from a bulk pipe, 
        /// generating the buffer size automatically, and
        /// using locking to prevent simultaneous read to this pipe
        /// </summary>
        /// <returns>The data read from the pipe</returns>
        /// <remarks>The amount of data read will depend on the setting for pipe transfer mode IgnoreShortPackets</remarks>
        public byte[] ReadFromPipe()
        {
            // The device documentation refers to the max packet size member as 32 bit
            // Its 16 bits for maximal safeness
            return ReadFromPipe(PipeInformation.MaximumPacketSize);
        }

        /// <summary>
        /// Reads from a  bulk pipe, setting the buffer length and using locking to prevent simultaneous read to this pipe
        /// </summary>
        /// <param name="bufferLength">The amount to read from the device</param>
        /// <returns>The data read from the pipe</returns>
        /// <remarks>The amount of data read will depend on the setting for pipe transfer mode IgnoreShortPackets<br />
        /// This implementation is not optimal, it makes use of a synchronous function to implement a call that could be asynchronous</remarks>
        public byte[] ReadFromPipe(long bufferLength)
        {
            lock (_readLock)
            {
                return WinUSB.ReadFromBulkPipe(base.DeviceHandle, base.PipeInformation, bufferLength, false);
            }
        }
    }
}
