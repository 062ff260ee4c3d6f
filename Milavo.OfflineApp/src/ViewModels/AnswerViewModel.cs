/*
 * Represents one answer option and the highlighting it gets once its question is checked. Toggling
 * IsChecked makes the owning question refresh. The question's check step calls Update so the two
 * Answered flags are read again.
 */
namespace Milavo.OfflineApp.ViewModels
{
	public class AnswerViewModel : ViewModelBase
	{
		bool _isChecked;

		public QuestionViewModel Question { get; internal set; }
		public string AnswerText { get; set; }
		public bool IsCorrect { get; set; }

		public bool IsChecked
		{
			get => _isChecked;
			set
			{
				if (_isChecked != value)
				{
					_isChecked = value;
					OnPropertyChanged(nameof(IsChecked));
					Question.Update();
				}
			}
		}		

		public bool AnsweredCorrect => Question.IsChecked && IsCorrect;
		public bool AnsweredIncorrect => Question.IsChecked && _isChecked && !IsCorrect;
		
		internal void Update()
		{
			OnPropertyChanged(nameof(AnsweredCorrect));
			OnPropertyChanged(nameof(AnsweredIncorrect));
        }
	}
}
