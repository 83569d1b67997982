/*
 * Turns a binding's converter parameter string into an Offers enum value for WPF bindings and
 * ignores the bound value; converting back returns the parameter itself.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Offers = Brarito.Rental.Model.KioskClientService.Transactions.KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers;

namespace Brarito.KioskEngine.PreferenceManager.TransactionService
{
    public class RadioOffersToEnumConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // The bound value is unused, and a null parameter throws here.
            return ToOffer(parameter.ToString());
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            return parameter;
        }

        public static Offers ToOffer(string offer)
        {
            var defaultOffer = default(Offers);

            // The parse is case-sensitive; text that fails to parse yields the zero Offers value.
            return Enum.TryParse(offer, out Offers colOffer) ?
                colOffer :
                defaultOffer;
        }
    }
}
