/*
 * Hosts the updater's main WPF window and adapts it to the IView contract. On construction it
 * records the assembly version and, outside the designer, makes a new UpdaterController with the
 * window itself as its data context. The window's own Loaded, Closing and Closed events are
 * forwarded as the IView Displayed, Closing and Closed events. A cancel set by a Closing
 * subscriber is copied back, so that subscriber can stop the window from closing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Valmebex.UILibrary.Wpf;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IView
    {
        #region Private Members

        private string m_Version = String.Empty;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of MainWindow
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            this.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
            if (!DesignerHelper.IsInDesignModeStatic)
            {
                this.DataContext = new UpdaterController(this);
            }
            // The base qualifier picks Window's own Closed and Closing events here. The
            // unqualified names inside the handlers refer to the new IView events declared below,
            // which hide them.
            base.Closed += new EventHandler(MainWindow_Closed);
            base.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (Displayed != null)
            {
                Displayed(this, new ViewDisplayedEventArgs());
            }
        }
        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Closing != null)
            {
                ViewClosingEventArgs args = new ViewClosingEventArgs();
                Closing(this, args);

                // Copying back lets any IView subscriber veto the close. With no subscriber,
                // e.Cancel is left as WPF set it.
                e.Cancel = args.Cancel;
            }
        }
        void MainWindow_Closed(object sender, EventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, new ViewClosedEventArgs());
            }
        }
        #endregion

        #region IView Implementation
        /// <summary>
        /// Gets the current version string
        /// </summary>
        public string Version
        {
            get { return m_Version; }
            private set
            {
                m_Version = value;
            }
        }

        /// <summary>
        /// Raised when the view is closing.
        /// </summary>
        public new event EventHandler<ViewClosingEventArgs> Closing;

        /// <summary>
        /// Raised when the view is closed.
        /// </summary>
        public new event EventHandler<ViewClosedEventArgs> Closed;

        /// <summary>
        /// Raised when the view is displayed.
        /// </summary>
        public event EventHandler<ViewDisplayedEventArgs> Displayed;

        /// <summary>
        /// Closes the window.
        /// </summary>
        void IView.Close()
        {
            // Window.Close raises Closing first, so a subscriber that cancels in its Closing
            // handler also stops a close requested through IView.
            this.Close();
        }
        #endregion
    }
}
