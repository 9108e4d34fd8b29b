/*
 * First step of the updater: a page view model on the given controller, with its Back button
 * hidden.
 */
namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater
{
    /// <summary>
    /// The intro step.
    /// </summary>
    public class IntroPage : UpdaterPageVM
    {
        public IntroPage(IUpdaterController controller)
            : base(controller)
        {
            ShowBack = false;
        }
    }
}
