using System.IO;

namespace Brarito.HAL.Core
{
    public enum BackupAction
    {
        Copy
    }

    public static class FileHelper
    {
        /// <summary>
        /// Keeps the file under its name with its last write time added, e.g. HAL-stats-20240307-141502.log.
        /// </summary>
        public static string CreateBackup(string path, BackupAction action)
        {
            string backup = Path.Combine(Path.GetDirectoryName(path), string.Format("{0}-{1:yyyyMMdd-HHmmss}{2}",
                Path.GetFileNameWithoutExtension(path), File.GetLastWriteTime(path), Path.GetExtension(path)));
            File.Copy(path, backup, true);
            return backup;
        }
    }
}
