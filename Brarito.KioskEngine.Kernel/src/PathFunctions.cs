using System;
using System.IO;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;

namespace Brarito.KioskEngine.Kernel
{
    internal static class PathFunctions
    {
        /// <summary>
        /// Returns the directory path name from the given input.
        /// </summary>
        /// <param name="path">The full path for the input file.</param>
        /// <returns>The directory containing the input file.</returns>
        [KernelFunction(Name = "kernel.getdirectoryname")]
        internal static string GetDirectoryName(string path)
        {
            // Null, empty or invalid-character input returns null instead of letting the Path call
            // throw.
            if (string.IsNullOrEmpty(path) || HasInvalidChars(path))
                return null;
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Returns the full path of the directory of the given path.
        /// </summary>
        /// <param name="path">The directory path to evaluate.</param>
        /// <returns>The full path of the directory inside the given path.</returns>
        [KernelFunction(Name = "kernel.getfullpath")]
        internal static string GetFullPath(string path)
        {
            if (string.IsNullOrEmpty(path) || HasInvalidChars(path))
                return null;
            // Relative input is resolved against the process's current directory, so the result
            // depends on where the engine runs.
            return Path.GetFullPath(path);
        }

        /// <summary>
        /// Combines two paths into one.
        /// </summary>
        /// <param name="first">The first path to combine.</param>
        /// <param name="second">The second path to combine.</param>
        /// <returns>The combined path.</returns>
        [KernelFunction(Name = "kernel.combinepaths")]
        internal static string CombinePaths(string first, string second)
        {
            // Both parts must be non-empty and valid; if the second part is rooted, Path.Combine
            // returns it unchanged.
            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second) || HasInvalidChars(first) ||
                HasInvalidChars(second))
                return null;
            return Path.Combine(first, second);
        }

        /// <summary>
        /// Gets the extension for the given path.
        /// </summary>
        /// <param name="path">The path to evaluate.</param>
        /// <returns>The extension contained in the given path.</returns>
        [KernelFunction(Name = "kernel.getpathextension")]
        internal static string GetExtension(string path)
        {
            if (string.IsNullOrEmpty(path) || HasInvalidChars(path))
                return null;
            // Returns an empty string when the path has no extension, so callers should test for
            // both null and empty.
            return Path.GetExtension(path);
        }

        /// <summary>
        /// Gets the file name from the given path.
        /// </summary>
        /// <param name="path">The path to evaluate.</param>
        /// <returns>The file name contained in the given path.</returns>
        [KernelFunction(Name = "kernel.getfilenamefrompath")]
        internal static string GetFileName(string path)
        {
            if (string.IsNullOrEmpty(path) || HasInvalidChars(path))
                return null;
            return Path.GetFileName(path);
        }

        /// <summary>
        /// Returns whether or not a directory exists.
        /// </summary>
        /// <param name="path">The path to evaluate.</param>
        [KernelFunction(Name = "kernel.doesdirectoryexist")]
        internal static bool DoesDirectoryExist(string path)
        {
            // Invalid input reports false, the same as a missing directory, so the two cases
            // cannot be told apart.
            if (string.IsNullOrEmpty(path) || HasInvalidChars(path))
                return false;
            return Directory.Exists(path);
        }

        /// <summary>
        /// Returns whether or not a file exists.
        /// </summary>
        /// <param name="path">The path to evaluate.</param>
        [KernelFunction(Name = "kernel.doesfileexist")]
        internal static bool DoesFileExist(string path)
        {
            if (string.IsNullOrEmpty(path) || HasInvalidChars(path))
                return false;
            return File.Exists(path);
        }

        /// <summary>
        /// Checks only the characters from Path.GetInvalidPathChars; invalid file-name characters
        /// such as wildcards still pass.
        /// </summary>
        private static bool HasInvalidChars(string path)
        {
            char[] invalidPathChars = Path.GetInvalidPathChars();
            foreach (var ch in invalidPathChars)
            {
                if (path.IndexOf(ch) >= 0)
                    return true;
            }
            return false;
        }
    }
}
