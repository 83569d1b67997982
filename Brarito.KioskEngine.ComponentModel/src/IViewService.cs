using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The stack of views; the top view is the one shown.
    /// </summary>
    public interface IViewService
    {
        object LastHitActorTag { get; set; }
        string LastHitActorName { get; set; }
        TaskScheduler UITaskScheduler { get; }

        void Push(string viewName);
        void Push(string viewName, object parameter, bool clear = false);
        void PushCriticalErrorView(string viewName, object parameter);
        string Pop();
        string PopDiscard();
        string Peek();
        string Peek(int depth);
        IViewFrameInstance PeekViewFrame();
        void Show();
        void EnterTopOfStock();
        void GoBack(object context, bool popOnly = false);
        void GoBackSafe(object context, bool popOnly = false);

        /// <summary>
        /// Pops views until viewName is on top; the safe form does nothing while a view change is
        /// not safe.
        /// </summary>
        void UnwindTo(string viewName, bool popOnly, object context);
        void UnwindToSafe(string viewName, bool popOnly, object context = null);
        IReadOnlyCollection<IViewFrameInstance> Stack { get; }
        int ViewStackCount { get; }
        string GetMaintenanceViewName();
        bool IsMaintenanceViewShowing();
        string GetCurrentViewAnalyticsName();
        bool IsSafeToChangeView();
        string GetLastShownView();
        string GetStartOverViewName();
        void SetAnalyticsEventProperty(string name, string value);
        void ClearCache(bool all);

        /// <summary>
        /// The topmost view frame of that name and its depth below the top (index), or null and -1.
        /// </summary>
        IViewFrameInstance PeekViewFrameByName(string viewName, out int index);

        /// <summary>
        /// Raised when a view is shown (VisibleChanged) or a shown view is taken off the stack (RemovedFromScreen).
        /// </summary>
        event EventHandler<ViewStateChangedArgs> ViewStateChanged;
    }

    public enum ViewStateChangedType
    {
        Reset,
        ShowErrors,
        Pop,
        ClearCache,
        PopDiscard,
        EnterTopOfStock,
        Push,
        VisibleChanged,
        RemovedFromScreen
    }

    /// <summary>
    /// A change of the view stack, from one view to another; posted by name to the kiosk client service.
    /// </summary>
    public class ViewStateChangedArgs : EventArgs
    {
        public ViewStateChangedType Type { get; set; }
        public string FromView { get; set; }
        public string ToView { get; set; }
    }
}
