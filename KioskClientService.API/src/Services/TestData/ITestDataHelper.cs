/*
 * Declares a check for whether test data is in use, and a read of a named test value that takes a
 * default supplied by the caller.
 */
using KioskClientService.API.Services.App.Extensions;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.TestData
{
    public interface ITestDataHelper
    {
        Task<bool> GetUseTestData();

        Task<T> GetTestDataValue<T>(string propertyName, T defaultValue);
    }
}
