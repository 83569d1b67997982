/*
 * Maps file types to storage folders; ProfileData resolves to Brarito/Data/Profile under the
 * machine-wide common application data directory.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace KioskClientService.API.Services.ProfileData
{
    public static class FilePaths
    {
        /// <summary>
        /// Only ProfileData has an entry, so a Dictionary indexer lookup for any other FileTypeEnum
        /// value throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<FileTypeEnum, string> TypeMappings = new Dictionary<FileTypeEnum, string>
        {
            {
                FileTypeEnum.ProfileData,
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"Brarito", "Data","Profile")
            }
        };
    }
}
