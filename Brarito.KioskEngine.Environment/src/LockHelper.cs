using System;
using System.Threading;
using Brarito.Core;

namespace Brarito.KioskEngine.Environment
{
    public static class LockHelper
    {
        /// <summary>
        /// Runs action under the lock when the lock is free; when another thread holds it (a second
        /// touch on the same button), the action is skipped and false returned.
        /// </summary>
        public static bool TryLockObject(object lockObject, Action action, string name = null)
        {
            if (!Monitor.TryEnter(lockObject))
            {
                LogHelper.Instance.Log($"LockHelper.TryLockObject - {name} is already running; skipped");
                return false;
            }
            try
            {
                action();
                return true;
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }
    }
}
