/*
 * Saves a list of barcode tracking entries as a JSON file under DataPath and reads it back.
 * Writing a null or empty list deletes the file instead of writing an empty array. Reading a
 * missing file counts as success with an empty list, so an empty cache round-trips cleanly. Both
 * calls catch and log every exception and report it only through their bool result.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.FraudServices;
using Brarito.KioskEngine.Environment.FraudServices;
using System;
using System.Collections.Generic;
using System.IO;

namespace Brarito.FraudServices.Proxy
{
    public class BarcodeTrackingInfoCacheFile
    {
        private string _barcodeTrackingInfoCacheFileName = "BarcodeTrackingInfoCache.json";
        /// <summary>
        /// Must be set before either call. A null DataPath makes Path.Combine throw, which the
        /// calls catch, log and turn into a false result.
        /// </summary>
        public string DataPath { get; set; }

        public bool WriteBarcodeTrackingInfoCacheFile(List<IBarcodeTrackingInfo> barcodeTrackingInfos)
        {
            bool bSuccess = false;

            try
            {
                // Null or empty input removes any existing file, so an old cache is not read back
                // later.
                if (barcodeTrackingInfos == null || barcodeTrackingInfos.Count == 0)
                {
                    if (File.Exists(BarcodeTrackingInfoCacheFileNameFullPath))
                        File.Delete(BarcodeTrackingInfoCacheFileNameFullPath);
                }
                else
                    File.WriteAllText(BarcodeTrackingInfoCacheFileNameFullPath, barcodeTrackingInfos.ToJson());

                bSuccess = true;
            }
            catch(Exception e)
            {
                LogHelper.Instance.Log($"Error in BarcodeTrackingInfoCacheFile.WriteBarcodeTrackingInfoCacheFile.", e);
            }

            return bSuccess;
        }

        public bool ReadBarcodeTrackingInfoCacheFile(out List<IBarcodeTrackingInfo> barcodeTrackingInfos)
        {
            // Assigned before the try, so the caller always receives a non-null list that stays
            // empty unless entries were read.
            barcodeTrackingInfos = new List<IBarcodeTrackingInfo>();

            bool bSuccess = false;

            try
            {
                // A missing file is not an error: the method returns true with an empty list.
                if (File.Exists(BarcodeTrackingInfoCacheFileNameFullPath))
                {
                    string strBarcodeTrackingInfos = File.ReadAllText(BarcodeTrackingInfoCacheFileNameFullPath);

                    // An existing but empty file is reported as a failure, unlike a missing file.
                    if (string.IsNullOrEmpty(strBarcodeTrackingInfos))
                        LogHelper.Instance.Log($"Error in ReadBarcodeTrackingInfoCacheFile: file is empty");
                    else
                    {
                        // Deserialized as the concrete BarcodeTrackingInfo type, because an
                        // interface cannot be instantiated. The entries are then copied one by one
                        // into the interface-typed output list.
                        List<BarcodeTrackingInfo> lstBarcodeTrackingInfos = strBarcodeTrackingInfos.ToObject<List<BarcodeTrackingInfo>>();

                        if (lstBarcodeTrackingInfos != null)
                        { 
                            foreach(BarcodeTrackingInfo barcodeTrackingInfo in lstBarcodeTrackingInfos)
                            {
                                barcodeTrackingInfos.Add(barcodeTrackingInfo);
                            }
                        }

                        if (barcodeTrackingInfos != null)
                            bSuccess = true;
                        else
                            LogHelper.Instance.Log($"Error in ReadBarcodeTrackingInfoCacheFile: Unable to deserialize file.");
                    }
                }
                else
                    bSuccess = true;
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log($"Error in BarcodeTrackingService.ReadBarcodeTrackingInfoCacheFile.", e);
            }

            return bSuccess;
        }

        /// <summary>
        /// Rebuilt from DataPath and the current file name on every access, so a name set through
        /// BarcodeTrackingInfoCacheFileName takes effect at once.
        /// </summary>
        public string BarcodeTrackingInfoCacheFileNameFullPath
        {
            get { return Path.Combine(DataPath, _barcodeTrackingInfoCacheFileName); }
        }

        public string BarcodeTrackingInfoCacheFileName
        {
            get => _barcodeTrackingInfoCacheFileName;
            set => _barcodeTrackingInfoCacheFileName = value;
        }
    }
}
