// Stands in, inside this assembly only, for Brarito.Rental.Services.Configuration.Configuration of part 033
// (033 builds on this part, so this part can't reference it): 033's Instance is the IConfiguration singleton
// that the rental application registers in ServiceLocator, so this reads the same values from there.
using Brarito.Core;
using Brarito.Rental.Model;

namespace Brarito.Rental.Services.Configuration
{
    internal static class Configuration
    {
        public static IConfiguration Instance => ServiceLocator.Instance.GetService<IConfiguration>();
    }
}
