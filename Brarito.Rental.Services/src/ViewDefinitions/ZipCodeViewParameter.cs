/*
 * Holds the string callback that the zip code view passes to its controller on entry.
 */
namespace Brarito.Rental.Services.ViewDefinitions
{
    using System;

    public class ZipCodeViewParameter
    {
        public Action<string> ContinueAction { get; set; }
    }
}
