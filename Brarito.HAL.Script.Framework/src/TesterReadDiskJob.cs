/*
 * Reads the disc ID in the picker with the camera and reports the read time, the number of codes
 * found and the ID as results. In Tester mode it reports fixed values without using the camera.
 */
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.Core;

namespace Brarito.HAL.Script.Framework
{
  internal class TesterReadDiskJob : NativeJobAdapter
  {
    protected override void ExecuteInner()
    {
      if (ControllerMode.Tester == ControllerConfiguration.Instance.Mode)
      {
        PushResults(System.TimeSpan.FromMilliseconds(0.34), 4, "999999");
        return;
      }

      using (new CameraHelper(1000)) // Use a defined value that's really fast ie. 1 second.
      {
        PerfFunctions.Wait(1000);
        var result = DataMatrixHelper.Instance.ReadDiscInPicker(CenterDiskMethod.DrumAndBack);

        if (ReadDiscStatus.CaptureError == result.ReadStatus)
        {
          ResultHelper.Instance.CreateCameraCaptureErrorResult();
          // After the camera error result, a capture error reports a zero time, zero codes and the
          // ID "UNKNOWN".
          PushResults(new System.TimeSpan(0), 0, "UNKNOWN");
          return;
        }
      
        PushResults(result.ReadTime, result.FoundCodes, result.Matrix);

        Location dupeLocation;
        // The duplicate check runs after the results are pushed, so a duplicate ID is still
        // reported and only gains an extra info result.
        if (ControllerConfiguration.Instance.IsBarcodeDuplicate(result.Matrix, out dupeLocation))
        {
          ResultHelper.Instance.CreateInfoResult("DuplicateDetected", "The read ID is a duplicate.", result.Matrix);
        }
      }
    }

    void PushResults(System.TimeSpan ts, int readCodes, string id)
    {
      // Total whole seconds and zero-padded milliseconds are used: 1.05 s prints as "1.050 s",
      // and a minute or more is counted in the seconds.
      var tsVal = string.Format("{0}.{1:D3} s", (long)ts.TotalSeconds, ts.Milliseconds);
      ResultHelper.Instance.CreateInfoResult("ReadTime", tsVal);
      ResultHelper.Instance.CreateInfoResult("NumBarcodes", readCodes.ToString());

      ResultHelper.Instance.CreateResult("Read-ID", "Id read.", null,
            null, id);
    }
  }
}
