using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Milavo.OfflineApp.ViewModels;

/// <summary>
/// ViewModelBase is a base class which allows <see cref="INotifyPropertyChanged"/> and <see cref="IDisposable"/> handling
/// </summary>
public class ViewModelBase : INotifyPropertyChanged, IDisposable
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        try
        {
            // Notification is queued on the UI dispatcher, so listeners run later on the UI
            // thread, even when a property is set from another thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }));
        }
        catch (Exception)
        {
        }
    }

    public virtual void Dispose() { }
}
