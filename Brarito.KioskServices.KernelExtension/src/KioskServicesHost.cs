/*
 * Plugs the kiosk services into the engine when the kernel loads the extension, and guards bundle
 * switches. Load registers the proxies as services in the shared ServiceLocator. It then looks up
 * the queue and preference services and adds the message processors and preference pages only when
 * those services exist. CanSwitch asks the health and promotion proxies whether they are idle.
 * PreLoad, Reset, Activate and Deactivate return empty error lists and do nothing else.
 */
using System;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskServices.Proxy;
using Brarito.KioskServices.Proxy.ComponentModel;

namespace Brarito.KioskServices.KernelExtension
{
    /// <summary>
    /// Kernel extension host of the kiosk services: registers the proxies (031), the queue processors that send
    /// queued messages to the kiosk services and the preference pages; vetoes bundle switches while a proxy is
    /// busy.
    /// </summary>
    public class KioskServicesHost : IKernelExtensionHost
    {
        public IKernelExtension Extension { get; set; }

        public void Dispose()
        {
        }

        public bool CanSwitch(out ErrorList errors)
        {
            // The list is created before any check, so callers always get a non-null list, empty
            // when the switch is allowed.
            errors = new ErrorList();
            // The && short-circuits: when the health proxy reports busy, the promotion proxy is
            // not asked at all.
            bool result = ((HealthServicesProxy)HealthServicesProxy.Instance).CanSwitch() && ((PromotionServices)PromotionServices.Instance).CanSwitch();
            LogHelper.Instance.Log("KioskServices CanSwitch: {0}", result);
            // Exactly one error is added for a refused switch, whichever proxy was busy.
            if (!result)
                errors.Add(Error.NewError("KSH666", "Bundle Switch Error", "Can not switch while kiosk services are performing work."));
            return result;
        }

        public ErrorList PreLoad()
        {
            return new ErrorList();
        }

        public ErrorList Load()
        {
            LogHelper.Instance.Log("Kiosk Services Kernel Extension Load:");
            ServiceLocator locator = ServiceLocator.Instance;
            locator.AddStoreServices();
            locator.AddInventoryServices();
            locator.AddAuthenticationServices();
            locator.AddMarketingServices();
            // One service answers both names of the health reporting (the rental model's and the kiosk services').
            locator.AddService(typeof(IHealthServices), HealthServicesProxy.Instance);
            locator.AddService(typeof(Brarito.Rental.Model.Health.IHealthServices), HealthServicesProxy.Instance);
            locator.AddService(typeof(IPromotionServices), PromotionServices.Instance);
            // The same choice as the personalization page's live call box.
            locator.AddService(typeof(IPersonalizationServices), PersonalizationServicesProxySimulator.Instance.LiveCall
                ? (IPersonalizationServices)PersonalizationServicesProxy.Instance
                : PersonalizationServicesProxySimulator.Instance);
            // Unlike the shared Instance singletons registered above, a new ServiceProxy is
            // created on each call to Load.
            locator.AddService(typeof(IServiceProxy), new ServiceProxy());
            locator.AddService(typeof(IMerchantServices), MerchantServicesProxy.Instance);

            // A missing queue service is treated as null: the processors are then not registered
            // and no error is reported.
            IQueueService queueService = locator.GetService<IQueueService>();
            queueService?.RegisterMessageProcessorService(new DefaultMessageProcessorService());
            queueService?.RegisterMessageProcessorService(new SoftSyncMessageProcessorService());

            // Without a preference service the pages are skipped silently, and Load still returns
            // an empty list.
            IPreferenceService preferenceService = locator.GetService<IPreferenceService>();
            if (preferenceService != null)
            {
                // Each page gets its own key string, and every page here targets all devices.
                preferenceService.AddPreferencePage("KioskServices_General", "Remote Services\\Store Services", "Kiosk Services/General", PreferencePageTarget.AllDevices, new GeneralPreferencePage());
                preferenceService.AddPreferencePage("KioskServices_GiftCardAuth", "Remote Services\\Merchant Services", "Kiosk Services/Gift Card Authorization", PreferencePageTarget.AllDevices, new GiftCardAuthPreferencePage());
                preferenceService.AddPreferencePage("KioskServices_Inventory", "Remote Services\\Inventory Services", "Kiosk Services/Inventory Services", PreferencePageTarget.AllDevices, new InventoryServicesPreferencePage());
                preferenceService.AddPreferencePage("KioskServices_MarketingOptin", "Remote Services\\Marketing Optin Services", "Kiosk Services/Marketing Opt-in", PreferencePageTarget.AllDevices, new MarketingOptinPreferencesPage());
                preferenceService.AddPreferencePage("KioskServices_Personalization", "Remote Services\\Personalization Services", "Kiosk Services/Personalization", PreferencePageTarget.AllDevices, new PersonalizationGeneralPreferencePage());
                preferenceService.AddPreferencePage("KioskServices_PersonalizationUpdateAccount", "Remote Services\\Personalization Services", "Kiosk Services/Personalization Update Account", PreferencePageTarget.AllDevices, new PersonalizationUpdateAccountPreferencePage());
                preferenceService.AddPreferencePage("KioskServices_Promotion", "Remote Services\\Promotion Services", "Kiosk Services/Promotion Services", PreferencePageTarget.AllDevices, new PromotionServicesPreferencePage());
            }

            LogHelper.Instance.Log("...Loaded.");
            // Load always succeeds from the caller's view: nothing above adds to this list.
            return new ErrorList();
        }

        public ErrorList Reset()
        {
            return new ErrorList();
        }

        public ErrorList Activate()
        {
            return new ErrorList();
        }

        public ErrorList Deactivate()
        {
            return new ErrorList();
        }

        public void HandleHostCrash(Exception e)
        {
            // Only the fixed message is logged; the exception passed in is not written out.
            LogHelper.Instance.Log("Kiosk Services Kernel Extension Host Crash.");
        }

        /// <summary>
        /// The action is called on every call the kiosk services proxy makes (the router health follows it).
        /// </summary>
        public void RegisterCommunicationActivity(Action<object, EventArgs> action)
        {
            // The action is handed on to the kiosk services proxy singleton, so it stays attached
            // regardless of this host's lifecycle calls.
            KioskServicesProxy.Instance.RegisterCommunicationActivity(action);
        }
    }
}
