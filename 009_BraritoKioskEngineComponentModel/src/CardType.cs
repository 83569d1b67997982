namespace Brarito.KioskEngine.ComponentModel
{
    public enum CardType
    {
        None
    }
}
