using System;

namespace Brarito.KioskEngine.ComponentModel.KioskServices
{
    /// <summary>
    /// The outcomes of a credit card authorization; the checkout compares a result's Response with their names.
    /// </summary>
    public enum AuthorizeResponse
    {
        Approved,
        Ok,
        Success,
        Error,
        Failure,
        SystemError,
        DEC,
        BAD_CARD,
        BAD_CARD_EXP,
        BAD_CARD_NUMBER,
        BAD_CARD_TRACK_READ
    }

    /// <summary>
    /// The outcomes of a gift card authorization.
    /// </summary>
    public enum GCAuthorizeResponse
    {
        Approved,
        Ok,
        Failed
    }

    public static class ResponseCodeExtensions
    {
        /// <summary>
        /// The server's code for the enum value: its ResponseCode attribute's name, else the value's own name.
        /// </summary>
        public static string GetResponseCodeAttributeName(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var codes = (ResponseCodeAttribute[])field?.GetCustomAttributes(typeof(ResponseCodeAttribute), false);
            return codes != null && codes.Length > 0 ? codes[0].Name : value.ToString();
        }
    }
}
