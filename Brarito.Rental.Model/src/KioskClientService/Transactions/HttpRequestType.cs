namespace Brarito.Rental.Model.KioskClientService.Transactions
{
    /// <summary>
    /// HTTP method names for the kiosk client service calls.
    /// </summary>
    public static class HttpRequestType
    {
        public const string GET = "GET";

        public const string POST = "POST";
    }
}
