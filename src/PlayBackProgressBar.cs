/*
 * A Windows Forms control for picking a time of day on a playback day with two scales: the lower
 * bar spans 24 hours, and the upper bar spans the 60 minutes of the hour chosen on the lower bar,
 * each with a triangular marker below it. Init splits recorded ranges into one-hour pieces and
 * turns them into green pixel runs, filling the lower bar with all of them and the upper bar with
 * the runs of the lower marker's hour, then puts the markers at the first recording. Dragging or
 * clicking one marker moves the other to match, drawing directly on the control. On release the
 * markers are read back as a time, which raises ProgressChanged only if it falls inside a
 * recording; otherwise both markers return to their last committed spots. The pixel scales come
 * from each paint, so every other method depends on a paint having happened.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace NetSDKCS.Control
{
    public class PlayBackProgressBar : UserControl
    {
        /// <summary>
        /// Height of the green recording fills, drawn one pixel below each bar's top edge.
        /// </summary>
        private const int barHeight = 10;
        private const float barBorderThickness = 1f;
        /// <summary>
        /// Length of the tick marks above each bar; it also spaces the upper marker row below the
        /// upper bar's fill.
        /// </summary>
        private const int barLineHeight = 5;
        /// <summary>
        /// The lower bar is split into this many hour cells, labelled 0 to 24 at their edges.
        /// </summary>
        private const int hourCount = 24;
        private const int fiveMinute = 5;
        /// <summary>
        /// The upper bar covers one hour as this many cells of fiveMinute minutes, labelled 0 to
        /// 60.
        /// </summary>
        private const int minuteCount = 12;
        private const int oneHourSecondsNumber = 3600;
        /// <summary>
        /// Half the base width of a marker triangle; with triangleY it also bounds the box that
        /// mouse-down tests for a grab.
        /// </summary>
        private const int triangleX = 6;
        /// <summary>
        /// Height of a marker triangle, measured down from its apex.
        /// </summary>
        private const int triangleY = 8;
        private const int fontSize = 10;
        private const string fontName = "Arial";
        /// <summary>
        /// Left shifts that roughly centre the tick labels: A for one-digit labels, B for two-digit
        /// minute labels, C for two-digit hour labels.
        /// </summary>
        private const int fontMarginLeftA = 5;
        private const int fontMarginLeftB = 8;
        private const int fontMarginLeftC = 10;
        private const int fontMarginTop = 15;
        private const int oneMinuteSecondsNumber = 60;
        /// <summary>
        /// Minute and second used when a time would read 60 minutes, and as the end of an hour
        /// piece in Init.
        /// </summary>
        private const int lastMinuteOrSecond = 59;
        /// <summary>
        /// The lower marker's apex sits this many pixels below the line at Height minus the bottom
        /// margin.
        /// </summary>
        private const int triangleMarinBarBottom = 5;
        /// <summary>
        /// Offsets of the time label: centred over the bar width less 20 px, and 8 px from the top.
        /// </summary>
        private const int lableMarginLeft = 20;
        private const int lableMarginTop = 8;


        private System.ComponentModel.IContainer components = null;
        private Label timeLable;
        /// <summary>
        /// Set at mouse-down when the press lands in that marker's hit box; only then do mouse
        /// moves drag that marker.
        /// </summary>
        private bool isInTopTracker = false;
        private bool isInBottomTracker = false;
        /// <summary>
        /// True from a successful Init until Clear; it switches what OnPaint draws and whether
        /// mouse-up checks the chosen time against recordings.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Opaque green fill for recorded spans.
        /// </summary>
        private Brush barFillColor = new SolidBrush(System.Drawing.Color.FromArgb(0xff, 0, 0xff, 0));
        private Color barBorderColor = System.Drawing.Color.LightGray;
        /// <summary>
        /// Markers are drawn white and erased by drawing a black triangle over them, which depends
        /// on the control's black background.
        /// </summary>
        private Brush trackerColor = System.Drawing.Brushes.White;
        /// <summary>
        /// Last committed marker positions: after Init, OnPaint draws the markers here, and
        /// mouse-up moves them back here when the chosen time has no recording.
        /// </summary>
        private Point oldTopPoint;
        private Point oldBottomPoint;
        /// <summary>
        /// Recordings kept by Init; mouse-up accepts a time only if it lies inside one of them.
        /// </summary>
        private VideoTime[] currentVideosTime;
        /// <summary>
        /// Only the date of this value is used, as the day of every time built from the markers.
        /// </summary>
        private DateTime playBackStartTime;
        /// <summary>
        /// Left, top, right and bottom margins of 10, 50, 5 and 20 px around the bars; pixels left
        /// over after rounding the bar down to whole hours also stay unused at the right.
        /// </summary>
        private Padding barMargin = new Padding(10, 50, 5, 20);
        /// <summary>
        /// Marker positions as currently drawn; drags and clicks move these before they are
        /// committed to oldTopPoint and oldBottomPoint.
        /// </summary>
        private Point currentTopPoint;
        private Point currentBottomPoint;
        /// <summary>
        /// True from mouse-down until mouse-up; read by SeekByTime.
        /// </summary>
        private bool isMove = false;
        /// <summary>
        /// Pixel widths recomputed by DrawBar on every paint. For a control 500 px wide,
        /// oneHourWidth is 20, barWidth 480 and fiveMinuteWidth 40, so a lower-bar pixel is 180 s
        /// and an upper-bar pixel 7.5 s. oneHourWidth always holds a whole number.
        /// </summary>
        private int barWidth;
        private double oneHourWidth;
        private double fiveMinuteWidth;
        /// <summary>
        /// Text last shown in the time label, as hh:mm:ss.
        /// </summary>
        string currentTime = "00:00:00";
        DateTime currentPlayBackTime;
        /// <summary>
        /// Per-piece rectangles built by Init, one entry per hour piece in each list, in the order
        /// the pieces were added.
        /// </summary>
        List<VideoRect> topRectList = new List<VideoRect>();
        List<VideoRect> bottomRectList = new List<VideoRect>();
        /// <summary>
        /// Adjacent or overlapping runs from the lists above, joined by Marge; these are what gets
        /// drawn. An upper run never spans two hours.
        /// </summary>
        List<VideoRect> topRectMergeList = new List<VideoRect>();
        List<VideoRect> bottomRectMergeList = new List<VideoRect>();

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Window Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.timeLable = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // timeLable
            // 
            this.timeLable.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timeLable.ForeColor = System.Drawing.Color.White;
            this.timeLable.Location = new System.Drawing.Point(203, 9);
            this.timeLable.Name = "timeLable";
            this.timeLable.Size = new System.Drawing.Size(80, 16);
            this.timeLable.TabIndex = 0;
            this.timeLable.Text = "00:00:00";
            this.timeLable.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PlayBackProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.timeLable);
            this.MaximumSize = new System.Drawing.Size(0, 130);
            this.MinimumSize = new System.Drawing.Size(500, 130);
            this.Name = "PlayBackProgressBar";
            this.Size = new System.Drawing.Size(500, 130);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PlayBackProgressBar_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PlayBackProgressBar_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PlayBackProgressBar_MouseUp);
            this.ResumeLayout(false);

        }
        #endregion

        public event ProgressEventHandle ProgressChanged;
        /// <summary>
        /// Raises ProgressChanged with this control as sender, whatever sender is passed; nothing
        /// happens when no handler is attached.
        /// </summary>
        private void OnProgressChanged(object sender, ProgressEventargs args)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, args);
            }
        }

        public PlayBackProgressBar()
        {
            InitializeComponent();
            // The time label is placed on Load, from the control's width at that moment.
            this.Load += new EventHandler(PlayBackProgressBar_Load);
        }

        private void PlayBackProgressBar_Load(object sender, EventArgs e)
        {
            // The centre of the whole-hour bar width minus lableMarginLeft: at 500 px wide, (485 /
            // 24) * 24 / 2 - 20 = 220.
            timeLable.Location = new Point((((this.Width - barMargin.Left - barMargin.Right) / hourCount) * hourCount) / 2 - lableMarginLeft, lableMarginTop);
            timeLable.Text = currentTime;
            // Forces invalidated areas to repaint now instead of waiting for the message loop.
            this.Update();        
        }

       
        protected override void OnPaint(PaintEventArgs e)
        {
            // After Init, only the fills of the committed lower-marker hour and the markers at
            // their committed positions are drawn, so a paint during a drag shows the markers
            // where they were before it.
            if (isInit)
            {
                DrawBar(e.Graphics);
                DrawProgressByBottomPoint(e.Graphics, oldBottomPoint);
                DrawCurrentPlayBackTracker(e.Graphics, oldTopPoint, oldBottomPoint);
            }
            else
            {
                DrawBar(e.Graphics);
                // Before Init, each paint resets both current marker positions to the left end of
                // the bars.
                DrawTracker(e.Graphics);
            }
            base.OnPaint(e);
        }

        #region draw
        private void DrawBar(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            // Both branches get a whole-pixel hour width by integer division; when the free width
            // is not a multiple of 24, barWidth is rounded down. At 500 px: 485 % 24 is 5,
            // oneHourWidth is 485 / 24 = 20, and barWidth is 480.
            if ((this.Width - barMargin.Left - barMargin.Right) % (hourCount) == 0)
            {
                barWidth = this.Width - barMargin.Left - barMargin.Right;
                oneHourWidth = barWidth / hourCount;
            }
            else
            {
                oneHourWidth = (this.Width - barMargin.Left - barMargin.Right) / hourCount;
                barWidth = ((int)oneHourWidth) * hourCount;
            }

            // Integer division: 480 / 12 = 40 px per five minutes.
            fiveMinuteWidth = barWidth / (minuteCount);

            //draw border
            g.DrawRectangle(new Pen(barBorderColor, barBorderThickness), new Rectangle(0, 0, this.Width - 1, this.Height - 1));
            //bottom bar
            Rectangle bottomRect = new Rectangle(barMargin.Left, this.Height - barMargin.Bottom - barHeight, barWidth, minuteCount);
            // Bar outlines; the fills from DrawTopRect and DrawBottomRect go inside them.
            g.DrawRectangle(new Pen(Color.White, barBorderThickness), bottomRect);
            //top bar
            Rectangle topRect = new Rectangle(barMargin.Left, barMargin.Top, barWidth, minuteCount);
            g.DrawRectangle(new Pen(Color.White, barBorderThickness), topRect);

            DrawBarLine(g);
            DrawString(g);
        }

        private void DrawBarLine(Graphics g)
        {
            // Twenty-five ticks, one at each hour edge including both ends, rising from the lower
            // bar's top edge.
            for (int i = 0; i <= hourCount; i++)
            {
                g.DrawLine(new Pen(Color.White, barBorderThickness), barMargin.Left + (float)(i * oneHourWidth), this.Height - barMargin.Bottom - barHeight, barMargin.Left + (float)(i * oneHourWidth), this.Height - barMargin.Bottom - barHeight - barLineHeight);
            }
            // Thirteen ticks, one every five minutes from 0 to 60, rising from the upper bar's top
            // edge.
            for (int i = 0; i <= minuteCount; i++)
            {
                g.DrawLine(new Pen(Color.White, barBorderThickness), barMargin.Left + (float)(i * fiveMinuteWidth), barMargin.Top, barMargin.Left + (float)(i * fiveMinuteWidth), barMargin.Top - barLineHeight);
            }

        }

        private void DrawString(Graphics g)
        {
            for (int i = 0; i <= hourCount; i++)
            {
                // One-digit labels shift left by fontMarginLeftA and two-digit ones further, so
                // each sits roughly centred on its tick.
                if (i < 10)
                {
                    g.DrawString(i.ToString(), new Font(new FontFamily(fontName), fontSize), Brushes.White, new PointF(barMargin.Left + (int)(i * oneHourWidth) - fontMarginLeftA, this.Height - barMargin.Bottom - barHeight - barLineHeight - fontMarginTop));
                }
                else
                {
                    g.DrawString(i.ToString(), new Font(new FontFamily(fontName), fontSize), Brushes.White, new PointF(barMargin.Left + (int)(i * oneHourWidth) - fontMarginLeftC, this.Height - barMargin.Bottom - barHeight - barLineHeight - fontMarginTop));
                }
            }
            for (int i = 0; i <= minuteCount; i++)
            {
                // Labels run 0, 5, ..., 60; only 0 and 5 take the smaller shift.
                if (i * fiveMinute < 10)
                {
                    g.DrawString((i * fiveMinute).ToString(), new Font(new FontFamily(fontName), fontSize), Brushes.White, new PointF(barMargin.Left + (int)(i * fiveMinuteWidth) - fontMarginLeftA, barMargin.Top - barLineHeight - fontMarginTop));
                }
                else
                {
                    g.DrawString((i * fiveMinute).ToString(), new Font(new FontFamily(fontName), fontSize), Brushes.White, new PointF(barMargin.Left + (int)(i * fiveMinuteWidth) - fontMarginLeftB, barMargin.Top - barLineHeight - fontMarginTop));
                }
            }
        }

        private void DrawTracker(Graphics g)
        {
            // The upper marker's apex sits below the upper bar's fill and tick length: 50 + 10 + 5
            // = 65 px with the default margins.
            currentTopPoint = new Point(barMargin.Left, barMargin.Top + barHeight + barLineHeight);
            DrawTriangle(g, currentTopPoint);

            // The lower marker's apex is at Height - 20 + 5, which is 115 px at the fixed 130 px
            // height.
            currentBottomPoint = new Point(barMargin.Left, this.Height - barMargin.Bottom + triangleMarinBarBottom);
            DrawTriangle(g, currentBottomPoint);
        }

        private void DrawCurrentPlayBackTracker(Graphics g, Point topPoint, Point bottomPoint)
        {
            DrawTriangle(g, topPoint);
            DrawTriangle(g, bottomPoint);
        }

        private void DrawTrackString(Graphics g, Point p, string time, Brush brush)
        {
            // Draws the text fontSize pixels to the right of the point and 2 pixels above it.
            g.DrawString(time, new Font(new FontFamily(fontName), fontSize), brush, new PointF(p.X + fontSize, p.Y - 2));
        }


        private void DrawTriangle(Graphics g, Point p1)
        {
            // A transparent outline, so only the white fill shows.
            DrawTriangleWithColor(g, p1, Color.Transparent, trackerColor);
        }

        private void DrawTriangleWithColor(Graphics g, Point p1, Color lineColor, Brush brush)
        {
            // The apex is p1 and the base lies triangleY pixels below it, so the triangle points
            // up at its bar.
            Point p2 = new Point(p1.X - triangleX, p1.Y + triangleY);
            Point p3 = new Point(p1.X + triangleX, p1.Y + triangleY);
            Point[] pArr = new Point[3] { p1, p2, p3 };
            // Outline first, then fill over it; erasing calls this with black for both and covers
            // the same points.
            g.DrawPolygon(new Pen(lineColor, barBorderThickness), pArr);
            g.FillPolygon(brush, pArr);
        }
        #endregion


        #region move
        private void PlayBackProgressBar_MouseDown(object sender, MouseEventArgs e)
        {
            // Snapshot of the marker positions before anything moves; mouse-up returns to these if
            // the new time has no recording.
            oldTopPoint = currentTopPoint;
            oldBottomPoint = currentBottomPoint;
            // Grab test against the triangle's bounding box, strictly inside: X within triangleX
            // of the apex and Y below the apex by less than triangleY.
            if (e.Location.X > currentTopPoint.X - triangleX && e.Location.X < currentTopPoint.X + triangleX && e.Location.Y > currentTopPoint.Y && e.Location.Y < currentTopPoint.Y + triangleY)
            {

                isInTopTracker = true;
            }
            if (e.Location.X > currentBottomPoint.X - triangleX && e.Location.X < currentBottomPoint.X + triangleX && e.Location.Y > currentBottomPoint.Y && e.Location.Y < currentBottomPoint.Y + triangleY)
            {
                isInBottomTracker = true;
            }
            // Set on every press, even one that grabs no marker.
            isMove = true;
        }

        private void PlayBackProgressBar_MouseMove(object sender, MouseEventArgs e)
        {
            // Each call acts only when its marker was grabbed at mouse-down.
            MoveTopBar(e);
            MoveBottomBar(e);
        }

        private void PlayBackProgressBar_MouseUp(object sender, MouseEventArgs e)
        {
            // Before Init, a release only moves markers to a clicked spot and updates the label;
            // no event is raised.
            if (isInit)
            {
                // A release inside a marker strip moves the markers to that spot first, even at
                // the end of a drag, so the time read next comes from there.
                ClickBar(e);
                // The time comes from the lower marker's hour and the upper marker's minute and
                // second.
                DateTime currentTime = ChangePointToDateTime();
                if (IsCurrentTimeExist(currentTime))
                {
                    // Only times inside a recording are reported and committed as the new old
                    // positions.
                    OnProgressChanged(this, new ProgressEventargs(currentTime));
                    oldTopPoint = currentTopPoint;
                    oldBottomPoint = currentBottomPoint;
                }
                else
                {
                    // Lower marker first: SeekBottomBar also moves the upper marker to a coarse
                    // spot and redraws that hour's fills, and SeekTopBar then sets the exact upper
                    // position.
                    SeekBottomBar(oldBottomPoint);
                    SeekTopBar(oldTopPoint);
                }
            }
            else
            {
                ClickBarWithTime(e);
            }
            // Grab and press state end with every release.
            isInTopTracker = false;
            isInBottomTracker = false;
            isMove = false;
        }

        private DateTime ChangePointToDateTime()
        {
            // Seconds per upper-bar pixel: 300 / 40 = 7.5.
            double onePixelsSeconds = fiveMinute * oneMinuteSecondsNumber / fiveMinuteWidth;
            // Whole hours of lower-bar offset: an offset of 204 at 20 px per hour gives hour 10.
            int hour = (currentBottomPoint.X - barMargin.Left) / (int)oneHourWidth;
            // Whole five-minute cells times five, plus the minutes in the leftover pixels. Offset
            // 100 at 40 px per cell: 2 cells give 10, and the remaining 20 px are 150 s or 2.5
            // min, so the minute is 12.
            int minute = (int)(((currentTopPoint.X - barMargin.Left) / (int)fiveMinuteWidth) * fiveMinute +
                ((currentTopPoint.X - barMargin.Left) % (int)fiveMinuteWidth * onePixelsSeconds / oneMinuteSecondsNumber));
            // The same leftover seconds modulo 60: 150 % 60 = 30, which gives 10:12:30 with the
            // lower example.
            int second = (int)((currentTopPoint.X - barMargin.Left) % (int)fiveMinuteWidth * onePixelsSeconds % oneMinuteSecondsNumber);
            // An upper marker at the right end gives 12 cells, or minute 60, which is read as the
            // last second of the previous hour.
            if (minute == oneMinuteSecondsNumber)
            {
                minute = lastMinuteOrSecond;
                second = lastMinuteOrSecond;
                hour--;
            }
            // A bottom marker at the right end of the bar gives hour 24. Unless the rule above has
            // already made it 23:59:59, it is clamped to 23.
            if (hour == hourCount)
            {
                hour = 23;
            }
            // The date comes from playBackStartTime, so every chosen time lies on the playback
            // day.
            return new DateTime(playBackStartTime.Year, playBackStartTime.Month, playBackStartTime.Day, hour, minute, second);
        }

        private bool IsCurrentTimeExist(DateTime time)
        {
            bool res = false;
            // Both ends are inclusive; the first range that contains the time ends the search.
            foreach (VideoTime vt in currentVideosTime)
            {
                if (time >= vt.StartTime && time <= vt.EndTime)
                {
                    res = true;
                    break;
                }
            }
            return res;

        }


        private void SeekTopBarWithTime(Point p)
        {
            // Used while dragging: after the markers move, the label is refreshed from them.
            SeekTopBar(p);
            ShowTime();
        }

        private void SeekTopBar(Point p)
        {
            int tempBottomValue = 0;
            int oldTopPointX = 0;

            // Moves the upper marker to p.X and returns the Graphics on which the lower marker is
            // then redrawn; it is disposed on every path out.
            Graphics g = DrawTopTriangleWithTopTriangleMove(p, out oldTopPointX);
            int spacingPoint = p.X - barMargin.Left;
            // Seconds into the hour for the new upper position, computed in integers before
            // conversion: offset 100 gives 100 * 3600 / 480 = 750.
            double spacingValue = spacingPoint * oneHourSecondsNumber / barWidth;
            // Seconds per lower-bar pixel, by integer division: 3600 / 20 = 180.
            double onePixelsValue = oneHourSecondsNumber / (int)oneHourWidth;

            // Moving right: the lower marker advances within its hour to the pixel that matches
            // the new upper position.
            if (oldTopPointX < currentTopPoint.X)
            {
                if ((currentBottomPoint.X - barMargin.Left) % oneHourWidth == 0 && currentBottomPoint.X != barMargin.Left)
                {
                    // With the bottom marker on an hour boundary other than the start of the bar, a
                    // top position within one bottom pixel of the hour's end leaves the bottom
                    // marker where it is. It is not pushed into the next hour.
                    if (spacingValue + onePixelsValue >= oneHourSecondsNumber)
                    {
                        g.Dispose();
                        return;
                    }
                }
                // The lower marker's own seconds are its pixels past the hour edge times 180. With
                // it at offset 204 (4 px, 720 s) and the upper marker moved to 1110 s, (1110 -
                // 720) / 180 truncates to 2, so it moves to offset 206.
                tempBottomValue = currentBottomPoint.X + (int)((spacingValue - (((currentBottomPoint.X - barMargin.Left) % (int)oneHourWidth) * onePixelsValue)) / onePixelsValue);
            }
            else
            {
                // Moving left or not at all: a lower marker at the very start of the bar, or on an
                // hour edge with the upper position inside the first lower pixel, stays where it
                // is.
                if (currentBottomPoint.X - barMargin.Left == 0 ||
                    ((currentBottomPoint.X - barMargin.Left) % oneHourWidth == 0 && spacingValue < onePixelsValue))
                {
                    g.Dispose();
                    return;
                }
                int currentSpacingValue = 0;
                // A lower marker exactly on an hour edge counts here as the end of the previous
                // hour, 3600 s.
                if ((currentBottomPoint.X - barMargin.Left) % oneHourWidth == 0)
                {
                    currentSpacingValue = oneHourSecondsNumber;
                }
                else
                {
                    int intHour = (int)(((currentBottomPoint.X - barMargin.Left) / oneHourWidth));
                    int spacingPoints = (int)((currentBottomPoint.X - barMargin.Left) - intHour * oneHourWidth);
                    currentSpacingValue = (int)(spacingPoints * onePixelsValue);
                }
                // Steps back by the gap in seconds, in whole lower pixels. With the lower marker
                // on the edge at offset 200 and the upper one at 1800 s, it moves back (3600 -
                // 1800) / 180 = 10 px to offset 190, the middle of hour 9.
                tempBottomValue = (int)(currentBottomPoint.X - (currentSpacingValue - spacingValue) / onePixelsValue);
            }
            // Redrawn only if the computed X differs.
            DrawBottomTriangleWithTopTriangleMove(g, tempBottomValue);
            g.Dispose();
        }


        private void ShowTime()
        {
            // The upper offset as whole seconds into the hour, split into minutes and seconds:
            // offset 100 gives 750 s, or 12:30.
            int spacingPoint = currentTopPoint.X - barMargin.Left;
            int spacingValue = spacingPoint * oneHourSecondsNumber / barWidth;
            int onePixelsValue = oneHourSecondsNumber / (int)oneHourWidth;
            int showMinute = spacingValue / oneMinuteSecondsNumber;
            int showSecond = spacingValue % oneMinuteSecondsNumber;
            // Hour of the lower marker, by integer division of its offset.
            int showHour = (currentBottomPoint.X - barMargin.Left) / (int)oneHourWidth;
            // An upper marker at the right end gives 3600 s, minute 60, shown as 59:59.
            if (showMinute == oneMinuteSecondsNumber)
            {
                showMinute = lastMinuteOrSecond;
                showSecond = lastMinuteOrSecond;
            }
            // With the lower marker on an hour edge, the hour is lowered by one when the upper
            // marker's X plus onePixelsValue passes the bar's right end.
            if ((currentBottomPoint.X - barMargin.Left) % oneHourWidth == 0
                && currentTopPoint.X + onePixelsValue > barMargin.Left + barWidth)
            {
                showHour--;
            }
            // Two-digit hour, minute and second joined by colons.
            currentTime = string.Format("{0}:{1}:{2}", showHour.ToString("D2"), showMinute.ToString("D2"), showSecond.ToString("D2"));
            Action<string> action = UpdateTime;
            // The label change is queued to the control's thread through BeginInvoke rather than
            // made here.
            this.BeginInvoke(action, currentTime);
        }

        private void UpdateTime(string time)
        {
            timeLable.Text = time;
            // Asks the control to repaint any invalid areas at once.
            this.Update();
        }


        private void MoveTopBar(MouseEventArgs e)
        {
            if (isInTopTracker)
            {
                // Moves outside the bar are ignored, so a drag past either end leaves the marker
                // at the last X inside it.
                if (e.Location.X >= barMargin.Left && e.Location.X <= barMargin.Left + barWidth)
                {
                    SeekTopBarWithTime(e.Location);
                }
            }
        }

        private void SeekBottomBar(Point p)
        {
            int oldBottomPointX = 0;
            // Moves the lower marker to p.X on its fixed row and returns the Graphics used for the
            // upper marker.
            Graphics g = DrawBottomTriangleWithBottomTriangleMove(p, out oldBottomPointX);
            int spacingPoint = p.X - barMargin.Left;
            // Hour of the new position, offset * 24 / barWidth in integers; it is 24 only at the
            // right end.
            int hour = spacingPoint * hourCount / barWidth;
            // Seconds into that hour, in 180 s steps: offset 204 is 4 px past hour 10, so 4 * 3600
            // / 20 = 720.
            double spacingValue = spacingPoint % (int)oneHourWidth * oneHourSecondsNumber / (int)oneHourWidth;
            int currentPointX = 0;
            if (oldBottomPointX < currentBottomPoint.X)
            {
                // At the right end the upper marker goes to the right end too, which
                // ChangePointToDateTime reads as 23:59:59.
                if ((currentBottomPoint.X - barMargin.Left) / oneHourWidth == hourCount)
                {
                    currentPointX = barWidth + barMargin.Left;
                }
                else
                {
                    // The upper marker takes the same fraction of its bar: 720 * 480 / 3600 = 96,
                    // so X = 106.
                    currentPointX = (int)(spacingValue * barWidth / oneHourSecondsNumber) + barMargin.Left;
                }
            }
            else
            {
                // The hour index is offset * 24 / barWidth, in integer division.
                // A value of 24 means the right end of the bar.
                if (hour == hourCount)
                {
                    currentPointX = barWidth + barMargin.Left;
                }
                else
                {
                    currentPointX = (int)(spacingValue * barWidth / oneHourSecondsNumber + barMargin.Left);
                }
            }
            // The upper marker is always redrawn, even when its X is unchanged.
            DrawTopTriangleWithBottomTriangleMove(g, currentPointX);
            g.Dispose();
            //draw top bar rect
            if (hour != hourCount)
            {
                DrawTopRectByHour(hour);
            }

        }

        private void SeekBottomBarWithTime(Point p)
        {
            SeekBottomBar(p);
            ShowTime();
        }

        private void MoveBottomBar(MouseEventArgs e)
        {
            if (isInBottomTracker)
            {
                if (e.Location.X >= barMargin.Left && e.Location.X <= barMargin.Left + barWidth)
                {
                    SeekBottomBarWithTime(e.Location);
                }
            }
        }

        private void ClickBarWithTime(MouseEventArgs e)
        {
            // A press in the marker row under the upper bar moves the upper marker, and one in the
            // row under the lower bar moves the lower marker; at the fixed 130 px height the two
            // rows do not overlap.
            if (e.Location.X >= barMargin.Left && e.Location.X <= barMargin.Left + barWidth && e.Location.Y >= barMargin.Top + barHeight + barLineHeight && e.Location.Y <= barMargin.Top + barHeight + barLineHeight + triangleY)
            {
                ClickTopBarWithTime(e.Location);
            }
            if (e.Location.X >= barMargin.Left && e.Location.X <= barMargin.Left + barWidth && e.Location.Y >= this.Height - barMargin.Bottom + barLineHeight && e.Location.Y <= this.Height - barMargin.Bottom + barLineHeight + triangleY)
            {
                SeekBottomBarWithTime(e.Location);
            }
        }

        private void ClickBar(MouseEventArgs e)
        {
            // Same strips as ClickBarWithTime but without updating the label; mouse-up then
            // decides whether the result stands.
            if (e.Location.X >= barMargin.Left && e.Location.X <= barMargin.Left + barWidth && e.Location.Y >= barMargin.Top + barHeight + barLineHeight && e.Location.Y <= barMargin.Top + barHeight + barLineHeight + triangleY)
            {
                ClickTopBar(e.Location);
            }
            if (e.Location.X >= barMargin.Left && e.Location.X <= barMargin.Left + barWidth && e.Location.Y >= this.Height - barMargin.Bottom + barLineHeight && e.Location.Y <= this.Height - barMargin.Bottom + barLineHeight + triangleY)
            {
                SeekBottomBar(e.Location);
            }
        }

        private void ClickTopBarWithTime(Point p)
        {
            ClickTopBar(p);
            ShowTime();
        }

        private void ClickTopBar(Point p)
        {
            int tempBottomValue = 0;
            int oldTopPointX = 0;

            // Unlike SeekTopBar, this never returns early and treats clicks on the ends of the
            // upper bar separately.
            Graphics g = DrawTopTriangleWithTopTriangleMove(p, out oldTopPointX);
            int spacingPoint = p.X - barMargin.Left;
            double spacingValue = spacingPoint * oneHourSecondsNumber / barWidth;
            double onePixelsValue = oneHourSecondsNumber / (int)oneHourWidth;

            if (oldTopPointX < currentTopPoint.X)
            {
                // A click on the right end moves the lower marker to the end of its hour: from an
                // edge it moves a full hour, otherwise to the next edge. At offset 204 it moves 20
                // - 4 = 16 px, to offset 220.
                if (currentTopPoint.X == barMargin.Left + barWidth)
                {
                    if ((currentBottomPoint.X - barMargin.Left) % oneHourWidth == 0)
                    {
                        tempBottomValue = currentBottomPoint.X + (int)oneHourWidth;
                    }
                    else
                    {
                        tempBottomValue = currentBottomPoint.X + (int)(oneHourWidth - (currentBottomPoint.X - barMargin.Left) % oneHourWidth);
                    }
                }
                else
                {
                    // Otherwise, as in SeekTopBar, the lower marker moves by the gap in seconds to
                    // its own position, in whole lower pixels.
                    tempBottomValue = currentBottomPoint.X + (int)((spacingValue - ((currentBottomPoint.X - barMargin.Left) % oneHourWidth * onePixelsValue)) / onePixelsValue);
                }
            }
            else
            {
                // With the bottom marker on a boundary and the top marker at 0 or 3600 s, the
                // bottom marker goes back one hour only when the top marker came from the right
                // end to 0. This undoes the step taken there; a click at the right end again
                // leaves it.
                if ((currentBottomPoint.X - barMargin.Left) % oneHourWidth == 0 && (spacingValue == 0 || spacingValue == oneHourSecondsNumber))
                {
                    if (oldTopPointX == barWidth + barMargin.Left && spacingValue == 0)
                    {
                        tempBottomValue = currentBottomPoint.X - (int)oneHourWidth;
                    }
                    else
                    {
                        tempBottomValue = currentBottomPoint.X;
                    }
                }
                else
                {
                    // The lower marker's seconds into its hour; on an edge this is taken as 3600,
                    // the end of the previous hour.
                    int currentSpacingValue = (int)((currentBottomPoint.X - barMargin.Left) % oneHourWidth * onePixelsValue);
                    if (currentSpacingValue == 0)
                    {
                        currentSpacingValue = oneHourSecondsNumber;
                    }
                    tempBottomValue = (int)(currentBottomPoint.X - (currentSpacingValue - spacingValue) / onePixelsValue);
                }

            }
            DrawBottomTriangleWithTopTriangleMove(g, tempBottomValue);
            g.Dispose();
        }


        private Graphics DrawTopTriangleWithTopTriangleMove(Point p, out int topPointX)
        {
            // Returns the previous upper X through topPointX so callers can tell the direction of
            // the move.
            topPointX = currentTopPoint.X;
            // Drawing goes directly onto the control through CreateGraphics; callers must dispose
            // the returned Graphics.
            Graphics g = this.CreateGraphics();
            g.SmoothingMode = SmoothingMode.HighQuality;
            // Erases the old marker by covering it with black.
            DrawTriangleWithColor(g, currentTopPoint, Color.Black, Brushes.Black);
            // Only X changes; the marker stays on its row.
            currentTopPoint = new Point(p.X, currentTopPoint.Y);
            DrawTriangle(g, currentTopPoint);
            return g;
        }

        private void DrawBottomTriangleWithTopTriangleMove(Graphics g, int currentPointX)
        {
            // Nothing is erased or drawn when X is unchanged.
            if (currentPointX != currentBottomPoint.X)
            {
                DrawTriangleWithColor(g, currentBottomPoint, Color.Black, Brushes.Black);
                currentBottomPoint = new Point(currentPointX, currentBottomPoint.Y);
                DrawTriangle(g, currentBottomPoint);
            }
        }


        private Graphics DrawBottomTriangleWithBottomTriangleMove(Point p, out int bottomPointX)
        {
            // Returns the previous lower X so callers can tell the direction of the move.
            bottomPointX = currentBottomPoint.X;
            Graphics g = this.CreateGraphics();
            g.SmoothingMode = SmoothingMode.HighQuality;
            DrawTriangleWithColor(g, currentBottomPoint, Color.Black, Brushes.Black);
            // Y is reset to the marker row whatever the point's Y, so a click anywhere in the
            // strip lands on the row.
            currentBottomPoint = new Point(p.X, this.Height - barMargin.Bottom + triangleMarinBarBottom);
            DrawTriangle(g, currentBottomPoint);
            return g;
        }

        private void DrawTopTriangleWithBottomTriangleMove(Graphics g, int currentPointX)
        {
            //delete old point
            DrawTriangleWithColor(g, currentTopPoint, Color.Black, Brushes.Black);
            //create new point
            currentTopPoint = new Point(currentPointX, barMargin.Top + barHeight + barLineHeight);
            //draw new point
            DrawTriangle(g, currentTopPoint);
        }
        #endregion

        /// <summary>
        /// An empty array returns at once, leaving any earlier data and markers as they were.
        /// </summary>
        public void Init(DateTime dPlayBackStartTime, VideoTime[] videosTime)
        {
            if (videosTime.Length == 0)
            {
                return;
            }
            // Cleared first, so a second Init does not add to the previous fills.
            Clear();
            playBackStartTime = dPlayBackStartTime;
            // The entries are kept in a new array of the same length.
            currentVideosTime = new VideoTime[videosTime.Length];
            videosTime.CopyTo(currentVideosTime, 0);
            // Seconds per pixel on each bar, 180 and 7.5 at 500 px; these rely on DrawBar having
            // run in an earlier paint.
            double onePixelsSecondsOnBottom = oneHourSecondsNumber / oneHourWidth;
            double onePixelsSecondsOnTop = fiveMinute * oneMinuteSecondsNumber / fiveMinuteWidth;
            for (int i = 0; i < videosTime.Length; i++)
            {
                // Each recording becomes pieces that lie within one hour each, matching the single
                // hour the upper bar shows; a range inside one hour is a single piece.
                if (videosTime[i].StartTime.Hour == videosTime[i].EndTime.Hour)
                {
                    AddRectToList(videosTime[i], onePixelsSecondsOnTop, onePixelsSecondsOnBottom);
                }
                else if (videosTime[i].StartTime < playBackStartTime)
                {
                    // A range starting before playBackStartTime is cut to start at midnight of the
                    // playback day and kept as one piece up to its end time.
                    VideoTime vt = new VideoTime();
                    vt.StartTime = new DateTime(playBackStartTime.Year, playBackStartTime.Month, playBackStartTime.Day, 0, 0, 0);
                    vt.EndTime = new DateTime(vt.StartTime.Year, vt.StartTime.Month, vt.StartTime.Day, videosTime[i].EndTime.Hour, videosTime[i].EndTime.Minute, videosTime[i].EndTime.Second);
                    AddRectToList(vt, onePixelsSecondsOnTop, onePixelsSecondsOnBottom);
                }
                else
                {
                    // When the end hour is smaller than the start hour, only the part up to
                    // hh:59:59 of the start hour is added.
                    if (videosTime[i].StartTime.Hour > videosTime[i].EndTime.Hour)
                    {
                        VideoTime vt = new VideoTime();
                        vt.StartTime = videosTime[i].StartTime;
                        vt.EndTime = new DateTime(vt.StartTime.Year, vt.StartTime.Month, vt.StartTime.Day, vt.StartTime.Hour, lastMinuteOrSecond, lastMinuteOrSecond);
                        AddRectToList(vt, onePixelsSecondsOnTop, onePixelsSecondsOnBottom);
                    }
                    else
                    {
                        // Otherwise there is one piece per hour: the first from the start to
                        // hh:59:59, the last from hh:00:00 to the end, and full hours in between.
                        // Only the hour, minute and second of each piece are used when its
                        // rectangles are computed.
                        for (int j = videosTime[i].StartTime.Hour; j <= videosTime[i].EndTime.Hour; j++)
                        {
                            VideoTime vt = new VideoTime();
                            if (j == videosTime[i].StartTime.Hour)
                            {
                                vt.StartTime = videosTime[i].StartTime;
                                vt.EndTime = new DateTime(vt.StartTime.Year, vt.StartTime.Month, vt.StartTime.Day, vt.StartTime.Hour, lastMinuteOrSecond, lastMinuteOrSecond);
                            }
                            else if (j == videosTime[i].EndTime.Hour)
                            {
                                vt.StartTime = new DateTime(vt.StartTime.Year, vt.StartTime.Month, vt.StartTime.Day, j, 0, 0);
                                vt.EndTime = videosTime[i].EndTime;
                            }
                            else
                            {
                                vt.StartTime = new DateTime(vt.StartTime.Year, vt.StartTime.Month, vt.StartTime.Day, j, 0, 0);
                                vt.EndTime = new DateTime(vt.StartTime.Year, vt.StartTime.Month, vt.StartTime.Day, j, lastMinuteOrSecond, lastMinuteOrSecond);
                            }
                            AddRectToList(vt, onePixelsSecondsOnTop, onePixelsSecondsOnBottom);
                        }
                    }
                }
            }
            // Merges, draws and places the markers at the first recording; isInit is set only
            // after that.
            DrawFirstHourRect();
            isInit = true;
        }

        private void AddRectToList(VideoTime vt, double onePixelsSecondsOnTop, double onePixelsSecondsOnBottom)
        {
            // Length in seconds of a piece within one hour, from its minutes and seconds: 10:05:20
            // to 10:59:59 gives 60 - 20 + 59 + 60 * 53 = 3279.
            int currentSeconds = oneMinuteSecondsNumber - vt.StartTime.Second + vt.EndTime.Second + oneMinuteSecondsNumber * (vt.EndTime.Minute - vt.StartTime.Minute - 1);
            double bottomRectWidth = currentSeconds / onePixelsSecondsOnBottom;
            // Each piece covers at least one pixel on both bars; 3279 s is 18.2 px on the lower
            // bar and 437.2 px on the upper.
            if (bottomRectWidth < 1)
            {
                bottomRectWidth = 1;
            }
            double topRectWidth = currentSeconds / onePixelsSecondsOnTop;
            if (topRectWidth < 1)
            {
                topRectWidth = 1;
            }

            VideoRect videoTopRect = new VideoRect();
            videoTopRect.Hour = vt.StartTime.Hour;

            // Pieces in hour 0, or starting within the first upper pixel of their hour, start one
            // pixel further right, while their right end stays where it would be without the
            // shift.
            if (vt.StartTime.Hour == 0 || (vt.StartTime.Minute == 0 && vt.StartTime.Second < onePixelsSecondsOnTop))
            {
                // Whole five-minute cells plus the pixels for the remaining seconds: 10:05:20
                // gives 40 + 2 (20 / 7.5 truncated) + 10 = 52, ending at 52 + 437 = 489.
                videoTopRect.StartPoint = vt.StartTime.Minute / fiveMinute * (int)fiveMinuteWidth + (int)(((vt.StartTime.Minute % fiveMinute * oneMinuteSecondsNumber + vt.StartTime.Second) / onePixelsSecondsOnTop)) + barMargin.Left + 1;
                videoTopRect.EndPoint = videoTopRect.StartPoint + (int)topRectWidth - 1;
            }
            else
            {
                videoTopRect.StartPoint = vt.StartTime.Minute / fiveMinute * (int)fiveMinuteWidth + (int)(((vt.StartTime.Minute % fiveMinute * oneMinuteSecondsNumber + vt.StartTime.Second) / onePixelsSecondsOnTop)) + barMargin.Left;
                videoTopRect.EndPoint = videoTopRect.StartPoint + (int)topRectWidth;
            }
            
            topRectList.Add(videoTopRect);
            
            VideoRect videoBottomRect = new VideoRect();
            videoBottomRect.Hour = vt.StartTime.Hour;
            // Lower rectangles start at the hour's cell plus the piece's minutes, ignoring
            // seconds: 10:05:20 gives 200 + 10 + 1 (300 / 180 truncated) = 211, ending at 229.
            // Hour 0 pieces start one pixel right, as on the upper bar.
            if (vt.StartTime.Hour == 0)
            {
                videoBottomRect.StartPoint = vt.StartTime.Hour * (int)oneHourWidth + barMargin.Left + (int)((vt.StartTime.Minute * oneMinuteSecondsNumber) / onePixelsSecondsOnBottom) + 1;
                videoBottomRect.EndPoint = videoBottomRect.StartPoint + (int)bottomRectWidth - 1;
            }
            else
            {
                videoBottomRect.StartPoint = vt.StartTime.Hour * (int)oneHourWidth + barMargin.Left + (int)((vt.StartTime.Minute * oneMinuteSecondsNumber) / onePixelsSecondsOnBottom);
                videoBottomRect.EndPoint = videoBottomRect.StartPoint + (int)bottomRectWidth;
            }
            

            bottomRectList.Add(videoBottomRect);
        }

        private void DrawFirstHourRect()
        {
            int topValue = 0;
            int bottomValue = 0;
            // Draws directly onto the control; later paints redraw the same fills from the merged
            // lists.
            Graphics g = this.CreateGraphics();
            g.SmoothingMode = SmoothingMode.HighQuality;
            MergeList();
            DrawProgress(g, ref topValue, ref bottomValue);
            g.Dispose();
            // The markers go to the start of the first merged run on each bar.
            SetFirstTime(topValue, bottomValue);
        }

        private void DrawProgressByBottomPoint(Graphics g, Point oldBottomPoint)
        {
            // Hour of the committed lower marker, which selects the upper fills to repaint.
            int hour = (int)((oldBottomPoint.X - barMargin.Left) / oneHourWidth);
            foreach (VideoRect vr in topRectMergeList)
            {
                if (vr.Hour == hour)
                {
                    DrawTopRect(g, vr);
                }
            }
            foreach (VideoRect vr in bottomRectMergeList)
            {
                DrawBottomRect(g, vr);
            }
        }

        /// <summary>
        /// topX and bottomX return the start of the first merged run on each bar. Only the upper
        /// runs in the first run's hour are drawn, along with every lower run.
        /// </summary>
        private void DrawProgress(Graphics g, ref int topX, ref int bottomX)
        {
            int hour = 0;
            foreach (VideoRect vr in topRectMergeList)
            {
                // IndexOf picks out the first entry of the list.
                if(topRectMergeList.IndexOf(vr)==0)
                {
                    hour = vr.Hour;
                    topX = vr.StartPoint;
                }
                if (vr.Hour == hour)
                {
                    DrawTopRect(g, vr);
                }
            }
            foreach (VideoRect vr in bottomRectMergeList)
            {
                if (bottomRectMergeList.IndexOf(vr) == 0)
                {
                    bottomX = vr.StartPoint;
                }
                DrawBottomRect(g, vr);
            }
        }

        private void SetFirstTime(int topX, int bottomX)
        {
            Point firstTopPoint = new Point(topX, currentTopPoint.Y);
            Point firstBottomPoint = new Point(bottomX, currentBottomPoint.Y);
            // Lower marker first, as on mouse-up, so the exact upper position is set last.
            SeekBottomBar(firstBottomPoint);
            SeekTopBar(firstTopPoint);
            // A first recording from an earlier day shows 00:00:00, matching the cut to midnight
            // in Init; otherwise the label shows its start time.
            if (currentVideosTime[0].StartTime.Date < playBackStartTime.Date)
            {
                currentTime = "00:00:00";
            }
            else
            {
                currentTime = string.Format("{0}:{1}:{2}", currentVideosTime[0].StartTime.Hour.ToString("D2"), currentVideosTime[0].StartTime.Minute.ToString("D2"), currentVideosTime[0].StartTime.Second.ToString("D2"));
            }
            timeLable.Text = currentTime;
            // Commits the starting positions, so paints and later reverts use them.
            oldTopPoint = firstTopPoint;
            oldBottomPoint = firstBottomPoint;
            this.Update();
        }

        private void MergeList()
        {
            // Rebuilt from scratch on each call.
            topRectMergeList.Clear();
            bottomRectMergeList.Clear();
            topRectMergeList.AddRange(Marge(topRectList, true));
            bottomRectMergeList.AddRange(Marge(bottomRectList, false));
        }

        /// <summary>
        /// Joins runs in list order: each entry is compared only with the run open before it, so
        /// the result depends on the order in which Init added the pieces.
        /// </summary>
        private List<VideoRect> Marge(List<VideoRect> list, bool isTop)
        {
            int startX = 0;
            int endX = 0;
            int hour = 0;
            List<VideoRect> margeList = new List<VideoRect>();
            VideoRect vrt;
            foreach (VideoRect vr in list)
            {
                // The first entry opens the run.
                if (list.IndexOf(vr) == 0)
                {
                    startX = vr.StartPoint;
                    endX = vr.EndPoint;
                    hour = vr.Hour;
                }
                else
                {
                    // Upper runs from different hours are never joined, because the upper bar
                    // shows one hour at a time.
                    if (isTop && hour != vr.Hour)
                    {
                        vrt = new VideoRect();
                        vrt.StartPoint = startX;
                        vrt.EndPoint = endX;
                        vrt.Hour = hour;
                        margeList.Add(vrt);
                        startX = vr.StartPoint;
                        endX = vr.EndPoint;
                        hour = vr.Hour;
                    }
                    else if (endX == vr.StartPoint || endX == vr.StartPoint - 1 || endX > vr.StartPoint)
                    {
                        // An entry that overlaps the run, or starts at most one pixel after its
                        // end, extends the run to that entry's end: runs 52-60 and 61-70 join into
                        // 52-70.
                        endX = vr.EndPoint;
                    }
                    else
                    {
                        vrt = new VideoRect();
                        vrt.StartPoint = startX;
                        vrt.EndPoint = endX;
                        vrt.Hour = hour;
                        margeList.Add(vrt);
                        startX = vr.StartPoint;
                        endX = vr.EndPoint;
                        hour = vr.Hour;
                    }
                }
            }
            // The run still open is always added at the end.
            vrt = new VideoRect();
            vrt.StartPoint = startX;
            vrt.EndPoint = endX;
            vrt.Hour = hour;
            margeList.Add(vrt);
            return margeList;
        }

        private void DrawTopRect(Graphics g, VideoRect videoRect)
        {
            // Fills from one pixel below the bar's top edge, EndPoint - StartPoint pixels wide.
            g.FillRectangle(barFillColor, new Rectangle(videoRect.StartPoint, barMargin.Top + 1, videoRect.EndPoint - videoRect.StartPoint, barHeight));
        }

        private void DrawBottomRect(Graphics g, VideoRect videoRect)
        {
            g.FillRectangle(barFillColor, new Rectangle(videoRect.StartPoint, this.Height - barMargin.Bottom - barHeight + 1, videoRect.EndPoint - videoRect.StartPoint, barHeight));
        }

        private void DrawTopRectByHour(int hour)
        {
            Graphics g = this.CreateGraphics();
            g.SmoothingMode = SmoothingMode.HighQuality;
            // Blacks out the inside of the upper bar, then fills the runs of the given hour.
            g.FillRectangle(Brushes.Black, new Rectangle(barMargin.Left + 1, barMargin.Top + 1, barWidth - 2, barHeight));
            foreach (VideoRect videoTopRect in topRectMergeList)
            {
                if (videoTopRect.Hour == hour)
                {
                    DrawTopRect(g, videoTopRect);
                }
            }
            g.Dispose();
        }

        public void Clear()
        {
            // Does nothing before Init.
            if (isInit)
            {
                topRectList.Clear();
                topRectMergeList.Clear();
                bottomRectList.Clear();
                bottomRectMergeList.Clear();

                Graphics g = this.CreateGraphics();
                g.SmoothingMode = SmoothingMode.HighQuality;
                // Both bars' insides are painted black.
                g.FillRectangle(Brushes.Black, new Rectangle(barMargin.Left + 1, barMargin.Top + 1, barWidth - 2, barHeight));
                g.FillRectangle(Brushes.Black, new Rectangle(barMargin.Left + 1, this.Height - barMargin.Bottom - barHeight + 1, barWidth - 2, barHeight));
                g.Dispose();
                Point firstTopPoint = new Point(barMargin.Left, currentTopPoint.Y);
                Point firstBottomPoint = new Point(barMargin.Left, currentBottomPoint.Y);
                // Markers return to the left end and the label updates; with the lists empty,
                // SeekBottomBar leaves the upper bar black.
                SeekBottomBarWithTime(firstBottomPoint);
                SeekTopBarWithTime(firstTopPoint);
                // Cleared last, after the markers have moved.
                isInit = false;
            }
        }

        /// <summary>
        /// Follows playback. Ignored while a mouse button is held on the control, and for a time
        /// on a day before the playback day. Markers only move forward, except that
        /// the top marker may go back to the left end when the time falls in the first pixel of an
        /// hour. 10:12:30 at 20 px per hour puts the bottom marker at 10 + 200 + 750 / 180 = 214
        /// and the top marker at 10 + 750 / 7.5 = 110.
        /// </summary>
        public void SeekByTime(DateTime time)
        {
            if (isMove)
            {
                return;
            }
            if (time.Date < playBackStartTime.Date)
            {
                return;
            }
            currentPlayBackTime = time;

            // The committed positions oldTopPoint and oldBottomPoint are the reference here, and
            // each marker that moves is committed at once.
            Point topPoint = new Point();
            Point bottomPoint = new Point();

            double onePixelsTopSeconds = fiveMinute * oneMinuteSecondsNumber / fiveMinuteWidth;
            double onePixelsBottomSeconds = oneHourSecondsNumber / oneHourWidth;
            double topSpacingPoint = (time.Minute * oneMinuteSecondsNumber + time.Second) / onePixelsTopSeconds;
            double bottomSpacingPoint = (time.Minute * oneMinuteSecondsNumber + time.Second) / onePixelsBottomSeconds;
            bottomPoint.X = barMargin.Left + (int)(time.Hour * oneHourWidth + bottomSpacingPoint);
            // Y comes from the committed point, so the comparison below reflects only a change of
            // X.
            bottomPoint.Y = oldBottomPoint.Y;
            if (bottomPoint != oldBottomPoint)
            {
                if (bottomPoint.X >= oldBottomPoint.X)
                {
                    // SeekBottomBar also moves the upper marker to a coarse spot; SeekTopBar below
                    // sets it exactly when its X has changed.
                    SeekBottomBar(bottomPoint);
                    oldBottomPoint = bottomPoint;
                }
            }
            topPoint.X = (int)topSpacingPoint + barMargin.Left;
            topPoint.Y = oldTopPoint.Y;
            if (topPoint != oldTopPoint)
            {
                if (topPoint.X >= oldTopPoint.X || topPoint.X == barMargin.Left)
                {
                    SeekTopBar(topPoint);
                    oldTopPoint = topPoint;
                }
            }
            // The label shows the given time as it is, not a time read back from the markers.
            currentTime = string.Format("{0}:{1}:{2}", time.Hour.ToString("D2"), time.Minute.ToString("D2"), time.Second.ToString("D2"));

            // BeginInvoke can throw, for example before the control has a window handle; the
            // exception is written to the console and the label keeps its text.
            try
            {
                Action<string> action = UpdateTime;
                this.BeginInvoke(action, currentTime);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
