namespace Brarito.KioskServices.Proxy
{
    using Brarito.KioskEngine.ComponentModel;

    /// <summary>
    ///     Defines static <see cref="LineItemStatus" /> extension methods.
    /// </summary>
    public static class LineItemStatusExtensions
    {
        /// <summary>
        ///     Converts the <see cref="LineItemStatus" /> to a vending station status string.
        /// </summary>
        /// <param name="status">The <see cref="LineItemStatus" /> to convert.</param>
        /// <returns>A string representation of the given <see cref="LineItemStatus" />.</returns>
        public static string ToVendStatus(this LineItemStatus status)
        {
            string vendStatusAsString;

            switch (status)
            {
                // Empty and Stuck share one string, so the vending station cannot tell them apart.
                case LineItemStatus.Empty:
                case LineItemStatus.Stuck:
                    vendStatusAsString = "EmptyOrStuck";
                    break;
                case LineItemStatus.DisabledByCustomer:
                    vendStatusAsString = "CustomerDisabled";
                    break;
                case LineItemStatus.Timeout:
                    vendStatusAsString = "DiskNotTaken";
                    break;
                case LineItemStatus.Failure:
                    vendStatusAsString = "HardwareError";
                    break;
                case LineItemStatus.ClevelandDropFail:
                    vendStatusAsString = "KioskFull";
                    break;
                // Removed is the only status reported as Vended.
                case LineItemStatus.Removed:
                    vendStatusAsString = "Vended";
                    break;
                // In-progress statuses report the same string as the default.
                case LineItemStatus.PreVend:
                case LineItemStatus.Vending:
                    vendStatusAsString = "NotVended";
                    break;
                // Any status not listed here, including enum members added later, is reported as
                // NotVended instead of throwing, so an unmapped status silently reads as not
                // vended.
                default:
                    vendStatusAsString = "NotVended";
                    break;
            }

            return vendStatusAsString;
        }
    }
}
