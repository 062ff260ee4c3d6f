/*
 * Prepares the current user's challenge scoreboard. The constructor finds the user's stats in the
 * current trivia scores or makes an empty set, makes sure every trivia subject has a score row,
 * and fills in missing subject names. It then switches the app into challenge display mode if it
 * is not there already.
 */
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;
using System.Collections.Generic;
using System.Linq;
using static Milavo.OfflineApp.Models.TriviaScores;

namespace Milavo.OfflineApp.ViewModels.Challenges
{
    public class ChallengesViewModel : ViewModelBase
    {
        public ChallengesViewModel()
        {
            // The null-conditional chain lets missing Scores or Users fall through to the new
            // stats below instead of throwing.
            this.UserStats = State.CurrDataTrivia.Scores?.Users?.FirstOrDefault(x => x.UserID == State.CurrUser.Id);

            if (this.UserStats == null)
            {
                this.UserStats = new UserStats()
                {
                    UserID = State.CurrUser.Id
                };
            }

            if (this.UserStats.ScorePerSubject == null)
            {
                // With no stored rows, every subject gets a row with score and position 0, in
                // subject order.
                this.UserStats.ScorePerSubject = State.CurrDataTrivia.Subjects.Select(s => new UserScore()
                {
                    Subject = s.Name,
                    Score = 0,
                    Position = 0,
                }).ToList();
            }
            else
            {
                // Adds a row for each subject whose ID has no row yet, so subjects added after the
                // stats were saved still appear.
                foreach (var subject in State.CurrDataTrivia.Subjects.Where(s => this.UserStats.ScorePerSubject.All(x => x.SubjectID != s.ID)))
                {
                    this.UserStats.ScorePerSubject.Add(new()
                    {
                        SubjectID = subject.ID,
                        Subject = subject.Name
                    });
                }
            }

            // Rows with a positive SubjectID and no name get their name from the matching subject,
            // or "?" when no subject has that ID.
            foreach (var score in this.ScoreBoard.Where(x => x.SubjectID > 0 && x.Subject.IsEmpty()))
            {
                score.Subject = State.CurrDataTrivia.Subjects.FirstOrDefault(x => x.ID == score.SubjectID)?.Name ?? "?";
            }

            if (State.DisplayMode != DisplayModes.Challenge)
            {
                State.DisplayMode = DisplayModes.Challenge;
                Common.Events.OnDisplayModeChange();
            }
        }

        public UserStats UserStats { get; set; }

        /// <summary>
        /// ScoreBoard is the same list as UserStats.ScorePerSubject, so the edits above are what
        /// the view shows.
        /// </summary>
        public List<UserScore> ScoreBoard => this.UserStats.ScorePerSubject;
        public List<TriviaTop10> Top10 => State.CurrDataTrivia.Top10;
    }
}
