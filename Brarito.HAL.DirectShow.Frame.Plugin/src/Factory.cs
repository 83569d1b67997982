/*
 * Lazily creates a single shared Service as the camera plugin on the first request, and returns
 * that same object on later calls.
 */
namespace Brarito.HAL.DirectShow.Frame.Plugin
{
    public sealed class Factory
    {
        private static Brarito.HAL.Component.Model.ICameraPlugin m_instance;

        public static Brarito.HAL.Component.Model.ICameraPlugin GetCameraPlugin()
        {
            if (m_instance == null)
            {
                m_instance = new Service();
            }
            return m_instance;
        }

        /// <summary>
        /// A private constructor means the class cannot be instantiated from outside.
        /// </summary>
        private Factory()
        {
        }
    }
}
