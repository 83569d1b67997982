/*
 * Static helpers that talk to the HAL through the hardware service. One sends the fan-on command
 * to the air exchanger when it is configured or forced. ProcessResults fetches a HAL job's results
 * by id and keeps the camera statistics entries. For each entry it queues one barcode tracking
 * record, stamped with the kiosk id, decoder, camera generation and software versions.
 */
using System;
using System.Linq;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services.Configuration;
using Brarito.FraudServices.Proxy.ComponentModel;
using Brarito.KioskEngine.Environment.FraudServices;
using Brarito.Rental.Model.DataService;
using Brarito.KioskEngine.ComponentModel.FraudServices;
using System.Collections.ObjectModel;

namespace Brarito.Rental.Services
{
  public class HardwareHelper
  {
    public static void TurnOnAirExchangerFanIfConfigured(bool forcedAirExchangerConfigured, string currentBundleName)
    {
      var service = ServiceLocator.Instance.GetService<IHardwareService>();
      var hardware = ServiceLocator.Instance.GetService<IHardwareState>();

      LogHelper.Instance.Log($"Air Exchanger Configured: {hardware?.ExchangerStatus}");

      if (forcedAirExchangerConfigured)
      {
        LogHelper.Instance.Log("Forcing Air Exchanger to be Configured.");
      }

      // The command is sent when the caller forces it or the hardware state reports the exchanger
      // as Configured; a missing hardware state counts as not configured.
      if (forcedAirExchangerConfigured || hardware?.ExchangerStatus == KioskEngine.ComponentModel.HardwareServices.AirExchangerStatus.Configured)
      {
        var errorList = service?.ExecuteImmediate("AIRXCHGR FANON", null, false, currentBundleName);

        // Only an error list with at least one entry is logged as a failure.
        if (errorList != null && errorList.Count > 0)
        {
          LogHelper.Instance.Log("ERROR: Unable to connect to HAL service: ");
          errorList.ToLogHelper();
        }
        else
        {
          LogHelper.Instance.Log("Air Exchanger has been turned ON");
        }
      }
    }

    public static void ProcessResults(string jobId, string jobName)
    {
      var results = GetResults(jobId);

      ProcessResults(jobName, results);
    }

    private static void ProcessResults(string jobName, ReadOnlyCollection<IHardwareResult> results)
    {
      if (results == null || !results.Any())
      {
        LogHelper.Instance.Log("No Results to process.");
        return;
      }

      var hardware = ServiceLocator.Instance.GetService<IHardwareState>();
      var fService = ServiceLocator.Instance.GetService<IBarcodeTrackingService>();

      // The hardware enums are converted by name into the fraud-service enums. A missing hardware
      // state, or a name with no matching member, gives None.
      var barcodeServices = Enum.TryParse(hardware?.BarcodeDecoder.ToString(), out BarcodeServices parsedBService) ? parsedBService : BarcodeServices.None;
      var cameraGeneration = Enum.TryParse(hardware?.CurrentCameraGeneration.ToString(), out CameraGeneration parsedCameraGen) ? parsedCameraGen : CameraGeneration.None;
      // Stays null when no data service is registered.
      var kioskId = ServiceLocator.Instance.GetService<IDataService>()?.GetStore().StoreId.ToString() ?? null;
      var macroService = ServiceLocator.Instance.GetService<IMacroService>();

      // Client Kiosk Engine Software version
      var kioskSoftwareVersion = macroService["EngineVersion"] ?? "Not Found";
      // Kiosk HAL version
      var halSoftwareVersion = macroService["HALVersion"] ?? "Not Found";

      // Only entries with code CameraStatsJson become tracking records; other result codes are
      // ignored.
      foreach (var result in results.Where(x => x.Code == "CameraStatsJson"))
      {
        var items = result.MessageData;
        var ItemId = result.ItemID;

        // Each count is read from the message data by key. A missing key or missing data gives 0,
        // and a value of 3 becomes "3" and then 3. A value that is not an integer makes int.Parse
        // throw.
        var attemptValue = int.Parse((items?.FirstOrDefault(x => x.Key == "ReadAttempts").Value ?? 0).ToString());
        var barcodesRead = int.Parse((items?.FirstOrDefault(x => x.Key == "BarcodesRead").Value ?? 0).ToString());
        var secureCodesRead = int.Parse((items?.FirstOrDefault(x => x.Key == "SecureCodesRead").Value ?? 0).ToString());

        var createDate = DateTime.MinValue;
        // If the timestamp does not parse, ScanDateTime is DateTime.MinValue.
        DateTime.TryParse(result.Timestamp, out createDate);
        fService.AddBarcodeTrackingInfoToQueue(new BarcodeTrackingInfo
        {
          KioskId = kioskId,
          Barcode = ItemId,
          BarcodesRead = barcodesRead,
          SecureBarcodesRead = secureCodesRead,
          ScanDateTime = createDate,
          CameraType = cameraGeneration,
          DecoderUsed = barcodeServices,
          KioskClientSoftwareVersion = kioskSoftwareVersion,
          HALSoftwareVersion = halSoftwareVersion,
          MarkedAsFraud = false,
          ScanAttempt = attemptValue,
          SourceName = jobName ?? "none"
        });

      }
    }

    private static ReadOnlyCollection<IHardwareResult> GetResults(string jobId)
    {
      // A blank job id or a missing hardware service both yield null, which ProcessResults reports
      // as no results.
      if (string.IsNullOrWhiteSpace(jobId))
      {
        LogHelper.Instance.Log("JobId wasn't provided.");
        return null;
      }

      var service = ServiceLocator.Instance.GetService<IHardwareService>();

      ReadOnlyCollection<IHardwareResult> results = null;
      service?.GetProgramResults(jobId, out results);

      return results;
    }
  }
}
