using System.Linq;
using Brarito.Core;

namespace Brarito.Rental.Services;

/// <summary>
/// Provides a centralized way to invoke commonly used methods.
/// </summary>
public static class OrchestrationService {
    private static System.Action _idleTimerExpireSessionCallback;
    private static System.Action _startNewRentalSessionCallback;
    private static System.Action _startIdleTimerCallback;
    private static System.Action _localizationReloadCallback;
    private static System.Action _finishVendCallback;
    private static System.Action _prepositionVendCallback;
    private static System.Action _prepositionVendAbortCallback;
    private static System.Func<System.Boolean> _getVendJobCompleteCallback;
    /// <summary>
    /// A signed-in personalization session always counts as active. Otherwise the session is active
    /// unless the top view is the start-over view or the maintenance view.
    /// </summary>
    public static System.Boolean IsRentalSessionActive() {
        var viewService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>();
        if(!Rental.Services.Controllers.PersonalizationFunctions.IsSignedIn) {
            // With no view service both Peek calls give null, and the result depends on whether
            // GetStartOverViewName would also be null.
            return (viewService?.Peek() != viewService?.GetStartOverViewName()) && viewService?.Peek() != "maintenance_view";
        }
        return true;
    }

    public static System.Boolean IsPersonalizationSessionSignedIn() {
        return Rental.Services.Controllers.PersonalizationFunctions.IsSignedIn;
    }

    /// <summary>
    /// Closing the shopping cart marks the end of any shopping cart or browse related analytics.
    /// </summary>
    public static void CloseShoppingCartAnalytics(System.Guid sessionId,System.Boolean isSessionAbandoned) {
        var rentalShoppingCartService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.ShoppingCart.IRentalShoppingCartService>();
        var rentalShoppingCart = rentalShoppingCartService?.GetRentalShoppingCart(sessionId);
        // Analytics are closed only when a cart exists for the session. Without a cart, neither
        // the cart nor the analytics session is sent or ended.
        if(rentalShoppingCart != null) {
            rentalShoppingCartService.SendRentalShoppingCartToAnalytics(rentalShoppingCart);
            CloseAnalytics(sessionId, isSessionAbandoned);
        }
    }

    public static void CloseAnalytics(System.Guid sessionId, System.Boolean isSessionAbandoned) {
        AnalyticsService?.End(sessionId.ToString(),isSessionAbandoned);
    }

    /// <summary>
    /// Registers a callback that is called when the idle timer expires.
    /// </summary>
    /// <param name="idleTimerExpireSessionCallback">The idle timer expire session callback.</param>
    public static void RegisterIdleTimerExpireSessionCallback(System.Action idleTimerExpireSessionCallback) {
        _idleTimerExpireSessionCallback = idleTimerExpireSessionCallback;
    }

    /// <summary>
    /// Registers a callback that is called when the application needs to start new rental session.
    /// </summary>
    /// <param name="startNewRentalSessionCallback">The start new rental session callback.</param>
    public static void RegisterStartNewRentalSessionCallback(System.Action startNewRentalSessionCallback) {
        _startNewRentalSessionCallback = startNewRentalSessionCallback;
    }

    /// <summary>
    /// Registers a callback that is called when the application needs to reset the idle timer.
    /// </summary>
    /// <param name="startIdleTimerCallback">The start idle timer.</param>
    public static void RegisterStartIdleTimerCallback(System.Action startIdleTimerCallback) {
        _startIdleTimerCallback = startIdleTimerCallback;
    }

    /// <summary>
    /// Registers a callback that is called when localization files are reloaded after the XML cache is reset.
    /// </summary>
    public static void RegisterLocalizationReloadCallback(System.Action localizationReloadCallback) {
        _localizationReloadCallback = localizationReloadCallback;
    }

    /// <summary>
    /// Registers a callback for when the vend is complete.
    /// </summary>
    /// <param name="finishVendCallback">The finish vend.</param>
    public static void RegisterFinishVendCallback(System.Action finishVendCallback) {
        _finishVendCallback = finishVendCallback;
    }

    /// <summary>
    /// Invokes the finish vend callback.
    /// </summary>
    public static void InvokeFinishVendCallback() {
        _finishVendCallback?.Invoke();
    }

    /// <summary>
    /// Registers a callback for pre-positioning product after a purchase is finialized but prior to vending.
    /// </summary>
    /// <param name="prepositionVendCallback">The preposition vend callback.</param>
    public static void RegisterPrepositionVendCallback(System.Action prepositionVendCallback) {
        _prepositionVendCallback = prepositionVendCallback;
    }

    /// <summary>
    /// Invokes the prepositioning product vend callback.
    /// </summary>
    public static void InvokePrepositionVendCallback() {
        _prepositionVendCallback?.Invoke();
    }
    /// <summary>
    /// Registers a callback for aborting the pre-positioned vend, essentially scrapping it and any titles that were moved.
    /// </summary>
    public static void RegisterPrepositionVendAbortCallback(System.Action prepositionVendAbortCallback) {
        _prepositionVendAbortCallback = prepositionVendAbortCallback;
    }
    public static void InvokePrepositionVendAbortCallback() {
        _prepositionVendAbortCallback?.Invoke();
    }

