/*
 * Draws rectangle outlines through GDI on a GDI+ Graphics, either with a plain pen or in XOR mode
 * for rubber-band selection. The other public calls all pass their arguments to the seven-argument
 * DrawWin23Rectangle. That method borrows the Graphics' device context, creates a one-pixel pen of
 * the chosen style, and selects it together with the stock hollow brush so only the outline is
 * drawn. It then restores the earlier objects and raster mode and releases the context. Because
 * XOR is its own inverse, drawing the same XOR rectangle twice restores the pixels underneath.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace Valmebex.GDI
{
	public class RubberbandRectangle 
	{
		private const string GID_DLL = "gdi32.dll";

		private const int NULL_BRUSH	= 5;
		private const int R2_XORPEN		= 7;
		private const int BLACK_PEN		= 0;

		// Member variables
		private PenStyles penStyle;

		/// <summary>
		/// Instances draw with a dotted pen unless PenStyle is changed.
		/// </summary>
		public RubberbandRectangle()
		{
			penStyle = PenStyles.PS_DOT;
		}

		public PenStyles PenStyle
		{
			get{ return penStyle; }
			set{ penStyle = value; }
		}

 
		[DllImport ( GID_DLL, EntryPoint="SetROP2" )]
		private static extern int SetROP2 ( 
			IntPtr hDC, 
			int enDrawMode 
		);

		[DllImport ( GID_DLL, EntryPoint="CreatePen" )]
		private static extern IntPtr CreatePen (
			PenStyles	enPenStyle, 
			int			nWidth, 
			int			crColor
		);

		[DllImport ( GID_DLL, EntryPoint="DeleteObject" )]
		private static extern bool DeleteObject (
			IntPtr hObject
		);

		[DllImport ( GID_DLL, EntryPoint="SelectObject" )]
		private static extern IntPtr SelectObject ( 
			IntPtr	hDC,			
			IntPtr	hObject
		);

		[DllImport ( GID_DLL, EntryPoint="Rectangle" )]
		private static extern void Rectangle ( 
			IntPtr	hDC,
			int		X1, 
			int		Y1, 
			int		X2,
			int		Y2
		);

		[DllImport ( GID_DLL, EntryPoint="GetStockObject" )]
		private static extern IntPtr GetStockObject ( 
			int brStyle
		);

		/// <summary>
		/// Draws in XOR mode with this instance's PenStyle, so a second call with the same corners
		/// erases the outline.
		/// </summary>
		public void DrawXORRectangle ( 
			Graphics objGraphics, 
			int X1, 
			int Y1, 
			int X2, 
			int Y2 
		)
		{
			DrawWin23Rectangle ( 
				objGraphics, penStyle, X1, Y1, X2, Y2, true
			);

		}

		/// <summary>
		/// Rectangle's Right and Bottom are Left + Width and Top + Height, so those are the corners
		/// passed on.
		/// </summary>
		public static void DrawWin23Rectangle ( 
			Graphics		objGraphics, 
			PenStyles		ePenStyle,
			Rectangle		objRectangle		
		)
		{
			DrawWin23Rectangle ( 
				objGraphics, 
				ePenStyle,  
				objRectangle.Left, 
				objRectangle.Top, 
				objRectangle.Right,
				objRectangle.Bottom			
			);

		}

		public static void DrawWin23Rectangle ( 
			Graphics		objGraphics, 
			PenStyles		ePenStyle,
			int				X1, 
			int				Y1, 
			int				X2, 
			int				Y2 
		)
		{
			DrawWin23Rectangle ( 
				objGraphics, ePenStyle, X1, Y1, X2, Y2, false
			);

		}

		public static void DrawWin23Rectangle ( 
			Graphics		objGraphics, 
			PenStyles		ePenStyle,
			int				X1, 
			int				Y1, 
			int				X2, 
			int				Y2,
			bool			XORMode
		)
		{
			int		iOldMode;
			IntPtr	hOld;
			IntPtr	hPen;

			IntPtr	hDC = objGraphics.GetHdc();

			// XOR with black changes no pixel, so the XOR rectangle is drawn with a white pen, which inverts
			hPen = CreatePen ( ePenStyle, 1, XORMode ? RGB(255, 255, 255) : BLACK_PEN);

			// -1 marks that no earlier raster mode needs restoring.
			iOldMode = -1;
			if ( XORMode )
			{
				iOldMode = SetROP2 ( hDC, R2_XORPEN );
			}

			hOld = SelectObject ( hDC, hPen );
			IntPtr hOldBrush= SelectObject( hDC, GetStockObject( NULL_BRUSH ));

			Rectangle ( hDC, X1, Y1, X2, Y2 );
			
			// The earlier brush and pen go back in before DeleteObject, because GDI does not
			// delete a pen that is still selected into a device context.
			SelectObject ( hDC, hOldBrush);
			SelectObject ( hDC, hOld );

			
			DeleteObject ( hPen ); 

			if ( iOldMode >= 0)
			{
				SetROP2 ( hDC, iOldMode );
			}

			objGraphics.ReleaseHdc ( hDC );

		}

        private static int RGB(int R, int G, int B) 
        {
            // Packs the channels as a COLORREF 0x00BBGGRR, so RGB(255, 255, 255) gives 0x00FFFFFF.
            return R | (G << 8) | (B << 16);
        }
    }

}
