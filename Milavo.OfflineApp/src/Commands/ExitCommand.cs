/*
 * Shuts the WPF application down when the command runs, and ignores the command parameter.
 */
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels;
using System.Windows;

namespace Milavo.OfflineApp.Commands
{
    public class ExitCommand : CommandBase
    {
        public override void Execute(object parameter)
        {
            // Shutdown ends the dispatcher loop, so code after the call should not expect the UI
            // to stay usable.
            Application.Current.Shutdown();
        }
    }
}