    /// <summary>
    /// Registers a callback that determines if the vend job is complete.
    /// </summary>
    public static void RegisterIsVendJobCompletedCallback(System.Func<System.Boolean> getVendJobCompleteCallback) {
        _getVendJobCompleteCallback = getVendJobCompleteCallback;
    }
    public static System.Boolean InvokeIsVendJobCompletedCallback() {
        // With no callback registered the vend job counts as complete, so callers waiting on it
        // proceed rather than block.
        return _getVendJobCompleteCallback == null 
            ? true
            : _getVendJobCompleteCallback.Invoke();
    }

    public static void RegisterViewDefinitions() {
        Core.ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.IViewService>().ClearCache(false);
        KioskEngine.Environment.WPFViewFrame.CacheWPFViewFrames("Brarito.Rental.Services.dll");
        KioskEngine.Environment.WPFViewFrame.CacheWPFViewFrames("Brarito.FMA.UI.dll");
    }
    
    public static void InvokeIdleTimerExpireSessionCallback() {
        _idleTimerExpireSessionCallback?.Invoke();
    }

    public static void InvokeStartNewRentalSessionCallback() {
        _startNewRentalSessionCallback?.Invoke();
    }

    public static void InvokeStartIdleTimerCallback() {
        _startIdleTimerCallback?.Invoke();
    }

    public static void InvokeLocalizationReloadCallback() {
        _localizationReloadCallback?.Invoke();
    }

    /// <summary>
    /// The default is 40000, and the unit is whatever the idle timer uses. A signed-in customer
    /// gets SignInTimeout, but only when early ID is enabled and SignInTimeout is positive. Text to
    /// speech can then replace either value.
    /// </summary>
    public static System.Int32 GetIdleTimerTimeout() {
        var timeout = 40000;
        var config = Configuration.Configuration.Instance;
        if(config != null && config.EarlyIdEnabled && config.SignInTimeout > 0) {
            if(Session.Session.Instance?.PersonalizationSession?.IsLoggedIn == true) {
                timeout = config.SignInTimeout;
            }
        }
        var ttsService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITextToSpeechService>();
        var viewService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>();
        // The service check here only gates the call. TTSGetTimeout changes the value only when
        // TTS is actually enabled, so a disabled TTS service leaves the timeout as computed above.
        if (ttsService != null && viewService != null) {
            // The help document view asks for the "help" timeout; every other view uses "long".
            timeout = TTSGetTimeout(viewService.Peek() == "help_document_view" ? "help" : "long",timeout);
        }
        return timeout;
    }

    public static System.Int32 TTSGetTimeout(System.String timeoutType,System.Int32 defaultTimeout) {
        var ttsService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITextToSpeechService>();
        if(ttsService is { TTSEnabled: true }) {
            // With early ID enabled and a positive SignInTimeout, a logged-in customer gets
            // SignInADATimeout directly. In that case the TTS service's per-type timeout is
            // skipped.
            if(Configuration.Configuration.Instance.EarlyIdEnabled && Configuration.Configuration.Instance.SignInTimeout > 0) {
                if(Session.Session.Instance.PersonalizationSession?.IsLoggedIn ?? false) {
                    defaultTimeout = Configuration.Configuration.Instance.SignInADATimeout;
                }
                else {
                    defaultTimeout = ttsService.GetTimeout(timeoutType,defaultTimeout);
                }
            }
            else{
                defaultTimeout = ttsService.GetTimeout(timeoutType,defaultTimeout);
            }
        }
        return defaultTimeout;
    }

    /// <summary>
    /// Resets the application idle timer timeout.
    /// </summary>
    public static void ResetApplicationIdleTimerTimeout() {
        var service = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>();
        if(service != null) {
            var timer = service.GetIdleTimer("idle_timer");
            if(timer != null) {
                // GetIdleTimerTimeout is evaluated twice, and the timer is written only when the
                // value changed. A null Timeout compares as 0, so it is always replaced by the
                // computed value.
                if(timer.Timeout.GetValueOrDefault() != GetIdleTimerTimeout()) {
                    timer.Timeout = GetIdleTimerTimeout();
                }
            }
        }
    }

    public static void SetThemeAnimationState() {
        var themeService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IThemeService>();
        var config = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.IConfiguration>();
        var viewService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>();
        
        if(themeService?.CurrentTheme != null && config != null) {
            // The theme and the RoundedButton defaults are set together, so new buttons match the
            // theme's animation setting. Nothing is changed when there is no current theme or no
            // configuration.
            themeService.CurrentTheme.IsAnimated = config.ButtonAnimationEnabled;
            Brarito.Controls.RoundedButton.DefaultIsAnimated = config.ButtonAnimationEnabled;
            // Buttons take the UI scheduler from the view service, which is null when no view
            // service is registered.
            Brarito.Controls.RoundedButton.UITaskScheduler = viewService?.UITaskScheduler;
        }
    }

