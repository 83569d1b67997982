/*
 * Coravel scheduled invocable that, on each run, asks the profile data service to carry out its
 * scheduled data update if one is needed.
 */
using Coravel.Invocable;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.ProfileData
{
    public class ProfileDataJob : IProfileDataJob, IInvocable
    {
        private IProfileDataService _profileDataService;

        public ProfileDataJob(IProfileDataService profileDataService)
        {
            _profileDataService = profileDataService;
        }

        public async Task Invoke()
        {
            await _profileDataService?.ExecuteScheduledDataUpdateIfNeeded();
        }
    }
}
