/*
 * Carries back action, optional logo action and analytics context into ConfigureHelpView.
 */
using System;

namespace Brarito.Rental.Services.Controllers
{
  public class HelpViewControllerParameters
  {
    public Action GoBackAction { get; set; }

    public Action ClickBraritoLogoAction { get; set; }

    public string AnalysisContext { get; set; }
  }
}
