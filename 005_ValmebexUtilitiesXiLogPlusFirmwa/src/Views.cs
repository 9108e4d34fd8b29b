/*
 * Defines the page view-models of the firmware updater's wizard and a colour converter. Each page
 * derives from UpdaterPageVM, which keeps the shared IUpdaterController and the bindable text,
 * visibility and enabled state of the Back and Next buttons. It also offers a NavigateEvent that
 * pages raise to ask for a page change, plus empty overridable hooks for next, back, display and
 * stop. Step1 watches logger connect and disconnect events and enables Next only when exactly one
 * logger with a bootloader of at least 2.0 is attached. It stores that logger as the controller's
 * SelectedLogger. Review reads SelectedLogger and SelectedFirmware each time it is displayed to
 * list what will be upgraded.
 */
using Valmebex.UILibrary.Wpf;
using System;
using Valmebex.Utilities.XiLogPlus.FirmwareUpdater.Properties;
namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater
{
    /// <summary>
    /// Base class for views.
    /// </summary>
    public abstract class UpdaterPageVM : MVVM.ViewModelBase
    {
        /// <summary>
        /// Navigate event. Raised when the view wants to switch pages.
        /// </summary>
        public event EventHandler<NavigationEventArgs> NavigateEvent;

        /// <summary>
        /// Raises NavigateEvent.
        /// </summary>
        protected void Navigate(NavigationType type)
        {
            // With no subscriber the request is dropped. NavigationEventArgs carries only the
            // requested type, and the sender identifies the page.
            if (NavigateEvent != null)
            {
                NavigateEvent(this, new NavigationEventArgs(type));
            }
        }

        /// <summary>
        /// Gets or sets the NextText value.
        /// </summary>
        public string NextText
        {
            get { return m_NextText; }
            set
            {
                // Like every setter in these view-models, this raises PropertyChanged even for an
                // unchanged value.
                m_NextText = value;
                OnPropertyChanged("NextText");
            }
        }

        /// <summary>
        /// Sets or gets the BackText value
        /// </summary>
        public string BackText
        {
            get { return m_BackText; }
            set
            {
                m_BackText = value;
                OnPropertyChanged("BackText");
            }
        }

        /// <summary>
        /// Gets or sets the show next flag.
        /// </summary>
        public bool ShowNext
        {
            get { return m_ShowNext; }
            set
            {
                m_ShowNext = value;
                OnPropertyChanged("ShowNext");
            }
        }

        /// <summary>
        /// Gets or sets the ShowBack flag.
        /// </summary>
        public bool ShowBack
        {
            get { return m_ShowBack; }
            set
            {
                m_ShowBack = value;
                OnPropertyChanged("ShowBack");
            }
        }

        /// <summary>
        /// Gets or sets the NextEnabled flag.
        /// </summary>
        public bool NextEnabled
        {
            get { return m_NextEnabled; }
            set
            {
                m_NextEnabled = value;
                OnPropertyChanged("NextEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the BackEnabled flag.
        /// </summary>
        public bool BackEnabled
        {
            get { return m_BackEnabled; }
            set
            {
                m_BackEnabled = value;
                OnPropertyChanged("BackEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the DisplayBack flag.
        /// </summary>
        public bool DisplayBack
        {
            get { return m_DisplayBack; }
            set
            {
                m_DisplayBack = value;
                OnPropertyChanged("DisplayBack");
            }
        } private bool m_DisplayBack;
        /// <summary>
        /// The constructor assigns this field directly, bypassing the private Updater setter, so no
        /// change notification is raised for the initial value; nothing else here replaces it.
        /// </summary>
        IUpdaterController m_Updater;

        /// <summary>
        /// The attached updater instance.
        /// </summary>
        public IUpdaterController Updater
        {
            get { return m_Updater; }
            private set
            {
                m_Updater = value;
                OnPropertyChanged("Updater");
            }
        }

        #region Private Fields
        /// <summary>
        /// Back and Next both start visible and enabled, with texts from the resources, while
        /// DisplayBack has no initializer and starts false. Pages change these in their
        /// constructors, as Step1 does with NextEnabled and Review with NextText.
        /// </summary>
        bool m_BackEnabled = true;
        bool m_NextEnabled = true;
        bool m_ShowNext = true;
        bool m_ShowBack = true;
        string m_BackText = Properties.Resources.Command_Back;
        string m_NextText = Properties.Resources.Command_Next;
        #endregion

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public UpdaterPageVM(IUpdaterController updater)
        {
            // This runs before any derived constructor body, so pages such as Step1 can already
            // use Updater while constructing.
            m_Updater = updater;
        }

        /// <summary>
        /// Called when the user has invoked a next command.
        /// </summary>
        public virtual void OnNext() { }

        /// <summary>
        /// Called when the user has invoked a back command.
        /// </summary>
        public virtual void OnPrevious() { }

        /// <summary>
        /// Called when the page has been displayed.
        /// </summary>
        public virtual void OnDisplay() { }

        /// <summary>
        /// Sent by the parent if the window is closing.
        /// </summary>
        public virtual void Stop() { }
    }


    public class Step1 : UpdaterPageVM
    {
        /// <summary>
        /// Minimum bootloader accepted for updating. Version compares component by component, so
        /// "2.0" and "2.5" pass while "1.9" does not.
        /// </summary>
        readonly Version MIN_BOOTLOADER_VERSION = new Version("2.0");
        string message = Properties.Resources.Page2_NoLoggersDetected;
        MVVM.SafeObservable<LoggerPropertyVM> m_LoggerProperties = new MVVM.SafeObservable<LoggerPropertyVM>();

        public MVVM.SafeObservable<LoggerPropertyVM> LoggerProperties
        {
            get { return m_LoggerProperties; }
            private set
            {
                m_LoggerProperties = value;
                OnPropertyChanged("LoggerProperties");
            }
        }

        public bool Ready
        {
            get { return m_Ready; }
            set
            {
                m_Ready = value;
                OnPropertyChanged("Ready");
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged("Message");
            }
        }

        #region Fields
        bool m_Ready;
        /// <summary>
        /// Rows are kept as fields so RefreshProperties can update their Value in place; the same
        /// objects are the items of LoggerProperties.
        /// </summary>
        LoggerPropertyVM m_SiteName;
        LoggerPropertyVM m_CurrentFirmwareVersion;
        LoggerPropertyVM m_BootloaderVersion;
        LoggerPropertyVM m_SerialNumber;
        #endregion

        public Step1(IUpdaterController controller)
            : base(controller)
        {
            // Next stays disabled until OnLoggersChanged finds exactly one suitable logger.
            NextEnabled = false;
            m_SiteName = new LoggerPropertyVM(Properties.Resources.SiteName, Properties.Resources.None);
            m_SerialNumber = new LoggerPropertyVM(Properties.Resources.SerialNumber, Properties.Resources.None);
            m_CurrentFirmwareVersion = new LoggerPropertyVM(Properties.Resources.CurrentFirmwareVersion, Properties.Resources.NotSupported);
            m_BootloaderVersion = new LoggerPropertyVM(Properties.Resources.BootloaderVersion, Properties.Resources.NotSupported);
            // The add order fixes the display order: site name, serial number, firmware version,
            // bootloader version.
            m_LoggerProperties.Add(m_SiteName);
            m_LoggerProperties.Add(m_SerialNumber);
            m_LoggerProperties.Add(m_CurrentFirmwareVersion);
            m_LoggerProperties.Add(m_BootloaderVersion);

            // Evaluates the loggers already connected before subscribing, so the page starts in a
            // consistent state. With none attached, SetLogger(null) at once replaces the None and
            // NotSupported defaults above with empty strings.
            OnLoggersChanged();
            controller.LoggerConnected += new Valmebex.Logger.DeltaSeries.LoggerConnectedDelegate(controller_LoggerConnected);
            controller.LoggerDisconnected += new Valmebex.Logger.DeltaSeries.LoggerStateChangedDelegate(controller_LoggerDisconnected);
        }

        private void SetLogger(Valmebex.Logger.DeltaSeries.DeltaLogger logger)
        {
            // Writes the choice into the shared controller, where Review later reads it, then
            // updates this page's rows. Passing null clears the selection.
            Updater.SelectedLogger = logger;
            RefreshProperties(logger);
        }

        private void RefreshProperties(Valmebex.Logger.DeltaSeries.DeltaLogger logger)
        {
            if (logger != null)
            {
                // A null site name and an empty one both show the None text.
                if (logger.Config.Name.SiteName.Value != null &&
                    !string.IsNullOrEmpty(logger.Config.Name.SiteName.Value))
                {
                    m_SiteName.Value = logger.Config.Name.SiteName.Value;
                }
                else
                {
                    m_SiteName.Value = Properties.Resources.None;
                }

                // For the two version rows only null triggers the NotSupported text, so an empty
                // string from the logger is shown as an empty value. A null serial number becomes
                // an empty string rather than a resource text.
                if (logger.Config.LoggerInformation.BootLoaderVersion.Value != null)
                {
                    m_BootloaderVersion.Value = logger.Config.LoggerInformation.BootLoaderVersion.Value;
                }
                else
                {
                    m_BootloaderVersion.Value = Properties.Resources.NotSupported;
                }

                if (logger.Config.LoggerInformation.ApplicationVersion.Value != null)
                {
                    m_CurrentFirmwareVersion.Value = logger.Config.LoggerInformation.ApplicationVersion.Value;
                }
                else
                {
                    m_CurrentFirmwareVersion.Value = Properties.Resources.NotSupported;
                }

                if (logger.Config.LoggerInformation.SerialNumber.Value != null)
                {
                    m_SerialNumber.Value = logger.Config.LoggerInformation.SerialNumber.Value;
                }
                else
                {
                    m_SerialNumber.Value = string.Empty;
                }
            }
            else
            {
                // With no logger, every row's value is blanked rather than reset to the None or
                // NotSupported text set in the constructor.
                foreach (var property in m_LoggerProperties)
                    property.Value = string.Empty;
            }
        }

        private void OnLoggersChanged()
        {
            // There are three cases by count: none, exactly one, or several. Only the
            // single-logger case can set Ready, and with several loggers none is chosen.
            if (Updater.ConnectedLoggers.Count == 0)
            {
                // The chained assignment sets Ready first and then NextEnabled, raising a change
                // notification for each.
                NextEnabled = Ready = false;
                SetLogger(null);
                Message = Properties.Resources.Page2_NoLoggersDetected;
            }
            else if (Updater.ConnectedLoggers.Count == 1)
            {
                var logger = Updater.ConnectedLoggers[0];
                Version bootLoader = null;
                try
                {
                    // new Version throws for null or for a string it cannot parse, such as "2"
                    // with no minor part. The catch then uses an empty Version, 0.0, which is
                    // below the minimum, so the logger is reported as too old.
                    bootLoader = new Version(logger.Config.LoggerInformation.BootLoaderVersion.Value);
                }
                catch
                {
                    bootLoader = new Version();
                }

                // Example: a bootloader string "2.1" parses to 2.1 >= 2.0, so Next is enabled,
                // while "1.9" gives the too-old message. Either way the logger is selected so its
                // details are shown.
                if (logger.Config.LoggerInformation.BootLoaderVersion.Value != null &&
                    bootLoader >= MIN_BOOTLOADER_VERSION)
                {
                    NextEnabled = Ready = true;
                    Message = Properties.Resources.Page2_SingleLogger;
                    SetLogger(Updater.ConnectedLoggers[0]);
                }
                else
                {
                    NextEnabled = Ready = false;
                    Message = Properties.Resources.Page2_LoggerTooOld;
                    SetLogger(Updater.ConnectedLoggers[0]);
                }
            }
            else if (Updater.ConnectedLoggers.Count > 1)
            {
                NextEnabled = Ready = false;
                SetLogger(null);
                Message = Properties.Resources.Page2_MultipleLoggers;
            }
        }

        public override void OnDisplay()
        {
            // Re-evaluates on each display, bringing the selection and Ready state back in line
            // with the controller's current logger list.
            OnLoggersChanged();

            base.OnDisplay();
        }

        /// <summary>
        /// Both connection handlers ignore their event data and recompute from the full
        /// ConnectedLoggers list. The outcome depends only on the current count and on the single
        /// logger's bootloader.
        /// </summary>
        void controller_LoggerDisconnected(object sender, Valmebex.Logger.DeltaSeries.ConnectionChangedEventArgs e)
        {
            OnLoggersChanged();
        }
        void controller_LoggerConnected(object sender, Valmebex.Logger.DeltaSeries.LoggerConnectedEventArgs e)
        {
            OnLoggersChanged();
        }
    }

    public class Review : UpdaterPageVM
    {
        #region Fields
        /// <summary>
        /// Fields initialize before the constructor body, so the four rows exist when they are
        /// added in site, serial, current version, new version order.
        /// </summary>
        MVVM.SafeObservable<LoggerPropertyVM> m_Properties = new MVVM.SafeObservable<LoggerPropertyVM>();
        LoggerPropertyVM m_SiteName = new LoggerPropertyVM(Resources.SiteName, string.Empty);
        LoggerPropertyVM m_SerialNumber = new LoggerPropertyVM(Resources.SerialNumber, string.Empty);
        LoggerPropertyVM m_CurrentVersion = new LoggerPropertyVM(Resources.CurrentFirmwareVersion, string.Empty);
        LoggerPropertyVM m_NewVersion = new LoggerPropertyVM(Resources.NewFirmwareVersion, string.Empty);
        #endregion
        #region Properties
        public MVVM.SafeObservable<LoggerPropertyVM> Properties
        {
            get { return m_Properties; }
            set
            {
                m_Properties = value;
                OnPropertyChanged("Properties");
            }
        }
        #endregion

        public Review(IUpdaterController controller)
            : base(controller)
        {
            m_Properties.Add(m_SiteName);
            m_Properties.Add(m_SerialNumber);
            m_Properties.Add(m_CurrentVersion);
            m_Properties.Add(m_NewVersion);
            // Next on this page shows the upgrade text instead of the default.
            NextText = Resources.Page4_Upgrade;
        }

        private void RefreshProperties()
        {
            // Unlike Step1, null and empty values are treated alike here. Without a selected
            // logger, every row shows None or NotSupported.
            if (Updater.SelectedLogger != null &&
                !string.IsNullOrEmpty(Updater.SelectedLogger.Config.Name.SiteName.Value))
            {
                m_SiteName.Value = Updater.SelectedLogger.Config.Name.SiteName.Value;
            }
            else
            {
                m_SiteName.Value = Resources.None;
            }

            if (Updater.SelectedLogger != null &&
                !string.IsNullOrEmpty(Updater.SelectedLogger.Config.LoggerInformation.SerialNumber.Value))
            {
                m_SerialNumber.Value = Updater.SelectedLogger.Config.LoggerInformation.SerialNumber.Value;
            }
            else
            {
                m_SerialNumber.Value = Resources.NotSupported;
            }

            if (Updater.SelectedLogger != null &&
                !string.IsNullOrEmpty(Updater.SelectedLogger.Config.LoggerInformation.ApplicationVersion.Value))
            {
                m_CurrentVersion.Value = Updater.SelectedLogger.Config.LoggerInformation.ApplicationVersion.Value;
            }
            else
            {
                m_CurrentVersion.Value = Resources.NotSupported;
            }

            // The new version comes from SelectedFirmware but is shown only when a logger is also
            // selected. An empty version string also falls back to NotSupported.
            if (Updater.SelectedLogger != null &&
                !string.IsNullOrEmpty(Updater.SelectedFirmware.Version))
            {
                m_NewVersion.Value = Updater.SelectedFirmware.Version;
            }
            else
            {
                m_NewVersion.Value = Resources.NotSupported;
            }
        }

        public override void OnDisplay()
        {
            // Values are read each time the page is displayed, not at construction, so they
            // reflect the controller's selection at that moment.
            RefreshProperties();
            base.OnDisplay();
        }
    }


    public class LoggerCountToColourConverter : ConverterBase
    {
        public override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed true gives green; false, null or any non-bool value gives red.
            if (value is bool && (bool)value == true)
            {
                return System.Windows.Media.Brushes.Green;
            }
            return System.Windows.Media.Brushes.Red;
        }

        public override object OnConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way; a two-way binding that writes back through this converter
            // gets NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
