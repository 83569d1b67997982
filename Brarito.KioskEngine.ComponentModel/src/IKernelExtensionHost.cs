using System;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// A kernel extension, driven by the engine through PreLoad, Load, Reset, Activate and
    /// Deactivate; CanSwitch vetoes a bundle switch.
    /// </summary>
    public interface IKernelExtensionHost : IDisposable
    {
        IKernelExtension Extension { get; set; }
        bool CanSwitch(out ErrorList errors);
        ErrorList PreLoad();
        ErrorList Load();
        ErrorList Reset();
        ErrorList Activate();
        ErrorList Deactivate();
        void HandleHostCrash(Exception e);
        void RegisterCommunicationActivity(Action<object, EventArgs> action);
    }
}
