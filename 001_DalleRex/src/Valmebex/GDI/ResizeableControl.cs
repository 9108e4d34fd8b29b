/*
 * A WinForms control that adds itself to a parent and lets the user move and resize it through a
 * ResizeableSelectionRect that draws on this control and treats the parent as the area it may be
 * moved within. The rect's Enter and Leave events grow or shrink the control by GRAB_HANDLE_SIZE
 * on every side, so the frame and handles fit around the content. Its Resizing events reposition
 * the control live from m_rcPreResizeBounds plus the reported deltas. Resized then commits those
 * deltas into m_rcPreResizeBounds. A static field records which instance is focused, and entering
 * one instance makes the previous one leave.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Valmebex.GDI
{
	/// <summary>
	/// Summary description for ResizeableControl.
	/// </summary>
	public class ResizeableControl : Control
	{
		/// <summary>
		/// Carries the Graphics and the rectangle, in this control's client coordinates, where a
		/// Draw subscriber should paint its content; the constructor copies the rectangle field by
		/// field.
		/// </summary>
		public class DrawEventArgs : EventArgs
		{
			public readonly Graphics Graphics;
			public readonly Rectangle Bounds = new System.Drawing.Rectangle(0, 0, 0, 0);

			public DrawEventArgs(Graphics objGraphics, Rectangle rcBounds)
			{
				Graphics = objGraphics;
				Bounds = new System.Drawing.Rectangle(rcBounds.Left, rcBounds.Top, rcBounds.Width, rcBounds.Height);
			}
		};

		public delegate void DrawEventHandler(object sender, DrawEventArgs e);
		/// <summary>
		/// Raised from OnPaint with the selection rect's bounds when no drag is active, and from
		/// OnResizing with a Graphics created for that call.
		/// </summary>
		public event DrawEventHandler Draw;

		#region Members

		/// <summary>
		/// Set to null by Dispose and the finalizer, which is why OnLeave checks it for null.
		/// </summary>
		protected ResizeableSelectionRect m_objResizeableSelectionRectangle = null;
		/// <summary>
		/// Kept so Dispose can remove the same delegate instance from the parent's MouseDown.
		/// </summary>
		private System.Windows.Forms.MouseEventHandler m_objParentMouseEventHandler = null;
		/// <summary>
		/// Shared by all instances: OnEnter calls OnLeave on the current holder before taking its
		/// place, and OnLeave clears it only if it points at this instance.
		/// </summary>
		private static ResizeableControl m_objFocusedResizeableControl = null;

		#endregion
		

		#region Accesors

		/// <summary>
		/// Get a reference to the focused ResizeableControl.
		/// </summary>
		public static ResizeableControl FocusedResizeableControl
		{
			get{ return m_objFocusedResizeableControl;	}
		}
		#endregion


		#region Constructors

		public ResizeableControl(Control objParent) : this(objParent, new Rectangle(0, 0, 0, 0))
		{
		}

		/// <summary>
		/// This control's bounds in parent coordinates. OnEnter and OnLeave inflate or deflate it
		/// by GRAB_HANDLE_SIZE to match ShowFocusBorder, OnResizing adds live deltas to a copy of
		/// it, and OnResized adds them for good.
		/// </summary>
		private Rectangle m_rcPreResizeBounds		= new Rectangle(0, 0, 0, 0);

		/// <summary>
		/// The selection rect gets this control as the surface it draws on and whose mouse events
		/// it handles, and objParent as the moving range; its bounds start at the origin with
		/// rcBounds' size.
		/// </summary>
		public ResizeableControl(Control objParent, Rectangle rcBounds)
		{
			// Create a new selection rectangle.
			this.m_objResizeableSelectionRectangle = new ResizeableSelectionRect(this, objParent, new Rectangle(0, 0, rcBounds.Width, rcBounds.Height));

			// Hook to the events of the selection rect.
			this.m_objResizeableSelectionRectangle.Resized += new ResizeableSelectionRect.ResizeEventHandler(this.OnResized);
			this.m_objResizeableSelectionRectangle.Resizing += new ResizeableSelectionRect.ResizeEventHandler(this.OnResizing);
			this.m_objResizeableSelectionRectangle.Enter  += new EventHandler(this.OnEnter);
			this.m_objResizeableSelectionRectangle.Leave  += new EventHandler(this.OnLeave);
            
			this.BackColor = objParent.BackColor;
			this.Name = "ResizeableControl";

			this.Paint += new PaintEventHandler(this.OnPaint);
			
			Bounds = rcBounds;

			objParent.Controls.Add(this);

			// Hook into the parents MouseDown event.
			this.m_objParentMouseEventHandler = new MouseEventHandler(m_objResizeableSelectionRectangle.ParentMouseDown);
			// Sends clicks on the parent through the selection rect's hit test too, in addition to
			// clicks on this control.
			objParent.MouseDown += m_objParentMouseEventHandler;
			// Taken after Bounds is applied, so the resize base matches the control's real
			// position.
			m_rcPreResizeBounds = Bounds;
		}

		/// <summary>
		/// IDisposable interface implementation.
		/// </summary>
		/// <param name="disposing">True if managed resources are to be disposed.</param>
		protected override void Dispose(bool disposing)
		{
			if(Parent != null)
			{
				Parent.MouseDown -= this.m_objParentMouseEventHandler;
			}
			
			m_objResizeableSelectionRectangle = null;
			// Clears the shared focus only when it refers to this instance, so disposing another
			// control never drops the current focus.
			if(m_objFocusedResizeableControl == this)
			{
				m_objFocusedResizeableControl = null;
			}
			
			base.Dispose(disposing);
		}


		/// <summary>
		/// Ensure that we hook out of the parents event.
		/// </summary>
		~ResizeableControl()
		{
			m_objResizeableSelectionRectangle = null;
			if(m_objFocusedResizeableControl == this)
			{
				m_objFocusedResizeableControl = null;
			}
		}
		#endregion

		
		#region Event Handlers

		private void OnPaint(object sender, PaintEventArgs e)
		{			
			// While a drag is active the selection rect shows its own reversible preview, so the
			// normal frame and content paint is skipped.
			if(this.m_objResizeableSelectionRectangle.IsSizing == false)
			{
				this.m_objResizeableSelectionRectangle.Draw(e.Graphics, m_objResizeableSelectionRectangle.Focused);
			
				if(this.Draw != null)
				{
					Draw(this, new DrawEventArgs(e.Graphics, new Rectangle(this.m_objResizeableSelectionRectangle.Bounds.Left, this.m_objResizeableSelectionRectangle.Bounds.Top, this.m_objResizeableSelectionRectangle.Bounds.Width, this.m_objResizeableSelectionRectangle.Bounds.Height)));
				}
			}
		}

		/// <summary>
		/// Called when the control gains it's focus.
		/// </summary>
		/// <param name="sender">Not used, but here because we must match the ResizeableSelectionRectangle.EnterEventHandler type.</param>
		/// <param name="e">Not used.</param>
		private void OnEnter(object sender, EventArgs e)
		{
			// The previously focused control shrinks back, clears the shared field and repaints
			// before this one takes focus.
			if(m_objFocusedResizeableControl != null && m_objFocusedResizeableControl != this)
			{
				ResizeableControl objRC = m_objFocusedResizeableControl;
				objRC.OnLeave(this, new EventArgs());
				objRC.Invalidate();
			}
			
			int iPreviousLeft = Left;
			ShowFocusBorder(true);

			// ShowFocusBorder(true) lowers Left and Top by 7, so iPreviousLeft - Left is 7; e.g.
			// Left 100 becomes 93 and the rect shifts by (7,7), keeping it in the same place
			// relative to the parent. The x difference is used for both axes because Left and Top
			// change by the same amount.
			Rectangle rcRect = m_objResizeableSelectionRectangle.Bounds;
			rcRect.Offset(iPreviousLeft - this.Left, iPreviousLeft - this.Left);
			m_objResizeableSelectionRectangle.Bounds = rcRect;
			
			// Keeps the resize base in step with the grown bounds.
			m_rcPreResizeBounds.Inflate(ResizeableSelectionRect.GRAB_HANDLE_SIZE, ResizeableSelectionRect.GRAB_HANDLE_SIZE);

			m_objFocusedResizeableControl = this;
		}

		/// <summary>
		/// Called when the control loses it's focus.
		/// </summary>
		/// <param name="sender">Not used, but here because we must match the ResizeableSelectionRectangle.LeaveEventHandler type.</param>
		/// <param name="e">Not used.</param>
		private void OnLeave(object sender, EventArgs e)
		{	
			if(m_objFocusedResizeableControl == this)
			{
				m_objFocusedResizeableControl = null;
			}

			int iPreviousLeft = Left;
			ShowFocusBorder(false);

			if(m_objResizeableSelectionRectangle != null)
			{
				// Written directly because this path may run from another control's OnEnter, not
				// from the rect's own mouse handling.
				m_objResizeableSelectionRectangle.m_bFocused = false;
				Rectangle rcRect = m_objResizeableSelectionRectangle.Bounds;
				// Reverse of OnEnter: Left grows by 7, so the rect shifts by (-7,-7).
				rcRect.Offset(iPreviousLeft - this.Left, iPreviousLeft - this.Left);
				m_objResizeableSelectionRectangle.Bounds = rcRect;
			}

			m_rcPreResizeBounds.Inflate(-ResizeableSelectionRect.GRAB_HANDLE_SIZE, -ResizeableSelectionRect.GRAB_HANDLE_SIZE);
			this.Cursor = this.Parent.Cursor;
		}

		private void OnResizing(object sender, ResizeableSelectionRect.ResizeEventArgs e)
		{
            // Builds from the drag-start base each time, not from the last step. E.g. base
            // (93,93,114,64) with LocationDelta (-10,0) and SizeDelta (10,0) gives (83,93,124,64).
            // Deflating leaves a 110x50 rect, which is placed at (7,7) inside the control.
            Rectangle rc = m_rcPreResizeBounds;
			rc.Offset(e.LocationDelta.Width, e.LocationDelta.Height);
			rc.Width  += e.SizeDelta.Width;
			rc.Height += e.SizeDelta.Height;
			
			this.SetBounds(rc.Left, rc.Top, rc.Width, rc.Height);
            rc.Inflate(-ResizeableSelectionRect.GRAB_HANDLE_SIZE, -ResizeableSelectionRect.GRAB_HANDLE_SIZE);
            rc.X = ResizeableSelectionRect.GRAB_HANDLE_SIZE;
            rc.Y = ResizeableSelectionRect.GRAB_HANDLE_SIZE;
			this.m_objResizeableSelectionRectangle.Bounds = rc;

			if(this.Draw != null)
			{
				Rectangle rcTemp = new Rectangle(ResizeableSelectionRect.GRAB_HANDLE_SIZE, ResizeableSelectionRect.GRAB_HANDLE_SIZE, rc.Width, rc.Height);				
				Console.WriteLine(m_rcPreResizeBounds + " - " + rc + " - " + rcTemp);
				// Outside a paint event, a Graphics is created and disposed for each Resizing
				// notification.
				using (Graphics g = this.CreateGraphics())
					Draw(this, new DrawEventArgs(g, rcTemp));
			}
		}

        /// <summary>
        /// Commits the final deltas so the next drag starts from the new bounds, then puts the rect
        /// back at (7,7) with its current size.
        /// </summary>
        private void OnResized(object sender, ResizeableSelectionRect.ResizeEventArgs e)
		{	
			this.m_rcPreResizeBounds.X		+= e.LocationDelta.Width;
			this.m_rcPreResizeBounds.Y		+= e.LocationDelta.Height;
			
			this.m_rcPreResizeBounds.Width  += e.SizeDelta.Width;
			this.m_rcPreResizeBounds.Height += e.SizeDelta.Height;
            
			SetBounds(this.m_rcPreResizeBounds.Left, this.m_rcPreResizeBounds.Top, this.m_rcPreResizeBounds.Width, this.m_rcPreResizeBounds.Height);
			
			this.m_objResizeableSelectionRectangle.Bounds = new Rectangle(ResizeableSelectionRect.GRAB_HANDLE_SIZE, ResizeableSelectionRect.GRAB_HANDLE_SIZE, this.m_objResizeableSelectionRectangle.Bounds.Width, this.m_objResizeableSelectionRectangle.Bounds.Height);
		}
		#endregion


		#region Methods

		/// <summary>
		/// True grows the control by 7 on each side (Left and Top -7, Width and Height +14); false
		/// reverses exactly that.
		/// </summary>
		private void ShowFocusBorder(bool bVisible)
		{
			int iOffset = ResizeableSelectionRect.GRAB_HANDLE_SIZE;
			if(bVisible)
			{
				iOffset *= -1;
			}
			
			Left	+= iOffset;
			Top		+= iOffset;
			Width	-= iOffset * 2;
			Height	-= iOffset * 2;
		}
		#endregion
	}
}
