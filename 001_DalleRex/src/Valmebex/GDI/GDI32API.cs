/*
 * Exposes the gdi32 and user32 calls used by the library, with typed wrappers around the raw
 * imports. BitBlt and GetDeviceCaps take project enums and cast them to int, and ClientToScreen
 * copies a System.Drawing.Point through the native POINT struct and back. CaptureControlImage
 * combines these steps to copy a control's client area into a new bitmap.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Valmebex.GDI
{
	/// <summary>
	/// Wrappers for the GDI and user32 functions used by the library.
	/// </summary>
	public class GDI32API
	{
		#region Constants
		private const string GDI_DLL = "gdi32.dll";
		private const string USER_DLL = "user32.dll";
		#endregion

		#region Native methods
		[DllImport(GDI_DLL, EntryPoint = "GetDeviceCaps")]
		private static extern int GetDeviceCaps(IntPtr hDC, int iCapabilityIndex);

		[DllImport(GDI_DLL, EntryPoint = "BitBlt")]
		private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);

		/// <summary>
		/// A handle returned by CreateDC must later be passed to DeleteDC.
		/// </summary>
		[DllImport(GDI_DLL, EntryPoint = "CreateDC")]
		public static extern IntPtr CreateDC(string driverName, string deviceName, string output, IntPtr lpInitData);

		[DllImport(GDI_DLL, EntryPoint = "DeleteDC")]
		public static extern bool DeleteDC(IntPtr hDC);

		[DllImport(USER_DLL, EntryPoint = "ClientToScreen")]
		private static extern bool ClientToScreen(IntPtr hWnd, ref POINT Point);
		#endregion

		#region Functions

		public static bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, RasterOperationCodes eRop)
		{
			return BitBlt(hdcDest, nXDest, nYDest, nWidth, nHeight, hdcSrc, nXSrc, nYSrc, (int)eRop);
		}

		/// <summary>
		/// Point is changed in place to screen coordinates; the native result tells whether the
		/// conversion worked.
		/// </summary>
		public static bool ClientToScreen(IntPtr hWnd, ref System.Drawing.Point Point)
		{
			POINT pt = new POINT();
			pt.x = Point.X;
			pt.y = Point.Y;

			bool bResult = ClientToScreen(hWnd, ref pt);

			Point.X = pt.x;
			Point.Y = pt.y;

			return bResult;
		}

		public static int GetDeviceCaps(IntPtr hDC, PrinterCapabilities eCapability)
		{
			return GetDeviceCaps(hDC, (int)eCapability);
		}

		/// <summary>
		/// Copies the client area of a control into a new image.
		/// </summary>
		/// <param name="objControl">Control to capture.</param>
		/// <returns></returns>
		public static Image CaptureControlImage(Control objControl)
		{
			Graphics gControl = objControl.CreateGraphics();
			Rectangle rcClient = objControl.ClientRectangle;
			// The bitmap takes its resolution from the control's Graphics and its size from the
			// client area.
			Image imgCapture = new Bitmap(rcClient.Width, objControl.ClientRectangle.Height, gControl);
			Graphics gCapture = Graphics.FromImage(imgCapture);

			IntPtr hdcControl = gControl.GetHdc();
			IntPtr hdcCapture = gCapture.GetHdc();

			BitBlt(hdcCapture, 0, 0, objControl.ClientRectangle.Width, objControl.ClientRectangle.Height, hdcControl, 0, 0, RasterOperationCodes.SRCCOPY);

			// The handles are released before their Graphics objects are disposed, since a
			// Graphics cannot be used or freed while its HDC is still held.
			gControl.ReleaseHdc(hdcControl);
			gCapture.ReleaseHdc(hdcCapture);
			gControl.Dispose();
			gCapture.Dispose();

			// The caller owns the returned image and must dispose it.
			return imgCapture;
		}

		#endregion
	}
}
