using System.Windows.Input;

namespace Valmebex.MVVM
{
    /// <summary>
    /// A command with the text that the view shows for it
    /// </summary>
    public class CommandViewModel : ViewModelBase
    {
        public CommandViewModel(string displayName, ICommand command)
        {
            DisplayName = displayName;
            Command = command;
        }

        public string DisplayName { get; private set; }

        public ICommand Command { get; private set; }
    }
}
