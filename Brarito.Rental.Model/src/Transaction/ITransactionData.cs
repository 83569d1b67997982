/*
 * Keeps the session's transaction facts in a list that TransactionData starts empty; the property
 * is get-only, so the list is never replaced.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Transaction
{
    public interface ITransactionData
    {
        List<TransactionEntity> TransactionEntities { get; }
    }

    public class TransactionData : ITransactionData
    {
        public List<TransactionEntity> TransactionEntities { get; } = new List<TransactionEntity>();
    }
}
