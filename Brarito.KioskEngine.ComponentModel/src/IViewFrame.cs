using System;
using System.Drawing;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The window a view draws in; actor positions of the view are relative to ViewWindow.
    /// </summary>
    public interface IBaseViewFrame
    {
        string ViewName { get; }
    }

    public interface IViewFrame : IBaseViewFrame
    {
        IScene Scene { get; }
        Rectangle? ViewWindow { get; }
    }

    public interface IViewFrameInstance
    {
        IViewFrame ViewFrame { get; }
        Guid Id { get; }
        object Parameter { get; set; }
    }
}
