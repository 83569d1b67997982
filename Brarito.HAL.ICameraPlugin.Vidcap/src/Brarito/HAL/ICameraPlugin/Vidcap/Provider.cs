/*
 * Exposes the shared Vidcap camera service as this plugin's ICameraPlugin entry point.
 */
using Brarito.HAL.Core;

namespace Brarito.HAL.ICameraPlugin.Vidcap
{
    public class Provider
    {
        public static Core.ICameraPlugin GetCameraPlugin()
        {
            return VidcapService.Instance;
        }
    }
}
