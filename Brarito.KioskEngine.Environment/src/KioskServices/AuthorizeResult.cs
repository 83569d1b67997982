/*
 * Plain data holders for the answers to a card authorization and a pre-authorization. The code
 * that fills them sets the properties, and readers see them through the IAuthorizeResult and
 * IPreauthorizeResult interfaces. Neither class has logic or defaults beyond those of the property
 * types.
 */
using System;
using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.KioskEngine.Environment.KioskServices
{
    /// <summary>
    /// A card authorization's answer as the merchant services proxy fills it.
    /// </summary>
    public class AuthorizeResult : IAuthorizeResult
    {
        public bool Success { get; set; }
        /// <summary>
        /// This is Guid.Empty until it is set; as a struct it is never null.
        /// </summary>
        public Guid SessionId { get; set; }
        public AuthorizeType AuthorizeType { get; set; }
        public string Response { get; set; }
        public string ConfirmationStatus { get; set; }
        public string StoreNumber { get; set; }
        public bool IsOnline { get; set; }
        public bool StandAlone { get; set; }
        public string ServerName { get; set; }
        public string ReferenceNumber { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool HasProfile { get; set; }
        public bool IsRBI { get; set; }
        public string AccountNumber { get; set; }
        public string CustomerProfileNumber { get; set; }
        public bool GiftCardExists { get; set; }
        public GiftCardStatus GiftCardStatus { get; set; }
        /// <summary>
        /// A decimal, so an amount such as 12.10 keeps its cents exactly rather than drifting as a
        /// double could.
        /// </summary>
        public decimal GiftCardBalance { get; set; }
        public int GiftCardMaxDiscs { get; set; }
        public int GiftCardMaxGames { get; set; }
        public bool KioskTransactionSuccess { get; set; }
        public bool SubscriptionTransactionSuccess { get; set; }
    }

    /// <summary>
    /// A pre-authorization's answer as the merchant services proxy fills it.
    /// </summary>
    public class PreauthorizeResult : IPreauthorizeResult
    {
        public Guid SessionId { get; set; }
        public bool IsOnline { get; set; }
        public bool PromptRequired { get; set; }
        public int AuthDays { get; set; }
        public int AuthRuleId { get; set; }
        /// <summary>
        /// A decimal, like the gift card balance, so the amount is held exactly.
        /// </summary>
        public decimal AuthAmount { get; set; }
        public bool SkipAuthRule { get; set; }
        public bool StandAlone { get; set; }
        public string ServerName { get; set; }
    }
}
