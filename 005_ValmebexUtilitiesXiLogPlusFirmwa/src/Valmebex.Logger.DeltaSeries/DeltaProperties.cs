using System;

namespace Valmebex.Logger.DeltaSeries
{
    /// <summary>
    /// What picks the loggers out on USB. The defaults are placeholders, not the maker's values; the USB stand-in
    /// in stubs/winusb shows its loggers with the same ones.
    /// </summary>
    public class DeltaProperties
    {
        public DeltaProperties()
        {
            InterfaceGuid = new Guid("8a3b5f10-0000-4000-8000-00000000d17a");
            VendorID = "FFFF";
            ProductID = "0001";
        }

        /// <summary>
        /// The device interface the loggers' driver registers
        /// </summary>
        public Guid InterfaceGuid { get; set; }

        /// <summary>
        /// VID in hex, without VID_
        /// </summary>
        public string VendorID { get; set; }

        /// <summary>
        /// PID in hex, without PID_
        /// </summary>
        public string ProductID { get; set; }
    }
}
