/*
 * Holds the kiosk's current promotion and the rules of its in-cart offer. A code typed by the
 * customer is checked by a background call to the kiosk client service. The reply is packed into a
 * property bag and queued on the callback service, and ProcessPromoCodeValidationResult later
 * turns it into a typed result for the caller's saved callback. LoadInCartData picks one of three
 * built-in rule templates, fills in its {{VARIABLE}} placeholders, and stores the rules in
 * _inCartPromoRules and the template name in ApplicationState. The qualify, satisfy, pricing and
 * title-list methods re-read those rules, and the stored template name switches the offer flags on
 * or off. The Set*Promo methods build Promotion objects and hand them to SetPromotion, which also
 * updates the personalization service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Campaign;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Promotion;
using Brarito.Rental.Services.Session;

namespace Brarito.Rental.Services
{
  /// <summary>
  /// One object holds a single current promotion and a single in-cart rule set. Several members
  /// reach back through Instance, so these fields act as shared kiosk state rather than state of
  /// one caller.
  /// </summary>
  public class PromotionService : IPromotionService
  {
    /// <summary>
    /// Created by the Instance getter on its first read and returned by every later read.
    /// </summary>
    private static IPromotionService _instance;
    /// <summary>
    /// Only one callback is held at a time. A second ValidatePromoCodeOnServer call made before the
    /// first reply is processed replaces it, so both replies are then delivered to the newer
    /// callback.
    /// </summary>
    private Action<IPromoCodeValidationResult> _validatePromoCodeResultCallback;
    /// <summary>
    /// Raised when a background validation starts and lowered in that worker's final finally block,
    /// both through Interlocked because the worker runs on a thread-pool thread.
    /// </summary>
    private int m_working;
    /// <summary>
    /// The applied promotion; null means none. The NeedToShow* properties return false while this
    /// is set, so applying a promotion hides the in-cart prompts.
    /// </summary>
    private IPromotion _promotion;
    /// <summary>
    /// Raw rule dictionaries of the loaded template, parsed into PromotionRule objects each time
    /// they are read. The field stays null until LoadInCartData runs, and every reader in this
    /// class checks for null first.
    /// </summary>
    private List<Dictionary<string, object>> _inCartPromoRules;

    public static IPromotionService Instance
    {
      get
      {
        // The null check and assignment are not locked, so the first read decides which object
        // later reads return.
        if (_instance == null)
          _instance = (IPromotionService) new Brarito.Rental.Services.PromotionService();
        return _instance;
      }
    }

    public IPromotion GetPromotion()
    {
      return this._promotion;
    }

    /// <summary>
    /// The field is set before the service lookup, so a missing personalization service only skips
    /// mirroring the promo name and does not undo the change.
    /// </summary>
    public void SetPromotion(IPromotion promotion)
    {
      this._promotion = promotion;
      IPersonalizationService service = ServiceLocator.Instance.GetService<IPersonalizationService>();
      if (promotion != null)
      {
        // Returning here leaves _promotion already updated; only the personalization side is
        // skipped.
        if (service == null)
          return;
        service.SetSelectedPromo(promotion.Name);
      }
      else
      {
        if (service == null)
          return;
        service.ClearSelectedPromo();
      }
    }

    /// <summary>
    /// Has the same effect as SetPromotion(null): the field is cleared, and the personalization
    /// service, when present, is told to clear its selected promo.
    /// </summary>
    public void ClearPromotion()
    {
      this._promotion = (IPromotion) null;
      ServiceLocator.Instance.GetService<IPersonalizationService>()?.ClearSelectedPromo();
    }

    /// <summary>
    /// Returns at once. The result arrives later through ProcessPromoCodeValidationResult, which
    /// calls the callback saved here, so the callback must be stored before the work is queued.
    /// </summary>
    public void ValidatePromoCodeOnServer(string promoCode, Action<IPromoCodeValidationResult> promoCodeValidationResultCallback)
    {
      this._validatePromoCodeResultCallback = promoCodeValidationResultCallback;
      RemoteServiceCallback completeCallback = new RemoteServiceCallback(this.ProcessPromoCodeValidationResult);
      // The kiosk id is used as the store number. With no store manager the value is 0, which
      // still parses later, so the server is asked about store 0. An id above Int32.MaxValue, such
      // as 3000000000, fails the later int.TryParse and produces an Invalid response without a
      // network call.
      long valueOrDefault = ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId ?? 0L;
      this.ValidatePromoCodeInKioskClientService(valueOrDefault.ToString(), promoCode, completeCallback);
    }

    /// <summary>
    /// The async lambda runs as an async-void work item, so the pool thread is released at the
    /// first await. Whatever path is taken, the finally block queues completeCallback with the
    /// result, provided an ICallbackService is registered.
    /// </summary>
    private void ValidatePromoCodeInKioskClientService(
      string storeNumber,
      string promotionCode,
      RemoteServiceCallback completeCallback)
    {
      ThreadPool.QueueUserWorkItem((WaitCallback) (async o =>
      {
        // The bag is seeded with is_online, store and code before any step can fail, so even an
        // exception path reports which code and store were tried.
        RemoteServiceResult result = new RemoteServiceResult();
        result.Properties["is_online"] = (object) true;
        result.Properties["store"] = (object) storeNumber;
        result.Properties["code"] = (object) promotionCode;
        using (ExecutionTimer executionTimer = new ExecutionTimer())
        {
          try
          {
            try
            {
              // The increment sits inside the try whose finally block holds the decrement, so the
              // counter is balanced even when the service lookups below throw.
              Interlocked.Increment(ref this.m_working);
              string kclServiceUrl = ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl;
              // In stand-alone mode no remote call is made. The else branch reports an Invalid
              // response with is_online set to false.
              if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
              {
                LogHelper.Instance.Log("Live call to remote IPromotionServices.ValidatePromotionCode, URL: " + kclServiceUrl);
                int storeId;
                // storeNumber came from a long, so parsing can only fail for values outside the
                // Int32 range. In that case Success is false and the response is Invalid.
                if (!int.TryParse(storeNumber, out storeId))
                {
                  LogHelper.Instance.Log("The passed storeNumber '" + storeNumber + "' cannot be converted into an Int32.", LogEntryType.Error);
                  result.Success = false;
                  result.Properties["response"] = (object) PromotionValidationResponse.Invalid.ToString();
                }
                else
                {
                  IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
                  // A new correlation id is made for each validation call, so separate attempts
                  // with the same code can be told apart.
                  Guid clientCorrelationId = Guid.NewGuid();
                  IDictionary<string, object> dictionary = await ServiceLocator.Instance.GetService<IKioskClientService>().Promotion.ValidatePromotionCode(clientCorrelationId, promotionCode, (long) storeId);
                  // Success is true only when the reply has a "Success" key whose value is the
                  // boolean true. A missing key gives false, and a non-bool value makes the cast
                  // throw, which the catch below turns into an Invalid response.
                  result.Success = dictionary.ContainsKey("Success") && (bool) dictionary["Success"];
                  // "Successful" is written first. When Success is false, the error block below
                  // replaces it with the mapped error code or with Invalid.
                  result.Properties["response"] = (object) PromotionValidationResponse.Successful.ToString();
                  // Missing reply fields fall back to fixed defaults: an amount of 1, a
                  // MonetaryDiscount intent, rent and get quantities of 0, and null formats.
                  // ProcessPromoCodeValidationResult parses these values back out by key.
                  result.Properties["amount"] = dictionary.ContainsKey("Amount") ? dictionary["Amount"] : (object) 1;
                  result.Properties["promotion_intent"] = dictionary.ContainsKey("PromotionIntentCode") ? dictionary["PromotionIntentCode"] : (object) PromotionIntentCode.MonetaryDiscount.ToString();
                  result.Properties["rent_qty"] = dictionary.ContainsKey("RentQty") ? dictionary["RentQty"] : (object) 0;
                  result.Properties["rent_format"] = dictionary.ContainsKey("RentFormat") ? dictionary["RentFormat"] : (object) null;
                  result.Properties["get_qty"] = dictionary.ContainsKey("GetQty") ? dictionary["GetQty"] : (object) 0;
                  result.Properties["get_format"] = dictionary.ContainsKey("GetFormat") ? dictionary["GetFormat"] : (object) null;
                  // The server's CampaignTitles object is reshaped into "include" and "titles"
                  // keys, which is the shape ProcessPromoCodeValidationResult expects. If the
                  // "Include" entry is missing or not a bool, the cast throws and the response
                  // becomes Invalid.
                  Dictionary<string, object> dictionary1 = dictionary.ContainsKey("CampaignTitles") ? dictionary["CampaignTitles"] as Dictionary<string, object> : (Dictionary<string, object>) null;
                  if (dictionary1 != null)
                  {
                    // Titles becomes null unless the server sent an ArrayList.
                    // ProcessPromoCodeValidationResult only reads titles when the value is an
                    // ArrayList.
                    ArrayList arrayList = dictionary1["Titles"] as ArrayList;
                    var campaignTitles = new Dictionary<string, object>
                    {
                      ["include"] = (object)(bool) dictionary1["Include"],
                      ["titles"] = (object) arrayList
                    };
                    result.Properties["campaign_titles"] = (object) campaignTitles;
                  }
                  // server_name is the only field added conditionally, so
                  // ProcessPromoCodeValidationResult leaves ServerName null when it is missing.
                  if (dictionary.ContainsKey("ServerName"))
                    result.Properties["server_name"] = dictionary["ServerName"];
                  result.Properties["product_type_id"] = dictionary.ContainsKey("ProductTypeId") ? dictionary["ProductTypeId"] : (object) null;
                  // The "as" cast stores null when FormatIds is present but not an ArrayList.
                  result.Properties["format_ids"] = (object) (dictionary.ContainsKey("FormatIds") ? dictionary["FormatIds"] as ArrayList : (ArrayList) null);
                  // When the reply omits these fields, the action defaults to PostOffer, full
                  // discount to true and the default promo to null.
                  result.Properties["action_code"] = dictionary.ContainsKey("ActionType") ? dictionary["ActionType"] : (object) PromotionActionCode.PostOffer.ToString();
                  result.Properties["allow_full_discount"] = dictionary.ContainsKey("AllowFullDiscount") ? dictionary["AllowFullDiscount"] : (object) true;
                  result.Properties["default_promo"] = dictionary.ContainsKey("DefaultPromo") ? dictionary["DefaultPromo"] : (object) null;
                  // On failure, the first error in the list decides the response. An empty or
                  // missing Errors list gives Invalid.
                  if (!result.Success)
                  {
                    ArrayList arrayList = dictionary.ContainsKey("Errors") ? dictionary["Errors"] as ArrayList : (ArrayList) null;
                    if (arrayList != null && arrayList.Count > 0)
                    {
                      Dictionary<string, object> dictionary2 = arrayList[0] as Dictionary<string, object>;
                      if (dictionary2 != null)
                      {
                        // The error's Code string is looked up through ResponseCodeAttribute on
                        // PromotionValidationResponse. A code with no match gives Invalid.
                        object obj = (object) ResponseCodeAttribute.GetFieldsForResponseCode(typeof (PromotionValidationResponse?), (string) dictionary2["Code"]);
                        result.Properties["response"] = obj == null ? (object) PromotionValidationResponse.Invalid.ToString() : obj.ToString();
                      }
                    }
                    else
                      result.Properties["response"] = (object) PromotionValidationResponse.Invalid.ToString();
                  }
                }
              }
              else
              {
                // Stand-alone kiosks skip the remote call entirely. is_online is turned off here,
                // and stand_alone is added in the finally block.
                LogHelper.Instance.Log("In stand alone mode, not issuing realtime call to ValidatePromotionCode.", LogEntryType.Info);
                result.Properties["response"] = (object) PromotionValidationResponse.Invalid.ToString();
                result.Properties["is_online"] = (object) false;
              }
            }
            catch (Exception ex)
            {
              // Any failure in the lookups, the remote call or the casts above ends here. The
              // response becomes Invalid, and fields already written to the bag keep their values.
              LogHelper.Instance.Log("An unhandled exception was raised in PromotionServicesProxy.ValidatePromotionCode.", ex);
              result.Properties["response"] = (object) PromotionValidationResponse.Invalid.ToString();
            }
          }
          finally
          {
            try
            {
              // The elapsed time and stand-alone flag are recorded on every path, including the
              // exception path, because they are set in the finally block.
              result.ExecutionTime = executionTimer.Elapsed;
              result.Properties["stand_alone"] = (object) ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
              LogHelper.Instance.Log("IRemoteServiceResult: {0}", (object) result?.ToObfuscatedString());
              // The result is handed to the callback service instead of calling completeCallback
              // on this pool thread, so processing happens wherever that service runs its queue.
              // Without a registered ICallbackService, neither completeCallback nor the caller's
              // callback ever runs.
              ServiceLocator.Instance.GetService<ICallbackService>()?.EnqueueCallback((ICallbackEntry) new RemoteServiceCallbackEntry()
              {
                Callback = completeCallback,
                Result = (IRemoteServiceResult) result,
                Message = "Invoking completeCallback from PromotionServicesProxy.ValidatePromotionCode."
              });
            }
            finally
            {
              // The inner finally decrements the counter even if logging or queuing throws.
              Interlocked.Decrement(ref this.m_working);
            }
          }
        }
      }));
    }

    /// <summary>
    /// Turns the property bag back into a typed result. Each field is read only when its key is
    /// present and its value parses, so a missing or unparsable value leaves the result's default.
    /// For example, rent_format null gives a null ToString, Enum.TryParse fails, and RentFormat is
    /// left unset.
    /// </summary>
    private void ProcessPromoCodeValidationResult(IRemoteServiceResult result)
    {
      IPromoCodeValidationResult validationResult = (IPromoCodeValidationResult) new PromoCodeValidationResult()
      {
        // A null result still produces an object with Success false and no other fields set, and
        // that object is still passed to the saved callback.
        Success = result != null && result.Success
      };
      if (result != null)
      {
        try
        {
          // These direct casts throw if the bag holds a non-bool under the key. The catch below
          // then marks the response Invalid.
          validationResult.IsStandAlone = result.Properties.ContainsKey("stand_alone") && (bool) result.Properties["stand_alone"];
          validationResult.IsOnline = result.Properties.ContainsKey("is_online") && (bool) result.Properties["is_online"];
          validationResult.ServerName = result.Properties.ContainsKey("server_name") ? result.Properties["server_name"]?.ToString() : null;
          validationResult.StoreNumber = result.Properties.ContainsKey("store") ? result.Properties["store"]?.ToString() : null;
          validationResult.PromoCode = result.Properties.ContainsKey("code") ? result.Properties["code"]?.ToString() : null;
          validationResult.Response = result.Properties.ContainsKey("response") ? result.Properties["response"]?.ToString() : null;
          // Values are parsed from their ToString form, so a boxed int, a long or a numeric string
          // all work. A get_qty of "2" gives 2, and "x" leaves GetQuantity unchanged.
          if (result.Properties.ContainsKey("get_qty"))
          {
            int result1;
            if (int.TryParse(result.Properties["get_qty"]?.ToString(), out result1))
              validationResult.GetQuantity = result1;
          }
          if (result.Properties.ContainsKey("rent_qty"))
          {
            int result1;
            if (int.TryParse(result.Properties["rent_qty"]?.ToString(), out result1))
              validationResult.RentQuantity = result1;
          }
          // decimal.TryParse uses the current culture, so the server's amount string must match
          // that culture's decimal separator to be read.
          if (result.Properties.ContainsKey("amount"))
          {
            decimal result1;
            if (decimal.TryParse(result.Properties["amount"]?.ToString(), out result1))
              validationResult.Amount = result1;
          }
          // Enum.TryParse accepts a member name or a numeric string. A number with no named member
          // still parses and is stored.
          if (result.Properties.ContainsKey("get_format"))
          {
            PromotionGetFormat result1;
            if (Enum.TryParse<PromotionGetFormat>(result.Properties["get_format"]?.ToString(), out result1))
              validationResult.GetFormat = result1;
          }
          if (result.Properties.ContainsKey("rent_format"))
          {
            PromotionRentFormat result1;
            if (Enum.TryParse<PromotionRentFormat>(result.Properties["rent_format"]?.ToString(), out result1))
              validationResult.RentFormat = result1;
          }
          if (result.Properties.ContainsKey("promotion_intent"))
          {
            PromotionIntentCode result1;
            if (Enum.TryParse<PromotionIntentCode>(result.Properties["promotion_intent"]?.ToString(), out result1))
              validationResult.IntentCode = result1;
          }
          if (result.Properties.ContainsKey("campaign_titles"))
          {
            // CampaignTitles is created with an empty Titles list whenever the bag holds a
            // dictionary. include is parsed from text such as "True", and title entries that do
            // not parse as long are skipped.
            if (result.Properties["campaign_titles"] is Dictionary<string, object> properties)
            {
              validationResult.CampaignTitles = (ICampaignTitles) new CampaignTitles()
              {
                Titles = new List<long>()
              };
              if (properties.ContainsKey("include"))
              {
                bool result1;
                if (bool.TryParse(properties["include"]?.ToString(), out result1))
                  validationResult.CampaignTitles.Include = result1;
              }
              if (properties.ContainsKey("titles"))
              {
                if (properties["titles"] is ArrayList properties1)
                {
                  foreach (object property in properties1)
                  {
                    long result1;
                    if (long.TryParse(property?.ToString(), out result1))
                      validationResult.CampaignTitles.Titles.Add(result1);
                  }
                }
              }
            }
          }
          // A stored null becomes a null string, the parse fails, and ProductTypeId keeps its
          // default.
          if (result.Properties.ContainsKey("product_type_id"))
          {
            int result1;
            if (int.TryParse(result.Properties["product_type_id"]?.ToString(), out result1))
              validationResult.ProductTypeId = new int?(result1);
          }
          if (result.Properties.ContainsKey("format_ids"))
          {
            // FormatIds is replaced only when an ArrayList is present; otherwise it keeps whatever
            // the result type gives it. Entries that do not parse as int are skipped.
            if (result.Properties["format_ids"] is ArrayList properties)
            {
              validationResult.FormatIds = new List<int>();
              foreach (object property in properties)
              {
                int result1;
                if (int.TryParse(property?.ToString(), out result1))
                  validationResult.FormatIds.Add(result1);
              }
            }
          }
          // A missing key or an unparsable value gives PostOffer, the same default the request
          // side uses.
          validationResult.ActionCode = result.Properties.ContainsKey("action_code") && Enum.TryParse<PromotionActionCode>(result.Properties["action_code"]?.ToString(), out var result2) ? result2 : PromotionActionCode.PostOffer;
          // A missing key means full discount is allowed. A stored null or non-bool value makes
          // the cast throw, and the catch turns that into an Invalid response.
          validationResult.AllowFullDiscount = new bool?(!result.Properties.ContainsKey("allow_full_discount") || (bool) result.Properties["allow_full_discount"]);
          // The stored object is cast directly. A value of another type throws into the catch
          // below.
          validationResult.DefaultPromo = result.Properties.ContainsKey("default_promo") ? (IDefaultPromo) result.Properties["default_promo"] : (IDefaultPromo) null;
        }
        catch (Exception ex)
        {
          // Fields assigned before the exception keep their parsed values; only Response is
          // replaced with Invalid.
          LogHelper.Instance.Log("Error processing promotion code validation result. {0}", (object) ex);
          validationResult.Response = PromotionValidationResponse.Invalid.ToString();
        }
      }
      // With no saved callback, the processed result is dropped.
      if (this._validatePromoCodeResultCallback == null)
        return;
      this._validatePromoCodeResultCallback(validationResult);
    }

    /// <summary>
    /// Builds the prompt texts from the rules whose offer_language matches the current culture. The
    /// loop does not stop at a match, so a later matching rule overwrites the texts of an earlier
    /// one. With no rules or no matching language, the returned object has all texts unset.
    /// </summary>
    public InCartOfferMessageText GetInCartOfferMessageText()
    {
      InCartOfferMessageText inCartOfferMessageText = new InCartOfferMessageText();
      if (this._inCartPromoRules != null)
      {
        foreach (Dictionary<string, object> inCartPromoRule in this._inCartPromoRules)
        {
          Brarito.Rental.Services.Promotion.PromotionRule promotionRule = new Brarito.Rental.Services.Promotion.PromotionRule(inCartPromoRule);
          if (promotionRule.OfferLanguage == OrchestrationService.GetCulture())
          {
            if (this.IsRentTwoInCartOfferRunning)
            {
              int? count;
              // While the rent-two offer runs, message version "1" is used only when exactly one
              // item qualifies, and version "2" only when more than one does. Count 1 with "1" is
              // used; count 3 with "2" is used; count 3 with "1" is skipped; count 0 skips every
              // rule.
              if ((count = Instance?.ValidateRentTwoInCartPromo()?.QualifyingItems?.Count<IRentalShoppingCartTitleItem>()) != 1 || !(promotionRule.OfferMessageVersion == "1"))
              {
                int? nullable = count;
                int num = 1;
                if (!(nullable.GetValueOrDefault() > num & nullable.HasValue) || !(promotionRule.OfferMessageVersion == "2"))
                  continue;
              }
            }
            // Header and body are copied first, so if the pricing record is missing the body text
            // is used as written.
            inCartOfferMessageText.Header = promotionRule.InCartPromoHeaderMessage;
            inCartOfferMessageText.Message = promotionRule.InCartPromoBodyMessage;
            // The Movies/Movie pricing record's ExtraNight is inserted as {0} with two decimals,
            // so 1.5 becomes "1.50". The check is on the header, not the body, and a body with no
            // {0} comes back unchanged.
            IPricingRecord productTypePricingRecord = ServiceLocator.Instance.GetService<IPricingService>()?.GetProductTypePricingRecord(TitleFamily.Movies, TitleType.Movie, false);
            if (productTypePricingRecord != null && !string.IsNullOrEmpty(promotionRule.InCartPromoHeaderMessage))
              inCartOfferMessageText.Message = string.Format(promotionRule.InCartPromoBodyMessage, string.Format("{0:f2}", productTypePricingRecord.ExtraNight));
            inCartOfferMessageText.YesButtonText = promotionRule.InCartPromoYesButton;
            inCartOfferMessageText.NoButtonText = promotionRule.InCartPromoNoButton;
          }
        }
      }
      return inCartOfferMessageText;
    }

    /// <summary>
    /// Returns true only when all of these hold: the cart exists, rules are loaded, neither the
    /// free nor the rent-two offer is running, no promotion is on the cart, no Brarito+ free night
    /// is selected, and every rule passes. Rules are AND-ed, so a failing rule clears resultFlag
    /// and no later rule sets it back.
    /// </summary>
    public bool CartQualifiesForInCartOffer(
      IRentalShoppingCart rentalShoppingCart)
    {
      bool resultFlag = false;
      if (rentalShoppingCart != null)
      {
        LogHelper.Instance.Log("CartQualifiesForInCartOffer BEGIN");
        if (this._inCartPromoRules != null)
        {
          if (!this.IsFreeInCartOfferRunning && !this.IsRentTwoInCartOfferRunning)
          {
            if (rentalShoppingCart.Promotion == null)
            {
              if (!rentalShoppingCart.HasBraritoPlusFreeOneNightRentalSelected)
              {
                resultFlag = true;
                // ask_only_once is gathered across all rules. One rule with it set is enough to
                // block a repeat offer on a cart where InCartPromoOfferMade is already true.
                bool showCheckOnlyOnce = false;
                int ruleSetCounter = 0;
                foreach (Dictionary<string, object> inCartPromoRule in this._inCartPromoRules)
                {
                  ++ruleSetCounter;
                  Brarito.Rental.Services.Promotion.PromotionRule promotionRule = new Brarito.Rental.Services.Promotion.PromotionRule(inCartPromoRule);
                  // Rules without an offer_condition skip counting, but they still go through the
                  // ask_only_once and in-stock checks below.
                  if (!string.IsNullOrEmpty(promotionRule.OfferCondition))
                  {
                    int? nullable1;
                    int? nullable2;
                    bool? nullable3;
                    int num = 0;
                    // A product condition counts cart items that match the rule's action,
                    // sequence, family, type and product lists. A cart condition ignores the
                    // family, type and product lists and passes false for showOutOfStockTitles.
                    if (promotionRule.OfferCondition == Brarito.Rental.Services.Promotion.PromotionRule.Constants.Product)
                    {
                      IRentalShoppingCart rentalShoppingCart1 = rentalShoppingCart;
                      RentalShoppingCartItemAction? action = promotionRule.Action;
                      RentalShoppingCartItemSequence? sequence = promotionRule.Sequence;
                      TitleType titleType = promotionRule.TitleType;
                      TitleFamily titleFamily = promotionRule.TitleFamily;
                      List<long> includeProducts = promotionRule.IncludeProducts;
                      List<long> excludeProducts = promotionRule.ExcludeProducts;
                      List<TitleType> productTypes = promotionRule.ProductTypes;
                      nullable2 = new int?();
                      int? formatIdExcludeMaximum = nullable2;
                      nullable3 = new bool?(true);
                      bool? isFilterOutRestrictions = nullable3;
                      nullable3 = new bool?(true);
                      bool? showOutOfStockTitles = nullable3;
                      nullable3 = new bool?(true);
                      bool? showDigitalOnly = nullable3;
                      nullable3 = new bool?();
                      bool? isAgeVerificationQualified = nullable3;
                      bool? noVirtualItems = new bool?(true);
                      List<IRentalShoppingCartTitleItem> titleItemsByCriteria = rentalShoppingCart1.GetTitleItemsByCriteria(action, sequence, titleType, titleFamily, includeProducts, excludeProducts, productTypes, formatIdExcludeMaximum, (List<int>) null, isFilterOutRestrictions.Value, showOutOfStockTitles.Value, showDigitalOnly.Value, isAgeVerificationQualified, noVirtualItems.Value);
                      // A null list from the cart counts as 0 items, so a minimum of 1 or more
                      // then fails.
                      nullable1 = titleItemsByCriteria != null ? new int?(titleItemsByCriteria.Count) : new int?();
                      if (!nullable1.HasValue)
                        num = 0;
                      else
                        num = nullable1.GetValueOrDefault();
                    }
                    else if (promotionRule.OfferCondition == Brarito.Rental.Services.Promotion.PromotionRule.Constants.Cart)
                    {
                      IRentalShoppingCart rentalShoppingCart2 = rentalShoppingCart;
                      RentalShoppingCartItemAction? action = promotionRule.Action;
                      RentalShoppingCartItemSequence? sequence = promotionRule.Sequence;
                      TitleType titleType = TitleType.NonMedia;
                      TitleFamily titleFamily = TitleFamily.NoRestriction;
                      nullable2 = new int?();
                      int? formatIdExcludeMaximum = nullable2;
                      nullable3 = new bool?(true);
                      bool? isFilterOutRestrictions = nullable3;
                      nullable3 = new bool?(false);
                      bool? showOutOfStockTitles = nullable3;
                      nullable3 = new bool?(true);
                      bool? showDigitalOnly = nullable3;
                      nullable3 = new bool?();
                      bool? isAgeVerificationQualified = nullable3;
                      bool? noVirtualItems = new bool?(true);
                      List<IRentalShoppingCartTitleItem> titleItemsByCriteria = rentalShoppingCart2.GetTitleItemsByCriteria(action, sequence, titleType, titleFamily, (List<long>) null, (List<long>) null, (List<TitleType>) null, formatIdExcludeMaximum, (List<int>) null, isFilterOutRestrictions.Value, showOutOfStockTitles.Value, showDigitalOnly.Value, isAgeVerificationQualified, noVirtualItems.Value);
                      nullable1 = titleItemsByCriteria != null ? new int?(titleItemsByCriteria.Count) : new int?();
                      if (!nullable1.HasValue)
                        num = 0;
                      else
                        num = nullable1.GetValueOrDefault();
                    }
                    else if (promotionRule.OfferCondition == Brarito.Rental.Services.Promotion.PromotionRule.Constants.BrowseMinimumQuantity)
                      num = this.BrowseCountByCriteria(rentalShoppingCart, promotionRule.TitleType, promotionRule.TitleFamily, promotionRule.IncludeProducts, promotionRule.ExcludeProducts);
                    // Both bounds are checked on every condition. With the default template
                    // (minimum 1001, maximum 1000), a count of 5 fails the first check and 1500
                    // fails the second, so that template never qualifies.
                    if (num < promotionRule.MinimumQuantity)
                    {
                      this.LogIfVerboseLoggingIsOn(string.Format(">> {2}, min_qty={0} true_count={1}", promotionRule.MinimumQuantity, num, promotionRule.OfferCondition));
                      LogHelper.Instance.Log("> failed condition {0}", (object) ruleSetCounter);
                      resultFlag = false;
                    }
                    if (num > promotionRule.MaximumQuantity)
                    {
                      this.LogIfVerboseLoggingIsOn(string.Format(">> {2}, max_qty={0} true_count={1}", promotionRule.MaximumQuantity, num, promotionRule.OfferCondition));
                      LogHelper.Instance.Log("> failed condition {0}", (object) ruleSetCounter);
                      resultFlag = false;
                    }
                    this.LogIfVerboseLoggingIsOn(string.Format("> offer condition ({0}) {1} returns {2}", ruleSetCounter, promotionRule.OfferCondition, resultFlag));
                  }
                  // Only an explicit true counts; null or false leaves showCheckOnlyOnce as it is.
                  bool? askOnlyOnce = promotionRule.AskOnlyOnce;
                  bool flag = true;
                  if (askOnlyOnce.GetValueOrDefault() == flag & askOnlyOnce.HasValue)
                    showCheckOnlyOnce = true;
                  // A rule that names products needs at least one of them rentable and in stock.
                  // If IDataService is missing, flag1 stays true and the cart fails this check.
                  if (promotionRule.IncludeProducts != null && promotionRule.IncludeProducts.Count > 0)
                  {
                    IDataService service = ServiceLocator.Instance.GetService<IDataService>();
                    bool flag1 = true;
                    if (service != null)
                    {
                      foreach (long includeProduct in promotionRule.IncludeProducts)
                      {
                        IKioskProduct product = (IKioskProduct) null;
                        service.GetProduct(includeProduct, false, out product);
                        ITitleProduct titleProduct = product as ITitleProduct;
                        if (titleProduct != null && titleProduct.IsRentableAndInStock)
                        {
                          flag1 = false;
                          break;
                        }
                      }
                    }
                    if (flag1)
                    {
                      LogHelper.Instance.Log(">  no titles in the offer are in stock, returning False");
                      resultFlag = false;
                    }
                  }
                }
                // This check runs after all rules, so a cart that has already been shown the offer
                // fails even when every condition passed.
                if (showCheckOnlyOnce && rentalShoppingCart.InCartPromoOfferMade)
                {
                  LogHelper.Instance.Log(">  offer already presented, returning False");
                  resultFlag = false;
                }
              }
              else
                LogHelper.Instance.Log("customer already using Brarito+ benefit, CartQualifiesForInCartOffer = false");
            }
            else
              LogHelper.Instance.Log("customer already entered a promo code, CartQualifiesForInCartOffer = false");
          }
        }
        else
          LogHelper.Instance.Log("InCartPromoRules == nil at CartQualifiesForInCartOffer");
      }
      return resultFlag;
    }

    /// <summary>
    /// Checks, after the offer has been made, that the cart still meets every satisfy_condition
    /// rule. QualifyingItems is replaced by each such rule, so after the loop it holds the items of
    /// the last rule that matched Product or Cart. It returns a default info, with IsCartValid
    /// unset, when no offer has been made or a free or rent-two offer is running.
    /// </summary>
    private IPromoCodeValidationInfo CartSatisfiesInCartOffer(
      IRentalShoppingCart rentalShoppingCart)
    {
      IPromoCodeValidationInfo promoCodeInfo = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      if (rentalShoppingCart != null && this._inCartPromoRules != null && !this.IsFreeInCartOfferRunning && !this.IsRentTwoInCartOfferRunning && rentalShoppingCart.InCartPromoOfferMade)
      {
        // The cart starts valid, and any failing rule clears the flag for good.
        promoCodeInfo.IsCartValid = true;
        foreach (Dictionary<string, object> inCartPromoRule in this._inCartPromoRules)
        {
          Brarito.Rental.Services.Promotion.PromotionRule promotionRule = new Brarito.Rental.Services.Promotion.PromotionRule(inCartPromoRule);
          if (!string.IsNullOrEmpty(promotionRule.SatisfyCondition))
          {
            if (promotionRule.SatisfyCondition == Brarito.Rental.Services.Promotion.PromotionRule.Constants.Product)
            {
              promoCodeInfo.QualifyingItems = (IList<IRentalShoppingCartTitleItem>) rentalShoppingCart.GetTitleItemsByCriteria(promotionRule.Action, promotionRule.Sequence, promotionRule.TitleType, promotionRule.TitleFamily, promotionRule.IncludeProducts, promotionRule.ExcludeProducts, promotionRule.ProductTypes, new int?(), (List<int>) null, true, true, true, new bool?(), true);
            }
            else if (promotionRule.SatisfyCondition == Brarito.Rental.Services.Promotion.PromotionRule.Constants.Cart)
            {
              promoCodeInfo.QualifyingItems = (IList<IRentalShoppingCartTitleItem>) rentalShoppingCart.GetTitleItemsByCriteria(promotionRule.Action, promotionRule.Sequence, TitleType.NonMedia, TitleFamily.NoRestriction, (List<long>) null, (List<long>) null, (List<TitleType>) null, new int?(), (List<int>) null, true, true, true, new bool?(), true);
            }
            // In templates A and M the last satisfy rule is a cart rule with a minimum of 2, so a
            // cart holding a single item comes out invalid.
            if (promoCodeInfo.QualifyingItems.Count<IRentalShoppingCartTitleItem>() < promotionRule.MinimumQuantity)
              promoCodeInfo.IsCartValid = false;
            if (promoCodeInfo.QualifyingItems.Count<IRentalShoppingCartTitleItem>() > promotionRule.MaximumQuantity)
              promoCodeInfo.IsCartValid = false;
          }
        }
      }
      return promoCodeInfo;
    }

    /// <summary>
    /// There is no break, so the last rule with a non-empty redemption_code wins.
    /// GetInCartPromoCode instead takes the first non-null code.
    /// </summary>
    private Brarito.Rental.Services.Promotion.PromotionRule GetRedemptionCodePromotionRule()
    {
      Brarito.Rental.Services.Promotion.PromotionRule redemptionCodePromotionRule = (Brarito.Rental.Services.Promotion.PromotionRule) null;
      if (this._inCartPromoRules != null)
      {
        foreach (Dictionary<string, object> inCartPromoRule in this._inCartPromoRules)
        {
          Brarito.Rental.Services.Promotion.PromotionRule promotionRule = new Brarito.Rental.Services.Promotion.PromotionRule(inCartPromoRule);
          if (!string.IsNullOrEmpty(promotionRule.RedemptionCode))
            redemptionCodePromotionRule = promotionRule;
        }
      }
      return redemptionCodePromotionRule;
    }

    /// <summary>
    /// Used for the per-rule detail lines in CartQualifiesForInCartOffer, which appear only when
    /// ApplicationState.VerboseLogging is on.
    /// </summary>
    private void LogIfVerboseLoggingIsOn(string message)
    {
      if (!ApplicationState.Instance.VerboseLogging)
        return;
      LogHelper.Instance.Log(message);
    }

    /// <summary>
    /// Counts catalog titles the customer could still add. A title counts when it is rentable, in
    /// stock, not an empty case, and either has no disc number or is disc 1. It must also pass the
    /// include and exclude lists and must not already be in the cart as a rental. An empty include
    /// list means every title is allowed.
    /// </summary>
    public int BrowseCountByCriteria(
      IRentalShoppingCart rentalShoppingCart,
      TitleType titleType,
      TitleFamily titleFamily,
      List<long> includeProductList,
      List<long> excludeProductList)
    {
      int browseCountByCriteria = 0;
      if (includeProductList == null)
        includeProductList = new List<long>();
      if (excludeProductList == null)
        excludeProductList = new List<long>();
      LogHelper.Instance.Log(string.Format("> BrowseCountBy pt: {0}, pf: {1}, include list: {2}, exclude list: {3}", titleType, titleFamily, string.Join<long>(", ", (IEnumerable<long>) includeProductList), string.Join<long>(", ", (IEnumerable<long>) excludeProductList)));
      IDataService service = ServiceLocator.Instance.GetService<IDataService>();
      if (service != null)
      {
        List<IKioskProduct> productResults = (List<IKioskProduct>) null;
        // The whole catalog for the given family and type is fetched, sorted by name, with no
        // price or id limits. All other filtering happens in the loop below.
        service.GetProducts(BrowseViewFilter.All, titleFamily, titleType, BrowseSort.Name, new long?(), new long?(), (List<long>) null, (List<long>) null, false, new Decimal?(), new Decimal?(), out productResults, (string) null, (List<TitleType>) null, false);
        foreach (IKioskProduct kioskProduct in productResults)
        {
          ITitleProduct titleProduct = kioskProduct as ITitleProduct;
          if (titleProduct != null && titleProduct.IsRentableAndInStock && !titleProduct.IsEmptyCase)
          {
            // Titles with a disc number other than 1, such as disc 2 of a set, are skipped so a
            // multi-disc set counts once.
            int? discNumber = titleProduct.DiscNumber;
            if (discNumber.HasValue)
            {
              discNumber = titleProduct.DiscNumber;
              int num = 1;
              if (!(discNumber.GetValueOrDefault() == num & discNumber.HasValue))
                continue;
            }
            if (includeProductList.Count == 0 || includeProductList.Contains(titleProduct.ProductId))
            {
              if (excludeProductList.Count == 0 || !excludeProductList.Contains(titleProduct.ProductId))
              {
                // Only a rental of the same product excludes a title; the same product in the cart
                // under another action still counts.
                if (Enumerable.FirstOrDefault<IRentalShoppingCartTitleItem>(rentalShoppingCart.TitleItems, (Func<IRentalShoppingCartTitleItem, bool>) (x =>
                {
                  long productId = x.ProductId;
                  long num = titleProduct.ProductId;
                  if (productId == num)
                    return x.Action == RentalShoppingCartItemAction.Rental;
                  return false;
                })) == null)
                  ++browseCountByCriteria;
              }
            }
          }
        }
      }
      LogHelper.Instance.Log("> BrowseCountBy result: {0}", (object) browseCountByCriteria);
      return browseCountByCriteria;
    }

    /// <summary>
    /// Prices the regular in-cart offer. It returns an empty info when a free or rent-two offer is
    /// running. Otherwise it runs the satisfy check, then, if the cart is valid and the promotion
    /// matches the redemption code, sends the redemption rule to one of four pricing methods, each
    /// of which fills PromotionItems and Price on the same result.
    /// </summary>
    public IPromoCodeValidationInfo ValidateRegularInCartPromo(IRentalShoppingCart rentalShoppingCart)
    {
      IPromoCodeValidationInfo result = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      if (!this.IsFreeInCartOfferRunning && !this.IsRentTwoInCartOfferRunning)
      {
        Brarito.Rental.Services.Promotion.PromotionRule freeVideoPromotionRule = this.GetRedemptionCodePromotionRule();
        IPromotion promotion = this.GetPromotion();
        result = this.CartSatisfiesInCartOffer(rentalShoppingCart);
        // PromoCodeMatchesInCartRedemptionCode returns true when no promotion is applied, so a
        // valid cart is priced before any code is set. The default template has no redemption
        // rule, so freeVideoPromotionRule is null and nothing is priced.
        if (freeVideoPromotionRule != null && result.IsCartValid && this.PromoCodeMatchesInCartRedemptionCode(promotion, freeVideoPromotionRule))
        {
          // Template A uses fixed_amount and template M uses post_offer_first_night. An
          // unrecognised rule string leaves the result without items.
          if (freeVideoPromotionRule.RedemptionRule == Brarito.Rental.Services.Promotion.PromotionRule.Constants.RedemptionRuleProductType)
            this.ComputeProductTypePromo(rentalShoppingCart, freeVideoPromotionRule, result);
          else if (freeVideoPromotionRule.RedemptionRule == Brarito.Rental.Services.Promotion.PromotionRule.Constants.RedemptionRuleFixedAmount)
            this.ComputeFixedAmountPromoPrice(rentalShoppingCart, freeVideoPromotionRule, result);
          else if (freeVideoPromotionRule.RedemptionRule == Brarito.Rental.Services.Promotion.PromotionRule.Constants.RedemptionRuleQuantityBasedAmount)
            this.ComputeQuantityBasedAmountPromoPrice(rentalShoppingCart, freeVideoPromotionRule, result);
          else if (freeVideoPromotionRule.RedemptionRule == Brarito.Rental.Services.Promotion.PromotionRule.Constants.RedemptionRulePostOfferFirstNight)
            this.ComputePostOfferPromoPrice(rentalShoppingCart, freeVideoPromotionRule, result);
        }
      }
      return result;
    }

    /// <summary>
    /// Takes the cheapest matching items, ordered by InitialNight and then ProductId, up to
    /// max_qty, and discounts each by its full first night. Items costing 2.00, 1.50 and 1.75 with
    /// a maximum of 1 give one item at 1.50 and a Price of 1.50.
    /// </summary>
    private void ComputePostOfferPromoPrice(
      IRentalShoppingCart rentalShoppingCart,
      Brarito.Rental.Services.Promotion.PromotionRule promotionRule,
      IPromoCodeValidationInfo result)
    {
      foreach (IRentalShoppingCartTitleItem shoppingCartTitleItem in Enumerable.ToList<IRentalShoppingCartTitleItem>(Enumerable.Take<IRentalShoppingCartTitleItem>(Enumerable.ThenBy<IRentalShoppingCartTitleItem, long>(Enumerable.OrderBy<IRentalShoppingCartTitleItem, Decimal>(rentalShoppingCart.GetTitleItemsByCriteria(promotionRule.Action, promotionRule.Sequence, promotionRule.TitleType, promotionRule.TitleFamily, promotionRule.IncludeProducts, promotionRule.ExcludeProducts, promotionRule.ProductTypes, new int?(), (List<int>) null, true, true, true, new bool?(), true), (Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)), (Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)), promotionRule.MaximumQuantity)))
        result.PromotionItems.Add((IPromotionItem) new PromotionItem()
        {
          RentalShoppingCartItem = shoppingCartTitleItem,
          PromotionAmount = shoppingCartTitleItem.PricingRecord.InitialNight
        });
      result.Price = result.PromotionItems.Sum<IPromotionItem>((Func<IPromotionItem, Decimal>) (x => x.PromotionAmount));
    }

    /// <summary>
    /// Gives each of the cheapest matching items the redemption amount, capped at that item's first
    /// night, for at most max_qty items. With an amount of "1.00", items at 0.75, 2.00 and 2.50,
    /// and a maximum of 2, the result is 0.75 + 1.00 = 1.75.
    /// </summary>
    private void ComputeQuantityBasedAmountPromoPrice(
      IRentalShoppingCart rentalShoppingCart,
      Brarito.Rental.Services.Promotion.PromotionRule promotionRule,
      IPromoCodeValidationInfo result)
    {
      List<IRentalShoppingCartTitleItem> list = Enumerable.ToList<IRentalShoppingCartTitleItem>(Enumerable.ThenBy<IRentalShoppingCartTitleItem, long>(Enumerable.OrderBy<IRentalShoppingCartTitleItem, Decimal>(rentalShoppingCart.GetTitleItemsByCriteria(promotionRule.Action, promotionRule.Sequence, promotionRule.TitleType, promotionRule.TitleFamily, promotionRule.IncludeProducts, promotionRule.ExcludeProducts, promotionRule.ProductTypes, new int?(), (List<int>) null, true, true, true, new bool?(), true), (Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)), (Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)));
      int num = list != null ? list.Count<IRentalShoppingCartTitleItem>() : 0;
      LogHelper.Instance.Log("qty_based_amount = {0} * {1}", (object) promotionRule.RedemptionAmount, (object) num);
      // The count can only be lowered. It sets how many items receive a discount, not which ones;
      // the ascending price order decides which.
      if (num > promotionRule.MaximumQuantity)
      {
        LogHelper.Instance.Log("> user exceeded the max qty on a qty-based-amount in-cart, resetting discount to max allowed");
        num = promotionRule.MaximumQuantity;
      }
      Decimal result1 = new Decimal();
      // If the amount does not parse, result1 stays 0 and items are still added, each with a zero
      // discount.
      Decimal.TryParse(promotionRule.RedemptionAmount, out result1);
      foreach (IRentalShoppingCartTitleItem shoppingCartTitleItem in list)
      {
        if (result.PromotionItems.Count<IPromotionItem>() < num)
          result.PromotionItems.Add((IPromotionItem) new PromotionItem()
          {
            RentalShoppingCartItem = shoppingCartTitleItem,
            PromotionAmount = Math.Min(result1, shoppingCartTitleItem?.PricingRecord?.InitialNight ?? 0M)
          });
      }
      result.Price = result.PromotionItems.Sum<IPromotionItem>((Func<IPromotionItem, Decimal>) (x => x.PromotionAmount));
    }

    /// <summary>
    /// Spreads one fixed budget over rental items from the cheapest up until the budget runs out. A
    /// budget of 2.00 over items at 1.25 and 1.50 gives 1.25 and then 0.75, for a Price of 2.00. An
    /// unparsable amount returns before any items are added.
    /// </summary>
    private void ComputeFixedAmountPromoPrice(
      IRentalShoppingCart rentalShoppingCart,
      Brarito.Rental.Services.Promotion.PromotionRule promotionRule,
      IPromoCodeValidationInfo result)
    {
      Decimal result1 = new Decimal();
      if (!Decimal.TryParse(promotionRule.RedemptionAmount, out result1))
        return;
      // This query uses the Rental action with no sequence and no product-type list instead of the
      // rule's own action and sequence, and max_qty is not applied here.
      List<IRentalShoppingCartTitleItem> list = Enumerable.ToList<IRentalShoppingCartTitleItem>(Enumerable.ThenBy<IRentalShoppingCartTitleItem, long>(Enumerable.OrderBy<IRentalShoppingCartTitleItem, Decimal>(rentalShoppingCart.GetTitleItemsByCriteria(new RentalShoppingCartItemAction?(RentalShoppingCartItemAction.Rental), new RentalShoppingCartItemSequence?(), promotionRule.TitleType, promotionRule.TitleFamily, promotionRule.IncludeProducts, promotionRule.ExcludeProducts, (List<TitleType>) null, new int?(), (List<int>) null, false, true, false, new bool?(false), false), (Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)), (Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)));
      Decimal num1 = result1;
      foreach (IRentalShoppingCartTitleItem shoppingCartTitleItem in list)
      {
        Decimal? nullable2;
        // The budget is reduced by the full first night, not by the capped amount, so it can go
        // below zero. Once it does, later items get nothing.
        if (num1 > 0M)
        {
          PromotionItem promotionItem = new PromotionItem();
          promotionItem.RentalShoppingCartItem = shoppingCartTitleItem;
          Decimal num3 = num1;
          nullable2 = shoppingCartTitleItem?.PricingRecord?.InitialNight;
          Decimal num4 = nullable2 ?? 0M;
          Decimal num5 = Math.Min(num3, num4);
          promotionItem.PromotionAmount = num5;
          result.PromotionItems.Add((IPromotionItem) promotionItem);
          Decimal num6 = num1;
          nullable2 = shoppingCartTitleItem?.PricingRecord?.InitialNight;
          Decimal valueOrDefault = nullable2.GetValueOrDefault();
          num1 = num6 - valueOrDefault;
        }
      }
      result.Price = result.PromotionItems.Sum<IPromotionItem>((Func<IPromotionItem, Decimal>) (x => x.PromotionAmount));
    }

    /// <summary>
    /// Spreads a budget taken from the product type's pricing record, not from a number in the
    /// rule. It returns at once for NoRestriction family, or for NonMedia type unless the family is
    /// Games.
    /// </summary>
    private void ComputeProductTypePromo(
      IRentalShoppingCart rentalShoppingCart,
      Brarito.Rental.Services.Promotion.PromotionRule promotionRule,
      IPromoCodeValidationInfo result)
    {
      if (promotionRule.TitleFamily == TitleFamily.NoRestriction || promotionRule.TitleType == TitleType.NonMedia && promotionRule.TitleFamily != TitleFamily.Games)
        return;
      IPricingRecord pricingRecord = ServiceLocator.Instance.GetService<IPricingService>().GetProductTypePricingRecord(promotionRule.TitleFamily, promotionRule.TitleType, true);
      Decimal redemptionAmount = new Decimal();
      if (pricingRecord != null)
      {
        // Only "initial_night" and "extra_night" are recognised. Any other value, or a missing
        // pricing record, leaves the budget at 0, so no items are added and Price is 0.
        switch (promotionRule.RedemptionAmount)
        {
          case "initial_night":
            redemptionAmount = pricingRecord.InitialNight;
            break;
          case "extra_night":
            redemptionAmount = pricingRecord.ExtraNight;
            break;
        }
      }
      List<IRentalShoppingCartTitleItem> list = Enumerable.ToList<IRentalShoppingCartTitleItem>(Enumerable.ThenBy<IRentalShoppingCartTitleItem, long>(Enumerable.OrderBy<IRentalShoppingCartTitleItem, Decimal>(rentalShoppingCart.GetTitleItemsByCriteria(new RentalShoppingCartItemAction?(RentalShoppingCartItemAction.Rental), new RentalShoppingCartItemSequence?(), promotionRule.TitleType, promotionRule.TitleFamily, promotionRule.IncludeProducts, promotionRule.ExcludeProducts, (List<TitleType>) null, new int?(), (List<int>) null, false, true, false, new bool?(false), false), (Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)), (Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)));
      Decimal num = redemptionAmount;
      // The budget is spent the same way as in ComputeFixedAmountPromoPrice. A 1.99 budget over
      // items at 0.99 and 2.49 gives 0.99 and then 1.00.
      foreach (IRentalShoppingCartTitleItem shoppingCartTitleItem in list)
      {
        if (num > 0M)
        {
          PromotionItem promotionItem = new PromotionItem();
          promotionItem.RentalShoppingCartItem = shoppingCartTitleItem;
          Decimal num1 = num;
          Decimal? nullable = shoppingCartTitleItem?.PricingRecord?.InitialNight;
          Decimal num2 = nullable ?? 0M;
          Decimal num3 = Math.Min(num1, num2);
          promotionItem.PromotionAmount = num3;
          result.PromotionItems.Add((IPromotionItem) promotionItem);
          Decimal num4 = num;
          nullable = shoppingCartTitleItem?.PricingRecord?.InitialNight;
          Decimal valueOrDefault = nullable.GetValueOrDefault();
          num = num4 - valueOrDefault;
        }
      }
      result.Price = result.PromotionItems.Sum<IPromotionItem>((Func<IPromotionItem, Decimal>) (x => x.PromotionAmount));
    }

    /// <summary>
    /// With no promotion applied this returns true. Otherwise the promotion's name must equal the
    /// redemption code exactly, including letter case.
    /// </summary>
    private bool PromoCodeMatchesInCartRedemptionCode(
      IPromotion promotion,
      Brarito.Rental.Services.Promotion.PromotionRule promotionRule)
    {
      if (promotion != null)
        return promotion?.Name == promotionRule?.RedemptionCode;
      return true;
    }

    /// <summary>
    /// Returns the first rule that has an offer_action, which is the browse_filter rule in
    /// templates A and M. It returns null while a free offer runs or when no rule has an action.
    /// </summary>
    public IPromotionRule GetInCartPromoActionRule()
    {
      IPromotionRule inCartPromoActionRule = (IPromotionRule) null;
      if (!this.IsFreeInCartOfferRunning && this._inCartPromoRules != null)
      {
        foreach (Dictionary<string, object> inCartPromoRule in this._inCartPromoRules)
        {
          IPromotionRule promotionRule = (IPromotionRule) new Brarito.Rental.Services.Promotion.PromotionRule(inCartPromoRule);
          if (promotionRule.OfferAction != null)
          {
            inCartPromoActionRule = promotionRule;
            break;
          }
        }
      }
      return inCartPromoActionRule;
    }

    /// <summary>
    /// Returns the first non-null redemption code. The default template has none, so the
    /// SetPromoTo* methods do nothing while it is loaded.
    /// </summary>
    public string GetInCartPromoCode()
    {
      string inCartPromoCode = (string) null;
      if (this._inCartPromoRules != null)
      {
        foreach (Dictionary<string, object> inCartPromoRule in this._inCartPromoRules)
        {
          Brarito.Rental.Services.Promotion.PromotionRule promotionRule = new Brarito.Rental.Services.Promotion.PromotionRule(inCartPromoRule);
          if (promotionRule.RedemptionCode != null)
          {
            inCartPromoCode = promotionRule.RedemptionCode;
            break;
          }
        }
      }
      return inCartPromoCode;
    }

    /// <summary>
    /// Returns the first redemption_amount that parses as a decimal, or 0. Template M's
    /// "initial_night" does not parse, so it is skipped.
    /// </summary>
    private Decimal GetRedemptionAmountFromInCartPromo()
    {
      Decimal result1 = new Decimal();
      if (this._inCartPromoRules != null)
      {
        foreach (Dictionary<string, object> inCartPromoRule in this._inCartPromoRules)
        {
          Brarito.Rental.Services.Promotion.PromotionRule promotionRule = new Brarito.Rental.Services.Promotion.PromotionRule(inCartPromoRule);
          if (promotionRule.RedemptionAmount != null)
          {
            Decimal result2 = new Decimal();
            if (Decimal.TryParse(promotionRule.RedemptionAmount, out result2))
            {
              result1 = result2;
              break;
            }
          }
        }
      }
      return result1;
    }

    /// <summary>
    /// The last rule that has a product_family key wins. With no such rule the result is
    /// NoRestriction.
    /// </summary>
    private TitleFamily GetTitleFamilyFromInCartPromo()
    {
      TitleFamily result = TitleFamily.NoRestriction;
      if (this._inCartPromoRules != null)
      {
        foreach (Dictionary<string, object> inCartPromoRule in this._inCartPromoRules)
        {
          if (((IEnumerable<string>) inCartPromoRule.Keys).Contains<string>(Brarito.Rental.Services.Promotion.PromotionRule.Constants.ProductFamily))
          {
            Brarito.Rental.Services.Promotion.PromotionRule promotionRule = new Brarito.Rental.Services.Promotion.PromotionRule(inCartPromoRule);
            result = promotionRule.TitleFamily;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// The last rule that has a product_type key wins. With no such rule the result is NonMedia.
    /// </summary>
    private TitleType GetTitleTypeFromInCartPromo()
    {
      TitleType result = TitleType.NonMedia;
      if (this._inCartPromoRules != null)
      {
        foreach (Dictionary<string, object> inCartPromoRule in this._inCartPromoRules)
        {
          if (((IEnumerable<string>) inCartPromoRule.Keys).Contains<string>(Brarito.Rental.Services.Promotion.PromotionRule.Constants.ProductType))
          {
            Brarito.Rental.Services.Promotion.PromotionRule promotionRule = new Brarito.Rental.Services.Promotion.PromotionRule(inCartPromoRule);
            result = promotionRule.TitleType;
          }
        }
      }
      return result;
    }

    public void SetFreeInCartPromo(IRentalShoppingCart rentalShoppingCart)
    {
      // A free in-cart promo is a fixed-price promotion with a value of 0.
      this.SetPromoToFixedPriceInCart(rentalShoppingCart, Decimal.Zero);
    }

    public void SetRentTwoInCartPromo(IRentalShoppingCart rentalShoppingCart)
    {
      // The amount is read before the cart null check. A null cart returns without building
      // anything.
      Decimal redemptionAmount = this.GetRedemptionAmountFromInCartPromo();
      if (rentalShoppingCart == null)
        return;
      this.SetPromoToFixedPriceInCart(rentalShoppingCart, redemptionAmount);
    }

    /// <summary>
    /// Builds a fixed-dollar promotion named after the first in-cart redemption code and applies it
    /// through SetPromotion. It does nothing when no rule has a code or the cart is null; the cart
    /// is only checked, not changed.
    /// </summary>
    public void SetPromoToFixedPriceInCart(IRentalShoppingCart rentalShoppingCart, Decimal promoValue)
    {
      string name = this.GetInCartPromoCode();
      if (name == null || rentalShoppingCart == null)
        return;
      Brarito.Rental.Services.Promotion.Promotion promotion = new Brarito.Rental.Services.Promotion.Promotion();
      promotion.Name = name;
      promotion.DiscountType = DiscountType.FixedDollarValue;
      promotion.OriginalPrice = promoValue;
      promotion.Price = promoValue;
      promotion.Quantity = 1;
      promotion.Intent = PromotionIntentCode.MonetaryDiscount;
      promotion.OriginalPercent = Decimal.Zero;
      promotion.Percent = Decimal.Zero;
      promotion.RentQuantity = 0;
      promotion.RentFormat = new PromotionRentFormat?();
      promotion.GetQuantity = 0;
      promotion.GetFormat = new PromotionGetFormat?();
      promotion.CampaignTitles = (ICampaignTitles) null;
      promotion.ProductTypeId = new int?();
      promotion.FormatIds = (List<int>) null;
      promotion.ActionCode = PromotionActionCode.PostOffer;
      this.SetPromotion((IPromotion) promotion);
    }

    /// <summary>
    /// Same shape as SetPromoToFixedPriceInCart, but with a price of 0 and the
    /// PostOfferFirstNightFree intent.
    /// </summary>
    public void SetPromoToFirstNightFreeItemInCart(IRentalShoppingCart rentalShoppingCart)
    {
      string name = this.GetInCartPromoCode();
      if (name == null || rentalShoppingCart == null)
        return;
      Brarito.Rental.Services.Promotion.Promotion promotion = new Brarito.Rental.Services.Promotion.Promotion();
      promotion.Name = name;
      promotion.DiscountType = DiscountType.FixedDollarValue;
      promotion.OriginalPrice = Decimal.Zero;
      promotion.Price = Decimal.Zero;
      promotion.Quantity = 1;
      promotion.Intent = PromotionIntentCode.PostOfferFirstNightFree;
      promotion.OriginalPercent = Decimal.Zero;
      promotion.Percent = Decimal.Zero;
      promotion.RentQuantity = 0;
      promotion.RentFormat = new PromotionRentFormat?();
      promotion.GetQuantity = 0;
      promotion.GetFormat = new PromotionGetFormat?();
      promotion.CampaignTitles = (ICampaignTitles) null;
      promotion.ProductTypeId = new int?();
      promotion.FormatIds = (List<int>) null;
      promotion.ActionCode = PromotionActionCode.PostOffer;
      this.SetPromotion((IPromotion) promotion);
    }

    /// <summary>
    /// Has two paths. An employee offer with a target line item gets a promotion priced by
    /// CalcInCartOfferPromoAmount and tied to that item. Any other offer gets an intent chosen from
    /// its discount type and a price taken from the offer, and then the service's current cart is
    /// revalidated. A null cart or offer does nothing.
    /// </summary>
    public void SetPromoFromCustomerOffer(
      IRentalShoppingCart rentalShoppingCart,
      CustomerOffer offer,
      IRentalShoppingCartTitleItem applyToLineItem)
    {
      if (rentalShoppingCart == null || offer == null)
        return;
      Decimal num = this.CalcInCartOfferPromoAmount(applyToLineItem, offer);
      if (offer.CustomerSegmentType == CustomerSegmentType.Employee && applyToLineItem != null)
      {
        Brarito.Rental.Services.Promotion.Promotion promotion = new Brarito.Rental.Services.Promotion.Promotion();
        // The promotion code is used when present, otherwise the offer discount code. Having no
        // promotion code also switches the discount type to EmployeeOneNight.
        promotion.Name = offer.PromotionCode != null ? offer.PromotionCode : offer.OfferDiscountCode;
        promotion.DiscountType = offer.PromotionCode == null ? DiscountType.EmployeeOneNight : DiscountType.FixedDollarValue;
        promotion.OriginalPrice = num;
        promotion.Price = num;
        promotion.Quantity = 1;
        promotion.Intent = PromotionIntentCode.MonetaryDiscount;
        promotion.OriginalPercent = Decimal.Zero;
        promotion.Percent = Decimal.Zero;
        promotion.RentQuantity = 0;
        promotion.RentFormat = new PromotionRentFormat?();
        promotion.GetQuantity = 0;
        promotion.GetFormat = new PromotionGetFormat?();
        promotion.CampaignTitles = (ICampaignTitles) null;
        promotion.ProductTypeId = new int?();
        promotion.FormatIds = (List<int>) null;
        promotion.ActionCode = offer.ActionCode == ActionCode.PreOffer ? PromotionActionCode.PreOffer : PromotionActionCode.PostOffer;
        promotion.PromotionItems.Add((IPromotionItem) new PromotionItem()
        {
          PromotionAmount = num,
          RentalShoppingCartItem = applyToLineItem
        });
        this.SetPromotion((IPromotion) promotion);
      }
      else
      {
        PromotionIntentCode promotionIntentCode;
        // Coupon becomes first-night-free, FreeUpTo1 becomes free-up-to, and every other type
        // becomes a monetary discount.
        if (offer.DiscountType == OfferDiscountType.Coupon)
          promotionIntentCode = PromotionIntentCode.PostOfferFirstNightFree;
        else if (offer.DiscountType == OfferDiscountType.FreeUpTo1)
          promotionIntentCode = PromotionIntentCode.PostOfferFreeUpTo;
        else
          promotionIntentCode = PromotionIntentCode.MonetaryDiscount;
        PromotionIntentCode intent = promotionIntentCode;
        // A coupon's price is 0 because its value is the whole first night. Other offers carry
        // their own Amount.
        Decimal originalPrice = offer.DiscountType == OfferDiscountType.Coupon ? Decimal.Zero : offer.Amount;
        Brarito.Rental.Services.Promotion.Promotion promotion = new Brarito.Rental.Services.Promotion.Promotion();
        promotion.Name = offer.PromotionCode != null ? offer.PromotionCode : offer.OfferDiscountCode;
        promotion.DiscountType = offer.PromotionCode == null ? DiscountType.EmployeeOneNight : DiscountType.FixedDollarValue;
        promotion.Price = originalPrice;
        promotion.OriginalPrice = originalPrice;
        promotion.Quantity = 1;
        promotion.Intent = intent;
        promotion.OriginalPercent = Decimal.Zero;
        promotion.Percent = Decimal.Zero;
        promotion.RentQuantity = 0;
        promotion.RentFormat = new PromotionRentFormat?();
        promotion.GetQuantity = 0;
        promotion.GetFormat = new PromotionGetFormat?();
        promotion.CampaignTitles = (ICampaignTitles) new CampaignTitles()
        {
          Include = offer.IncludeTitles
        };
        promotion.ProductTypeId = new int?((int) offer.TitleFamily.Value);
        // When IncludeFormats is false, the offer's ids are replaced by their complement within
        // TitleType, so the promotion always holds a list of allowed format ids.
        promotion.FormatIds = offer.IncludeFormats ? offer.FormatIds : this.GetFilteredFormatIds(offer.FormatIds);
        promotion.ActionCode = offer.ActionCode == ActionCode.PreOffer ? PromotionActionCode.PreOffer : PromotionActionCode.PostOffer;
        this.SetPromotion((IPromotion) promotion);
        IRentalShoppingCartService service = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
        // The revalidation runs after SetPromotion so the cart sees the new promotion. It acts on
        // the service's current cart, not on the rentalShoppingCart argument.
        service.CurrentRentalShoppingCart.ValidateAndUpdatePromoCode();
        service.CurrentRentalShoppingCart.UpdateServiceFee();
      }
    }

    /// <summary>
    /// Returns every TitleType value not in formatIds, as ints. If the enum's values were 1, 2 and
    /// 3 and formatIds held 1, the result would be 2 and 3. A null list gives an empty result.
    /// </summary>
    private List<int> GetFilteredFormatIds(List<int> formatIds)
    {
      List<int> intList = new List<int>();
      if (formatIds != null)
      {
        foreach (TitleType titleType in (TitleType[]) Enum.GetValues(typeof (TitleType)))
        {
          if (!formatIds.Contains((int) titleType))
            intList.Add((int) titleType);
        }
      }
      return intList;
    }

    /// <summary>
    /// Computes the discount for one line item and caps it at the item's price. At a price of 3.00,
    /// 25 percent off gives 0.75, a dollar-off of 5 gives 3.00, and a coupon gives 3.00. A null
    /// line item, or a discount type not listed, gives 0.
    /// </summary>
    public Decimal CalcInCartOfferPromoAmount(
      IRentalShoppingCartTitleItem newLineItem,
      CustomerOffer offer)
    {
      Decimal num1 = new Decimal();
      if (newLineItem != null)
      {
        if (offer.DiscountType == OfferDiscountType.DollarOff)
          num1 = offer.Amount;
        else if (offer.DiscountType == OfferDiscountType.PercentOff)
          num1 = newLineItem.Price * (offer.Amount / new Decimal(100));
        else if (offer.DiscountType == OfferDiscountType.Coupon)
          num1 = newLineItem.Price;
        Decimal num2 = num1;
        Decimal price = newLineItem.Price;
        num1 = Math.Min(num2, price);
      }
      return num1;
    }

    public bool IsFreeInCartOfferRunning
    {
      get
      {
        // True only when ApplicationState's template name equals one of these three strings.
        return ApplicationState.Instance.InCartTemplateName == "FREE DVD I" || ApplicationState.Instance.InCartTemplateName == "FREE BLU-RAY J" || ApplicationState.Instance.InCartTemplateName == "FREE GAME K";
      }
    }

    /// <summary>
    /// True only when no promotion is applied, a free offer is running, ValidateFreeInCartOffer
    /// finds a qualifying item, and the current cart has not yet been shown the offer. A missing
    /// service or cart counts as not shown.
    /// </summary>
    public bool NeedToShowFreeInCartMessage
    {
      get
      {
        IRentalShoppingCartService service = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
        if (this.GetPromotion() == null && this.IsFreeInCartOfferRunning)
        {
          bool? isCartValid = this.ValidateFreeInCartOffer()?.IsCartValid;
          bool flag = true;
          if ((isCartValid.GetValueOrDefault() == flag & isCartValid.HasValue ? (!(service?.CurrentRentalShoppingCart?.InCartPromoOfferMade).GetValueOrDefault() ? 1 : 0) : 0) != 0)
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Picks the cheapest rental in the current cart whose family and type match the loaded rules,
    /// ordered by InitialNight and then ProductId, and discounts its whole first night. An empty
    /// match gives IsCartValid false and a Price of 0.
    /// </summary>
    public IPromoCodeValidationInfo ValidateFreeInCartOffer()
    {
      IPromoCodeValidationInfo promoCodeInfo = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      TitleFamily titleFamilyFromInCartPromo = this.GetTitleFamilyFromInCartPromo();
      TitleType partFromInCartPromo = this.GetTitleTypeFromInCartPromo();
      List<long> excludeProducts = (List<long>) null;
      IRentalShoppingCartService service = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
      if (service.CurrentRentalShoppingCart != null)
      {
        IRentalShoppingCartTitleItem shoppingCartTitleItem = Enumerable.FirstOrDefault<IRentalShoppingCartTitleItem>(Enumerable.ThenBy<IRentalShoppingCartTitleItem, long>(Enumerable.OrderBy<IRentalShoppingCartTitleItem, Decimal>(service.CurrentRentalShoppingCart.GetTitleItemsByCriteria(new RentalShoppingCartItemAction?(RentalShoppingCartItemAction.Rental), new RentalShoppingCartItemSequence?(), partFromInCartPromo, titleFamilyFromInCartPromo, (List<long>) null, excludeProducts, (List<TitleType>) null, new int?(), (List<int>) null, false, true, false, new bool?(), false), (Func<IRentalShoppingCartTitleItem, Decimal>) (x => x?.PricingRecord?.InitialNight ?? 0M)), (Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)));
        bool flag;
        promoCodeInfo.IsCartValid = flag = shoppingCartTitleItem != null;
        // Price is set before the flag is checked, so it is 0 when no item was found and the
        // item's first night otherwise.
        promoCodeInfo.Price = shoppingCartTitleItem?.PricingRecord?.InitialNight ?? 0M;
        if (flag)
        {
          promoCodeInfo.PromotionItems.Add((IPromotionItem) new PromotionItem()
          {
            RentalShoppingCartItem = shoppingCartTitleItem,
            PromotionAmount = promoCodeInfo.Price
          });
          ((ICollection<IRentalShoppingCartTitleItem>) promoCodeInfo.QualifyingItems).Add(shoppingCartTitleItem);
        }
      }
      return promoCodeInfo;
    }

    public bool IsRentTwoInCartOfferRunning
    {
      get
      {
        // True only for this one template name.
        return ApplicationState.Instance.InCartTemplateName == "RTWO MONEY OFF L";
      }
    }

    public bool NeedToShowRentTwoInCartMessage
    {
      get
      {
        // The count comes from ValidateRentTwoInCartPromo, which adds at most two qualifying
        // items, so it is 0, 1 or 2. With one item the prompt shows only until the offer has been
        // made; with two it keeps showing.
        IPromoCodeValidationInfo promoCodeInfo = Instance.ValidateRentTwoInCartPromo();
        int qualifyingCount = (promoCodeInfo?.QualifyingItems?.Count).GetValueOrDefault();
        bool flag1 = qualifyingCount == 1 && !(this.RentalShoppingCart?.InCartPromoOfferMade ?? false);
        bool flag2 = qualifyingCount > 1;
        if (this.IsRentTwoInCartOfferRunning)
        {
          // The prompt is suppressed when the cart is marked do-not-show or a promotion is already
          // applied, even if the counts above would show it.
          if (!(this.RentalShoppingCart?.InCartDoNotShow ?? false) && this.GetPromotion() == null)
            return flag1 | flag2;
        }
        return false;
      }
    }

    public bool IsExcludeEmptyCaseInCartOfferRunning
    {
      get
      {
        // Checks the same two names as IsExclude4KInCartOfferRunning, so the two flags are always
        // on or off together.
        return ApplicationState.Instance.InCartTemplateName == "ROGO MOVIE A" || ApplicationState.Instance.InCartTemplateName == "FREE NIGHT M";
      }
    }

    public bool IsExclude4KInCartOfferRunning
    {
      get
      {
        return ApplicationState.Instance.InCartTemplateName == "ROGO MOVIE A" || ApplicationState.Instance.InCartTemplateName == "FREE NIGHT M";
      }
    }

    public bool IsExcludeDiscountRestrictionInCartOfferRunning
    {
      get
      {
        // Only this template turns on the discount-restriction exclusion read by
        // GetInCartExcludeDiscountRestriction.
        return ApplicationState.Instance.InCartTemplateName == "FREE NIGHT M";
      }
    }

    public bool IsFirstNightFreeItemInCartOfferRunning
    {
      get
      {
        return ApplicationState.Instance.InCartTemplateName == "FREE NIGHT M";
      }
    }

    public bool NeedToShowReturnVisitIneligibleCartWarning
    {
      get
      {
        // Each missing piece along these null chains counts as false or zero. The warning needs a
        // return-visit, first-night-free promotion with no discount used yet and the warning not
        // already shown.
        bool isReturnVisit = (this.RentalShoppingCart?.Promotion?.IsReturnVisit).GetValueOrDefault();
        bool isFirstNightFree = this.RentalShoppingCart?.Promotion?.Intent == PromotionIntentCode.PostOfferFirstNightFree;
        bool hasDiscountUsed = (this.RentalShoppingCart?.Totals?.DiscountAmountUsed).GetValueOrDefault() > Decimal.Zero;
        bool warningShown = this.BrowseState?.ReturnVisitIneligibleCartWarningShown ?? false;
        return isReturnVisit & isFirstNightFree && !hasDiscountUsed && !warningShown;
      }
    }

    private IRentalShoppingCartService RentalShoppingCartService
    {
      get
      {
        // The service and the cart are looked up on each access, so these properties follow
        // whichever cart the service currently holds.
        return ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
      }
    }

    private IRentalShoppingCart RentalShoppingCart
    {
      get
      {
        return this.RentalShoppingCartService?.CurrentRentalShoppingCart;
      }
    }

    private IBrowseState BrowseState
    {
      get
      {
        return Brarito.Rental.Services.Session.Session.Instance?.BrowseState;
      }
    }

    /// <summary>
    /// Discounts the two cheapest rentals, excluding the in-cart exclude list, from one shared
    /// budget. The cart is valid with more than one rental. A 2.00 budget over items at 0.99, 1.49
    /// and 3.00 gives 0.99 and then 1.01, for a Price of 2.00. Because each amount is capped at
    /// what is left, the budget never goes negative.
    /// </summary>
    public IPromoCodeValidationInfo ValidateRentTwoInCartPromo()
    {
      IPromoCodeValidationInfo result = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      List<long> inCartExcludeTitleList = this.GetInCartExcludeTitleList();
      if (this.RentalShoppingCart != null)
      {
        List<IRentalShoppingCartTitleItem> list = Enumerable.ToList<IRentalShoppingCartTitleItem>(Enumerable.ThenBy<IRentalShoppingCartTitleItem, long>(Enumerable.OrderBy<IRentalShoppingCartTitleItem, Decimal>(this.RentalShoppingCart.GetTitleItemsByCriteria(new RentalShoppingCartItemAction?(RentalShoppingCartItemAction.Rental), new RentalShoppingCartItemSequence?(), TitleType.NonMedia, TitleFamily.NoRestriction, (List<long>) null, inCartExcludeTitleList, (List<TitleType>) null, new int?(), (List<int>) null, false, true, false, new bool?(false), false), (Func<IRentalShoppingCartTitleItem, Decimal>) (x => x?.PricingRecord?.InitialNight ?? 0M)), (Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)));
        result.IsCartValid = list.Count<IRentalShoppingCartTitleItem>() > 1;
        Decimal num1 = this.GetRedemptionAmountFromInCartPromo();
        foreach (IRentalShoppingCartTitleItem shoppingCartTitleItem in list)
        {
          // If QualifyingItems were null, the count would be null, the comparison false, and
          // nothing would be added.
          int? count = result.QualifyingItems?.Count;
          int num2 = 2;
          if (count.GetValueOrDefault() < num2 & count.HasValue)
          {
            PromotionItem promotionItem = new PromotionItem();
            promotionItem.RentalShoppingCartItem = shoppingCartTitleItem;
            Decimal num3 = num1;
            Decimal? nullable1 = shoppingCartTitleItem?.PricingRecord?.InitialNight;
            Decimal num4 = nullable1 ?? 0M;
            Decimal num5 = Math.Min(num3, num4);
            promotionItem.PromotionAmount = num5;
            result.PromotionItems.Add((IPromotionItem) promotionItem);
            ((ICollection<IRentalShoppingCartTitleItem>) result.QualifyingItems).Add(shoppingCartTitleItem);
            num1 -= num5;
          }
        }
        result.Price = result.PromotionItems.Sum<IPromotionItem>((Func<IPromotionItem, Decimal>) (x => x.PromotionAmount));
      }
      return result;
    }

    public List<long> GetInCartIncludeTitleList()
    {
      return this.GetInCartTitleList(true);
    }

    public List<long> GetInCartExcludeTitleList()
    {
      return this.GetInCartTitleList(false);
    }

    /// <summary>
    /// Collects product ids from the include or exclude list of each rule that has an offer_action,
    /// splitting on commas, trimming, skipping non-numbers and dropping duplicates. "12, 15,12,x"
    /// gives 12 and 15. It returns an empty list when no rules are loaded or a free offer runs.
    /// </summary>
    private List<long> GetInCartTitleList(bool include)
    {
      List<long> inCartTitleList = new List<long>();
      if (this._inCartPromoRules != null && !this.IsFreeInCartOfferRunning)
      {
        // For the empty-case-excluding templates, the exclude list also starts with the fixed
        // product id 1139.
        if (this.IsExcludeEmptyCaseInCartOfferRunning && !include)
          inCartTitleList.Add(1139L);
        foreach (Dictionary<string, object> inCartPromoRule in this._inCartPromoRules)
        {
          if (inCartPromoRule != null)
          {
            object offerActionObject = (object) null;
            inCartPromoRule.TryGetValue("offer_action", out offerActionObject);
            if (offerActionObject != null)
            {
              object titleListObject = (object) null;
              string key = include ? "product_id_list" : "exclude_id_list";
              if (inCartPromoRule.TryGetValue(key, out titleListObject) && titleListObject != null)
              {
                string[] strArray = titleListObject.ToString().Split(',');
                if (strArray != null)
                {
                  foreach (string s in strArray)
                  {
                    long result;
                    if (long.TryParse(s.Trim(), out result) && !inCartTitleList.Contains(result))
                      inCartTitleList.Add(result);
                  }
                }
              }
            }
          }
        }
      }
      return inCartTitleList;
    }

    public List<TitleType> GetInCartExcludeTitleTypeList()
    {
      List<TitleType> titleTypeList = new List<TitleType>();
      // Adds MediaMovieUhd only while template A or M is loaded and no free offer runs.
      if (this._inCartPromoRules != null && !this.IsFreeInCartOfferRunning && this.IsExclude4KInCartOfferRunning)
        titleTypeList.Add(TitleType.MediaMovieUhd);
      return titleTypeList;
    }

    public bool GetInCartExcludeDiscountRestriction()
    {
      bool discountRestriction = false;
      // True only while template M's rules are loaded and no free offer runs.
      if (this._inCartPromoRules != null && !this.IsFreeInCartOfferRunning && this.IsExcludeDiscountRestrictionInCartOfferRunning)
        discountRestriction = true;
      return discountRestriction;
    }

    /// <summary>
    /// Builds settings from the kiosk's in-cart details. If those name a known template, it copies
    /// that template's rules, fills each {{VARIABLE}} placeholder, and stores the result and the
    /// template name. With no settings, or the "DEFAULT NO OFFER" name, it falls back to the
    /// default template.
    /// </summary>
    public void LoadInCartData(KioskInCartDetails inCart)
    {
      List<Dictionary<string, object>> settingsDictList = this.GetKCSInCartConfigSettings(inCart);
      Dictionary<string, object> dictionary = settingsDictList != null && settingsDictList.Count > 0 ? settingsDictList[0] : (Dictionary<string, object>) null;
      bool flag = false;
      if (dictionary != null)
      {
        object obj1 = (object) null;
        dictionary.TryGetValue("template_name", out obj1);
        string str1 = obj1 != null ? obj1.ToString() : null;
        // Once flag is true the default fallback below is skipped even if a later step fails.
        // _inCartPromoRules and the template name then keep their previous values, and only a log
        // line records the failure.
        if (str1 != "DEFAULT NO OFFER")
        {
          flag = true;
          LogHelper.Instance.Log("> InCart template loaded: {0}", (object) str1);
          List<Dictionary<string, object>> vendingRuleSet = this.GetInCartWorkingRuleSet(str1);
          List<Dictionary<string, object>> workingRuleSetCopy = (List<Dictionary<string, object>>) null;
          if (vendingRuleSet != null)
          {
            workingRuleSetCopy = new List<Dictionary<string, object>>();
            // Each rule dictionary is copied so that placeholder replacement does not write into
            // the template fields. Without the copy, the first load would leave no placeholders
            // for a later load with different values.
            vendingRuleSet.ForEach((Action<Dictionary<string, object>>) (ruleSet => workingRuleSetCopy.Add(new Dictionary<string, object>((IDictionary<string, object>) ruleSet))));
          }
          if (workingRuleSetCopy != null)
          {
            object obj2 = this.GetInCartVariablesUsed(str1);
            if (obj2 != null)
            {
              // The template lists the variable names it needs, and each must be present in the
              // settings. Template A needs three, and FixedDiscount settings supply exactly
              // EXCLUDED_TITLES, DISCOUNT_AMOUNT and PROMO_CODE, so 3 equals 3 and the template is
              // used.
              string[] strArray = obj2.ToString().Split(',');
              Dictionary<string, string> inCartMacroMap = new Dictionary<string, string>();
              foreach (string str2 in strArray)
              {
                object obj3 = (object) null;
                if (dictionary.TryGetValue(str2, out obj3))
                {
                  inCartMacroMap[str2] = obj3.ToString();
                  LogHelper.Instance.Log("> Loaded {0} = {1}", (object) str2, (object) obj3.ToString());
                }
              }
              LogHelper.Instance.Log("> Variable count: {0}, macro count: {1}", (object) strArray.Length, (object) inCartMacroMap.Count);
              if (strArray.Length == inCartMacroMap.Count)
              {
                foreach (KeyValuePair<string, string> keyValuePair in inCartMacroMap)
                {
                  LogHelper.Instance.Log("> making replacements for: {0}", (object) keyValuePair.Key);
                  string str2 = keyValuePair.Value;
                  // Title lists are widened with the child ids of multi-disc products before
                  // replacement, so exclusions also cover each disc.
                  if (keyValuePair.Key == "INCLUDED_TITLES" || keyValuePair.Key == "EXCLUDED_TITLES")
                    str2 = this.AddMultiDiscs(inCartMacroMap[keyValuePair.Key]);
                  foreach (Dictionary<string, object> dictionary1 in workingRuleSetCopy)
                  {
                    // Changes are collected first and written after the loop, because a Dictionary
                    // cannot be changed while it is being enumerated.
                    Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, object> keyValuePair1 in dictionary1)
                    {
                      string str3 = keyValuePair1.Value?.ToString() ?? "";
                      // The doubled braces in the format string yield {{KEY}}. For DISCOUNT_AMOUNT
                      // with a value of "1.00", "Add a Movie for ${{DISCOUNT_AMOUNT}} Off Today!"
                      // becomes "Add a Movie for $1.00 Off Today!".
                      string oldValue = string.Format("{{{{{0}}}}}", keyValuePair.Key);
                      if (str3.Contains(oldValue))
                      {
                        string str4 = str3.Replace(oldValue, str2);
                        LogHelper.Instance.Log("> replacing {0} with {1}", (object) keyValuePair1.Value, (object) str4);
                        dictionary2[keyValuePair1.Key] = str4;
                      }
                    }
                    foreach (KeyValuePair<string, string> keyValuePair1 in dictionary2)
                      dictionary1[keyValuePair1.Key] = (object) keyValuePair1.Value;
                  }
                }
                // The rules and the template name are published only after every replacement is
                // done, so readers never see a half-filled rule set.
                this._inCartPromoRules = workingRuleSetCopy;
                ApplicationState.Instance.InCartTemplateName = str1;
                LogHelper.Instance.Log("> InCart template loaded successfully");
              }
              else
                LogHelper.Instance.Log("> Not all template variables were defined in promotion.config, unable to use template");
            }
            else
              LogHelper.Instance.Log("> InCart template variable names not defined in resource header");
          }
          else
            LogHelper.Instance.Log("> InCart template resource file {0} missing or unable to load", (object) str1);
        }
      }
      if (!flag)
      {
        // The default rules are used as they are, without a copy or replacement. The template name
        // is set to the default's program name, which matches none of the offer flags.
        this._inCartPromoRules = this.GetInCartWorkingRuleSet("in_cart_promotion_v2");
        object obj = this.GetInCartProgramName("in_cart_promotion_v2");
        ApplicationState.Instance.InCartTemplateName = obj != null ? obj.ToString() : null;
        LogHelper.Instance.Log("InCart loaded: {0}", (object) (obj != null ? obj.ToString() : null));
      }
    }

    /// <summary>
    /// FixedDiscount maps to template A with the exclusions, a discount formatted "N2" (a null
    /// Amount becomes 0.00) and the promo code. FirstNightFree maps to template M without an
    /// amount. Any other type, or a null argument, returns null and leads to the default template.
    /// </summary>
    private List<Dictionary<string, object>> GetKCSInCartConfigSettings(
      KioskInCartDetails inCart)
    {
      if (inCart != null)
      {
        if (inCart.InCartType == InCartType.FixedDiscount)
          return new List<Dictionary<string, object>>()
          {
            new Dictionary<string, object>()
            {
              {
                "template_name",
                (object) "ROGO MOVIE A"
              },
              {
                "EXCLUDED_TITLES",
                (object) string.Join<long>(",", (IEnumerable<long>) inCart.ExcludeTitles)
              },
              {
                "DISCOUNT_AMOUNT",
                (object) inCart.Amount.GetValueOrDefault().ToString("N2")
              },
              {
                "PROMO_CODE",
                (object) inCart.PromoCode
              }
            }
          };
        if (inCart.InCartType == InCartType.FirstNightFree)
          return new List<Dictionary<string, object>>()
          {
            new Dictionary<string, object>()
            {
              {
                "template_name",
                (object) "FREE NIGHT M"
              },
              {
                "EXCLUDED_TITLES",
                (object) string.Join<long>(",", (IEnumerable<long>) inCart.ExcludeTitles)
              },
              {
                "PROMO_CODE",
                (object) inCart.PromoCode
              }
            }
          };
      }
      return (List<Dictionary<string, object>>) null;
    }

    private List<Dictionary<string, object>> GetInCartWorkingRuleSet(string templateName)
    {
      // An unknown name returns null, which LoadInCartData reports as a missing template.
      if (templateName == "in_cart_promotion_v2")
        return this._inCartOfferTemplateDefault.Content;
      if (templateName == "ROGO MOVIE A")
        return this._inCartOfferTemplateA.Content;
      if (templateName == "FREE NIGHT M")
        return this._inCartOfferTemplateM.Content;
      return (List<Dictionary<string, object>>) null;
    }

    private object GetInCartVariablesUsed(string templateName)
    {
      // The default template needs no variables, so only templates A and M are listed.
      if (templateName == "ROGO MOVIE A")
        return this._inCartOfferTemplateA.VariablesUsed;
      if (templateName == "FREE NIGHT M")
        return this._inCartOfferTemplateM.VariablesUsed;
      return (object) null;
    }

    private object GetInCartProgramName(string templateName)
    {
      if (templateName == "in_cart_promotion_v2")
        return this._inCartOfferTemplateDefault.ProgramName;
      if (templateName == "ROGO MOVIE A")
        return this._inCartOfferTemplateA.ProgramName;
      if (templateName == "FREE NIGHT M")
        return this._inCartOfferTemplateM.ProgramName;
      return (object) null;
    }

    /// <summary>
    /// Scans every key of every rule, so when several rules share the key, the last one wins.
    /// </summary>
    private string GetValue(string key)
    {
      string str = (string) null;
      if (this._inCartPromoRules != null)
      {
        foreach (Dictionary<string, object> inCartPromoRule in this._inCartPromoRules)
        {
          foreach (KeyValuePair<string, object> keyValuePair in inCartPromoRule)
          {
            if (keyValuePair.Key == key)
              str = keyValuePair.Value.ToString();
          }
        }
      }
      return str;
    }

    /// <summary>
    /// For each id that resolves to an MDVProduct, adds the ids of its title products that are not
    /// already in the text. Ids that do not parse are kept as they are. Without IDataService the
    /// list comes back unchanged.
    /// </summary>
    private string AddMultiDiscs(string productIdList)
    {
      IDataService service = ServiceLocator.Instance.GetService<IDataService>();
      if (service != null)
      {
        List<string> stringList = new List<string>((IEnumerable<string>) productIdList.Split(','));
        // The loop walks a snapshot, so ids added to stringList during the loop are not looked up
        // again.
        foreach (string s in stringList.ToList<string>())
        {
          long result;
          if (long.TryParse(s, out result))
          {
            IKioskProduct product = (IKioskProduct) null;
            service.GetProduct(result, false, out product);
            MDVProduct mdvProduct = product as MDVProduct;
            if (mdvProduct != null)
            {
              foreach (ITitleProduct titleProduct in ((IEnumerable<ITitleProduct>) mdvProduct.TitleProducts).ToList<ITitleProduct>())
              {
                if (!productIdList.Contains(titleProduct.ProductId.ToString()))
                  stringList.Add(titleProduct.ProductId.ToString());
              }
            }
          }
        }
        // The expanded list replaces the input, joined with "," as the separator.
        productIdList = stringList.Join<string>(",");
      }
      return productIdList;
    }

    /// <summary>
    /// A fallback with no offer. Its one rule needs at least 1001 and at most 1000 cart items,
    /// which no count can meet, and it has no redemption code, action or texts.
    /// </summary>
    private InCartOfferTemplate _inCartOfferTemplateDefault = new InCartOfferTemplate()
    {
      Name = "in_cart_promotion_v2",
      ProgramName = (object) "Default-No-Offer",
      VariablesUsed = (object) null,
      Content = new List<Dictionary<string, object>>()
      {
        new Dictionary<string, object>()
        {
          {
            "offer_condition",
            (object) "cart"
          },
          {
            "min_qty",
            (object) "1001"
          },
          {
            "max_qty",
            (object) "1000"
          },
          {
            "ask_only_once",
            (object) "True"
          }
        }
      }
    };
    /// <summary>
    /// Rules for the fixed-discount offer. Two offer conditions need at least one pre-offer rental
    /// and at most four pre-offer items. A browse filter limits browsing to Movies minus the
    /// excluded titles. Three satisfy rules need items on both sides of the offer and at least two
    /// in total. A fixed_amount redemption covers one post-offer rental. English and Spanish texts
    /// follow. The {{...}} placeholders are filled by LoadInCartData.
    /// </summary>
    private InCartOfferTemplate _inCartOfferTemplateA = new InCartOfferTemplate()
    {
      Name = "ROGO MOVIE A",
      ProgramName = (object) "In-Cart Template A",
      VariablesUsed = (object) "EXCLUDED_TITLES,DISCOUNT_AMOUNT,PROMO_CODE",
      Content = new List<Dictionary<string, object>>()
      {
        new Dictionary<string, object>()
        {
          {
            "offer_condition",
            (object) "cart"
          },
          {
            "item_action",
            (object) "rental"
          },
          {
            "add_sequence",
            (object) "pre_offer"
          },
          {
            "min_qty",
            (object) "1"
          },
          {
            "ask_only_once",
            (object) "True"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "offer_condition",
            (object) "cart"
          },
          {
            "add_sequence",
            (object) "pre_offer"
          },
          {
            "max_qty",
            (object) "4"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "offer_action",
            (object) "browse_filter"
          },
          {
            "product_family",
            (object) "Movies"
          },
          {
            "exclude_id_list",
            (object) "{{EXCLUDED_TITLES}}"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "satisfy_condition",
            (object) "product"
          },
          {
            "item_action",
            (object) "rental"
          },
          {
            "add_sequence",
            (object) "pre_offer"
          },
          {
            "min_qty",
            (object) "1"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "satisfy_condition",
            (object) "product"
          },
          {
            "item_action",
            (object) "rental"
          },
          {
            "add_sequence",
            (object) "post_offer"
          },
          {
            "product_family",
            (object) "Movies"
          },
          {
            "exclude_id_list",
            (object) "{{EXCLUDED_TITLES}}"
          },
          {
            "min_qty",
            (object) "1"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "satisfy_condition",
            (object) "cart"
          },
          {
            "min_qty",
            (object) "2"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "redemption_rule",
            (object) "fixed_amount"
          },
          {
            "redemption_amount",
            (object) "{{DISCOUNT_AMOUNT}}"
          },
          {
            "max_qty",
            (object) "1"
          },
          {
            "add_sequence",
            (object) "post_offer"
          },
          {
            "item_action",
            (object) "rental"
          },
          {
            "exclude_id_list",
            (object) "{{EXCLUDED_TITLES}}"
          },
          {
            "redemption_code",
            (object) "{{PROMO_CODE}}"
          },
          {
            "display_code",
            (object) "False"
          },
          {
            "allow_user_entry",
            (object) "False"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "offer_language",
            (object) "en-US"
          },
          {
            "InCartPromoHeaderMessage",
            (object) "Add a Movie for ${{DISCOUNT_AMOUNT}} Off Today!"
          },
          {
            "InCartPromoBodyMessage",
            (object) "Lucky you! Add a select DVD or Blu-ray Disc™ to your cart, and you’ll get it for ${{DISCOUNT_AMOUNT}} off for the first day.\n\n(Additional daily rental charges apply, plus tax where applicable. Questions? Check out the Brarito terms and conditions.)\n\nReady to pick out another movie?"
          },
          {
            "InCartPromoNoButton",
            (object) "NO THANKS"
          },
          {
            "InCartPromoYesButton",
            (object) "YES"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "offer_language",
            (object) "es-MX"
          },
          {
            "InCartPromoHeaderMessage",
            (object) "¡Añade otro con Descuento de ${{DISCOUNT_AMOUNT}}!"
          },
          {
            "InCartPromoBodyMessage",
            (object) "Añade un DVD o un disco Blu-ray al carrito de la selección ofrecida, y aquilelo con descuento de ${{DISCOUNT_AMOUNT}} al primer día.\n\n(Se cargaría su tarjeta para cada día adicional, más los impuestos donde se aplican. ¿Preguntas? Vea a los Términos y Condiciones de Uso.)\n\n¿Listo seleccionar otra película?"
          },
          {
            "InCartPromoNoButton",
            (object) "NO GRACIAS"
          },
          {
            "InCartPromoYesButton",
            (object) "CONTINUAR"
          }
        }
      }
    };
    /// <summary>
    /// Same structure as template A, but redemption is post_offer_first_night with "initial_night"
    /// as the amount, so the texts have no discount variable and only exclusions and the promo code
    /// are filled in.
    /// </summary>
    private InCartOfferTemplate _inCartOfferTemplateM = new InCartOfferTemplate()
    {
      Name = "FREE NIGHT M",
      ProgramName = (object) "In-Cart Template M",
      VariablesUsed = (object) "EXCLUDED_TITLES,PROMO_CODE",
      Content = new List<Dictionary<string, object>>()
      {
        new Dictionary<string, object>()
        {
          {
            "offer_condition",
            (object) "cart"
          },
          {
            "item_action",
            (object) "rental"
          },
          {
            "add_sequence",
            (object) "pre_offer"
          },
          {
            "min_qty",
            (object) "1"
          },
          {
            "ask_only_once",
            (object) "True"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "offer_condition",
            (object) "cart"
          },
          {
            "add_sequence",
            (object) "pre_offer"
          },
          {
            "max_qty",
            (object) "4"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "offer_action",
            (object) "browse_filter"
          },
          {
            "product_family",
            (object) "Movies"
          },
          {
            "exclude_id_list",
            (object) "{{EXCLUDED_TITLES}}"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "satisfy_condition",
            (object) "product"
          },
          {
            "item_action",
            (object) "rental"
          },
          {
            "add_sequence",
            (object) "pre_offer"
          },
          {
            "min_qty",
            (object) "1"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "satisfy_condition",
            (object) "product"
          },
          {
            "item_action",
            (object) "rental"
          },
          {
            "add_sequence",
            (object) "post_offer"
          },
          {
            "product_family",
            (object) "Movies"
          },
          {
            "exclude_id_list",
            (object) "{{EXCLUDED_TITLES}}"
          },
          {
            "min_qty",
            (object) "1"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "satisfy_condition",
            (object) "cart"
          },
          {
            "min_qty",
            (object) "2"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "redemption_rule",
            (object) "post_offer_first_night"
          },
          {
            "redemption_amount",
            (object) "initial_night"
          },
          {
            "max_qty",
            (object) "1"
          },
          {
            "add_sequence",
            (object) "post_offer"
          },
          {
            "item_action",
            (object) "rental"
          },
          {
            "exclude_id_list",
            (object) "{{EXCLUDED_TITLES}}"
          },
          {
            "redemption_code",
            (object) "{{PROMO_CODE}}"
          },
          {
            "display_code",
            (object) "False"
          },
          {
            "allow_user_entry",
            (object) "False"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "offer_language",
            (object) "en-US"
          },
          {
            "InCartPromoHeaderMessage",
            (object) "Add a Movie for FREE!"
          },
          {
            "InCartPromoBodyMessage",
            (object) "Lucky you! Add a select DVD or Blu-ray to your bag for a FREE 1-night rental.\n\n(Charges may apply for additional nights plus tax where applicable.)\n\nReady to pick out another movie?"
          },
          {
            "InCartPromoNoButton",
            (object) "NO THANKS"
          },
          {
            "InCartPromoYesButton",
            (object) "YES"
          }
        },
        new Dictionary<string, object>()
        {
          {
            "offer_language",
            (object) "es-MX"
          },
          {
            "InCartPromoHeaderMessage",
            (object) "¡Añade Película Gratis Hoy!"
          },
          {
            "InCartPromoBodyMessage",
            (object) "Añade selecto película al carrito, y aquilelo gratis el primer día.\n\n(Se cargaría su tarjeta para cada día adicional, más los impuestos donde se aplican. ¿Preguntas? Vea a los Términos y Condiciones de Uso de Brarito.)\n\n¿Listo seleccionar otra película?"
          },
          {
            "InCartPromoNoButton",
            (object) "NO GRACIAS"
          },
          {
            "InCartPromoYesButton",
            (object) "CONTINUAR"
          }
        }
      }
    };

    /// <summary>
    /// Keys and template names used by this class. Most of its code writes the same strings as
    /// literals, so changing a constant here does not change those uses.
    /// </summary>
    public class Constants
    {
      public const string TemplateName = "template_name";
      public const string IncludedTitles = "INCLUDED_TITLES";
      public const string ExcludedTitles = "EXCLUDED_TITLES";
      public const string DiscountAmount = "DISCOUNT_AMOUNT";
      public const string PromoCode = "PROMO_CODE";
      public const string Store = "store";
      public const string Code = "code";
      public const string Response = "response";
      public const string Amount = "amount";
      public const string PromotionIntent = "promotion_intent";
      public const string RentQuantity = "rent_qty";
      public const string RentFormat = "rent_format";
      public const string GetQuantity = "get_qty";
      public const string GetFormat = "get_format";
      public const string CampaignTitles = "campaign_titles";
      public const string IsOnline = "is_online";
      public const string IsStandAlone = "stand_alone";
      public const string ServerName = "server_name";
      public const string ProductTypeId = "product_type_id";
      public const string FormatIds = "format_ids";
      public const string ActionCode = "action_code";
      public const string AllowFullDiscount = "allow_full_discount";
      public const string DefaultPromo = "default_promo";
      public const string GameRequired = "GameRequired";
      public const string Default = "in_cart_promotion_v2";
      public const string DefaultNoOffer = "DEFAULT NO OFFER";
      public const string RentOneGetFixedOff = "ROGO MOVIE A";
      public const string FirstNightFree = "FREE NIGHT M";
    }
  }
}
