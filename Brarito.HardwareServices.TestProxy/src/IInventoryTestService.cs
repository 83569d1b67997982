namespace Brarito.HardwareServices.TestProxy.Interfaces
{
    /// <summary>
    /// The simulated inventory of the test hardware service.
    /// </summary>
    public interface IInventoryTestService
    {
    }
}
