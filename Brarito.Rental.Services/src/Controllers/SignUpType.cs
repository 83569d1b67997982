/*
 * Names the three sign-up kinds: Perks, Starz and BraritoPlus.
 */
using Brarito.Rental.Model.Personalization;

namespace Brarito.Rental.Services.Controllers
{
    public enum SignUpType
    {
        Perks,
        Starz,
        BraritoPlus
    }
}
