/*
 * Each IValueConverter call is passed unchanged to the matching abstract hook, so a converter
 * subclass overrides OnConvert and OnConvertBack instead of the interface methods.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Base of the value converters: WPF's calls are handed to OnConvert and OnConvertBack
    /// </summary>
    public abstract class ConverterBase : IValueConverter
    {
        public abstract object OnConvert(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Must be overridden even by a converter used only one way.
        /// </summary>
        public abstract object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return OnConvert(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return OnConvertBack(value, targetType, parameter, culture);
        }
    }
}
