using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels;

namespace Milavo.OfflineApp.Commands
{
    /// <summary>
    /// Opens an exam page, with the stored back view model, and is always enabled.
    /// </summary>
    public class SelectExamCommand : CommandBase
    {
        private readonly Exam exam;
        private readonly ViewModelBase backViewModel;

        public SelectExamCommand(Exam exam, ViewModelBase backViewModel)
        {
            this.exam = exam;
            this.backViewModel = backViewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Clears any open modal first, so the new page is not left behind a dialog.
        /// </summary>
        public override void Execute(object parameter)
        {
            State.CurrModal = null;
            State.CurrPage = new ExamViewModel(exam, backViewModel);
        }
    }
}
