/*
 * Navigates by calling a stored factory and putting the new view model in shared State, either as
 * the current page or as the current modal.
 */
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels;
using System;

namespace Milavo.OfflineApp.Commands
{
    public class NavCommand : CommandBase
    {
        /// <summary>
        /// The factory is called on every Execute, so each navigation gets a fresh view model
        /// instead of reusing an earlier one.
        /// </summary>
        private readonly Func<ViewModelBase> createViewModel;
        /// <summary>
        /// False by default, so a command built with only a factory replaces the page rather than
        /// opening a modal.
        /// </summary>
        private readonly bool modal;

        public NavCommand
        (
            Func<ViewModelBase> createViewModel, 
            bool modal = false
        )
        {
            this.createViewModel = createViewModel;
            this.modal = modal;
        }

        public override void Execute(object parameter)
        {
            if (modal)
            {
                State.CurrModal = createViewModel();
            }
            else
            {
                State.CurrPage = createViewModel();
            }
        }
    }
}
