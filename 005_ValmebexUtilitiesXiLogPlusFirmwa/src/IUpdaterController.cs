using Valmebex.Logger.DeltaSeries;


using Valmebex.MVVM;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater {
    /// <summary>
    /// Controls the upgrade process
    /// </summary>
    public interface IUpdaterController {
        /// <summary>
        /// Currently selected logger to upgrade
        /// </summary>
        DeltaLogger SelectedLogger { get; set; }
        /// <summary>
        /// Selected fimware image
        /// </summary>
        FirmwareEntry SelectedFirmware { get; set; }

        /// <summary>
        /// underlying view for logic to interact with
        /// </summary>
        IView View { get; set; }
        /// <summary>
        /// Ignore connection changes... don't pull the view away
        /// </summary>
        bool IgnoreConnectionChanges { get; set; }

        /// <summary>
        /// Used to determine when a new logger has been connected.
        /// </summary>
        int ConnectedLoggerCount { get; }

        /// <summary>
        /// Called when the user wants to restart the upgrade process with the firmware updater
        /// </summary>
        void Restart();
        event LoggerConnectedDelegate LoggerConnected;
        event LoggerStateChangedDelegate LoggerDisconnected;
        SafeObservable<DeltaLogger> ConnectedLoggers { get; }


        

    }
}
