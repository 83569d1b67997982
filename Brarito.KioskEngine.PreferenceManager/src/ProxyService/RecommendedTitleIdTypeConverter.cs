/*
 * Maps an enum field to one bool per member for two-way bindings. The converter parameter names
 * the member, Convert reports whether the bound value equals it, and ConvertBack turns true into
 * that member.
 */
namespace Brarito.KioskEngine.PreferenceManager.ProxyService
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Brarito.Rental.Model.Personalization;

    public class RecommendedTitleIdTypeConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var paramVal = (RecommendedTitlesIdType)Enum.Parse(typeof(RecommendedTitlesIdType), (string)parameter);
            var typeVal = (RecommendedTitlesIdType)value;
            return paramVal == typeVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A false, such as a cleared option, leaves the source unchanged.
            if (false.Equals(value))
            {
                return Binding.DoNothing;
            }

            return Enum.Parse(targetType, (string)parameter);
        }
    }
}
