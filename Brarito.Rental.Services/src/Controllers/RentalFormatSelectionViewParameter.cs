/*
 * Carries the inputs that ConfigureRentalFormatSelectionPopupView reads: the rollup whose formats
 * become buttons, purchase or rental mode, a cancel callback, MNP routing, a discount function, a
 * benefit id and buy-button permission.
 */
using System;
using Brarito.Rental.Services.KioskProduct;

namespace Brarito.Rental.Services.Controllers
{
    public class RentalFormatSelectionViewParameter
    {
        /// <summary>
        /// By default, MNP routing is on, there is no discount or benefit, and the buy button is
        /// hidden; every property stays settable after construction.
        /// </summary>
        public RentalFormatSelectionViewParameter(TitleRollupProduct rollupProduct, bool isPurchase,
            Action cancelAction = null, bool showMnp = true, Func<decimal, decimal> discountedPriceCalc = null,
            int? braritoPlusBenefitId = null, bool showPurchaseButton = false)
        {
            RollupProduct = rollupProduct;
            IsPurchase = isPurchase;
            CancelAction = cancelAction;
            ShowMnp = showMnp;
            DiscountedPriceCalc = discountedPriceCalc;
            BraritoPlusBenefitId = braritoPlusBenefitId;
            ShowPurchaseButton = showPurchaseButton;
        }

        public bool IsPurchase { get; set; }

        public TitleRollupProduct RollupProduct { get; set; }

        public Action CancelAction { get; set; }

        public bool ShowMnp { get; set; }

        public Func<decimal, decimal> DiscountedPriceCalc { get; set; }

        public int? BraritoPlusBenefitId { get; set; }

        public bool ShowPurchaseButton { get; set; }
    }
}
