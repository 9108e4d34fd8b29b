using System;

namespace Valmebex.Communications.USB
{
    public delegate void CommsEventDelegate(object sender, string message, MessageType type);

    /// <summary>
    /// One place where every USB session reports what it is doing, for logging
    /// </summary>
    public static class USBEvents
    {
        public static event CommsEventDelegate CommsEventOccured;

        public static void NotifyCommsEventOccured(object sender, string message, MessageType type)
        {
            CommsEventDelegate handler = CommsEventOccured;
            if (handler != null)
            {
                handler(sender, message, type);
            }
        }
    }
}
