/*
 * Persisted per-table update status for profile data, with one entry per data table.
 * IsDataTableUpdateNeeded combines two time gates: a success refresh interval, and a retry delay
 * after a failed attempt. BackoffRetryInterval doubles that delay after each failure, up to a
 * maximum from ProfileDataSettings.
 */
using System;
using System.Collections.Generic;
using KioskClientService.API.Services.App;

namespace KioskClientService.API.Services.ProfileData
{
    public class ProfileDataUpdateStatus : IPersistentData
    {
        /// <summary>
        /// Starts empty rather than null so that callers can add entries straight away.
        /// </summary>
        public List<DataTableUpdateStatus> UpdateStatusList { get; set; } = new List<DataTableUpdateStatus>();

        public ProfileDataUpdateStatus()
        {
        }
    }

    public class DataTableUpdateStatus
    {
        public UpdateDataTable UpdateDataTable { get; set; }

        public DateTime? LastUpdateAttempt { get; set; }

        public int? NextRetryIntervalMinutes { get; set; }

        public DateTime? LastSuccessfullUpdate { get; set; }

        public bool IsDataTableUpdateNeeded(ProfileDataSettings profileDataSettings)
        {
            // Check for last successfull update
            if (LastSuccessfullUpdate != null && DateTime.Now < LastSuccessfullUpdate.Value.AddHours(profileDataSettings.RefreshIntervalHours))
            {
                return false;
            }

            // Check retry interval.
            if (LastUpdateAttempt != null)
            {
                // For example, an attempt at 10:00 with a 15-minute retry interval blocks updates
                // until 10:15. If either value is null, this gate does not apply.
                if (NextRetryIntervalMinutes != null && DateTime.Now < LastUpdateAttempt.Value.AddMinutes(NextRetryIntervalMinutes.Value))
                {
                    return false;
                }
            }

            return true;
        }

        public void InitializeNextRetryInterval(ProfileDataSettings profileDataSettings)
        {
            NextRetryIntervalMinutes = profileDataSettings.StartingRetryIntervalMinutes;
        }

        /// <summary>
        /// The first call uses the starting interval without doubling it. For example, a start of 5
        /// and a max of 30 gives 5, 10, 20, then 30, and it stays at 30. The cap also applies to
        /// the starting value.
        /// </summary>
        public void BackoffRetryInterval(ProfileDataSettings profileDataSettings)
        {
            // Check to see if the retry interval is set.
            if (NextRetryIntervalMinutes == null)
            {
                InitializeNextRetryInterval(profileDataSettings);
            }
            else
            {
                // Double the retry interval.
                NextRetryIntervalMinutes *= 2;
            }

            // Don't let it go past the max retry interval
            if (NextRetryIntervalMinutes > profileDataSettings.MaxRetryIntervalMinutes)
            {
                NextRetryIntervalMinutes = profileDataSettings.MaxRetryIntervalMinutes;
            }
        }
    }
}
