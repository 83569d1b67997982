using System;

namespace Brarito.Rental.Model.Local
{
    /// <summary>
    /// A card hash declined while offline, with how often and when it was last tried.
    /// </summary>
    public interface IBadCard
    {
        string HashId { get; set; }

        int? NumberOfAttempts { get; set; }

        DateTime? LastAttempt { get; set; }
    }
}
