/*
 * Builds a named speech control for the current view by calling a static
 * AddSpeechParts(ISpeechControl, TModel), which TController must declare and which is found by
 * reflection. Also offers idle-timer helpers keyed to one shared timer name.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Core;
using System.Reflection;

namespace Brarito.Rental.Services.Controllers
{
  public class BaseTTSController<TController, TModel>
  {
    static string IdleTimerName = "idle_timer";

    private static void AddSpeechParts(ISpeechControl speechControl, TModel model)
    {
      // Looks up a public method by name only. It is invoked with a null target, so it must be
      // static, and overloads under that name make GetMethod throw AmbiguousMatchException.
      MethodInfo method = typeof (TController).GetMethod("AddSpeechParts");
      if (method == (MethodInfo) null)
        throw new NotImplementedException("The derived class must implement public void AddSpeechParts(ISpeechControl speechControl, [TModel] model)");
      method.Invoke((object) null, new object[2]
      {
        (object) speechControl,
        (object) model
      });
    }

    public static ISpeechControl GetSpeechControl(Func<TModel> getModel)
    {
      ISpeechControl speechControl = (ISpeechControl) new SpeechControl();
      // With no view frame on the stack, the name is "tts_unknown_view".
      speechControl.Name = string.Format("tts_{0}", BaseTTSController<TController, TModel>.GetViewName());
      BaseTTSController<TController, TModel>.AddSpeechParts(speechControl, getModel());
      // Back-links each part to its control after the derived method has added them.
      speechControl.SpeechParts.ForEach((x =>
      {
        x.SpeechControl = speechControl;
      }));
      return speechControl;
    }

    protected static IBaseViewFrame GetViewFrame() => ServiceLocator.Instance.GetService<IViewService>()?.PeekViewFrame()?.ViewFrame;

    protected static string GetViewName() => BaseTTSController<TController, TModel>.GetViewFrame()?.ViewName ?? "unknown_view";

    protected static void StartIdleTimer() => OrchestrationService.StartIdleTimer(BaseTTSController<TController, TModel>.IdleTimerName, false);

    protected static void StopIdleTimer() => OrchestrationService.StopIdleTimer(BaseTTSController<TController, TModel>.IdleTimerName);
  }
}
