namespace Brarito.KioskServices.ComponentModel
{
    /// <summary>
    /// The kiosk services' remote message service: takes a JSON message and answers JSON.
    /// </summary>
    public interface IMessageService
    {
        string Process(string jsonRequest);
    }
}
