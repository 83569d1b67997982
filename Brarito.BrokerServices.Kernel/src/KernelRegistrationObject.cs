namespace Brarito.BrokerServices.Kernel
{
    /// <summary>
    /// Marks this kernel assembly, so that the kernel extension host can register its kernel functions.
    /// </summary>
    public class KernelRegistrationObject
    {
    }
}
