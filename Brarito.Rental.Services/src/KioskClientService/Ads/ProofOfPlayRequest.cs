/*
 * Body posted as proof of play: the display start time and the display duration in milliseconds.
 */
using System;

namespace Brarito.Rental.Services.KioskClientService.Ads
{
  public class ProofOfPlayRequest
  {
    public DateTime DisplayedTime { get; set; }

    public int DisplayedMilliseconds { get; set; }
  }
}
