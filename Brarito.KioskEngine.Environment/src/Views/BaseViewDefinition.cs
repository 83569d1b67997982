using System;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Settable view definition. The view stack keeps the views beneath a view whatever its Clear; only a clearing
    /// push (a critical error view's) empties it.
    /// </summary>
    public abstract class BaseViewDefinition : IViewDefinition
    {
        public string ViewName { get; set; }
        public bool ActiveFlag { get; set; }
        public bool IsStartOverView { get; set; }
        public bool IsMaintenanceModeView { get; set; }
        public string ControlName { get; set; }
        public Action<IViewFrameInstance> OnEnter { get; set; }
        public Action<IViewFrameInstance> OnLeave { get; set; }
        public bool Clear { get; set; } = true;
    }
}
