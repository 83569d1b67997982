/*
 * Builds HTML alert messages about HAL hardware jobs and sends them through the health service
 * found in the service locator, tagged with the store's kiosk id. A single shared instance
 * registers itself in the locator when Initialize runs. Job alerts read a job's results and errors
 * from the hardware service, format each as an HTML paragraph and pass them to SendAlert.
 * SendAlert2 builds a sync report instead: it marks the job Successful or Errored, tallies slot
 * outcomes through GetJobResultSummary and lists each slot through FormatSyncJobResult. Argument
 * checks only write log lines and never stop a call.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Health;
using Error = Brarito.KioskEngine.ComponentModel.Error;
using ErrorList = Brarito.KioskEngine.ComponentModel.ErrorList;

namespace Brarito.HardwareServices.Proxy
{
	public class HardwareAlertManagerService : IHardwareAlertManagerService
	{
		public static HardwareAlertManagerService Instance
		{
			get { return Singleton<HardwareAlertManagerService>.Instance; }
		}

		public ErrorList Initialize()
		{
			LogHelper.Instance.Log("Initialize HardwareAlertManagerService");
			var errors = new ErrorList();
			// Registers this instance only when no alert manager is registered yet, so repeated
			// calls keep the first registration; the returned list is always empty.
			if (ServiceLocator.Instance.GetService<IHardwareAlertManagerService>() == null)
				ServiceLocator.Instance.AddService(typeof(IHardwareAlertManagerService), Instance);
			return errors;
		}

		#region IHardwareAlertManagerService Members

		//HAL Job reporting methods
		public string FormatJobResult(IHardwareResult jobResult)
		{
			// Ensure valid arguments
			Validate(jobResult, "Jobresult", IsNotNull);
			Validate(jobResult?.Code, "Jobresult code", IsNotNull);

			return
				$"<p>Code: {jobResult.Code}, Deck: {jobResult.Deck}, Slot: {jobResult.Slot}, Item ID: {jobResult.ItemID}, Message: {jobResult.Message}</p>";
		}

		public string FormatErrors(string jobId)
		{
			var resultBuilder = new StringBuilder();

			// Ensure valid arguments
			Validate(jobId, "Jobid", IsValidString);

			var hardwareService = ServiceLocator.Instance.GetService<IHardwareService>();
			if (hardwareService != null)
			{
				var error = new ErrorList();
				// The returned list decides whether an error section is written, but the entries
				// printed come from the out list, which replaces the empty list created above.
				var jobErrors = hardwareService.GetJobErrors(jobId, out error);
				if (jobErrors != null && jobErrors.Count > 0)
				{
					// Generate alert.
					resultBuilder.Append("<p>The job ended in an Errored state; errors follow:</p>");
					foreach (var e in error)
						resultBuilder.Append(FormatError(e));
				}
			}

			// Returns an empty string when no hardware service is registered or the job has no
			// errors.
			return resultBuilder.ToString();
		}

		public void SendJobAlert(string alertType, string source,
			string description, string jobId, string subType)
		{
			string results = null;
			string errors = null;

			// If we received a job id add results and errors
			if (jobId != null)
			{
				// The job id is prefixed to the description; without a job id, results and errors
				// stay null and add nothing to the message in SendAlert.
				description = "HAL Job " + jobId + " <br>" + description;
				results = FormatJobResults(jobId);
				errors = FormatErrors(jobId);
			}

			// Send status alert with results and errors
			SendAlert(alertType, source, description, results, errors, subType);
		}

		public void SendAlert(string alertType, string source, string description,
			string jobResults, string jobErrors, string subType)
		{
			// Ensure valid arguments
			Validate(alertType, "Class", IsValidString);
			Validate(source, "Source", IsValidString);
			Validate(description, "Description", IsValidString);
			// Results, errors and sub-type may be null; they are only logged when present and not
			// strings.
			Validate(jobResults, "Jobresults", IsNullOrValidString);
			Validate(jobErrors, "Errors", IsNullOrValidString);
			Validate(subType, "Sub-Type", IsNullOrValidString);

			// Null results or errors concatenate as empty text, so the message is then just the
			// heading and description.
			var message = "<h2>" + source + "</h2><p>" + description + "</p>" + jobResults + jobErrors;

			LogHelper.Instance.Log("AlertManager.send_alert: " + message);
			// Falls back to kiosk id 0 when no store manager is registered; with no health
			// service, the alert is only logged and not sent.
			var kioskID =
				(ServiceLocator.Instance.GetService<IStoreManager>()
					?.KioskId ?? 0).ToString();
			ServiceLocator.Instance.GetService<IHealthServices>()
				?.SendAlert(kioskID, alertType, subType,
					message, DateTime.Now, null);
		}

		public void SendAlert2(string typeOfSync, string jobId)
		{
			LogHelper.Instance.Log("HardwareAlertManagerService.set_alert2:Start");
			Validate(typeOfSync, "Type of Sync", IsValidString);
			Validate(jobId, "Job Id", IsValidString);
			var hardwareService = ServiceLocator.Instance.GetService<IHardwareService>();
			if (hardwareService != null)
			{
				// Check status of job from HAL
				ReadOnlyCollection<IHardwareResult> results;
				// The return value is ignored; results comes from the out parameter. allSuccess
				// below is false when results is null, true for an empty list, and otherwise true
				// only if every result code is one of the listed codes, so a single result with
				// any other code makes it false.
				hardwareService.GetProgramResults(jobId, out results);
				// Generate sync alert depending on whether any results failed or not.
				// Here we are checking to see if all the results are one of the accepted statuses.

				var allSuccess =
					results != null
					&&
					results.All(
						x =>
							x.Code == "InventoryState"
							|| x.Code == "ItemReturned"
							|| x.Code == "ExcludedSlotSkipped"
							|| x.Code == "BadIdRead"
							|| x.Code == "ServiceNotConfigured"
							|| x.Code == "NoFraudMarkersDetected"
							|| x.Code == "FraudMarkersRead"
							|| x.Code == "FraudScanError"
							|| x.Code == "Read-ID"
							|| x.Code == "PeeledImageFile"
							|| x.Code == "ReadTime"
							|| x.Code == "DeviceStatus"
							|| x.Code == "NumBarcodes"
							|| x.Code == "ReadAttempts"
							|| x.Code == "CameraStatsJson");

				LogHelper.Instance.Log(FormatJobResults(jobId));
				var errors = new ErrorList();
				// Errors are fetched here for the Errored decision; FormatErrors below queries the
				// hardware service again for the text it logs and appends.
				var jobErrors = hardwareService.GetJobErrors(jobId, out errors);
				LogHelper.Instance.Log(FormatErrors(jobId));

				StringBuilder postSyncMessage = new StringBuilder("<h2>" + typeOfSync);
				// Errored when the job reports any error or allSuccess is false, which includes a
				// null result list.
				if (
					(jobErrors != null
					 && jobErrors.Count > 0)
					|| allSuccess == false)
				{
					LogHelper.Instance.Log("Errored");
					postSyncMessage.Append(" Errored</h2>");
				}
				else
				{
					postSyncMessage.Append(" Successful</h2>");
				}
				postSyncMessage.Append("<br> HAL Job: " + jobId + "<br>");

				postSyncMessage.Append("<br> Results:<br>");

				LogHelper.Instance.Log($"Result Count: {results?.Count ?? 0}");
				LogHelper.Instance.Log($"Error Count: {jobErrors?.Count ?? 0}");
				if (results != null
					&& results.Count > 0)
				{
					// Get summary Job Result message
					var jobResultSummary = GetJobResultSummary(results);

					// Format message
					postSyncMessage.Append("<table border='0'>");
					postSyncMessage.Append($"<tr><td>Undefined slots AFTER sync</td><td>:</td><td>{jobResultSummary.UndefinedCount}</td></tr>");
					postSyncMessage.Append($"<tr><td>Unknown slots AFTER sync</td><td>:</td><td>{jobResultSummary.UnknownCount}</td></tr>");
					postSyncMessage.Append($"<tr><td>Excluded slots</td><td>:</td><td>{jobResultSummary.ExcludedCount}</td></tr>");
					postSyncMessage.Append($"<tr><td>Empty slots AFTER sync</td><td>:</td><td>{jobResultSummary.EmptyCount}</td></tr>");
					postSyncMessage.Append($"<tr><td>Slots Successfully Synced</td><td>:</td><td>{jobResultSummary.SuccessCount}</td></tr>");
					postSyncMessage.Append($"<tr><td><b>Total slots covered in Sync</b></td><td><b>:</b></td><td><b>{jobResultSummary.TotalCount}</b></td></tr>");
					postSyncMessage.Append("</table>");

					postSyncMessage.Append($"<br>Extended Results of {typeOfSync}<br>Starting Inventory Sync");
					// Passed by ref so that across all slots only the first UNKNOWN slot with code
					// ServiceNotConfigured prints its error line.
					var onlyOneServiceNotConfigured = 0;
					foreach (var jobResult in results)
						postSyncMessage.Append(FormatSyncJobResult(jobResult,
							ref onlyOneServiceNotConfigured));
					postSyncMessage.Append($"<br>The {typeOfSync} Completed.");
				}

				// Generate error message
				if (jobErrors != null) postSyncMessage.Append(FormatErrors(jobId));

				var kioskID =
					(ServiceLocator.Instance.GetService<IStoreManager>()
						?.KioskId ?? 0).ToString();  
				// Sync reports always use alert class TitleEmpty, with the sync type as the
				// sub-type.
				ServiceLocator.Instance.GetService<IHealthServices>()
					?.SendAlert(kioskID,
						"TitleEmpty",
						typeOfSync,
						postSyncMessage.ToString(),
						DateTime.Now,
						null);
				LogHelper.Instance.Log($"AlertManager.send_alert2: {postSyncMessage}");
				LogHelper.Instance.Log("AlertManager.send_alert2:Finish");
			}
		}

		#endregion

		#region Privates/Internals

		/// <summary>
		/// Every field is read null-safely, so a null error renders as an empty paragraph.
		/// </summary>
		private string FormatError(Error error)
		{
			return $"<p>{error?.Code} {error?.Description}<br>Details: {error?.Details}</p>";
		}

		/// <summary>
		/// Returns an empty string when there is no hardware service or the job has no results.
		/// </summary>
		private string FormatJobResults(string jobId)
		{
			var resultBuilder = new StringBuilder();
			var hardwareService = ServiceLocator.Instance.GetService<IHardwareService>();
			if (hardwareService != null)
			{
				ReadOnlyCollection<IHardwareResult> jobResults;
				hardwareService.GetProgramResults(jobId, out jobResults);

				if (jobResults != null)
					foreach (var res in jobResults) resultBuilder.Append(FormatJobResult(res));
			}

			return resultBuilder.ToString();
		}

		/// <summary>
		/// Renders one slot of a sync report as "D: deck S: slot" followed by the item state. Items
		/// that are empty or UNDEFINED always print their code and message as an error. UNKNOWN
		/// items print them unless the code is InventoryState, ItemReturned or an already printed
		/// ServiceNotConfigured. A barcode prints its value, and adds code and message only for
		/// ItemReturned.
		/// </summary>
		private string FormatSyncJobResult(IHardwareResult jobResult,
			ref int onlyOneServiceNotConfigured)
		{
			// Ensure valid arguments
			var resultBuilder = new StringBuilder();
			Validate(jobResult, "Jobresult", IsNotNull);
			Validate(jobResult?.Code, "Jobresult code", IsNotNull);


			resultBuilder.Append($"<p>D: {jobResult?.Deck} S: {jobResult?.Slot}");
			// Add details about underlying jobResult message.
			var item = GetJobResultItem(jobResult);

			if (string.IsNullOrEmpty(item) || item == "UNDEFINED")
			{
				resultBuilder.Append(" UNDEFINED");
				resultBuilder.Append($"<b> | Error - {jobResult?.Code} - {jobResult.Message}</b>");
			}
			else if (item == "UNKNOWN")
			{
				resultBuilder.Append(" UNKNOWN");


				// Example: the first UNKNOWN slot with ServiceNotConfigured prints its error and
				// raises the counter to 1, so later ones print only UNKNOWN; an UNKNOWN slot with
				// code FraudScanError always prints its error.
				if ((jobResult?.Code != "InventoryState" && jobResult.Code != "ItemReturned"
				     && jobResult.Code != "ServiceNotConfigured")
				    || (jobResult?.Code == "ServiceNotConfigured"
				        && onlyOneServiceNotConfigured < 1))
				{
					resultBuilder.Append($"<b> | Error - {jobResult?.Code} - {jobResult?.Message}</b>");

					if (jobResult?.Code == "ServiceNotConfigured") onlyOneServiceNotConfigured += 1;
				}
			}
			else if (item == "EMPTY")
			{
				resultBuilder.Append(" EMPTY");
			}
			else
			{
				resultBuilder.Append($" Barcode:{item}");

				if (jobResult?.Code == "ItemReturned")
					resultBuilder.Append("<b> | " + jobResult?.Code + " - " + jobResult?.Message + "</b>");
			}

			resultBuilder.Append("</p>");

			return resultBuilder.ToString();
		}

		/// <summary>
		/// Tallies slot outcomes. ExcludedSlotSkipped counts only as excluded, and just
		/// InventoryState and ItemReturned results are sorted by item and added to the total; all
		/// other codes are skipped. Example: ExcludedSlotSkipped, InventoryState with item EMPTY
		/// and ItemReturned with a barcode give Excluded 1, Empty 1, Success 1, Total 2.
		/// </summary>
		private JobResultSummary GetJobResultSummary(ReadOnlyCollection<IHardwareResult> hardwareResults)
		{
			var jobResultSummary = new JobResultSummary();
			if (hardwareResults != null)
				foreach (var res in hardwareResults)
				{
					var item = GetJobResultItem(res);
					if (item != null)
					{
						LogHelper.Instance.Log($"Found Item: {item} with code: {res?.Code}");
					}

					// A null or empty item counts as undefined. UNKNOWN, or BRARITO in any letter
					// case, counts as unknown; EMPTY counts as empty, and any other item counts as
					// a success.
					if (res.Code == "ExcludedSlotSkipped")
					{
						jobResultSummary.ExcludedCount++;
					}
					else if ((res.Code == "InventoryState") || (res.Code == "ItemReturned"))
					{
						// Based on Item result determine which group our slot result sits
						// Set jobResultSummary counters accordingly.
						if (item == null || item == "" || item == "UNDEFINED")
						{
							jobResultSummary.UndefinedCount++;
						}
						else if (item == "UNKNOWN" || item?.ToUpper() == "BRARITO")
						{
							jobResultSummary.UnknownCount++;
						}
						else if (item == "EMPTY")
						{
							jobResultSummary.EmptyCount++;
						}
						else
						{
							jobResultSummary.SuccessCount++;
						}

						jobResultSummary.TotalCount++;
					}
				}

			LogHelper.Instance.Log(jobResultSummary.ToString());
			return jobResultSummary;
		}

		/// <summary>
		/// Uses ItemID when it is set; otherwise takes the item from MetaData up to its first
		/// comma. A null result gives a null item.
		/// </summary>
		private string GetJobResultItem(IHardwareResult jobResult)
		{
			var item = jobResult?.ItemID;

			if (item == null)
			{
				var index = jobResult?.MetaData.IndexOf(',') ?? -1;
				if (index == 0)
				{
					// A leading comma means the item follows the comma: ",ABC" gives "ABC", a lone
					// "," gives "UNKNOWN", and "ABC,7" gives "ABC"; MetaData with no comma is used
					// whole.
					item = jobResult?.MetaData.Length == 1 ? "UNKNOWN" : jobResult?.MetaData.Substring(1);
				}
				else if (index < 0)
				{
					item = jobResult?.MetaData;
				}
				else if (index > 0)
				{
					item = jobResult?.MetaData.Substring(0, index);
				}
			}

			return item;
		}

		#endregion

		#region Validation

		/// <summary>
		/// Only logs a failed check and never throws, so the caller carries on with the bad value;
		/// a null validator skips the check.
		/// </summary>
		private static void Validate(object value, string name,
			Func<object, bool> validator)
		{
			if (validator != null && !validator.Invoke(value))
				LogHelper.Instance.Log(
					$"AlertManager: invalid parameter value: {name} = {value} ");
		}

		private static Func<object, bool> IsNotNull = value => value != null;

		private static Func<object, bool> IsValidString = value => value != null && value is string;

		private static Func<object, bool> IsNullOrValidString =
			value => value == null || value is string;

		#endregion

		private HardwareAlertManagerService()
		{
		}

		/// <summary>
		/// Slot counters for a sync report; TotalCount is the sum of the undefined, unknown, empty
		/// and success counts and does not include excluded slots.
		/// </summary>
		private class JobResultSummary
		{
			public int UndefinedCount { get; set; }
			public int UnknownCount { get; set; }
			public int EmptyCount { get; set; }
			public int SuccessCount { get; set; }
			public int ExcludedCount { get; set; }
			public int TotalCount { get; set; }

			public override string ToString()
			{
				return 
					$"JobResultSummary: " +
					$" TotalCount:{TotalCount}, SuccessCount:{SuccessCount}, ExcludedCount:{ExcludedCount}, EmptyCount:{EmptyCount}, UnknownCount:{UnknownCount}, UndefinedCount:{UndefinedCount}";
			}
		}
	}
}
