/*
 * Tracks one ad impression by stamping local start and end times and deriving how long it was
 * displayed. Start and End only record on their first call, so the derived properties can be read
 * mid-display, where they measure up to the current time, or after End.
 */
using Brarito.Rental.Model.Ads;
using System;

namespace Brarito.Rental.Services.KioskClientService.Ads
{
    public class AdImpression : IAdImpression
    {
        public IAd Ad { get; set; }

        public DateTime? StartDisplayTime { get; private set; }
        public void Start()
        {
            if (!HasStarted)
            {
                StartDisplayTime = DateTime.Now;
            }
        }
        public bool HasStarted => StartDisplayTime.HasValue;
        public DateTime? EndDisplayTime { get; private set; }
        public void End()
        {
            if (!HasEnded)
            {
                EndDisplayTime = DateTime.Now;
            }
        }
        public bool HasEnded => EndDisplayTime.HasValue;
        /// <summary>
        /// E.g. started at 10:00:00.000 and read at 10:00:02.500 before End gives 2500; returns 0
        /// before Start or when the end stamp precedes the start.
        /// </summary>
        public int DisplayMilliseconds
        {
            get
            {
                DateTime endTime = (EndDisplayTime == null) ? DateTime.Now : EndDisplayTime.Value;
                if (HasStarted && endTime >= StartDisplayTime)
                {
                    return (int)(endTime - StartDisplayTime.Value).TotalMilliseconds;
                }
                return 0;
            }
        }

        /// <summary>
        /// False when there is no ad or no start; otherwise compares the current duration with the
        /// ad's MinimumDisplay.
        /// </summary>
        public bool IsDisplayTimeLongEnough
        {
            get
            {
                if (Ad != null && HasStarted)
                {
                    return this.DisplayMilliseconds >= Ad.MinimumDisplay;
                }
                return false;
            }
        }

        public AdLocation AdLocation { get; set; }
    }
}
