/*
 * Opens the parameter's text through the operating system shell and re-raises the can-execute
 * notification on each Events.OnlineChange. Dispose removes that handler; an instance that is
 * never disposed stays subscribed.
 */
using Milavo.OfflineApp.Common;
using System.Diagnostics;

namespace Milavo.OfflineApp.Commands
{
    public class OpenUrlCommand : CommandBase
    {
        public OpenUrlCommand()
        {
            Events.OnlineChange += OnOnlineChange;
        }

        private void OnOnlineChange(object sender, bool isOnline)
        {
            OnCanExecutedChanged();
        }

        public override bool CanExecute(object parameter)
        {
            // Null is tested first so ToString is never called on it; the text must then pass
            // HasValue and CommandBase's own check.
            return parameter != null && parameter.ToString().HasValue() && base.CanExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            Process.Start(new ProcessStartInfo
                          {
                              FileName = parameter.ToString(),
                              UseShellExecute = true
                          });
        }

        public override void Dispose()
        {
            Events.OnlineChange -= OnOnlineChange;
        }
    }
}
