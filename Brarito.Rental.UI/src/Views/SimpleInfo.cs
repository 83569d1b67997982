using System;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The parameter of a simple message view: the button and check box actions, the analytics
    /// action, whether the idle timer runs (unset: the view's default), and the model once built.
    /// </summary>
    public class SimpleInfo
    {
        public Action ContinueAction { get; set; }
        public Action CancelAction { get; set; }
        public Action OtherAction { get; set; }
        public Action<bool> CheckBoxChangedAction { get; set; }
        public Action<AnalyticsTypes> AnalyticsAction { get; set; }
        public bool? UseIdleTimer { get; set; }
        public SimpleModel Model { get; set; }
    }

    public class SimpleInfoWithSignUpFlow : SimpleInfo
    {
        public SignUpFlowContext SignUpFlowContext { get; set; }
    }

    public class PerksSignupAlreadyMemberOptInViewInfo : SimpleInfoWithSignUpFlow
    {
        public string EmailAddress { get; set; }
        public bool PerksDeclined { get; set; }
    }

    public class EmailReceiptInfo : SimpleInfo
    {
        public string EmailAddress { get; set; }
    }

    public class SonySweepstakesConfirmationViewInfo : SimpleInfo
    {
        public string EmailAddress { get; set; }
        public bool ShowBraritoSweepstakes { get; set; }
    }
}
