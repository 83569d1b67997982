using System;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Settable view definition; a definition that does not set Clear clears the views beneath it.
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
