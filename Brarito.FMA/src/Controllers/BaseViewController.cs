/*
 * Static helpers shared by the FMA view controllers, which resolve services from the service
 * locator on each call and never cache them. To find the current view, the parameterless
 * GetViewUserControl peeks the top view frame and takes its Id, then looks up the matching grid
 * child in the rendering service's "Default" scene. GetViewModel reads that control's DataContext
 * as the requested type. The other helpers post health activity after a hit, load bitmaps, fetch
 * ads, queue idle work and build read-only SecureStrings.
 */
using System;
using System.Security;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Services;

namespace Brarito.FMA.Controllers
{
    public class BaseViewController
    {
        protected static IApplicationState ApplicationState => Brarito.Core.ServiceLocator.Instance.GetService<IApplicationState>();
        protected static IDataService DataService => Brarito.Core.ServiceLocator.Instance.GetService<IDataService>();
        /// <summary>
        /// Gives false when the service lookup returns null.
        /// </summary>
        protected static bool IsADAMode => ApplicationState?.IsADAAccessible ?? false;

        /// <summary>
        /// id is null only when the view service or its top frame is null, and either case gives a
        /// null control.
        /// </summary>
        protected static FrameworkElement GetViewUserControl()
        {
            var service = Brarito.Core.ServiceLocator.Instance.GetService<IViewService>();
            var viewFrame = service?.PeekViewFrame();
            var id = viewFrame?.Id;
            if (!id.HasValue)
            {
                return null;
            }

            return GetViewUserControl(viewFrame.Id);
        }

        protected static FrameworkElement GetViewUserControl(Guid userControlId)
        {
            var service = Brarito.Core.ServiceLocator.Instance.GetService<IRenderingService>();
            // Only the scene named "Default" is searched, and a null scene gives a null control.
            var scene = service.GetScene("Default");
            
            var userControl = scene?.GetWPFGridChild(userControlId);
            return userControl;
        }

        protected static T GetViewModel<T>() 
            where T : class
        {
            return GetViewModel<T>(GetViewUserControl());
        }

        protected static T GetViewModel<T>(Guid userControlId)
            where T : class
        {
            var userControl = GetViewUserControl(userControlId);
            return GetViewModel<T>(userControl);
        }

        private static T GetViewModel<T>(FrameworkElement userControl)
            where T : class
        {
            if (userControl != null)
            {
                // The DataContext is read through the control's Dispatcher because a WPF element
                // belongs to the thread that created it; a context of another type gives null from
                // the as cast.
                return userControl.Dispatcher.Invoke(() => userControl.DataContext as T);
            }

            return null;
        }

        protected static void ProcessWPFHit()
        {
            var renderingService = Brarito.Core.ServiceLocator.Instance.GetService<IRenderingService>();
            renderingService?.ActiveScene.PrcoessWPFHit();

            // Health activity is posted even when no rendering service is found.
            PostHealthActivity();
        }

        protected static void PostHealthActivity()
        {
            Brarito.Core.ServiceLocator.Instance.GetService<Rental.Model.KioskHealth.ITouchScreenHealth>()?.PostActivity();
            Brarito.Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskHealth.IViewHealth>()?.PostActivity("Button Press",
                "", "");
        }

        protected static Visibility BoolToVisibility(bool show)
        {
            if (show)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        protected static void Log(string message, string prefix = "")
        {
            // The prefix and colon are always written, so Log("ready", "Init") logs "Init: ready".
            var logMessage = $"{prefix}: {message}";
            LogHelper.Instance.Log(logMessage);
        }

        protected static IViewService GetViewService()
        {
            return Brarito.Core.ServiceLocator.Instance.GetService<IViewService>();
        }

        protected static IMacroService GetMacroService()
        {
            return Brarito.Core.ServiceLocator.Instance.GetService<IMacroService>();
        }

        protected static void SetCurrentUICulture()
        {
            OrchestrationService.SetCurrentUICulture();
        }

        protected static BitmapImage GetBundleBitmapImage(string resourceName)
        {
            var bitmapCacheService = Brarito.Core.ServiceLocator.Instance.GetService<IBitmapCacheService>();
            BitmapImage result = null;

            System.Drawing.Image bitmap = null;

            // A "cache:" prefix names an image in the bitmap cache, so "cache:logo" looks up
            // "logo" once the 6 prefix characters are cut off. Any other name goes to the resource
            // bundle service.
            if (resourceName.StartsWith("cache:"))
            {
                bitmap = bitmapCacheService?.GetImage(resourceName.Substring(6));
            }
            else
            {
                bitmap = Brarito.Core.ServiceLocator.Instance.GetService<IResourceBundleService>().GetBitmap(resourceName);
            }

            if (bitmap != null)
            {
                // Conversion needs the cache service; without it the result stays null even when a
                // bitmap was found.
                result = bitmapCacheService?.ToBitmapImage(bitmap);
            }

            return result;
        }

        protected static IAd GetAd(AdLocation location)
        {
            var adService = Brarito.Core.ServiceLocator.Instance.GetService<IAdService>();
            return adService.GetScreenAd(location);
        }

        protected static async System.Threading.Tasks.Task<IAd> GetAdAsync(AdLocation location)
        {
            var adService = Brarito.Core.ServiceLocator.Instance.GetService<IAdService>();
            return await adService.GetScreenAdAsync(location).ConfigureAwait(false);
        }

        protected static void InvokeActionOnIdle(Action action)
        {
            // SystemIdle queues the action behind pending input and rendering work, and
            // BeginInvoke returns without waiting for it.
            Application.Current.Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.SystemIdle, null);
        }

        protected static SecureString StringToSecureString(string source)
        {
            // Null, empty or whitespace-only input gives null, not an empty SecureString.
            // Otherwise the copy is made read-only, so later AppendChar calls throw.
            if (!string.IsNullOrWhiteSpace(source))
            {
                var result = new SecureString();
                foreach (char c in source)
                {
                    result.AppendChar(c);
                }

                result.MakeReadOnly();
                return result;
            }

            return null;
        }
    }
}
