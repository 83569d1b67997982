/*
 * Fills a subscription product's price, main panel margin, display text and box-art flags
 * according to its SubscriptionId, choosing between two fixed offer setups. Text comes from the UI
 * project's resource strings and the margin is a WPF Thickness. A null product returns at once,
 * and an id matching neither offer constant leaves every field unchanged, so SubscriptionId must
 * be set before the call.
 */
using Brarito.Rental.UI.Properties;
using System.Windows;

namespace Brarito.Rental.Services.KioskProduct
{
    public static class BraritoPlusSubscriptionConstructorHelper
    {
        public static void PopulateHardCodedFields(BraritoPlusSubscriptionProduct braritoPlusSubscriptionProduct)
        {
            if (braritoPlusSubscriptionProduct == null)
                return;
            // The case labels are string constants, so matching is exact and case-sensitive; an id
            // differing only in letter case falls through with nothing set.
            switch (braritoPlusSubscriptionProduct.SubscriptionId)
            {
                case BraritoPlusSubscriptionProductConstants.ProductNames.BraritoPlusOffer1:
                    {
                        braritoPlusSubscriptionProduct.Price = 9.99m;
                        // Thickness arguments are left, top, right, bottom, so this offer drops
                        // the main panel 64 units from the top, against 28 for the second offer.
                        braritoPlusSubscriptionProduct.MainStackPanelMargin = new Thickness(0, 64, 0, 0);
                        braritoPlusSubscriptionProduct.TitleText = Resources.rbplus_offer_1_title;
                        braritoPlusSubscriptionProduct.LegalText = Resources.rbplus_offer_1_legal_text;
                        braritoPlusSubscriptionProduct.SubtitleText = Resources.rbplus_offer_1_subtitle;
                        braritoPlusSubscriptionProduct.MyBagProductDescription= Resources.rbplus_offer_1_my_bag_description;
                        braritoPlusSubscriptionProduct.Benefit1Header = Resources.rbplus_offer_1_benefit_1_header_text;
                        braritoPlusSubscriptionProduct.Benefit1Detail = Resources.rbplus_offer_1_benefit_1_detail_text;
                        braritoPlusSubscriptionProduct.Benefit2Header = Resources.rbplus_offer_1_benefit_2_header_text;
                        braritoPlusSubscriptionProduct.Benefit2Detail = Resources.rbplus_offer_1_benefit_2_detail_text;
                        // This offer shows the top box art and hides the bottom one; the second
                        // offer does the reverse.
                        braritoPlusSubscriptionProduct.ShowBottomBoxArtDisplay = false;
                        braritoPlusSubscriptionProduct.ShowTopBoxArtDisplay = true;
                        braritoPlusSubscriptionProduct.AcceptanceTerms = Resources.rbplus_offer_1_acceptance_terms;
                        break;
                    }
                case BraritoPlusSubscriptionProductConstants.ProductNames.BraritoPlusOffer2:
                    {
                        // Prices are decimal literals, so 19.99 is held exactly with no binary
                        // rounding.
                        braritoPlusSubscriptionProduct.Price = 19.99m;
                        braritoPlusSubscriptionProduct.MainStackPanelMargin = new Thickness(0, 28, 0, 0);
                        braritoPlusSubscriptionProduct.TitleText = Resources.rbplus_offer_2_title;
                        braritoPlusSubscriptionProduct.LegalText = Resources.rbplus_offer_2_legal_text;
                        braritoPlusSubscriptionProduct.SubtitleText = Resources.rbplus_offer_2_subtitle;
                        braritoPlusSubscriptionProduct.MyBagProductDescription= Resources.rbplus_offer_2_my_bag_description;
                        braritoPlusSubscriptionProduct.Benefit1Header = Resources.rbplus_offer_2_benefit_1_header_text;
                        braritoPlusSubscriptionProduct.Benefit1Detail = Resources.rbplus_offer_2_benefit_1_detail_text;
                        braritoPlusSubscriptionProduct.Benefit2Header = Resources.rbplus_offer_2_benefit_2_header_text;
                        braritoPlusSubscriptionProduct.Benefit2Detail = Resources.rbplus_offer_2_benefit_2_detail_text;
                        // Only the second offer sets a third benefit; the first offer's branch
                        // leaves Benefit3Header and Benefit3Detail at whatever values they already
                        // had.
                        braritoPlusSubscriptionProduct.Benefit3Header = Resources.rbplus_offer_2_benefit_3_header_text;
                        braritoPlusSubscriptionProduct.Benefit3Detail = Resources.rbplus_offer_2_benefit_3_detail_text;
                        braritoPlusSubscriptionProduct.ShowBottomBoxArtDisplay = true;
                        braritoPlusSubscriptionProduct.ShowTopBoxArtDisplay = false;
                        braritoPlusSubscriptionProduct.AcceptanceTerms= Resources.rbplus_offer_2_acceptance_terms;
                        break;
                    }
            }
        }
    }
}
