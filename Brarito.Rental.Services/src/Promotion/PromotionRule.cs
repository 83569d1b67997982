/*
 * Builds a promotion rule from a loosely typed dictionary of string keys to values. The
 * constructor looks up each key named in Constants, turns the value into a string and, for typed
 * fields, parses it with TryParse. A missing or unparseable key leaves the field at its default,
 * except that title type and family fall back to 0 and the quantity bounds fall back to -1 and
 * 100000. Comma-separated values become lists of product ids or title types, and entries that fail
 * to parse are dropped.
 */
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Services.Promotion
{
    public class PromotionRule : Model.IPromotionRule
    {
        /// <summary>
        /// Names used as keys into the rule dictionary, plus the fixed strings that RedemptionRule
        /// and OfferAction may hold. These are static fields rather than const, so they can be
        /// reassigned at runtime.
        /// </summary>
        public class Constants
        {
            public static string Cart = "cart";
            public static string Product = "product";
            public static string BrowseMinimumQuantity = "browse_min_qty";

            public static string ItemAction = "item_action";
            public static string AddSequence = "add_sequence";
            public static string AskOnlyOnce = "ask_only_once";
            public static string ProductType = "product_type";
            public static string ProductFamily = "product_family";
            public static string ProductIdList = "product_id_list";
            public static string ExcludeIdList = "exclude_id_list";
            public static string ProductTypeList = "product_type_list";
            public static string MinimumQuantity = "min_qty";
            public static string MaximumQuantity = "max_qty";

            public static string RedemptionCode = "redemption_code";
            public static string RedemptionRule = "redemption_rule";
            public static string RedemptionAmount = "redemption_amount";

            public static string SatisfyCondition = "satisfy_condition";
            public static string OfferCondition = "offer_condition";
            public static string OfferLanguage = "offer_language";
            public static string OfferAction = "offer_action";
            public static string OfferMessageVersion = "offer_message_version";

            /// <summary>
            /// These four keys are PascalCase, unlike the snake_case keys above. Under the default
            /// comparer the dictionary must use exactly this spelling to match.
            /// </summary>
            public static string InCartPromoBodyMessage = "InCartPromoBodyMessage";
            public static string InCartPromoHeaderMessage = "InCartPromoHeaderMessage";
            public static string InCartPromoYesButton = "InCartPromoYesButton";
            public static string InCartPromoNoButton = "InCartPromoNoButton";

            /// <summary>
            /// Holds the same text as the ProductType key.
            /// </summary>
            public static string RedemptionRuleProductType = "product_type";
            public static string RedemptionRuleFixedAmount = "fixed_amount";
            public static string RedemptionRuleQuantityBasedAmount = "qty_based_amount";
            public static string RedemptionRulePostOfferFirstNight = "post_offer_first_night";
            public static string OfferActionBrowseFilter = "browse_filter";
            public static string OfferActionTitleMarketing = "title_marketing";
            }

        public string SatisfyCondition { get; set; } //Conditions:  browse, cart, product
        public string OfferCondition { get; set; }
        public RentalShoppingCartItemAction? Action { get; set; } //Actions:  add, remove
        public RentalShoppingCartItemSequence? Sequence { get; set; }
        public TitleType TitleType { get; set; } //Category of Title
        public TitleFamily TitleFamily { get; set; }

        /// <summary>
        /// Created as soon as the id-list key has a non-null value, so an empty string yields an
        /// empty list. A missing key leaves the list null.
        /// </summary>
        public List<long> IncludeProducts { get; set; }
        public List<long> ExcludeProducts { get; set; }
        /// <summary>
        /// Stays null unless at least one type entry parses, unlike the id lists, which are created
        /// before any entry is parsed.
        /// </summary>
        public List<TitleType> ProductTypes { get; set; }

        /// <summary>
        /// Defaults to -1 when the min_qty key is missing or unparseable. MaximumQuantity defaults
        /// to 100000 in the same way.
        /// </summary>
        public int MinimumQuantity { get; set; }
        public int MaximumQuantity { get; set; }
        public bool? AskOnlyOnce { get; set; } //Boolean to determine if we need ask the guest more then once to add the product/promotion

        public string RedemptionRule { get; set; }
        public string RedemptionAmount { get; set; } //Redemption Rule amount or calculation
        public string RedemptionCode { get; set; } //Offer Action:  TitleMarketing - Redemption Code needed to bring them back

        public string OfferLanguage { get; set; }
        public string OfferMessageVersion { get; set; }

        public string OfferAction { get; set; } // BrowseFilter, TitleMarketing
        public string InCartPromoHeaderMessage { get; set; }
        public string InCartPromoBodyMessage { get; set; }
        public string InCartPromoYesButton { get; set; }
        public string InCartPromoNoButton { get; set; }

        /// <summary>
        /// The rule must not be null. A key that is present with a null value throws on ToString
        /// for every field except the three comma lists, which use the null-conditional operator.
        /// </summary>
        public PromotionRule(Dictionary<string, object> rule)
        {
            object value;
            // bool.TryParse ignores case and surrounding whitespace, so "True" gives true, while
            // "yes" leaves AskOnlyOnce null.
            if (rule.TryGetValue(Constants.AskOnlyOnce, out value))
            {
                bool askOnlyOnce = false;
                if (bool.TryParse(value.ToString(), out askOnlyOnce))
                {
                    this.AskOnlyOnce = askOnlyOnce;
                }
            }

            // Text fields are copied as their ToString form without any checks, and each missing
            // key leaves its property null.
            if (rule.TryGetValue(Constants.InCartPromoHeaderMessage, out value))
            {
                this.InCartPromoHeaderMessage = value.ToString();
            }

            if (rule.TryGetValue(Constants.InCartPromoBodyMessage, out value))
            {
                this.InCartPromoBodyMessage = value.ToString();
            }

            if (rule.TryGetValue(Constants.InCartPromoYesButton, out value))
            {
                this.InCartPromoYesButton = value.ToString();
            }

            if (rule.TryGetValue(Constants.InCartPromoNoButton, out value))
            {
                this.InCartPromoNoButton = value.ToString();
            }

            if (rule.TryGetValue(Constants.OfferAction, out value))
            {
                this.OfferAction = value.ToString();
            }

            if (rule.TryGetValue(Constants.OfferLanguage, out value))
            {
                this.OfferLanguage = value.ToString();
            }

            if (rule.TryGetValue(Constants.OfferMessageVersion, out value))
            {
                this.OfferMessageVersion = value.ToString();
            }

            if (rule.TryGetValue(Constants.SatisfyCondition, out value))
            {
                this.SatisfyCondition = value.ToString();
            }

            if (rule.TryGetValue(Constants.OfferCondition, out value))
            {
                this.OfferCondition = value.ToString();
            }

            if (rule.TryGetValue(Constants.RedemptionCode, out value))
            {
                this.RedemptionCode = value.ToString();
            }

            if (rule.TryGetValue(Constants.RedemptionRule, out value))
            {
                this.RedemptionRule = value.ToString();
            }

            if (rule.TryGetValue(Constants.RedemptionAmount, out value))
            {
                this.RedemptionAmount = value.ToString();
            }

            RentalShoppingCartItemAction itemAction;
            if (rule.TryGetValue(Constants.ItemAction, out value))
            {
                // This Enum.TryParse overload is case-sensitive and also accepts numeric strings,
                // so "7" parses even when no member has the value 7. An unparseable value leaves
                // Action null.
                if (Enum.TryParse<RentalShoppingCartItemAction>(value.ToString(), out itemAction))
                {
                    this.Action = itemAction;
                }
            }

            RentalShoppingCartItemSequence sequence;
            if (rule.TryGetValue(Constants.AddSequence, out value))
            {
                if (Enum.TryParse<RentalShoppingCartItemSequence>(value.ToString(), out sequence))
                {
                    this.Sequence = sequence;
                }
            }

            // The local starts at 0, and a failed TryParse also writes 0 to it. A missing key and
            // an unparseable value therefore both give a TitleType of 0.
            TitleType titleType = 0;
            if (rule.TryGetValue(Constants.ProductType, out value))
            {
                Enum.TryParse<TitleType>(value.ToString(), out titleType);
            }
            this.TitleType = titleType;

            // Same fallback as the title type: a missing or unparseable family gives 0.
            TitleFamily titleFamily = 0;
            if (rule.TryGetValue(Constants.ProductFamily, out value))
            {
                Enum.TryParse<TitleFamily>(value.ToString(), out titleFamily);
            }
            this.TitleFamily = titleFamily;

            if (rule.TryGetValue(Constants.ProductIdList, out value))
            {
                var products = value?.ToString();
                if (products != null)
                {
                    // Entries are not trimmed, but long.TryParse accepts surrounding whitespace.
                    // For example, "12, 34,x" gives [12, 34], with x skipped and duplicates kept.
                    var lstProducts = new List<string>(products.Split(','));
                    this.IncludeProducts = new List<long>();
                    lstProducts.ForEach(x =>
                    {
                        long productId = 0;
                        if (long.TryParse(x, out productId))
                        {
                            this.IncludeProducts.Add(productId);
                        }
                    });
                }
            }

            if (rule.TryGetValue(Constants.ExcludeIdList, out value))
            {
                var products = value?.ToString();
                if (products != null)
                {
                    // Parsed the same way as the included ids.
                    var lstProducts = new List<string>(products.Split(','));
                    this.ExcludeProducts = new List<long>();
                    lstProducts.ForEach(x =>
                    {
                        long productId = 0;
                        if (long.TryParse(x, out productId))
                        {
                            this.ExcludeProducts.Add(productId);
                        }
                    });
                }
            }

            if (rule.TryGetValue(Constants.ProductTypeList, out value))
            {
                var products = value?.ToString();
                // An empty string is skipped here, so ProductTypes stays null.
                if (!string.IsNullOrEmpty(products))
                {
                    foreach (var prod in products.Split(','))
                    {
                        // Reuses the titleType local from above. TitleType was already assigned,
                        // so this does not change it.
                        if (Enum.TryParse<TitleType>(prod, out titleType))
                        {
                            if (this.ProductTypes == null) { this.ProductTypes = new List<TitleType>(); }
                            this.ProductTypes.Add(titleType);
                        }
                    }
                }
            }

            // The default is set before the lookup, so the parse only replaces it on success. For
            // example, "3" gives 3, while "three" keeps -1.
            this.MinimumQuantity = -1;
            if (rule.TryGetValue(Constants.MinimumQuantity, out value))
            {
                int min = 0;
                if (int.TryParse(value.ToString(), out min))
                {
                    this.MinimumQuantity = min;
                }
            }

            // Uses the same default-then-parse pattern as MinimumQuantity. For example, "abc"
            // keeps 100000.
            this.MaximumQuantity = 100000;
            if (rule.TryGetValue(Constants.MaximumQuantity, out value))
            {
                int max = 0;
                if (int.TryParse(value.ToString(), out max))
                {
                    this.MaximumQuantity = max;
                }
            }
        }
    }
}
