using System;

namespace Brarito.Rental.Model
{
    public partial class KioskEvent
    {
        public Guid Id { get; set; }

        public int KioskEventType { get; set; }

        public int KioskEventSubType { get; set; }

        public bool Success { get; set; }

        /// <summary>
        /// In UTC.
        /// </summary>
        public DateTime EventTime { get; set; }

        /// <summary>
        /// How long the event's action took, in milliseconds.
        /// </summary>
        public int? Elapsed { get; set; }

        /// <summary>
        /// The Id of the event that started the run this event belongs to.
        /// </summary>
        public Guid? RelatedId { get; set; }

        public string Data { get; set; }

        /// <summary>
        /// An event happening now, with a new Id.
        /// </summary>
        public static KioskEvent NewEvent(int eventType, int id, bool success, int? duration = null, Guid? relatedId = null, string data = null)
        {
            return new KioskEvent
            {
                Id = Guid.NewGuid(),
                KioskEventType = eventType,
                KioskEventSubType = id,
                Success = success,
                EventTime = DateTime.UtcNow,
                Elapsed = duration,
                RelatedId = relatedId,
                Data = data
            };
        }
    }
}
