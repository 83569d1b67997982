/*
 * Lets loyalty views request point estimates for the current rental cart and receive each result
 * through a callback that is re-posted as a task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.Rental.Model.Loyalty;

namespace Brarito.Rental.Services.Controllers
{
  public class BaseLoyaltyController : BaseViewController
  {
    protected static ILoyaltyService loyaltyService => ServiceLocator.Instance.GetService<ILoyaltyService>();

    protected static void GetEstimateAccruedPoints(Action<IEstimatePointsAccruedResult> processEstimateAccruedPoints)
    {
      // FromCurrentSynchronizationContext is evaluated when the service invokes the callback, so
      // the handler runs on that thread's context. If that thread has no context, the call throws
      // InvalidOperationException.
      Action<IEstimatePointsAccruedResult> processResultAction = estimatePointsAccruedResult => Task.Factory.StartNew((() => processEstimateAccruedPoints(estimatePointsAccruedResult)), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
      // Without a loyalty service nothing is requested and the handler never runs.
      loyaltyService?.EstimatePointsAccrued(RentalShoppingCartService?.CurrentRentalShoppingCart, processResultAction);
    }

    protected static void GetEstimateRedemptionPoints(Action<IEstimateRedemptionPointsResult> processEstimateRedemptionPoints)
    {
      Action<IEstimateRedemptionPointsResult> processResultAction = estimateRedemptionPointsResult => Task.Factory.StartNew((() => processEstimateRedemptionPoints(estimateRedemptionPointsResult)), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
      loyaltyService?.EstimateRedemptionPoints(RentalShoppingCartService?.CurrentRentalShoppingCart, processResultAction);
    }
  }
}
