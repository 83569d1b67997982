/*
 * A loaded kernel extension, with its name, version and host.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public interface IKernelExtension
    {
        string Name { get; }
        string Version { get; }
        IKernelExtensionHost Host { get; }
    }
}
