namespace Brarito.Rental.Model
{
    public interface IReturnResult
    {
        bool Success { get; }

        /// <summary>
        /// The return date the server settled on, when it moved it.
        /// </summary>
        System.DateTime? AdjustedReturnDate { get; }

        /// <summary>
        /// The code of the first error, or null.
        /// </summary>
        string ErrorCode { get; }
    }
}
