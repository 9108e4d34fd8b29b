using System;
using Microsoft.Win32.SafeHandles;

namespace Valmebex.Communications.USB
{
    /// <summary>
    /// Represents a USB pipe, containing functions all pipes have
    /// </summary>
    /// <remarks>These methods are not thread safe!</remarks>
    public class WinUSBPipe
    {
        private UsbPipeInformation _pipeInformation;
        
        /// <summary>
        /// Device Handle pipe is associated with
        /// </summary>
        /// <remarks>This value is unsafe its assumed validity is not checked</remarks>
        private IntPtr _deviceHandle;

        /// <summary>
        /// Generates a new WinUSBPipe instance
        /// </summary>
        /// <param name="deviceHandle">The device handle associated with this pipe</param>
        /// <param name="pipeInformation">The <see cref="UsbPipeInformation"/> structure for this pipe</param>
        internal WinUSBPipe(IntPtr deviceHandle, UsbPipeInformation pipeInformation)
        {
            this._deviceHandle = deviceHandle;
            this._pipeInformation = pipeInformation;
        }

        /// <summary>
        /// Gets the underlying <see cref="_pipeInformation"/> structure
        /// </summary>
        public UsbPipeInformation PipeInformation
        {
            get
            {
                return _pipeInformation;
            }
            protected set
            {
                _pipeInformation = value;
            }
        }

        /// <summary>
        /// Gets or sets the device handle associated with this pipe
        /// </summary>
        /// <seealso cref="_deviceHandle"/>
        public IntPtr DeviceHandle
        {
            get
            {
                return _deviceHandle;
            }
            protected set
            {
                _deviceHandle = value;
            }
        }

        /// <summary>
        /// Resets this pipe
        /// </summary>
        /// <returns>True if the pipe is successfully reset</returns>
        public bool ResetPipe()
        {
            return WinUSB.ResetPipe(_deviceHandle, _pipeInformation);
        }

        /// <summary>
        /// Flushes this pipe, emptying the inbuffers
        /// </summary>
        /// <returns>True if the pipe is successfully flushed</returns>
        public bool FlushPipe()
        {
            return WinUSB.FlushPipe(_deviceHandle, _pipeInformation);
        }

        /// <summary>
        /// Aborts this pipe
        /// </summary>
        /// <returns>True if the pipe was aborted successfully</returns>
        public bool AbortPipe()
        {
            return WinUSB.AbortPipe(_deviceHandle, _pipeInformation);
        }
    }
}
