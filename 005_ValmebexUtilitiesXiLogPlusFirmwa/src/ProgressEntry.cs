/*
 * Holds the bindable state of one row in a progress list: a description, a numeric progress value
 * and optional extra text. It also holds flags for whether the bar is indeterminate, whether the
 * bar and extra text are shown, and whether the step is complete.
 */
using System;
using Valmebex.Logger.DeltaSeries;
using Valmebex.MVVM;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater
{
    /// <summary>
    /// Describes a progress entry for the progress list.
    /// </summary>
    public class ProgressEntry : ViewModelBase
    {
        #region Private Fields
        string m_Description = string.Empty;
        /// <summary>
        /// Starts at 0.0 and is stored exactly as given; no clamping happens here.
        /// </summary>
        double m_Progress = 0.0;
        string m_AdditionalInfo = string.Empty;
        /// <summary>
        /// All four flags start false.
        /// </summary>
        bool m_IsIndeterminate = false;
        bool m_ShowProgress = false;
        bool m_ShowAdditionalInfo = false;
        bool m_Complete = false;
        #endregion

        #region Properties
        /// <summary>
        /// Every setter stores the value and raises PropertyChanged with the property's name, even
        /// when the new value equals the old one, so bound controls refresh on each assignment.
        /// </summary>
        public bool Complete
        {
            get { return m_Complete; }
            set
            {
                m_Complete = value;
                OnPropertyChanged("Complete");
            }
        }
        public string AdditionalInfo
        {
            get { return m_AdditionalInfo; }
            set
            {
                m_AdditionalInfo = value;
                OnPropertyChanged("AdditionalInfo");
            }
        }
        public bool ShowAdditionalInfo
        {
            get { return m_ShowAdditionalInfo; }
            set
            {
                m_ShowAdditionalInfo = value;
                OnPropertyChanged("ShowAdditionalInfo");
            }
        }
        public bool ShowProgress
        {
            get { return m_ShowProgress; }
            set
            {
                m_ShowProgress = value;
                OnPropertyChanged("ShowProgress");
            }
        }
        public bool IsIndeterminate
        {
            get { return m_IsIndeterminate; }
            set
            {
                m_IsIndeterminate = value;
                OnPropertyChanged("IsIndeterminate");
            }
        }
        public string Description
        {
            get { return m_Description; }
            set
            {
                m_Description = value;
                OnPropertyChanged("Description");
            }
        }
        public double Progress
        {
            get { return m_Progress; }
            set
            {
                m_Progress = value;
                OnPropertyChanged("Progress");
            }
        }
        #endregion
    }
}
