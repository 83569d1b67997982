/*
 * Card data sent with transactions, from name and number through reader encryption data and EMV
 * tags, with ScrubData masking it in place. AuthorizeRequest.Scrub runs it on a deserialized copy,
 * so the card being processed keeps its values there.
 */
using System.Collections.Generic;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.Transaction
{
    public class CreditCard
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Number { get; set; }
        public string PostalCode { get; set; }
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public int? KeyId { get; set; }
        public string CardId { get; set; }
        public byte CardType { get; set; }
        public string Track2 { get; set; }
        public bool IsEncrypted { get; set; }
        public string BIN { get; set; }
        public string LastFour { get; set; }
        public string KSN { get; set; }
        public string ICEncryptedData { get; set; }
        public string ReaderSerialNumber { get; set; }
        public CardSourceTypeEnum? CardSourceType { get; set; }
        public bool EmvEnabledTerminal { get; set; }
        public bool ContactlessEnabled { get; set; }
        public byte? FallbackType { get; set; }

        /// <summary>
        /// True whenever FallbackType holds any value, including zero.
        /// </summary>
        public bool IsTechnicalFallback => FallbackType.HasValue;

        public IDictionary<string, string> EmvTags { get; set; }

        /// <summary>
        /// Mutates this instance: the raw card number, track data and card id become null, and the
        /// remaining identifying fields are masked with per-field helper arguments. Fields not
        /// listed here, such as KeyId, CardType and EmvTags, keep their values.
        /// </summary>
        public void ScrubData()
        {
            CardId = null;
            Track2 = null;
            Number = null;

            FirstName = ObfuscationHelper.ObfuscateStringData(FirstName, 1, 0);
            LastName = ObfuscationHelper.ObfuscateStringData(LastName, 2, 0);
            BIN = ObfuscationHelper.ObfuscateNumericData(BIN);
            KSN = ObfuscationHelper.ObfuscateNumericData(KSN);
            ICEncryptedData = ObfuscationHelper.ObfuscateStringData(ICEncryptedData);
            ReaderSerialNumber = ObfuscationHelper.ObfuscateStringData(ReaderSerialNumber);
            LastFour = ObfuscationHelper.ObfuscateNumericData(LastFour, 0, 1);
            PostalCode = ObfuscationHelper.ObfuscateNumericData(PostalCode, 0, 1);
            ExpirationMonth = ObfuscationHelper.ObfuscateNumericData(ExpirationMonth);
            ExpirationYear = ObfuscationHelper.ObfuscateNumericData(ExpirationYear);
        }
    }
}
