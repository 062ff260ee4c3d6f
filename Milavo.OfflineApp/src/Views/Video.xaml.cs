/*
 * Plays the current video view model's source in a media element and keeps a slider and time label
 * in step with playback. A dispatcher timer ticks every second and copies the duration and
 * position into the slider unless the user is dragging it. Starting a drag pauses playback and
 * records whether it was playing. Finishing a drag seeks to the slider value and resumes playback
 * if it had been playing. A converter maps a bool to one of two glyph strings.
 */
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Milavo.OfflineApp.Views
{
    public partial class Video : UserControl
    {
        /// <summary>
        /// Set only between DragStarted and DragCompleted, so timer ticks never move the slider
        /// while the user drags it.
        /// </summary>
        bool userIsDraggingSlider = false;

        private readonly VideoViewModel vm;

        public Video()
        {
            InitializeComponent();

            // The cast throws InvalidCastException unless the current page is a VideoViewModel.
            vm = (VideoViewModel)State.CurrPage;
            vm.Init(player);
            player.Source = vm.VideoModel.Src;

            Loaded += Video_Loaded;
            
            // Use Dispatcher timer as it works together with UI
            // Contrary to System.Threading.Timer
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
            // Leaving the page stops the timer, so it no longer ticks or keeps this view alive.
            Unloaded += (_, _) => timer.Stop();
        }

        /// <summary>
        /// Lets DragCompleted resume only if playback was running, so a paused video stays paused
        /// after a seek.
        /// </summary>
        bool playerWasPlayingBeforeProgressChanged;

        private void Video_Loaded(object sender, RoutedEventArgs e)
        {
            vm.OnVideoActionChange(ViewActionTypes.Play);
            player.MediaEnded += Player_MediaEnded;
            // The true argument makes this handler run even after the slider marks the press
            // handled; the raised MouseLeftButtonDown starts a thumb drag, so the drag handlers
            // below fire.
            progress.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler((a, b) => {
                var track = progress.Template.FindName("PART_Track", progress) as System.Windows.Controls.Primitives.Track;
                if (progress.IsMoveToPointEnabled && track != null && track.Thumb != null)
                {
                    // A press on the thumb already starts a drag, so raising another would
                    // duplicate it.
                    if (track.Thumb.IsMouseOver)
                        return;
                    track.Thumb.UpdateLayout();
                    var thumb = track.Thumb;
                    var eventArgs = new MouseButtonEventArgs(b.MouseDevice, b.Timestamp, System.Windows.Input.MouseButton.Left)
                    {
                        RoutedEvent = MouseLeftButtonDownEvent,
                        Source = track.Thumb,
                    };

                    thumb.RaiseEvent(eventArgs);
                }
            }), true);
        }

        private void Player_MediaEnded(object sender, RoutedEventArgs e)
        {
            vm.OnVideoActionChange(ViewActionTypes.Complete);
        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (player.Source != null)
            {
                // NaturalDuration has no TimeSpan until the media has opened; a 90-second clip at
                // 30.4 s gives Maximum 90 and Value 30.4.
                if ((player.NaturalDuration.HasTimeSpan) && (!userIsDraggingSlider))
                {
                    progress.Minimum = 0;
                    progress.Maximum = player.NaturalDuration.TimeSpan.TotalSeconds;
                    progress.Value = player.Position.TotalSeconds;
                    // LastPosition is recorded only while playing, so pausing keeps the last
                    // played position.
                    if (vm.IsPlaying)
                        vm.LastPosition = (float)progress.Value;
                }
            }
        }

        private void progress_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            userIsDraggingSlider = true;
            playerWasPlayingBeforeProgressChanged = vm.IsPlaying;
            if (vm.IsPlaying)
                vm.OnVideoActionChange(ViewActionTypes.Pause);
        }

        private void progress_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            userIsDraggingSlider = false;
            // Slider units are seconds, so a value of 42.5 seeks to 42.5 seconds.
            player.Position = TimeSpan.FromSeconds(progress.Value);
            if (playerWasPlayingBeforeProgressChanged)
                 vm.OnVideoActionChange(ViewActionTypes.Play);
        }

        private void progress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.Source is not Slider)
            {
                Console.WriteLine(e.Source?.ToString() + " :: " + progress.Value.ToString());
            }
            // 3725 seconds shows as 01:02:05; the hh part holds only the hours component, so whole
            // days are dropped.
            lblProgressStatus.Text = TimeSpan.FromSeconds(progress.Value).ToString(@"hh\:mm\:ss");
        }

        private void MouseWheelVolume(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Each wheel event changes the volume by 0.1, whatever the size of Delta.
            player.Volume += e.Delta > 0 ? 0.1 : -0.1;
        }

    }

    public class BooleanToPlayPauseConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // False gives the first string and true gives the second.
            return !(bool)value ? "\ue102" : "\ue103";
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Returns true only for the string that Convert produces for true; a null value
            // throws.
            return value.ToString() == "\ue103";
        }
    }
}
