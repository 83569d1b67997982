/*
 * Holds what PerksConfirmViewController.ConfigureView needs: email, accept and cancel callbacks,
 * idle timer name, and text-choosing context.
 */
using Brarito.Rental.Model.Personalization;
using System;

namespace Brarito.Rental.Services.Controllers
{
  public class PerksConfirmViewParameters
  {
    public string EmailAddress { get; set; }

    public Action AcceptAction { get; set; }

    public Action CancelAction { get; set; }

    public string IdleTimerName { get; set; }

    public SignUpFlowContext SignUpFlowContext { get; set; }
  }
}
