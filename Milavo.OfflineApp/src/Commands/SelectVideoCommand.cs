/*
 * Opens a VideoViewModel page for one video. Enablement follows the file view model's IsFileFound,
 * refreshed through its PropertyChanged event. Execute then checks the user's viewing allowance in
 * State.VideoLog and the file's existence before it switches pages, and shows a limit message
 * modal when the allowance is used up.
 */
using System.ComponentModel;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels;

namespace Milavo.OfflineApp.Commands
{
    public class SelectVideoCommand : CommandBase
    {
        private readonly VideoSmViewModel viewModel;
        private readonly Video video;

        public SelectVideoCommand(VideoSmViewModel viewModel, Video video)
        {
            this.viewModel = viewModel;
            this.video = video;
            viewModel.VideoFile.PropertyChanged += OnVideoPropertyChanged;
        }

        private void OnVideoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFileFound")
                OnCanExecutedChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return viewModel.VideoFile.IsFileFound && base.CanExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            // The allowance is checked before the file, so a user past the limit gets the message
            // even when the file is missing.
            if (!State.VideoLog.CanViewNext(State.CurrUser, video))
            {
                var msgSubject = "ההקצאה היומית הסתיימה";
                var msgContent = State.CurrUser.Limit.Description();
                State.CurrModal = new MsgViewModel(msgSubject, msgContent, false);
                return;
            }
            else if (!viewModel.VideoFile.IsFileExist())
            {
                return;
            }

            State.CurrModal = null;
            State.CurrPage = new VideoViewModel(video, viewModel.CourseName);
        }
    }
}
