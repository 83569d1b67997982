/*
 * Creates and extracts tar files with SharpZipLib. Both Archive overloads overwrite the target
 * file, turn off ASCII translation and user-info overrides, and read their entries from disk. One
 * overload adds a single path, and the other adds chosen files under names the caller supplies.
 * Unpack first reads the whole archive once to check every entry name against the root. Only if
 * all names pass does it open the archive again to extract.
 */
using ICSharpCode.SharpZipLib.Tar;
using System;
using System.Collections.Generic;
using System.IO;
namespace Brarito.Compression
{
	public static class TarHelper
	{
		public static void Archive(string sourceRoot, string target)
		{
			using (var fileStream = File.Create(target))
			{
				using (var tarArchive = TarArchive.CreateOutputTarArchive(fileStream))
				{
					tarArchive.AsciiTranslate = false;
					tarArchive.ApplyUserInfoOverrides = false;
					tarArchive.SetKeepOldFiles(false);
					// Passing true makes WriteEntry recurse into a directory's children.
					tarArchive.WriteEntry(TarEntry.CreateEntryFromFile(sourceRoot), true);
				}
			}
		}

		/// <summary>
		/// Keys are entry names and values are paths on disk. With shouldStripPaths, only the last
		/// component of the key is kept, so "a/b/c.txt" becomes "c.txt". Two keys with the same
		/// file name then produce two entries with the same name.
		/// </summary>
		public static void Archive(string target, Dictionary<string, string> files, bool shouldStripPaths)
		{
			using (var fileStream = File.Create(target))
			{
				using (var tarArchive = TarArchive.CreateOutputTarArchive(fileStream))
				{
					tarArchive.AsciiTranslate = false;
					tarArchive.ApplyUserInfoOverrides = false;
					tarArchive.SetKeepOldFiles(false);

					foreach (var keyValuePair in files)
					{
						var filePath = keyValuePair.Value;
						var entryName = keyValuePair.Key;

						var entry = TarEntry.CreateEntryFromFile(filePath);
						entry.Name = shouldStripPaths ? Path.GetFileName(entryName) : entryName;

						// Passing false writes only this file, with no recursion.
						tarArchive.WriteEntry(entry, false);
					}
				}
			}
		}

		public static void Unpack(string source, string root)
		{
			if (!Directory.Exists(root))
			{
				throw new DirectoryNotFoundException(root);
			}

			// Checking before extraction means one bad entry aborts the call before any file is
			// written.
			EnsureEntriesWithinRoot(source, root);

			using (var fileStream = File.OpenRead(source))
			{
				using (var tarArchive = TarArchive.CreateInputTarArchive(fileStream))
				{
					tarArchive.AsciiTranslate = false;
					tarArchive.ApplyUserInfoOverrides = false;
					tarArchive.SetKeepOldFiles(false);
					tarArchive.ExtractContents(root);
				}
			}
		}

		private static void EnsureEntriesWithinRoot(string source, string root)
		{
			var rootPath = Path.GetFullPath(root);
			// The trailing separator stops a sibling directory such as C:\out2 from matching the
			// root C:\out.
			var rootPrefix = rootPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? rootPath : rootPath + Path.DirectorySeparatorChar;

			using (var fileStream = File.OpenRead(source))
			{
				using (var tarInput = new TarInputStream(fileStream))
				{
					TarEntry entry;
					while ((entry = tarInput.GetNextEntry()) != null)
					{
						var name = entry.Name.Replace('/', Path.DirectorySeparatorChar);
						if (Path.IsPathRooted(name))
						{
							// Rooted names lose their root before the check, so "/etc/x" is
							// checked as "etc/x" under rootPath.
							name = name.Substring(Path.GetPathRoot(name).Length);
						}

						var destination = Path.GetFullPath(Path.Combine(rootPath, name));
						// The comparison ignores case. An entry that resolves to the root itself,
						// such as ".", is also accepted.
						if (!destination.StartsWith(rootPrefix, StringComparison.OrdinalIgnoreCase)
							&& !string.Equals(destination, rootPath, StringComparison.OrdinalIgnoreCase))
						{
							throw new InvalidDataException("Archive entry lies outside the target directory: " + entry.Name);
						}
					}
				}
			}
		}
	}
}
