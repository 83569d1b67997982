// Stands in for System.ServiceProcess.ServiceBase, the Windows service host: Run starts the
// service in this process and stops it on Ctrl+C, SIGTERM or Stop, as the service control manager would.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace System.ServiceProcess
{
    public class ServiceBase
    {
        private readonly ManualResetEventSlim _stopped = new ManualResetEventSlim();
        private int _stopping;

        protected virtual void OnStart(string[] args)
        {
        }

        protected virtual void OnStop()
        {
        }

        public void Stop()
        {
            if (Interlocked.Exchange(ref _stopping, 1) == 0)
            {
                OnStop();
                _stopped.Set();
            }
        }

        public static void Run(ServiceBase service)
        {
            Action<PosixSignalContext> stop = context =>
            {
                context.Cancel = true;
                ThreadPool.QueueUserWorkItem(_ => service.Stop());
            };

            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, stop))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, stop))
            {
                service.OnStart(Environment.GetCommandLineArgs().Skip(1).ToArray());
                service._stopped.Wait();
            }
        }
    }
}
