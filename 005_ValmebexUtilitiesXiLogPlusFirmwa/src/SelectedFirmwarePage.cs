/*
 * Wizard page where the user picks a firmware file for the selected logger. The folder starts from
 * saved settings, can be changed with a browse dialog, and is validated, saved and watched for
 * .hex changes. Each change and each display rebuilds the list from file names matching the
 * logger's hardware pattern. The choice is stored on the controller, and Next is enabled only
 * while one is set.
 */
using System;

using Valmebex.Utilities.XiLogPlus.FirmwareUpdater.Properties;

using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.Logger.DeltaSeries;

using System.Windows.Forms;

using System.IO;
using System.Text.RegularExpressions;
using Valmebex.MVVM;



namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater {
    public class SelectedFirmwarePage : UpdaterPageVM {
        /// <summary>
        /// Matches names such as NXS103EC2.5.HEX case-insensitively, capturing hardware "3" and
        /// version "2.5"; used for loggers with a modem.
        /// </summary>
        const string XILOG_FILE_REGEX = @"^(?i)NXS10(?<hardware>[3,9])EC(?<version>[0-9]+?\.?[0-9]*?)\.HEX$";
        /// <summary>
        /// Same shape with the hardware fixed at 2; used for loggers without a modem.
        /// </summary>
        const string PRIMELOG_FILE_REGEX = @"^(?i)NXS10(?<hardware>2)EC(?<version>[0-9]+?\.?[0-9]*?)\.HEX$";

        
        RelayCommand m_BrowseCommand=null;
        /// <summary>
        /// Created on first read and then reused; the setter can replace it.
        /// </summary>
        public RelayCommand BrowseCommand {
            get {
                if(m_BrowseCommand==null)
                    m_BrowseCommand = new RelayCommand(p => SelectFolder());
                return m_BrowseCommand;
            }
            set { m_BrowseCommand = value; }
        }

        /// <summary>
        /// Raises events only while CurrentFolder names an existing directory.
        /// </summary>
        FileSystemWatcher watcher = new FileSystemWatcher();

        public FirmwareEntry SelectedFirmwareVersion {
            get { return Updater.SelectedFirmware; }
            // Writes through to the controller, so later pages see the choice; null, as after an
            // invalid folder, disables Next.
            set {
                Updater.SelectedFirmware = value;
                NextEnabled = (Updater.SelectedFirmware != null);
                OnPropertyChanged("SelectedFirmwareVersion");
            }
        }

        SafeObservable<FirmwareEntry> m_AvailableFirmware = new SafeObservable<FirmwareEntry>();
        public SafeObservable<FirmwareEntry> AvailableFirmware {
            get { return m_AvailableFirmware; }
            set { m_AvailableFirmware = value; OnPropertyChanged("AvailableFirmware"); }
        }

        string m_CurrentFolder = String.Empty;
        public string CurrentFolder {
            get { return m_CurrentFolder; }
            // A valid folder starts the watcher, clears the error, saves itself to settings only
            // if changed, and refreshes the list; an invalid one clears the selection and list,
            // stops the watcher and sets an error.
            set {
                m_CurrentFolder = value;
                if(Directory.Exists(CurrentFolder)) {
                    watcher.Path = CurrentFolder;
                    watcher.EnableRaisingEvents = true;
                    UnsetError("CurrentFolder");
                    // save the settings
                    if(CurrentFolder != Settings.Default.SelectedFolder) {
                        Settings.Default.SelectedFolder = CurrentFolder;
                        Settings.Default.Save();
                    }
                    RefreshContents();
                } else {
                    SelectedFirmwareVersion = null;
                    m_AvailableFirmware.Clear();
                    watcher.EnableRaisingEvents = false;
                    SetError("CurrentFolder", Resources.FolderNotValid);
                }
                OnPropertyChanged("CurrentFolder");
            }
        }

        void SelectFolder(){
                    string startFolder = String.Empty;
		    // The dialog opens in the current folder if it exists, otherwise on the Desktop.
		    if(Directory.Exists(m_CurrentFolder)){
                        startFolder = m_CurrentFolder; 
                    } else {
                        startFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    }
			            
			
                    FolderBrowserDialog fbd = new FolderBrowserDialog();
                    fbd.SelectedPath = startFolder;
		    fbd.ShowNewFolderButton = false;
                    DialogResult r = fbd.ShowDialog();
                    // Only OK applies the choice; assigning CurrentFolder runs its validation,
                    // saving and refresh.
                    if(r==DialogResult.OK){
                        CurrentFolder = fbd.SelectedPath;
                    }
	}

        /// <summary>
        /// Filter and handlers are set before CurrentFolder is assigned, because that assignment
        /// may enable the watcher and refresh at once.
        /// </summary>
        public SelectedFirmwarePage(IUpdaterController controller) : base(controller) {
            NextEnabled = false;
            watcher.EnableRaisingEvents = false;
            watcher.Filter = "*.hex";
            watcher.Changed += FileSystemWatcher_Changed;
            watcher.Deleted += FileSystemWatcher_Changed;
            watcher.Created += FileSystemWatcher_Changed;
            watcher.Renamed += watcher_Renamed;

            CurrentFolder = Settings.Default.SelectedFolder;

        }

        private void RefreshContents() {
            // Without a selected logger or an existing folder the list is left unchanged, since
            // matching depends on the logger's configuration.
            if (Updater.SelectedLogger != null && Directory.Exists(CurrentFolder)) {
                m_AvailableFirmware.Clear();
                // time to populate the box.
                DirectoryInfo info = new DirectoryInfo(CurrentFolder);
                // this won't catch subfolders but hey.
                FileInfo[] fileList = info.GetFiles("*.HEX");

                Regex filenameRegex = null;

                // The modem flag selects the pattern and whether the hardware digit must match.
                bool hasModem = Updater.SelectedLogger.Config.LoggerInformation.HasModem.Value.Value;
                if (hasModem) {
                    filenameRegex = new Regex(XILOG_FILE_REGEX);
                } else {
                    filenameRegex = new Regex(PRIMELOG_FILE_REGEX);
                }

                foreach (FileInfo finfo in fileList) {
                    Match match = filenameRegex.Match(finfo.Name);
                    if (match.Success) {
                        string hardware = match.Groups["hardware"].Value;
                        string version = match.Groups["version"].Value;
                        // The hardware digit is compared with LoggerMaxChannels as text, so a
                        // value of 3 accepts hardware "3".
                        bool sameHardware = (hardware == Updater.SelectedLogger.Config.LoggerInformation.LoggerMaxChannels.Value.ToString());
                        if (hasModem) {
                            // if has modem, make sure hardware is same 
                            if (sameHardware) {
                                m_AvailableFirmware.Add(new FirmwareEntry(version, finfo.FullName));
                            }
                        } else {
                            // hardware doesn't matter, just accept it.
                            m_AvailableFirmware.Add(new FirmwareEntry(version, finfo.FullName));
                        }
                    }

                }
            }
        }

        protected override void OnValidate() {
            // No error conditions
            // Continue condition --> SelectedFirmwareVersion is not null (has to be a viable version)
            base.OnValidate();
        }

        /// <summary>
        /// Refreshes on every display, so the list follows the logger selected at that moment even
        /// if construction found none.
        /// </summary>
        public override void OnDisplay() {
            RefreshContents();
            base.OnDisplay();
        }

        void watcher_Renamed(object sender, RenamedEventArgs e) {
            RefreshContents();
        }

        /// <summary>
        /// Every watcher event, including deletions and renames, rebuilds the whole list.
        /// </summary>
        void FileSystemWatcher_Changed(object sender, FileSystemEventArgs e) {
            RefreshContents();
        }
    }
}
