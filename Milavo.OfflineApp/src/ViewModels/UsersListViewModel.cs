/*
 * Backs the users list screen. It copies the users from State.CurrData into an observable list of
 * row view models and rebuilds that list each time the profile-synced event fires. It also passes
 * changes in online status on to its bindings and offers select, exit and logout commands. Its
 * handlers stay on the static events until Dispose removes them.
 */
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Milavo.OfflineApp.ViewModels
{
    public class UsersListViewModel : ViewModelBase
    {
        private UserViewModel _subuser;
        private string _pwd;

        public ObservableCollection<UserViewModel> UsersList { get; } = new ObservableCollection<UserViewModel>();

        public UsersListViewModel()
        {
            Events.OnlineChange += OnOnlineChange;
            Events.SyncedProfile += OnSyncedProfile;

            // The select command must exist before the first OnSyncedProfile call below, because
            // every row is built with it; set later, the rows would hold null.
            SelectUserCommand = new SelectUserCommand();
            this.ExitCommand = new ExitCommand();
            this.LogoutCommand = new AccountLogoutCommand();

            // Fills the list once at construction instead of waiting for the first sync event.
            OnSyncedProfile(null, null);
        }

        private void OnOnlineChange(object sender, bool isOnline)
        {
            OnPropertyChanged(nameof(IsOnline));
        }

        private void OnSyncedProfile(object sender, EventArgs e)
        {
            // With no data loaded, the current list is kept as it is instead of being cleared.
            if (State.CurrData == null) return;

            // Clear then re-add rebuilds every row, so rows reflect the latest user objects rather
            // than being matched to old ones.
            UsersList.Clear();
            foreach (User user in State.CurrData.Users)
            {
                UsersList.Add(new UserViewModel(user, this.SelectUserCommand));
            }
            // NoUsers is computed from the list, so it needs its own notification after the
            // rebuild.
            OnPropertyChanged(nameof(NoUsers));
        }

        public bool NoUsers => !UsersList.Any();

        public bool IsOnline => State.IsOnline;

        /// <summary>
        /// Returns one caption for non-trial accounts and another for trial accounts; it raises no
        /// change notification, so the shown text follows the account state at the time of binding.
        /// </summary>
        public string LogoutCaption
        {
            get
            {
                if (!State.CurrAccount.IsTrial)
                {
                    return "ניתוק המנוי שלי מהתוכנה";
                }

                return "כניסה לבעלי מנוי";
            }
        }


        public UserViewModel Subuser
        {
            get => _subuser;
            set
            {
                _subuser = value;
                OnPropertyChanged(nameof(Subuser));
            }
        }

        public string Pwd
        {
            get => _pwd;
            set
            {
                _pwd = value;
                OnPropertyChanged(nameof(Pwd));
            }
        }

        public ICommand SelectUserCommand { get; }

        public ICommand ExitCommand { get; }

        public ICommand LogoutCommand { get; }

        /// <summary>
        /// Unsubscribing is needed because the event holds a reference to this instance; without it
        /// the instance would keep receiving events and stay in memory.
        /// </summary>
        public override void Dispose()
        {
            Events.OnlineChange -= OnOnlineChange;
            Events.SyncedProfile -= OnSyncedProfile;

            base.Dispose();
        }
    }
}
