/*
 * Runs a step-by-step firmware update wizard and tracks the loggers attached locally. The
 * constructor builds a fixed, ordered list of page view models. Navigation moves through that list
 * by index, whether it comes from the Next and Back commands or from a page raising its own
 * navigation event. Connect and disconnect events from the DeltaManager keep ConnectedLoggers and
 * ConnectedLoggerCount up to date, and a disconnect sends the wizard back to the second page.
 * Closing the view stops every page and then the manager on a thread-pool thread.
 */
using System;
using System.Collections.Generic;
using Valmebex.Utilities.XiLogPlus.FirmwareUpdater.Properties;
using Valmebex.Logger.DeltaSeries;
using System.Threading;
using Valmebex.Communications.USB;
using Valmebex.Logger.DeltaSeries.Commands;
using System.Xml.Serialization;
using Valmebex.UILibrary.Wpf;
using Valmebex.MVVM;



namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater
{
    public class UpdaterController : ViewModelBase, IUpdaterController
    {
        private UpdaterPageVM currentPage;
        /// <summary>
        /// Navigation and Restart(int) go by position, so the order in which the constructor adds
        /// pages sets the wizard sequence. Restart(1) assumes the page at index 1 is Step1.
        /// </summary>
        List<UpdaterPageVM> pages = new List<UpdaterPageVM>();
        private bool allowClose;
        private int m_ConnectedLoggerCount;


        private DeltaLogger selectedLogger;
        private DeltaManager deltaManager;
        private FirmwareEntry m_SelectedFirmware;

        /// <summary>
        /// Occurs when a logger is connected.
        /// </summary>
        public event LoggerConnectedDelegate LoggerConnected;

        /// <summary>
        /// Occurs when a logger is disconnected.
        /// </summary>
        public event LoggerStateChangedDelegate LoggerDisconnected;

        private IView m_View;
        private CommandViewModel nextCommand;
        private CommandViewModel backCommand;

        /// <summary>
        /// Holds the loggers reported by the manager while IgnoreConnectionChanges is false.
        /// ConnectedLoggerCount is copied from its Count after each change.
        /// </summary>
        SafeObservable<DeltaLogger> connectedLoggers = new SafeObservable<DeltaLogger>();

        public UpdaterController(IView view)
        {
            m_View = view;
            m_View.Closing += new EventHandler<ViewClosingEventArgs>(m_View_Closing);
            #region Loading Pages
            //load all pages here.
            pages.Add(new IntroPage(this));
            pages.Add(new Step1(this));
            pages.Add(new SelectedFirmwarePage(this));
            pages.Add(new Review(this));
            pages.Add(new Upgrade(this));
            #endregion

            #region Wire Up Events
            foreach (UpdaterPageVM vm in pages)
            {
                // Every page is subscribed, but Page_Navigate acts only on events sent by the page
                // that is current at that moment.
                vm.NavigateEvent += new EventHandler<NavigationEventArgs>(Page_Navigate);
            }
            #endregion
            #region Start the delta manager
            deltaManager = new DeltaManager(new DeltaProperties(), false, false);
            deltaManager.LocalLoggerDetected += new LoggerConnectedDelegate(deltaManager_LocalLoggerDetected);
            deltaManager.LocalLoggerDisconnected += new LoggerStateChangedDelegate(deltaManager_LocalLoggerDisconnected);

            // The manager is created in all cases but started only outside design mode, so the
            // designer never receives logger events.
            if (!DesignerHelper.IsInDesignModeStatic)
                deltaManager.Start();
            #endregion
            #region Set the current page
            //set the current page to the first page
            if (pages.Count > 0)
                CurrentPage = pages[0];
            #endregion Set the current page
        }

        private bool IsCurrentPageLastPage()
        {
            // IndexOf compares by reference. It returns -1 when currentPage is not in the list, so
            // that case counts as neither the first nor the last page.
            int currIndex = pages.IndexOf(currentPage);

            return currIndex == (pages.Count - 1);
        }

        private bool IsCurrentPageFirstPage()
        {
            int currIndex = pages.IndexOf(currentPage);

            return currIndex == 0;
        }

        private bool CanPreviousPage()
        {
            return !IsCurrentPageFirstPage();
        }

        private bool CanNextPage()
        {
            return !IsCurrentPageLastPage();
        }

        private void StopAll()
        {
            foreach (UpdaterPageVM vm in pages)
            {
                vm.Stop();
            }
        }

        private void NextPage()
        {
            if (CanNextPage())
            {
                // Order matters here. The page being left gets OnNext before CurrentPage changes,
                // and the new page gets OnDisplay only after. For example, from index 2
                // (SelectedFirmwarePage) this moves to index 3 (Review).
                CurrentPage.OnNext();
                CurrentPage = pages[pages.IndexOf(CurrentPage) + 1];
                CurrentPage.OnDisplay();
            }
        }

        private void PreviousPage()
        {
            if (CanPreviousPage())
            {
                // Mirrors NextPage. OnPrevious runs on the page being left, then the page one
                // index lower becomes current and gets OnDisplay.
                CurrentPage.OnPrevious();
                CurrentPage = pages[pages.IndexOf(CurrentPage) - 1];
                CurrentPage.OnDisplay();
            }
        }

        #region Commands
        public CommandViewModel NextCommand
        {
            get
            {
                // The command is built on first access and cached, so bindings always get the same
                // instance. It is never disabled; at the last page NextPage does nothing.
                if (nextCommand == null)
                    nextCommand = new CommandViewModel(
                        Resources.Command_Next,
                        new RelayCommand(
                    p =>
                    {
                        NextPage();
                    }
                    ));
                return nextCommand;
            }
        }

        public CommandViewModel BackCommand
        {
            get
            {
                // Built lazily in the same way as NextCommand. On the first page PreviousPage does
                // nothing.
                if (backCommand == null)
                    backCommand = new CommandViewModel(
                        Resources.Command_Back,
                        new RelayCommand(
                    p =>
                    {
                        PreviousPage();
                    }
                ));
                return backCommand;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets a bool value which indicates whether or not the window can be closed.
        /// </summary>
        public bool AllowClose
        {
            get { return allowClose; }
            set
            {
                allowClose = value;
                OnPropertyChanged("AllowClose");
            }
        }

        /// <summary>
        /// Gets or sets the current page.
        /// </summary>
        public UpdaterPageVM CurrentPage
        {
            get { return currentPage; }
            set
            {
                currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        /// <summary>
        /// Gets the number of loggers that are connected.
        /// </summary>
        public int ConnectedLoggerCount
        {
            get { return m_ConnectedLoggerCount; }
            private set
            {
                m_ConnectedLoggerCount = value;
                OnPropertyChanged("ConnectedLoggerCount");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="UpdaterController"/> will handle logger connections or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if wait for logger changes should be ignored; otherwise, <c>false</c>.
        /// </value>
        public bool IgnoreConnectionChanges { get; set; }
        #endregion Properties

        #region Event Handlers
        private void deltaManager_LocalLoggerDisconnected(object sender, ConnectionChangedEventArgs e)
        {
            // When changes are ignored, the collection and count stay as they are and the wizard
            // is not reset. Subscribers to LoggerDisconnected are still notified below.
            if (!IgnoreConnectionChanges)
            {
                connectedLoggers.Remove(e.ChangedLogger);
                ConnectedLoggerCount = connectedLoggers.Count;

                // Stops every page and makes index 1 current, so any step in progress ends when a
                // logger is unplugged.
                Restart(1);
            }

            if (LoggerDisconnected != null)
                LoggerDisconnected(this, e);
        }

        private void deltaManager_LocalLoggerDetected(object sender, LoggerConnectedEventArgs e)
        {
            // Unlike a disconnect, a newly detected logger is recorded but does not change the
            // current page.
            if (!IgnoreConnectionChanges)
            {
                connectedLoggers.Add(e.ChangedLogger);
                ConnectedLoggerCount = connectedLoggers.Count;
            }

            if (LoggerConnected != null)
                LoggerConnected(this, e);
        }

        private void Page_Navigate(object sender, NavigationEventArgs e)
        {
            //sender should be currentpage
            if (sender == CurrentPage)
            {
                switch (e.NavigationType)
                {
                    case NavigationType.Back:
                        PreviousPage();
                        break;
                    case NavigationType.Forward:
                        NextPage();
                        break;
                    default:
                        break;
                }
            }
        }

        private void m_View_Closing(object sender, ViewClosingEventArgs e)
        {
            // Shutdown runs on a thread-pool thread, so the closing handler returns at once. The
            // pages are stopped before the manager.
            ThreadPool.QueueUserWorkItem(state =>
            {
                StopAll();
                //Close the delta manager
                deltaManager.Stop();
            });
        }
        #endregion Event Handlers

        #region Methods
        void RestartAsync()
        {
            // Runs Restart() on its own named thread, which resets to page 0 without blocking the
            // caller.
            Thread t = new Thread(() =>
                {
                    Restart();
                });
            t.Name = "Restart thread";
            t.Start();
        }

        public void Restart()
        {
            Restart(0);
        }

        /// <summary>
        /// Stops all pages before switching. The new page does not get OnDisplay. An index outside
        /// 0 to 4 makes the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public void Restart(int pageIndex)
        {
            StopAll();
            CurrentPage = pages[pageIndex];
        }
        #endregion Methods

        #region Implimentation of IUpdaterController
        /// <summary>
        /// Gets or sets the selected logger.
        /// </summary>
        public DeltaLogger SelectedLogger
        {
            get { return selectedLogger; }
            set
            {
                selectedLogger = value;
                OnPropertyChanged("SelectedLogger");
            }
        }

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        public IView View
        {
            get { return m_View; }
            set
            {
                m_View = value;
                OnPropertyChanged("View");
            }
        }

        /// <summary>
        /// The firmware that was selected on SelectedFirmware.xaml.
        /// </summary>
        public FirmwareEntry SelectedFirmware
        {
            get { return m_SelectedFirmware; }
            set
            {
                m_SelectedFirmware = value;
                OnPropertyChanged("SelectedFirmware");

            }
        }

        /// <summary>
        /// Returns the live collection itself, so bound views see each Add and Remove made by the
        /// connection handlers.
        /// </summary>
        public SafeObservable<DeltaLogger> ConnectedLoggers
        {
            get
            {
                return connectedLoggers;
            }
        }

        #endregion Implimentation of IUpdaterController
    }
}
