/*
 * Wraps a delegate pair as a command. Execute forwards the parameter to the stored action, and
 * CanExecute asks the predicate when one was given.
 */
namespace Milavo.OfflineApp.Commands
{
    /// <summary>
    /// Runs the given action; without a canExecute predicate it is always enabled.
    /// </summary>
    public class RelayCommand : CommandBase
    {
        private readonly Action<object?> execute;
        private readonly Predicate<object?>? canExecute;

        public RelayCommand(Action<object?> execute, Predicate<object?>? canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object? parameter)
        {
            // With a null predicate the answer comes from CommandBase.CanExecute, not from this
            // class.
            return canExecute?.Invoke(parameter) ?? base.CanExecute(parameter);
        }

        public override void Execute(object? parameter)
        {
            execute(parameter);
        }
    }
}
