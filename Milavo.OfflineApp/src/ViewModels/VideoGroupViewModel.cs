/*
 * Named group holding a video collection that starts empty. Callers fill the ObservableCollection
 * so that bound lists update as items are added.
 */
using System.Collections.ObjectModel;

namespace Milavo.OfflineApp.ViewModels;

public class VideoGroupViewModel : ViewModelBase
{
    public VideoGroupViewModel(string name)
    {
        Name = name;
        Videos = new ObservableCollection<VideoSmViewModel>();
    }

    public string Name { get; set; }
    public ObservableCollection<VideoSmViewModel> Videos { get; set; }
}
