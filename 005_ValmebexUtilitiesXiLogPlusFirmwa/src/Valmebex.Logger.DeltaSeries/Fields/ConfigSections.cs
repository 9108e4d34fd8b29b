/*
 * Groups the logger's reported values into a name section and an information section, each holding
 * named DeltaField values. Each Fields property returns a new array of all its section's fields as
 * IDeltaField, so DeltaFields.Fill can match "Name=Value" lines to them by name and parse each
 * value into its field's type.
 */
using System.Collections.Generic;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    /// <summary>
    /// The logger's name settings
    /// </summary>
    public class NameSection
    {
        public readonly DeltaField<string> SiteName = new DeltaField<string>("SiteName");

        public IEnumerable<IDeltaField> Fields
        {
            get { return new IDeltaField[] { SiteName }; }
        }
    }

    /// <summary>
    /// What the logger tells of itself: serial number, versions and hardware
    /// </summary>
    public class InformationSection
    {
        public readonly DeltaField<string> SerialNumber = new DeltaField<string>("SerialNumber");
        public readonly DeltaField<string> ApplicationVersion = new DeltaField<string>("ApplicationVersion");
        public readonly DeltaField<string> BootLoaderVersion = new DeltaField<string>("BootLoaderVersion");
        /// <summary>
        /// Nullable so a logger that sends no HasModem line leaves it null rather than false; Parse
        /// still reads 1 or true as a flag through the underlying bool type.
        /// </summary>
        public readonly DeltaField<bool?> HasModem = new DeltaField<bool?>("HasModem");
        public readonly DeltaField<int> LoggerMaxChannels = new DeltaField<int>("LoggerMaxChannels");

        public IEnumerable<IDeltaField> Fields
        {
            get { return new IDeltaField[] { SerialNumber, ApplicationVersion, BootLoaderVersion, HasModem, LoggerMaxChannels }; }
        }
    }
}
