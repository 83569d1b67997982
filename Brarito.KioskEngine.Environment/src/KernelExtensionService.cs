/*
 * Wraps each kernel extension host in a record of its type name and assembly version, and keeps
 * these records in load order. Lifecycle steps run across all hosts: Load registers the hosts,
 * then runs PreLoad on every host before Load runs on any of them. Reset and Activate each run a
 * single step. The errors from every host and step are gathered into one list rather than stopping
 * at the first failure.
 */
using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The loaded kernel extensions. Load runs the hosts through PreLoad and Load; Reset and Activate follow
    /// once the kernel functions can be registered.
    /// </summary>
    public class KernelExtensionService : IKernelExtensionService
    {
        private readonly List<IKernelExtension> m_extensions = new List<IKernelExtension>();

        public IEnumerable<IKernelExtension> Extensions => m_extensions;

        public bool CanSwitch(out ErrorList errors)
        {
            errors = new ErrorList();
            bool can = true;
            foreach (var extension in m_extensions)
            {
                // &= does not short-circuit, so every host is asked and all of their errors are
                // collected. A single refusal makes the result false.
                can &= extension.Host.CanSwitch(out var hostErrors);
                if (hostErrors != null)
                    errors.AddRange(hostErrors);
            }
            return can;
        }

        public ErrorList Load(IEnumerable<IKernelExtensionHost> hosts)
        {
            foreach (var host in hosts)
            {
                var extension = new KernelExtension(host);
                // The host receives its extension before PreLoad runs on it.
                host.Extension = extension;
                m_extensions.Add(extension);
            }
            // The steps run over every extension loaded so far, not only the hosts passed in this
            // call.
            return Each(h => h.PreLoad(), h => h.Load());
        }

        public ErrorList Reset()
        {
            return Each(h => h.Reset());
        }

        public ErrorList Activate()
        {
            return Each(h => h.Activate());
        }

        /// <summary>
        /// Runs each step on every host, one step after the other, and collects the errors.
        /// </summary>
        private ErrorList Each(params Func<IKernelExtensionHost, ErrorList>[] steps)
        {
            var errors = new ErrorList();
            foreach (var step in steps)
            {
                foreach (var extension in m_extensions)
                    errors.AddRange(step(extension.Host) ?? new ErrorList());
            }
            return errors;
        }

        private sealed class KernelExtension : IKernelExtension
        {
            public KernelExtension(IKernelExtensionHost host)
            {
                Host = host;
                Name = host.GetType().FullName;
                // The version comes from the host's assembly, so all hosts in one assembly report
                // the same version.
                Version = host.GetType().Assembly.GetName().Version.ToString();
            }

            public string Name { get; }
            public string Version { get; }
            public IKernelExtensionHost Host { get; }
        }
    }
}
