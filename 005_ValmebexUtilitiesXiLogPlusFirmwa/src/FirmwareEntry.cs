using System;
using System.Linq;

using System.IO;

using Valmebex.MVVM;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater {
    /// <summary>
    /// Item in Dropdown list
    /// </summary>
    public class FirmwareEntry : ViewModelBase {
        /// <summary>
        /// File this object represents
        /// </summary>
        string m_Filename = String.Empty;
        /// <summary>
        /// Version number of firmware
        /// </summary>
        string m_Version = String.Empty;
        /// <summary>
        /// Path to file
        /// </summary>
        string m_FilePath = String.Empty;

        /// <summary>
        /// Full path of file
        /// </summary>
        public string FilePath {
            get { return m_FilePath; }
            private set { m_FilePath = value; OnPropertyChanged("FilePath"); }
        }
        public string Version {
            get { return m_Version; }
            set { m_Version = value; OnPropertyChanged("Version"); }
        }
        public string Filename {
            get { return m_Filename; }
            set { m_Filename = value; OnPropertyChanged("Filename"); }
        }
        /// <summary>
        /// Creates a new entry
        /// </summary>
        /// <param name="version">Version from Filename</param>
        /// <param name="filePath">full path of file</param>
        public FirmwareEntry(string version, string filePath) {
            Version = version;
            Filename = Path.GetFileName(filePath);
            FilePath = filePath;
        }
    }
}
