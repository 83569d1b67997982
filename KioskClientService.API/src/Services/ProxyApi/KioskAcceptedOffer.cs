/*
 * Data shape for an offer a customer has opted into, with its dates, banner priority and
 * progress-tracking values. Every date and number here is nullable, so an absent value stays null
 * rather than becoming zero.
 */
using System;

namespace KioskClientService.API.Services.ProxyApi
{
    public class KioskAcceptedOffer
    {
        public string Code { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public string Description { get; set; }
        public string Partner { get; set; }
        public DateTime? OptedInDate { get; set; }
        public string TimeToComplete { get; set; }
        public DateTime? CompleteDate { get; set; }
        public int? ShowInBannerPriority { get; set; }
        public string LegalInformation { get; set; }
        public string ProgressTrackerCode { get; set; }
        /// <summary>
        /// CurrentValue, MaxValue and RemainderValue are separate fields; nothing here derives one
        /// from the others.
        /// </summary>
        public int? CurrentValue { get; set; }
        public int? MaxValue { get; set; }
        public int? RemainderValue { get; set; }
        public string EndValueText { get; set; }
    }
}
