/*
 * Command that is always executable and passes its parameter to VideoListViewModel.SetGroup. The
 * parameter must be a boxed int, or the cast throws InvalidCastException.
 */
using Milavo.OfflineApp.Commands;

namespace Milavo.OfflineApp.ViewModels;

public class SetGroupCommand : CommandBase
{
    private VideoListViewModel viewModel;

    public SetGroupCommand()
    {
    }

    public SetGroupCommand(VideoListViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    public override bool CanExecute(object parameter)
    {
        return true;
    }

    public override void Execute(object parameter)
    {
        viewModel.SetGroup((int)parameter);
    }
}
