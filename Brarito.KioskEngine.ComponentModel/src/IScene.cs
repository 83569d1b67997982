using System;
using System.Windows;
using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    public enum SceneRenderType
    {
        GDI,
        WPF
    }

    /// <summary>
    /// The ordered actors drawn in one window; actors are found by name.
    /// </summary>
    public interface IScene
    {
        SceneRenderType SceneRenderType { get; }
        IActor CreateActor();
        IActor GetActor(string name);
        IEnumerable<IActor> GetActorByTag(string tag);
        IActor GetActorByNameAndTag(string name, string tag);
        IActor GetActorByTabOrder(int tabOrder);
        void AddFirst(IActor actor);
        void AddLast(IActor actor);

        /// <summary>
        /// Takes the actor out of the scene and hands it back to the caller, who disposes it.
        /// </summary>
        IActor Remove(string name);
        void Clear();
        void SuspendDrawing();
        void ResumeDrawing();
        void PrcoessWPFHit();

        /// <summary>
        /// Marks the area to be drawn again.
        /// </summary>
        void MakeDirty(System.Drawing.Rectangle area);

        /// <summary>
        /// The WPF control shown for the view frame with this id, or null.
        /// </summary>
        FrameworkElement GetWPFGridChild(Guid? viewFrameId);
    }
}
