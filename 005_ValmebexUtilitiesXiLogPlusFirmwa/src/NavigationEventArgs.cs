using System;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater
{
    /// <summary>
    /// Provides arguments for a request to navigate to a specified page.
    /// </summary>
    public class NavigationEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the type of navigation.
        /// </summary>
        /// <value>The type of navigation.</value>
        public NavigationType NavigationType { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationEventArgs"/> class.
        /// </summary>
        /// <param name="navType">Type of the nav.</param>
        public NavigationEventArgs(NavigationType navType)
        {
            this.NavigationType = navType;
        }
    }
}
