/*
 * Builds the detail screen for one Starz subscription offer and routes its buttons. ConfigureView
 * creates a fresh view model, fills its text, layout control and button visibility, wires the four
 * button commands and optional speech, and only then binds it to the view. Whether the offer is
 * already in the current rental cart decides which buttons and legal texts appear, and also what
 * the accept button does: it returns to the cart or browse screen, or starts sign-up. The handlers
 * read the view model back through GetViewModel, so they only act while this screen's model is
 * current.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Starz;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.Rental.Services.Controllers
{
    public class StarzOfferDetailViewController : BaseViewController
    {
        internal static void ConfigureView(IStarzSubscriptionProduct starzSubscriptionProduct)
        {
            FrameworkElement view;

            // A null view user control skips all setup, including the idle timer calls.
            if ((view = GetViewUserControl()) != null)
            {
                // The idle timer is stopped during setup and restarted once the model is bound.
                StopIdleTimer();
                var starzOfferDetailViewModel = new StarzOfferDetailViewModel { StarzSubscriptionProduct = starzSubscriptionProduct };
                ConfigureTextAndButtons(starzOfferDetailViewModel);
                ConfigureActions(starzOfferDetailViewModel);
                ConfigureTTS(starzOfferDetailViewModel);
                // The DataContext is assigned last, so bindings first see a model that already has
                // its text, commands and speech factory.
                view.DataContext = starzOfferDetailViewModel;
                StartIdleTimer();
            }
        }

        /// <summary>
        /// Chooses the offer layout, then copies the product's texts into the view model and sets
        /// button text and visibility from the cart state.
        /// </summary>
        private static void ConfigureTextAndButtons(StarzOfferDetailViewModel starzOfferDetailViewModel)
        {
            // Runs before the Resources lookups below, so those reads see the UI culture it
            // establishes.
            SetCurrentUICulture();

            UserControl offerUserControl = null;

            // The null-conditional chain lets a missing model or product fall through to the
            // default branch instead of throwing here.
            switch (starzOfferDetailViewModel?.StarzSubscriptionProduct?.SubscriptionId)
            {
                case StarzSubscriptionProductConstants.ProductNames.StarzOffer1:
                case StarzSubscriptionProductConstants.ProductNames.StarzOffer2:
                case StarzSubscriptionProductConstants.ProductNames.StarzOffer3:
                    offerUserControl = new StarzOfferDetailSingleColumnUserControl();
                    break;
                case StarzSubscriptionProductConstants.ProductNames.StarzOffer4:
                    offerUserControl = new StarzOfferDetailTwoColumnsUserControl();
                    break;
                default:
                    // An unknown or null SubscriptionId is only logged, and OfferUserControl is
                    // left null.
                    LogHelper.Instance.Log($"Error: Unable to find user control for Starz Offer: {starzOfferDetailViewModel?.StarzSubscriptionProduct?.SubscriptionId}");
                    break;
            }

            starzOfferDetailViewModel.OfferUserControl = offerUserControl;

            // Evaluates to false when the cart service or current cart is missing.
            var isStarzOfferProductInCart = ServiceLocator.Instance
                .GetService<IRentalShoppingCartService>()?
                .CurrentRentalShoppingCart?
                .HasSubscriptionItem(starzOfferDetailViewModel.StarzSubscriptionProduct) ?? false;

            // No buttons should show a legal text when viewing this screen from a shopping cart, since the user
            // has already agreed to the legal terms outside of their cart prior to first adding this Starz Offer.
            starzOfferDetailViewModel.AcceptButtonLegalText = isStarzOfferProductInCart ? null : Resources.starz_offer_accept_button_legal_text;
            starzOfferDetailViewModel.NotReadyYetText = isStarzOfferProductInCart ? null : Resources.starz_offer_not_ready_yet;
            starzOfferDetailViewModel.ScanQRCodeButtonText = isStarzOfferProductInCart ? null : Resources.starz_offer_scan_qr_code;
            // When the offer is already in the cart, the QR button, the first terms button and the
            // back button are collapsed and the second terms button shows. When it is not, the
            // reverse applies.
            starzOfferDetailViewModel.ScanQRCodeButtonVisibility = isStarzOfferProductInCart ? Visibility.Collapsed : Visibility.Visible;
            starzOfferDetailViewModel.TermsButton1Text = Resources.starz_offer_terms_button_1_text;
            starzOfferDetailViewModel.TermsButton2Text = Resources.starz_offer_terms_button_2_text;
            starzOfferDetailViewModel.TermsButton1Visibility = isStarzOfferProductInCart ? Visibility.Collapsed : Visibility.Visible;
            starzOfferDetailViewModel.TermsButton2Visibility = isStarzOfferProductInCart ? Visibility.Visible : Visibility.Collapsed;
            starzOfferDetailViewModel.BackButtonText = Resources.back_button.ToUpper();
            starzOfferDetailViewModel.BackButtonVisibility = isStarzOfferProductInCart ? Visibility.Collapsed : Visibility.Visible;

            // From here on the product is read without null checks, so callers need to pass a
            // non-null product.
            starzOfferDetailViewModel.TitleText = starzOfferDetailViewModel.StarzSubscriptionProduct.TitleText;
            starzOfferDetailViewModel.TitleClause2Text = starzOfferDetailViewModel.StarzSubscriptionProduct.TitleClause2Text;
            starzOfferDetailViewModel.TitleClause3Text = starzOfferDetailViewModel.StarzSubscriptionProduct.TitleClause3Text;
            starzOfferDetailViewModel.SubtitleText = starzOfferDetailViewModel.StarzSubscriptionProduct.SubtitleText;
            starzOfferDetailViewModel.SubtitleAsteriskText = starzOfferDetailViewModel.StarzSubscriptionProduct.SubtitleAsteriskText;
            starzOfferDetailViewModel.SubtitleClause2Text = starzOfferDetailViewModel.StarzSubscriptionProduct.SubtitleClause2Text;
            starzOfferDetailViewModel.Subtitle2Text = starzOfferDetailViewModel.StarzSubscriptionProduct.Subtitle2Text;
            // The second subtitle is collapsed when its text is null or empty.
            starzOfferDetailViewModel.Subtitle2Visibility = !string.IsNullOrEmpty(starzOfferDetailViewModel.StarzSubscriptionProduct.Subtitle2Text) ? Visibility.Visible : Visibility.Collapsed;

            starzOfferDetailViewModel.Bullet1Text1 = starzOfferDetailViewModel.StarzSubscriptionProduct.Bullet1Text1;
            // ® style symbol
            starzOfferDetailViewModel.RegisteredTrademarkSymbol = starzOfferDetailViewModel.StarzSubscriptionProduct.RegisteredTrademarkSymbolBullet;
            starzOfferDetailViewModel.Bullet1Text2 = starzOfferDetailViewModel.StarzSubscriptionProduct.Bullet1Text2;
            starzOfferDetailViewModel.Bullet2Text = starzOfferDetailViewModel.StarzSubscriptionProduct.Bullet2Text;
            starzOfferDetailViewModel.Bullet3Text = starzOfferDetailViewModel.StarzSubscriptionProduct.Bullet3Text;

            // The left and right column texts are copied whichever layout control was chosen
            // above.
            starzOfferDetailViewModel.LeftTitleText = starzOfferDetailViewModel.StarzSubscriptionProduct.LeftTitleText;
            starzOfferDetailViewModel.RightTitleText = starzOfferDetailViewModel.StarzSubscriptionProduct.RightTitleText;
            starzOfferDetailViewModel.LeftSubtitleText = starzOfferDetailViewModel.StarzSubscriptionProduct.LeftSubtitleText;
            starzOfferDetailViewModel.RightSubtitleText = starzOfferDetailViewModel.StarzSubscriptionProduct.RightSubtitleText;
            starzOfferDetailViewModel.LeftSubtitle2Text = starzOfferDetailViewModel.StarzSubscriptionProduct.LeftSubtitle2Text;
            starzOfferDetailViewModel.RightSubtitle2Text = starzOfferDetailViewModel.StarzSubscriptionProduct.RightSubtitle2Text;

            // In the cart, a fixed resource string replaces the product's own accept button text.
            starzOfferDetailViewModel.AcceptButtonText = isStarzOfferProductInCart ? Resources.starz_offer_accept_button_text_already_in_cart : starzOfferDetailViewModel.StarzSubscriptionProduct.AcceptButtonText;

            starzOfferDetailViewModel.LegalText = starzOfferDetailViewModel.StarzSubscriptionProduct.LegalText;
        }

        /// <summary>
        /// Each command is registered with DynamicRouting against a static handler. The handlers
        /// find their data through GetViewModel rather than captured state.
        /// </summary>
        private static void ConfigureActions(StarzOfferDetailViewModel starzOfferDetailViewModel)
        {
            starzOfferDetailViewModel.AcceptButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), AcceptButtonCommand_Execute);
            starzOfferDetailViewModel.BackButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), BackButtonCommand_Execute);
            starzOfferDetailViewModel.ScanQRCodeButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), ScanQACodeButtonCommand_Execute);
            starzOfferDetailViewModel.TermsButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), TermsButtonCommand_Execute);
        }

        /// <summary>
        /// Sends the user back toward the cart if the offer is already there. Otherwise it starts
        /// sign-up directly for a logged-in session or opens the sign-in or sign-up dialog first.
        /// </summary>
        private static void AcceptButtonCommand_Execute()
        {
            ProcessWPFHit();

            var model = GetViewModel<StarzOfferDetailViewModel>();

            if (model != null)
            {
                // The cart membership is checked again at press time instead of reusing the flag
                // from setup.
                var isStarzOfferProductInCart = ServiceLocator.Instance
                    .GetService<IRentalShoppingCartService>()?
                    .CurrentRentalShoppingCart?
                    .HasSubscriptionItem(model.StarzSubscriptionProduct) ?? false;

                if (isStarzOfferProductInCart)
                {
                    AnalyticsService?.AddButtonPressEvent("StarzOfferViewInBagButton")
                        .AddData(ProductData.ToProductData(model.StarzSubscriptionProduct));

                    // Prefers unwinding to a shopping cart view on the stack and falls back to
                    // browse_view. If neither frame is found, the press logs analytics and does
                    // nothing else.
                    if (OrchestrationService.PeekViewFrameByName("shopping_cart_view", out int shoppingCartFrame) != null)
                    {
                        OrchestrationService.UnwindToSafe("shopping_cart_view", true, "StarzOfferDetailViewInBagButton");
                        return;
                    }
                    else if (OrchestrationService.PeekViewFrameByName("browse_view", out int browseFrame) != null)
                    {
                        OrchestrationService.UnwindToSafe("browse_view", true, "StarzOfferDetailViewInBagButton");
                        return;
                    }
                }
                else
                {
                    AnalyticsService?.AddButtonPressEvent("StarzOfferDetailAcceptButton")
                        .AddData(ProductData.ToProductData(model.StarzSubscriptionProduct));

                    // A missing session or personalization session counts as not logged in.
                    if (Session.Session.Instance?.PersonalizationSession?.IsLoggedIn ?? false)
                    {
                        StarzSignupService.StartStarzSignup(model.StarzSubscriptionProduct);
                    }
                    else
                    {
                        PersonalizationFunctions.ShowStarzSignInSignUpDialog(model.StarzSubscriptionProduct);
                    }
                }
            }
        }

        /// <summary>
        /// Shows a QR code popup for the offer. The image encodes OfferDetailsQRCodeURL, while
        /// DisplayQRCodeURL is the text shown beside it. Both must be non-empty.
        /// </summary>
        private static void ScanQACodeButtonCommand_Execute()
        {
            ProcessWPFHit();

            AnalyticsService?.AddButtonPressEvent("StarzOfferScanQRCodeButton");

            var starzOfferDetailViewModel = GetViewModel<StarzOfferDetailViewModel>();
            var displayUrl = starzOfferDetailViewModel?.StarzSubscriptionProduct?.DisplayQRCodeURL;
            var hyperlinkUrl = starzOfferDetailViewModel?.StarzSubscriptionProduct?.OfferDetailsQRCodeURL;

            if (!string.IsNullOrEmpty(displayUrl) && !string.IsNullOrEmpty(hyperlinkUrl))
            {
                // One local callback serves for both back and timeout, so either way the popup
                // ends with one step back in the view stack.
                void OnPopupClear()
                {
                    OrchestrationService.ViewGoBackSafe("QR Code Done");
                }

                // Yields null when the client service or its QR utilities are unavailable, and
                // that case takes the logging branch below.
                var qrCodeBitmap = ServiceLocator.Instance
                    .GetService<IKioskClientService>()?
                    .QRCodeUtilities?
                    .GetQRCodeImage(
                        hyperlinkUrl);

                if(qrCodeBitmap != null)
                {
                    MessagePopupViewController.ShowQRCodeDialog(
                        qrCodeImage: qrCodeBitmap,
                        url: displayUrl,
                        backAction: OnPopupClear,
                        timeOutAction: OnPopupClear);
                }
                else
                {
                    LogHelper.Instance.Log($"Unable to get Starz offer QR code image for url {hyperlinkUrl}");
                }
            }
            else
            {
                LogHelper.Instance.Log("Starz offer QR code url is null");
            }
        }
        
        /// <summary>
        /// Both terms buttons share this handler and open the subscriptions help.
        /// </summary>
        private static void TermsButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("StarzOfferTermsButton");
            HelpViewController.ShowSubscriptions();
        }

        private static void BackButtonCommand_Execute()
        {
            AnalyticsService?.AddButtonPressEvent("StarzOfferDetailBackButton");
            // Goes back exactly one view, unlike the accept path, which unwinds to a named frame.
            OrchestrationService.ViewGoBack("StarzOfferDetailView Back Button");
        }

        /// <summary>
        /// Installs a factory for the speech control only when text-to-speech is enabled. Otherwise
        /// OnGetSpeechControl is left unset.
        /// </summary>
        private static void ConfigureTTS(StarzOfferDetailViewModel starzOfferDetailViewModel)
        {
            var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();

            if (textToSpeechService?.TTSEnabled == true && starzOfferDetailViewModel != null)
            {
                starzOfferDetailViewModel.OnGetSpeechControl = () =>
                {
                    // The control is named after the view on top of the stack at the moment the
                    // factory runs.
                    ISpeechControl speechControl = new SpeechControl { Name = $"tts_{OrchestrationService.PeekView()}" };
                    // One looping intro part with pauses of 250 before and 5000 after each pass.
                    ISpeechPart speechPart = new SpeechPart { Name = "Intro", Loop = true, StartPause = 250, EndPause = 5000 };

                    // Rewrites abbreviations for speech. For example "9.99/Mo plan" becomes "9.99
                    // per Mo plan", and "1 Mo free" becomes "1 Month free" because " Mo " matches
                    // only between spaces. Replace is called on the input directly, so each string
                    // passed in must be non-null.
                    Func<string, string> makeTextSpeakable = (source) =>
                    {
                        return source
                        .Replace("/", " per ")
                        .Replace(" Mo ", " Month ")
                        .Replace("add’l", "additional");
                    };

                    // Refresh clears the part and rebuilds its texts and key bindings from the
                    // view model's current values each time it runs.
                    speechPart.Refresh = () =>
                    {
                        speechPart.Clear();
                        speechPart.Texts.Add(new TextPart { Text = $"Starz Subscription offer: {makeTextSpeakable(starzOfferDetailViewModel.TitleText)}" });
                        speechPart.Texts.Add(new TextPart { Text = starzOfferDetailViewModel.SubtitleText });
                        speechPart.Texts.Add(new TextPart { Text = starzOfferDetailViewModel.Subtitle2Text });
                        speechPart.Texts.Add(new TextPart { Text = $"Subscription details: {makeTextSpeakable(starzOfferDetailViewModel.Bullet1Text1)}" });
                        speechPart.Texts.Add(new TextPart { Text = makeTextSpeakable(starzOfferDetailViewModel.RegisteredTrademarkSymbol) });
                        speechPart.Texts.Add(new TextPart { Text = makeTextSpeakable(starzOfferDetailViewModel.Bullet1Text2) });
                        speechPart.Texts.Add(new TextPart { Text = makeTextSpeakable(starzOfferDetailViewModel.Bullet2Text) });
                        speechPart.Texts.Add(new TextPart { Text = makeTextSpeakable(starzOfferDetailViewModel.Bullet3Text) });
                        // This legal text is null when the offer is already in the cart, and it is
                        // added without rewriting.
                        speechPart.Texts.Add(new TextPart { Text = starzOfferDetailViewModel.AcceptButtonLegalText });
                        speechPart.Texts.Add(new TextPart { Text = "To accept this subscription offer press ENTER" });
                        speechPart.Texts.Add(new TextPart { Text = "To go back to the previous screen press CANCEL" });
                        speechPart.Texts.Add(new TextPart { Text = "For terms and conditions press 1" });
                        speechPart.Texts.Add(new TextPart { Text = $"Legal footnote: {makeTextSpeakable(starzOfferDetailViewModel.LegalText)}" });
                        // The ENTER, CANCEL and 1 keys call the same handlers as the accept, back
                        // and terms buttons.
                        speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "ENTER", Action = () => AcceptButtonCommand_Execute() });
                        speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "CANCEL", Action = () => BackButtonCommand_Execute() });
                        speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "1", Action = () => TermsButtonCommand_Execute() });
                    };

                    speechControl.SpeechParts.Add(speechPart);

                    int i = 0;
                    // Numbers the parts from 0 in list order. With the single intro part, its
                    // Sequence is 0.
                    speechControl.SpeechParts.ForEach(x => x.Sequence = i++);

                    return speechControl;
                };
            }
        }

        /// <summary>
        /// The controller keeps no static fields, so there is nothing here to reset when the view
        /// closes.
        /// </summary>
        internal static void ClosingView()
        {
        }
    }
}
