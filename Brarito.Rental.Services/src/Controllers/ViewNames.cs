namespace Brarito.Rental.Services.Controllers
{
    // Views whose screens a shared controller runs (the keyboard's, SimpleViewController's, the format popup's),
    // named by their own controller name where the callers show them or log them.

    public static class KeyboardSignInViewController
    {
        public const string ViewName = "keyboard_sign_in_view";
    }

    public static class EmailReceiptViewController
    {
        public const string ViewName = "email_receipt_view";
    }

    public static class SonySweepstakesConfirmationViewController
    {
        public const string ViewName = "sony_sweepstakes_confirmation_view";
    }

    public static class RentalFormatSelectionPopupViewController
    {
        public const string ViewName = "rental_popup_view";
    }

    public static class RentalFormatSelectionViewController
    {
        public const string ViewName = "rental_popup_view";
    }
}
