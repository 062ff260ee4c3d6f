/*
 * Process-wide static state shared by services and view models: connection and download flags, the
 * signed-in account, user and synced data, and the current page and modal. Replacing CurrPage or
 * CurrModal disposes the previous view model and raises a change event. The three log services are
 * built by the static initializers, so each loads its files when State is first used.
 */
using System;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.ViewModels;

namespace Milavo.OfflineApp.Services
{
    public static class State
    {


        public static bool IsDownloading { get; set; }
        public static bool IsOnline { get; set; }
        public static OfflineAuthAccount TrialData { get; set; }
        public static Data CurrData { get; set; }
        public static DataTrivia CurrDataTrivia { get; set; }
        public static OfflineAuthAccount CurrAccount { get; set; }
        public static User CurrUser { get; set; }
        public static DisplayModes DisplayMode { get; set; }
        /// <summary>
        /// False when CurrData is null. Otherwise it needs a signed-in account, a connection, no
        /// running download, and either a subscription or a course.
        /// </summary>
        public static bool CanSync => CurrAccount != null && IsOnline && !IsDownloading && ((CurrData?.IsSubscribed ?? false) || (CurrData?.HasCourse ?? false));
        private static ViewModelBase _currPage;
        public static ViewModelBase CurrPage
        {
            get
            {
                return _currPage;
            }
            set
            {
                // The old page is disposed before the new one is stored and listeners are told.
                // Assigning null closes the current page.
                _currPage?.Dispose();
                _currPage = value;
                CurrPageChanged?.Invoke();
            }
        }
        public static event Action CurrPageChanged;

        private static ViewModelBase _currModal;
        public static ViewModelBase CurrModal
        {
            get
            {
                return _currModal;
            }
            set
            {

                _currModal?.Dispose();
                _currModal = value;
                CurrModalChanged?.Invoke();
            }
        }
        public static event Action CurrModalChanged;

        public static DateTime LastSync { get; set; } = DateTime.MinValue;
        public static VideoLogService VideoLog { get; } = new VideoLogService();
        public static ExamLogService ExamLog { get; } = new ExamLogService();
        public static TriviaLogService ChallengesLog { get; } = new TriviaLogService();
    }
}
