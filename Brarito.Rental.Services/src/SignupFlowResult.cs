/*
 * Holds the outcome of each signup or thanks step in a signup flow, one SignupResult per step,
 * with yes/no shortcuts for three of them.
 */
using Brarito.Rental.Model.Personalization;

namespace Brarito.Rental.Services
{
  public class SignupFlowResult : ISignupFlowResult
  {
    public SignupResult PerksSignupResult { get; set; }

    /// <summary>
    /// True only when the result is Accepted; any other SignupResult value gives false.
    /// </summary>
    public bool AcceptedPerksSignup => PerksSignupResult == SignupResult.Accepted;


    public SignupResult MarketingEmailSignupResult { get; set; }
    public bool AcceptedMarketingEmailSignup => MarketingEmailSignupResult == SignupResult.Accepted;

    public SignupResult PhoneAndPinSignupResult { get; set; }

    public bool AcceptedPhoneAndPinSignup => PhoneAndPinSignupResult == SignupResult.Accepted;

    public SignupResult PerksThanksResult { get; set; }

    public SignupResult EarlyIdThanksResult { get; set; }

    public SignupResult AlreadyPerksMemberResult { get; set; }

    public SignupResult MarketingEmailThanksResult { get; set; }
  }
}
