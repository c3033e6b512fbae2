/*
 * Wraps a parameterless action and an optional check as a WPF ICommand and ignores the command
 * parameter. Without a check the command is always executable. DelegateCanExecute tells bound
 * controls to query CanExecute again.
 */
using System;
using System.Windows.Input;

namespace keymanagerV2win_ver2.Modules
{
    public class DelegateCommand : ICommand
    {
        private readonly Action action;
        private readonly Func<bool> canExecute;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action action, Func<bool> canExecute = null)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return canExecute != null ? this.canExecute() : true;
        }

        public void Execute(object parameter)
        {
            if (null != this.action)
            {
                this.action();
            }
        }

        public void DelegateCanExecute()
        {
            // Copying the handler first keeps an unsubscribe between the null check and the call
            // from causing a null call.
            var handler = CanExecuteChanged;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
