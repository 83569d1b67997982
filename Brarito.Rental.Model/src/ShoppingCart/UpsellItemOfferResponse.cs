namespace Brarito.Rental.Model.ShoppingCart
{
	/// <summary>
	/// The customer's answer to an upsell offer. Accepted and Rejected are other names the callers
	/// use for Accept and Reject.
	/// </summary>
	public enum UpsellItemOfferResponse
	{
		Undecided,
		Accept,
		Reject,
		Accepted = Accept,
		Rejected = Reject
	}
}
