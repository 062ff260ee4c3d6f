/*
 * Logs in with the trial identity in State.TrialData, sending its Uid as the login request. On
 * success, an account copied from the returned Uid, names and trial flag is passed to
 * My.AccountLogin. Errors appear through the shared login view model's SubmitErrorMessage.
 */
using System;
using System.Windows.Controls;
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.Entities;
using My = Milavo.OfflineApp.Common.My;
using Milavo.OfflineApp.Models;

namespace Milavo.OfflineApp.ViewModels
{
	public class TrialLoginCommand : CommandBase
	{
		private readonly AccountLoginViewModel viewModel;

		public TrialLoginCommand(AccountLoginViewModel viewModel)
		{
			this.viewModel = viewModel;
			viewModel.PropertyChanged += ViewModel_PropertyChanged;
		}

		private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(AccountLoginViewModel.CanSubmit))
				OnCanExecutedChanged();
		}

		/// <summary>
		/// Enabled only while trial data is loaded. The CanSubmit notice just makes WPF query this
		/// again, because CanSubmit itself is never read here.
		/// </summary>
		public override bool CanExecute(object parameter)
			=> Milavo.OfflineApp.Services.State.TrialData != null;

		public async override void Execute(object parameter)
		{
			var login = await My.RestApi.Login(new Models.OfflineLoginReq(Milavo.OfflineApp.Services.State.TrialData.Uid.ToString()));

			if (login.Code > 0)
			{
				viewModel.SubmitErrorMessage = login.Msg;
				return;
			}

			My.AccountLogin(new OfflineAuthAccount
			{
				Uid = login.Data.Account.Uid,
				FName = login.Data.Account.FName,
				LName = login.Data.Account.LName,
				IsTrial = login.Data.Account.IsTrial
			});
		}
	}
}
