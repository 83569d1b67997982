/*
 * Holds one kiosk session as a plain object with settable properties: kiosk id, session id, start
 * and end times kept as strings, a flag and the session data text.
 */
namespace Brarito.KioskDataServices.Proxy.ComponentModel
{
    public class AddKioskSessionRequest
    {
        public int KioskId { get; set; }
        public string SessionId { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public bool IsUnCompressed { get; set; }
        public string SessionData { get; set; }
    }
}
