/*
 * Result contracts for cancelling, expiring, reconciling and validating reservation pickups; each
 * of the four result interfaces exposes Success. Pickup validation also carries the customer, the
 * account, reservation id lists split by outcome, and the transaction entities: name and value
 * pairs tied to a transaction.
 */
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.Transactions
{
    public interface ICancelReservationResult
    {
        bool Success { get; }
    }

    public interface IExpireReservationResult
    {
        bool Success { get; }
    }

    public interface IReconcileResult
    {
        bool Success { get; }

        string CustomerProfileNumber { get; }
    }

    public interface IPickupValidationResult
    {
        bool Success { get; }

        string CustomerProfileNumber { get; }

        string AccountNumber { get; }

        List<long> ReferenceNumbers { get; }

        List<long> CancelledReservations { get; }

        List<long> ValidReservations { get; }

        bool AllowRop { get; }

        List<ITransactionEntity> TransactionEntities { get; }

        string Response { get; }

        bool IsOnline { get; }

        bool IsStandalone { get; }

        string CancelReason { get; }
    }

    /// <summary>
    /// Unlike the result interfaces, every member here is settable; DiscId, TitleId and LastUpdate
    /// are nullable, so an entity need not name a disc or a title.
    /// </summary>
    public interface ITransactionEntity
    {
        long TransactionEntityId { get; set; }

        long TransactionId { get; set; }

        long? DiscId { get; set; }

        string Name { get; set; }

        string Value { get; set; }

        DateTime? LastUpdate { get; set; }

        long? TitleId { get; set; }
    }
}
