/*
 * Passes script tween calls straight to the registered ITweenService, which holds the named tweens
 * along with their change and end handlers. This class keeps no state, and Reset, which has no
 * kernel name, is reachable only from engine code.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;

namespace Brarito.KioskEngine.Kernel
{
  internal static class TweenFunctions
  {
    [KernelFunction( Name = "kernel.tweencreate" )]
    internal static void CreateTween(
      string name,
      string type,
      float begin,
      float finish,
      float duration,
      TweenChange changeHandler,
      TweenEnd endHandler )
    {
      // The type text is parsed against TweenType names ignoring case, with Linear as the
      // fallback, so unrecognised text still creates a tween instead of failing.
      ServiceLocator.Instance.GetService<ITweenService>().CreateTween( name, Enum<TweenType>.ParseIgnoringCase( type, TweenType.Linear ), begin, finish, duration, changeHandler, endHandler );
    }

    [KernelFunction( Name = "kernel.tweenstop" )]
    internal static void StopTween( string name )
    {
      ServiceLocator.Instance.GetService<ITweenService>().StopTween( name );
    }

    [KernelFunction( Name = "kernel.tweenstart" )]
    internal static void StartTween( string name )
    {
      ServiceLocator.Instance.GetService<ITweenService>().StartTween( name );
    }

    [KernelFunction( Name = "kernel.tweenremove" )]
    internal static void RemoveTween( string name )
    {
      ServiceLocator.Instance.GetService<ITweenService>().RemoveTween( name );
    }

    /// <summary>
    /// Clears every tween held by the service.
    /// </summary>
    internal static void Reset()
    {
      ServiceLocator.Instance.GetService<ITweenService>().Reset();
    }
  }
}
