/*
 * Lists the modes a keyboard view can run in, held by KeyboardUserControl and KeyboardLogic.
 */
namespace Brarito.Rental.UI.Controls
{
    public enum KeyboardMode
    {
        Email,
        EmailAddress,
        EmailAddressFull,
        EmailBraritoPlus,
        MixEmailLowercaseNoRestrictions,
        /// <summary>
        /// KeyboardLogic checks and continues with both the text and the code only in this mode;
        /// every other mode uses the text alone.
        /// </summary>
        MergedEmailAndPassword,
        ReminderEmailAddress,
        PromoCode,
        PromotionsCode,
        AccountSignIn,
        AccountEmailChanged,
        ReceiptPromoEmail,
        CommingSoonEmail,
        PerksSignUp,
        PerksSignup,
        BraritoPlusSignup,
        LeadGenerationSignup,
        STARZ_SIGN_UP
    }
}
