using System;

namespace Brarito.Rental.Model.Transaction
{
    /// <summary>
    /// A name/value fact of the session's transaction, tied to a disc and title (0 when none).
    /// </summary>
    public class TransactionEntity
    {
        public long TransactionEntityId { get; set; }

        public long TransactionId { get; set; }

        public long DiscId { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public DateTime? LastUpdate { get; set; }

        public long TitleId { get; set; }
    }
}