    public static System.Windows.Media.Imaging.BitmapImage GetProductBitmapImage(Brarito.Rental.Model.KioskProduct.IKioskProduct kioskProduct) {
        // Artwork falls back by product type. The title types with an ITitleProduct get their
        // cached box art, or the family's missing-art image when registration fails. The same
        // three types without an ITitleProduct, and a null product, give null. Every other type
        // except the subscription gets the movie missing-art image.
        var defaultImage = kioskProduct == null
            ? null
            : kioskProduct.KioskProductType switch {
                Model.KioskProduct.KioskProductType.NewGameRelease or Model.KioskProduct.KioskProductType.OatsMovie or Model.KioskProduct.KioskProductType.OatsNewGameRelease when kioskProduct is Model.KioskProduct.ITitleProduct titleProduct => DataServiceRegisterBitmapImage(titleProduct.ImageFile,titleProduct.ImageFile)
                    ? Core.ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.IBitmapCacheService>().GetBitmapImage(titleProduct.ImageFile)
                    : titleProduct.TitleFamily switch {
                      Model.KioskProduct.TitleFamily.Movie => Brarito.Rental.UI.Views.Constants.Images.MovieMissingBoxArt,
                      Model.KioskProduct.TitleFamily.Game => Brarito.Rental.UI.Views.Constants.Images.GameMissingBoxArt,
                      _ => null                      
                    },
                Model.KioskProduct.KioskProductType.NewGameRelease or Model.KioskProduct.KioskProductType.OatsMovie or Model.KioskProduct.KioskProductType.OatsNewGameRelease => null,
                Model.KioskProduct.KioskProductType.BraritoPlusSubscription => kioskProduct is Model.KioskProduct.IBraritoPlusSubscriptionProduct
                    ? Brarito.Rental.UI.Views.Constants.Images.BraritoPlusBoxArt
                    : null,
                _ => Brarito.Rental.UI.Views.Constants.Images.MovieMissingBoxArt
            };
        return defaultImage;
    }

    /// <summary>
    /// ComingSoon - Posts the kiosk optin data via web service call from the kiosk to the webstore
    /// </summary>
    public static void ComingSoonKioskOptIn() {
        var storeNumber = Brarito.Core.ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.IMachineSettingsStore>()?.GetValue<System.String>("Store","ID");
        var marketingServices = Brarito.Core.ServiceLocator.Instance.GetService<Rental.Model.Personalization.IMarketingServices>();
        var optInItems = Brarito.Core.ServiceLocator.Instance.GetService<Rental.Model.ShoppingCart.IRentalShoppingCartService>()?.CurrentRentalShoppingCart?.ComingSoonOptInInfo.OptInItems;
        // The opt-in is posted only when at least one item exists. The store ID is parsed as a
        // long, so a missing or non-numeric ID throws FormatException or ArgumentNullException
        // from here.
        if(optInItems is { Count: > 0 }) {
             marketingServices.KioskOptIn(long.Parse(storeNumber), optInItems, null);
        }
    }
    
    /// <summary>
    /// Registers an image with the bitmap cache service using the datacache file.
    /// </summary>
    /// <param name="name">The image name to register.</param>
    /// <param name="cacheName">The datacache name.</param>
    /// <returns>A value indicating weather the image was registered.</returns>
    public static System.Boolean DataServiceRegisterImage(System.String name,System.String cacheName) {
        var bitmapCacheService = Brarito.Core.ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.IBitmapCacheService>();
        // An image already in the bitmap cache counts as registered, and the data service is not
        // read again.
        if(bitmapCacheService.GetImage(name) != null) return true;

        var data = Brarito.Core.ServiceLocator.Instance.GetService<Rental.Model.DataService.IDataService>().GetImage(cacheName);
        if(data == null) {
            Core.LogHelper.Instance.Log("OrchestrationService.RegisterImageFromCache was not able to read any data for name: {0} cacheName {1}",name,cacheName);
            return false;
        }
        // Success means the cache returned a registration result; a null result from RegisterImage
        // reports false.
        return bitmapCacheService.RegisterImage(name,data) != null;
    }

    public static System.Boolean DataServiceRegisterBitmapImage(System.String name,System.String cacheName) {
        var bitmapCacheService = Brarito.Core.ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.IBitmapCacheService>();
        // This is the BitmapImage counterpart of DataServiceRegisterImage. GetProductBitmapImage
        // relies on its true result before reading the image back from the cache.
        if(bitmapCacheService.GetBitmapImage(name) != null) return true;

        var data = Brarito.Core.ServiceLocator.Instance.GetService<Rental.Model.DataService.IDataService>().GetImage(cacheName);
        if(data == null) {
            Core.LogHelper.Instance.Log("OrchestrationService.DataServiceRegisterBitmapImage was not able to read any data for name: {0} cacheName {1}",name,cacheName);
            return false;
        }
        return bitmapCacheService.RegisterBitmapImage(name,data) != null;
    }

    public static void RegisterPricingService(System.Action pricingSetChangeCallback) {
        var pricingService = Core.ServiceLocator.Instance.GetService<Rental.Model.Pricing.IPricingService>();
        if(pricingService != null) {
            // Existing handlers are cleared first, so calling this again replaces the callback
            // instead of adding another subscriber.
            pricingService.ClearOnPricingSetChange();
            pricingService.OnPricingSetChange += () => {
                Core.LogHelper.Instance.Log(">  Price change detected; force web broker to re-register");
                pricingSetChangeCallback?.Invoke();
            };
        }
    }

    public static void ReloadPricingService() {
        Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.Pricing.IPricingService>()?.Reload();
    }

