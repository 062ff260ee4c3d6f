/*
 * Backs a login screen: it holds the entered username, validates it on every set, and exposes
 * submit, website and trial commands built around this instance. Validation messages are kept per
 * property, and they drive HasErrors, GetErrors and CanSubmit. Online-state changes arrive through
 * a shared static event that the constructor subscribes to and Dispose releases.
 */
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Services;
using System.Collections;
using System.ComponentModel;
using System.Windows.Input;

namespace Milavo.OfflineApp.ViewModels;

public class AccountLoginViewModel : ViewModelBase
{
    /// <summary>
    /// Maps a property name to its messages. A key exists only while it has at least one message,
    /// because clearErrors removes the whole key.
    /// </summary>
    private readonly Dictionary<string, List<string>> _propertyNameToErrorsDictionary;

    private string _username;
    private string _submitErrorMessage;
    private bool _isSubmitting;

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public AccountLoginViewModel()
    {
        // A static event holds a reference to this instance until Dispose unsubscribes.
        Common.Events.OnlineChange += OnOnlineChange;
        SubmitCommand = new AccountLoginCommand(this);
        WebsiteCommand = new Commands.OpenUrlCommand();
        TrialCommand = new TrialLoginCommand(this);
        _propertyNameToErrorsDictionary = new Dictionary<string, List<string>>();
    }

    /// <summary>
    /// IsOnline, IsOffline, HasTrial and BtnTrialName read State on every get, so raising these
    /// notifications is the only way bound controls refresh.
    /// </summary>
    private void OnOnlineChange(object sender, bool isOnline)
    {
        OnPropertyChanged(nameof(IsOnline));
        OnPropertyChanged(nameof(IsOffline));
        OnPropertyChanged(nameof(HasTrial));
        OnPropertyChanged(nameof(BtnTrialName));
    }

    public bool IsOnline => State.IsOnline;

    public bool IsOffline => !IsOnline;

    public bool HasTrial => State.TrialData != null;

    /// <summary>
    /// Strips a fixed suffix from the trial's LName. When there is no trial data, the
    /// null-conditional yields null and a fixed fallback label is used instead.
    /// </summary>
    public string BtnTrialName => $"לחצו להפעלת {State.TrialData?.LName.Replace(" - קוד מבצע - TRLMD1", "") ?? "גרסת ניסיון"}";

    public ICommand SubmitCommand { get; }

    public ICommand WebsiteCommand { get; }

    public ICommand TrialCommand { get; }

    public string Username
    {
        get => _username;
        set
        {
            _username = value;
            OnPropertyChanged(nameof(Username));
            // Existing errors are cleared first so that a repeated invalid value cannot stack
            // duplicate messages.
            clearErrors(nameof(Username));

            if (Username.IsEmpty())
                addError("Username cannot be empty.", nameof(Username));

            // Raised after validation so that bindings re-read CanSubmit against the updated error
            // state.
            OnPropertyChanged(nameof(CanSubmit));
        }
    }

    /// <summary>
    /// Example: for an empty username, HasValue fails and an error is also recorded, so both
    /// conditions block submission.
    /// </summary>
    public bool CanSubmit => Username.HasValue() && !HasErrors;

    public string SubmitErrorMessage
    {
        get => _submitErrorMessage;
        set
        {
            _submitErrorMessage = value;
            OnPropertyChanged(nameof(SubmitErrorMessage));
            OnPropertyChanged(nameof(HasSubmitErrorMessage));
        }
    }

    public bool HasSubmitErrorMessage => SubmitErrorMessage.HasValue();

    public bool IsSubmitting
    {
        get => _isSubmitting;
        set
        {
            _isSubmitting = value;
            OnPropertyChanged(nameof(IsSubmitting));
        }
    }

    /// <summary>
    /// True when any key is present. This works because cleared properties are removed rather than
    /// left with empty lists.
    /// </summary>
    public bool HasErrors => _propertyNameToErrorsDictionary.Any();

    public IEnumerable GetErrors(string propertyName)
    {
        // Unknown properties get a fresh empty list instead of null.
        return _propertyNameToErrorsDictionary.GetValueOrDefault(propertyName, new List<string>());
    }

    private void addError(string errorMessage, string propertyName)
    {
        // Creates the list on the first error for a property. Later errors append to it.
        if (!_propertyNameToErrorsDictionary.ContainsKey(propertyName))
            _propertyNameToErrorsDictionary.Add(propertyName, new List<string>());

        _propertyNameToErrorsDictionary[propertyName].Add(errorMessage);
        onErrorsChanged(propertyName);
    }

    private void clearErrors(string propertyName)
    {
        // Removing a missing key is harmless, but ErrorsChanged is still raised.
        _propertyNameToErrorsDictionary.Remove(propertyName);
        onErrorsChanged(propertyName);
    }

    private void onErrorsChanged(string propertyName)
    {
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }

    public override void Dispose()
    {
        // Without this, the static event would keep this view model alive and keep raising
        // notifications on it.
        Common.Events.OnlineChange -= OnOnlineChange;
        base.Dispose();
    }
}
