/*
 * Registers recommended_titles_popup_view on the RecommendedTitlesPopupView control. On entry it
 * passes the frame's parameter to RecommendedTitlesPopupViewController as a
 * RecommendedTitlesPopupInfo from the UI views namespace.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
  [ViewDefinition(ViewName = "recommended_titles_popup_view")]
  public class RecommendedTitlesPopupViewDefinition : BaseViewDefinition, IViewDefinition
  {
    public RecommendedTitlesPopupViewDefinition()
    {
      this.ViewName = "recommended_titles_popup_view";
      this.ActiveFlag = true;
      this.ControlName = "RecommendedTitlesPopupView";
      this.Clear = false;
      // The as cast turns a null frame or a wrongly typed parameter into null rather than an
      // exception.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.RecommendedTitlesPopupViewController.ConfigureRecommendedTitlesPopupView((viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null) as RecommendedTitlesPopupInfo));
      // On leave, nothing from the frame is passed on.
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.RecommendedTitlesPopupViewController.LeaveRecommendedTitlesPopupView());
    }
  }
}