    /// <summary>
    /// Retrieves carousel products from the data service.
    /// </summary>
    /// <param name="maxCarouselItems">The max carousel items.</param>
    /// <returns>A list of kiosk products or null if the data service was not able to return kiosk products within the specified
    /// max carousel item limit.</returns>
    public static System.Collections.Generic.List<Rental.Model.KioskProduct.IKioskProduct> RentalGetCarouselProducts(System.Int32 maxCarouselItems) {
        Core.LogHelper.Instance.Log("RentalGetCarouselProducts");
        try {
            var errors = Core.ServiceLocator.Instance.GetService<Rental.Model.DataService.IDataService>().GetCarouselProducts(maxCarouselItems, out var products);
            // Any reported error discards the products and returns null, even when some products
            // came back.
            if(errors.Count > 0) {
                errors.ToLogHelper();
                return null;
            }
            if(products == null) {
                Core.LogHelper.Instance.Log("Error: OrchestrationService.RentalGetCarouselProducts return null");
                return null;
            }
            return products;
        }
        catch(System.Exception exception) {
            Core.LogHelper.Instance.Log("An exception was raised in OrchestrationService.RentalGetCarouselProducts",exception);
            return null;
        }
    }

    /// <summary>
    /// Refreshes the data and pricing services if needed.
    /// </summary>
    public static System.Boolean RentalRefreshIfNeeded() {
        Core.LogHelper.Instance.Log("OrchestrationService.RentalRefreshIfNeeded");
        try {
            Core.LogHelper.Instance.Log("OrchestrationService.RentalRefreshIfNeeded - DataService");
            var result = Core.ServiceLocator.Instance.GetService<Rental.Model.DataService.IDataService>().RefreshIfNeeded();

            Core.LogHelper.Instance.Log("OrchestrationService.RentalRefreshIfNeeded - PricingService");
            // Pricing is updated and the product group session is started after the data refresh.
            // The returned value reflects only the data service's result.
            Core.ServiceLocator.Instance.GetService<Rental.Model.Pricing.IPricingService>().UpdatePricingInstance();
            Core.ServiceLocator.Instance.GetService<Rental.Services.KioskProduct.IProductGroupService>()?.StartSession();
            return result;
        }
        catch(System.Exception exception) {
            Core.LogHelper.Instance.Log("An exception was raised in OrchestrationService.RentalRefreshIfNeeded",exception);
            return false;
        }
    }

    public static void CreateStartViewAnalytics(string sessionStartTriggerActionName, string sessionType) {
        var triggerAction = Rental.Services.Session.SessionStartTriggerActionList.Instance.FindByName(sessionStartTriggerActionName);
        if(triggerAction != null) {
            // An unrecognised session type string falls back to Browse. An unknown trigger action
            // name starts nothing.
            StartUserInteraction(triggerAction, Core.Enum<KioskEngine.ComponentModel.AnalyticsSessionType>.ParseIgnoringCase(sessionType, KioskEngine.ComponentModel.AnalyticsSessionType.Browse));
        }
    }

    public static System.String GetCulture() {
        return Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IResourceBundleService>()?.Filter["culture"] ?? null;
    }

    public static void SetCulture(System.String culture) {
        // Changing the filter and then ResetCurrentView clears the view cache, so the shown view
        // is rebuilt with the new culture's resources.
        Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IResourceBundleService>().Filter["culture"] = culture;
        Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.Analytics.IAnalyticsService>()?.AddCurrentCulture(culture);
        ResetCurrentView();
    }

    public static void SetCurrentUICulture() {

        // The thread culture is touched only when it differs. GetCultureInfo throws
        // CultureNotFoundException for an unrecognised name.
        if((Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IResourceBundleService>()?.Filter["culture"] ?? null) is { } culture) {
            var currentCultureName = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            if(culture.Equals(currentCultureName) == false) {
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(culture);        
            }
        }
    }

    /// <summary>
    /// Shows the specified view on the screen.
    /// </summary>
    /// <param name="viewName">Name of the view.</param>
    public static void ViewShow(System.String viewName) {
        ViewShow(viewName,false,null);
    }

    private static void ViewShow(string viewName, bool showSafe, object parameter) {
        var viewService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>();
        // The safe variant shows the view only when the view service reports it is safe. With no
        // view service the safe variant logs a denial, and the unsafe variant does nothing.
        if(!showSafe || (viewService != null && viewService.IsSafeToChangeView())) {
            viewService?.Push(viewName,parameter,false);
            viewService?.Show();
        }
        else {
            Core.LogHelper.Instance.Log("ViewShowSafe " + viewName + " denied.");
        }
    }
    
    public static void ViewShowSafe(string viewName) {
        ViewShowSafe(viewName,null);
    }

    public static void ViewShowSafe(string viewName, object parameter) {
        ViewShow(viewName,true,parameter);
    }

    /// <summary>
    /// Shows the specified view on the screen.
    /// </summary>
    /// <param name="viewName">Name of the view.</param>
    /// <param name="parameter">The parameter.</param>
    public static void ViewShow(System.String viewName, System.Object parameter) {
        var viewService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>();
        viewService?.Push(viewName,parameter,false);
        viewService?.Show();
    }

