/*
 * Backs the challenge instructions screen. The constructor switches the app into challenge display
 * mode and sets up navigation to the challenges screen. The bound properties read the current
 * trivia data from State on every get.
 */
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;
using System.Linq;
using System.Windows.Input;

namespace Milavo.OfflineApp.ViewModels.Challenges
{
    public class ChallengesInstructionsViewModel : ViewModelBase
    {
        public ChallengesInstructionsViewModel()
        {
            // Mode and event change only when the app is not already in challenge mode, so
            // listeners are not told about a switch that did not happen.
            if (State.DisplayMode != DisplayModes.Challenge)
            {
                State.DisplayMode = DisplayModes.Challenge;
                Events.OnDisplayModeChange();
            }

            GoToMain = new NavCommand(() => new ChallengesViewModel());
        }

        public string CallengeDesc => State.CurrDataTrivia.Desc;
        public DataTrivia.TriviaSettings CallengeSettings => State.CurrDataTrivia.Settings;
        /// <summary>
        /// Joins the subject names in their stored order, for example "Math, History"; an empty
        /// subject list gives an empty string.
        /// </summary>
        public string SubjectNames => string.Join(", ", State.CurrDataTrivia.Subjects.Select(x => x.Name));

        public ICommand GoToMain { get; set; }
    }
}
