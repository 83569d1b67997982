/*
 * Drives two camera plug-ins directly instead of through the HAL service. The DirectShow plug-in
 * is built by reflection and started on a fresh, empty temp folder. The Vidcap plug-in comes from
 * its provider without its control. Each test calls InitWithProperties, then Start, Snap and Stop
 * in that order. It then checks what Snap returns depending on whether the plug-in is running.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Brarito.Tests.HALScript
{
    [Collection("HAL")]
    public class CameraPluginTests
    {
        [Fact]
        public void DirectShowLegacyPluginStartsOnTheFirstDeviceAndSnapGivesTheFrameItSaved()
        {
            string dir = Path.Combine(Path.GetTempPath(), "hal-snap-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // A plug-in of its own: the factory's one is the HAL service's camera in these tests.
            var plugin = (Brarito.HAL.Component.Model.ICameraPlugin)System.Activator.CreateInstance(typeof(Brarito.HAL.DirectShow.Frame.Plugin.Factory).Assembly.GetType("Brarito.HAL.DirectShow.Frame.Plugin.Service"), true);
            // WakeupPause 0 removes any wait after Start, and SnapTimeout is passed as the text
            // 2000.
            plugin.InitWithProperties(new Dictionary<string, object> { { "WorkingPath", dir }, { "WakeupPause", 0 }, { "SnapTimeout", "2000" } });

            Assert.True(plugin.Start());
            string snapped = ((Brarito.HAL.Core.ICameraPlugin)plugin).Snap();
            Assert.True(plugin.Stop());

            string[] files = Directory.GetFiles(dir);
            // The folder was created empty just above, so exactly one file, equal to the path Snap
            // returned, shows the frame was saved where Snap says.
            Assert.Equal(files, new[] { snapped });
            Assert.Matches(@"m\d+d\d+y\d+_h\d+m\d+s\d+t\d+\.jpg$", files[0]);
            // A second Stop, on a plug-in already stopped, returns false.
            Assert.False(plugin.Stop());
            // stopped, a snap gives no frame, not the last one
            Assert.Null(((Brarito.HAL.Core.ICameraPlugin)plugin).Snap());
        }

        [Fact]
        public void VidcapPluginWithoutItsControlDoesNotRunAndSnapGivesNoFile()
        {
            var plugin = Brarito.HAL.ICameraPlugin.Vidcap.Provider.GetCameraPlugin();
            plugin.InitWithProperties(new Dictionary<string, object> { { "WorkingPath", Path.GetTempPath() } });

            Assert.False(plugin.Start());
            Assert.False(plugin.IsRunning);
            Assert.Null(plugin.Snap());
            Assert.False(plugin.Stop());
        }
    }
}
