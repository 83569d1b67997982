/*
 * Serves a GET endpoint that lists each title in the current rental shopping cart with its product
 * id and sort name. For each title it also reports whether the cart's promotion covers it and
 * whether it is flagged as a free one-night rental. The cart comes from the rental shopping cart
 * service found through the service locator. The work runs on a thread-pool task, and the reply
 * carries the elapsed time and is always written as JSON with the response's own status code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.Model.ShoppingCart;
using Swashbuckle.Swagger.Annotations;

namespace Brarito.KioskEngine.API.Controllers.ShoppingCart
{
    /// <summary>
    /// The Shopping Cart API controller class.
    /// </summary>
    /// <seealso cref="System.Web.Http.ApiController" />
    public class ShoppingCartController : ApiController
    {
        /// <summary>
        /// Gets current Loyalty shopping cart items.
        /// </summary>
        /// <returns>HttpResponseMessage.</returns>
        [HttpGet]
        [Route("api/shoppingcart/loyaltytestshoppingcartitems")]
        [SwaggerResponse(HttpStatusCode.OK, null, typeof(GetLoyaltyTestShoppingCartItemsResponse))]
        [SwaggerResponse(HttpStatusCode.InternalServerError, null, null)]
        public async Task<HttpResponseMessage> GetLoyaltyTestShoppingCartItems()
        {
            // Started before any work so the reported response time covers the service lookup and
            // item building.
            var stopWatch = Stopwatch.StartNew();

            var response = new GetLoyaltyTestShoppingCartItemsResponse();

            await Task.Run(() =>
            {
                // A missing service produces a 500 response with one error entry rather than an
                // exception.
                var rentalShoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
                if (rentalShoppingCartService != null)
                {
                    var rentalShoppingCart = rentalShoppingCartService.CurrentRentalShoppingCart;
                    var loyaltyTestShoppingCartItems = new List<LoyaltyTestShoppingCartItem>();

                    // The cart and its TitleItems are dereferenced here without null checks, so
                    // the service is expected to return a cart whenever it exists.
                    foreach (var eachRentalShoppingCartTitleItem in rentalShoppingCart.TitleItems)
                    {
                        // HasPromo is true when any promotion item's cart item shares this
                        // ProductId; with no promotion or no items the lookup yields null and
                        // HasPromo is false. The free-rental flag rescans all titles by ProductId,
                        // so if two titles share product 7 and only one is flagged, both report
                        // true.
                        loyaltyTestShoppingCartItems.Add(
                            new LoyaltyTestShoppingCartItem
                            {
                                ProductId = eachRentalShoppingCartTitleItem.ProductId,
                                Name = eachRentalShoppingCartTitleItem.SortName,
                                HasPromo = rentalShoppingCart?.Promotion?.PromotionItems
                                               ?.FirstOrDefault(y => y.RentalShoppingCartItem.ProductId == eachRentalShoppingCartTitleItem.ProductId) !=
                                           null,
                                IsBraritoIsBraritoPlusFreeOneNightRental = rentalShoppingCart?.TitleItems.FirstOrDefault(y =>
                                    y.ProductId == eachRentalShoppingCartTitleItem.ProductId && y?.IsBraritoPlusFreeOneNightRental == true) != null
                            });
                    }

                    response.StatusCode = HttpStatusCode.OK;
                    response.Success = true;
                    response.Content = loyaltyTestShoppingCartItems;
                }
                else
                {
                    // Content is left unset on this path, so the body holds only the error list.
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    response.Errors.Add(
                        new ResponseError
                        {
                            Code = HttpStatusCode.InternalServerError.ToString(),
                            Message = "Unable to find RentalShoppingCartService."
                        });
                }
            });

            // Measured after the task completes, so the time includes thread-pool scheduling.
            response?.SetResponseTime((int?) stopWatch?.ElapsedMilliseconds);

            // The HTTP status mirrors response.StatusCode, and the JSON formatter is used whatever
            // the request's Accept header asks for.
            return Request.CreateResponse(response.StatusCode, response, Configuration.Formatters.JsonFormatter);
        }
    }
}
