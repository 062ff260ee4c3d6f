/*
 * Runs an exam screen, wrapping each question of the exam in a QuestionViewModel and stepping
 * through them with the next command. Moving past the last question shows a results modal and
 * uploads or saves the exam log built from this view model. It then navigates to the video list.
 */
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Milavo.OfflineApp.Services;

namespace Milavo.OfflineApp.ViewModels
{
	public class ExamViewModel : ViewModelBase
	{
		private ObservableCollection<QuestionViewModel> questions;
		private int currentIndex;

		public ExamViewModel(Exam exam, ViewModelBase backViewModel)
		{
			Exam = exam;
			Title = exam.Name;
			questions = new ObservableCollection<QuestionViewModel>();
			foreach (var question in exam.Qs)
				questions.Add(new QuestionViewModel(question));

			NextCommand = new QuestionNavCommand(this, 1);
			ExitCommand = new NavCommand(() => new VideoListViewModel(), false);
		}

		public string Title { get; set; }

		public string Progress
		{
			get
			{
				return $"שאלה {currentIndex + 1} מתוך {questions.Count}";
			}
		}

		public string Score
		{
			get
			{
				return $"ציון {ScoreValue}%";
			}
		}

		public int ScoreValue
		{
			get
			{
				// Integer percentage of fully correct questions, truncated: 2 of 3 gives 200 / 3 =
				// 66.
				return questions.Count(q => q.IsCorrect) * 100 / questions.Count;
			}
		}

		internal async void Move(int direction)
		{
			// Only a forward move on the last question ends the exam. Any other move shifts
			// currentIndex directly, so callers must keep it inside the list.
			if (direction > 0 && IsLastQuestion)
			{
				var result = $"ענית נכונה על {questions.Count(c => c.IsCorrect)} שאלות מתוך {questions.Count()}.\r\nציונך הוא {ScoreValue}";

				State.CurrModal = new MsgViewModel("תוצאות", result)
				{
					BtnCaption = "יציאה מהשאלון"
				};

				// The log call is awaited before ExitCommand runs, so navigation happens only
				// after the upload or save completes.
				await State.ExamLog.UploadOrSave(Models.ExamActionModel.BuildFromView(this), true);
				ExitCommand.Execute(this);
				return;
			}

			currentIndex += direction;
			OnPropertyChanged(nameof(CurrentQuestion));
			OnPropertyChanged(nameof(Progress));
			OnPropertyChanged(nameof(Score));
		}

		public QuestionViewModel CurrentQuestion => questions[currentIndex];

		public IEnumerable<QuestionViewModel> Questions => questions;

		private bool IsFirstQuestion => currentIndex == 0;
		private bool IsLastQuestion => currentIndex == questions.Count - 1;        

		public ICommand NextCommand { get; }
		public ICommand ExitCommand { get; }
		public ICommand AnswerChecked { get; }
		public Exam Exam { get; }
	}
}
