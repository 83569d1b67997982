/*
 * Gives view controllers shared static helpers for finding the current view and its view model,
 * resolving kiosk services, driving a shared idle timer, loading images and ads, and recording
 * activity. Each helper resolves its service from ServiceLocator at call time, so no service
 * reference is held between calls. The current view is found by peeking the top frame of the view
 * service and looking up the control with that frame's id in the "Default" scene. View models are
 * then read from that control's DataContext on the control's own dispatcher. Derived controllers
 * call these helpers from their own static configure and command methods.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.Scene;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.ConfigProvider;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskHealth;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.Ads;

namespace Brarito.Rental.Services.Controllers
{
  public class BaseViewController
  {
    /// <summary>
    /// Every idle-timer helper below passes this one name, so all controllers built on this class
    /// start, stop and reset the same timer.
    /// </summary>
    static String IdleTimerName = "idle_timer";

    #region Private Boys
    /// <summary>
    /// Reads DataContext through the control's dispatcher synchronously, so it can be called from a
    /// non-UI thread; it yields null when the control is null or its DataContext is not a T.
    /// </summary>
    private static T GetViewModel<T>(FrameworkElement userControl) where T : class
    {
      return userControl?.Dispatcher.Invoke(() => userControl?.DataContext as T) ?? null;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Each of these properties resolves its service again on every access rather than keeping a
    /// reference.
    /// </summary>
    protected static IRentalShoppingCartService RentalShoppingCartService => ServiceLocator.Instance.GetService<IRentalShoppingCartService>();

    protected static IAnalyticsService AnalyticsService => ServiceLocator.Instance.GetService<IAnalyticsService>();

    protected static Model.IApplicationState ApplicationState => ServiceLocator.Instance.GetService<Model.IApplicationState>();

    protected static IDataService DataService => ServiceLocator.Instance.GetService<Model.DataService.IDataService>();

    /// <summary>
    /// False when the application state service cannot be resolved.
    /// </summary>
    protected static bool IsADAMode => ApplicationState?.IsADAAccessible ?? false;
    #endregion

    #region Base Functions
    protected static FrameworkElement GetViewUserControl()
    {
      // Null is returned when no view service is registered, no frame is on the stack, or the
      // frame has no id.
      var frame = ServiceLocator.Instance.GetService<IViewService>()?.PeekViewFrame();
      if (frame?.Id == null)
      {
        return null;
      }

      return GetViewUserControl(frame.Id);
    }

    protected static FrameworkElement GetViewUserControl(Guid userControlId)
    {
      var renderer = ServiceLocator.Instance.GetService<IRenderingService>();
      // Controls are looked up only in the scene named "Default", as the grid child whose id
      // matches.
      var scene = renderer.GetScene("Default");
      return scene?.GetWPFGridChild(userControlId);
    }

    protected static T GetViewModel<T>() where T : class
    {
      return GetViewModel<T>(GetViewUserControl());
    }

    protected static T GetViewModel<T>(Guid userControlId) where T : class
    {
      return GetViewModel<T>(GetViewUserControl(userControlId));
    }

    /// <summary>
    /// This forces the scene to process a touchscreen click event, as if the screen was touched.
    /// </summary>
    protected static void ProcessWPFHit()
    {
      var renderer = ServiceLocator.Instance.GetService<IRenderingService>();
      renderer?.ActiveScene.PrcoessWPFHit();

      // A simulated hit also counts as kiosk use, so touch and view health are updated just as for
      // a real press.
      PostHealthActivity();
    }

    /// <summary>
    /// Posts health activity to indicate the kiosk is 'being used'
    /// </summary>
    protected static void PostHealthActivity()
    {
      var touchHealth = ServiceLocator.Instance.GetService<ITouchScreenHealth>();
      // Each health service is optional; one that isn't registered is skipped without affecting
      // the other.
      touchHealth?.PostActivity();
      var viewHealth = ServiceLocator.Instance.GetService<IViewHealth>();
      viewHealth?.PostActivity("Button Press", "", "");

      return;
    }

    protected static Visibility BoolToVisibility(bool show)
    {
      return show ? Visibility.Visible : Visibility.Collapsed;
    }

    protected static void Log(string message, string prefix = "")
    {
      LogHelper.Instance.Log($"{prefix}: {message}");
    }

    protected static IViewService GetViewService()
    {
      return ServiceLocator.Instance.GetService<IViewService>();
    }

    protected static IMacroService GetMacroService()
    {
      return ServiceLocator.Instance.GetService<IMacroService>();
    }

    protected static void SetCurrentUICulture()
    {
      OrchestrationService.SetCurrentUICulture();
    }

    protected static void ViewShow(string viewName, object parameter = null)
    {
      OrchestrationService.ViewShow(viewName, parameter);
    }

    protected static void ViewGoBack(object context, bool popOnly = false)
    {
      OrchestrationService.ViewGoBack(context, popOnly);
    }

    protected static void ViewGoBackSafe(object context, bool popOnly = false)
    {
      OrchestrationService.ViewGoBackSafe(context, popOnly);
    }

    protected static System.Windows.Media.Imaging.BitmapImage GetProductBitmapImage(Rental.Model.KioskProduct.IKioskProduct kioskProduct)
    {
      return OrchestrationService.GetProductBitmapImage(kioskProduct);
    }

    protected static void StartIdleTimer(bool reset = false)
    {
      OrchestrationService.StartIdleTimer(IdleTimerName, reset);
    }

    protected static void StopIdleTimer()
    {
      OrchestrationService.StopIdleTimer(IdleTimerName);
    }

    protected static void ResetIdleTimer()
    {
      OrchestrationService.ResetIdleTimer(IdleTimerName);
    }

    protected static bool GetPickupStatus()
    {
      var cart = RentalShoppingCartService?.CurrentRentalShoppingCart;
      // Without a cart service or a current cart, pickup recommendations are reported as not
      // shown.
      if (cart == null)
      {
        return false;
      }

      return cart.PickupRecommendationsShown;
    }

    protected static BitmapImage GetBundleBitmapImage(string resourceName)
    {
      var kioskCache = ServiceLocator.Instance.GetService<IBitmapCacheService>();
      BitmapImage image = null;
      System.Drawing.Image drawingImage = null;
      // The "cache:" prefix selects the bitmap cache, keyed by the name after those six
      // characters; any other name is looked up in the resource bundle.
      if (resourceName.StartsWith("cache:"))
      {
        drawingImage = kioskCache?.GetImage(resourceName.Substring(6));
      }
      else
      {
        drawingImage = ServiceLocator.Instance.GetService<IResourceBundleService>().GetBitmap(resourceName);
      }
      if (drawingImage != null)
      {
        // Conversion to a WPF image goes through the cache service even for bundle images, so
        // without a cache service the result is null.
        image = kioskCache?.ToBitmapImage(drawingImage);
      }

      return image;
    }

    protected static IAd GetAd(AdLocation location)
    {
      return ServiceLocator.Instance.GetService<IAdService>().GetScreenAd(location);
    }

    protected static async Task<IAd> GetAdAsync(AdLocation location)
    {
      return await ServiceLocator.Instance.GetService<IAdService>().GetScreenAdAsync(location).ConfigureAwait(false);
    }

    protected static void InvokeActionOnIdle(Action action)
    {
      // Queued without waiting; the action runs later on the UI thread, once higher-priority
      // dispatcher work such as input and rendering has been processed.
      Application.Current.Dispatcher.BeginInvoke(action, DispatcherPriority.SystemIdle);
    }

    protected static SecureString StringToSecureString(string source)
    {
      // Null, empty or whitespace-only input gives null rather than an empty SecureString.
      if (string.IsNullOrWhiteSpace(source))
        return null;
      else
      {
        SecureString result = new SecureString();
        foreach (char c in source)
          result.AppendChar(c);
        // Locked so no more characters can be appended; the caller owns the returned instance and
        // is responsible for disposing it.
        result.MakeReadOnly();
        return result;
      }
    }

    protected static void RecordAdImpression(IAdImpression adImpression)
    {
      // Skipping impressions that have already ended keeps one impression from being ended and
      // recorded twice through this method.
      if (adImpression == null || adImpression.HasEnded)
      {
        return;
      }

      adImpression.End();
      // Recording runs on the thread pool and is not awaited, so the caller returns at once and
      // never sees a failure from the ad service.
      Task.Run(() => ServiceLocator.Instance.GetService<IAdService>()?.RecordAdImpression(adImpression));
    }

    #endregion
  }
}
