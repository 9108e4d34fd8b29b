using System.ComponentModel;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater {
    /// <summary>
    /// Event Args for the view closing event.
    /// </summary>
    public class ViewClosingEventArgs : CancelEventArgs {
    }
}
