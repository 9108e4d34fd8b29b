using System.Windows;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater
{
    public partial class App : Application
    {
    }
}
