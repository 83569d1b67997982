using System;

namespace Brarito.Rental.Model
{
    /// <summary>
    /// Kiosk events queued for the kiosk services; KioskEventsData is the compressed JSON list of the
    /// events.
    /// </summary>
    public class KioskEventsPayload
    {
        public Guid MessageId { get; set; }

        public string MessageType { get; set; }

        public long KioskId { get; set; }

        public string EngineVersion { get; set; }

        public string BundleVersion { get; set; }

        public string KioskEventsData { get; set; }
    }

    /// <summary>
    /// The results of a field technician's kiosk function check, queued for the kiosk services.
    /// </summary>
    public class KioskFunctionCheckPayload
    {
        public Guid MessageId { get; set; }

        public long KioskId { get; set; }

        public string EngineVersion { get; set; }

        public string BundleVersion { get; set; }

        public DateTime ReportTime { get; set; }

        public string UserName { get; set; }

        public string VerticalSlot { get; set; }

        public string InitTest { get; set; }

        public string VendDoor { get; set; }

        public string TrackTest { get; set; }

        public string SnapDecode { get; set; }

        public string TouchScreenDriver { get; set; }

        public string CameraDriver { get; set; }
    }
}
