/*
 * Wraps zip creation and extraction from SharpZipLib and stores a string dictionary as JSON in the
 * archive comment. The plain CreateZipFile overloads hand the work to FastZip. The metadata
 * overload builds the zip itself: it sets the comment and adds each scanned file within one
 * update. GetMetadata reads that comment back.
 */
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
namespace Brarito.Compression
{
	public static class ZipHelper
	{
		public static void CreateZipFile(string zipFileName, string sourcePath, bool recurse, string fileFilter)
		{
			var fastZip = new FastZip();
			fastZip.CreateZip(zipFileName, sourcePath, recurse, fileFilter);
		}

		public static void CreateZipFile(string zipFileName, string sourcePath, bool recurse, string fileFilter, string directoryFilter)
		{
			var fastZip = new FastZip();
			fastZip.CreateZip(zipFileName, sourcePath, recurse, fileFilter, directoryFilter);
		}

		public static void CreateZipFile(string zipFilename, string sourcePath, bool recurse, string fileFilter, string directoryFilter, IDictionary<string, string> metadata)
		{
			var zipFile = ZipFile.Create(zipFilename);
            var fileScanner = new FileSystemScanner(fileFilter, directoryFilter);
            fileScanner.ProcessFile += (s, e) =>
            {
                // Removes the sourcePath prefix by its length, so "C:\src\a\b.txt" scanned under
                // "C:\src" becomes the entry "\a\b.txt".
                var entryName = e.Name.Substring(sourcePath.Length);
                zipFile.Add(e.Name, entryName);
            };
			var serializer = new JavaScriptSerializer();
			if (metadata == null)
			{
				// Null metadata is serialized as "{}", so every archive made here gets a comment.
				metadata = new Dictionary<string, string>();
			}
			var json = serializer.Serialize(metadata);
			// ZipFile.Add only works between BeginUpdate and CommitUpdate, so the scan that
			// triggers ProcessFile must run inside this bracket.
			zipFile.BeginUpdate();
			zipFile.SetComment(json);
			fileScanner.Scan(sourcePath, recurse);
			zipFile.CommitUpdate();
			zipFile.Close();
		}

		public static IDictionary<string, string> GetMetadata(string filename)
		{
			var zipFile = new ZipFile(filename);
			var zipFileComment = zipFile.ZipFileComment;
			// An archive with no comment yields an empty dictionary, not null.
			if (string.IsNullOrEmpty(zipFileComment))
			{
				return new Dictionary<string, string>();
			}
			var serializer = new JavaScriptSerializer();
			return serializer.Deserialize<IDictionary<string, string>>(zipFileComment);
		}

		public static void ExtractAllFiles(string fileName, string path)
		{
			var fastZip = new FastZip();
			// Overwrite.Always replaces existing files. The null filters extract every entry, and
			// the final true restores entry timestamps.
			fastZip.ExtractZip(fileName, path, FastZip.Overwrite.Always, null, null, null, true);
		}
	}
}
