using System;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater {
    /// <summary>
    /// Event Args for the Displayed event.
    /// </summary>
    public class ViewDisplayedEventArgs : EventArgs {
    }
}
