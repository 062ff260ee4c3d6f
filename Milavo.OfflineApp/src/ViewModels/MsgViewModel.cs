/*
 * Shows a titled message with a close button. With isExitCommand set, closing exits through
 * ExitCommand and a logout command is offered. Otherwise closing runs a NavCommand built from a
 * factory that returns null.
 */
using System.Windows.Input;
using Milavo.OfflineApp.Commands;

namespace Milavo.OfflineApp.ViewModels;

public class MsgViewModel : ViewModelBase
{
    public MsgViewModel(string title, string msg, bool isExitCommand=false)
    {
        Title = title;
        Msg = msg;
        CloseCommand = isExitCommand? new ExitCommand() : new NavCommand(()=>null, true);

        if (isExitCommand)
        {
            AllowLogout = true;
            LogoutCommand = new AccountLogoutCommand();
        }
    }
        
    public string Title { get; private set; }
    public string Msg { get; private set; }
    public string BtnCaption { get; set; } = "יציאה";
    public bool AllowLogout { get; private set; }
    public ICommand CloseCommand { get; private set; }
    public ICommand LogoutCommand { get; }
}
