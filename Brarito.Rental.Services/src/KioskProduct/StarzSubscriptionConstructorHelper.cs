/*
 * Fills a StarzSubscriptionProduct with a fixed price and fixed display strings, choosing one of
 * four offer layouts from its SubscriptionId. Every string comes from the Resources class in the
 * UI project's Properties namespace, so changing what an offer shows means changing the resource,
 * not this code. The one static method edits the object it is given in place and returns nothing.
 * The caller must set SubscriptionId before the call, since it alone picks the branch. A null
 * product, or an ID matching none of the four cases, leaves everything unchanged.
 */
using Brarito.Rental.UI.Properties;

namespace Brarito.Rental.Services.KioskProduct
{
    /// <summary>
    /// Stateless static holder, so calls from any number of places share nothing beyond the
    /// Resources strings they read.
    /// </summary>
    public static class StarzSubscriptionConstructorHelper
    {
        /// <summary>
        /// Overwrites only the members its matched case names; any member a case skips keeps its
        /// earlier value. For example, STARZ_OFFER_1 never touches TitleClause3Text,
        /// SubtitleClause2Text, Subtitle2Text or the Browse and Left/Right members, so a reused
        /// object keeps old text there.
        /// </summary>
        public static void PopulateHardCodedFields(StarzSubscriptionProduct starzSubscriptionProduct)
        {
            // A null product returns quietly instead of throwing, so callers get no signal that
            // nothing was filled.
            if (starzSubscriptionProduct == null)
                return;

            // A string switch compares ordinally and is case-sensitive, so "starz_offer_1" matches
            // nothing. A null SubscriptionId also matches no case, and with no default branch the
            // product is left as it was.
            switch (starzSubscriptionProduct.SubscriptionId)
            {
                // Free offer using the single title plus clause layout and three bullets. The
                // standard confirmation title is split around a trademark symbol, while the
                // new-customer message, not its title, carries the split.
                case "STARZ_OFFER_1":
                    // Zero price marks this as a no-charge offer; 0M keeps the literal a decimal
                    // to match the Price member.
                    starzSubscriptionProduct.Price = 0M;
                    starzSubscriptionProduct.MyBagOfferHeader = Resources.starz_offer_1_my_bag_header;
                    starzSubscriptionProduct.MyBagOfferDescription = Resources.starz_offer_1_my_bag_description;
                    starzSubscriptionProduct.MyBagOfferSubText = Resources.starz_offer_1_my_bag_sub_text;
                    starzSubscriptionProduct.MyBagProductTitle = Resources.starz_offer_1_my_bag_title;
                    starzSubscriptionProduct.MyBagProductDescription = Resources.starz_offer_1_my_bag_title_line_2;
                    starzSubscriptionProduct.AcceptanceTerms = Resources.starz_offer_1_acceptance_terms;
                    starzSubscriptionProduct.DisplayQRCodeURL = Resources.starz_offer_1_display_qr_code;
                    starzSubscriptionProduct.MyBagQRCodeURL = Resources.starz_offer_1_my_bag_qr_code;
                    starzSubscriptionProduct.OfferDetailsQRCodeURL = Resources.starz_offer_1_offer_details_qr_code;
                    starzSubscriptionProduct.ConfirmationTitleText1 = Resources.starz_offer_1_signup_confirmation_title_1;
                    // Shared trademark resource placed between ConfirmationTitleText1 and
                    // ConfirmationTitleText2. The same resource is reused in all four offers
                    // wherever a split needs it.
                    starzSubscriptionProduct.RegisteredTrademarkSymbol = Resources.registered_trademark_symbol;
                    starzSubscriptionProduct.ConfirmationTitleText2 = Resources.starz_offer_1_signup_confirmation_title_2;
                    starzSubscriptionProduct.ConfirmationMessageText1 = Resources.starz_offer_1_signup_confirmation_message;
                    // The standard confirmation message is one piece here, so its trademark slot
                    // and second half are set to empty strings rather than left holding text from
                    // an earlier fill.
                    starzSubscriptionProduct.RegisteredTrademarkSymbolMessage = string.Empty;
                    starzSubscriptionProduct.ConfirmationMessageText2 = string.Empty;
                    // The new-customer title is unsplit, so its symbol slot and second half are
                    // emptied explicitly.
                    starzSubscriptionProduct.ConfirmationNewCPTitleText1 = Resources.starz_offer_1_signup_confirmation_new_customer_title;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolNewCP = string.Empty;
                    starzSubscriptionProduct.ConfirmationNewCPTitleText2 = string.Empty;
                    // The new-customer message is split instead: part 1, trademark symbol, then
                    // part 2.
                    starzSubscriptionProduct.ConfirmationNewCPMessageText1 = Resources.starz_offer_1_signup_confirmation_new_customer_message_1;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolNewCPMessage = Resources.registered_trademark_symbol;
                    starzSubscriptionProduct.ConfirmationNewCPMessageText2 = Resources.starz_offer_1_signup_confirmation_new_customer_message_2;
                    // This offer has no new-customer sub-message; it is blanked so none from a
                    // previous fill shows.
                    starzSubscriptionProduct.ConfirmationNewCPSubMessageText = string.Empty;
                    starzSubscriptionProduct.TitleText = Resources.starz_offer_1_title;
                    starzSubscriptionProduct.TitleClause2Text = Resources.starz_offer_1_title_clause2;
                    starzSubscriptionProduct.SubtitleText = Resources.starz_offer_1_subtitle;
                    starzSubscriptionProduct.SubtitleAsteriskText = Resources.starz_offer_1_subtitle_asterisk;
                    // Bullet 1 is split around its own trademark slot
                    // (RegisteredTrademarkSymbolBullet), in the same way as the confirmation
                    // titles.
                    starzSubscriptionProduct.Bullet1Text1 = Resources.starz_offer_1_bullet1_1;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolBullet = Resources.registered_trademark_symbol;
                    starzSubscriptionProduct.Bullet1Text2 = Resources.starz_offer_1_bullet1_2;
                    starzSubscriptionProduct.Bullet2Text = Resources.starz_offer_1_bullet2;
                    starzSubscriptionProduct.Bullet3Text = Resources.starz_offer_1_bullet3;
                    starzSubscriptionProduct.LegalText = Resources.starz_offer_1_legal;
                    // Free-trial button wording, matching the zero price; offers 3 and 4 use it as
                    // well.
                    starzSubscriptionProduct.AcceptButtonText = Resources.starz_offer_accept_button_text_free_trial;
                    break;
                // The only paid offer among the four. It extends the offer 1 layout with a third
                // title clause and a second subtitle clause, and its confirmation splits follow
                // the same pattern as offer 1.
                case "STARZ_OFFER_2":
                    // Worked case: a product whose SubscriptionId is "STARZ_OFFER_2" leaves this
                    // method with Price 5 and the default button text. Any other listed ID gives
                    // Price 0.
                    starzSubscriptionProduct.Price = 5M;
                    starzSubscriptionProduct.MyBagOfferHeader = Resources.starz_offer_2_my_bag_header;
                    starzSubscriptionProduct.MyBagOfferDescription = Resources.starz_offer_2_my_bag_description;
                    starzSubscriptionProduct.MyBagOfferSubText = Resources.starz_offer_2_my_bag_sub_text;
                    starzSubscriptionProduct.MyBagProductTitle = Resources.starz_offer_2_my_bag_title;
                    starzSubscriptionProduct.MyBagProductDescription = Resources.starz_offer_2_my_bag_title_line_2;
                    starzSubscriptionProduct.AcceptanceTerms = Resources.starz_offer_2_acceptance_terms;
                    starzSubscriptionProduct.DisplayQRCodeURL = Resources.starz_offer_2_display_qr_code;
                    starzSubscriptionProduct.MyBagQRCodeURL = Resources.starz_offer_2_my_bag_qr_code;
                    starzSubscriptionProduct.OfferDetailsQRCodeURL = Resources.starz_offer_2_offer_details_qr_code;
                    starzSubscriptionProduct.ConfirmationTitleText1 = Resources.starz_offer_2_signup_confirmation_title_1;
                    starzSubscriptionProduct.RegisteredTrademarkSymbol = Resources.registered_trademark_symbol;
                    starzSubscriptionProduct.ConfirmationTitleText2 = Resources.starz_offer_2_signup_confirmation_title_2;
                    starzSubscriptionProduct.ConfirmationMessageText1 = Resources.starz_offer_2_signup_confirmation_message;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolMessage = string.Empty;
                    starzSubscriptionProduct.ConfirmationMessageText2 = string.Empty;
                    starzSubscriptionProduct.ConfirmationNewCPTitleText1 = Resources.starz_offer_2_signup_confirmation_new_customer_title;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolNewCP = string.Empty;
                    starzSubscriptionProduct.ConfirmationNewCPTitleText2 = string.Empty;
                    starzSubscriptionProduct.ConfirmationNewCPMessageText1 = Resources.starz_offer_2_signup_confirmation_new_customer_message_1;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolNewCPMessage = Resources.registered_trademark_symbol;
                    starzSubscriptionProduct.ConfirmationNewCPMessageText2 = Resources.starz_offer_2_signup_confirmation_new_customer_message_2;
                    starzSubscriptionProduct.ConfirmationNewCPSubMessageText = string.Empty;
                    starzSubscriptionProduct.TitleText = Resources.starz_offer_2_title;
                    starzSubscriptionProduct.TitleClause2Text = Resources.starz_offer_2_title_clause2;
                    // Not assigned by offer 1, so this member only carries offer 2 or 3 text when
                    // one of those cases ran.
                    starzSubscriptionProduct.TitleClause3Text = Resources.starz_offer_2_title_clause3;
                    starzSubscriptionProduct.SubtitleText = Resources.starz_offer_2_subtitle;
                    starzSubscriptionProduct.SubtitleAsteriskText = Resources.starz_offer_2_subtitle_asterisk;
                    // Second subtitle clause, set only by offers 2 and 3.
                    starzSubscriptionProduct.SubtitleClause2Text = Resources.starz_offer_2_subtitle_clause_2;
                    starzSubscriptionProduct.Bullet1Text1 = Resources.starz_offer_2_bullet1_1;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolBullet = Resources.registered_trademark_symbol;
                    starzSubscriptionProduct.Bullet1Text2 = Resources.starz_offer_2_bullet1_2;
                    starzSubscriptionProduct.Bullet2Text = Resources.starz_offer_2_bullet2;
                    starzSubscriptionProduct.Bullet3Text = Resources.starz_offer_2_bullet3;
                    starzSubscriptionProduct.LegalText = Resources.starz_offer_2_legal;
                    // Default button wording; this is the only case that does not use the
                    // free-trial text, in step with its nonzero price.
                    starzSubscriptionProduct.AcceptButtonText = Resources.starz_offer_accept_button_text_default;
                    break;
                // Free offer whose confirmation split is the reverse of offers 1 and 2. The
                // new-customer title carries the trademark split, the new-customer message is one
                // piece, and a sub-message is added.
                case "STARZ_OFFER_3":
                    starzSubscriptionProduct.Price = 0M;
                    starzSubscriptionProduct.MyBagOfferHeader = Resources.starz_offer_3_my_bag_header;
                    starzSubscriptionProduct.MyBagOfferDescription = Resources.starz_offer_3_my_bag_description;
                    starzSubscriptionProduct.MyBagOfferSubText = Resources.starz_offer_3_my_bag_sub_text;
                    starzSubscriptionProduct.MyBagProductTitle = Resources.starz_offer_3_my_bag_title;
                    starzSubscriptionProduct.MyBagProductDescription = Resources.starz_offer_3_my_bag_title_line_2;
                    starzSubscriptionProduct.AcceptanceTerms = Resources.starz_offer_3_acceptance_terms;
                    starzSubscriptionProduct.DisplayQRCodeURL = Resources.starz_offer_3_display_qr_code;
                    starzSubscriptionProduct.MyBagQRCodeURL = Resources.starz_offer_3_my_bag_qr_code;
                    starzSubscriptionProduct.OfferDetailsQRCodeURL = Resources.starz_offer_3_offer_details_qr_code;
                    starzSubscriptionProduct.ConfirmationTitleText1 = Resources.starz_offer_3_signup_confirmation_title_1;
                    starzSubscriptionProduct.RegisteredTrademarkSymbol = Resources.registered_trademark_symbol;
                    starzSubscriptionProduct.ConfirmationTitleText2 = Resources.starz_offer_3_signup_confirmation_title_2;
                    starzSubscriptionProduct.ConfirmationMessageText1 = Resources.starz_offer_3_signup_confirmation_message;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolMessage = string.Empty;
                    starzSubscriptionProduct.ConfirmationMessageText2 = string.Empty;
                    // The new-customer title uses _title_1 and _title_2 resources around the
                    // symbol, unlike the single _title resource in offers 1 and 2.
                    starzSubscriptionProduct.ConfirmationNewCPTitleText1 = Resources.starz_offer_3_signup_confirmation_new_customer_title_1;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolNewCP = Resources.registered_trademark_symbol;
                    starzSubscriptionProduct.ConfirmationNewCPTitleText2 = Resources.starz_offer_3_signup_confirmation_new_customer_title_2;
                    starzSubscriptionProduct.ConfirmationNewCPMessageText1 = Resources.starz_offer_3_signup_confirmation_new_customer_message;
                    // The message is unsplit here, so its symbol slot and second half are emptied
                    // to match.
                    starzSubscriptionProduct.RegisteredTrademarkSymbolNewCPMessage = string.Empty;
                    starzSubscriptionProduct.ConfirmationNewCPMessageText2 = string.Empty;
                    // Sub-message is filled here and in offer 4 only; offers 1 and 2 blank it.
                    starzSubscriptionProduct.ConfirmationNewCPSubMessageText = Resources.starz_offer_3_signup_confirmation_new_customer_sub_message;
                    starzSubscriptionProduct.TitleText = Resources.starz_offer_3_title;
                    starzSubscriptionProduct.TitleClause2Text = Resources.starz_offer_3_title_clause2;
                    starzSubscriptionProduct.TitleClause3Text = Resources.starz_offer_3_title_clause3;
                    starzSubscriptionProduct.SubtitleText = Resources.starz_offer_3_subtitle;
                    starzSubscriptionProduct.SubtitleAsteriskText = Resources.starz_offer_3_subtitle_asterisk;
                    starzSubscriptionProduct.SubtitleClause2Text = Resources.starz_offer_3_subtitle_clause_2;
                    // Subtitle2Text is set by this case alone, so it is stale or unset for every
                    // other offer.
                    starzSubscriptionProduct.Subtitle2Text = Resources.starz_offer_3_subtitle2;
                    starzSubscriptionProduct.Bullet1Text1 = Resources.starz_offer_3_bullet1_1;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolBullet = Resources.registered_trademark_symbol;
                    starzSubscriptionProduct.Bullet1Text2 = Resources.starz_offer_3_bullet1_2;
                    starzSubscriptionProduct.Bullet2Text = Resources.starz_offer_3_bullet2;
                    starzSubscriptionProduct.Bullet3Text = Resources.starz_offer_3_bullet3;
                    starzSubscriptionProduct.LegalText = Resources.starz_offer_3_legal;
                    starzSubscriptionProduct.AcceptButtonText = Resources.starz_offer_accept_button_text_free_trial;
                    break;
                // Free offer with a two-column layout. It sets Left/Right title and subtitle
                // members plus Browse members that no other case touches. It never assigns
                // TitleText, any Subtitle member or any Bullet member, so those keep prior values.
                case "STARZ_OFFER_4":
                    starzSubscriptionProduct.Price = 0M;
                    // Browse header, description and button text are filled only for this offer.
                    // For the other three IDs, a screen reading them sees whatever was there
                    // before the call.
                    starzSubscriptionProduct.BrowseOfferHeader = Resources.starz_offer_4_browse_header;
                    starzSubscriptionProduct.BrowseOfferDescription = Resources.starz_offer_4_browse_description;
                    starzSubscriptionProduct.BrowseOfferButton = Resources.starz_offer_4_browse_button;
                    starzSubscriptionProduct.MyBagOfferHeader = Resources.starz_offer_4_my_bag_header;
                    starzSubscriptionProduct.MyBagOfferDescription = Resources.starz_offer_4_my_bag_description;
                    starzSubscriptionProduct.MyBagOfferSubText = Resources.starz_offer_4_my_bag_sub_text;
                    starzSubscriptionProduct.MyBagProductTitle = Resources.starz_offer_4_my_bag_title;
                    starzSubscriptionProduct.MyBagProductDescription = Resources.starz_offer_4_my_bag_title_line_2;
                    starzSubscriptionProduct.AcceptanceTerms = Resources.starz_offer_4_acceptance_terms;
                    starzSubscriptionProduct.DisplayQRCodeURL = Resources.starz_offer_4_display_qr_code;
                    starzSubscriptionProduct.MyBagQRCodeURL = Resources.starz_offer_4_my_bag_qr_code;
                    starzSubscriptionProduct.OfferDetailsQRCodeURL = Resources.starz_offer_4_offer_details_qr_code;
                    // The confirmation block mirrors offer 3: standard title split, new-customer
                    // title split, message unsplit, sub-message present.
                    starzSubscriptionProduct.ConfirmationTitleText1 = Resources.starz_offer_4_signup_confirmation_title_1;
                    starzSubscriptionProduct.RegisteredTrademarkSymbol = Resources.registered_trademark_symbol;
                    starzSubscriptionProduct.ConfirmationTitleText2 = Resources.starz_offer_4_signup_confirmation_title_2;
                    starzSubscriptionProduct.ConfirmationMessageText1 = Resources.starz_offer_4_signup_confirmation_message;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolMessage = string.Empty;
                    starzSubscriptionProduct.ConfirmationMessageText2 = string.Empty;
                    starzSubscriptionProduct.ConfirmationNewCPTitleText1 = Resources.starz_offer_4_signup_confirmation_new_customer_title_1;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolNewCP = Resources.registered_trademark_symbol;
                    starzSubscriptionProduct.ConfirmationNewCPTitleText2 = Resources.starz_offer_4_signup_confirmation_new_customer_title_2;
                    starzSubscriptionProduct.ConfirmationNewCPMessageText1 = Resources.starz_offer_4_signup_confirmation_new_customer_message;
                    starzSubscriptionProduct.RegisteredTrademarkSymbolNewCPMessage = string.Empty;
                    starzSubscriptionProduct.ConfirmationNewCPMessageText2 = string.Empty;
                    starzSubscriptionProduct.ConfirmationNewCPSubMessageText = Resources.starz_offer_4_signup_confirmation_new_customer_sub_message;
                    // Left and right columns each get a title, a subtitle and a second subtitle,
                    // six members in all, in place of the single-column title, clause and bullet
                    // members.
                    starzSubscriptionProduct.LeftTitleText = Resources.starz_offer_4_left_title;
                    starzSubscriptionProduct.RightTitleText = Resources.starz_offer_4_right_title;
                    starzSubscriptionProduct.LeftSubtitleText = Resources.starz_offer_4_left_subtitle;
                    starzSubscriptionProduct.RightSubtitleText = Resources.starz_offer_4_right_subtitle;
                    starzSubscriptionProduct.LeftSubtitle2Text = Resources.starz_offer_4_left_subtitle_2;
                    starzSubscriptionProduct.RightSubtitle2Text = Resources.starz_offer_4_right_subtitle_2;
                    // Legal text is still set, so every one of the four cases fills LegalText and
                    // AcceptButtonText.
                    starzSubscriptionProduct.LegalText = Resources.starz_offer_4_legal;
                    // Free-trial wording again, consistent with the zero price above; after this
                    // break control leaves the switch and the method ends.
                    starzSubscriptionProduct.AcceptButtonText = Resources.starz_offer_accept_button_text_free_trial;
                    break;
            }
        }
    }
}
