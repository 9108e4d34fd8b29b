/*
 * Lets the user drag a selection rectangle over a control. TrackRubberBand records the start point
 * and hooks the control's key and mouse events; each mouse move draws the rectangle again for the
 * new point, and Selection gives the current bounds. A mouse-up ends tracking and raises
 * TrackFinish, while Escape or a right-click cancels without raising it. m_bRectVisible records
 * whether a drawn rectangle is still on screen.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace Valmebex.GDI
{
	/// <summary>
	/// Tracks a rubber band selection rectangle on a control.
	/// </summary>
	public class TrackerRect
	{
        public class TrackRectEventArgs : EventArgs
		{
			public TrackRectEventArgs()
			{
			}
		}
		/// <summary>
		/// Raised only when tracking ends with a mouse-up; handlers read Selection for the result.
		/// </summary>
		public delegate void TrackFinishHandler(object sender, TrackerRect.TrackRectEventArgs e);
		public event TrackFinishHandler TrackFinish;


		/// <summary>
		/// Added to every incoming mouse coordinate, the start point included.
		/// </summary>
		public readonly int CursorOffsetX;
		public readonly int CursorOffsetY;
		private Control m_objParentControl;
		private bool m_bMouseMoving;
		private bool m_bRectVisible;
		private bool m_bMouseDown;
		private int m_iMouseDownX;
		private int m_iMouseDownY;
		private int m_iLastMouseX;
		private int m_iLastMouseY;
		private Delegate[] MouseUpDelegateList;

        /// <summary>
        /// Puts the two corners in order so width and height are never negative: down (50,40) and
        /// last (10,60) give Rectangle(10,40,40,20).
        /// </summary>
        public Rectangle Selection
		{
			get
			{
				int x1 = Math.Min(m_iMouseDownX, m_iLastMouseX);
				int y1 = Math.Min(m_iMouseDownY, m_iLastMouseY);
				int x2 = Math.Max(m_iMouseDownX, m_iLastMouseX);
				int y2 = Math.Max(m_iMouseDownY, m_iLastMouseY);
				return new Rectangle(x1, y1, x2-x1, y2-y1);
			}
		}

		/// <summary>
		/// Constructs a new tracker rectangle
		/// </summary>
		public TrackerRect(int iCursorOffsetX, int iCursorOffsetY)
		{
			CursorOffsetX = iCursorOffsetX;
			CursorOffsetY = iCursorOffsetY;
		}

        /// <summary>
        /// Call on mouse-down; a rectangle still shown from an earlier drag is drawn over once more
        /// before the new start point is stored.
        /// </summary>
        public void TrackRubberBand(Control objControl, int iX, int iY)
		{
			m_objParentControl = objControl;
			if(m_bRectVisible)
			{
				RubberRectangle(Selection);
			}
			m_bRectVisible = false;
			m_bMouseDown = true;
			m_iMouseDownX = iX + CursorOffsetX;
			m_iMouseDownY = iY + CursorOffsetY;
			m_iLastMouseX = m_iMouseDownX;
			m_iLastMouseY = m_iMouseDownY;
			m_bMouseMoving = false;
            
			m_objParentControl.KeyPress += new KeyPressEventHandler(KeyPress);
			m_objParentControl.MouseDown += new MouseEventHandler(MouseDown);
			m_objParentControl.MouseMove += new MouseEventHandler(MouseMove);
			m_objParentControl.MouseUp += new MouseEventHandler(MouseUp);
		}

		/// <summary>
		/// Unlike the mouse-up path, this also unhooks MouseDown and invalidates the control so it
		/// repaints.
		/// </summary>
		public void CancelRubberBand()
		{
			FinishTrackingRubberBand();
			m_objParentControl.MouseDown -= new MouseEventHandler(MouseDown);
			if(m_bRectVisible)
			{
				RubberRectangle(Selection);
			}
			m_bRectVisible = false;
			m_objParentControl.Invalidate();
		}

		/// <summary>
		/// MouseDown stays hooked after a successful drag, so a later right-click still goes
		/// through CancelRubberBand and clears the shown rectangle.
		/// </summary>
		private void FinishTrackingRubberBand()
		{
			m_bMouseDown = false;
			m_bMouseMoving = false;
            m_objParentControl.KeyPress -= new KeyPressEventHandler(KeyPress);
			m_objParentControl.MouseMove -= new MouseEventHandler(MouseMove);
			m_objParentControl.MouseUp -= new MouseEventHandler(MouseUp);
			if(MouseUpDelegateList != null)
			{
				foreach(Delegate eventDelegate in MouseUpDelegateList)
				{
					m_objParentControl.MouseUp += (MouseEventHandler) eventDelegate;
				}
			}
		}

		private void SuccessfulRubberBand()
		{
			FinishTrackingRubberBand();
            fireTrackFinish();
		}


		/// <summary>
		/// Checked against null so that with no subscribers nothing is called.
		/// </summary>
		private void fireTrackFinish()
		{
			if (TrackFinish != null)
			{
				TrackFinish( this,  new TrackRectEventArgs() );
			}

		}


		private void RubberRectangle(Rectangle rcBounds)
		{
			RubberRectangle(rcBounds.X, rcBounds.Y, rcBounds.X + rcBounds.Width, rcBounds.Y + rcBounds.Height);
		}

		private void RubberRectangle(int X1, int Y1, int X2, int Y2)
        {
			using (Graphics g = Graphics.FromHwnd(m_objParentControl.Handle))
			{
				RubberbandRectangle rubberBand = new RubberbandRectangle();
				rubberBand.DrawXORRectangle(g, X1, Y1, X2, Y2);
			}
		}
		
		/// <summary>
		/// Marks every key handled while tracking; 27 is Escape.
		/// </summary>
		private void KeyPress(object sender, KeyPressEventArgs e)
		{
			if(e.KeyChar == 27) // ESC
			{
				CancelRubberBand();
			}
			e.Handled = true;
		}
		private void MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
			{
                CancelRubberBand();
			}
		}
		/// <summary>
		/// Before the first move there is nothing drawn yet; after it, the old Selection is passed
		/// to RubberRectangle again before the new bounds are drawn.
		/// </summary>
		private void MouseMove(object sender, MouseEventArgs e)
		{
			if(m_bMouseDown)
			{
				if(m_bMouseMoving)
				{
					RubberRectangle(this.Selection);
				}
				RubberRectangle(m_iMouseDownX, m_iMouseDownY, e.X + CursorOffsetX, e.Y + CursorOffsetY);
				m_bMouseMoving = true;
				m_bRectVisible = true;
				m_iLastMouseX = e.X + CursorOffsetX;
				m_iLastMouseY = e.Y + CursorOffsetY;
			}
		}
		/// <summary>
		/// Any mouse button ends tracking here.
		/// </summary>
		private void MouseUp(object sender, MouseEventArgs e)
		{
			if(m_bMouseDown)
			{
				this.SuccessfulRubberBand();
			}
		}
		private void Paint(object sender, PaintEventArgs e)
		{
			if(m_bRectVisible)
			{
				RubberRectangle(Selection);
			}
		}
	}
}
