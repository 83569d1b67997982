/*
 * Runs the Talronor view, which shows either a fixed kiosk-closing notice or a queued ad, and
 * records the ad impression when the view is left. IsTalronorAdAvailable fetches an ad into the
 * static _cachedAd. ConfigureTalronorView then builds the view model through GetAdImage, which
 * uses up that cached ad or fetches a new one, binds the model and starts the impression timing.
 * LeaveTalronorView later finds the same model by its view frame id, waits out any remaining
 * minimum display time and records the impression.
 */
using System;
using System.Windows;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.KioskClientService.Ads;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;

namespace Brarito.Rental.Services.Controllers
{
    public class TalronorViewController : BaseViewController
    {
        /// <summary>
        /// Holds the ad fetched by IsTalronorAdAvailable so the view shows that same ad instead of
        /// asking for another; it is used only once.
        /// </summary>
        private static IAd _cachedAd;

        public static void ConfigureTalronorView()
        {
            // When the vend-job callback returns true, the view navigates back at once, so no
            // model is built and no ad is used.
            if (OrchestrationService.InvokeIsVendJobCompletedCallback())
            {
                OrchestrationService.ViewGoBack("TALRONOR view  vend job completed.");
                return;
            }

            // With no user control nothing is configured, and any cached ad stays in _cachedAd.
            var userControl = GetViewUserControl();
            if (userControl != null)
            {
                // Called before the title resource is read, so the title follows the culture it
                // sets.
                OrchestrationService.SetCurrentUICulture();
                var talronorViewModel = new TalronorViewModel
                {
                    TitleText = Resources.talronor_title_text
                };

                GetAdImage(talronorViewModel);

                // The speech control is built only when the view asks for it, as one part holding
                // the title text read at that moment.
                talronorViewModel.ProcessGetSpeechControl = () =>
                {
                    var control = new SpeechControl();
                    var part = new SpeechPart();

                    part.Texts.Add(new TextPart
                    {
                        Text = talronorViewModel?
                            .TitleText
                    });

                    control.SpeechParts.Add(part);

                    return control;
                };

                userControl.DataContext = talronorViewModel;
                // The impression is started only after the model is bound; it is null for the
                // closing notice or when no ad was found, so nothing is timed then.
                talronorViewModel?.AdImpression?.Start();
            }
        }

        /// <summary>
        /// Fills the ad-related fields of the model, choosing the closing-notice layout when that
        /// setting is on and the queue ad otherwise.
        /// </summary>
        private static void GetAdImage(TalronorViewModel talronorViewModel)
        {
            if (Configuration.Configuration.Instance.KioskSession.MarketingGeneral.ShowKioskClosingTALRONOR)
            {
                // The closing notice has no ad, so no impression is recorded and LeaveTalronorView does
                // not wait.
                talronorViewModel.MinimumDisplayTime = 7000;
                talronorViewModel.AdImage = null;
                talronorViewModel.HeaderHeight = 192;
                talronorViewModel.AdImpression = null;
                
                talronorViewModel.ClosingLocationGridVisibility = Visibility.Visible;
                talronorViewModel.ClosingLocationDateText = "This location is\nclosing in the next two weeks";

                talronorViewModel.ClosingLocationText = "Visit movierentals.example \"find a kiosk\" for the next closest location OR\ncheck out our app to watch On Demand";
                return;
            }

            IAd adContent = null;

            // Taking the cached ad and clearing it means a later configuration fetches a new ad
            // rather than showing this one again.
            if (_cachedAd != null)
            {
                adContent = _cachedAd;
                _cachedAd = null;
            }
            else
            {
                adContent = GetAd(AdLocation.QueueTALRONOR);
            }

            // Only an IVistarAd is treated as video; video gets a 192 header height and anything
            // else, including no ad, gets 136.
            bool isVideoAd = (adContent is IVistarAd); //if not Imgae, then its a video
            // With no ad, or an ad with no MinimumDisplay, the model falls back to 3000 ms.
            talronorViewModel.MinimumDisplayTime = adContent?.MinimumDisplay ?? 3000;
            talronorViewModel.AdImage = adContent?.Image;
            talronorViewModel.HeaderHeight = isVideoAd ? 192 : 136;

            talronorViewModel.AdImpression = adContent == null ? null : new AdImpression
            {
                Ad = adContent,
                AdLocation = AdLocation.QueueTALRONOR
            };
        }

        /// <summary>
        /// Does nothing unless the frame, its view model and an impression ad all exist.
        /// </summary>
        public static void LeaveTalronorView(IViewFrameInstance viewFrameInstance)
        {
            if (viewFrameInstance != null)
            {
                TalronorViewModel talronorViewModel = GetViewModel<TalronorViewModel>(viewFrameInstance.Id);
                if (talronorViewModel != null)
                {
                    // leave this view post the MinimumDipslay time.
                    if (talronorViewModel.AdImpression?.Ad != null)
                    {
                        try
                        {
                            // Remaining wait is the ad's minimum minus time already shown: minimum
                            // 5000 and shown 3200 gives a 1800 ms wait, shown 6000 gives -1000 and
                            // no wait, and a null minimum counts as 0 so there is never a wait.
                            var millisecondDelay = (talronorViewModel.AdImpression.Ad.MinimumDisplay ?? 0) -
                                                   talronorViewModel.AdImpression.DisplayMilliseconds;
                            if (millisecondDelay > 0)
                            {
                                // If no timer service is registered, the wait is skipped and the
                                // impression is recorded right away.
                                ServiceLocator.Instance.GetService<ITimerService>()?.Wait(millisecondDelay);
                            }

                            // Any exception from the wait or the recording is logged and
                            // swallowed, so leaving the view goes on either way.
                            RecordAdImpression(talronorViewModel.AdImpression);

                            LogHelper.Instance.Log($"Leaving talronor_view.  Display duration: {talronorViewModel.AdImpression.DisplayMilliseconds}");
                        }
                        catch (Exception e)
                        {
                            LogHelper.Instance.Log($"Exception in TalronorViewController.LeaveTalronorView. {e}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The closing notice counts as available without fetching anything, since it needs no ad.
        /// </summary>
        public static bool IsTalronorAdAvailable()
        {
            if (Configuration.Configuration.Instance.KioskSession.MarketingGeneral.ShowKioskClosingTALRONOR)
                return true;

            // A fetched ad is kept for ConfigureTalronorView; calling this again replaces an ad that
            // has not yet been shown.
            _cachedAd = GetAd(AdLocation.QueueTALRONOR);
            return _cachedAd != null;
        }
    }
}
