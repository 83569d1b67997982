/*
 * Response shape for the start-screen campaign request, carrying the start-screen details.
 */
using Brarito.Rental.Model.KioskClientService.Campaign;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.Campaign
{
  public class GetStartScreenResponse : ApiBaseResponse
  {
    public KioskStartScreenDetails StartScreen { get; set; }
  }
}
