/*
 * A Windows Forms demo that takes a day and a list of recordings from the command line and shows
 * them in a PlayBackProgressBar. After the bar's first paint it calls Init, then a one-second
 * timer advances a shared playback time and seeks the bar to it. When the user picks a time on the
 * bar, ProgressChanged overwrites that shared time, so the next tick carries on from the chosen
 * point. Escape stops the timer and clears the bar.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using NetSDKCS.Control;

namespace PlayBackDemo
{
    /// <summary>
    /// Plays the video player's part for PlayBackProgressBar: loads the recordings, moves the
    /// playback time on once a second, and plays from the time a user picks.
    /// </summary>
    public class PlayBackForm : Form
    {
        /// <summary>
        /// Used both to parse recording times from the arguments and to log the times
        /// ProgressChanged reports.
        /// </summary>
        private const string timeFormat = "yyyy-MM-dd HH:mm:ss";
        private PlayBackProgressBar progressBar;
        private Timer clock;
        private DateTime playBackDay;
        private VideoTime[] videosTime;
        /// <summary>
        /// Starts at the first recording's start, gains one second per tick, and is replaced
        /// whenever the bar reports a user-picked time.
        /// </summary>
        private DateTime playBackTime;

        public PlayBackForm(DateTime playBackDay, VideoTime[] videosTime)
        {
            this.playBackDay = playBackDay;
            this.videosTime = videosTime;
            this.progressBar = new PlayBackProgressBar();
            this.progressBar.Paint += new PaintEventHandler(this.ProgressBar_FirstPaint);
            this.progressBar.ProgressChanged += new ProgressEventHandle(this.ProgressBar_ProgressChanged);
            this.clock = new Timer();
            // One thousand milliseconds matches the single second Clock_Tick adds, so playback
            // runs at real speed.
            this.clock.Interval = 1000;
            this.clock.Tick += new EventHandler(this.Clock_Tick);
            this.Text = "PlayBackDemo " + playBackDay.ToString("yyyy-MM-dd");
            // KeyPreview lets the form see Escape even while the progress bar has focus.
            this.KeyPreview = true;
            this.KeyDown += new KeyEventHandler(this.PlayBackForm_KeyDown);
            this.Controls.Add(this.progressBar);
            this.Load += new EventHandler(this.PlayBackForm_Load);
        }

        private void PlayBackForm_Load(object sender, EventArgs e)
        {
            // The bar is not docked, so the client area is sized to the bar to fit it exactly.
            this.ClientSize = this.progressBar.Size;
        }

        /// <summary>
        /// Init needs the widths that the control sets while painting, so it waits for the first
        /// paint to end.
        /// </summary>
        private void ProgressBar_FirstPaint(object sender, PaintEventArgs e)
        {
            // Unsubscribing means later repaints never run Init again; removal works with a new
            // delegate because delegates compare by target and method.
            this.progressBar.Paint -= new PaintEventHandler(this.ProgressBar_FirstPaint);
            Action init = this.InitProgressBar;
            // BeginInvoke posts Init to the UI message loop instead of calling it inside the Paint
            // handler.
            this.BeginInvoke(init);
        }

        private void InitProgressBar()
        {
            this.progressBar.Init(this.playBackDay, this.videosTime);
            // With no recordings the timer is never started, so the bar is never seeked.
            if (this.videosTime.Length > 0)
            {
                // Uses the first recording in argument order, not necessarily the earliest one.
                this.playBackTime = this.videosTime[0].StartTime;
                this.clock.Start();
            }
        }

        private void Clock_Tick(object sender, EventArgs e)
        {
            // Nothing here stops at a recording's end, so the time keeps advancing through gaps
            // and past the last recording.
            this.playBackTime = this.playBackTime.AddSeconds(1);
            this.progressBar.SeekByTime(this.playBackTime);
        }

        private void ProgressBar_ProgressChanged(object sender, ProgressEventargs args)
        {
            Console.WriteLine("ProgressChanged " + args.Time.ToString(timeFormat));
            this.playBackTime = args.Time;
        }

        private void PlayBackForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // The timer stops before Clear so no later tick seeks the cleared bar; the form
                // stays open and nothing restarts the timer.
                this.clock.Stop();
                this.progressBar.Clear();
            }
        }

        /// <summary>
        /// Arguments: the playback day (yyyy-MM-dd), then each recording as a start and an end
        /// time (yyyy-MM-dd HH:mm:ss).
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // With no arguments args[0] throws, and a day not in yyyy-MM-dd form makes ParseExact
            // throw a FormatException.
            DateTime playBackDay = DateTime.ParseExact(args[0], "yyyy-MM-dd", CultureInfo.InvariantCulture);
            // Integer division drops an unpaired trailing time; for example, six arguments give (6
            // - 1) / 2 = 2 recordings, and the fifth time is ignored.
            VideoTime[] videosTime = new VideoTime[(args.Length - 1) / 2];
            for (int i = 0; i < videosTime.Length; i++)
            {
                videosTime[i] = new VideoTime();
                // Recording i reads its start and end from args[1 + 2i] and args[2 + 2i], so i = 0
                // uses args[1] and args[2].
                videosTime[i].StartTime = DateTime.ParseExact(args[1 + 2 * i], timeFormat, CultureInfo.InvariantCulture);
                videosTime[i].EndTime = DateTime.ParseExact(args[2 + 2 * i], timeFormat, CultureInfo.InvariantCulture);
            }
            // No check is made that a start comes before its end.
            Application.Run(new PlayBackForm(playBackDay, videosTime));
        }
    }
}
