using System;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// A screen the view service can show: the themed control to load and what to run when it is
    /// entered and left.
    /// </summary>
    public interface IViewDefinition
    {
        string ViewName { get; }
        bool ActiveFlag { get; }
        bool IsStartOverView { get; }
        bool IsMaintenanceModeView { get; }
        string ControlName { get; }
        Action<IViewFrameInstance> OnEnter { get; }
        Action<IViewFrameInstance> OnLeave { get; }
        bool Clear { get; }
    }
}
