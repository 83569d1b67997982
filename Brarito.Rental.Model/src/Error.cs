namespace Brarito.Rental.Model
{
    /// <summary>
    /// An error as the kiosk client service reports it in a response.
    /// </summary>
    public class Error : IError
    {
        public string Code { get; set; }

        public string Message { get; set; }
    }
}
