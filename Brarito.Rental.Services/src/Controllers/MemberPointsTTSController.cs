/*
 * Builds the spoken menu for the points redemption screen. AddSpeechParts stops the idle timer and
 * adds one speech part. That part's Refresh callback rebuilds its texts and key mappings from
 * MemberPointsLogic's model. PLUS n and MINUS n add or remove the nth cart item through
 * UpdatePointsInfo with a zero-based index, except 4K titles, which are announced as not
 * redeemable and left unchanged. Keys 8 and 9 read out the selected and unselected items, and
 * CANCEL and ENTER go to the logic's cancel and continue commands. Per-item actions are closures
 * that capture their item, index and logic, so each key acts on the item it was built for.
 */
using System;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.UI.ControllersLogic;
using Brarito.Rental.UI.Interfaces.Navigation;

namespace Brarito.Rental.Services.Controllers
{
    public class MemberPointsTTSController : BaseTTSController<MemberPointsTTSController, MemberPointsLogic>
    {
        /// <summary>
        /// Holds the name given to the single speech part this controller adds.
        /// </summary>
        private class TTSConstants
        {
            public const string PointsMenu = "PointsMenu";
        }

        public static void AddSpeechParts(ISpeechControl speechControl, MemberPointsLogic model)
        {
            StopIdleTimer();
            AddSpeechPartForPoints(speechControl, model);
        }

        /// <summary>
        /// Preferred members get the rentals text unchanged; every other tier gets a prefix, so "3
        /// rentals" becomes "You have 3 rentals".
        /// </summary>
        static string GetRentals(TierType memberTier, string rentals)
        {
            switch (memberTier)
            {
                default:
                    return $"You have {rentals}";

                case TierType.Preferred:
                    return rentals;
            }
        }

        /// <summary>
        /// These two mappings are added last in Refresh, after all per-item and list keys.
        /// </summary>
        private static void AddBaseEvents(ISpeechPart speechPart, MemberPointsLogic logic)
        {
            speechPart.Events.Add(new MapKeyPressToAction {KeyCode = "CANCEL", Action = () => logic.CancelButtonCommand_Execute()});
            speechPart.Events.Add(new MapKeyPressToAction {KeyCode = "ENTER", Action = () => logic.ContinueButtonCommand_Execute()});
        }

        /// <summary>
        /// The returned text is built when the key is pressed; cartIndex is the one-based number
        /// that is spoken and that the PLUS key uses.
        /// </summary>
        private static Func<string> CreateSelectedCartItemAction(int cartIndex, UI.Models.DisplayProductModel displayModel)
        {
            return () =>
            {
                if (IsCartItem4K(displayModel))
                {
                    return $"you cannot redeem 4 K titles. Item {cartIndex} title, {displayModel.Name}, cannot be redeemed.";
                }

                return $"you have selected item {cartIndex} title, {displayModel.Name} to redeem.";
            };
        }

        /// <summary>
        /// The list is read at speaking time, so it reflects the current selection. separatorName
        /// is empty before the first name and ", " after it, so names A, B, C give "A, B, C".
        /// </summary>
        private static Func<string> CreateSelectedCartItemsAction(MemberPointsLogic logic)
        {
            return () =>
            {
                string separatorName = "";
                string separatorValue = "";
                var productModels = logic.GetSelectedCartItems();
                foreach (var model in productModels)
                {
                    separatorValue = separatorValue + separatorName + model.Name;
                    if (separatorName == "")
                        separatorName = ", ";
                }

                // An empty selection gets its own sentence instead of a count of zero.
                if (productModels.Count == 0)
                    return "There are no selected items";

                return $"You have selected {productModels.Count} items as follows: {separatorValue}";
            };
        }

        /// <summary>
        /// Mirrors the selected-items text, using GetUnselectedCartItems; when nothing is left
        /// unselected, it says all items are selected.
        /// </summary>
        private static Func<string> CreateUnselectedCartItemsAction(MemberPointsLogic logic)
        {
            return () =>
            {
                string separatorName = "";
                string separatorValue = "";
                var productModels = logic.GetUnselectedCartItems();
                foreach (var model in productModels)
                {
                    separatorValue = separatorValue + separatorName + model.Name;
                    if (separatorName == "")
                        separatorName = ", ";
                }
                if (productModels.Count == 0)
                    return "All items have been selected.";
                return $"The {productModels.Count} items you have not selected are as follows: {separatorValue}";
            };
        }

        /// <summary>
        /// Data holds the cart title item, since the view controller stores the cart item there
        /// when it builds each tile.
        /// </summary>
        private static Model.KioskProduct.TitleType GetTitleType(UI.Models.DisplayProductModel displayModel)
        {
            return (displayModel.Data as Model.ShoppingCart.IRentalShoppingCartTitleItem).TitleType;
        }

