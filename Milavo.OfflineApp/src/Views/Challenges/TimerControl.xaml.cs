/*
 * Shows a countdown as a two-segment pie, grey for time left and green for time used, with the
 * whole seconds left in tb1. A System.Timers.Timer fires every 200 ms on a pool thread, and each
 * tick is moved to the dispatcher. Time left is worked out from the wall clock since Start, not by
 * counting ticks. At zero the timer stops and TimeUp is raised once per run.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Timer = System.Timers.Timer;

namespace Milavo.OfflineApp.Views.Challenges
{
    /// <summary>
    /// Interaction logic for TimerControl.xaml
    /// </summary>
    public partial class TimerControl : UserControl
    {
        public TimerControl()
        {
            this.InitializeComponent();
            this.timer = new System.Timers.Timer();
            this.timer.Interval = 200;
            this.timer.Elapsed += this.InternalTimerTick;
            this.pieCollection = new System.Collections.ObjectModel.ObservableCollection<PieControls.PieSegment>()
            {
                new PieControls.PieSegment()
                {
                    Color = System.Windows.Media.Colors.LightGray,
                    Value = 100,
                }
                ,
                new PieControls.PieSegment()
                {
                    Color = System.Windows.Media.Colors.Green,
                    Value = 0,
                }
            };
        }

        private System.Timers.Timer timer;
        private DateTime startTime;
        public event EventHandler<EventArgs> TimeUp;
        public int TotalSeconds { get; set; } = 100;
        private System.Collections.ObjectModel.ObservableCollection<PieControls.PieSegment> pieCollection;
        public int TimeLeft
        {
            get
            {
                // Elapsed seconds are truncated and the result is clamped at 0. With TotalSeconds
                // 100 and 37.8 s gone, this gives 100 - 37 = 63.
                var timeLeft = TotalSeconds - (int)(DateTime.Now.Subtract(this.startTime).TotalSeconds);
                return timeLeft >= 0 ? timeLeft : 0;
            }
        }
        private void InternalTimerTick(object sender, ElapsedEventArgs e)
        {
            if(!this.Dispatcher.CheckAccess())
            {

                // Elapsed runs on a pool thread, so the tick is re-posted to the UI thread, which
                // owns tb1 and the pie segments.
                this.Dispatcher.BeginInvoke(new ElapsedEventHandler(this.InternalTimerTick), sender, e);
                return;
            }
            if (this.TimeLeft <= 0 && timer.Enabled)
            {
                this.timer.Stop();
                this.OnTimeUp();
                this.pieCollection[0].Value = 100;
                this.pieCollection[1].Value = 0;
                this.tb1.Text = "";
            }
            // A tick after Stop, the time-up one above included, leaves the display as it is.
            if (!this.timer.Enabled)
                return;
            // With 63 of 100 seconds left, the grey segment gets 63 and the green one 37.
            var percentLeft = ((double)TimeLeft / this.TotalSeconds) * 100;
            this.pieCollection[0].Value = percentLeft;
            this.pieCollection[1].Value = 100 - percentLeft;
            this.tb1.Text = this.TimeLeft.ToString("0");
        }
        internal void OnTimeUp()
        {
            TimeUp?.Invoke(this, new EventArgs());
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
        }

        internal void Start()
        {
            this.pieCollection[0].Value = 100;
            this.pieCollection[1].Value = 0;


            // TotalSeconds is read on every tick, so changing it mid-run moves the end time.
            this.startTime = DateTime.Now;
            this.timer.Start();
        }

        internal void Stop()
        {
            this.timer.Stop();
        }
    }

}
