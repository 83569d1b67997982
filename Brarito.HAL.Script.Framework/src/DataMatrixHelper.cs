/*
 * Takes a snapshot from the shared camera and decodes data matrix codes from the image file with
 * ZXing. The result is a ReadDiscResult with a status, a count, the first code and the elapsed
 * time. On a capture failure it increments a counter and returns CaptureError, with Matrix left as
 * UNKNOWN. The reader is configured once in the private constructor and reused through the
 * singleton. Nothing here starts the camera; it must already be running, for example kept on by a
 * CameraHelper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.Core;
using ZXing;

namespace Brarito.HAL.Script.Framework
{
    internal class ReadDiscResult
    {
        internal ReadDiscStatus ReadStatus { get; set; }
        internal TimeSpan ReadTime { get; set; }
        internal int FoundCodes { get; set; }
        /// <summary>
        /// The first data matrix read, or UNKNOWN when none was.
        /// </summary>
        internal string Matrix { get; set; }
    }

    /// <summary>
    /// Reads the data matrix codes of the disc in the picker from a camera snapshot.
    /// </summary>
    internal class DataMatrixHelper
    {
        internal static DataMatrixHelper Instance { get { return Singleton<DataMatrixHelper>.Instance; } }

        private readonly BarcodeReader m_reader = new BarcodeReader();

        internal ReadDiscResult ReadDiscInPicker(CenterDiskMethod method)
        {
            // UNKNOWN stays whenever no code is decoded.
            var result = new ReadDiscResult { Matrix = "UNKNOWN" };
            Stopwatch watch = Stopwatch.StartNew();
            // A camera that did not start captures nothing.
            string image = CameraHelper.Camera.IsRunning ? CameraHelper.Camera.Snap() : null;
            if (image == null || !File.Exists(image))
            {
                CounterManager.Instance.Increment(Constants.CounterNames.CameraCaptureFailureCounter);
                // ReadTime stays zero on this path.
                result.ReadStatus = ReadDiscStatus.CaptureError;
                return result;
            }
            using (var bitmap = new Bitmap(image))
            {
                // DecodeMultiple gives null when nothing is found, and FoundCodes then stays 0.
                Result[] codes = m_reader.DecodeMultiple(bitmap);
                if (codes != null)
                {
                    result.FoundCodes = codes.Length;
                    result.Matrix = codes[0].Text;
                }
            }
            // The time covers both the snapshot and the decoding.
            result.ReadTime = watch.Elapsed;
            return result;
        }

        private DataMatrixHelper()
        {
            // Restricting the search to data matrix codes stops other barcode types from being
            // reported.
            m_reader.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.DATA_MATRIX };
            // TryHarder trades speed for a more thorough search of the image.
            m_reader.Options.TryHarder = true;
        }
    }
}
