/*
 * Command that always reports itself executable and, when run, calls CheckAnswers on the
 * QuestionViewModel given to its constructor, ignoring the command parameter.
 */
using Milavo.OfflineApp.Commands;

namespace Milavo.OfflineApp.ViewModels;

public class QuestionCheckCommand : CommandBase
{
    private QuestionViewModel questionViewModel;

    public QuestionCheckCommand()
    {
    }

    public QuestionCheckCommand(QuestionViewModel questionViewModel)
    {
        this.questionViewModel = questionViewModel;
    }

    public override bool CanExecute(object parameter)
    {
        return true;
    }

    public override void Execute(object parameter)
    {
        questionViewModel.CheckAnswers();
    }
}
