/*
 * Execute forwards to My.UserLogout; CanExecute is inherited unchanged from CommandBase.
 */
using Milavo.OfflineApp.Common;

namespace Milavo.OfflineApp.Commands
{
    public class UserLogoutCommand : CommandBase
    {
        public override void Execute(object parameter)
        {
            My.UserLogout();
        }
    }
}
