/*
 * Abstract command base: subclasses supply Execute, CanExecute allows execution unless overridden,
 * and OnCanExecutedChanged raises CanExecuteChanged so listeners re-query CanExecute.
 */
using System;
using System.Windows.Input;

namespace Milavo.OfflineApp.Commands
{
    public abstract class CommandBase : ICommand, IDisposable
    {
        public event EventHandler? CanExecuteChanged;

        public abstract void Execute(object? parameter);

        public virtual bool CanExecute(object? parameter)
        {
            return true;
        }

        /// <summary>
        /// The null-conditional invoke makes this a no-op when no handler is subscribed.
        /// </summary>
        protected void OnCanExecutedChanged()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to release their own resources.
        /// </summary>
        public virtual void Dispose() { }
    }
}
