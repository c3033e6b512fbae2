/*
 * Implements ICommand by forwarding Execute and CanExecute to delegates, casting the untyped
 * parameter to T. DelegateCanExecute lets the owner raise CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace keymanagerV2win_ver2.Modules
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _action;
        private readonly Func<T, bool> _canExecute;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action<T> action, Func<T, bool> canExecute = null)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always executable. A parameter that cannot be
            // cast to T throws.
            return _canExecute != null ? _canExecute((T)parameter) : true;
        }

        public void Execute(object parameter)
        {
            if (null != _action)
            {
                this._action((T)parameter);
            }
        }

        /// <summary>
        /// Must be called whenever the predicate's inputs change, so that bound controls query
        /// CanExecute again. The handler is copied to a local first, so an unsubscribe between the
        /// null check and the call cannot leave it null.
        /// </summary>
        public void DelegateCanExecute()
        {
            var handler = CanExecuteChanged;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
