/*
 * Bundles a callback run after sign-in that receives the login type and result, a callback for
 * sign-up, and the sign-up type.
 */
using System;
using Brarito.Rental.Model.Personalization;

namespace Brarito.Rental.Services.Controllers
{
    public class SignInViewParameters
    {
        public Action<LoginType, ILoginResult> AfterSignInAction { get; set; }
        public Action SignUpAction { get; set; }
        public SignUpType SignUpType { get; set; }
    }
}
