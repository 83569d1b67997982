/*
 * Sets up the member perks popup. It takes a tier from the given tier name and sets the title and
 * bullet texts for that tier. It then compares the tier with the one earned by this year's rental
 * count and builds a message: rentals needed to keep a higher tier, a top-of-the-ladder note, or
 * rentals needed to reach the next tier. It then wires a cancel command that goes back, sets
 * DataContext and hooks up text to speech. Nothing is done at all when the view user control is
 * missing.
 */
#region Using directive

using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Controllers;
using Brarito.Rental.UI.ControllersLogic;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System.Collections.ObjectModel;

#endregion

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// Controller class for MemberPerksPopup view
    /// </summary>
    public class MemberPerksPopupViewController : BaseViewController
    {
        /// <summary>
        /// ConfigureView function is used to set up the Member Perks Popup view
        /// </summary>
        /// <param name="perksInfo">
        /// Tier name and number of rentals in the current year of the member.
        /// </param>
        public static void ConfigureView(PerksPopupInfo perksInfo)
        {
            MemberPerksPopupViewModel viewModel = null;
            var memberPerkPopupView = GetViewUserControl();

            if (memberPerkPopupView != null)
            {
                StopIdleTimer();
                SetCurrentUICulture();
                // The existing view model is reused when there is one, otherwise a new one is
                // made.
                viewModel = GetViewModel<MemberPerksPopupViewModel>() ?? new MemberPerksPopupViewModel();

                // The (int)viewModel.MemberTier cast indexes this list, so its four entries are
                // read in TierType order. The RangeLimit values 0, 10, 20 and 50 match the
                // thresholds in GetTierIndex.
                var tiers = new PerksTiers {
                    new PerksTier { Title = Resources.perks_tier_title0, RangeLimit = 0 },
                    new PerksTier { Title = Resources.perks_tier_title1, RangeLimit = 10 },
                    new PerksTier { Title = Resources.perks_tier_title2, RangeLimit = 20 },
                    new PerksTier { Title = Resources.perks_tier_title3, RangeLimit = 50 }};

                // Matching ignores case; a null or unknown TierName falls to the base tier.
                switch (perksInfo.TierName?.ToLower())
                {
                    case "star":
                        viewModel.MemberTier = TierType.Star;
                        viewModel.Title = string.Format(Resources.perks_popup_title, Resources.perks_tier_title1);
                        viewModel.BulletPoints = new ObservableCollection<string>
                        {
                            Resources.perks_level1_message1, Resources.perks_level1_message2,
                            Resources.perks_level1_message3, Resources.perks_level1_message4
                        };
                        break;
                    case "superstar":
                        viewModel.MemberTier = TierType.Superstar;
                        viewModel.Title = string.Format(Resources.perks_popup_title, Resources.perks_tier_title2);
                        viewModel.BulletPoints = new ObservableCollection<string>
                        {
                            Resources.perks_level2_message1, Resources.perks_level2_message2,
                            Resources.perks_level2_message3, Resources.perks_level2_message4
                        };
                        break;
                    case "legend":
                        viewModel.MemberTier = TierType.Legend;
                        viewModel.Title = string.Format(Resources.perks_popup_title, Resources.perks_tier_title3);
                        viewModel.BulletPoints = new ObservableCollection<string>
                        {
                            Resources.perks_level3_message1, Resources.perks_level3_message2,
                            Resources.perks_level3_message3, Resources.perks_level3_message4
                        };
                        break;
                    default:
                        viewModel.MemberTier = TierType.Base;
                        viewModel.Title = Resources.perks_popup_level0_title;
                        viewModel.BulletPoints = new ObservableCollection<string>
                        {
                            Resources.perks_level0_message1, Resources.perks_level0_message2,
                            Resources.perks_level0_message3, Resources.perks_level0_message4
                        };
                        break;
                }

                int tallyMemberTierTypeIndex = (int)viewModel.MemberTier; // Mapping the title to proper index based on Member membership level
                int calculatedMemberTierTypeIndex = GetTierIndex(perksInfo.YearRentals); // Calculating member membership level based on number of rentals in a year
                // True when the tier from the name is above the tier earned by rentals; the higher
                // of the two indexes is then kept.
                var upgradeIndex = calculatedMemberTierTypeIndex < tallyMemberTierTypeIndex;
                calculatedMemberTierTypeIndex = upgradeIndex ? tallyMemberTierTypeIndex : calculatedMemberTierTypeIndex; // Set index based on the higher rank between the two membership level

                // GetNextLevelIndex ignores its rental argument and only adds one, capped at 3.
                var nextLevelIndex = GetNextLevelIndex(calculatedMemberTierTypeIndex, perksInfo.YearRentals);

                if (upgradeIndex)
                {
                    // For example, with the name's index at 2 and 12 rentals (earned index 1), the
                    // count is tiers[2].RangeLimit 20 - 12 = 8 rentals to keep that tier this
                    // year.
                    var limitCount = tiers[calculatedMemberTierTypeIndex].RangeLimit - perksInfo.YearRentals;
                    viewModel.NextLevelRentals = string.Format(Resources.perks_maintain_message,
                            tiers[calculatedMemberTierTypeIndex].Title, limitCount, System.DateTime.Now.Year);
                }
                else if (viewModel.MemberTier == TierType.Legend)
                {
                    // A Legend member whose rentals already earn that tier gets the top-of-ladder
                    // message instead of a count.
                    viewModel.NextLevelRentals = Resources.perks_snapshot_on_top;
                }
                else
                {
                    // For example, when the rentals-based index 1 wins at 12 rentals, the next
                    // index is 2 and the message asks for 20 - 12 = 8 more rentals this year.
                    var limitCount = tiers[nextLevelIndex].RangeLimit - perksInfo.YearRentals;
                    viewModel.NextLevelRentals = string.Format(Resources.perks_next_level, limitCount,
                            System.DateTime.Now.Year, tiers[nextLevelIndex].Title);
                }

                // Cancel leaves the popup through the orchestration service's go-back.
                viewModel.CancelButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(),
                    () => { OrchestrationService.ViewGoBackSafe("Member Perks popup Back", false); });
                viewModel.CancelButtonText = Resources.back_button;

                memberPerkPopupView.DataContext = viewModel;

                ConfigureTTS(viewModel);
                // Restarts the idle timer that was stopped at the start of configuration.
                StartIdleTimer(false);
            }
        }

        private static int GetNextLevelIndex(int index, uint yearRentals)
        {
            // Adds one to the tier index, capped at 3, the last entry in the tier list.
            int result = 0;
            result = index + 1;
            if (result > 3)
            {
                result = 3;
            }
            return result;
        }

        /// <summary>
        /// Boundaries run 9 to index 0, 10 to 1, 19 to 1, 20 to 2, 49 to 2 and 50 or more to 3.
        /// </summary>
        private static int GetTierIndex(uint rentals)
        {
            int index;
            if (rentals < 10)
            {
                // Base Tier
                index = 0;
            }
            else if (rentals < 20)
            {
                // Star Tier
                index = 1;
            }
            else if (rentals < 50)
            {
                // Superstar Tier
                index = 2;
            }
            else
            {
                index = 3; // Legend
            }

            return index;
        }

        /// <summary>
        /// Is called just before the view is about to close.
        /// </summary>
        /// <param name="perksInfo"></param>
        public static void ClosingView(PerksPopupInfo perksInfo)
        {
        }

        #region Configure Text to Speech 
        /// <summary>
        /// Method to configure text to speech behavior of this view
        /// </summary>
        private static void ConfigureTTS(MemberPerksPopupViewModel PerksModel)
        {
            var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            var viewUserControl = GetViewUserControl();
            // Speech is wired only when the service is present and enabled and the view exists;
            // otherwise ProcessGetSpeechControl is left untouched.
            if (textToSpeechService != null && textToSpeechService.TTSEnabled && viewUserControl != null)
            {
                // A function rather than the model is passed, so the speech control fetches the
                // current view model on every refresh.
                PerksModel.ProcessGetSpeechControl = () => MemberPerksPopupTTSController.GetSpeechControl(GetViewModel<MemberPerksPopupViewModel>);
            }
        }
        #endregion
    }
}
