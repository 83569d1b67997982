namespace Brarito.Core
{
    public enum CardType
    {
        None,
        GiftCard
    }
}
