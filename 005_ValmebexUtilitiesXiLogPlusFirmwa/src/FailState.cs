namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater {
    /// <summary>
    /// Describes the result of the update process.
    /// </summary>
    public enum FailState {
        /// <summary>
        /// Default... this is not a usefull fail code.
        /// </summary>
        None = 0,
        /// <summary>
        /// Application file does not exist.
        /// </summary>
        FileDoesNotExist = 1,
        /// <summary>
        /// No device connected.
        /// </summary>
        LoggerNotConnected = 2,
        /// <summary>
        /// The file upload failed.
        /// </summary>
        WriteFailed = 3,
        /// <summary>
        /// The application file is bad (wrong hardware type).
        /// </summary>
        InvalidAppFile = 4,
        /// <summary>
        /// The application restart failed, need to pull the logger.
        /// </summary>
        LoggerRestartFailed = 5,
        /// <summary>
        /// UPgrade succeeded.
        /// </summary>
        Success = 6,
        /// <summary>
        /// Some other error.
        /// </summary>
        Unknown = 7
    }

}
