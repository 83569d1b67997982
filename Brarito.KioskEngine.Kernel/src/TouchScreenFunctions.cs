/*
 * Forwards touch-screen toggle, status and driver queries to the IEnvironmentNotificationService.
 * Any exception is logged instead of reaching the script. On failure the status falls back to the
 * IS_OFF name and the driver to an empty string.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using System;

namespace Brarito.KioskEngine.Kernel
{
  internal static class TouchScreenFunctions
  {
    [KernelFunction( Name = "kernel.toggletouchscreen" )]
    internal static void ToggleTouchScreen()
    {
      IEnvironmentNotificationService service = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
      try
      {
        service.ToggleTouchScreen();
      }
      catch ( Exception ex )
      {
        LogHelper.Instance.Log( "An exception was throw in ToggleTouchScreen.", ex );
      }
    }

    [KernelFunction( Name = "kernel.touchscreenstatus" )]
    internal static string TouchScreenStatus()
    {
      // The service is fetched outside the try, but it is first used inside it, so a missing
      // service fails there as a null dereference and is logged and handled like any other
      // failure.
      var environmentNotificationService = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
      TouchScreenState touchScreenState;
      try
      {
        touchScreenState = environmentNotificationService.TouchScreenStatus();
        // Enum ToString gives the member name, e.g. "IS_OFF", which scripts receive as plain text.
        return touchScreenState.ToString();
      }
      catch ( Exception ex )
      {
        LogHelper.Instance.Log( "An exception was throw in TouchScreenStatus.", ex );
      }

      touchScreenState = TouchScreenState.IS_OFF;
      return touchScreenState.ToString();
    }

    [KernelFunction( Name = "kernel.touchscreendriver" )]
    internal static string TouchScreenDriver()
    {
      var environmentNotificationService = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
      try
      {
        return environmentNotificationService.TouchScreenDriver();
      }
      catch ( Exception ex )
      {
        LogHelper.Instance.Log( "An exception was throw in TouchScreenDriver.", ex );
      }

      return string.Empty;
    }
  }
}
