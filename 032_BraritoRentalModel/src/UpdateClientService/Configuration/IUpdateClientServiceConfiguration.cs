namespace Brarito.Rental.Model.UpdateClientService.Configuration
{
    public interface IUpdateClientServiceConfiguration
    {
    }
}
