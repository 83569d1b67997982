using System;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// One lazily built, thread-safe instance per type.
    /// </summary>
    public static class Singleton<T> where T : class
    {
        /// <summary>
        /// Passing true allows non-public constructors, so types with private constructors, such as
        /// DataMatrixHelper, can still be created.
        /// </summary>
        private static readonly Lazy<T> m_instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Instance
        {
            get { return m_instance.Value; }
        }
    }
}
