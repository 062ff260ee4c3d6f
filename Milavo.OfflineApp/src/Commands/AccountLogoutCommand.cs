/*
 * Logs the current account out through the shared My helper whenever the command runs, and ignores
 * the command parameter.
 */
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels;

namespace Milavo.OfflineApp.Commands
{
    /// <summary>
    /// Has no state of its own, so one instance can be bound to any number of controls.
    /// </summary>
    public class AccountLogoutCommand : CommandBase
    {
        public override void Execute(object parameter)
        {
            My.AccountLogout();
        }
    }
}
