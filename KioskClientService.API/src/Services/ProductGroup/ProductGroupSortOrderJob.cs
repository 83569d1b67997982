/*
 * Scheduled Coravel job that asks the product group sort order service to refresh its cached sort
 * order only when needed, and logs before and after the call. It keeps no state of its own, and
 * the service decides whether anything is fetched.
 */
using System;
using System.Threading.Tasks;
using Coravel.Invocable;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.Configuration;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Services.ProductGroup
{
    public class ProductGroupSortOrderJob : IInvocable
    {
        private ILogger<ProductGroupSortOrderJob> _logger;
        private IProductGroupSortOrderService _productGroupSortOrderService;

        public ProductGroupSortOrderJob(ILogger<ProductGroupSortOrderJob> logger, IProductGroupSortOrderService productGroupSortOrderService)
        {
            _logger = logger;
            _productGroupSortOrderService = productGroupSortOrderService;
        }

        public async Task Invoke()
        {
            _logger.LogInfoWithSource($"Invoking Sort Order Job to see if updates are needed");
            // Any exception from the refresh passes out of Invoke, and the "Finished" line is then
            // not logged.
            await _productGroupSortOrderService.RefreshIfNeeded();
            _logger.LogInfoWithSource($"Finished");
        }
    }
}
