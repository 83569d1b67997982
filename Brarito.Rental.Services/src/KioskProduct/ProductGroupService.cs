/*
 * Keeps the product group sort order fetched from the kiosk client service. StartSession fetches
 * into a staged field and promotes it to the current value only when the fetch returned an object,
 * so a null reply or an exception leaves the previous sort order in place. GetSortOrder hands back
 * the last promoted value, which is null until a session start succeeds. Failures are logged and
 * not thrown to callers.
 */
using Brarito.Core;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Products;
using System;

namespace Brarito.Rental.Services.KioskProduct
{
    public class ProductGroupService : IProductGroupService
    {
        private LogHelper _logger;
        private IKioskClientService _kioskClientService;
        private ProductGroupSortOrder _productGroupSortOrder;
        private ProductGroupSortOrder _productGroupSortOrderStaged;

        public ProductGroupService(LogHelper logger, IKioskClientService kioskClientService)
        {
            _logger = logger;
            _kioskClientService = kioskClientService;
        }


        public void StartSession()
        {
            try
            {
                LoadProductGroupSortOrder();

                if (_productGroupSortOrderStaged == null)
                    return;

                _productGroupSortOrder = _productGroupSortOrderStaged;
                // Clearing the staged value keeps it from being promoted a second time by a later
                // StartSession whose fetch throws.
                _productGroupSortOrderStaged = null;
            }
            catch (Exception exception)
            {
                Brarito.Core.LogHelper.Instance.Log("ProdcutGroupService.LoadProductGroupSortOrder - an exception occurred", exception);
            }
        }

        public ProductGroupSortOrder GetSortOrder()
        {
            try
            {
                return _productGroupSortOrder;
            }
            catch (Exception exception)
            {
                Brarito.Core.LogHelper.Instance.Log("ProdcutGroupService.LoadProductGroupSortOrder - an exception occurred", exception);
            }
            return null;
        }

        private void LoadProductGroupSortOrder()
        {
            try
            {
                ProductGroupSortOrder productGroupSortOrder = _kioskClientService.ProductGroups.GetSortOrder();

                if (productGroupSortOrder == null)
                {
                    // A null reply clears the staged value so StartSession returns without
                    // touching the current sort order.
                    _logger.Log("ProductGroupService.LoadProductGroupSortOrder - kcs.ProductGroups.GetSortOrder return null");
                    _productGroupSortOrderStaged = null;
                    return;
                }

                _productGroupSortOrderStaged = productGroupSortOrder;
            }
            catch (Exception exception)
            {
                Brarito.Core.LogHelper.Instance.Log("ProdcutGroupService.LoadProductGroupSortOrder an exception occurred", exception);
            }
        }

    }
}
