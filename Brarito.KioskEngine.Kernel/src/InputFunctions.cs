using System.Drawing;
using System.Windows.Forms;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;

namespace Brarito.KioskEngine.Kernel
{
    /// <summary>
    /// Provides various input-related functions to the Lua runtime environment.
    /// </summary>
    internal static class InputFunctions
    {
        /// <summary>
        /// Clears all idle handlers that are registered with the service.
        /// </summary>
        [KernelFunction(Name = "kernel.clearidlenotify")]
        internal static void ClearIdleNotify()
        {
            // Host functions assume the input service is registered. A missing service throws a
            // NullReferenceException back into Lua.
            ServiceLocator.Instance.GetService<IInputService>().ClearIdleHandlers();
        }

        /// <summary>
        /// Registers an idle handler with the input stack.
        /// </summary>
        /// <param name="name">The name of the idle handler.</param>
        /// <param name="idleHandler">The idle handler to invoke.</param>
        [KernelFunction(Name = "kernel.registeridlenotify")]
        internal static void RegisterIdleNotify(string name, IdleEventHandler idleHandler )
        {
            // The Lua function given as the handler is converted to IdleEventHandler by the Lua
            // binding when the function is registered.
            ServiceLocator.Instance.GetService<IInputService>().RegisterIdleHandler(name, idleHandler);
        }
        /// <summary>
        /// Removes the specified idle handler from the idle stack.
        /// </summary>
        /// <param name="name">The name of the idle handler to remove.</param>
        [KernelFunction(Name = "kernel.removeidlenotify")]
        internal static void RemoveIdleNotify(string name)
        {
            ServiceLocator.Instance.GetService<IInputService>().RemoveIdleHandler(name);
        }

        /// <summary>
        /// Clears the list of activated event handlers.
        /// </summary>
        [KernelFunction(Name = "kernel.clearactivatednotify")]
        internal static void ClearActivatedNotify()
        {
            ServiceLocator.Instance.GetService<IInputService>().ClearActivatedHandlers();
        }

        /// <summary>
        /// Removes the activated notify event handler with the specified name from the handler stack.
        /// </summary>
        /// <param name="name">The name of the handler to remove.</param>
        [KernelFunction(Name = "kernel.removeactivatednotify")]
        internal static void RemoveActivatedNotify(string name)
        {
            ServiceLocator.Instance.GetService<IInputService>().RemoveActivatedHandler(name);
        }

        /// <summary>
        /// Registers an activated event handler with the event handling stack.
        /// </summary>
        /// <param name="name">The name of the event handler.</param>
        /// <param name="activatedHandler">The handler to register.</param>
        [KernelFunction(Name = "kernel.registeractivatednotify")]
        internal static void RegisterActivatedNotify(string name, ActivatedEventHandler activatedHandler)
        {
            ServiceLocator.Instance.GetService<IInputService>().RegisterActivatedHandler(name, activatedHandler);
        }
        /// <summary>
        /// Clears all click handlers that are registered with the service.
        /// </summary>
        [KernelFunction(Name = "kernel.clearclicknotify")]
        internal static void ClearClickNotify()
        {
            ServiceLocator.Instance.GetService<IInputService>().ClearMouseClickHandlers();
        }

        /// <summary>
        /// Registers an mouse handler with the input stack.
        /// </summary>
        /// <param name="name">The name of the mouse handler.</param>
        /// <param name="mouseClickHandler">The mouse click handler to invoke.</param>
        [KernelFunction(Name = "kernel.registerclicknotify")]
        internal static void RegisterMouseClickNotify(string name, MouseClickHandler mouseClickHandler)
        {
            ServiceLocator.Instance.GetService<IInputService>().RegisterMouseClickHandler(name, mouseClickHandler);
        }
        /// <summary>
        /// Removes the specified mouse click handler from the mouse stack.
        /// </summary>
        /// <param name="name">The name of the mouse click handler to remove.</param>
        [KernelFunction(Name = "kernel.removeclicknotify")]
        internal static void RemoveMouseClickNotify(string name)
        {
            ServiceLocator.Instance.GetService<IInputService>().RemoveMouseClickHandler(name);
        }

        /// <summary>
        /// Clears all keypress handlers that are registered with the service.
        /// </summary>
        [KernelFunction(Name = "kernel.clearkeypressnotify")]
        internal static void ClearKeyPressNotify()
        {
            ServiceLocator.Instance.GetService<IInputService>().ClearKeyPressHandlers();
        }
        /// <summary>
        /// Registers an key press handler with the input stack.
        /// </summary>
        /// <param name="name">The name of the key handler.</param>
        /// <param name="keyPressHandler">The Key press handler to invoke.</param>
        [KernelFunction(Name = "kernel.registerkeypressnotify")]
        internal static void RegisterKeyPressNotify(string name, KeyPressHandler keyPressHandler)
        {
            ServiceLocator.Instance.GetService<IInputService>().RegisterKeyPressHandler(name, keyPressHandler);
        }
        /// <summary>
        /// Removes the specified key press handler from the key press stack.
        /// </summary>
        /// <param name="name">The name of the key press handler to remove.</param>
        [KernelFunction(Name = "kernel.removekeypressnotify")]
        internal static void RemoveKeyPressNotify(string name)
        {
            ServiceLocator.Instance.GetService<IInputService>().RemoveKeyPressHandler(name);
        }

