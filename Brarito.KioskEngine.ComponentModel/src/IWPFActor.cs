namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// A WPF control that the scene hosts as an actor.
    /// </summary>
    public interface IWPFActor
    {
    }
}
