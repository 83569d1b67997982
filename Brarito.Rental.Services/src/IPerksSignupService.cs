/*
 * Starts a sign-up flow for a context, reporting results through one callback and timeouts through
 * another.
 */
using Brarito.Rental.Model.Personalization;
using System;

namespace Brarito.Rental.Services
{
    public interface IPerksSignupService
    {
        void StartSignupFlow(Action<ISignupFlowResult> callbackAction, SignUpFlowContext signUpFlowContext, Action<ISignupFlowResult> timeoutCallbackAction);
    }
}
