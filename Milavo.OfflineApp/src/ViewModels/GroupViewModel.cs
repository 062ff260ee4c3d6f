/*
 * Represents one selectable group by ID and name. Its Select command forwards to the given
 * VideoListViewModel through SetGroupCommand. SetSelection updates IsSelected and raises a change
 * notification so the highlight follows.
 */
using System.Windows.Input;

namespace Milavo.OfflineApp.ViewModels;

public class GroupViewModel : ViewModelBase
{
    public GroupViewModel(VideoListViewModel vm, int id, string name)
    {
        ID = id;
        Name = name;
        Select = new SetGroupCommand(vm);
    }

    public int ID { get; set; }
    public string Name { get; set; }
    public bool IsSelected { get; set; }
    public ICommand Select { get; set; }

    public void SetSelection(bool newState)
    {
        IsSelected = newState;
        OnPropertyChanged(nameof(IsSelected));
    }
}
