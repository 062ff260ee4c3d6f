/*
 * Builds and drives one challenge round. The constructor picks random subjects and questions from
 * the current trivia data, shuffles each question's answers, and wraps each question in a game
 * answer record. The view reads the current question by index and totals over all records;
 * NextQuestion and SetQuestionIndex move the index and raise the notifications the bindings depend
 * on.
 */
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Milavo.OfflineApp.ViewModels.Challenges
{
    public class ChallengesQuestionViewModel : ViewModelBase
    {
        private TriviaGame game;
        private int currQuestionIndex;
        private bool canSplit = true;
        private bool canSolve = true;

        public ChallengesQuestionViewModel()
        {
            game = new TriviaGame();

            int subjectCount = 0;

            // Sorting by a new Guid per item shuffles the subjects, and Take(3) keeps at most
            // three; fewer subjects simply give fewer questions.
            foreach (var subject in State.CurrDataTrivia.Subjects.OrderBy(x => Guid.NewGuid()).Take(3))
            {
                // The first two subjects give up to 3 questions each and the third up to 4. With
                // three subjects of 5 questions each this gives 3 + 3 + 4 = 10 questions; with
                // only two subjects it gives 6.
                foreach (var q in subject.Qs.OrderBy(x => Guid.NewGuid()).Take(subjectCount < 2 ? 3 : 4))
                {
                    // These writes change the question objects held in State.CurrDataTrivia, so
                    // the shuffled answer order and subject name stay on the shared data.
                    q.Subject = subject.Name;
                    q.Answers = q.Answers.OrderBy(x => Guid.NewGuid()).ToList();

                    game.Answers.Add(new()
                    {
                        TriviaQID = q.ID,
                        Question = q,
                        SelectedAnswer = null
                    });
                }

                // Counts the subjects processed so far, which sets how many questions the next
                // subject gives.
                subjectCount++;
            }

            SetQuestionIndex(0);
        }


        /// <summary>
        /// The three totals sum fields of every answer record, answered or not, and are computed
        /// fresh on each read.
        /// </summary>
        public int TotalTime => game.Answers.Sum(q => q.AnswerTime);
        public int TotalScore => game.Answers.Sum(q => q.Score);
        public int TotalBonus => game.Answers.Sum(q => q.Bonus);

        public int CurrQuestionNumber => this.currQuestionIndex + 1;
        public List<TriviaGame.UserTriviaA> Answers => game.Answers;

        public int TotalQuestionCount => game.Answers.Count;

        private void SetQuestionIndex(int index)
        {
            this.currQuestionIndex = index;
            OnPropertyChanged(nameof(CurrQuestion));
            OnPropertyChanged(nameof(this.CurrQuestionNumber));
        }

        /// <summary>
        /// Moves forward one question and notifies the current question, its number and the Next
        /// button's visibility.
        /// </summary>
        internal void NextQuestion()
        {
            if (this.currQuestionIndex < game.Answers.Count)
                this.currQuestionIndex++;
            
            OnPropertyChanged(nameof(CurrQuestion));
            OnPropertyChanged(nameof(this.CurrQuestionNumber));
            OnPropertyChanged(nameof(this.ShowNext));
        }

        public TriviaGame.UserTriviaA CurrQuestion => game.Answers[this.currQuestionIndex];
        public bool IsLastQuestion => this.currQuestionIndex == game.Answers.Count - 1;

        /// <summary>
        /// Hidden rather than Collapsed keeps the button's layout space, so the screen does not
        /// shift when an answer is chosen.
        /// </summary>
        public Visibility ShowNext => CurrQuestion.SelectedAnswer == null ? Visibility.Hidden : Visibility.Visible;

        /// <summary>
        /// Distinct keeps the first-seen order of subjects in the picked questions, which follows
        /// the shuffled subject order.
        /// </summary>
        public List<string> Subjects => game.Answers.Select(q => q.Question.Subject).Distinct().ToList();

        /// <summary>
        /// CanSplit and CanSolve start true, and each setter raises a change so bound lifeline
        /// controls update.
        /// </summary>
        public bool CanSplit
        {
            get => canSplit; 
            set
            {
                canSplit = value;
                OnPropertyChanged(nameof(CanSplit));
            }
        }

        public bool CanSolve
        {
            get => canSolve;
            set
            {
                canSolve = value;
                OnPropertyChanged(nameof(CanSolve));
            }
        }
    }
}
