/*
 * Top-level shell view model that builds the navbar and footer view models and mirrors
 * State.CurrPage and State.CurrModal as CurrentViewModel and CurrentModalViewModel. It relays the
 * two State change events as property change notifications. A modal change also raises
 * IsModalOpen, which is true whenever a modal view model is set.
 */
using Milavo.OfflineApp.Services;

namespace Milavo.OfflineApp.ViewModels;

public class LayoutViewModel : ViewModelBase
{
    public LayoutViewModel()
    {
        NavbarViewModel = new NavbarViewModel();
        State.CurrPageChanged += OnViewModelChanged;

        FooterViewModel = new FooterViewModel();
        State.CurrModalChanged += OnModalViewModelChanged;
    }

    public NavbarViewModel NavbarViewModel { get; set; }

    public ViewModelBase CurrentViewModel => State.CurrPage;

    void OnViewModelChanged()
    {
        OnPropertyChanged(nameof(CurrentViewModel));
    }

    public FooterViewModel FooterViewModel { get; set; }

    public ViewModelBase CurrentModalViewModel => State.CurrModal;

    void OnModalViewModelChanged()
    {
        OnPropertyChanged(nameof(CurrentModalViewModel));
        OnPropertyChanged(nameof(IsModalOpen));
    }

    public bool IsModalOpen => CurrentModalViewModel != null;
}
