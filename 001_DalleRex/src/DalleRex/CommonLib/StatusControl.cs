/*
 * Paints a gauge that shows a reading (StatusPosition) against the range StartPoint to EndPoint,
 * as a vertical bar or one of two horizontal bars chosen by AnimationStyle. A paint runs
 * RefreshDisplay(Graphics), which calls DrawStatus (background, fill, images, threshold markers),
 * then DrawText and last DrawBorder, so text and border sit on top of the fill. Each drawing step
 * recomputes the bar rectangle with StatusRect from the control size, font and Title. The fill
 * colour comes from comparing the reading with the Good and Bad thresholds. Changing the reading
 * or Updating, stepping, resizing or moving repaints at once, and a mouse press raises ClickEx.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Valmebex.Utilities;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Gauge control that displays a status value against a range.
	/// </summary>
	public class StatusControl : System.Windows.Forms.UserControl
	{

		#region Styles
		/// <summary>
		/// Handler shape for ClickEx; it passes the control itself instead of event arguments.
		/// </summary>
		public delegate void dClick(StatusControl sender);
		public event dClick ClickEx;


		/// <summary>
		/// Values for AnimationStyle; any other value fills the whole bar with a hatch pattern and
		/// leaves the text at the default positions of DrawText.
		/// </summary>
		public const int StyleBottomToTop = 1;
		public const int StyleLeftToRight = 2;
		public const int StyleLeftToRightVertText = 3;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The constructor overwrites this with StyleBottomToTop, so a new control starts as a
		/// vertical bar.
		/// </summary>
		int m_animationStyle = StyleLeftToRightVertText;
		int m_BorderSize = 8;
		long	 m_startPoint = 0;
		long     m_stepSize = 1;
		double     m_endPoint = 100;
		/// <summary>
		/// A reading at or above m_Good uses the excellent brush, one from m_Bad up to m_Good the
		/// good brush, and one below m_Bad the bad brush; with the defaults 25 and 20, a reading of
		/// 22 is drawn orange.
		/// </summary>
		long m_Good = 25;
		long m_Bad = 20;
	
		SolidBrush	 m_brushExcellent = new SolidBrush(Color.LimeGreen);
		SolidBrush	 m_brushGood = new SolidBrush(Color.Orange);
		SolidBrush	 m_brushBad = new SolidBrush(Color.Red);
		SolidBrush	 m_textBrush = new SolidBrush(Color.Black);
		SolidBrush m_statusBackground = new SolidBrush(Color.White);

		Font m_textFont= new Font("Arial",8,FontStyle.Regular);

		
		string m_Title = "Status";
		string m_DataUnit="%";
		bool m_DisplayImages = true;
		Pen m_penBorderOutSide = new Pen(Color.DarkGray);
		Pen m_penBorderInSide = new Pen(Color.WhiteSmoke);
		double m_currentPosition = 0;
		bool m_Updating = false;
		/// <summary>
		/// Loaded once in the constructor; DrawBitmaps shows m_bmpUpdating while m_Updating is set
		/// and m_bmpNoStatus when the reading equals the start point.
		/// </summary>
		Bitmap m_bmpNoStatus;
		Bitmap m_bmpUpdating;
		

		bool m_ShowBorder = true;
		bool m_ShowMarkers = true;
		bool m_ShowText = true;
		string m_HelpText = "";

		/// <summary>
		/// Picks the format of CurrentPositionText: Double or float show two decimals, and any
		/// other type shows a whole number.
		/// </summary>
		Type m_DataUnitType = typeof(System.Int32);
		Type m_typeDouble = typeof(System.Double);
		Type m_typeFloat = typeof(float);

		#endregion

		#region Control Events

		public StatusControl()
		{
			m_animationStyle = StyleBottomToTop;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			//Initialize Images
			m_bmpNoStatus = GetImage("NoStatus");
			m_bmpUpdating = GetImage("Updating");
			// Any mouse press, whatever the button, is forwarded to ClickEx.
			this.MouseDown += new MouseEventHandler(StatusControl_MouseDown);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// StatusControl
			// 
			this.Name = "StatusControl";
			this.Size = new System.Drawing.Size(64, 224);
			this.LocationChanged += new System.EventHandler(this.StatusControl_LocationChanged);
			this.Resize += new System.EventHandler(this.StatusControl_Resize);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.StatusBarProgressPanel_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion
        
		#region Properties

		[Category("Text")]
		public Type DataUnitType
		{
			get{return m_DataUnitType;}
			set{m_DataUnitType=value;}
		}

		[Category("Text")]
		public string Title
		{
			get{return m_Title;}
			set{m_Title = value;}
		}
		
		[Category("Text")]
		public string HelpText
		{
			get{return m_HelpText;}
			set{m_HelpText = value;}
		}

		[Category("Text")]
		public bool ShowText
		{
			get{return m_ShowText;}
			set{m_ShowText=value;}
		}
		[Category("Text")]
		public string DataUnit
		{
			get{return m_DataUnit;}
			set{m_DataUnit = value;}
		}

		[Category("Drawing")]
		public bool ShowBorder
		{
			get{return m_ShowBorder;}
			set{m_ShowBorder=value;}
		}
		
		[Category("Drawing")]
		public bool ShowMarkers
		{
			get{return m_ShowMarkers;}
			set{m_ShowMarkers=value;}
		}

		[Category("Drawing")]
		public int BorderSize
		{
			get{return m_BorderSize;}
			set{ m_BorderSize = value;}
		}

		[Category("Upadate")]
		public bool Updating
		{
			get{return m_Updating;}
			// Only this setter and StatusPosition repaint; changes to the other properties show on
			// the next paint.
			set{m_Updating=value ; RefreshDisplay();}
		}

		[Category("Drawing")]
		public Color StatusBackground
		{
			get{return m_statusBackground.Color;}
			// Changes the colour of the existing brush, whereas the colour setters below each
			// replace their brush.
			set{ m_statusBackground.Color = value;}
		}
		 
		[Category("Drawing")]
		public bool DisplayImages
		{
			get{return m_DisplayImages;}
			set{m_DisplayImages = value;}
		}

		[Category("Drawing")]
		public Color TextColor
		{
			get{return m_textBrush.Color;}
			set{m_textBrush = new SolidBrush(value);}
		}

		[Category("Drawing")]
		public Color ExcellentColor
		{
			get{return m_brushExcellent.Color;}
			set{m_brushExcellent=new SolidBrush(value);}
		}

		[Category("Drawing")]
		public Color GoodColor
		{
			get{return m_brushGood.Color;}
			set{m_brushGood=new SolidBrush(value);}
		}

		[Category("Drawing")]
		public Color BadColor
		{
			get{return m_brushBad.Color;}
			set{m_brushBad=new SolidBrush(value);}
		}

		[Category("Ranges")]
		public long Good
		{
			get{return m_Good;}
			set{m_Good=value;}
		}

		[Category("Ranges")]
		public long Bad
		{
			get{return m_Bad;}
			set{m_Bad=value;}
		}

		[Category("Text")]
		public string CurrentPositionText
		{
			get
			{
				// A Double reading of 42.7 with unit "%" gives "42.70%"; with any other type the
				// cast to long drops the fraction and gives "42%".
				if (DataUnitType==m_typeDouble ||DataUnitType==m_typeFloat)
					return m_currentPosition.ToString("0.00") + DataUnit;
				else
					return ((long)(m_currentPosition)).ToString() + DataUnit;
			}
		}

		[Category("Drawing")]
		public int AnimationStyle
		{
			get{return m_animationStyle;}
			set{m_animationStyle = value;}
		}

		[Category("Ranges")]
		public long StepSize
		{
			get{return m_stepSize;}
			set{m_stepSize = value;}
		}
		
		[Category("Ranges")]
		public long StartPoint
		{
			get{return m_startPoint;}
			set{m_startPoint = value;}
		}

		[Category("Ranges")]
		public double EndPoint
		{
			get{return m_endPoint;}
			set{m_endPoint = value;}
		}

		[Category("Text")]
		public Font TextFont
		{
			get{return m_textFont;}
			set{m_textFont=value;}
		}

		[Category("Ranges")]
		public double StatusPosition
		{
			get{return m_currentPosition;}
			set
			{m_currentPosition = (double)value;
                RefreshDisplay();
			}
			
		}

		#endregion

		#region Control Implementation 

		public void Step()
		{
			// Adds StepSize only while the reading is below EndPoint, so the reading can pass the
			// end: 99 plus a step of 5 gives 104, which DrawStatus clamps for the bar while the
			// text still shows 104.
			if (m_currentPosition < m_endPoint)
				m_currentPosition += m_stepSize;
            RefreshDisplay();
        }
		
		public void Reset()
		{
			// Sets the reading without repainting; the change shows on the next paint.
			m_currentPosition = m_startPoint;
		}
		#endregion
		private void DrawBorder(Graphics g)
		{
			if (m_ShowBorder)
			{
				// The outer frame leaves four pixels free at the right and bottom; the inner
				// highlight, one pixel further in, is drawn only when BorderSize is above 1.
				Rectangle clientRect = new Rectangle(0,0,this.Width-4,this.Height-4);

				Rectangle clientRectInside = new Rectangle(1,1,this.Width-3,this.Height-3);

				g.DrawRectangle(m_penBorderOutSide,clientRect);

				if (BorderSize>1)
					g.DrawRectangle(m_penBorderInSide,clientRectInside);
			}
		}

		private void StatusBarProgressPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			RefreshDisplay(e.Graphics);
		}

		#region Drawing Engine

		public void RefreshDisplay()
		{
			if (this!=null)
			{
				// Draws straight onto the control, then Invalidate and Refresh force a full paint,
				// which runs the Paint handler and draws everything again.
				using (Graphics g = this.CreateGraphics())
					RefreshDisplay(g);
				this.Invalidate();
				this.Refresh();
			}
		}

		private void RefreshDisplay(Graphics g)
		{
			// DrawStatus replaces these bounds with StatusRect; DrawText uses their Top and Right
			// to place the help text and the reading.
			Rectangle bounds = new Rectangle(m_BorderSize,m_BorderSize,this.Width-m_BorderSize,this.Height-m_BorderSize);
			DrawStatus(bounds,g);
			DrawText(bounds,g);
			DrawBorder(g);
		}

		private void DrawStatus(Rectangle bounds, Graphics g)
		{
			bounds = StatusRect(g);
			Rectangle totalBounds = bounds;
			// The reading is clamped to StartPoint..EndPoint for drawing only; m_currentPosition
			// keeps its value.
			float value = (float)m_currentPosition;

			if (value < m_startPoint)
				value = (float)m_startPoint;
			else if (value>m_endPoint)
				value = (float)m_endPoint;
			
			// GetPercent divides by the length of the range, so with StartPoint 0 and EndPoint 100
			// a value of 50 gives 0.5.
			float percent = GetPercent(value);

			Brush brush = GetStatusBrush();

			g.FillRectangle(m_statusBackground, bounds);

			switch (AnimationStyle)
			{
				case (StyleLeftToRight):
				case (StyleLeftToRightVertText):
					// Horizontal bars fill from the left: a 200-pixel bar at 0.5 fills 100 pixels.
					bounds.Width = (int)( percent * bounds.Width);
					break;
				case (StyleBottomToTop):
					// The vertical bar fills from the bottom: a height of 200 at 0.25 gives a
					// 50-pixel fill that starts 150 pixels below the top.
					int height = (int)(percent * bounds.Height);
					height = bounds.Height - height;
					bounds = new Rectangle(bounds.Left, bounds.Top + height,bounds.Width, bounds.Height - height);
					break;
				default:
					// An unknown style keeps the full rectangle and fills it with a hatch instead
					// of a status colour.
					brush = new HatchBrush (HatchStyle.DiagonalCross,Color.Black, Color.WhiteSmoke);
					break;
			}

			g.FillRectangle(brush,bounds);
			
			// The outline uses the unfilled rectangle, so the frame always shows the whole range.
			g.DrawRectangle(new Pen(Color.Black,2),totalBounds);


			DrawBitmaps(g);
			DrawMarkers(g);
		}

		private Rectangle StatusRect(Graphics g)
		{
			// The end-point label is measured as the widest label and sets how thick the bar is.
			SizeF textsize = g.MeasureString(m_endPoint.ToString(),m_textFont);
			Rectangle bounds = new Rectangle(m_BorderSize,m_BorderSize,this.Width,this.Height);

			switch (AnimationStyle)
			{
				case (StyleBottomToTop):
					int titleHeight = 0;
					if (ShowText)
					{
						SizeF titlesize = g.MeasureString(Title,m_textFont,Width);
						// The title is measured wrapped at the control width, plus a 2-pixel gap;
						// an empty title takes no room.
						titleHeight = (int)titlesize.Height+2;
						if (Title.Length == 0) titleHeight = 0;
					}
					// The vertical bar is as wide as the end label plus 4 pixels and fills the
					// height left below the title: a height of 224, border 8 and a 16-pixel title
					// give 224-16-16-2 = 190 pixels.
					bounds = new Rectangle(bounds.Left,bounds.Top+titleHeight,(int)textsize.Width+4,Height-titleHeight-m_BorderSize*2-2);
					break;
				case (StyleLeftToRight):
					// The bar lies one text line below the top border and spans the width less
					// both borders.
					bounds = new Rectangle(bounds.Left,bounds.Top+(int)textsize.Height+4,bounds.Width-m_BorderSize*2,(int)textsize.Height+2);
					break;
				case (StyleLeftToRightVertText):
					if (ShowText)
					{
						SizeF titlesize = g.MeasureString(Title,m_textFont);
						SizeF PositionTextSize = g.MeasureString(this.CurrentPositionText,m_textFont);
						// With text on, the bar starts 5 pixels after the title and stops where
						// the reading text still fits at its right.
						int TitleOffset = bounds.Left + (int)titlesize.Width+5;
						bounds = new Rectangle(TitleOffset,m_BorderSize,bounds.Width-(TitleOffset)-5-(int)PositionTextSize.Width,(int)textsize.Height+4);
					}
					else
						bounds = new Rectangle(bounds.Left,bounds.Top+1,bounds.Width-m_BorderSize*2-2,(int)textsize.Height+2);
					break;
			}
			return bounds;
		}

		public void DrawText(Rectangle bounds, Graphics g)
		{
			// Labels are placed from the same rectangle that DrawStatus filled, so the text
			// follows the bar's layout.
			Rectangle statusRect = StatusRect(g);
			

			string lText = m_startPoint.ToString();
			string rText = m_endPoint.ToString();
			SizeF textsize = g.MeasureString(rText,m_textFont);

			Point DisplayPointLeft = new Point(statusRect.Left,statusRect.Top);
			Point DisplayPointRight = new Point(statusRect.Right - (int)(textsize.Width)-2, statusRect.Top);
			// By default the start label goes at the bar's top left, the end label at its top
			// right and the reading below the bar.
			Point DisplayPointCurrent = new Point(statusRect.Right/2,statusRect.Bottom+2);
			switch (m_animationStyle)
			{
				case (StyleBottomToTop) :
                    // On the vertical bar the end label goes at the top, the start label at the
                    // bottom, and the reading to the right at mid height.
                    DisplayPointRight = new Point(statusRect.Left+2, statusRect.Top);
					DisplayPointLeft = new Point(statusRect.Left+2, statusRect.Bottom-(int)textsize.Height);
					DisplayPointCurrent.X = statusRect.Right + 2;
					DisplayPointCurrent.Y = statusRect.Bottom/2;
					break;
				case (StyleLeftToRight):
					DisplayPointRight = new Point(statusRect.Right - (int)(textsize.Width)-2, statusRect.Top);
					DisplayPointLeft = new Point(statusRect.Left + 2, statusRect.Top);
					break;
				case (StyleLeftToRightVertText):
					// The reading goes to the right of the bar, centred on it using the end
					// label's height, and the start label shares its row.
					DisplayPointCurrent.X = statusRect.Right + 2;
					DisplayPointCurrent.Y= statusRect.Top + (int)(statusRect.Height/2 - textsize.Height/2);
					DisplayPointLeft.Y = DisplayPointCurrent.Y;
					DisplayPointRight.Y = DisplayPointRight.Y;
					break;
			}
			// First draw the left and right text
			if (ShowText)
			{
				g.DrawString(lText,m_textFont,m_textBrush,DisplayPointLeft.X,DisplayPointLeft.Y);
				g.DrawString(rText,m_textFont,m_textBrush,DisplayPointRight.X,DisplayPointRight.Y);
				Rectangle titleRect = new Rectangle(m_BorderSize,m_BorderSize,this.Width - m_BorderSize, (int)(textsize.Height)*2);
				g.DrawString(Title,m_textFont,m_textBrush,titleRect);
			}
			// draw current position text
			string posText="";
			Brush brush = m_textBrush;
			Font posTextFont = m_textFont;
			// While HelpText is set and the reading is exactly 0, the help text replaces the
			// reading, drawn in dark red bold italic.
			if (HelpText.Length>0 && StatusPosition==0)
			{
				posText = HelpText;
				DisplayPointCurrent.X = DisplayPointLeft.X + 4;
				DisplayPointCurrent.Y = bounds.Top / 2 + 2;
				brush = new SolidBrush(Color.DarkRed);
				posTextFont = new Font (m_textFont.Name, m_textFont.Size,FontStyle.Bold | FontStyle.Italic);
			}
			else
			{
				// Without an updating image, the reading is centred on the bounds passed in
				// instead of being placed by style.
				if (m_bmpUpdating==null)
				{
					DisplayPointCurrent.X = bounds.Right / 2;
					DisplayPointCurrent.Y = bounds.Top / 2 + 2;
				}
				posText = CurrentPositionText;
			}

			// The layout rectangle is as wide as the control and as high as the bar, so DrawString
			// wraps or clips longer text.
			g.DrawString(posText,posTextFont,brush,new RectangleF((float)DisplayPointCurrent.X, (float)DisplayPointCurrent.Y,this.Width, statusRect.Height));
		}

		public void DrawBitmaps(Graphics g)
		{
			Rectangle StatusBounds = StatusRect(g);

			if (!m_DisplayImages)return;

			// The image is a square whose side is the bar's shorter side.
			int Height=StatusBounds.Height;
			int Width = StatusBounds.Width;

			if (Width>Height)
				Width=Height;
			else 
				Height=Width;

			Rectangle BitmapBounds = new Rectangle(0,0,20,20);
			// Make the bitmap relevant to orientation of the progress bar
			if (AnimationStyle == StyleBottomToTop)
				BitmapBounds = new Rectangle(StatusBounds.Left,StatusBounds.Bottom /2,Width,Height);
			else
				BitmapBounds = new Rectangle(StatusBounds.Right/2,StatusBounds.Top,Width,Height);
			
			// Draw the image

			Bitmap bmp = null;
			// The updating image takes priority over the no-status image; in any other state
			// nothing is drawn.
			if (Updating) 
				bmp = m_bmpUpdating;
			else if (m_currentPosition==m_startPoint) 
				bmp = m_bmpNoStatus;

			if (bmp!=null)
				g.DrawImage(bmp,BitmapBounds.Left,BitmapBounds.Top,BitmapBounds.Width,BitmapBounds.Height);
		}
		#endregion

		public void DrawMarkers(Graphics g)
		{
			if (!ShowMarkers) return;

			Rectangle StatusBarRect = StatusRect(g);

			// Markers are drawn only when at least one threshold lies above StartPoint.
			if ((Bad> StartPoint) || (Good > StartPoint))
			{
				// Initialize the points for the marker lines
				Point p1 = new Point(0,0);
				Point p2 = new Point(0,0);
				Point p3 = new Point(0,0);
				Point p4 = new Point(0,0);
				int percentage,x1,x2,y1,y2;
				switch (AnimationStyle)
				{
					case (StyleLeftToRight):
					case (StyleLeftToRightVertText):
						// Calculate the percentage relative to the container
						percentage = (int)(GetPercent(Bad)*StatusBarRect.Width);
						x1 = StatusBarRect.Left + percentage;
						percentage = (int)(GetPercent(Good)*StatusBarRect.Width);
						x2 = StatusBarRect.Left + percentage;
						// Assign the points
						p1 = new Point(x2, StatusBarRect.Top);
						p2 = new Point(x2,StatusBarRect.Bottom);
						p3 = new Point(x1, StatusBarRect.Top);
						p4 = new Point(x1, StatusBarRect.Bottom);
						break;
					case (StyleBottomToTop):
						// On the vertical bar the lines are measured up from the bottom edge.
						percentage = (int)(GetPercent(Bad)*StatusBarRect.Height);
						y1 = StatusBarRect.Top + (StatusBarRect.Height - percentage);
						percentage = (int)(GetPercent(Good)*StatusBarRect.Height);
						y2 = StatusBarRect.Top + (StatusBarRect.Height - percentage);
						p1 = new Point (StatusBarRect.Left, y2);
						p2 = new Point (StatusBarRect.Right, y2);
						p3 = new Point (StatusBarRect.Left, y1);
						p4 = new Point (StatusBarRect.Right, y1);
						break;
				}
				Pen pen = new Pen(Color.Black,1);
				g.DrawLine(pen,p1.X,p1.Y,p2.X,p2.Y);
				g.DrawLine(pen,p3.X,p3.Y,p4.X,p4.Y);
			}
		}

		private float GetPercent(float val)
		{
			// Returns val less StartPoint divided by EndPoint minus StartPoint in float arithmetic, so
			// a value of 30 over 0..120 gives 0.25, and 100 over 50..150 gives 0.5.
			float normal = (float)((((float)(val) - (float)m_startPoint) / ((float)m_endPoint - (float)m_startPoint)));
			return normal;
		}

		private Brush GetStatusBrush()
		{
			// With markers hidden, every reading uses the excellent brush; otherwise the bands are
			// checked from the highest down.
			if (!ShowMarkers) return m_brushExcellent;
			if (IsExcellent()) return m_brushExcellent;
			if (IsGood())return m_brushGood;
			return m_brushBad;
		}

		public bool IsExcellent()
		{
			if (this.m_currentPosition >= Good)
				return true;
			return false;
		}

		public bool IsGood()
		{
			// The good band runs from Bad up to, but not including, Good; if Bad is not below Good
			// this is never true.
			if (this.m_currentPosition>=Bad && this.m_currentPosition <Good)
				return true;
			return false;
		}

		public bool IsBad()
		{
			if (this.m_currentPosition <Bad)
				return true;
			return false;
		}
        #region Event Handlers
        /// <summary>
        /// Resizing and moving both repaint at once through RefreshDisplay.
        /// </summary>
        private void StatusControl_Resize(object sender, System.EventArgs e)
		{
			RefreshDisplay();
		}

		private void StatusControl_LocationChanged(object sender, System.EventArgs e)
		{
			RefreshDisplay();
		}

        #endregion

        #region Static Helper Functions

        private Bitmap GetImage(string id)
        {
            return ResourceManagerEx.GetImage(id);
        }

        #endregion


        /// <summary>
        /// Raises ClickEx with this control for any button; with no subscriber the press is
        /// ignored.
        /// </summary>
        private void StatusControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (ClickEx != null)
                ClickEx(this);
        }
	}


}
