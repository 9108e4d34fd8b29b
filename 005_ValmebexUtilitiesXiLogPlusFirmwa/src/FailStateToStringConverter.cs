/*
 * Turns a FailState into display text for binding. Every failure code yields the general
 * upgrade-failed text followed by its own resource string, and Success yields only its resource
 * string. None, undefined values and non-FailState input yield an empty string, and conversion
 * works in one direction only.
 */
using System;
using System.Globalization;
using System.Text;
using Valmebex.UILibrary.Wpf;
using Valmebex.Utilities.XiLogPlus.FirmwareUpdater.Properties;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater {
    /// <summary>
    /// Converts a fail state to a string.
    /// </summary>
    public class FailStateToStringConverter : ConverterBase {

        public override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is FailState) {
                FailState state = (FailState)value;
                switch (state) {
                    case FailState.FileDoesNotExist:
                    case FailState.LoggerNotConnected:
                    case FailState.WriteFailed:
                    case FailState.InvalidAppFile:
                    case FailState.LoggerRestartFailed:
                    case FailState.Unknown:
                        // The resource key is built from the enum name, so WriteFailed looks up
                        // FailState_WriteFailed, and the two texts are joined by one space.
                        return String.Format("{0} {1}", Resources.Page5_UpgradeFailed, Resources.ResourceManager.GetString(String.Format("FailState_{0}", value.ToString())));
                    case FailState.Success:
                        return Resources.ResourceManager.GetString(String.Format("FailState_{0}", value.ToString()));
                    case FailState.None:
                    default:
                        return String.Empty;

                }
            }
            return String.Empty;
        }

        public override object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Always throws, so bindings must be one-way.
            throw new NotSupportedException();
        }
    }
}
