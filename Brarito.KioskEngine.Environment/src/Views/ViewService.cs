using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The engine's stack of views (the top one is shown). A view's definition is the [ViewDefinition] class in the
    /// loaded assemblies that gives the view's name: its OnEnter runs when the view is shown, its OnLeave when the
    /// view is left; a push that clears (a critical error view's) takes the views beneath it away. The control the current theme has
    /// under the definition's ControlName is made when the view is first shown and put in the renderer's Default
    /// scene for the view's frame until the frame leaves the stack; drawing it is the renderer's work.
    /// </summary>
    public class ViewService : IViewService
    {
        private readonly List<ViewFrameInstance> m_stack = new List<ViewFrameInstance>();
        private readonly ConcurrentDictionary<string, string> m_analyticsProperties = new ConcurrentDictionary<string, string>();
        private Dictionary<string, IViewDefinition> m_definitions;
        private IViewFrameInstance m_shown;
        private string m_lastShownView;
        private bool m_criticalErrorShowing;

        /// <summary>
        /// Work for the views runs through the engine's callbacks, on the script thread.
        /// </summary>
        public ViewService(ICallbackService callbacks)
        {
            UITaskScheduler = new CallbackTaskScheduler(callbacks);
        }

        public object LastHitActorTag { get; set; }
        public string LastHitActorName { get; set; }
        public TaskScheduler UITaskScheduler { get; }

        public IReadOnlyCollection<IViewFrameInstance> Stack
        {
            get { lock (m_stack) return Enumerable.Reverse(m_stack).ToList(); }
        }

        public int ViewStackCount
        {
            get { lock (m_stack) return m_stack.Count; }
        }

        public void Push(string viewName)
        {
            Push(viewName, null, false);
        }

        public void Push(string viewName, object parameter, bool clear)
        {
            lock (m_stack)
            {
                if (clear)
                {
                    m_stack.ForEach(TakeControlOut);
                    m_stack.Clear();
                }
                m_stack.Add(new ViewFrameInstance(viewName, parameter));
            }
        }

        public void PushCriticalErrorView(string viewName, object parameter)
        {
            Push(viewName, parameter, true);
            Show();
            m_criticalErrorShowing = true;
        }

        /// <summary>
        /// Takes the top view away; a view that was shown is left.
        /// </summary>
        public string Pop()
        {
            bool shown = m_shown != null && PeekViewFrame() == m_shown;
            ViewFrameInstance top = Remove();
            if (top != null && shown)
            {
                Run(Definition(top.ViewFrame.ViewName)?.OnLeave, top);
                ViewStateChanged?.Invoke(this, new ViewStateChangedArgs { Type = ViewStateChangedType.RemovedFromScreen, FromView = top.ViewFrame.ViewName, ToView = Peek() });
            }
            return top?.ViewFrame.ViewName;
        }

        public event EventHandler<ViewStateChangedArgs> ViewStateChanged;

        public IViewFrameInstance PeekViewFrameByName(string viewName, out int index)
        {
            lock (m_stack)
            {
                int position = m_stack.FindLastIndex(frame => frame.ViewFrame.ViewName == viewName);
                index = position < 0 ? -1 : m_stack.Count - 1 - position;
                return position < 0 ? null : m_stack[position];
            }
        }

        /// <summary>
        /// Takes the top view away without leaving it.
        /// </summary>
        public string PopDiscard()
        {
            return Remove()?.ViewFrame.ViewName;
        }

        public string Peek()
        {
            return Peek(0);
        }

        /// <summary>
        /// The name of the view depth places below the top, or null.
        /// </summary>
        public string Peek(int depth)
        {
            lock (m_stack)
                return depth >= 0 && depth < m_stack.Count ? m_stack[m_stack.Count - 1 - depth].ViewFrame.ViewName : null;
        }

        public IViewFrameInstance PeekViewFrame()
        {
            lock (m_stack)
                return m_stack.LastOrDefault();
        }

        /// <summary>
        /// Shows the top view: the view shown before is left, the top one entered.
        /// </summary>
        public void Show()
        {
            IViewFrameInstance top = PeekViewFrame();
            if (top == null)
                return;
            if (m_shown != null && m_shown != top && Stack.Contains(m_shown))
                Run(Definition(m_shown.ViewFrame.ViewName)?.OnLeave, m_shown);
            string from = m_shown?.ViewFrame.ViewName;
            m_shown = top;
            m_lastShownView = top.ViewFrame.ViewName;
            ViewStateChanged?.Invoke(this, new ViewStateChangedArgs { Type = ViewStateChangedType.VisibleChanged, FromView = from, ToView = m_lastShownView });
            m_criticalErrorShowing = false;
            m_analyticsProperties.Clear();
            PutControlIn(top);
            Run(Definition(top.ViewFrame.ViewName)?.OnEnter, top);
        }

        /// <summary>
        /// Makes the current theme's control of the view and puts it in the Default scene for the frame, once. Under
        /// Mono, which has no WPF, a WPF control can't be made: that is logged, and the frame runs on without it.
        /// </summary>
        private void PutControlIn(IViewFrameInstance frame)
        {
            var scene = ServiceLocator.Instance.GetService<IRenderingService>()?.GetScene("Default") as Scene;
            Type control = (ServiceLocator.Instance.GetService<IThemeService>() as ThemeService)?.GetControlType(Definition(frame.ViewFrame.ViewName)?.ControlName);
            if (scene == null || control == null || scene.GetWPFGridChild(frame.Id) != null)
                return;
            try
            {
                scene.SetWPFGridChild(frame.Id, (System.Windows.FrameworkElement)Activator.CreateInstance(control));
            }
            catch (Exception e) when (e is System.Reflection.TargetInvocationException || e is TypeLoadException || e is MissingMemberException || e is System.IO.FileNotFoundException)
            {
                LogHelper.Instance.Log("View " + frame.ViewFrame.ViewName + " needs WPF, which this runtime lacks: " + (e.InnerException ?? e).Message);
            }
        }

        private static void TakeControlOut(IViewFrameInstance frame)
        {
            (ServiceLocator.Instance.GetService<IRenderingService>()?.GetScene("Default") as Scene)?.SetWPFGridChild(frame.Id, null);
        }

        /// <summary>
        /// Runs a view's enter or leave work. Under Mono, which has no WPF, the controller of a WPF view can't be
        /// compiled, or finds no control where its XAML control could not be made: that view is logged as not drawn
        /// here, and the stack stays as it is.
        /// </summary>
        private static void Run(Action<IViewFrameInstance> handler, IViewFrameInstance frame)
        {
            try
            {
                handler?.Invoke(frame);
            }
            catch (Exception e) when (e is TypeLoadException || e is MissingMemberException || e is System.IO.FileNotFoundException
                || e is NullReferenceException && (ServiceLocator.Instance.GetService<IRenderingService>()?.GetScene("Default") as Scene)?.GetWPFGridChild(frame.Id) == null)
            {
                LogHelper.Instance.Log("View " + frame.ViewFrame.ViewName + " needs WPF, which this runtime lacks: " + e.Message);
            }
        }

        public void EnterTopOfStock()
        {
            IViewFrameInstance top = PeekViewFrame();
            if (top != null)
                Run(Definition(top.ViewFrame.ViewName)?.OnEnter, top);
        }

        public void GoBack(object context, bool popOnly = false)
        {
            Pop();
            if (!popOnly)
                Show();
        }

        public void GoBackSafe(object context, bool popOnly = false)
        {
            if (IsSafeToChangeView())
                GoBack(context, popOnly);
        }

        public void UnwindTo(string viewName, bool popOnly, object context)
        {
            while (ViewStackCount > 0 && Peek() != viewName)
                Pop();
            if (!popOnly)
                Show();
        }

        public void UnwindToSafe(string viewName, bool popOnly, object context)
        {
            if (IsSafeToChangeView())
                UnwindTo(viewName, popOnly, context);
        }

        public string GetMaintenanceViewName()
        {
            return Definitions.Values.FirstOrDefault(d => d.IsMaintenanceModeView)?.ViewName;
        }

        public bool IsMaintenanceViewShowing()
        {
            return m_lastShownView != null && m_lastShownView == GetMaintenanceViewName();
        }

        public string GetCurrentViewAnalyticsName()
        {
            return Peek();
        }

        /// <summary>
        /// False while a critical error view is shown.
        /// </summary>
        public bool IsSafeToChangeView()
        {
            return !m_criticalErrorShowing;
        }

        public string GetLastShownView()
        {
            return m_lastShownView;
        }

        public string GetStartOverViewName()
        {
            return Definitions.Values.FirstOrDefault(d => d.IsStartOverView)?.ViewName;
        }

        public void SetAnalyticsEventProperty(string name, string value)
        {
            m_analyticsProperties[name] = value;
        }

        /// <summary>
        /// Forgets the view definitions found so far (they are looked for again, in the assemblies loaded then).
        /// </summary>
        public void ClearCache(bool all)
        {
            m_definitions = null;
        }

        private ViewFrameInstance Remove()
        {
            lock (m_stack)
            {
                ViewFrameInstance top = m_stack.LastOrDefault();
                if (top != null)
                {
                    m_stack.RemoveAt(m_stack.Count - 1);
                    TakeControlOut(top);
                }
                if (top != null && top == m_shown)
                    m_shown = null;
                return top;
            }
        }

        private Dictionary<string, IViewDefinition> Definitions
        {
            get
            {
                if (m_definitions == null)
                {
                    var definitions = new Dictionary<string, IViewDefinition>();
                    foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(LoadableTypes))
                    {
                        foreach (ViewDefinitionAttribute view in type.GetCustomAttributes(typeof(ViewDefinitionAttribute), false))
                        {
                            // keyed by the name the definition gives itself (two popups share another's attribute)
                            if (typeof(IViewDefinition).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                            {
                                var definition = (IViewDefinition)Activator.CreateInstance(type);
                                definitions[definition.ViewName ?? view.ViewName] = definition;
                            }
                        }
                    }
                    m_definitions = definitions;
                }
                return m_definitions;
            }
        }

        private static IEnumerable<Type> LoadableTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private IViewDefinition Definition(string viewName)
        {
            IViewDefinition definition;
            return viewName != null && Definitions.TryGetValue(viewName, out definition) ? definition : null;
        }

        private sealed class ViewFrameInstance : IViewFrameInstance
        {
            public ViewFrameInstance(string viewName, object parameter)
            {
                ViewFrame = new ViewFrame(viewName);
                Parameter = parameter;
            }

            public IViewFrame ViewFrame { get; }
            public Guid Id { get; } = Guid.NewGuid();
            public object Parameter { get; set; }
        }

        private sealed class ViewFrame : IViewFrame
        {
            public ViewFrame(string viewName)
            {
                ViewName = viewName;
            }

            public string ViewName { get; }
            public IScene Scene { get { return null; } }
            public Rectangle? ViewWindow { get { return null; } }
        }

        /// <summary>
        /// Runs each task as an engine callback.
        /// </summary>
        private sealed class CallbackTaskScheduler : TaskScheduler
        {
            private readonly ICallbackService m_callbacks;

            public CallbackTaskScheduler(ICallbackService callbacks)
            {
                m_callbacks = callbacks;
            }

            protected override void QueueTask(Task task)
            {
                m_callbacks.EnqueueCallback(new ActionCallback("view task", () => TryExecuteTask(task)));
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return false;
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                return Enumerable.Empty<Task>();
            }
        }
    }
}
