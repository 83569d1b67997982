/*
 * Turns a subscription plans reply into kiosk-side models. Active is copied, each plan whose
 * SubscriptionId is "RBPLUS" becomes one BraritoPlusSubscriptionProduct, and the promo campaigns
 * are copied across. Plans marked "STARZ" are logged and dropped, and any other id is logged as
 * unexpected. Each product is built from the store of the IDataService found through
 * ServiceLocator, gets its fixed fields from BraritoPlusSubscriptionConstructorHelper, and has its
 * plan items and benefits converted by re-parsing enum names into the product-side enums. Both
 * lists start empty, so a null reply yields Active false with no products and no campaigns.
 */
using System.Collections.Generic;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.KioskProduct;

namespace Brarito.Rental.Services.KioskClientService.Subscriptions
{
    public class SubscriptionPlans : Model.KioskClientService.Subscriptions.ISubscriptionPlans
    {
        #region constructors

        public SubscriptionPlans(GetSubscriptionPlanResponse getSubscriptionPlanResponse)
        {
            // A null response returns at once and throws nothing, leaving the defaults in place.
            if ( getSubscriptionPlanResponse == null ) return;

            Active = getSubscriptionPlanResponse.Active;

            if (getSubscriptionPlanResponse.SubscriptionPlans != null)
            {
                // Looked up once for all plans. When it is null,
                // CreateBraritoPlusSubscriptionProduct skips every plan.
                var dataService = ServiceLocator.Instance.GetService<IDataService>();
                foreach (var subscriptionPlan in getSubscriptionPlanResponse.SubscriptionPlans)
                {
                    // Ids are compared exactly with ==, so a different casing such as "rbplus"
                    // falls into the unexpected branch.
                    if (subscriptionPlan.SubscriptionId == "STARZ")
                    {
                        LogHelper.Instance.Log("SubscriptionPlans - ignoring Starz subscriptions.  SubscriptionId: " + subscriptionPlan.SubscriptionId);
                    }
                    else if (subscriptionPlan.SubscriptionId == "RBPLUS")
                    {
                        // Each matching plan adds one product, so two RBPLUS plans give two
                        // products in response order.
                        CreateBraritoPlusSubscriptionProduct(dataService, subscriptionPlan);
                    }
                    else
                    {
                        LogHelper.Instance.Log("SubscriptionPlans - unexpected SubscriptionId value " + subscriptionPlan.SubscriptionId);
                    }
                }
            }

            if (getSubscriptionPlanResponse.BraritoPlusPromoCampaigns != null)
            {
                foreach (var braritoPlusPromoCampaign in getSubscriptionPlanResponse.BraritoPlusPromoCampaigns)
                {
                    // Campaigns are appended after the products are built. The caller adds
                    // fallback entries later only if this list is still empty.
                    this.BraritoPlusPromoCampaigns.Add(braritoPlusPromoCampaign);
                }
            }
        }

        #endregion

        private void CreateBraritoPlusSubscriptionProduct(IDataService dataService, SubscriptionPlan subscriptionPlan)
        {
            // TaxRate is the store's RentalTaxRate divided by this. For example, when
            // RentalTaxRate is a decimal, 8.25 becomes 0.0825.
            int MAGIC_TAX_RATE_CONVERSION_FACTOR = 100;
            // If the plan or the data service is null, nothing is added for this plan and nothing
            // is logged.
            if (subscriptionPlan != null && dataService != null)
            {
                // populate values at the subscription product level
                var subscriptionProduct = new BraritoPlusSubscriptionProduct(dataService?.GetStore())
                {
                    SubscriptionId = subscriptionPlan.Id,
                    ProductName = subscriptionPlan.Name,
                    ProductDescription = subscriptionPlan.Description,
                    IsPromotional = subscriptionPlan.IsPromotional,
                    TaxRate = (dataService?.GetStore().RentalTaxRate ?? 0) / MAGIC_TAX_RATE_CONVERSION_FACTOR
                };

                // Runs after the initializer, so any field the helper sets overrides the value
                // assigned above.
                BraritoPlusSubscriptionConstructorHelper.PopulateHardCodedFields(subscriptionProduct);

                // also loop through the subscription plan items
                foreach(var subscriptionPlanItem in subscriptionPlan.PlanItems)
                {
                    // Builds one offer period per plan item, in the order the service sent them.
                    Model.KioskProduct.IBraritoPlusOfferPeriod braritoPlusOfferPeriod = new BraritoPlusOfferPeriod
                    {
                        SequenceNum = subscriptionPlanItem.SequenceNum,
                        PeriodLength = subscriptionPlanItem.PeriodLength,
                        IsPromoPrice = subscriptionPlanItem.IsPromoPrice,
                        Price = subscriptionPlanItem.Price
                    };
                    // The enum is converted by name. If BillingPeriod's name is not a
                    // BraritoPlusBillingPeriod member, TryParse's result is ignored and the period
                    // silently gets that enum's zero value.
                    System.Enum.TryParse(subscriptionPlanItem.BillingPeriod.ToString(), out BraritoPlusBillingPeriod parsedBillingPeriod);
                    braritoPlusOfferPeriod.BillingPeriod = parsedBillingPeriod;
                    
                    // now loop through the benefits and construct as required
                    if (subscriptionPlanItem.Benefits != null)
                    {
                        foreach (var subscriptionPlanItemBenefits in subscriptionPlanItem.Benefits)
                        {
                            // A null Quantity from JSON becomes 0.
                            BraritoPlusBenefit braritoPlusBenefit = new BraritoPlusBenefit
                            {
                                Id = subscriptionPlanItemBenefits.Id,
                                Description = subscriptionPlanItemBenefits.Description,
                                Quantity = subscriptionPlanItemBenefits.Quantity ?? 0
                            };
                            // Type and Period are converted by name in the same way. A value set
                            // to Error by Benefit.OnError carries over only if the target enum
                            // also has an Error member; otherwise it becomes the zero value.
                            System.Enum.TryParse(subscriptionPlanItemBenefits.Type.ToString(), out BraritoPlusBenefitType parsedBenefitType);
                            braritoPlusBenefit.BraritoPlusBenefitType = parsedBenefitType;

                            System.Enum.TryParse(subscriptionPlanItemBenefits.Period.ToString(), out BraritoPlusBenefitPeriod parsedBenefitPeriod);
                            braritoPlusBenefit.Period = parsedBenefitPeriod;

                            braritoPlusOfferPeriod.Benefits.Add(braritoPlusBenefit);
                        }
                    }

                    // now add the brarito plus offer period
                    subscriptionProduct.OfferPeriods.Add(braritoPlusOfferPeriod);
                }

                // and lastly, add the new subscription product to the collection
                SubscriptionProducts.Add(subscriptionProduct);
            }
        }

        public bool Active
        {
            get;
            set;
        }

        /// <summary>
        /// Starts empty, and only CreateBraritoPlusSubscriptionProduct appends to it.
        /// </summary>
        public List<Model.KioskProduct.ISubscriptionProduct> SubscriptionProducts { get; set; } = new List<Model.KioskProduct.ISubscriptionProduct>();
        /// <summary>
        /// Starts empty, so the caller can test Count and add fallback campaigns without a null
        /// check.
        /// </summary>
        public List<Model.KioskClientService.Subscriptions.IBraritoPlusPromoCampaign> BraritoPlusPromoCampaigns { get; set; } = new List<Model.KioskClientService.Subscriptions.IBraritoPlusPromoCampaign>();
    }
}
