/*
 * Lists three keyboard view kinds as enum values: Email, Promo and MoreInfo.
 */
namespace Brarito.Rental.Kernel.Views.KeyBoardView
{
  public enum KeyboardViewType
  {
    Email,
    Promo,
    MoreInfo,
  }
}
