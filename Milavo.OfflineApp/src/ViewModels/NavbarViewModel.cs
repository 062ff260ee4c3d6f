/*
 * Backs the navigation bar with account and user names, display-mode flags and commands for the
 * website, switching user, the challenges screen and the study list. Account, user and
 * display-mode events only raise property change notifications, because every shown value is read
 * live from State. Dispose removes all five handlers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels.Challenges;

namespace Milavo.OfflineApp.ViewModels;

public class NavbarViewModel : ViewModelBase
{
    public NavbarViewModel()
    {
        Events.AccountLogin += OnAccountChange;
        Events.AccountLogout += OnAccountChange;
        Events.UserLogin += OnUserChange;
        Events.UserLogout += OnUserChange;
        Events.DisplayModeChange += OnDisplayModeChange;

        WebsiteCommand = new OpenUrlCommand();
        SwitchUserCommand = new UserLogoutCommand();
        // Decided when it runs: the trivia data is read (trivia.d) and synced after this is built.
        OpenChallengesCommand = new RelayCommand(_ =>
        {
            // When State.CurrDataTrivia is null, a Windows Forms warning box is shown in place of
            // calling My.OpenChallenges.
            if (State.CurrDataTrivia == null)
            {
                MessageBox.Show("אתגר הטירוויה אינו זמין\u00A0למשתמש\u00A0זה", "לא זמין",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                My.OpenChallenges();
            }
        }, null);

        OpenStudyCommand = new NavCommand(() => new VideoListViewModel());
    }

    void OnAccountChange(object sender, EventArgs e)
    {
        OnPropertyChanged(nameof(AccountFamilyName));
        OnPropertyChanged(nameof(HasCurrAccount));
    }

    void OnUserChange(object sender, EventArgs e)
    {
        OnPropertyChanged(nameof(UserName));
        OnPropertyChanged(nameof(HasCurrUser));
        // A user change also raises the display-mode flags, since they depend on State.CurrData
        // and State.CurrDataTrivia.
        OnDisplayModeChange(null, null);
    }

    void OnDisplayModeChange(object sender, EventArgs e)
    {
        OnPropertyChanged(nameof(DisplayModeRelevant));
        OnPropertyChanged(nameof(DisplayModeStudy));
        OnPropertyChanged(nameof(DisplayTrivia));
        OnPropertyChanged(nameof(DisplayModeChallenge));
    }

    public string AccountFamilyName
    {
        get
        {
            // The getter has four outcomes. No account gives "?", and a non-trial account gets a
            // prefix before LName. A trial LName without the marker phrase is returned unchanged,
            // and otherwise a fresh suffix is built.
            if (State.CurrAccount == null) return "?";
            if (!State.CurrAccount.IsTrial)
                return "משפחת " + State.CurrAccount.LName;
            else
            {
                if (!State.CurrAccount.LName.Contains("תרי\"ג")) return State.CurrAccount.LName;
                var lName = State.CurrAccount.LName;
                // The known suffix text is removed first so it is not repeated when the new suffix
                // is appended below.
                if (lName.Contains("קוד מבצע")) lName = lName.Replace(" - קוד מבצע - TRLMD1", "");
                // Random.Next excludes its upper bound, so each of the five characters falls
                // between 'A' and 'R', and FName follows them. Because the letters are random,
                // each read of this property can return different text.
                var encryptedUUIDSocial = string.Join("",
                    Enumerable.Repeat(0, 5).Select(n => (char)new Random().Next('A', 'S')));
                encryptedUUIDSocial += State.CurrAccount.FName;
                lName += " - קוד מבצע - " + encryptedUUIDSocial;

                return lName;
            }
        }
    }

    public bool HasCurrAccount => State.CurrAccount != null;

    public string UserName => State.CurrUser == null ? "" : State.CurrUser.Name;
    public bool HasCurrUser => State.CurrUser != null;


    /// <summary>
    /// A null State.CurrData makes both comparisons false, so every display-mode flag is false
    /// while it is null.
    /// </summary>
    private bool DisplayModeRelevant => State.CurrData?.IsChallenge == true && State.CurrData?.IsTrial == false;

    public bool DisplayModeStudy => DisplayModeRelevant && State.DisplayMode == DisplayModes.Study;
    public bool DisplayModeChallenge => DisplayModeRelevant && State.DisplayMode == DisplayModes.Challenge;

    public bool DisplayTrivia => State.CurrDataTrivia != null && DisplayModeStudy;

    public ICommand WebsiteCommand { get; }
    public ICommand SwitchUserCommand { get; }
    public ICommand OpenChallengesCommand { get; }
    public ICommand OpenStudyCommand { get; }


    public override void Dispose()
    {
        Events.AccountLogin -= OnAccountChange;
        Events.AccountLogout -= OnAccountChange;
        Events.UserLogin -= OnUserChange;
        Events.UserLogout -= OnUserChange;
        Events.DisplayModeChange -= OnDisplayModeChange;
        base.Dispose();
    }
}
