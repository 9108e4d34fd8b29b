/*
 * Shows hours, minutes and seconds as six segment digits with two colons, and moves the shown
 * value one second down (countdown) or up (stopwatch) on each tick. The constructor creates the
 * display objects, and PreparePanels computes their rectangles from the control size; it runs
 * again on Load and Resize. OnLoad keeps a Graphics bound to the window handle, and the timers and
 * OnResize draw through it outside of Paint, so drawing by timer needs Load to have run first.
 * Setting Time or ClockType calls Reset, which copies the start value into the hour, minute and
 * second fields. A countdown that reaches 00:00:00 raises CountDownDone and stops both timers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DalleRex.CommonLib {
	/// <summary>
	/// This control provides the capablity to display a digital countdown or stopwatch.
	/// </summary>
    public class DigitalTimerCtrl : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Ticks every 1000 ms and calls Step once per tick.
        /// </summary>
        private System.Windows.Forms.Timer m_ShowTimer;
        /// <summary>
        /// Ticks every 500 ms and redraws both colons in the alternating m_Blink state.
        /// </summary>
        private System.Windows.Forms.Timer m_ColonTimer;

        public delegate void CountDown();
        /// <summary>
        /// Raised from Step when a countdown step lands on 00:00:00, before the timers are stopped.
        /// </summary>
        public event CountDown CountDownDone;

        /// <summary>
        /// Indexes 0-1 are hours, 2-3 minutes and 4-5 seconds, in the order DisplayTime draws them.
        /// </summary>
        private DigitalDisplay[] m_DigitDisplay; // цифры
        private DigitalDisplay[] m_ColonDisplay; // двоеточие
        private int m_Hour; // час
        private int m_Min; // минута
        /// <summary>
        /// The constructor does not call Reset, so the display shows 00:00:30 until Time or
        /// ClockType is set.
        /// </summary>
        private int m_Sec = 30; // секунда
		private ClockFormat m_clockDisplayFormat = ClockFormat.Twelvem_HourFormat; // формат времени
        private ClockType m_clockType = ClockType.CountDown; // формат времени
        /// <summary>
        /// Reset reads only Hours, Minutes and Seconds from this value, so days are dropped:
        /// 1.02:03:04 shows as 02:03:04.
        /// </summary>
        private TimeSpan m_tsStart = new TimeSpan(0); // начальное значение
        private bool m_ShowBorder = true;
        private System.Drawing.Pen m_penBorderOutSide = new Pen(Color.DarkGray);
        private System.Drawing.Pen m_penBorderInSide = new Pen(Color.WhiteSmoke);

        /// <summary>
        /// Set in OnLoad; stays null before the control has loaded.
        /// </summary>
        private Graphics m_Graphics;
        private bool m_Blink; // мерцание двоеточия
		
		public DigitalTimerCtrl()
		{
			// The arrays must be filled before InitializeComponent, because it assigns BackColor,
			// and the overridden setter writes DimPen into every element of both arrays.
			m_DigitDisplay = new DigitalDisplay[6]; // цифры
			m_ColonDisplay = new DigitalDisplay[2]; // двоеточие
			
			// Create the display segments.
			for(int i = 0 ; i < m_DigitDisplay.Length; i++)
			{
				m_DigitDisplay[i] = new DigitalDisplay();
			}	

			for(int i = 0 ; i < m_ColonDisplay.Length; i++)
			{
				m_ColonDisplay[i] = new DigitalDisplay();
			}
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Replaces the Black set in InitializeComponent and pushes this colour into each
            // display's DimPen.
            BackColor = System.Drawing.Color.SkyBlue;
            NumberColor = System.Drawing.Color.GreenYellow;
            // At this point the layout uses the 354x70 size from InitializeComponent.
            PreparePanels();
            m_ShowTimer.Interval = 1000; // показывать текущее время
            m_ColonTimer.Interval = 500; // мерцание двоеточия
        }

		/// <summary>
		/// Initialize all components to be able to draw on the display.
		/// </summary>
		private Rectangle PreparePanels()
		{
			Rectangle rect = new Rectangle(0, 0, this.Width,
				this.Height);

			//
			// Determine each elements rectangle and position.
			//
			int iMargin = 8;	// возвращает размер свободного места по периметру дисплея

			// With the default 354x70 size: width is 354/7 = 50 and height is 70/2 = 35. After the
			// margin these become 42 and 27, so each digit is 42x54 and each colon is 14 wide.
			int width  = (int) (rect.Width  / 7.0); // six digits and two colons of a third of a digit, with the gaps
			int height = (int)(rect.Height / 2.0); // делим высоту пополам

			width  -= iMargin;
			height -= iMargin;

			int iStrokeWidth = 2;
			// Width of whole digit.
			int digitw = width;
			// Height of a digit.
			int digith = 2 * height;
			// Width of colon area
			int colonw = digitw / 3;

			if (iStrokeWidth < 1)
				iStrokeWidth = 1;

			// Rectangle for each segment (used to calculate each segment borders).
			Rectangle mainRect = new Rectangle(0, 0, digitw, digith);

			// Move to start position.
			int currentx = iMargin - iStrokeWidth;
			int currenty = iMargin;

			Rectangle rectClip;

			// First two integers followed by a colon character.
			for(int i = 0 ; i < 2; i++)
			{
				// Account for the pixel of black between digits.
				// This pixel is in addition to the stroke width.
				currentx += iStrokeWidth;

				rectClip = mainRect;
				rectClip.Offset(currentx, currenty);
				// With the default size, the digits sit at x = 8 and 52, and x is 94 after the
				// pair.
				currentx += digitw;
				// Position each segment.
				m_DigitDisplay[i].CalculateAllParameters(rectClip);
			}

			// Start of colon.
			currentx += iStrokeWidth;

			rectClip = mainRect;
			rectClip.Width = colonw;
			rectClip.Offset(currentx, currenty);

			// Position the colon.
			m_ColonDisplay[0].CalculateAllParameters(rectClip);

			// The colon gets a stroke gap on each side, plus the next digit's own leading gap.
			// With the default size the colon is at 96 and the next digit at 114.
			currentx += colonw;

			currentx += iStrokeWidth;


			// Remaining integers.
			for(int i = 2 ; i < 4; i++)
			{
				currentx += iStrokeWidth;

				rectClip = mainRect;
				rectClip.Offset(currentx, currenty);
				currentx += digitw;
				// Position each segment.
				m_DigitDisplay[i].CalculateAllParameters(rectClip);
			}

			currentx += iStrokeWidth;

			rectClip = mainRect;
			rectClip.Width = colonw;
			rectClip.Offset(currentx, currenty);

			// Position the colon.
			m_ColonDisplay[1].CalculateAllParameters(rectClip);

			currentx += colonw;

			currentx += iStrokeWidth;

			// Remaining integers.
			for(int i = 4 ; i < 6; i++)
			{
				currentx += iStrokeWidth;


				rectClip = mainRect;
				rectClip.Offset(currentx, currenty);
				currentx += digitw;
				// Position each segment.
				m_DigitDisplay[i].CalculateAllParameters(rectClip);
			}

			return rect;
        }

        /// <summary>
        /// Setting the value resets the fields right away but neither repaints nor starts the
        /// timers.
        /// </summary>
        public TimeSpan Time
        {
            set
            {
                m_tsStart = value;
                Reset();
            }
            get
            {
                return m_tsStart;
            }
        }

        public bool ShowBorder
        {
            set
            {
                m_ShowBorder = value;
            }
            get
            {
                return m_ShowBorder;
            }
        }

        /// <summary>
        /// This colour fills the whole control in DisplayTime and becomes the DimPen of every digit
        /// and colon.
        /// </summary>
        public override Color BackColor
        {
            set
            {
                base.BackColor = value;

                for( int i = 0 ; i < m_DigitDisplay.Length; i++)
                {
                    m_DigitDisplay[i].DimPen = value;
                }

                for( int i = 0 ; i < m_ColonDisplay.Length; i++)
                {
                    m_ColonDisplay[i].DimPen = value;
                }

            }
            get
            {
                return base.BackColor;
            }
        }

        public ClockFormat ClockDisplayFormat
        {
            set
            {
                m_clockDisplayFormat = value;
            }
        }

        public ClockType ClockType
        {
            set
            {
                m_clockType = value;
                // Both modes call Reset, so switching mode restarts from the value of Time.
                switch ( m_clockType )
                {
                    case ClockType.StopWatch :
                        Reset();
                        break;
                    case ClockType.CountDown :
                        Reset();
                        break;
                }
            }
            get
            {
                return m_clockType;
            }
        }

        public Color NumberColor
        {
            set
            {
                // Invalidate only queues a repaint, so the repaint runs after the pens below have
                // the new colour.
                this.Invalidate();
                foreach( DigitalDisplay displays in m_DigitDisplay)
                {
                    if(displays != null)
                    {
                        displays.PenColor = value;
                    }
                }

                for( int i = 0 ; i < m_ColonDisplay.Length; i++)
                {
                    m_ColonDisplay[i].PenColor = value;
                }

            }
            get
            {
                // The getter reads digit 0 as the colour of all displays.
                return m_DigitDisplay[0].PenColor;
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Both timers are stopped before the container that owns them is disposed.
                m_ShowTimer.Stop();
                m_ColonTimer.Stop();
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose (disposing);
            m_ShowTimer.Dispose();
            m_ColonTimer.Dispose();
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_ShowTimer = new System.Windows.Forms.Timer(this.components);
            this.m_ColonTimer = new System.Windows.Forms.Timer(this.components);
            this.m_ShowTimer.Tick += new System.EventHandler(this.OnClockTimer);
            this.m_ColonTimer.Tick += new System.EventHandler(this.OnColonTimer);

            this.BackColor = System.Drawing.Color.Black;
            this.Name = "DigitalClockCtrl";
            this.Size = new System.Drawing.Size(354, 70);

            this.Load += new System.EventHandler(this.OnLoad);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
        }
        #endregion

        /// <summary>
        /// Display Clock.
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            // Uses the same lock that OnResize holds around PreparePanels.
            lock (this)
            {
                DisplayTime(e.Graphics);
            }
        }

        private void DisplayTime(Graphics g)
        {
            // Colons are not drawn here. After a repaint they appear only on the next colon timer
            // tick.
            g.FillRectangle(new SolidBrush(BackColor), 0, 0, this.Width, this.Height);
            // Tens and units of each field: for example, m_Hour = 7 draws 0 and 7.
            m_DigitDisplay[0].Draw(m_Hour / 10, g);
            m_DigitDisplay[1].Draw(m_Hour % 10, g);
            m_DigitDisplay[2].Draw(m_Min / 10, g);
            m_DigitDisplay[3].Draw(m_Min % 10, g);
            m_DigitDisplay[4].Draw(m_Sec / 10, g);
            m_DigitDisplay[5].Draw(m_Sec % 10, g);

            DrawBorder(g);
        }

        private void DrawBorder(Graphics g)
        {
            if (m_ShowBorder)
            {
                Rectangle rectOut = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
                Rectangle rectIn = new Rectangle(1, 1, this.Width, this.Height);
                g.DrawRectangle(m_penBorderOutSide, rectOut);
                g.DrawRectangle(m_penBorderInSide, rectIn);
            }
        }

        private void OnClockTimer(object sender, System.EventArgs e)
        {
            Step();
        }

        private void OnColonTimer(object sender, System.EventArgs e)
        {
            // The current m_Blink is drawn and then flipped, so with a 500 ms interval the colons
            // complete one on/off cycle per second.
            m_ColonDisplay[0].DrawColon(m_Graphics, ColonType.Rectangular, m_Blink);
            m_ColonDisplay[1].DrawColon(m_Graphics, ColonType.Rectangular, m_Blink);
            m_Blink = ! m_Blink;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // This Graphics lets the timer handlers draw at any time instead of waiting for Paint.
            m_Graphics = Graphics.FromHwnd(Handle);
            PreparePanels(); // initialize
            // Resize is hooked only here, so OnResize never runs before m_Graphics exists.
            this.Resize += new EventHandler(OnResize);
        }

        private void OnResize(object sender, EventArgs e)
        {
            lock (this)
            {
                PreparePanels(); // initialize
            }
            DisplayTime(m_Graphics);
        }

        /// <summary>
        /// Stop halts both timers. StartColon alone blinks the colons without counting.
        /// </summary>
        public void Start()
        {
            m_ShowTimer.Start();
            StartColon();
        }

        public void StartColon()
        {
            m_ColonTimer.Start();
        }

        public void Stop()
        {
            m_ShowTimer.Stop();
            m_ColonTimer.Stop();
        }

        /// <summary> 
        /// ResetAll all fields (hour, min, sec) to the time passed by.
        /// </summary>
        public void Reset()
        {
            m_Hour = m_tsStart.Hours;
            m_Min = m_tsStart.Minutes;
            m_Sec = m_tsStart.Seconds;
        }

        /// <summary> 
        /// Step fields (hour, min, sec) to the next second
        /// </summary>
        public void Step()
        {
            DateTime dt = DateTime.Now;
            // Builds a DateTime on today's date so that DateTime arithmetic handles the carries: a
            // countdown at 01:00:00 becomes 00:59:59, and a stopwatch at 00:59:59 becomes
            // 01:00:00.
            dt = new DateTime(dt.Year, dt.Month, dt.Day, m_Hour, m_Min, m_Sec, m_Min);
            switch( this.ClockType ) // synchronize time with selected clock type
            {
                case ClockType.CountDown :
                    dt = dt.Subtract(new TimeSpan(0, 0, 0, 1, 0)); // TimeSpan(int days, int hours, int minutes, int seconds, int milliseconds)
                    // For example, 00:00:01 minus one second gives 00:00:00, which fires the
                    // event. The fields are still set and drawn as 00:00:00 afterwards.
                    if(dt.Hour == 0 && dt.Minute == 0 && dt.Second == 0 && dt.Millisecond == 0)
                    {
                        if(CountDownDone != null)
                        {
                            CountDownDone();
                        }
                        Stop();
                    }
                    break;
                case ClockType.StopWatch :
                    dt = dt.Add(new TimeSpan(0, 0, 0, 1, 0));
                    break;
            }
            // Only the time of day is kept, so a stopwatch at 23:59:59 wraps to 00:00:00.
            m_Hour = dt.Hour;
            m_Min = dt.Minute;
            m_Sec = dt.Second;
            // Draws straight away through m_Graphics instead of invalidating.
            DisplayTime(m_Graphics);
        }
	}
}
