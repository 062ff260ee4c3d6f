/*
 * Toggles playback: each run sends Pause to the video view model while IsPlaying is true, and Play
 * otherwise, through OnVideoActionChange.
 */
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.ViewModels;

namespace Milavo.OfflineApp.Commands
{
    public class PlayPauseCommand : CommandBase
    {
        private readonly VideoViewModel vm;

        public PlayPauseCommand(VideoViewModel vm)
        {
            this.vm = vm;
        }

        public override void Execute(object parameter)
        {
            vm.OnVideoActionChange(vm.IsPlaying ? ViewActionTypes.Pause : ViewActionTypes.Play);
        }
    }
}
