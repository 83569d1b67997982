/*
 * Provides shared plumbing for processors that schedule location sync jobs on the hardware
 * service. Subclasses fill the protected fields: the service, the enabled flag, the daily time
 * window and the timer. StartSync submits a SoftSync job, ScheduleSyncTime picks its start time,
 * and IsJobAlreadyScheduled and GetCompetedJob inspect the service's job list by label. Errors
 * from service calls are logged through LogErrors and turned into false or null results instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.HardwareServices.Proxy
{
    public abstract class LocationSyncJobProcessorBase
    {
        /// <summary>
        /// A subclass must set this before calling any method here, because each method uses it
        /// without a null check.
        /// </summary>
        protected IHardwareService _hardwareService;
        protected bool _isEnabled;
        protected TimeSpan _timespanBegin;
        protected TimeSpan _timespanEnd;
        protected System.Timers.Timer _timer;

        protected void StartSync(string label=null, DateTime? startTime=null)
        {
            string jobId;
            // Errors are always logged; the job ID is logged only when SoftSync returned no
            // errors.
            var softsyncErrors = _hardwareService.SoftSync(null, null, startTime, label, out jobId);
            LogErrors(softsyncErrors, "SoftSync: " + label);

            if (softsyncErrors.Count == 0)
            {
                LogHelper.Instance.Log("Scheduled SoftSync job ID " + jobId + " with label " + label);
            }
        }

        /// <summary>
        /// A window that crosses midnight, such as 23:00 to 02:00, has its end moved to 26:00 so
        /// that the window end falls after its begin.
        /// </summary>
        protected DateTime ScheduleSyncTime(TimeSpan timespanBegin, TimeSpan timespanEnd, bool startIfInwindow, int delay = 0)
        {
            if (timespanBegin > timespanEnd)
            {
                timespanEnd = timespanEnd.Add(TimeSpan.FromDays(1));
            }

            var currentDateTime = DateTime.Now;
            var dateTimeBegin = currentDateTime.Date + timespanBegin;
            var dateTimeEnd = currentDateTime.Date + timespanEnd;

            var ret = currentDateTime;

            if (startIfInwindow)
            {
                ret = ret.AddMinutes(delay);

                // The second test shifts the candidate one day ahead, so that an early-morning
                // time such as 00:30 still counts as inside a 23:00 to 26:00 window.
                if ((ret >= dateTimeBegin && ret <= dateTimeEnd) || ((ret.AddDays(1) >= dateTimeBegin && ret.AddDays(1) <= dateTimeEnd)))
                {
                    return ret;
                }
            }

            // Outside the window, the result is the window start plus the current minute of the
            // hour. With a 1:00 to 3:00 window, a call at 22:17 gives 1:17 the next day, and a
            // call at 00:17 gives 1:17 the same day.
            if (ret < dateTimeBegin)
            {
                return dateTimeBegin.AddMinutes(ret.Minute);
            }

            return dateTimeBegin.AddDays(1).AddMinutes(ret.Minute);
        }

        protected static void LogErrors(ErrorList errors, string jobName)
        {
            if (errors.ErrorCount > 0)
            {
                LogHelper.Instance.Log(jobName + " encountered the following errors:");
                foreach (var err in errors)
                {
                    LogHelper.Instance.LogError(err.Code, err.Description);
                }
            }
        }

        /// <summary>
        /// Returns true if any label has a job in Pending, Running or Suspended status. A failed
        /// job lookup is logged and reported as false.
        /// </summary>
        protected bool IsJobAlreadyScheduled(List<string> labels)
        {
            if (labels == null || labels.Count == 0) { return false; }

            ReadOnlyCollection<IHardwareJob> jobs;
            var errors = _hardwareService.GetHardwareJobs(out jobs);
            if (errors.Any())
            {
                LogErrors(errors, labels[0] + " - Unable to retrieve job list.");
                return false;
            }

            foreach (var label in labels)
            {
                if (jobs.Any(j => j.Label == label && (j.Status == "Pending" || j.Status == "Running" || j.Status == "Suspended")))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each label in order, only the first job with that label is checked, and it counts
        /// when the service's IsComplete accepts its status. Returns null for empty labels, lookup
        /// errors or no match.
        /// </summary>
        protected IHardwareJob GetCompetedJob(List<string> labels)
        {
            if (labels == null || labels.Count == 0) { return null; }

            ReadOnlyCollection<IHardwareJob> jobs;
            var errors = _hardwareService.GetHardwareJobs(out jobs);
            if (errors.Any())
            {
                LogErrors(errors, labels[0] + " - Unable to retrieve job list.");
                return null;
            }

            foreach (var label in labels)
            {
                var job = jobs.FirstOrDefault(j => j.Label == label);
                if (job != null && _hardwareService.IsComplete(job.Status))
                {
                    return job;
                }
            }
            return null;
        }
    }
}
