/*
 * Starts a user login from the users list: a user with a password gets a login modal, and any
 * other user is logged in at once.
 */
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;

namespace Milavo.OfflineApp.ViewModels
{
    public class SelectUserCommand : CommandBase
    {
        public override void Execute(object parameter)
        {
            // Any parameter that is not a User, including null, makes the command do nothing.
            if (parameter is not User user) return;

            if (user.Pwd.HasValue())
            {
                State.CurrModal = new UserLoginViewModel(user);
                return;
            }

            // Reached only when the user has no password value, so no prompt is shown.
            My.UserLogin(user);
        }
    }
}
