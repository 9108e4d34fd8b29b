/*
 * Turns an action into an ICommand that can always run. CanExecuteChanged ignores subscribers and
 * never fires, so bound controls stay enabled.
 */
using System;
using System.Windows.Input;

namespace Valmebex.MVVM
{
    /// <summary>
    /// A command that runs the given action
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> m_Execute;

        public RelayCommand(Action<object> execute)
        {
            m_Execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A null action passed to the constructor makes this throw.
            m_Execute(parameter);
        }
    }
}
