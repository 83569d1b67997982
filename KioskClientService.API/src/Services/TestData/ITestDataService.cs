/*
 * Declares reading and writing test data values by category and property name, and checking
 * whether test data is enabled. It also creates an ITestDataHelper for a category and a live-call
 * property.
 */
using System.Threading.Tasks;

namespace KioskClientService.API.Services.TestData
{
    public interface ITestDataService
    {
        Task<WriteTestDataResponse> WriteTestDataValueAsync(string category, string propertyName, string propertyValue);

        Task<ReadTestDataResponse> ReadTestDataValueAsync(string category, string propertyName);

        Task<IsTestDataEnabledResponse> GetIsTestDataEnabledAsync();

        ITestDataHelper GetTestDataHelper(string category, string liveCallPropertyName);
    }
}
