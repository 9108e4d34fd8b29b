/*
 * Shows a clock child control with an optional two-tone border and, under the clock, a line of
 * date and time text read back from that clock. The clock is anchored on all sides, so it resizes
 * with this control and the text follows its Bottom edge. Everything is drawn in the Paint
 * handler, so changing Time or ShowBorder shows nothing until RefreshDisplay() or another repaint.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Drawing.Drawing2D;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Summary description for AnalogClockPW.
	/// </summary>
    public class AnalogClockPW : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Child clock that owns the time and all face, hand and numeral settings; the text drawn
        /// below takes its font and colour from it.
        /// </summary>
        private DalleRex.CommonLib.AnalogClock m_analogClock;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private bool m_ShowBorder = true;
        private Pen m_penBorderOutSide = new Pen(Color.DarkGray);
        private Pen m_penBorderInSide = new Pen(Color.WhiteSmoke);

		public AnalogClockPW()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_analogClock = new DalleRex.CommonLib.AnalogClock();
            this.SuspendLayout();
            // 
            // m_analogClock
            // 
            this.m_analogClock.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_analogClock.DrawHourHand = true;
            this.m_analogClock.DrawHourHandShadow = true;
            this.m_analogClock.DrawMinuteHand = true;
            this.m_analogClock.DrawMinuteHandShadow = true;
            this.m_analogClock.DrawSecondHand = true;
            this.m_analogClock.DropShadowColor = System.Drawing.Color.Black;
            this.m_analogClock.DropShadowOffset = new System.Drawing.Point(0, 0);
            this.m_analogClock.FaceColorHigh = System.Drawing.Color.RoyalBlue;
            this.m_analogClock.FaceColorLow = System.Drawing.Color.SkyBlue;
            this.m_analogClock.FaceGradientMode = System.Drawing.Drawing2D.LinearGradientMode.BackwardDiagonal;
            this.m_analogClock.FaceImage = null;
            this.m_analogClock.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_analogClock.HourHandColor = System.Drawing.Color.Gainsboro;
            this.m_analogClock.HourHandDropShadowColor = System.Drawing.Color.Gray;
            this.m_analogClock.Location = new System.Drawing.Point(8, 8);
            this.m_analogClock.MinuteHandColor = System.Drawing.Color.WhiteSmoke;
            this.m_analogClock.MinuteHandDropShadowColor = System.Drawing.Color.Gray;
            this.m_analogClock.MinuteHandTickStyle = DalleRex.CommonLib.TickStyle.Normal;
            this.m_analogClock.Name = "m_analogClock";
            this.m_analogClock.NumeralColor = System.Drawing.Color.WhiteSmoke;
            this.m_analogClock.RimColorHigh = System.Drawing.Color.RoyalBlue;
            this.m_analogClock.RimColorLow = System.Drawing.Color.SkyBlue;
            this.m_analogClock.RimGradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
            this.m_analogClock.SecondHandColor = System.Drawing.Color.Tomato;
            this.m_analogClock.SecondHandDropShadowColor = System.Drawing.Color.Gray;
            this.m_analogClock.SecondHandEndCap = System.Drawing.Drawing2D.LineCap.Round;
            this.m_analogClock.SecondHandTickStyle = DalleRex.CommonLib.TickStyle.Normal;
            this.m_analogClock.Size = new System.Drawing.Size(304, 304);
            this.m_analogClock.TabIndex = 0;
            this.m_analogClock.Time = new System.DateTime(((long)(0)));
            this.Controls.Add(this.m_analogClock);
            this.Name = "XiLogAnalogClock";
            this.Size = new System.Drawing.Size(320, 336);
            this.Load += new System.EventHandler(this.XiLogAnalogClock_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.XiLogAnalogClock_Paint);
            this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Passes straight through to the child clock; the text under the clock is only redrawn on
		/// the next paint of this control.
		/// </summary>
		public DateTime Time
		{
			get
			{
				return m_analogClock.Time;
			}
			set
			{
				m_analogClock.Time = value;
			}
		}

        private void XiLogAnalogClock_Paint(object sender, PaintEventArgs e)
        {
            RefreshDisplay(e.Graphics);
        }

        private void RefreshDisplay(Graphics g)
        {
            DrawBorder(g);

            Font font = m_analogClock.Font;
            Brush brush = new SolidBrush(m_analogClock.NumeralColor);
            string strDate = m_analogClock.GetDate() + " ";
            strDate += m_analogClock.GetTime();
            SizeF size = g.MeasureString(strDate, font, this.Width);
            // Centres the text on the clock's width and moves it 10 pixels right: with the clock
            // 304 wide and text measuring 100, x is 152 - 50 + 10 = 112, and y is 8 + 304 + 2 =
            // 314 at design size.
            Point pt = new Point((int)(m_analogClock.Width / 2 - size.Width / 2) + 10, m_analogClock.Bottom + 2);

            g.DrawString(strDate, font, brush, pt);
        }

        private void DrawBorder(Graphics g)
        {
            if (m_ShowBorder)
            {
                // DrawRectangle covers width + 1 pixels, so on a 320-wide control the dark frame
                // spans x 0 to 316 and the light frame 1 to 318.
                Rectangle borderOutside = new Rectangle(0, 0, this.Width - 4, this.Height - 4);
                Rectangle borderInside = new Rectangle(1, 1, this.Width - 3, this.Height - 3);
                g.DrawRectangle(m_penBorderOutSide, borderOutside);
                g.DrawRectangle(m_penBorderInSide, borderInside);
            }        
        }

        private void XiLogAnalogClock_Load(object sender, EventArgs e)
        {
        }

        public bool ShowBorder
        {
            get
            {
                return m_ShowBorder;
            }
            set
            {
                m_ShowBorder = value;
            }
        }

        /// <summary>
        /// Invalidate marks the whole control and Refresh paints it at once, so the border and text
        /// are current when this returns.
        /// </summary>
        public void RefreshDisplay()
        {
            this.Invalidate();
            this.Refresh();
        }
    }
}