    /// <summary>
    /// Shows the specified view on the screen as a critical error and opens the critical error view directly on top.
    /// </summary>
    /// <param name="viewName">The name of the critical error view.</param>
    /// <param name="parameter">The parameter.</param>
    public static void ShowCriticalErrorView(System.String viewName, Rental.Services.Controllers.ShowMessagePopupViewParameter parameter) {
        var viewService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>();
        viewService?.PushCriticalErrorView(viewName,parameter);
        viewService?.Show();
    }

    public static System.String PeekView() {
        return Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>()?.Peek();
    }

    public static System.String PeekView(System.Int32 index) {
        return Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>()?.Peek(index);
    }

    public static Brarito.KioskEngine.ComponentModel.IViewFrameInstance PeekViewFrameByName(string viewName,out System.Int32 index) {
        var vs = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>();
        // When there is no view service, index is reported as -1 and the result is null.
        int indexTemp = -1;
        Brarito.KioskEngine.ComponentModel.IViewFrameInstance result = vs?.PeekViewFrameByName(viewName, out indexTemp);
        index = indexTemp;
        return result;
    }

    /// <summary>
    /// Goes back to the previous view.
    /// </summary>
    public static void ViewGoBack(System.Object context, bool popOnly = false) {
        Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>()?.GoBack(context,popOnly);
    }

    public static void ViewGoBackSafe(System.Object context, bool popOnly = false) {
        Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>()?.GoBackSafe(context,popOnly);
    }

    /// <summary>
    /// Safely unwinds to the specified view discarding or popping back to the view as defined.
    /// </summary>
    /// <param name="unwindToViewName">The name of the view to unwind too.</param>
    /// <param name="discard">if set to true indicates that the operation is destructive; all views are removed.</param>
    /// <param name="context">The context.</param>
    public static void UnwindToSafe(System.String unwindToViewName, System.Boolean discard = false, System.Object context = null) {
        Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>()?.UnwindToSafe(unwindToViewName,discard,context);
    }

    /// <summary>
    /// Resets the current view by clearing the view cache and showing the view again.
    /// </summary>
    public static void ResetCurrentView() {
        // Unlike the other view helpers, this one assumes the view service is registered and
        // throws otherwise.
        var viewService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>();
        viewService.ClearCache(true);
        viewService.Show();
    }

    /// <summary>
    /// Determines whether the specified expected view is the peek view.
    /// </summary>
    /// <param name="expectedViewName">Expected name of the view.</param>
    /// <param name="logError">if set to true [log error].</param>
    /// <returns>true if the current view is the expected view; otherwise, false.</returns>
    public static System.Boolean IsCurrentViewValid(System.String expectedViewName, System.Boolean logError = true) {
        var currentViewName = PeekView();
        var valid = currentViewName == expectedViewName;
        if(!valid && logError) {
            Core.LogHelper.Instance.Log("Invalid view.  Expected " + expectedViewName + " but found " + currentViewName);
        }
        return valid;
    }

    /// <summary>
    /// The collections popup shows only while marketing's collections and their popup are on.
    /// </summary>
    public static System.Boolean IsCollectionsPopupEnabled() {
        return Core.ServiceLocator.Instance.GetService<Model.IMarketingConfigurationManager>()?.ShowCollectionsPopUp ?? false;
    }

    public static System.Boolean IsCultureSpanish() {
        // This matches only the exact string "es-MX", case-sensitive. Other Spanish cultures
        // return false.
        return (Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IResourceBundleService>()?.Filter["culture"] ?? null) == "es-MX";
    }

    public static System.String GetDefaultCulture() {
        return Core.ServiceLocator.Instance.GetService<Rental.Model.IStoreManager>()?.GetDefaultCulture();
    }

    public static System.String GetOtherCulture() {
        return Core.ServiceLocator.Instance.GetService<Rental.Model.IStoreManager>()?.GetAlternateCulture();
    }

    public static System.Boolean GetCanSellUsedMovies() {
        return Core.ServiceLocator.Instance.GetService<Rental.Model.IStoreManager>()?.CanSellUsedMovies ?? false;
    }

    /// <summary>
    /// Gets the property value from the specified resource.
    /// </summary>
    /// <param name="resourceName">Name of the resource.</param>
    /// <param name="propertyName">Name of the property.</param>
    /// <returns>The property value or null if the property name is null or the property value was not found or was not defined.</returns>
    public static System.Object GetResourceProperty(System.String resourceName,System.String propertyName) {
        var resourceBundle = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IResourceBundleService>();
        if(resourceBundle == null) {
            return null;
        }
        var resource = resourceBundle.GetResource(resourceName);
        // A missing resource or property yields null.
        return resource?[propertyName] ?? null;
    }

