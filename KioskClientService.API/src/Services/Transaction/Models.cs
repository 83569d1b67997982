using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace KioskClientService.API.Services.Transaction
{
    /// <summary>
    /// Values from FirstNightBluray onward are implicit, one above the previous, so inserting or
    /// reordering members shifts every later code.
    /// </summary>
    public enum PromotionIntentCode
    {
        FirstNightDVD = 1,
        FirstNightBluray,
        FirstNightGame,
        FixedValue,
        PercentOffCartTotal,
        FirstNightGameGameRequired,//Mystery Bag
        RxGx, //Rx and Gx Games + Many games (Pickup launch)
        FirstNightFreeItem, //First day free (Item) Pickup launch
        MultiNightItem      //Multiple night item: supported in Reservation extend; first 2 nights in reserve, there after return(credit) + authorize. 
    }

    /// <summary>
    /// Values are explicit and sparse, so a new status must take an unused number rather than the
    /// next one.
    /// </summary>
    public enum VendStatus
    {
        Vended = 0,
        HardwareError = 7,
        DiskNotTaken = 8,
        CriticalHardwareError = 9,
        EmptyOrStuck = 11,
        KioskFull = 14,
        CustomerDisabled = 15,
        NotVended = 28
    }

    /// <summary>
    /// Codes carry their own parentheses, so they can be dropped into a message text as is.
    /// </summary>
    public static class ValidationErrorCodes
    {
        public const string MissingParameter = "(V001)";
        public const string InvalidParameter = "(V002)";
        public const string EmptyCollection = "(V003)";
        public const string InvalidAmount = "(V004)";
    }

    /// <summary>
    /// No explicit values here, so AmountOff is 0 and reordering changes both codes.
    /// </summary>
    public enum ReturnPromoType
    {
        AmountOff, //DVD/Blu-ray/Video Games
        FirstNightFree,   //VPass Games only
    }

}
