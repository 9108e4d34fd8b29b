using System;
using System.Linq;


namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater {
    /// <summary>
    /// Represents the launched firmware updater wizard
    /// </summary>
    public interface IView {
        string Version { get; }
        /// <summary>
        /// Closes the View from the updater controller
        /// </summary>
        void Close();
        /// <summary>
        /// Raised before the view closes. Can be cancelled, e.g. while an upgrade is running.
        /// </summary>
        event EventHandler<ViewClosingEventArgs> Closing;
        /// <summary>
        /// Raised after the view has closed.
        /// </summary>
        event EventHandler<ViewClosedEventArgs> Closed;
        /// <summary>
        /// Raised once the view has been displayed.
        /// </summary>
        event EventHandler<ViewDisplayedEventArgs> Displayed;
    }

}
