/*
 * Wraps a profile title with its own copy of a product group and works out rental state from the
 * title's dates. IsRentable checks in order: the empty-case product id, then a do-not-rent date
 * already reached, then availability after the merchandise date; every comparison uses local time.
 */
namespace Brarito.Rental.Services.KioskProduct
{
    public class MovieTitle
    {
        private Brarito.Rental.Model.Profile.Title _title;
        private TitleRollupProductGroup _productGroup;

        public MovieTitle(Rental.Model.Profile.Title title, Brarito.Rental.Model.Profile.ProductGroup pg)
        {
            _title = title;
            // CopyFrom builds a separate id list, so later changes to the caller's group do not
            // show up here; it dereferences pg, so a null group throws here.
            _productGroup = TitleRollupProductGroup.CopyFrom(pg);
        }

        public TitleRollupProductGroup ProductGroup
        {
            get
            {
                return _productGroup;
            }
        }

        public long ProductId
        {
            get
            {
                return _title.ProductId;
            }
        }

        public int SortOrderPosition
        {
            get
            {
                if (ProductGroup != null)
                    return ProductGroup.SortOrderPosition;
                return 0;
            }
        }

        public bool IsEmptyCase
        {
            get
            {
                return _title.ProductId == 1139;
            }
        }

        public bool IsRentable
        {
            get
            {
                if (IsEmptyCase)
                    return false;

                if (DoNotRent)
                    return false;

                return IsAvailable;
            }
        }

        public bool DoNotRent
        {
            get
            {
                // The comparison is inclusive: a do-not-rent date equal to the current instant
                // already blocks renting, and a null date never does.
                return _title.DoNotRentDate != null && _title.DoNotRentDate <= System.DateTime.Now;
            }
        }

        public bool IsAvailable
        {
            get
            {
                // With no merchandise date the cutoff is midnight today, so the title counts as
                // available any time after the day starts; a merchandise date of tomorrow keeps it
                // unavailable until that moment passes.
                return System.DateTime.Now > (_title.MerchandiseDate ?? System.DateTime.Today);
            }
        }

        public override string ToString()
        {
            return string.Format("MovieTitle:{0} {1} SortOrder: {2} Group: {3} {4}",
                ProductId,
                _title.SortName,
                SortOrderPosition,
                ProductGroup?.ProductGroupId,
                ProductGroup?.ProductGroupName);
        }
    }
}
