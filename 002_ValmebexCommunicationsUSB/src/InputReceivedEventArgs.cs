using System;

namespace Valmebex.Communications.USB
{
    /// <summary>
    /// Text that a USB session read, echoed or simulated, with the time it was queued
    /// </summary>
    public class InputReceivedEventArgs : EventArgs
    {
        public InputReceivedEventArgs(DateTime timeStamp, string data, OutputType type)
        {
            TimeStamp = timeStamp;
            Data = data;
            Type = type;
        }

        public DateTime TimeStamp { get; private set; }

        public string Data { get; private set; }

        public OutputType Type { get; private set; }

        /// <summary>
        /// False for text that the session simulated
        /// </summary>
        public bool FromDevice { get; set; }
    }
}
