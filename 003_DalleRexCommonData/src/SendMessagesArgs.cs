using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Contains the list of messages given to SendMessages
    /// </summary>
    /// <typeparam name="TMessageType"></typeparam>
    public class SendMessagesArgs<TMessageType> where TMessageType : MessageBase
    {
        
        public TMessageType[] Messages { get; private set; }
        
        public SendMessagesArgs(IEnumerable<TMessageType> messages)
        {
            List<TMessageType> msgListCopy = new List<TMessageType>(messages);
            this.Messages = msgListCopy.ToArray();
        }
    }

    /// <summary>
    /// Returned by FailTransmit to indicate reason and index of message that failed to transmit in SendMessages
    /// </summary>
    public class MessageFailDescription
    {
        /// <summary>
        /// Index of message that failed in array of messages passed to SendMessages
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Reason message failed on transmission
        /// </summary>
        public MessageFailReason Reason { get; private set; }

        public MessageFailDescription(int index, MessageFailReason reason)
        {
            this.Index = index;
            this.Reason = reason;
        }
    }
}
