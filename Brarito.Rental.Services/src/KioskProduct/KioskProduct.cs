/*
 * Base kiosk product keeping the store passed at construction, a product type, a validity flag, a
 * name and a description; the validity flag, name and description are virtual so subclasses can
 * replace how they are stored or computed.
 */
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Services.KioskProduct
{
    public class KioskProduct : IKioskProduct
    {
        internal Store _store;
        protected KioskProductType _kioskProductType;

        public KioskProduct(Rental.Model.Profile.Store store)
        {
            _store = store;
        }


        public KioskProductType KioskProductType
        {
            get
            {
                return _kioskProductType;
            }
            set
            {
                _kioskProductType = value;
            }
        }

        /// <summary>
        /// Starts true, so a new product counts as valid until something sets it false.
        /// </summary>
        public bool _isValidProduct = true;

        public virtual bool IsValidProduct
        {
            get
            {
                return _isValidProduct;
            }
            set
            {
                _isValidProduct = value;            
            }

        }
        public virtual string ProductName { get; set; }
        public virtual string ProductDescription { get; set; }

    }
}
