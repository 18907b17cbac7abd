/*
 * xUnit tests for PlayBackProgressBar, each running on a fresh shown form that holds a TestBar
 * subclass. Each test calls Init, SeekByTime, Clear or simulated mouse input. It then checks the
 * label text, the colours of single pixels rendered with DrawToBitmap, and the times collected
 * from ProgressChanged. Every x coordinate is computed from an hour width taken from the bar's
 * Width. The bottom row maps the whole day, and the top row stretches one hour over the same 24
 * hour widths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NetSDKCS.Control.Tests
{
    /// <summary>
    /// Drives the control as a program holds it: on a shown form, painted before Init, with mouse
    /// input through its own handlers and what it paints read back with DrawToBitmap. Positions
    /// come from the control's Width, since Mono scales it.
    /// </summary>
    public class PlayBackProgressBarTests : IDisposable
    {
        /// <summary>
        /// The x of 00:00 on both rows, where each position helper starts.
        /// </summary>
        private const int marginLeft = 10;
        /// <summary>
        /// The y used to click or drag on the top (hour) row.
        /// </summary>
        private const int topRowY = 68;
        /// <summary>
        /// The y where the top row's bar colour is read.
        /// </summary>
        private const int topBarY = 55;
        private static readonly DateTime day = new DateTime(2026, 12, 14);
        /// <summary>
        /// The exact green that marks recorded time in the tests' pixel checks.
        /// </summary>
        private static readonly int green = Color.FromArgb(0, 255, 0).ToArgb();
        private Form form = new Form();
        private TestBar bar = new TestBar();
        /// <summary>
        /// Collects every time raised by ProgressChanged, in order.
        /// </summary>
        private List<DateTime> raised = new List<DateTime>();

        public PlayBackProgressBarTests()
        {
            this.form.Controls.Add(this.bar);
            // Showing, refreshing and pumping messages gives the bar its first paint before any
            // test calls Init, as the demo does. Subscribing only afterwards keeps setup from
            // adding to raised.
            this.form.Show();
            this.bar.Refresh();
            Application.DoEvents();
            this.bar.ProgressChanged += (sender, args) => this.raised.Add(args.Time);
        }

        public void Dispose()
        {
            this.form.Dispose();
        }

        [Fact]
        public void PaintDrawsBarsAndMarkersBeforeInit()
        {
            Bitmap bitmap = this.Draw();
            // A pixel that is not black at these heights shows that both bars are drawn even with
            // no data.
            Assert.NotEqual(Color.Black.ToArgb(), bitmap.GetPixel(marginLeft + 50, 50).ToArgb());
            Assert.NotEqual(Color.Black.ToArgb(), bitmap.GetPixel(marginLeft + 50, this.bar.Height - 30).ToArgb());
            // White pixels at the left edge show both markers sitting at 00:00.
            Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(marginLeft, 70).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(marginLeft, this.bar.Height - 10).ToArgb());
            Assert.Equal("00:00:00", this.Label());
        }

        [Fact]
        public void InitFillsRecordingsAndLabelsTheFirstStart()
        {
            this.bar.Init(day, new[] { Rec("08:15", "09:40"), Rec("13:10", "13:12") });
            Assert.Equal("08:15:00", this.Label());
            Bitmap bitmap = this.Draw();
            Assert.True(this.IsGreenOnDay(bitmap, "08:15") && this.IsGreenOnDay(bitmap, "09:00") && this.IsGreenOnDay(bitmap, "13:10"));
            Assert.False(this.IsGreenOnDay(bitmap, "11:00"));
            // The top row shows the first recording's hour, so 08:30 is green and 08:11, before
            // the 08:15 start, is not.
            Assert.True(this.IsGreenOnHour(bitmap, "08:30"));
            Assert.False(this.IsGreenOnHour(bitmap, "08:11"));

            // Init with an empty array is checked to leave the label and the earlier bars
            // unchanged.
            this.bar.Init(day, new VideoTime[0]);
            Assert.Equal("08:15:00", this.Label());
            Assert.True(this.IsGreenOnDay(this.Draw(), "08:30"));
        }

        [Fact]
        public void InitClipsRecordingsToTheDayAndSplitsThemByHour()
        {
            // The first and last recordings cross midnight, and label 00:00:00 shows the first
            // start is clipped to the day's start.
            this.bar.Init(day, new[] { Rec("-00:30", "00:20"), Rec("10:30", "12:15"), Rec("23:30", "1.00:30") });
            Assert.Equal("00:00:00", this.Label());
            Bitmap bitmap = this.Draw();
            Assert.True(this.IsGreenOnDay(bitmap, "00:10") && this.IsGreenOnDay(bitmap, "12:10") && this.IsGreenOnDay(bitmap, "23:45"));
            Assert.False(this.IsGreenOnDay(bitmap, "12:20"));

            // Seeking into hour 11 makes the top row show that hour, which the 10:30 to 12:15
            // recording fills end to end.
            this.bar.SeekByTime(At("11:05"));
            bitmap = this.Draw();
            Assert.True(this.IsGreenOnHour(bitmap, "11:01") && this.IsGreenOnHour(bitmap, "11:58"));
        }

        [Fact]
        public void InitMergesRunsWithinOnePixel()
        {
            // The day row's seconds per pixel. For an hour width of 30 this is 120, end is 15,
            // merged is minute 32 (pixel 16) and apart is minute 36 (pixel 18).
            double pixelSeconds = 3600.0 / this.HourWidth();
            int end = (int)(1800 / pixelSeconds);
            int merged = Enumerable.Range(30, 30).First(m => (int)(m * 60 / pixelSeconds) == end + 1);
            int apart = Enumerable.Range(30, 30).First(m => (int)(m * 60 / pixelSeconds) == end + 3);
            this.bar.Init(day, new[] { Rec("10:00", "10:30"), Rec("10:" + merged, "10:50"), Rec("14:00", "14:30"), Rec("14:" + apart, "14:50") });
            Bitmap bitmap = this.Draw();
            // The end pixel itself is expected to be filled only when the next run starts in the
            // adjacent pixel.
            Assert.Equal(green, bitmap.GetPixel(marginLeft + 10 * this.HourWidth() + end, this.bar.Height - 25).ToArgb());
            Assert.NotEqual(green, bitmap.GetPixel(marginLeft + 14 * this.HourWidth() + end, this.bar.Height - 25).ToArgb());
        }

        [Fact]
        public void ClickRaisesATimeInARecordingElsePutsTheMarkersBack()
        {
            this.bar.Init(day, new[] { Rec("08:15", "09:40"), Rec("13:00", "13:30") });
            this.bar.ClickAt(this.DayX("13:15"), this.BottomRowY());
            // The lower bound allows one day-row pixel of rounding below 13:15.
            Assert.InRange(this.raised.Single(), At("13:15").AddSeconds(-3600.0 / this.HourWidth()), At("13:15"));

            // A click in the gap between recordings must raise nothing.
            this.bar.ClickAt(this.DayX("11:00"), this.BottomRowY());
            Assert.Single(this.raised);
            // The earlier click left hour 13 on the top row, so a top-row click there raises
            // exactly 13:20.
            this.bar.ClickAt(this.HourX("13:20"), topRowY);
            Assert.Equal(At("13:20"), this.raised[1]);
        }

        [Fact]
        public void ClickAtTheEndOfABarRaisesItsLastSecond()
        {
            this.bar.Init(day, new[] { Rec("22:00", "23:59:59") });
            // The top row's right end gives the last second of its hour, so two identical clicks
            // raise 22:59:59 twice, while the bottom row's end gives 23:59:59.
            this.bar.ClickAt(marginLeft + 24 * this.HourWidth(), topRowY);
            this.bar.ClickAt(marginLeft + 24 * this.HourWidth(), topRowY);
            this.bar.ClickAt(marginLeft + 24 * this.HourWidth(), this.BottomRowY());
            Assert.Equal(new[] { At("22:59:59"), At("22:59:59"), At("23:59:59") }, this.raised);
        }

        [Fact]
        public void DragOfTheTopMarkerRaisesTheDraggedTime()
        {
            this.bar.Init(day, new[] { Rec("08:15", "09:40") });
            this.bar.Press(this.HourX("08:15"), topRowY);
            this.bar.Drag(this.HourX("08:40"), topRowY);
            // The label follows the drag before release, and only the release raises an event.
            Assert.Equal("08:40:00", this.Label());
            this.bar.Release(this.HourX("08:40"), topRowY);
            Assert.Equal(new[] { At("08:40") }, this.raised);

            this.bar.Init(day, new[] { Rec("00:00", "01:30") });
            this.bar.Press(marginLeft, topRowY);
            // Dragging to the end of the top row raises the last second of hour 00, not a time in
            // the next hour.
            this.bar.Drag(marginLeft + 24 * this.HourWidth(), topRowY);
            this.bar.Release(marginLeft + 24 * this.HourWidth(), topRowY);
            Assert.Equal(At("00:59:59"), this.raised[1]);
        }

        [Fact]
        public void ClickBeforeInitMovesTheLabelAndRaisesNothing()
        {
            this.bar.ClickAt(this.DayX("10:30"), this.BottomRowY());
            // Before Init a click moves the label but raises nothing.
            Assert.StartsWith("10:", this.Label());
            Assert.Empty(this.raised);
        }

        [Fact]
        public void SeekByTimeFollowsPlaybackButNotAnEarlierDayOrAHeldButton()
        {
            this.bar.Init(day, new[] { Rec("08:15", "09:40") });
            this.bar.SeekByTime(At("09:30"));
            Assert.Equal("09:30:00", this.Label());
            Bitmap bitmap = this.Draw();
            Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(this.DayX("09:30"), this.bar.Height - 10).ToArgb());
            // The bottom marker's white moves to 09:30, leaving black at the old 08:15 spot.
            Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(this.DayX("08:15"), this.bar.Height - 10).ToArgb());

            // A time on the previous day is ignored.
            this.bar.SeekByTime(At("-00:10"));
            Assert.Equal("09:30:00", this.Label());
            // A held button makes the following seek be ignored.
            this.bar.Press(0, 0);
            this.bar.SeekByTime(At("09:35"));
            Assert.Equal("09:30:00", this.Label());
        }

        [Fact]
        public void ClearEmptiesTheBars()
        {
            this.bar.Init(day, new[] { Rec("08:15", "09:40") });
            this.bar.Clear();
            Bitmap bitmap = this.Draw();
            Assert.False(this.IsGreenOnDay(bitmap, "08:30") || this.IsGreenOnHour(bitmap, "08:30"));
            Assert.Equal("00:00:00", this.Label());
        }

        private static DateTime At(string time)
        {
            // TimeSpan.Parse accepts forms like "-00:30" and "1.00:30", which give times before or
            // after the day.
            return day + TimeSpan.Parse(time);
        }

        private static VideoTime Rec(string start, string end)
        {
            return new VideoTime { StartTime = At(start), EndTime = At(end) };
        }

        private int HourWidth()
        {
            // Fifteen pixels of the width lie outside the 24 hours; for example, a width of 735
            // gives (735 - 15) / 24 = 30.
            return (this.bar.Width - 15) / 24;
        }

        private int BottomRowY()
        {
            // The y used to click on the bottom (day) row.
            return this.bar.Height - 12;
        }

        private int DayX(string time)
        {
            // With an hour width of 30, 13:15 is 47700 seconds, 47700 * 30 / 3600 = 397, so x =
            // 407.
            return marginLeft + (int)(TimeSpan.Parse(time).TotalSeconds * this.HourWidth() / 3600);
        }

        private int HourX(string time)
        {
            TimeSpan t = TimeSpan.Parse(time);
            // The hour is dropped, and each second spans 2 * hourWidth / 300 pixels, so one hour
            // covers 24 hour widths; with width 30, 13:20 gives 10 + 240 = 250.
            return marginLeft + (int)((t.Minutes * 60 + t.Seconds) * 2 * this.HourWidth() / 300.0);
        }

        private bool IsGreenOnDay(Bitmap bitmap, string time)
        {
            return bitmap.GetPixel(this.DayX(time), this.bar.Height - 25).ToArgb() == green;
        }

        private bool IsGreenOnHour(Bitmap bitmap, string time)
        {
            return bitmap.GetPixel(this.HourX(time), topBarY).ToArgb() == green;
        }

        private string Label()
        {
            // Pending messages are pumped so label changes are applied before the text is read.
            Application.DoEvents();
            // The label is read as the bar's first child control.
            return this.bar.Controls[0].Text;
        }

        private Bitmap Draw()
        {
            Bitmap bitmap = new Bitmap(this.bar.Width, this.bar.Height);
            this.bar.DrawToBitmap(bitmap, new Rectangle(0, 0, this.bar.Width, this.bar.Height));
            return bitmap;
        }

        /// <summary>
        /// Raises the control's own mouse handlers with the left button.
        /// </summary>
        private class TestBar : PlayBackProgressBar
        {
            public void Press(int x, int y)
            {
                // Down and up report one click, and a move reports none.
                this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }

            public void Drag(int x, int y)
            {
                this.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0));
            }

            public void Release(int x, int y)
            {
                this.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }

            public void ClickAt(int x, int y)
            {
                // A click is a press and release at one point with no move in between.
                this.Press(x, y);
                this.Release(x, y);
            }
        }
    }
}