        /// <summary>
        /// Clears all double click handlers that are registered with the service.
        /// </summary>
        [KernelFunction(Name = "kernel.cleardoubleclicknotify")]
        internal static void ClearDoubleClickNotify()
        {
            ServiceLocator.Instance.GetService<IInputService>().ClearMouseDoubleClickHandlers();
        }
        /// <summary>
        /// Registers an double click handler with the input stack.
        /// </summary>
        /// <param name="name">The name of the double click handler.</param>
        /// <param name="mouseClickHandler">The double click handler to invoke.</param>
        [KernelFunction(Name = "kernel.registerdoubleclicknotify")]
        internal static void RegisterDoubleClickNotify(string name, MouseClickHandler mouseClickHandler)
        {
            ServiceLocator.Instance.GetService<IInputService>().RegisterMouseDoubleClickHandler(name, mouseClickHandler);
        }

        /// <summary>
        /// Displays the mouse cursor while the engine runs.
        /// </summary>
        [KernelFunction(Name = "kernel.showmouse")]
        internal static void ShowMouse()
        {
            Cursor.Show();
        }
        /// <summary>
        /// Hides the mouse cursor while the engine runs;
        /// </summary>
        [KernelFunction(Name = "kernel.hidemouse")]
        internal static void HideMouse()
        {
            Cursor.Hide();
        }

        /// <summary>
        /// Returns the current mouse position in screen coordinates.
        /// </summary>
        /// <returns></returns>
        [KernelFunction(Name = "kernel.getmouseposscreen")]
        internal static LuaTable GetMousePositionInScreen()
        {
            LuaTable result = new LuaTable(KernelService.Instance.LuaRuntime);
            // Cursor.Position is read twice, so x and y can come from different moments if the
            // mouse is moving.
            result["x"] = Cursor.Position.X;
            result["y"] = Cursor.Position.Y;
            // This clears the global mouse_position whenever a position is read, so any value a
            // script stored there is discarded.
            KernelService.Instance.LuaRuntime["mouse_position"] = null;
            return result;
        }

        /// <summary>
        /// Returns the current mouse position in client coordinates of the first open form.
        /// </summary>
        /// <returns></returns>
        [KernelFunction(Name = "kernel.getmousepos")]
        internal static LuaTable GetMousePositionInClient()
        {
            LuaTable result = new LuaTable(KernelService.Instance.LuaRuntime);
            // Coordinates are relative to the first open form. This throws when no form is open.
            Point clientPosition = Application.OpenForms[0].PointToClient(Cursor.Position);
            result["x"] = clientPosition.X;
            result["y"] = clientPosition.Y;
            KernelService.Instance.LuaRuntime["mouse_position"] = null;
            return result;
        }

        /// <summary>
        /// Sets the current cursor position relative to the current view form.
        /// </summary>
        /// <param name="x">The X coordinate to set.</param>
        /// <param name="y">The Y coordinate to set.</param>
        /// <remarks>
        /// <para>
        /// The cursor position must be relative to the current active view frame.
        /// </para>
        /// </remarks>
        [KernelFunction(Name = "kernel.setmousepos")]
        internal static void SetMousePosition(int x, int y)
        {
            // The x and y values are client coordinates of the first open form and are turned into
            // screen coordinates before the cursor is moved.
            Point screenPosition = Application.OpenForms[0].PointToScreen(new Point(x, y));
            Cursor.Position = screenPosition;
        }

        /// <summary>
        /// Simulates a single mouse click at the current mouse coordinate position.
        /// </summary>
        [KernelFunction(Name = "kernel.mousesingleclick")]
        internal static void PerformSingleClick()
        {
            IInputService inputService = ServiceLocator.Instance.GetService<IInputService>();
            // Unlike the register functions, the simulate functions do nothing when the input
            // service is missing.
            if (inputService == null)
                return;
            inputService.PerformSingleClick();
        }

        /// <summary>
        /// Simulates a mouse double-click at the current mouse coordinate position.
        /// </summary>
        [KernelFunction(Name = "kernel.mousedoubleclick")]
        internal static void PerformDoubleClick()
        {
            IInputService inputService = ServiceLocator.Instance.GetService<IInputService>();
            if (inputService == null)
                return;
            inputService.PerformDoubleClick();
        }

        /// <summary>
        /// Displays a confirmation dialog box with the specified message.
        /// </summary>
        /// <param name="message">The text to render inside the message box.</param>
        /// <returns>
        /// Returns the name of the dialog result, "OK" or "Cancel".
        /// </returns>
        [KernelFunction(Name = "kernel.confirm")]
        internal static string Confirm(string message)
        {
            IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();
            // The caption is built from product macros. The returned string is the DialogResult
            // name, either "OK" or "Cancel".
            DialogResult result = MessageBox.Show(message, macroService.ExpandProperties("${ProductName} ${ProductVersion}"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            return result.ToString();
        }

        /// <summary>
        /// Displays an alert message box with the specified message
        /// </summary>
        /// <param name="message">The message to show</param>
        [KernelFunction(Name = "kernel.showmessage")]
        internal static void ShowMessage(string message)
        {
            IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();
            MessageBox.Show(message, macroService.ExpandProperties("${ProductName} ${ProductVersion}"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Simulates keystrokes to the server engine input window
        /// </summary>
        /// <param name="keys">The keys to press</param>
        [KernelFunction(Name = "kernel.sendkeys")]
        internal static void SendKeys(string keys)
        {
            IInputService inputService = ServiceLocator.Instance.GetService<IInputService>();
           
            if (inputService == null)
                return;
            inputService.SimulateKeyStrokes(keys);
        }

    }
}
