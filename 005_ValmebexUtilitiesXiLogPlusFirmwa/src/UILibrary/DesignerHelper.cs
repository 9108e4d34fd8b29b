using System.ComponentModel;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Tells whether the code runs inside a designer rather than the program
    /// </summary>
    public static class DesignerHelper
    {
        public static bool IsInDesignModeStatic
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }
}
