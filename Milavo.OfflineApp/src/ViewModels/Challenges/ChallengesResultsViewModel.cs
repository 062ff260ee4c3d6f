/*
 * Holds the figures shown on the challenge results screen and offers a command that goes back to
 * the challenges screen. Its properties are settable, and nothing in this class fills them.
 */
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;
using System.Windows.Input;
using static Milavo.OfflineApp.Models.TriviaGame;

namespace Milavo.OfflineApp.ViewModels.Challenges
{
    public class ChallengesResultsViewModel : ViewModelBase
    {
        public ChallengesResultsViewModel()
        {
            // Builds a new ChallengesViewModel on each use, so the scoreboard is read again from
            // State when it opens.
            GotoScoreBoard = new NavCommand(() => new ChallengesViewModel());
        }

        public string TimeTaken { get; set; }
        public int Score { get; set; }
        public int Bonus { get; set; } 
        public string Lifelines { get; set; }
        public string Subjects { get; set; }

        /// <summary>
        /// Computed on each read, so for Score 80 and Bonus 15 it gives 95 even if the two are set
        /// after construction.
        /// </summary>
        public int TotalScoreWithBonus => this.Score + this.Bonus;

        public ICommand GotoScoreBoard { get; set; }
    }
}
