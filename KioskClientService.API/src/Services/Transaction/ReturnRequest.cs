/*
 * Defines the return request, whose Scrub output is its plain JSON, and the return error codes,
 * including the subset that marks a failed return as not worth replaying.
 */
using Newtonsoft.Json;
using System;

namespace KioskClientService.API.Services.Transaction
{
	public class ReturnRequest: MessageBase
	{
        public byte ReturnType { get; set; }
        public string Barcode { get; set; }
        public short Deck { get; set; }
        public short Slot { get; set; }
        public DateTime ReturnDate { get; set; }
        public bool FailedSecurityRead { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// No field is cleared here, so the scrubbed form equals ToString's compact JSON.
        /// </summary>
        public override object Scrub()
        {
            return ToString();
        }
	}

	public static class ReturnErrorCodes
	{
		public const string TransactionCreationFailed = "(RTN001)";
		public const string InvoiceCreationFailed = "(RTN002)";
		public const string CastingError = "(RTN003)";
		public const string NullRequest = "(RTN004)";
		public const string InvalidTransactionId = "(RTN005)";
		public const string InvalidBarcode = "(RTN006)";
		public const string MissingCustomerDisc = "(RTN007)";
		public const string MissingCustomerTransaction = "(RTN008)";
		public const string Exception = "(RTN009)";
		public const string QueuingError = "(RTN010)";

	    /// <summary>
	    /// ReturnResponse.Replayable reads this list, which also holds two validation codes not
	    /// defined in this class. Because it is a static list, a change made at run time affects
	    /// every response.
	    /// </summary>
	    public static System.Collections.Generic.List<string> DoNotQueueErrorCodes = new System.Collections.Generic.List<string>()
	    {
	         NullRequest, InvalidTransactionId, InvalidBarcode, MissingCustomerDisc, MissingCustomerTransaction, "(V001)", "(V002)" 
	    };

	}
		
}
