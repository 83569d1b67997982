using System;
using Brarito.Rental.Model.KioskClientService.Transactions;

namespace Brarito.Rental.Model.Transaction
{
    /// <summary>
    /// A name/value fact recorded against a transaction, optionally tied to a disc and title.
    /// </summary>
    public class TransactionEntity : ITransactionEntity
    {
        public long TransactionEntityId { get; set; }

        public long TransactionId { get; set; }

        public long? DiscId { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public DateTime? LastUpdate { get; set; }

        public long? TitleId { get; set; }
    }
}
