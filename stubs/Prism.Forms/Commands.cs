// Stand-in for Prism.Commands.DelegateCommand<T>.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            this.executeMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        /// <summary>
        /// Always true, and CanExecuteChanged is never raised, since this stub takes no canExecute
        /// delegate as Prism's command does.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => executeMethod((T)parameter);
    }
}
