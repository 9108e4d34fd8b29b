/*
 * Runs a firmware upgrade of the selected logger on a worker thread each time the page is shown.
 * BeginUpdate deletes any app file on the logger and streams the chosen firmware file to it. It
 * then checks the listed size, restarts the logger, waits for the same serial number to reconnect,
 * sets its clock and deletes the app file again. Steps report through CurrentTask, one of three
 * ProgressEntry items. The m_Cont flag skips remaining steps once Fail, Cancel or Stop clears it,
 * and m_ProcessWaitEvent lets those callers wait for the worker.
 */
using System;
using System.Collections.Generic;
using Valmebex.Communications.USB;
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Utilities.XiLogPlus.FirmwareUpdater.Properties;
using System.IO;
using System.Windows;
using Valmebex.UILibrary.Wpf;
using Valmebex.MVVM;
using Valmebex.Logger.DeltaSeries.Additions;
using System.Threading;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater
{
    public class Upgrade : UpdaterPageVM
    {
        /// <summary>
        /// The logger-side name used for the write, the listing check and both deletes.
        /// </summary>
        private const string appPath = "app.hex";
        /// <summary>
        /// Serial number that Updater_LoggerConnected matches against reconnecting loggers.
        /// </summary>
        private string m_WatchSerial = string.Empty;
        private Thread upgradeThread;
        private FailState m_FailState;
        /// <summary>
        /// Created for each restart and set by the reconnection handler or by Stop; it is closed
        /// and dropped once RestartLogger's wait ends.
        /// </summary>
        private AutoResetEvent m_LoggerWatchEvent;
        /// <summary>
        /// Exists only while BeginUpdate runs: created at its start, then set, closed and nulled at
        /// its end.
        /// </summary>
        private AutoResetEvent m_ProcessWaitEvent;

        private ProgressEntry m_CurrentTask;
        private bool m_Successful;
        private bool m_UpgradeWorking;
        /// <summary>
        /// Read by every step and by each pass of the write loop. CancelProcess and Stop clear it
        /// from other threads, and Fail clears it too.
        /// </summary>
        private bool m_Cont;

        public Upgrade(IUpdaterController controller)
               : base(controller)
        {
            ShowNext = false;
            ShowBack = false;
        }

        #region Properties
        /// <summary>
        /// Indicates whether or not the upgrade process is working.
        /// </summary>
        public bool UpgradeWorking
        {
            get { return m_UpgradeWorking; }
            set
            {
                m_UpgradeWorking = value;
                OnPropertyChanged("UpgradeWorking");
            }
        }

        /// <summary>
        /// Whether or not the upgrade process was successful.
        /// </summary>
        public bool Successful
        {
            get { return m_Successful; }
            set
            {
                m_Successful = value;
                OnPropertyChanged("Successful");
            }
        }

        /// <summary>
        /// The current task that is being worked on.
        /// </summary>
        public ProgressEntry CurrentTask
        {
            get { return m_CurrentTask; }
            set
            {
                m_CurrentTask = value;
                OnPropertyChanged("CurrentTask");
            }
        }

        /// <summary>
        /// The progress of all the tasks.
        /// </summary>
        public SafeObservable<ProgressEntry> Progress
        {
            get { return m_Progress; }
            set
            {
                m_Progress = value;
                OnPropertyChanged("Progress");
            }
        }
        SafeObservable<ProgressEntry> m_Progress = new SafeObservable<ProgressEntry>();

        /// <summary>
        /// Describes the fail state during the upgrade process.
        /// </summary>
        public FailState FailState
        {
            get { return m_FailState; }
            set
            {
                m_FailState = value;
                OnPropertyChanged("FailState");
            }
        }

        #endregion Properties

        #region Commands
        public RelayCommand CancelCommand
        {
            get
            {
                // Each command is built on first read; a setter replaces it.
                if (m_CancelCommand == null)
                    m_CancelCommand = new RelayCommand(
                        p =>
                        {
                            CancelProcess();
                        }
                        );
                return m_CancelCommand;
            }
            set
            {
                m_CancelCommand = value;
            }
        }

        public RelayCommand RestartCommand
        {
            get
            {
                if (m_RestartCommand == null)
                    m_RestartCommand = new RelayCommand(
                        p =>
                        {
                            RestartEntireProcess();
                        }
                        );
                return m_RestartCommand;
            }
            set
            {
                m_RestartCommand = value;
            }
        }

        public RelayCommand CloseCommand
        {
            get
            {
                if (m_CloseCommand == null)
                    m_CloseCommand = new RelayCommand(
                        p =>
                        {
                            Updater.View.Close();
                        }
                        );
                return m_CloseCommand;
            }
            set
            {
                m_CloseCommand = value;
            }
        }

        public RelayCommand UpgradeAnotherCommand
        {
            get
            {
                if (m_UpgradeAnotherCommand == null)
                    m_UpgradeAnotherCommand = new RelayCommand(
                        p =>
                        {
                            Updater.Restart();
                        });

                return m_UpgradeAnotherCommand;
            }
            set
            {
                m_UpgradeAnotherCommand = value;
            }
        }
        private RelayCommand m_CancelCommand;
        private RelayCommand m_RestartCommand;
        private RelayCommand m_CloseCommand;
        private RelayCommand m_UpgradeAnotherCommand;
        #endregion Commands

        #region Methods
        /// <summary>
        /// Begins the upgrade process asynchronously.
        /// </summary>
        private void BeginUpdateAsync()
        {
            // A new thread is started on every call. Threads are foreground by default, so the
            // process stays alive until the upgrade ends.
            upgradeThread = new Thread(BeginUpdate);
            upgradeThread.Name = "Firmware Upgrade Thread";
            upgradeThread.Start();
        }

        /// <summary>
        /// Begins all upgrade tasks.
        /// </summary>
        private void BeginUpdate()
        {
            // Made on the worker itself, so a cancel that arrives before this line finds no event
            // and does not wait.
            m_ProcessWaitEvent = new AutoResetEvent(false);

            UpgradeWorking = true;
            m_Cont = true;

            // Clears any app file left on the logger before the new one is sent. Its result is not
            // used, and nothing is sent when no logger is connected.
            DeleteExistingApplication();
            BackEnabled = false;
            // Starts as Success; any Fail overwrites it, and Successful is taken from it at the
            // end.
            FailState = FailState.Success;
            string filePath = Updater.SelectedFirmware.FilePath;
            long sourceFileSize = 0;

            if (File.Exists(filePath))
            {
                // A selected but disconnected logger fails here before any write; with no logger
                // selected, the write step fails instead.
                if (Updater.SelectedLogger != null && !Updater.SelectedLogger.IsConnected)
                {
                    Fail(FailState.LoggerNotConnected);
                }

                if (m_Cont)
                {
                    if (!WriteFile(filePath, ref sourceFileSize))
                        Fail(FailState.WriteFailed);
                    else
                        CompleteCurrentTask();
                }
                // Moves on even after a failure, leaving the failed entry marked; after both moves
                // CurrentTask is the restart entry.
                NextProgressEntry();

                if (m_Cont)
                {
                    if (!ValidateAppFile(sourceFileSize))
                        Fail(FailState.InvalidAppFile);
                    else
                        CompleteCurrentTask();
                }
                NextProgressEntry();

                if (m_Cont)
                {
                    // Waits up to 105000 ms, 105 seconds, for the logger to come back.
                    if (!RestartLogger(105000))
                        Fail(FailState.LoggerRestartFailed);
                    else
                        CompleteCurrentTask();
                }

                // The clock step has no entry of its own: it completes or fails the restart entry
                // again, and its failure is reported as LoggerRestartFailed.
                if (m_Cont)
                {
                    if (!UpdateDateAndTime())
                        Fail(FailState.LoggerRestartFailed);
                    else
                        CompleteCurrentTask();
                }
            }
            else
            {
                Fail(FailState.FileDoesNotExist);
            }

            // Runs whatever happened above, including after a cancel.
            DeleteExistingApplication();
            UpgradeWorking = false;
            Successful = FailState == FailState.Success;

            if (!Successful)
            {
                // With the logger gone, any failure other than a restart failure is reported as
                // LoggerNotConnected. For example, a write cut short by unplugging shows
                // LoggerNotConnected rather than WriteFailed.
                if (Updater.SelectedLogger == null || !Updater.SelectedLogger.IsConnected)
                {
                    if (FailState != FailState.LoggerRestartFailed)
                    {
                        FailState = FailState.LoggerNotConnected;
                    }
                }
            }

            // Set releases a waiting Cancel or Stop; closing and nulling the event lets later
            // waits return at once.
            m_ProcessWaitEvent.Set();
            m_ProcessWaitEvent.Close();
            m_ProcessWaitEvent = null;
        }

        /// <summary>
        /// Cancels the upgrade process.
        /// </summary>
        private void CancelProcess()
        {
            // The wait runs on its own thread, so the command's caller is not blocked while the
            // worker finishes its current step.
            Thread t = new Thread(() =>
                    {
                        m_Cont = false;
                        WaitForUpdateEnd();
                    });
            t.Name = "Canceling Upgrade Thread";
            t.Start();
        }

        /// <summary>
        /// Waits for the update thread to end; it closes and drops its event when it does, and then there is nothing to wait for.
        /// </summary>
        private void WaitForUpdateEnd()
        {
            // A local copy is taken because the worker nulls the field at its end. If the worker
            // closes the event first, the ObjectDisposedException is taken to mean the update has
            // ended.
            AutoResetEvent processWait = m_ProcessWaitEvent;
            try
            {
                if (processWait != null)
                {
                    processWait.WaitOne();
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Writes a file to the logger.
        /// </summary>
        /// <param name="filePath">The local file path on the computer.</param>
        /// <param name="fileLength">Receives the length of the local file.</param>
        /// <returns>Returns a bool to indicate whether or not the write was successful.</returns>
        private bool WriteFile(string filePath, ref long fileLength)
        {
            CurrentTask.ShowProgress = true;
            CurrentTask.AdditionalInfo = "0%";

            bool successful = true;
            // The write command must reach the logger before any file bytes.
            if (!BeginWrite())
            {
                return false;
            }

            Thread.Sleep(100);

            FileStream fileStream = null;
            BinaryReader binReader = null;
            FileInfo fi = new FileInfo(filePath);
            if (fi.Exists)
            {
                // Shared for reading only, so that nothing changes the file while it is sent
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                binReader = new BinaryReader(fileStream);
                fileLength = fi.Length;
            }
            else
            {
                return false;
            }

            long totalWritten = 0;

            // Chunks of up to 256 bytes are sent until the file ends. A lost logger returns at
            // once without the end byte. A cancel, a failed write or an access violation leaves
            // the loop and still sends the end byte.
            while (fileStream.Position < fileStream.Length)
            {
                if (Updater.SelectedLogger == null || !Updater.SelectedLogger.IsConnected)
                {
                    binReader.Close();
                    return false;
                }

                if (!m_Cont)
                {
                    successful = false;
                    break;
                }

                int numBytesToRead = 256;
                byte[] appBytes = new byte[Math.Max(numBytesToRead, 64)];
                long sent = 0;
                binReader.Read(appBytes, 0, numBytesToRead);

                try
                {
                    if (!Updater.SelectedLogger.CommsDevice.WriteToDefaultPipe(appBytes, ref sent))
                    {
                        successful = false;
                        break;
                    }
                }
                catch (AccessViolationException)
                {
                    successful = false;
                    break;
                }

                // Progress counts the bytes the device reports as sent: 512 of a 1024-byte file
                // gives 50 and shows "50%".
                totalWritten += sent;

                CurrentTask.Progress = GetFileProgress(totalWritten, fileStream.Length);
                CurrentTask.AdditionalInfo = string.Format("{0}%", Convert.ToInt32(CurrentTask.Progress));
            }

            // The single zero byte closes the transfer even after a cancel or a failed chunk, and
            // its failure fails the whole write.
            if (!EndWrite())
            {
                successful = false;
            }

            binReader.Close();

            CurrentTask.AdditionalInfo = string.Empty;
            return successful;
        }

        /// <summary>
        /// Deletes the existing application from the logger.
        /// </summary>
        private bool DeleteExistingApplication()
        {
            // Returns false without sending when no logger is connected.
            FileDelete deleteCmd = new FileDelete("#", "d");
            deleteCmd.FilePath.Value = appPath;

            if (Updater.SelectedLogger == null || !Updater.SelectedLogger.IsConnected)
                return false;

            return Updater.SelectedLogger.SendCommand(deleteCmd);
        }

        /// <summary>
        /// Begins the process of writing a file to the logger. You must first call this function before writing a file.
        /// </summary>
        private bool BeginWrite()
        {
            if (Updater.SelectedLogger != null)
            {
                FileWrite fileWriteCmd = new FileWrite("#", "d", appPath);
                // The command text, ended by a carriage return, is written raw to the default
                // pipe, the same pipe the file bytes then follow on.
                string cmd = fileWriteCmd.ToString(default(CommandFormat)) + "\r";

                USBDevice comms = Updater.SelectedLogger.CommsDevice;
                long sent = 0;

                return comms.WriteToDefaultPipe(USBDevice.Encoding.GetBytes(cmd), ref sent);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Ends a file write operation to the logger. You must call this after finishing a file write operation.
        /// </summary>
        private bool EndWrite()
        {
            long sent = 0;

            byte[] endFlag = new byte[1] { 0 };

            if (Updater.SelectedLogger != null)
                return Updater.SelectedLogger.CommsDevice.WriteToDefaultPipe(endFlag, ref sent);
            else
                return false;
        }

        /// <summary>
        /// Sets the current progress entry to the next progress entry.
        /// </summary>
        private void NextProgressEntry()
        {
            if (CurrentTask != null)
            {
                //find  next one
                int currIndex = m_Progress.IndexOf(CurrentTask);
                // Stays on the last entry when there is no next one; with no current entry it
                // starts at the first.
                if (m_Progress.Count > currIndex + 1)
                    CurrentTask = m_Progress[currIndex + 1];

            }
            else
            {
                CurrentTask = m_Progress[0];
            }
        }

        /// <summary>
        /// Resets the upgrade process.
        /// </summary>
        private void ResetProcess()
        {
            // Rebuilds the three entries, and their Reset and Add events reach the view through
            // SafeObservable. FailState stays None until BeginUpdate sets Success.
            m_Progress.Clear();
            m_Progress.Add(new ProgressEntry() { Header = Resources.Page5_UploadingFile });
            m_Progress.Add(new ProgressEntry() { Header = Resources.Page5_ValidationFile });
            m_Progress.Add(new ProgressEntry() { Header = Resources.Page5_RestartingLogger });

            CurrentTask = Progress[0];
            FailState = FailState.None;
        }

        /// <summary>
        /// Completes the current task.
        /// </summary>
        private void CompleteCurrentTask()
        {
            // Marks the entry finished at 100 with the completion text; FailCurrentTask does the
            // same with 0 and the failure text.
            CurrentTask.IsIndeterminate = false;
            CurrentTask.Progress = 100;
            CurrentTask.Complete = true;
            CurrentTask.AdditionalInfo = Resources.Page5_ProcessComplete;
            CurrentTask.ShowAdditionalInfo = true;
            CurrentTask.ShowProgress = false;
        }

        /// <summary>
        /// Fails the current task.
        /// </summary>
        private void FailCurrentTask()
        {
            CurrentTask.IsIndeterminate = false;
            CurrentTask.Progress = 0;
            CurrentTask.Complete = true;
            CurrentTask.AdditionalInfo = Resources.Page5_ProcessFailed;
            CurrentTask.ShowAdditionalInfo = true;
            CurrentTask.ShowProgress = false;
        }

        /// <summary>
        /// Vaidates whether or not the file was properly written to the logger.
        /// </summary>
        /// <param name="expectedSize">The expected size of the application file.</param>
        private bool ValidateAppFile(long expectedSize)
        {
            // only the file listed with the expected size is valid
            bool success = false;

            CurrentTask.ShowProgress = true;
            CurrentTask.IsIndeterminate = true;
            ListDirectory listCmd = new ListDirectory("#", "d");

            // Success depends only on the entries this command leaves in Contents.
            Updater.SelectedLogger.SendCommand(listCmd);

            string fileName = Path.GetFileName(appPath);

            foreach (DeltaContents content in listCmd.Contents)
            {
                //the file exists, so check the size.
                string name = Path.GetFileName(content.Name);

                // Names compare without regard to case. If several entries match, the last one
                // decides, and no match leaves false; for example, 40960 bytes sent and 40960
                // listed pass.
                if (name.ToUpper() == fileName.ToUpper())
                    success = Convert.ToInt64(content.Size.Value) == expectedSize;
            }

            return success;
        }

        /// <summary>
        /// Restarts the logger in order to complete the firmware upgrade.
        /// </summary>
        private bool RestartLogger(int timeOut)
        {
            CurrentTask.ShowProgress = true;
            CurrentTask.IsIndeterminate = true;
            bool success = false;
            // Created before the restart command is sent, so a reconnection during the restart
            // still finds it to set.
            m_LoggerWatchEvent = new AutoResetEvent(false);
            CurrentTask.IsIndeterminate = true;

            if (Updater.SelectedLogger == null)
                return false;

            SetLoggerWatch(Updater.SelectedLogger.Config.LoggerInformation.SerialNumber.Value);
            // IgnoreConnectionChanges stays true for the whole wait and is cleared whether or not
            // the logger returned.
            Updater.IgnoreConnectionChanges = true;
            List<EventReport> eventReports = new List<EventReport>();

            if (Updater.SelectedLogger != null && Updater.SelectedLogger.IsConnected)
            {
                Updater.SelectedLogger.SendCommand(new Restart(), eventReports);
            }

            // True when the handler or Stop set the event in time, false after the timeout. A Stop
            // thus ends the wait as a success, but the cleared m_Cont skips the steps after it.
            success = m_LoggerWatchEvent.WaitOne(timeOut);
            Updater.IgnoreConnectionChanges = false;
            m_LoggerWatchEvent.Close();
            m_LoggerWatchEvent = null;

            return success;
        }

        /// <summary>
        /// Synchronizes the logger's clock to the computer.
        /// </summary>
        private bool UpdateDateAndTime()
        {
            CurrentTask.IsIndeterminate = true;

            if (!Updater.SelectedLogger.IsConnected)
                return false;

            DateAndTime dateandtime = new DateAndTime("#", "d");
            // The logger's date and time both come from the computer's local clock.
            dateandtime.LoggerDate.Value = DateTime.Now;
            dateandtime.LoggerTime.Value = DateTime.Now;

            List<EventReport> evReports = new List<EventReport>();
            return Updater.SelectedLogger.SendCommand(dateandtime, evReports);
        }

        /// <summary>
        /// Restarts the upgrading process entirely.
        /// </summary>
        private void RestartEntireProcess()
        {
            ResetProcess();
            BeginUpdateAsync();
        }

        /// <summary>
        /// Fails the upgrade process and breaks out of the upgrade loop.
        /// </summary>
        /// <param name="failureType"></param>
        private void Fail(FailState failureType)
        {
            // The step already running finishes; only the steps after it are skipped.
            FailState = failureType;
            FailCurrentTask();
            m_Cont = false;
        }

        /// <summary>
        /// Gets the progress percentage of the file.
        /// </summary>
        private double GetFileProgress(long value, long max)
        {
            // Percent of max: 768 of 1024 gives 75.
            return ((double)value / (double)max) * 100;
        }

        public override void OnDisplay()
        {
            base.OnDisplay();

            // Each showing resets the entries and starts a new worker thread.
            RestartEntireProcess();
        }
        #endregion Methods

        #region Event Handlers
        /// <summary>
        /// Sets the logger watch for a logger with the associated serial number.
        /// </summary>
        private void SetLoggerWatch(string serialNumber)
        {
            m_WatchSerial = serialNumber;
            // The handler is added on every restart and removes itself only when a logger with the
            // watched serial connects.
            Updater.LoggerConnected += new LoggerConnectedDelegate(Updater_LoggerConnected);
        }

        /// <summary>
        /// Releases a pending restart wait, stops later steps, then blocks until the worker reaches
        /// its end.
        /// </summary>
        public override void Stop()
        {
            if (m_LoggerWatchEvent != null)
            {
                m_LoggerWatchEvent.Set();
            }

            m_Cont = false;

            WaitForUpdateEnd();
        }

        void Updater_LoggerConnected(object sender, LoggerConnectedEventArgs e)
        {
            if (e.ChangedLogger.Config.LoggerInformation.SerialNumber.Value == m_WatchSerial)
            {
                // The reconnected logger arrives as e.ChangedLogger and replaces SelectedLogger,
                // so the clock step and the final delete talk to it.
                Updater.SelectedLogger = e.ChangedLogger;

                if (m_LoggerWatchEvent != null)
                    m_LoggerWatchEvent.Set();

                Updater.LoggerConnected -= Updater_LoggerConnected;
            }
        }
        #endregion Event Handlers
    }
}
