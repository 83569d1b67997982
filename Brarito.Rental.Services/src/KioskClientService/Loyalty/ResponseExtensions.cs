using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Personalization;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Services.App;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Services.KioskClientService.Loyalty
{
    internal static class ResponseExtensions
    {
        #region helper methods

        /// <summary>
        /// Creates a Dictionary output response for a an UpdateAccountMessageResponse.
        /// </summary>
        /// <param name="response">Response from Personalization API UpdateAccount call</param>
        /// <returns>Dictionary of name/value pairs suitable for use in RS Success and Failure actions.</returns>
        internal static IDictionary<string, object> ToUpdateAccountDictionary(this APIResponse<UpdateAccountResponse> response)
        {
            // Defaults assume the server was reached but the call failed; the fields below only
            // change them when a response exists.
            var dict = new Dictionary<string, object>
            {
                ["ServerBusy"] = false,
                ["IsOnline"] = true,
                ["Success"] = false
            };

            if (response != null)
            {
                // With a null response, no ServerName and no account fields are added, and Success
                // stays false.
                dict["ServerName"] = response.HostName;
                if (response.Response != null)
                {
                    // Success is true only when a response body is present and its Error is null
                    // or empty.
                    if (string.IsNullOrEmpty(response.Response.Error))
                    {
                        dict["Success"] = true;
                    }
                    else
                    {
                        var errorText = response.Response.Error;
                        // create an ErrorList-ish return value (ErrorList export to json wonks since its an actual list, not a dictionary)
                        var errorList = new Dictionary<string, object>()
                        {
                            ["Code"] = errorText
                        };
                        // Errors is wrapped in an ArrayList of dictionaries so it serializes as a
                        // list of objects with a Code key.
                        var errors = new ArrayList { errorList };
                        dict.Add("Errors", errors);
                    }

                    // Account fields are added even when an error was returned, and may be null.
                    dict.Add("CustomerProfileNumber", response.Response.CustomerProfileNumber);
                    dict.Add("MobilePhoneNumber", response.Response.MobilePhoneNumber);
                    dict.Add("TempPassword", response.Response.TempPassword);
                }
            }
            return dict;
        }
        #endregion
    }
}
