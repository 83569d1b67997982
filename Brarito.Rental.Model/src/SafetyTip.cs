using System;

namespace Brarito.Rental.Model
{
    public class SafetyTip
    {
        /// <summary>
        /// Defaults to DateTime.MinValue until assigned.
        /// </summary>
        public DateTime ReleaseDate { get; set; }
        /// <summary>
        /// Stays null until assigned; nothing checks it.
        /// </summary>
        public string Message { get; set; }
    }
}
