/*
 * Moves the exam view model by a fixed step on each run. ExamViewModel passes 1, so each run
 * advances one question or ends the exam.
 */
using Milavo.OfflineApp.Commands;

namespace Milavo.OfflineApp.ViewModels
{
	public class QuestionNavCommand : CommandBase
    {
		private ExamViewModel? examViewModel;
		private readonly int direction;

		public QuestionNavCommand()
		{ }
		
		public QuestionNavCommand(ExamViewModel examViewModel, int direction)
		{
			this.examViewModel = examViewModel;
			this.direction = direction;
		}

		public override void Execute(object parameter)
		{
			examViewModel.Move(direction);			
		}
	}
}