        /// <summary>
        /// A null display model counts as not 4K.
        /// </summary>
        private static bool IsCartItem4K(UI.Models.DisplayProductModel displayModel)
        {
            return displayModel != null && GetTitleType(displayModel) == Model.KioskProduct.TitleType.FourKUhd;
        }
        /// <summary>
        /// index is zero-based and bAdd picks add or remove; for a 4K item, the action does
        /// nothing.
        /// </summary>
        private static Action CreateUpdatePointsAction(int index, MemberPointsLogic logic, bool bAdd, UI.Models.DisplayProductModel displayModel)
        {
            return () =>
            {
                if (!IsCartItem4K(displayModel))
                    logic.UpdatePointsInfo(index, bAdd);
            };
        }

        /// <summary>
        /// Used by keys 8 and 9, which only speak text and change nothing.
        /// </summary>
        private static readonly Action EmptyAction = () =>
        {
        };

        private static void AddSpeechPartForPoints(ISpeechControl speechControl, MemberPointsLogic logic)
        {
            var pointsModel = logic.GetModel();
            var displayProductModels = pointsModel.DisplayProductModels;
            // The list and count are captured once here, so every Refresh reuses them rather than
            // rereading the model.
            var pointsCartCount = displayProductModels?.Count ?? 0;

            var speechPart = new SpeechPart
            {
                Sequence = 1,
                Name = TTSConstants.PointsMenu,
                StartPause = 500
            };
            speechPart.Refresh = () =>
            {
                // Each Refresh starts by clearing the part and then rebuilds every text and
                // mapping below from current state.
                speechPart.Clear();

                speechPart.Texts.Add(new TextPart {Text = "Welcome to My Points. Your picks are on point."});
                speechPart.Texts.Add(new TextPart {Text = "To exit My Points, and go back to the previous screen, press CANCEL."});
                speechPart.Texts.Add(new TextPart {Text = pointsModel.PointsMessage});
                // The PLUS and MINUS instructions are spoken only when the cart has titles.
                if(pointsCartCount > 0)
                {
                    speechPart.Texts.Add(new TextPart { Text = "To redeem Points, select an item in your cart by, pressing PLUS, then the item number." });
                    speechPart.Texts.Add(new TextPart { Text = "To cancel a selection, pressing MINUS, then the item number." });
                }
                // Pluralizes on count: 1 gives "1 title", while 0 or 3 give "0 titles" and "3
                // titles".
                speechPart.Texts.Add(new TextPart { Text = $"Your cart has {pointsCartCount} title{(pointsCartCount != 1 ? "s" : "")}." });

                var count = 0;
                // The loop is skipped when DisplayProductModels is null, matching the count above,
                // which treats null as zero.
                if (displayProductModels != null)
                foreach (var displayModel in displayProductModels)
                {
                    // The counter is incremented before use, so keys are one-based: the first item
                    // maps to PLUS1 and MINUS1 and passes index 0 to UpdatePointsInfo.
                    count++;

                    speechPart.Texts.Add(new TextPart { Text = $"To redeem title {displayModel.Name}, press PLUS and number {count}." });
                    speechPart.Events.Add(new MapKeyPressToAction {
                        KeyCode = $"PLUS{count}",
                        Action = CreateUpdatePointsAction(count - 1, logic, true, displayModel),
                        ActionText = CreateSelectedCartItemAction(count, displayModel)
                    });
                    // MINUS uses fixed Text computed now instead of deferred ActionText; for a 4K
                    // item it says the item was never selected.
                    speechPart.Events.Add(new MapKeyPressToAction {
                        KeyCode = $"MINUS{count}",
                        Action = CreateUpdatePointsAction(count - 1, logic, false, displayModel),
                        Text = IsCartItem4K(displayModel) ? $"Item {count} title, {displayModel.Name} has not been selected." : $"Item {count} title, {displayModel.Name} is no longer selected.",
                    });
                }
                // Key 8 reads the selected list and key 9 the unselected list, both computed when
                // the key is pressed.
                speechPart.Events.Add(new MapKeyPressToAction {
                    KeyCode = "8",
                    Action = EmptyAction,
                    ActionText = CreateSelectedCartItemsAction(logic)
                });
                speechPart.Events.Add(new MapKeyPressToAction {
                    KeyCode = "9",
                    Action = EmptyAction,
                    ActionText = CreateUnselectedCartItemsAction(logic)
                });
                AddBaseEvents(speechPart, logic);
            };
            // The part is added once; its contents come only from Refresh.
            speechControl.SpeechParts.Add(speechPart);
        }
    }
}
