namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater {
    /// <summary>
    /// NAvigation types
    /// </summary>
    public enum NavigationType {
        /// <summary>
        /// Back one page
        /// </summary>
        Back,
        /// <summary>
        /// Forward one page
        /// </summary>
        Forward
    }
}
