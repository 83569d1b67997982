namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Named values that ExpandProperties puts in place of ${Name} in a text.
    /// </summary>
    public interface IMacroService
    {
        string this[string name] { get; set; }
        string ExpandProperties(string value);
    }
}
