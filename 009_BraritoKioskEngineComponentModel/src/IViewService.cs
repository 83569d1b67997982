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
        string Pop();
        string PopDiscard();
        string Peek();
        string Peek(int depth);
        IViewFrameInstance PeekViewFrame();
        void Show();
        void EnterTopOfStock();
        void GoBack(object context, bool popOnly);
        void GoBackSafe(object context, bool popOnly);
        bool IsSafeToChangeView();
        string GetLastShownView();
        string GetStartOverViewName();
        void SetAnalyticsEventProperty(string name, string value);
        void ClearCache(bool all);
    }
}