    /// <summary>
    /// Gets the specified resource table.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>A collection of dictionaries containing the column data and index keyed by the column name.</returns>
    public static System.Collections.Generic.List<System.Collections.Generic.Dictionary<System.String, System.Object>> GetResourceTable(System.String name) {
        // Each row becomes a dictionary keyed by the column's name attribute. Values stay strings
        // unless the column has a type attribute that resolves to a type. With no node or rows the
        // result is null. A row without columns is skipped.
        var node = Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IResourceBundleService>().GetXml(name);
        if(node == null) return null;
        var rows = node.SelectNodes("row");
        if(rows == null) return null;
        var list = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<System.String, System.Object>>();
        foreach(var row in rows.Cast<System.Xml.XmlNode>()) {
            var columns = row.SelectNodes("column");
            if(columns == null) continue;
            var item = new System.Collections.Generic.Dictionary<System.String, System.Object>();
            foreach(var columnNode in columns.Cast<System.Xml.XmlNode>()) {
                var key = columnNode.GetAttributeValue<System.String>("name");
                System.Object value = columnNode.GetNodeValue<System.String>(System.String.Empty);
                var conversionName = columnNode.GetAttributeValue<System.String>("type");
                if(!System.String.IsNullOrEmpty(conversionName)) {
                    var t = conversionName.ToType();
                    if(t != null) {
                        value = Core.ConversionHelper.ChangeType(value,t);
                    }
                }
                // A repeated column name in one row overwrites the earlier value.
                item[key] = value;
            }
            list.Add(item);
        }
        return list;
    }
    
    public static Brarito.Rental.Model.KioskClientService.Session.SessionType AnalyticsSessionTypeToKioskClientServiceSessionType(Brarito.KioskEngine.ComponentModel.AnalyticsSessionType analyticsSessionType) {
        Brarito.Rental.Model.KioskClientService.Session.SessionType clientSessionType = Brarito.Rental.Model.KioskClientService.Session.SessionType.Unknown;
        switch(analyticsSessionType) {
        case Brarito.KioskEngine.ComponentModel.AnalyticsSessionType.PersonalizedOffers:
            clientSessionType = Brarito.Rental.Model.KioskClientService.Session.SessionType.PersonalizedOffers;
            break;
        case Brarito.KioskEngine.ComponentModel.AnalyticsSessionType.Search:
            clientSessionType = Brarito.Rental.Model.KioskClientService.Session.SessionType.Search;
            break;
        case Brarito.KioskEngine.ComponentModel.AnalyticsSessionType.Browse:
            clientSessionType = Brarito.Rental.Model.KioskClientService.Session.SessionType.Browse;
            break;
        // Unknown maps to PersonalizedOffers, not Unknown. Any value not listed here stays
        // Unknown.
        case Brarito.KioskEngine.ComponentModel.AnalyticsSessionType.Unknown:
            clientSessionType = Brarito.Rental.Model.KioskClientService.Session.SessionType.PersonalizedOffers;
            break;
        }

        return clientSessionType;
    }

    /// <summary>
    /// This is the single location where the starting of analytic sessions and sending of them are initiated.
    /// </summary>
    /// <param name="userTriggerAction">The user trigger action.</param>
    /// <param name="sessionType">Type of the session.</param>
    public static void StartUserInteraction(Brarito.Rental.Model.Session.ISessionStartTriggerAction userTriggerAction,Brarito.KioskEngine.ComponentModel.AnalyticsSessionType sessionType = KioskEngine.ComponentModel.AnalyticsSessionType.Browse) {
        Core.LogHelper.Instance.Log($"OrchestrationService.StartUserInteraction - Session Type: {sessionType},  user trigger action: {userTriggerAction}");
        // The client-service session is started only before the first user interaction. Later
        // triggers are only recorded on the session, so one kiosk session never gets a second
        // client session.
        if (Session.Session.Instance != null)
        {
            if (Session.Session.Instance?.HasReceivedUserInteraction == false)
            {
                Core.ServiceLocator.Instance.GetService<Rental.Model.KioskClientService.IKioskClientService>()?.Session?.Start(AnalyticsSessionTypeToKioskClientServiceSessionType(sessionType));
            }
            Session.Session.Instance?.SessionStartTriggerActions?.Add(userTriggerAction);
        }

        var sessionService = Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IShoppingSessionService>();

        //Start() will return true if the session is not already started and if the session has not expired beginning a new user interaction.
        //The existing shopping session may still be ongoing, thus the purpose of not starting a new analytic session is to keep
        //any in progress events associated to the existing shopping session.  Since the analytics component no longer requires an analytics session
        //id to add an event, any events that are added will then be associated to the existing session.
        if(sessionService.StartUserInteraction() == false) {
            Core.LogHelper.Instance.Log("OrchestrationService.StartUserInteraction - session already started");
            return;
        }
        var session = sessionService.GetCurrentSession();
        if(session != null) {
            // Unknown is left as Unknown here. The client-service mapping in
            // AnalyticsSessionTypeToKioskClientServiceSessionType sends Unknown to
            // PersonalizedOffers instead, so the two services can record different types for one
            // session.
            Rental.Model.Analytics.AnalyticsConstants.SessionType applicationAnalyticsSessionType = Rental.Model.Analytics.AnalyticsConstants.SessionType.Unknown;

            if(sessionType == KioskEngine.ComponentModel.AnalyticsSessionType.Browse) {
                applicationAnalyticsSessionType = Rental.Model.Analytics.AnalyticsConstants.SessionType.Browse;
            }
            else if(sessionType == KioskEngine.ComponentModel.AnalyticsSessionType.Search) {
                applicationAnalyticsSessionType = Rental.Model.Analytics.AnalyticsConstants.SessionType.Search;
            }
            else if(sessionType == KioskEngine.ComponentModel.AnalyticsSessionType.PersonalizedOffers) {
                applicationAnalyticsSessionType = Rental.Model.Analytics.AnalyticsConstants.SessionType.PersonalizedOffers;
            }

            var analyticsService = Core.ServiceLocator.Instance.GetService<Rental.Model.Analytics.IAnalyticsService>();
            // Start must come before AddView and AddQueuedViewEvents, so the current view and
            // queued events attach to this new analytics session.
            analyticsService?.Start(session.Id.ToString(),applicationAnalyticsSessionType);
            analyticsService?.AddView(ViewService?.GetCurrentViewAnalyticsName());
            analyticsService?.AddQueuedViewEvents();
        }

        Rental.Services.Session.Session.Instance.BrowseState.EnableBrowseMessagePopup = Rental.Services.Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBrowseMessagePopup;
        Rental.Services.Session.Session.Instance.BrowseState.BrowseMessagePopupDuration = Rental.Services.Configuration.Configuration.Instance.KioskSession.MarketingGeneral.BrowseMessagePopupDuration;
        // ShowBrowseMessagePopup is seeded from the enable flag, so each new interaction shows the
        // popup again only when it is enabled.
        Rental.Services.Session.Session.Instance.BrowseState.ShowBrowseMessagePopup = Rental.Services.Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBrowseMessagePopup;

        // The refresh result is ignored, and its exceptions are swallowed and logged inside
        // RentalRefreshIfNeeded. A failed refresh never stops the session from starting.
        RentalRefreshIfNeeded();

        //Always update DUAL title info on the start of a session (new user interaction)
        Rental.Model.KioskClientService.IKioskClientService kioskClientService = Core.ServiceLocator.Instance.GetService<Rental.Model.KioskClientService.IKioskClientService>();
        Rental.Model.IConfiguration configuration = Core.ServiceLocator.Instance.GetService<Rental.Model.IConfiguration>();
        KioskEngine.ComponentModel.IViewService viewService = Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>();
        if (kioskClientService?.Kiosk?.HasDual == true &&
            configuration != null &&
            configuration.KioskSession.Browse.ShowDualInStock &&
            viewService != null)
        {
            // UpdateTitles on the DUAL client runs off the UI thread. The continuation is
            // scheduled on the view service's UI scheduler because
            // BrowseViewController.UpdateTitles touches the screen. TaskContinuationOptions.None
            // means it runs even when the background update faulted.
            System.Threading.Tasks.Task.Run(() =>
            {
                kioskClientService?.Dual?.UpdateTitles();
            }).ContinueWith(task => {
                Rental.Services.Controllers.BrowseViewController.UpdateTitles();
            },
                    System.Threading.CancellationToken.None,
                    System.Threading.Tasks.TaskContinuationOptions.None,
                    viewService.UITaskScheduler
                );
        }
    }

