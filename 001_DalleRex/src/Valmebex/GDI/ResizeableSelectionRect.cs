/*
 * Draws a selection frame with eight grab handles around a rectangle on a host control and lets
 * the user move or resize it with the mouse, via the host's MouseMove, MouseDown, MouseUp and
 * Paint events. A first click inside the frame focuses it and raises Enter. A further click while
 * focused starts a drag, recording the screen bounds and the mouse position. During the drag,
 * MouseMove draws a reversible screen frame for a move, or computes a resized rectangle and raises
 * Resizing. MouseUp applies the new Bounds and raises Resized, and a click outside while focused
 * raises Leave.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Valmebex.GDI
{
	/// <summary>
	/// Resizeable selection rectangle.
	/// </summary>
	public class ResizeableSelectionRect
	{   
		/// <summary>
		/// Available grab handles on a rectangle.
		/// </summary>
		private enum GrabHandleType
		{
			/// <summary>
			/// Values 0 to 8 index m_arGrabHandlesRect, Max serves as a loop bound, and None means
			/// no handle is hovered.
			/// </summary>
			TopLeft		= 0,
			Top		    = 1,
			TopRight    = 2,
			Left	    = 3,
			Right  	    = 4,
			BottomLeft	= 5,
			Bottom 		= 6,
			BottomRight	= 7,
			Move		= 8,
			Max			= 9,
			None		= 10
		}


		/// <summary>
		/// Holds various information for a Resize event.
		/// </summary>
		public class ResizeEventArgs : EventArgs
		{
			public readonly Point MousePosition;
			public readonly Rectangle OriginalBounds;
			public readonly Rectangle ResizedBounds;

			/// <summary>
			/// E.g. OriginalBounds (10,10,50,50) and ResizedBounds (5,10,55,50) give LocationDelta
			/// (-5,0) and SizeDelta (5,0).
			/// </summary>
			public Size LocationDelta
			{
				get
				{
					Rectangle rc = ResizedBounds;
					return (new Size(rc.Left - OriginalBounds.Left, ResizedBounds.Top - OriginalBounds.Top));
				}
			}
			
			public Size SizeDelta
			{
				get
				{
					Rectangle rc = ResizedBounds;
					return (new Size(rc.Width - OriginalBounds.Width, ResizedBounds.Height - OriginalBounds.Height));
				}
			}

			public ResizeEventArgs(Point ptMouse, Rectangle rcOriginalBounds, Rectangle rcResizedBounds)
			{
				this.MousePosition	 = ptMouse;
				this.OriginalBounds	 = rcOriginalBounds;
				this.ResizedBounds	 = rcResizedBounds;
			}
		};
		/// <summary>
		/// Type definition for Resizing and Resized events
		/// </summary>
		public delegate void ResizeEventHandler(object sender, ResizeEventArgs e);


		#region Members

		/// <summary>
		/// Inner rectangle in host client coordinates; the frame and handles are drawn
		/// GRAB_HANDLE_SIZE outside it.
		/// </summary>
		private Rectangle m_rcBounds				= new Rectangle(0, 0, 0, 0);
		private Rectangle m_rcDragging				= new Rectangle(0, 0, 0, 0);
		/// <summary>
		/// Bounds in screen coordinates at drag start; empty outside a drag.
		/// </summary>
		private Rectangle m_rcPreResizeBounds		= new Rectangle(0, 0, 0, 0);
		/// <summary>
		/// Screen rectangle of the current reversible frame or resize preview; empty means nothing
		/// has been drawn for this drag yet.
		/// </summary>
		private Rectangle m_rcReversableFrameBounds = new Rectangle(0, 0, 0, 0);
		/// <summary>
		/// Host client position of the mouse press; every drag offset is measured from it.
		/// </summary>
		private Point m_ptMouseDownPos				= new Point(0, 0);

		private GrabHandleType m_eActiveHoveredGrabHandle = GrabHandleType.None;
		
		/// <summary>
		/// Eight handle rectangles followed by the move area, which is the whole inflated rectangle
		/// at index 8.
		/// </summary>
		private Rectangle[] m_arGrabHandlesRect = new Rectangle[9];
		
		public event ResizeEventHandler Resizing;
		public event ResizeEventHandler Resized;

		public event EventHandler Enter;
		public event EventHandler Leave;

		private Control m_objParent; 
		
		private Cursor m_objOldCursor;
		/// <summary>
		/// Cursor replaced by the "No" cursor while a move is outside BoundsParent; null when
		/// nothing is replaced.
		/// </summary>
		private Cursor m_objOldOutOfRangeCursor;

		/// <summary>
		/// Both the handle size and the margin between Bounds and the outer frame;
		/// ResizeableControl uses it to size itself.
		/// </summary>
		public const int GRAB_HANDLE_SIZE			= 7;
		private bool m_bMouseDown					= false;
		public bool m_bFocused						= false;
		#endregion


		#region Constructors
		public ResizeableSelectionRect(Control objParent) : this(objParent, objParent, new Rectangle(0, 0, 0, 0))
		{
		}

		public ResizeableSelectionRect(Control objParent, Rectangle rcBounds) : this(objParent, objParent, rcBounds)
		{
		}

		/// <summary>
		/// Bounds is assigned before the event hooks, and the setter draws at once on objParent
		/// when the rectangle is not empty.
		/// </summary>
		public ResizeableSelectionRect(Control objParent, Control objBoundsParent, Rectangle rcBounds)
		{
			BoundsParent	= objBoundsParent ;
			m_objParent		= objParent;
			Bounds			= rcBounds;
			
			// Hook to mouse and paint events.
			objParent.MouseMove += new MouseEventHandler(this.ParentMouseMove);
			objParent.MouseDown += new MouseEventHandler(this.ParentMouseDown);
			objParent.MouseUp   += new MouseEventHandler(this.ParentMouseUp);
			objParent.Paint 	+= new PaintEventHandler(this.ParentPaint);
		}
		#endregion


		#region Mutators

		/// <summary>
		/// Get/Sets the bounds of the selection rectangle
		/// </summary>
		public Rectangle Bounds
		{
			get{	return m_rcBounds;					}
			set{	
				m_rcBounds = value;

				// Recalculate the grab handle rectangles.
				if(!m_rcBounds.IsEmpty )
				{
					Rectangle rc = Bounds;
					// E.g. Bounds (7,7,100,50) inflates to (0,0,114,64). Handle 1 sits at x = 57 -
					// 3 = 54 (7/2 is 3 in integer math), handle 2 at x = 107, handle 4 at y = 32 -
					// 3 = 29 and handle 7 at (107,57).
					rc.Inflate(GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);

					this.m_arGrabHandlesRect[0] = new Rectangle(rc.Left, 				 rc.Top, 				     GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					this.m_arGrabHandlesRect[1] = new Rectangle(rc.Left  + rc.Width / 2 - GRAB_HANDLE_SIZE / 2, rc.Top, 				     GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					this.m_arGrabHandlesRect[2] = new Rectangle(rc.Right - GRAB_HANDLE_SIZE, 					 rc.Top, 				     GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);

					this.m_arGrabHandlesRect[3] = new Rectangle(rc.Left, 									 rc.Top +  rc.Height / 2 - GRAB_HANDLE_SIZE / 2, GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					this.m_arGrabHandlesRect[4] = new Rectangle(rc.Right - GRAB_HANDLE_SIZE, 				     rc.Top +  rc.Height / 2 - GRAB_HANDLE_SIZE / 2, GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);

					this.m_arGrabHandlesRect[5] = new Rectangle(rc.Left, 				 rc.Bottom - GRAB_HANDLE_SIZE, 				 GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					this.m_arGrabHandlesRect[6] = new Rectangle(rc.Left  + rc.Width / 2 - GRAB_HANDLE_SIZE / 2, rc.Bottom - GRAB_HANDLE_SIZE, 				 GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					this.m_arGrabHandlesRect[7] = new Rectangle(rc.Right - GRAB_HANDLE_SIZE, 					 rc.Bottom - GRAB_HANDLE_SIZE, 				 GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);

					// SelectCursor tests indices in order, so a handle wins over the move area
					// that contains it.
					this.m_arGrabHandlesRect[8] = rc;
					
					using (Graphics g = this.m_objParent.CreateGraphics())
						this.Draw(g, this.Focused);
				}
			}
		}

		public bool Focused
		{
			get{	return this.m_bFocused;		}
		}

		public Control Parent
		{
			get{	return this.m_objParent;	}
		}

		public readonly Control BoundsParent;		

		private bool IsMoveGrabHandleSelected
		{
			get{	return m_eActiveHoveredGrabHandle == GrabHandleType.Move;		}
		}		

		public bool IsSizing
		{
			get{	return this.m_bMouseDown;	}
		}
		
		#endregion
		

		#region Methods

		/// <summary>
		/// The frame is painted whatever the current focus, and afterwards m_bFocused equals
		/// bNewVisibleState.
		/// </summary>
		public void Draw(Graphics objGraphics, bool bNewVisibleState)
		{
			if(Focused)
			{
				DrawFocusedRect(objGraphics);
			}

			DrawFocusedRect(objGraphics);

			if(bNewVisibleState)
			{
				m_bFocused = true;
			}
			else
			{
				m_bFocused = bNewVisibleState;
			}
		}

		private void DrawFocusedRect(Graphics objGraphics)
		{
			Rectangle rc = Bounds;
			rc.Inflate(GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);

			// Paints the band between the inflated rectangle and Bounds in the active style, using
			// the host's back colour.
			ControlPaint.DrawSelectionFrame (objGraphics, true,  rc, Bounds, m_objParent.BackColor);

			// Max - 1 is 8, so indices 0 to 7 are painted; the move area at index 8 gets no
			// handle.
			for (int i=0; i<(int)GrabHandleType.Max - 1; i++)
			{
				ControlPaint.DrawGrabHandle(objGraphics, this.m_arGrabHandlesRect[i], true, true);
			}
		}

		/// <summary>
		/// Focused: hit-tests indices 0 to 8 and changes the cursor only when the hovered handle
		/// differs from last time, so moving within one handle sets nothing. Not focused: shows the
		/// hand cursor.
		/// </summary>
		private void SelectCursor(Point ptCursor)
		{
			if(Focused)
			{
				GrabHandleType nNewGrabHandle = GrabHandleType.None;

				for(int i=0; i < (int)GrabHandleType.Max; i++)
				{
					if(this.m_arGrabHandlesRect[i].Contains(ptCursor.X, ptCursor.Y))
					{
						nNewGrabHandle = (GrabHandleType)i;
						break;
					}
				}

				GrabHandleType ePreviousGrabHandle = this.m_eActiveHoveredGrabHandle;
				// Captured on every focused call; when the pointer leaves all handles this
				// captured cursor is kept as is.
				m_objOldCursor					   = Cursor.Current;
				this.m_eActiveHoveredGrabHandle	   = nNewGrabHandle;
				if(ePreviousGrabHandle != this.m_eActiveHoveredGrabHandle)
				{
					Cursor objCursor = m_objOldCursor;

					if(this.m_eActiveHoveredGrabHandle != GrabHandleType.None)
					{					
						switch(this.m_eActiveHoveredGrabHandle)
						{
							case GrabHandleType.TopLeft:			objCursor = Cursors.SizeNWSE;
								break;
                        
							case GrabHandleType.Top: 				objCursor = Cursors.SizeNS;
								break;
                
							case GrabHandleType.TopRight:			objCursor = Cursors.SizeNESW;
								break;

							case GrabHandleType.Left:				objCursor = Cursors.SizeWE;
								break;

							case GrabHandleType.Right:				objCursor = Cursors.SizeWE;
								break;

							case GrabHandleType.BottomLeft:			objCursor = Cursors.SizeNESW;
								break;
							
							case GrabHandleType.Bottom:				objCursor = Cursors.SizeNS;
								break;

							case GrabHandleType.BottomRight:		objCursor = Cursors.SizeNWSE;
								break;

							case GrabHandleType.Move:				objCursor = Cursors.SizeAll;
								break;

							default:								objCursor = Cursors.Default;
								break;
						}
					}

					Cursor.Current = objCursor;
					// Also assigned to the host so the host keeps showing it.
					this.m_objParent.Cursor = Cursor.Current;
				}
			}
			else
			{
				Cursor.Current = Cursors.Hand;
			}
		}

		/// <summary>
		/// DrawReversibleFrame inverts screen pixels, so drawing the same frame again erases it.
		/// E.g. a press at (20,20) and a pointer at (35,18) give offset (15,-2), and the new frame
		/// is the drag-start screen bounds shifted by that.
		/// </summary>
		private void HandleMove(Point ptMouse)
		{
			Size szOffset = new Size(ptMouse.X - this.m_ptMouseDownPos.X, ptMouse.Y - this.m_ptMouseDownPos.Y);
	
			// Un-draw previous rectangle (if any one was drawn).
			if(! this.m_rcReversableFrameBounds.IsEmpty )
			{
				ControlPaint.DrawReversibleFrame(this.m_rcReversableFrameBounds, Color.Empty, FrameStyle.Thick);
			}
			else
			{
				// Restore old cursor
				Cursor.Current	= m_objOldCursor;
			}
		
			this.m_rcReversableFrameBounds		= this.m_rcPreResizeBounds;
			this.m_rcReversableFrameBounds.Offset(szOffset.Width, szOffset.Height);
            
			// Draw rectangle that the item will take on its new size.
			ControlPaint.DrawReversibleFrame(this.m_rcReversableFrameBounds, Color.Empty, FrameStyle.Thick);
	
			if(m_objOldCursor != null)
			{
				this.m_objOldCursor	= Cursor.Current;					
			}
		}

		private void HandleResize (Size szOffset, Point ptMouse)
		{
            Size szOffset2 = new Size(ptMouse.X - this.m_ptMouseDownPos.X, ptMouse.Y - this.m_ptMouseDownPos.Y);

			// Restarts from the drag-start bounds on every move, so changes never accumulate. E.g.
			// TopLeft with start (200,150,100,50) and offset (10,-5) gives (210,145,90,55); the
			// right edge stays at 300 and the bottom at 200.
			this.m_rcReversableFrameBounds = new Rectangle(this.m_rcPreResizeBounds.Left, this.m_rcPreResizeBounds.Top, this.m_rcPreResizeBounds.Width, this.m_rcPreResizeBounds.Height);
			Rectangle rcOriginal           = this.m_rcReversableFrameBounds;
			// The host repaints here, and ParentPaint skips the frame while the mouse is down.
			m_objParent.Refresh();

			// Move and None have no case and leave the rectangle unchanged; moves are routed to
			// HandleMove instead.
			switch(this.m_eActiveHoveredGrabHandle)
			{ 	
				case GrabHandleType.TopLeft:
				    this.m_rcReversableFrameBounds.Offset(szOffset2.Width, szOffset2.Height);
					this.m_rcReversableFrameBounds.Height -= szOffset2.Height;
					this.m_rcReversableFrameBounds.Width  -= szOffset2.Width;
                   break;    
				case GrabHandleType.Top:    
				    this.m_rcReversableFrameBounds.Offset(0, szOffset2.Height);
					this.m_rcReversableFrameBounds.Height -= szOffset2.Height;
                    break;
                   
				case GrabHandleType.TopRight:    
				    this.m_rcReversableFrameBounds.Offset(0, szOffset2.Height);
					this.m_rcReversableFrameBounds.Height -= szOffset2.Height;
					this.m_rcReversableFrameBounds.Width  += szOffset2.Width;
                    break;

				case GrabHandleType.Left:    
				    this.m_rcReversableFrameBounds.Offset(szOffset2.Width, 0);		
					this.m_rcReversableFrameBounds.Width  -= szOffset2.Width;
                    break;

				case GrabHandleType.Right:     					
                    this.m_rcReversableFrameBounds.Width  += szOffset2.Width;
                    break;

				case GrabHandleType.BottomLeft:    
				    this.m_rcReversableFrameBounds.Offset(szOffset2.Width, 0);		
					this.m_rcReversableFrameBounds.Width  -= szOffset2.Width;
					this.m_rcReversableFrameBounds.Height += szOffset2.Height;
                    break;
                    
				case GrabHandleType.Bottom:     					
                    this.m_rcReversableFrameBounds.Height += szOffset2.Height;
					break;

				case GrabHandleType.BottomRight:    
					this.m_rcReversableFrameBounds.Width  += szOffset2.Width;
					this.m_rcReversableFrameBounds.Height += szOffset2.Height;
                    break;                
			}
		
			if(Resizing != null)
			{
                Console.WriteLine(rcOriginal + " - " + this.m_rcReversableFrameBounds);
                // Both rectangles are shifted alike back into host client coordinates, so the
                // deltas equal the screen-space changes.
                Resizing(this, new ResizeEventArgs(ptMouse, m_objParent.RectangleToClient(rcOriginal), m_objParent.RectangleToClient(this.m_rcReversableFrameBounds)));
			}
		}
		
		#endregion


		#region Event Handlers

		private void ParentPaint(object sender, PaintEventArgs e)
		{
			// m_bFocused is cleared first so Draw paints the frame once and sets the flag back to
			// true.
			if(Focused && !this.m_bMouseDown)
			{
				this.m_bFocused = false; 
				this.Draw(e.Graphics, true);
			}
		}

		/// <summary>
		/// The mouse down event of the Parent control
		/// </summary>
		/// <param name="sender">Not used, only here because the System.Windows.Forms.MouseEventHandler expects it.</param>
		/// <param name="e">Standard event arguments for a mouse event.</param>
		public void ParentMouseDown(object sender, MouseEventArgs e)
		{
			// Cleared on every press so no state from an earlier drag is reused.
			this.m_rcPreResizeBounds		= new Rectangle(0, 0, 0, 0);
			this.m_rcReversableFrameBounds	= new Rectangle(0, 0, 0, 0);
			this.m_ptMouseDownPos			= new Point(0, 0);
			
			Rectangle rc = Bounds;
			rc.Inflate(GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);

			Point ptMouse = new Point(e.X, e.Y);

			// Check whether the mouse down occurred in the bounds of the selection rectangle.
			if(rc.Contains(ptMouse))
			{
				// Only a click on an already focused rect starts a drag; the first click just
				// focuses.
				if(Focused)
				{
					// Make note of the rects "original" bounds so we can undraw them later.
					this.m_rcDragging					= this.m_objParent.RectangleToScreen(Bounds);
					// Screen coordinates, because the reversible frames drawn during the drag are
					// positioned on the screen.
					this.m_rcPreResizeBounds			= this.m_objParent.RectangleToScreen(Bounds);

					this.m_ptMouseDownPos				= ptMouse;

					this.m_bMouseDown					= true;
				}
				else
				{				
					this.m_bFocused = true;

					if(this.Enter != null)
					{
						this.Enter(this, new EventArgs());
					}
					this.m_objParent.Refresh();

					// Saved so the host cursor can be restored when focus is lost.
					this.m_objOldCursor = this.m_objParent.Cursor;
					SelectCursor(ptMouse);
				}
			}
			else
			{
				if(Focused)
				{
					this.m_bFocused = false;

					if(this.Leave != null)
					{
						this.Leave(this, new EventArgs());
					}
					this.m_objParent.Refresh();

					this.m_objParent.Cursor = this.m_objOldCursor;

					// Cleared so the next hover recomputes the cursor instead of matching a stale
					// handle.
					this.m_eActiveHoveredGrabHandle = GrabHandleType.None;
				}
			}
		}

		/// <summary>
		/// The mouse move event of the Parent control
		/// </summary>
		/// <param name="sender">Not used, only here because the System.Windows.Forms.MouseEventHandler expects it.</param>
		/// <param name="e">Standard event arguments for a mouse event.</param>
		private void ParentMouseMove(object sender, MouseEventArgs e)
		{
			if(this.m_bMouseDown)
			{
				Size szOffset   = new Size (0, 0);
				Point ptMouse   = new Point(e.X, e.Y);
				
				// Maps the pointer through screen coordinates into BoundsParent's client area to
				// check whether a move would leave it.
				Point ptScreen2 = BoundsParent.PointToClient(m_objParent.PointToScreen(ptMouse));

				//if mouse over bounds parent then show cursor, otherwise show no cursor symbol
				if (!BoundsParent.ClientRectangle.Contains(ptScreen2) && this.IsMoveGrabHandleSelected)
				{
					if (m_objOldOutOfRangeCursor == null)
					{
						m_objOldOutOfRangeCursor = Cursor.Current;
					}
					Cursor.Current = Cursors.No;
				}
				else if (m_objOldOutOfRangeCursor != null)
				{
					// Restore old cursor
					Cursor.Current	= m_objOldOutOfRangeCursor;
					m_objOldOutOfRangeCursor = null;
				}

				if(this.IsMoveGrabHandleSelected)
				{
				    this.HandleMove(ptMouse);
				}
				else
				{
					this.HandleResize(szOffset, ptMouse);
				}
			}
			else
			{
				// Without a drag, the pointer only updates the hover cursor.
				SelectCursor(new Point(e.X, e.Y));
			}
		}

		/// <summary>
		/// The mouse up event of the Parent control
		/// </summary>
		/// <param name="sender">Not used, only here because the System.Windows.Forms.MouseEventHandler expects it.</param>
		/// <param name="e">Standard event arguments for a mouse event.</param>
		private void ParentMouseUp(object sender, MouseEventArgs e)
		{
			if(this.m_bMouseDown)
			{
				// Read before the reset below; this is the drag-start Bounds back in client
				// coordinates.
				Rectangle rcOriginal               = this.m_objParent.RectangleToClient(this.m_rcPreResizeBounds);
				this.m_bMouseDown                  = false;
			
				if(IsMoveGrabHandleSelected)
				{
					if(!this.m_rcReversableFrameBounds.IsEmpty )
					{
						// Erases the last move frame by drawing it again.
						ControlPaint.DrawReversibleFrame(this.m_rcReversableFrameBounds, Color.Empty, FrameStyle.Thick);
					}

					// Calculate the new location of the rect.
					Rectangle rcPreviousBounds = Bounds;
					rcPreviousBounds.Inflate(GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					
					//restore offset if out of range
					Point ptMouse   = new Point(e.X, e.Y);				
					Point ptScreen  = BoundsParent.PointToClient(m_objParent.PointToScreen(ptMouse));
					// A move is applied only if the release point lies inside BoundsParent;
					// otherwise Bounds stays unchanged and Resized reports zero deltas.
					if (BoundsParent.ClientRectangle.Contains(ptScreen))
					{
						// E.g. a press at (20,20) and a release at (35,18) shift the start bounds
						// by (15,-2); the Bounds setter then recomputes the handles and redraws.
						this.m_rcPreResizeBounds.Offset(e.X - this.m_ptMouseDownPos.X, e.Y - this.m_ptMouseDownPos.Y);
						Bounds = this.m_objParent.RectangleToClient(this.m_rcPreResizeBounds);
					}
				}
				else if (!this.m_rcReversableFrameBounds.IsEmpty)
				{
					// Move the selection rectangle to the new position; a handle released without
					// a drag leaves it where it is.
					Bounds = this.m_objParent.RectangleToClient(this.m_rcReversableFrameBounds);
				}				
				
				if(this.Resized != null)
				{
					// A handle released without any drag leaves Bounds as it was, so both deltas
					// are zero.
					this.Resized(this, new ResizeEventArgs(new Point(e.X, e.Y), rcOriginal, this.Bounds));
				}
                
				// ParentPaint redraws the frame now that m_bMouseDown is false.
				this.m_objParent.Invalidate();
				
				// Reset vars
				this.m_rcDragging				  = new Rectangle(0, 0, 0, 0);
				// Emptied so the next drag begins with no frame on screen.
				this.m_rcPreResizeBounds		  = new Rectangle(0, 0, 0, 0);
				this.m_rcReversableFrameBounds	  = new Rectangle(0, 0, 0, 0);
			}
		}
		#endregion
	}
}
