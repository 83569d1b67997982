/*
 * Response shape for the in-cart campaign request, carrying the in-cart details.
 */
using Brarito.Rental.Model.KioskClientService.Campaign;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.Campaign
{
  public class GetInCartsResponse : ApiBaseResponse
  {
    public KioskInCartDetails InCart { get; set; }
  }
}
