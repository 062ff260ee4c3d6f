/*
 * Plays one video and logs how it is watched. The constructor opens a log session for the current
 * account, user and video and builds the play/pause, back and exam commands. Init must then be
 * given the MediaElement before any play or pause, because those actions call the player.
 * OnVideoActionChange logs play, pause and completion with the position and the playing time
 * counted by a stopwatch, and Dispose pauses if needed and hands the session to the log to upload
 * or save.
 */
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels.ModelViewModels;
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;

namespace Milavo.OfflineApp.ViewModels
{
    public class VideoViewModel : ViewModelBase
    {
        private readonly Video video;
        private ViewActionModel logger;
        /// <summary>
        /// The stopwatch runs only while playing, so its elapsed time is the total time watched
        /// across all pauses.
        /// </summary>
        private Stopwatch watch = new();
        private float lastPosition;

        /// <summary>
        /// Raised with a null sender after every action, handled or not.
        /// </summary>
        public event EventHandler<ViewActionTypes> VideoActionChange;

        public VideoViewModel(Video video, string courseName)
        {
            this.VideoModel = new VideoFullViewModel(video, courseName);
            this.logger = State.VideoLog.OpenSession(State.CurrAccount.Uid, State.CurrUser.Id, video.Id);

            this.PlayPauseCommand = new PlayPauseCommand(this);
            this.GoBackCommand = new NavCommand(() => new VideoListViewModel());

            if (this.VideoModel.HasExam)
            {
                // GoToExam stays null when the video has no exam.
                this.GoToExam = new SelectExamCommand(this.VideoModel.Exam, this);
            }

            this.video = video;
        }

        public void Init(MediaElement player)
        {
            this.Player = player;
        }


        public void OnVideoActionChange(ViewActionTypes action)
        {
            switch (action)
            {
                case ViewActionTypes.Play:
                    // The watch starts before the entry is logged, so play entries carry the
                    // watched time up to this point.
                    watch.Start();
                    logger.AddEntry(ViewActionTypes.Play, this.LastPosition, watch.ElapsedMilliseconds);
                    this.Player.Play();
                    this.IsPlaying = true;
                    OnPropertyChanged(nameof(IsPlaying));
                    break;

                case ViewActionTypes.Pause:
                    // The watch stops before the pause entry is logged, so the entry includes the
                    // segment that just ended.
                    watch.Stop();
                    this.Player.Pause();
                    this.IsPlaying = false;
                    OnPropertyChanged(nameof(IsPlaying));
                    logger.AddEntry(ViewActionTypes.Pause, this.LastPosition, watch.ElapsedMilliseconds);
                    break;

                case ViewActionTypes.Complete:
                    watch.Stop();
                    this.IsPlaying = false;
                    OnPropertyChanged(nameof(IsPlaying));
                    // Completion logs the video's full duration as the position instead of
                    // LastPosition.
                    logger.AddEntry(ViewActionTypes.Complete, video.DurationSecs, watch.ElapsedMilliseconds);
                    break;

                case ViewActionTypes.Speed:
                    break;

                default:
                    break;
            }

            VideoActionChange?.Invoke(null, action);
        }

        public VideoFullViewModel VideoModel { get; set; }

        public bool IsPlaying { get; set; }

        public float LastPosition
        {
            get => lastPosition;
            set
            {
                lastPosition = value;
                // Every position update writes a log entry, so how often the view sets this
                // decides how many entries the session gets.
                logger.AddEntry(ViewActionTypes.LastPosition, value, watch.ElapsedMilliseconds);
            }
        }

        public ICommand PlayPauseCommand { get; set; }

        public ICommand GoBackCommand { get; set; }

        public ICommand GoToExam { get; set; }

        public MediaElement Player { get; private set; }

        public async override void Dispose()
        {
            // Pausing first logs a final pause entry with the latest watch time before the session
            // is handed over.
            if (this.IsPlaying)
            {
                OnVideoActionChange(ViewActionTypes.Pause);
            }

            // saveIfClosed: true keeps the session on file, so it still counts for the daily limit.
            await State.VideoLog.UploadOrSave(logger, saveIfClosed: true);
            // Clearing the logger after the await stops later position updates from writing to a
            // session that has been handed over.
            logger = null;
        }
    }
}
