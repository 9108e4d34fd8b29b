/*
 * Win32 interop declarations for the GDI code: a packed point structure, GDI pen styles,
 * GetDeviceCaps indices for a printer's physical offsets and BitBlt raster operation codes.
 */
using System;
using System.Runtime.InteropServices;

namespace Valmebex.GDI
{
    #region Structures

    [System.Runtime.InteropServices.StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]

    public struct POINT
    {

        public int x;

        public int y;

    }

    #endregion

    #region Enumerations

    public enum PenStyles
    {
        PS_SOLID = 0,
        PS_DASH = 1,
        PS_DOT = 2,
        PS_DASHDOT = 3,
        PS_DASHDOTDOT = 4
    }

    public enum PrinterCapabilities 
    {
        /// <summary>
        /// For a printer, GetDeviceCaps with these indices returns the distance from the physical
        /// page edge to the printable area, in device units.
        /// </summary>
        PhysicalOffsetX = 112,
        PhysicalOffsetY = 113
    }

    [Flags]
    public enum RasterOperationCodes
    {
        SRCCOPY = 0x00CC0020,
        SRCERASE = 0x00440328,
        SRCINVERT = 0x00660046,
        DSTINVERT = 0x00550009,
        SRCAND = 0x008800C6,
        SRCPAINT = 0x00EE0086
    }

    #endregion

}
