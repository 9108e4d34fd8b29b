/*
 * Draws an analog clock as a custom-painted WinForms control. Setting Time stores the value and
 * invalidates the control, and OnPaint then draws the rim, the face, twelve numerals and the hands
 * from the stored value. Each hand goes through DrawHand, which uses At to turn an angle measured
 * clockwise from twelve into a screen point. Every dimension comes from the current client size,
 * so the style flags set in the constructor make a resize repaint the whole clock.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
    /// <summary>
    /// The clock face of AnalogClockPW: a gradient rim and face (or a face image), the numerals 1 to 12 and the hour,
    /// minute and second hands, each with an optional drop shadow, showing Time.
    /// </summary>
    public class AnalogClock : Control
    {
        private DateTime m_Time;

        public AnalogClock()
        {
            // UserPaint with AllPaintingInWmPaint sends all drawing through OnPaint. ResizeRedraw
            // matters because rim, face, hand lengths and widths are all derived from ClientSize.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            DrawHourHand = DrawMinuteHand = DrawSecondHand = true;
            DropShadowColor = Color.Black;
            FaceColorHigh = Color.RoyalBlue;
            FaceColorLow = Color.SkyBlue;
            RimColorHigh = Color.RoyalBlue;
            RimColorLow = Color.SkyBlue;
            HourHandColor = MinuteHandColor = NumeralColor = Color.WhiteSmoke;
            // All three shadow colours get a default, but the hour and minute shadows appear only
            // once DrawHourHandShadow or DrawMinuteHandShadow is set.
            HourHandDropShadowColor = MinuteHandDropShadowColor = SecondHandDropShadowColor = Color.Gray;
            SecondHandColor = Color.Tomato;
            SecondHandEndCap = LineCap.Round;
        }

        public bool DrawHourHand { get; set; }
        public bool DrawHourHandShadow { get; set; }
        public bool DrawMinuteHand { get; set; }
        public bool DrawMinuteHandShadow { get; set; }
        public bool DrawSecondHand { get; set; }
        public Color DropShadowColor { get; set; }
        /// <summary>
        /// While this keeps its default of (0,0), DrawHand skips the shadow for every hand,
        /// whatever the shadow flags and colours.
        /// </summary>
        public Point DropShadowOffset { get; set; }
        public Color FaceColorHigh { get; set; }
        public Color FaceColorLow { get; set; }
        public LinearGradientMode FaceGradientMode { get; set; }
        public Image FaceImage { get; set; }
        public Color HourHandColor { get; set; }
        public Color HourHandDropShadowColor { get; set; }
        public Color MinuteHandColor { get; set; }
        public Color MinuteHandDropShadowColor { get; set; }
        /// <summary>
        /// Smooth adds the elapsed fraction of the minute, so the hand glides. Any other style
        /// makes it jump once a minute.
        /// </summary>
        public TickStyle MinuteHandTickStyle { get; set; }
        public Color NumeralColor { get; set; }
        public Color RimColorHigh { get; set; }
        public Color RimColorLow { get; set; }
        public LinearGradientMode RimGradientMode { get; set; }
        public Color SecondHandColor { get; set; }
        public Color SecondHandDropShadowColor { get; set; }
        public LineCap SecondHandEndCap { get; set; }
        /// <summary>
        /// Smooth adds the milliseconds as a fraction of the second. Otherwise the hand steps once
        /// per second.
        /// </summary>
        public TickStyle SecondHandTickStyle { get; set; }

        /// <summary>
        /// The time the hands show
        /// </summary>
        public DateTime Time
        {
            get { return m_Time; }
            set
            {
                m_Time = value;
                // Invalidate only queues a repaint, so the hands move at the next paint message,
                // not during the set.
                Invalidate();
            }
        }

        public string GetDate()
        {
            return m_Time.ToShortDateString();
        }

        public string GetTime()
        {
            return m_Time.ToLongTimeString();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The clock fits a square of the smaller client side, one pixel less so the ellipse
            // stays inside. For example, a 200x150 client gives size 149.
            int size = Math.Min(ClientSize.Width, ClientSize.Height) - 1;
            // Below 10 pixels only what base.OnPaint painted remains.
            if (size < 10)
            {
                return;
            }
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle rim = new Rectangle(0, 0, size, size);
            // The rim is a twentieth of the size, at least 2 pixels. For size 149 that is 7, so
            // the face square starts at 7 and is 135 wide.
            int rimWidth = Math.Max(2, size / 20);
            Rectangle face = Rectangle.Inflate(rim, -rimWidth, -rimWidth);
            using (LinearGradientBrush brush = new LinearGradientBrush(rim, RimColorHigh, RimColorLow, RimGradientMode))
            {
                g.FillEllipse(brush, rim);
            }
            // The image fills the whole face square rather than the ellipse, so its corners cover
            // parts of the rim and beyond.
            if (FaceImage != null)
            {
                g.DrawImage(FaceImage, face);
            }
            else
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(face, FaceColorHigh, FaceColorLow, FaceGradientMode))
                {
                    g.FillEllipse(brush, face);
                }
            }

            PointF centre = new PointF(size / 2f, size / 2f);
            // Hand and numeral distances scale with the face radius, not the rim.
            float radius = face.Width / 2f;
            using (Brush numerals = new SolidBrush(NumeralColor))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                for (int hour = 1; hour <= 12; hour++)
                {
                    // Hour n sits n*30 degrees clockwise from twelve, at 82% of the face radius; 3
                    // gives 90 degrees, straight right. The control's Font is used unscaled.
                    g.DrawString(hour.ToString(), Font, numerals, At(centre, radius * 0.82f, hour * 30f), format);
                }
            }

            // With both styles Smooth, 21:30:15.500 gives seconds 15.5, minutes 30.258, and hours
            // 9 + 30.258/60 = 9.504, drawn at 285.1 degrees. Hour % 12 makes 21:00 and 9:00 point
            // alike.
            float seconds = m_Time.Second + (SecondHandTickStyle == TickStyle.Smooth ? m_Time.Millisecond / 1000f : 0f);
            float minutes = m_Time.Minute + (MinuteHandTickStyle == TickStyle.Smooth ? seconds / 60f : 0f);
            float hours = m_Time.Hour % 12 + minutes / 60f;
            if (DrawHourHand)
            {
                // Passing Color.Empty tells DrawHand to skip the shadow.
                DrawHand(g, centre, radius * 0.5f, hours * 30f, size / 25f, HourHandColor, DrawHourHandShadow ? HourHandDropShadowColor : Color.Empty, LineCap.Round);
            }
            if (DrawMinuteHand)
            {
                DrawHand(g, centre, radius * 0.72f, minutes * 6f, size / 35f, MinuteHandColor, DrawMinuteHandShadow ? MinuteHandDropShadowColor : Color.Empty, LineCap.Round);
            }
            if (DrawSecondHand)
            {
                // The second hand is always 1 pixel wide and always passes its shadow colour, so
                // its shadow shows whenever DropShadowOffset is non-zero.
                DrawHand(g, centre, radius * 0.8f, seconds * 6f, 1f, SecondHandColor, SecondHandDropShadowColor, SecondHandEndCap);
            }
        }

        private void DrawHand(Graphics g, PointF centre, float length, float degrees, float width, Color color, Color shadow, LineCap endCap)
        {
            PointF tip = At(centre, length, degrees);
            // The shadow is drawn first so the hand paints over it, shifted by the offset at both
            // ends.
            if (!shadow.IsEmpty && DropShadowOffset != Point.Empty)
            {
                using (Pen pen = new Pen(shadow, width) { EndCap = endCap })
                {
                    g.DrawLine(pen, centre.X + DropShadowOffset.X, centre.Y + DropShadowOffset.Y, tip.X + DropShadowOffset.X, tip.Y + DropShadowOffset.Y);
                }
            }
            // Only the hand's pen gets a round start cap at the centre; the shadow pen keeps the
            // default start cap.
            using (Pen pen = new Pen(color, width) { EndCap = endCap, StartCap = LineCap.Round })
            {
                g.DrawLine(pen, centre, tip);
            }
        }

        /// <summary>
        /// The point at a distance from the centre, clockwise from twelve o'clock
        /// </summary>
        private static PointF At(PointF centre, float distance, float degrees)
        {
            double radians = degrees * Math.PI / 180;
            // Sine gives x and minus cosine gives y, because screen y grows downward and 0 degrees
            // is twelve. For example, 90 degrees gives (centre.X + distance, centre.Y).
            return new PointF(centre.X + (float)(distance * Math.Sin(radians)), centre.Y - (float)(distance * Math.Cos(radians)));
        }
    }
}
