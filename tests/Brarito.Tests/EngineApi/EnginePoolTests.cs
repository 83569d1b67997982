using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using Xunit;

namespace Brarito.Tests.EngineApi
{
    /// <summary>
    /// The engine program with its API up (on 9002) keeps the thread pool free for the work that needs it.
    /// </summary>
    [Collection("Kiosk engine")]
    public class EnginePoolTests
    {
        [Fact]
        public void ApiAnswersAtOnceOnceWarmWhileItsReceivesWait()
        {
            string script = Path.Combine(Path.GetTempPath(), "engine-pool-" + Guid.NewGuid().ToString("N") + ".lua");
            File.WriteAllText(script, "print('ready')\nkernel.timercreate('alive', 1000, 1000, function() end)");
            var times = new double[4];
            using (PreferenceManager.PreferenceManagerTests.StartEngine(script))
            using (var client = new HttpClient())
            {
                for (int i = 0; i < times.Length; i++)
                {
                    var watch = Stopwatch.StartNew();
                    client.GetStringAsync("http://localhost:9002/api/kioskhealth/getpingserviceinfo").Wait();
                    times[i] = watch.Elapsed.TotalMilliseconds;
                }
            }
            File.Delete(script);

            // The first request loads the API's code; each later one waits only for a pool thread, which a pool held
            // by the API's own outstanding receives gives no sooner than the first.
            double later = (times[1] + times[2] + times[3]) / 3;
            Assert.True(later < times[0] / 4, string.Join(", ", times));
        }
    }
}
