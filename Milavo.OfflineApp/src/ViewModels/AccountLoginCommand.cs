/*
 * Submits the login form. The password comes from the PasswordBox passed as the command parameter
 * and is sent with the view model's Username to the login API. A failure message is shown through
 * SubmitErrorMessage. The command re-raises its can-execute state whenever the view model reports
 * a CanSubmit change.
 */
using System;
using System.Windows.Controls;
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Services;

namespace Milavo.OfflineApp.ViewModels
{
	public class AccountLoginCommand : CommandBase
	{
		private readonly AccountLoginViewModel viewModel;

		public AccountLoginCommand(AccountLoginViewModel viewModel)
		{
			this.viewModel = viewModel;
			viewModel.PropertyChanged += ViewModel_PropertyChanged;
		}

		private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(AccountLoginViewModel.CanSubmit))
				OnCanExecutedChanged();
		}

		public override bool CanExecute(object parameter)
			=> viewModel.CanSubmit && base.CanExecute(parameter);

		public async override void Execute(object parameter)
		{
			var pb = parameter as PasswordBox;

			if (pb.Password.IsEmpty())
			{
				viewModel.SubmitErrorMessage = "יש להזין סיסמה";
				return;
			}

			var login = await My.RestApi.Login(new Models.OfflineLoginReq(viewModel.Username, pb.Password));

			// Any positive Code is a failure. On success the returned account is handed to
			// My.AccountLogin.
			if (login.Code > 0)
			{
				viewModel.SubmitErrorMessage = login.Msg;
				return;
			}
			
			My.AccountLogin(login.Data.Account);
		}
	}
}
