namespace Brarito.Rental.Model.TransactionEntity
{
	/// <summary>
	/// The names of a transaction's entities (TransactionEntity.Name) that the rental code looks for.
	/// </summary>
	public static class TransactionEntityPropertyName
	{
		public const string TivoQueryId = "TivoQueryId";
	}
}
