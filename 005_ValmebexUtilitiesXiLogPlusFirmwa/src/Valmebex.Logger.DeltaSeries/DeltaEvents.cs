/*
 * Delegate and argument types for the manager's two logger events. Each argument class only
 * carries the DeltaLogger passed to its constructor.
 */
using System;

namespace Valmebex.Logger.DeltaSeries
{
    public delegate void LoggerConnectedDelegate(object sender, LoggerConnectedEventArgs e);

    /// <summary>
    /// Raised by DeltaManager with ConnectionChangedEventArgs when a logger it has reported is
    /// pulled out.
    /// </summary>
    public delegate void LoggerStateChangedDelegate(object sender, ConnectionChangedEventArgs e);

    public class LoggerConnectedEventArgs : EventArgs
    {
        public LoggerConnectedEventArgs(DeltaLogger changedLogger)
        {
            ChangedLogger = changedLogger;
        }

        public DeltaLogger ChangedLogger { get; private set; }
    }

    public class ConnectionChangedEventArgs : EventArgs
    {
        public ConnectionChangedEventArgs(DeltaLogger changedLogger)
        {
            ChangedLogger = changedLogger;
        }

        public DeltaLogger ChangedLogger { get; private set; }
    }
}
