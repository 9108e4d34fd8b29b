using System;
using System.Drawing;
using System.Drawing.Printing;
using Valmebex.GDI;


namespace DalleRex.CommonLib
{
	/// <summary>
	/// This class calculates the bounds on the printer for this print instance
	/// It takes into account any soft and hard margins
	/// </summary>
	public class PrinterBounds
	{
		//////////////////////////////////////////////////////////////////////////////
		#region Class attributes (Data members)
		public readonly Rectangle Bounds;
		public readonly int HardMarginLeft;
		public readonly int HardMarginTop;
		#endregion Class attributes (Data members)
		//////////////////////////////////////////////////////////////////////////////


		//////////////////////////////////////////////////////////////////////////////
		#region Constructors
		public PrinterBounds(PrintPageEventArgs e)
		{
			// Get Device Context for printer
			IntPtr dc = e.Graphics.GetHdc();
			
			HardMarginLeft = GDI32API.GetDeviceCaps(dc, PrinterCapabilities.PhysicalOffsetX);
			HardMarginTop = GDI32API.GetDeviceCaps(dc, PrinterCapabilities.PhysicalOffsetY);

			// Release the device context
			e.Graphics.ReleaseHdc(dc);

			// Convert the hard offsets to 100th inch
			HardMarginLeft = (int) ((HardMarginLeft * 100d) / e.Graphics.DpiX);
			HardMarginTop = (int) ((HardMarginTop * 100d) / e.Graphics.DpiY);

			// Now use our class instance to correct the physical bounds
			Bounds = e.MarginBounds;
			Bounds.Offset(-HardMarginLeft, -HardMarginTop);
		}
		#endregion Constructors
		//////////////////////////////////////////////////////////////////////////////
	}
}
