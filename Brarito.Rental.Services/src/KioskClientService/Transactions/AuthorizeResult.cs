/*
 * Holds the kiosk client service's answer to an authorize call as plain settable properties on top
 * of BaseResponse, which the alias takes from the rental model, and IAuthorizeResult. The class
 * has no logic, so each value is exactly what was assigned, and any property left unset keeps its
 * type's default.
 */
using System;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using BaseResponse = Brarito.Rental.Model.BaseResponse;

namespace Brarito.Rental.Services.KioskClientService.Transactions
{
    /// <summary>
    /// The kiosk client service's answer to an authorize call, and the result the checkout reads.
    /// </summary>
    public class AuthorizeResult : BaseResponse, IAuthorizeResult
    {
        /// <summary>
        /// Both IDs are Guid.Empty until they are assigned.
        /// </summary>
        public Guid MessageId { get; set; }
        public Guid SessionId { get; set; }
        public AuthorizeType AuthorizeType { get; set; }
        public bool IsOnline { get; set; }
        public bool StandAlone { get; set; }
        public string ServerName { get; set; }
        public string Response { get; set; }
        public string Email { get; set; }
        public string ReferenceNumber { get; set; }
        public bool HasProfile { get; set; }
        public bool IsRBI { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ConfirmationStatus { get; set; }
        public string AccountNumber { get; set; }
        public string CustomerProfileNumber { get; set; }
        public string StoreNumber { get; set; }
        public bool GiftCardExists { get; set; }
        public GiftCardStatus GiftCardStatus { get; set; }
        /// <summary>
        /// The balance is a decimal, the same type the cart's prices use; the two limits that
        /// follow are counts.
        /// </summary>
        public decimal GiftCardBalance { get; set; }
        public int GiftCardMaxDiscs { get; set; }
        public int GiftCardMaxGames { get; set; }
        /// <summary>
        /// These are two separate flags, so the kiosk part of the transaction and the subscription
        /// part can succeed or fail independently.
        /// </summary>
        public bool KioskTransactionSuccess { get; set; }
        public bool SubscriptionTransactionSuccess { get; set; }
    }
}
