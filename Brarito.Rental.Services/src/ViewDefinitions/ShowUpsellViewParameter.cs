/*
 * Carries the title type chosen for the upsell view and derives the analytics name reported for
 * it.
 */
namespace Brarito.Rental.Services.ViewDefinitions
{
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.Rental.Model.KioskProduct;

    public class ShowUpsellViewParameter : IViewAnalyticsName
    {
        public string ViewAnalyticsName
        {
            get
            {
                string analyticsName = null;
                // Only BluRay and FourK map to a name; any other TitleType leaves the name null.
                switch (this.TitleType)
                {
                    case TitleType.BluRay:
                        analyticsName = "blu_ray_upsell_view";
                        break;
                    case TitleType.FourK:
                        analyticsName = "4k_upsell_view";
                        break;
                }
                return analyticsName;
            }
        }

        /// <summary>
        /// The upsell view definition reads this on entry to configure the view.
        /// </summary>
        public TitleType TitleType { get; set; }
    }
}
