using System;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// A queued call of engine code (a timer or scheduler job firing) that has to run on the script thread.
    /// </summary>
    public sealed class ActionCallback : ICallbackEntry
    {
        private readonly Action m_action;

        public ActionCallback(string name, Action action)
        {
            Name = name;
            m_action = action;
        }

        public string Name { get; }

        public void Invoke()
        {
            m_action();
        }
    }
}
