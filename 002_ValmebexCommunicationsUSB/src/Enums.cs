/*
 * Enumerations for the USB layer: connection changes, log detail levels, kinds of queued output,
 * whose distinct bit values let kinds be combined, and operation results.
 */
using System;

namespace Valmebex.Communications.USB
{
    public enum ConnectionAction
    {
        Connected = 0,
        Disconnected = 1
    }

    public enum MessageType
    {
        Basic = 0,
        Detailed = 1,
        Data = 2
    }

    [Flags]
    public enum OutputType
    {
        Data = 1,
        Prompt = 2,
        Response = 4,
        Echo = 8
    }

    public enum USBResult
    {
        Success = 0,
        Timeout = 1,
        Error = 2,
        LoggerDisconnected = 3
    }
}
