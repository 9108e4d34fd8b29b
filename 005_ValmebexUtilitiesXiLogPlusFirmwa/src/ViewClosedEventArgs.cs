using System;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater {
    /// <summary>
    /// Event Args for the Closed event.
    /// </summary>
    public class ViewClosedEventArgs : EventArgs {
    }
}
