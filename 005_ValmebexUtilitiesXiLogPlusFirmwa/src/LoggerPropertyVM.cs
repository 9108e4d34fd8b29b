/*
 * View-model for one labelled logger property: a heading, a string value and an optional extra
 * object, with Value and Additional raising change notification on every set so bound views
 * update.
 */
using System;
using Valmebex.Utilities.XiLogPlus.FirmwareUpdater.Properties;
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Fields;

using Valmebex.MVVM;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater {
    /// <summary>
    /// Shows as Logger Property
    /// </summary>
    public class LoggerPropertyVM : ViewModelBase {
        object m_Additional;

        public object Additional {
            get { return m_Additional; }
            set { 
                m_Additional = value;
                OnPropertyChanged("Additional");
            }
        }

        public string Value {
            get { return m_Value; }
            set { m_Value = value; OnPropertyChanged("Value"); }
        }
        string m_Value = String.Empty;


        /// <summary>
        /// Creates a new propertyVM
        /// </summary>
        /// <param name="heading">Label</param>
        /// <param name="value">Value</param>
        public LoggerPropertyVM(string heading, string value) {
            Header = heading;
            Value = value;
        }

        /// <summary>
        /// Chains to the two-argument constructor, so heading and value are set before Additional,
        /// which stays null when the shorter constructor is used.
        /// </summary>
        public LoggerPropertyVM(string heading, string value, object additional) : this(heading, value) {
            Additional = additional;
        }
    }
}
