/*
 * Errors are kept per property name in a dictionary guarded by its own lock. SetError and
 * UnsetError change it and raise PropertyChanged for Error. The Error property joins all messages,
 * and the string indexer runs OnValidate before looking up one property's message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Valmebex.MVVM
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged and keeps the errors that IDataErrorInfo shows
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly Dictionary<string, string> m_Errors = new Dictionary<string, string>();
        private string m_Header = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The caption shown for this item
        /// </summary>
        public string Header
        {
            get { return m_Header; }
            set
            {
                m_Header = value;
                OnPropertyChanged("Header");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void SetError(string property, string error)
        {
            lock (m_Errors)
            {
                // A second error for the same property replaces the first.
                m_Errors[property] = error;
            }
            OnPropertyChanged("Error");
        }

        protected void UnsetError(string property)
        {
            lock (m_Errors)
            {
                // Removing a property with no error is harmless and still raises the change.
                m_Errors.Remove(property);
            }
            OnPropertyChanged("Error");
        }

        /// <summary>
        /// Called before the view reads the errors, so that they can be brought up to date
        /// </summary>
        protected virtual void OnValidate()
        {
        }

        public string Error
        {
            get
            {
                lock (m_Errors)
                {
                    // One message per line, in the dictionary's order; an empty string when there
                    // are none.
                    return string.Join(Environment.NewLine, new List<string>(m_Errors.Values).ToArray());
                }
            }
        }

        public string this[string columnName]
        {
            get
            {
                // OnValidate runs before the lock is taken, so an override can call SetError. The
                // lookup gives null when the column has no error.
                OnValidate();
                lock (m_Errors)
                {
                    string error;
                    return m_Errors.TryGetValue(columnName, out error) ? error : null;
                }
            }
        }
    }
}
