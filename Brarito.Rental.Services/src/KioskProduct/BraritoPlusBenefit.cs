/*
 * Carries one benefit record through IBraritoPlusBenefit as plain get/set properties, with no
 * validation, defaults or derived values.
 */
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Services.KioskProduct
{
    public class BraritoPlusBenefit : IBraritoPlusBenefit
    {
        public string Id
        {
            get;
            set;
        }
        public string Description
        {
            get;
            set;
        }
        /// <summary>
        /// Any int, including zero or negative, is stored unchanged.
        /// </summary>
        public int Quantity
        {
            get;
            set;
        }
        public BraritoPlusBenefitPeriod Period
        {
            get;
            set;
        }
        public BraritoPlusBenefitType BraritoPlusBenefitType
        {
            get;
            set;
        }        
    }
}