    public static void AnalyticsAddLoggedInCustomerProfileNumber(System.String customerProfileNumber) {
        AnalyticsService?.AddSessionProperty("LoggedInCustomerProfileNumber",customerProfileNumber);
    }

    /// <summary>
    /// Removes the specified timer.
    /// </summary>
    /// <param name="timerName">Name of the timer.</param>
    public static void RemoveTimer(System.String timerName) {
        Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITimerService>()?.RemoveTimer(timerName);
    }

    /// <summary>
    /// Sets the macro.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    public static void SetMacro(System.String name,System.String value) {
        var macroService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IMacroService>();
        if(macroService == null) {
            return;
        }
        macroService[name] = value;
    }

    /// <summary>
    /// Gets the macro.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>The macros value.</returns>
    public static System.String GetMacro(System.String name) {
        var macroService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IMacroService>();
        if(macroService == null) return null;
        return macroService[name];
    }

    /// <summary>
    /// Executes the specified script name and returns the script function result value.
    /// </summary>
    /// <param name="name">Name of the file.</param>
    /// <returns>A collection of script call results.</returns>
    public static System.Object[] ExecuteScript(System.String name) {
        var list = new System.Collections.Generic.List<System.Object>();
        var kernelService = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IKernelService>();
        if (kernelService != null) {
            var results = kernelService.ExecuteScript(name);
            if(results != null) {
                list.AddRange(results);
            }
        }
        return list.ToArray();
    }

    public static void SuspendIdleTimer(System.String idleTimerName = null) {
        var timer = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>()?.GetIdleTimer(idleTimerName);
        if(timer == null) {
            return;
        }
        timer.Suspend();
    }

    public static void ResetIdleTimer(System.String idleTimerName) {
        var timer = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>()?.GetIdleTimer(idleTimerName);
        if(timer == null) {
            return;
        }
        timer.Reset();
    }

    public static void ResumeIdleTimer(System.String idleTimerName) {
        var timer = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>()?.GetIdleTimer(idleTimerName);
        if(timer == null) {
            return;
        }
        timer.Resume();
    }

    public static void StopIdleTimer(System.String idleTimerName) {
        var timer = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>()?.GetIdleTimer(idleTimerName);
        if(timer == null) {
            return;
        }
        timer.Stop();
    }
    
    public static void StartIdleTimer(System.String idleTimerName,System.Boolean reset = false) {
        var timer = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>()?.GetIdleTimer(idleTimerName);
        // Start comes before Reset, so a requested reset restarts the countdown from the full
        // timeout.
        timer?.Start();
        if(reset) {
            timer?.Reset();
        }
    }

    public static Brarito.KioskEngine.ComponentModel.IIdleTimer GetIdleTimer(string idleTimerName) {
        return Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>()?.GetIdleTimer(idleTimerName);
    }

    public static Brarito.KioskEngine.ComponentModel.IIdleTimer CreateIdleTimer(string idleTimerName) {
        var service = Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>();
        var timer = service?.GetIdleTimer(idleTimerName);
        if(timer == null) {
            // An existing timer is reused, so creating one under an existing name never makes a
            // duplicate.
            timer = service?.CreateIdleTimer(idleTimerName);
        }
        return timer;
    }

    /// <summary>
    /// Starts the idle timer.
    /// </summary>
    /// <param name="timeOutTime">The time out time.</param>
    /// <param name="idleTimerRoutine">The idle timer routine.</param>
    /// <param name="idleTimerName">Name of the idle timer.</param>
    public static void StartIdleTimer(System.Int32 timeOutTime,System.Action idleTimerRoutine,System.String idleTimerName = null) {
        // A null name is passed through to the idle timer service, which resolves the lookup and
        // creation.
        var timer = GetIdleTimer(idleTimerName) ?? CreateIdleTimer(idleTimerName);
        timer?.Initialize(timeOutTime,idleTimerRoutine);
        timer?.Start();
    }

    /// <summary>
    /// Removes the idle timer.
    /// </summary>
    /// <param name="idleTimerName">Name of the idle timer.</param>
    public static void RemoveIdleTimer(System.String idleTimerName) {
        Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>()?.RemoveIdleTimer(idleTimerName);
    }

    /// <summary>
    /// Returns false if tts is not enabled.
    /// </summary>
    public static System.Boolean TTSEnabled {
        get {
            var ttsService = Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITextToSpeechService>();
            if(ttsService == null) {
                return false;
            }
            return ttsService.TTSEnabled;
        }
    }

    public static void StartTimer(System.String name) {
        var timer = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITimerService>()?.GetTimer(name);
        timer?.Start();
    }

    public static void StopTimer(System.String timerName) {
        var timer = Core.ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.ITimerService>()?.GetTimer(timerName);
        timer?.Stop();
    }

    /// <summary>
    /// Determines whether this instance is a giftcard.
    /// </summary>
    /// <returns>true if  is gift card</returns>
    public static System.Boolean IsGiftCard() {
        var trackData = Session.Session.Instance?.TrackData;
        return trackData?.CardType == Core.CardType.GiftCard;
    }

    public static System.Boolean DoesShoppingCartContainAllReservedBarcodes() {
        bool result = true;
        Rental.Model.ShoppingCart.IRentalShoppingCart shoppingCart = Core.ServiceLocator.Instance.GetService<Rental.Model.ShoppingCart.IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
        if(shoppingCart != null) {
            // Every missing reserved barcode is logged, not just the first. With no current cart
            // the check passes.
            var reservedBarcodes = Rental.Services.Controllers.ReservationFunctions.GetReservedBarcodesToVend(null);
            foreach(var eachBarcode in reservedBarcodes) {
                var found = shoppingCart.TitleItems.Any(x => x.Barcode == eachBarcode);
                if(!found) {
                    result = false;
                    Core.LogHelper.Instance.Log("Error: reserved barcode " + eachBarcode + " not found in shopping cart.");
                }
            }
        }
        return result;
    }

    public static void ShoppingCartCommit(System.String sessionId, System.String reason, System.Boolean shouldEndAndSave) {
        // Opt-in data is posted before the commit, whenever the feature is enabled.
        if(Rental.Services.Configuration.Configuration.Instance.ComingSoonOptInEnabled) {
            ComingSoonKioskOptIn();
        }
        var session = Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IShoppingSessionService>()?.GetSession(sessionId);
        session?.Commit(reason);
        // Without shouldEndAndSave the session stays open after the commit, for a later
        // ShoppingCartEndSession.
        if(shouldEndAndSave) {
            session?.End();
        }
    }
    
    public static void ShoppingCartEndSession(System.String sessionId) {
        var shoppingCartSession = Core.ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.IShoppingSessionService>().GetSession(sessionId);
        if(shoppingCartSession != null) {
            // A session that is still open when it is ended is first marked abandoned, so it is
            // not recorded as completed.
            if(shoppingCartSession.Status == KioskEngine.ComponentModel.ShoppingSessionStatus.Open) {
                shoppingCartSession.Abandon("Session was not properly ended; marking as abandoned.");
            }
            shoppingCartSession.End();
        }
    }
    public static void SendHealthServicesMinutesInMaintenanceModeStatistics(System.Int32 minutesInMaintenanceMode) {
        Core.ServiceLocator.Instance.GetService<Rental.Model.Health.IHealthServices>()?.EnqueueStatistic("MinutesInMaintenance", minutesInMaintenanceMode.ToString());
    }

    /// <summary>
    /// These properties resolve the service on every access and are never cached, so a
    /// re-registered service takes effect immediately.
    /// </summary>
    private static Brarito.KioskEngine.ComponentModel.IViewService ViewService => Core.ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.IViewService>();
    private static Rental.Model.Analytics.IAnalyticsService AnalyticsService => Core.ServiceLocator.Instance.GetService<Rental.Model.Analytics.IAnalyticsService>();
}
