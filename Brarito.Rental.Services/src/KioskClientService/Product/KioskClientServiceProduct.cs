/*
 * Fetches product records for a set of title ids by POSTing the request to the product route and
 * copying the returned products into a fresh ProductByTitleIdsResponse. A non-success transport
 * status or an exception inside the try leaves Products empty and puts a message in Error, so the
 * caller always receives a response object.
 */
using System;
using System.Net;
using Brarito.Core;
using Brarito.Rental.Model.KioskClientService.Product;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.App;
using Brarito.Rental.Services.KioskClientService;

namespace Brarito.Rental.Services.KioskClientService.Product
{
    public class KioskClientServiceProduct : BaseKioskClientService, IKioskClientServiceProduct
    {
        #region Fields

        /// <summary>
        /// Base URL for Product related API methods.
        /// </summary>
        private const string _apiPath = "api/product";

        #endregion

        #region Implementation of IKioskClientServiceProduct

        public IProductByTitleIdsResponse ProductsByTitleIds(IProductByTitleIdsRequest request)
        {
            // Created before the try so that the catch block can still fill in Error and return
            // it.
            var response = new ProductByTitleIdsResponse();
            try
            {
                // construct our destination API full path
                Uri url = new Uri($"{KioskClientServiceBaseUrl}/api/product/bytitleids");

                LogHelper.Instance.Log($"KioskClientServiceProduct.ProductsByTitleIds - sending request of {request.ToJson()}");

                var apiResponse = ExecuteWebRequest<ProductByTitleIdsResponse>(url, request, "POST", 2000);

                LogHelper.Instance.Log($"KioskClientServiceProduct.ProductsByTitleIds - response: {apiResponse.ToJson()}");

                // The returned products are appended to the local response, so the caller receives
                // this object, with Error left unset, rather than the deserialised reply.
                if (apiResponse.ExceptionStatus == WebExceptionStatus.Success)
                {
                    LogHelper.Instance.Log($"KioskClientServiceProduct.ProductsByTitleIds - api call successful");

                    response.Products.AddRange(apiResponse.Response.Products);
                }
                else
                {
                    var msg = $"api call returned result code: {apiResponse.ExceptionStatus}";

                    LogHelper.Instance.Log($"KioskClientServiceProduct.ProductsByTitleIds - {msg}");

                    // Error holds the status name; for example, Timeout gives "api call returned
                    // result code: Timeout".
                    response.Error = msg;
                }
            }
            catch (Exception e)
            {
                // The exception details go only to the log; the caller sees just this fixed
                // message.
                const string msg = "KioskClientServiceProduct.ProductsByTitleIds - An unhandled exception was raised!";

                LogHelper.Instance.Log(msg, e);

                response.Error = msg;
            }

            return response;
        }

        #endregion
    }
}
