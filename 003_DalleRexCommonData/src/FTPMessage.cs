/*
 * Wraps a message for a logger, identified by serial number, and keeps its content both as UTF-8
 * text and as raw bytes, along with routing fields and a data type. The string constructor chains
 * to the byte constructor with no bytes and the command type, then fills both content forms
 * itself.
 */
using System.Collections.Generic;
using System.Text;

namespace DalleRex.CommonData
{
    public class FTPMessage : MessageBase
    {
        public enum FtpDataType
        {
            LoggedData,
            AlarmData,
            AlarmClearData,
            CommandData,
            Unknown
        }

        /// <summary>
        /// Details stays null until it is set; neither constructor creates the list.
        /// </summary>
        public List<string> Details { get; set; }

        public string SerialNumber { get; private set; }
        public string Source { get; private set; }
        /// <summary>
        /// Destination and Content hide the base class's object-typed properties and store their
        /// values there, casting back to string on read.
        /// </summary>
        public string Destination { get { return (string)base.Destination; } private set { base.Destination = value; } }
        public string Content { get { return (string)base.Content; } private set { base.Content = value; } }
        public byte[] ByteContent { get; private set; }
        public string LoggerType { get; private set; }
        public FtpDataType DataType { get; private set; }
        public string AlarmPrefix { get; private set; }

        /// <summary>
        /// Throws when ByteContent is null, which happens when the byte constructor is given a null
        /// message.
        /// </summary>
        public int Size { get { return this.ByteContent.Length; } }

        /// <summary>
        /// Passing null bytes to the chained constructor skips its decoding step, so the text and
        /// bytes are set here instead; a null message makes GetBytes throw.
        /// </summary>
        public FTPMessage(string serialNumber, string message, string loggertype)
            : this(serialNumber, null, loggertype, FtpDataType.CommandData, string.Empty, string.Empty, string.Empty)
        {
            this.Content = message;
            this.ByteContent = Encoding.UTF8.GetBytes(message);
        }

        public FTPMessage(string serialNumber, byte[] message, string loggertype, FtpDataType dataType, string source, string destination, string alarmPrefix)
        {
            if (message != null)
            {
                this.Content = Encoding.UTF8.GetString(message);
                this.ByteContent = message;
            }
            this.SerialNumber = serialNumber;
            this.Destination = destination;
            this.Source = source;
            this.LoggerType = loggertype;
            this.DataType = dataType;
            this.AlarmPrefix = alarmPrefix;
        }
    } // End Class
} // End Namespace
