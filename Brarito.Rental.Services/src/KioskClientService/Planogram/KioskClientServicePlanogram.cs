/*
 * Talks to the planogram routes of the kiosk client service over HTTP: reading the active list,
 * reading and saving the selected planogram, and starting a sync. Every method builds its URL from
 * KioskClientServiceBaseUrl and _controllerPrefix, calls ExecuteWebRequest and logs through
 * LogHelper. The two read methods return an empty list or null, instead of throwing, when the
 * response is null or not successful.
 */
using System;
using System.Collections.Generic;
using Brarito.Core;
using Brarito.Rental.Model.KioskClientService.Planogram;
using Brarito.Rental.Model.Planogram;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.Planogram
{
    public class KioskClientServicePlanogram : BaseKioskClientService, IKioskClientServicePlanogram
    {
        private const string _controllerPrefix = "api/planogram";

        public List<Model.Planogram.Planogram> GetActivePlanograms()
        {
            var planograms = new List<Model.Planogram.Planogram>();
            LogHelper.Instance.Log("Getting active planograms.");

            var response = ExecuteWebRequest<List<Model.Planogram.Planogram>>(
                new Uri($"{KioskClientServiceBaseUrl}/{_controllerPrefix}"),
                null,
                "GET",
                2000
            );

            // A null response and a non-success status both fail the == true test. A success
            // holding zero planograms also falls to the else branch, so the caller gets the empty
            // list in all three cases.
            if (response?.IsSuccessStatusCode == true && response.Response.Count > 0)
            {
                planograms = response.Response;
            }
            else
            {
                // Logs the status code, or the word null when no response object came back.
                LogHelper.Instance.Log($"KCS Get Planograms returned {response?.StatusCode.ToString() ?? "null"}");
            }

            return planograms;
        }

        public Model.Planogram.Planogram GetSelectedPlanogram()
        {
            Model.Planogram.Planogram planogram = null;
            LogHelper.Instance.Log("Getting selected planogram.");

            var response = ExecuteWebRequest<Model.Planogram.Planogram>(
                new Uri($"{KioskClientServiceBaseUrl}/{_controllerPrefix}/selected"),
                null,
                "GET",
                2000
            );

            if (response?.IsSuccessStatusCode == true && response.Response != null)
            {
                planogram = response.Response;
            }
            else
            {
                LogHelper.Instance.Log($"KCS Get Selected Planogram returned {response?.StatusCode.ToString() ?? "null"}");
            }

            return planogram;
        }

        /// <summary>
        /// planogram must not be null, because its Name is read for both the log line and the query
        /// string. The reply is discarded, so the caller is not told whether the save worked.
        /// </summary>
        public void SaveSelectedPlanogram(Model.Planogram.Planogram planogram)
        {
            LogHelper.Instance.Log($"Saving selected planogram {planogram.Name}.");

            ExecuteWebRequest<Model.Planogram.Planogram>(
                new Uri($"{KioskClientServiceBaseUrl}/{_controllerPrefix}/selected" + $"?planogramName={planogram.Name}"),
                null,
                "POST",
                2000
            );
        }

        /// <summary>
        /// Retrieve all the planograms from the Kiosk Broker Service.
        /// </summary>
        /// <param name="forceRefresh">If true, sync will fetch all planograms from KBM.</param>
        /// <returns>True if sync was successful.</returns>
        public bool SyncPlanograms(bool forceRefresh)
        {
            LogHelper.Instance.Log($"Syncing planograms, force = {forceRefresh}");

            var planogramResponse = ExecuteWebRequest<ApiBaseResponse>(
                    new Uri($"{KioskClientServiceBaseUrl}/{_controllerPrefix}/sync?forceOverwrite={forceRefresh}"),
                    null,
                    "POST",
                    10000
                );

            // forceRefresh is formatted into the query as True or False. A null response returns
            // false, the same as a failed status.
            return planogramResponse?.IsSuccessStatusCode ?? false;
        }
    }
}
