/*
 * Holds one exam question and its answer view models, each of which points back to this question.
 * Answers can be selected freely until CheckAnswers marks the question checked. From then on,
 * IsCorrect and the answer highlighting reflect the selections. Update raises notices for every
 * derived flag, since none of them stores its own state.
 */
using Milavo.OfflineApp.Models;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Milavo.OfflineApp.ViewModels
{
	public class QuestionViewModel : ViewModelBase
	{
		bool _isChecked;

		public QuestionViewModel(Exam.QuestionInfo item)
		{
			Item = item;
			QuestionText = item.Question;
			Answers = new ObservableCollection<AnswerViewModel>(item.Answers.Select(
				a => new AnswerViewModel { Question = this, AnswerText = a.Text, IsCorrect = a.IsCorrect }));

			CheckCommand = new QuestionCheckCommand(this);
		}

		public Exam.QuestionInfo Item { get; }
		public string QuestionText { get; set; }
		public ObservableCollection<AnswerViewModel> Answers { get; set; }

		public bool IsChecked
		{
			get => _isChecked;
			set
			{
				if (value == _isChecked)
					return;

				_isChecked = value;
				Update();
			}
		}

		public bool SelectionMade => Answers.Any(a => a.IsChecked);
		public bool IsNotChecked => !IsChecked;

		public bool IsCorrect
		{
			get
			{
				if (IsChecked)
					return Answers.All(a => a.IsChecked == a.IsCorrect);
				return false;
			}
		}

		public ICommand CheckCommand { get; set; }

		public void CheckAnswers()
		{
			IsChecked = true;
			Update();			
			
			foreach (var answer in Answers)
				answer.Update();

		}

		public void Update()
		{
			OnPropertyChanged(nameof(SelectionMade));
			OnPropertyChanged(nameof(IsChecked));
			OnPropertyChanged(nameof(IsNotChecked));
			OnPropertyChanged(nameof(IsCorrect));
		}
	}
}
