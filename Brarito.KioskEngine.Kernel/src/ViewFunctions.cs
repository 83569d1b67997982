/*
 * Lets scripts move through and query a stack of views held by the IViewService that
 * ServiceLocator returns. Each function looks the service up again on every call and keeps no
 * reference, so a service registered or replaced later is used from the next call on. Commands
 * pass straight through to the service, and queries hand back whatever name or flag it returns.
 * GetViewFrame turns the top frame's window into a Lua table built on the KernelService runtime.
 * This class holds no state of its own; all stack state lives in the service.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;

namespace Brarito.KioskEngine.Kernel
{
  /// <summary>
  /// Screen navigation for scripts. If the view service is missing, commands do nothing and queries
  /// return null or false.
  /// </summary>
  internal static class ViewFunctions
  {
    [KernelFunction( Name = "kernel.pushview" )]
    internal static void PushView( string viewName )
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      if ( service == null )
        return;
      service.Push( viewName );
    }

    [KernelFunction( Name = "kernel.popview" )]
    internal static string PopView()
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      return service != null ? service.Pop() : null;
    }

    [KernelFunction( Name = "kernel.popviewdiscard" )]
    internal static string PopViewDiscard()
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      // Whatever PopDiscard does apart from Pop is decided by the service; this wrapper only
      // passes its result through.
      return service != null ? service.PopDiscard() : null;
    }

    [KernelFunction( Name = "kernel.peekview" )]
    internal static string PeekView()
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      return service != null ? service.Peek() : null;
    }

    [KernelFunction( Name = "kernel.peekpriorview" )]
    internal static string PeekPriorView()
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      // Depth 1 is the view just below the top of the stack.
      return service != null ? service.Peek( 1 ) : null;
    }

    [KernelFunction( Name = "kernel.getviewframe" )]
    internal static LuaTable GetViewFrame()
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      if ( service == null )
        return (LuaTable) null;
      // Null when there is no frame, when the frame is not an IViewFrame, or when it has no
      // window. In each case the script gets nil.
      object viewFrame = service.PeekViewFrame()?.ViewFrame;
      IViewFrame viewFrame1;
      // The as-cast means a frame of some other type gives null and so nil, rather than an
      // InvalidCastException.
      if ( ( viewFrame1 = viewFrame as IViewFrame ) == null )
        return (LuaTable) null;
      // ViewWindow is nullable, and this check must come before the Value reads below, because
      // Value on an empty nullable throws InvalidOperationException.
      if ( !viewFrame1.ViewWindow.HasValue )
        return (LuaTable) null;
      // The window rectangle goes to Lua as a table with the fields x, y, width and height.
      LuaTable luaTable = new LuaTable( KernelService.Instance.LuaRuntime );
      luaTable[ (object) "x" ] = (object) viewFrame1.ViewWindow.Value.X;
      luaTable[ (object) "y" ] = (object) viewFrame1.ViewWindow.Value.Y;
      luaTable[ (object) "width" ] = (object) viewFrame1.ViewWindow.Value.Width;
      luaTable[ (object) "height" ] = (object) viewFrame1.ViewWindow.Value.Height;
      return luaTable;
    }

    [KernelFunction( Name = "kernel.getviewrendertype" )]
    internal static string GetViewRenderType()
    {
      // Starting at null lets a missing service, no frame instance or a null scene all fall
      // through to the same nil result.
      string str = (string) null;
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      if ( service != null )
      {
        IViewFrameInstance viewFrameInstance = service.PeekViewFrame();
        // A frame instance with a null ViewFrame would throw here, because the ?. covers only the
        // instance.
        if ( viewFrameInstance?.ViewFrame.Scene != null )
        {
          IScene scene = viewFrameInstance.ViewFrame.Scene;
          str = scene.SceneRenderType.ToString();
        }
      }
      return str;
    }

    [KernelFunction( Name = "kernel.showview" )]
    internal static void ShowView()
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      if ( service == null )
        return;
      service.Show();
    }

    [KernelFunction( Name = "kernel.setanalyticsviewmessage" )]
    internal static void SetAnalyticsViewMessage( string text )
    {
      var viewService = ServiceLocator.Instance.GetService<IViewService>();
      // With no service the null-conditional call drops the message without error. The property
      // name is always ViewMessage, whatever the text.
      viewService?.SetAnalyticsEventProperty( "ViewMessage", text );
    }

    [KernelFunction( Name = "kernel.reenterview" )]
    internal static void ReenterView()
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      if ( service == null )
        return;
      service.EnterTopOfStock();
    }

    [KernelFunction( Name = "kernel.getlastshownview" )]
    internal static string GetLastShownView()
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      return service != null ? service.GetLastShownView() : null;
    }

    [KernelFunction( Name = "kernel.safe_to_change_view" )]
    internal static bool SafeToChangeView()
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      // A missing service reads as not safe, so a script that checks this first will not change
      // views when there is no service.
      return service != null && service.IsSafeToChangeView();
    }

    [KernelFunction( Name = "kernel.get_start_over_view_name" )]
    internal static string GetStartOverViewName()
    {
      // The null-conditional chain gives null with no service, matching the other queries.
      return ServiceLocator.Instance.GetService<IViewService>()?.GetStartOverViewName();
    }

    [KernelFunction( Name = "kernel.view_goback" )]
    internal static void ViewGoBack( object context, bool? popOnly )
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      if ( service == null )
        return;
      // A nil popOnly is treated as false.
      bool flag = popOnly.HasValue && popOnly.Value;
      // The context object is passed on untouched; what it means is up to the service.
      service.GoBack( context, flag );
    }

    [KernelFunction( Name = "kernel.view_goback_safe" )]
    internal static void ViewGoBackSafe( object context, bool? popOnly )
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      if ( service == null )
        return;
      bool flag = popOnly.HasValue && popOnly.Value;
      // Same nil handling as ViewGoBack; the only difference is that GoBackSafe is called instead
      // of GoBack.
      service.GoBackSafe( context, flag );
    }
  }
}
