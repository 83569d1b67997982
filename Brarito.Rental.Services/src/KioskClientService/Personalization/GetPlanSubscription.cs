/*
 * Data shapes for a plan subscription reply. GetPlanSubscriptionResponse wraps one
 * PlanSubscription, which holds a status, optional enrollment dates and a BenefitPlan whose
 * Benefits list offers shortcuts to two particular benefits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Personalization;
using IPlanSubscription = Brarito.Rental.Model.KioskClientService.Personalization.IPlanSubscription;

namespace Brarito.Rental.Services.KioskClientService.Personalization
{
    public class GetPlanSubscriptionResponse : Rental.Model.BaseResponse
    {
        /// <summary>
        /// Success starts true, so a reply counts as successful unless something sets it to false.
        /// </summary>
        public GetPlanSubscriptionResponse()
        {
            Success = true;
        }

        public PlanSubscription PlanSubscription { get; set; }
    }

    public class PlanSubscription 
    {
        public long SubscriptionId { get; set; }

        public SubscriptionStatus SubscriptionStatus { get; set; }

        public DateTime? EnrollmentStartDate { get; set; }

        public DateTime? EnrollmentEndDate { get; set; }

        public BenefitPlan BenefitPlan { get; set; }
    }

    public class BenefitPlan
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public BenefitList Benefits { get; set; }
    }

    public class BenefitList : List<Benefit>
    {
        /// <summary>
        /// Returns the first benefit whose Id equals the fixed value this property checks, or null
        /// when the list has none. EarnPointsFor1ExtraNightBenefit works the same way with its own
        /// Id.
        /// </summary>
        public Benefit FreeNightRentalBenefit => this.FirstOrDefault(x => x.Id == 2);

        public Benefit EarnPointsFor1ExtraNightBenefit => this.FirstOrDefault(x => x.Id == 3);
    }

    public class Benefit 
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public int? UsagesPerPeriod { get; set; }

        public BenefitPeriod Period { get; set; }

        public bool IsAvailable { get; set; }

        public decimal? MaxValue { get; set; }
    }
}
