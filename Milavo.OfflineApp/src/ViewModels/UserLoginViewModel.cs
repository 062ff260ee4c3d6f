/*
 * Drives the password prompt for one user who has already been chosen. UserLoginViewModel holds
 * the error message and two commands. UserLoginCommand reads the password from the PasswordBox
 * passed as its command parameter and compares it with the user's stored Pwd. It then either sets
 * SubmitErrorMessage on the view model or hands the user to My.UserLogin. SwitchUserCommand
 * navigates back to the users list.
 */
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Milavo.OfflineApp.Common;

namespace Milavo.OfflineApp.ViewModels;

public class UserLoginViewModel : ViewModelBase
{
    public UserLoginViewModel(User user)
    {
        SubmitCommand = new UserLoginCommand(this, user);
        SwitchUserCommand = new NavCommand(() => new UsersListViewModel(), true);
        _propertyNameToErrorsDictionary = new Dictionary<string, List<string>>();
    }

    private readonly Dictionary<string, List<string>>
        _propertyNameToErrorsDictionary;

    public ICommand SubmitCommand { get; }
    public ICommand SwitchUserCommand { get; }

    private string _submitErrorMessage;

    public string SubmitErrorMessage
    {
        get => _submitErrorMessage;
        // Setting the message also raises HasSubmitErrorMessage, which is derived from it and has
        // no field of its own.
        set
        {
            _submitErrorMessage = value;
            OnPropertyChanged(nameof(SubmitErrorMessage));
            OnPropertyChanged(nameof(HasSubmitErrorMessage));
        }
    }

    public bool HasSubmitErrorMessage => SubmitErrorMessage.HasValue();

    private bool _isSubmitting;

    public bool IsSubmitting
    {
        get => _isSubmitting;
        set
        {
            _isSubmitting = value;
            OnPropertyChanged(nameof(IsSubmitting));
        }
    }

    public bool HasErrors => _propertyNameToErrorsDictionary.Any();

    public IEnumerable GetErrors(string propertyName)
    {
        return _propertyNameToErrorsDictionary.GetValueOrDefault(propertyName, new List<string>());
    }
}

public class UserLoginCommand : CommandBase
{
    private readonly UserLoginViewModel viewModel;
    private readonly User user;

    public UserLoginCommand(UserLoginViewModel viewModel, User user)
    {
        this.viewModel = viewModel;
        this.user = user;
    }

    public override bool CanExecute(object parameter)
    {
        return base.CanExecute(parameter);
    }

    public override void Execute(object parameter)
    {
        // The parameter must be a PasswordBox, since the cast throws otherwise. An empty password
        // stops here, before the comparison.
        var ps = (PasswordBox)parameter;
        if (ps.Password.IsEmpty())
        {
            viewModel.SubmitErrorMessage = "יש להזין סיסמה";
            return;
        }

        // string.Equals compares with ordinal rules, so the match is exact and case-sensitive.
        if (!user.Pwd.Equals(ps.Password))
        {
            viewModel.SubmitErrorMessage = "סיסמה שגויה";
            return;
        }

        My.UserLogin(user);
    }
}
