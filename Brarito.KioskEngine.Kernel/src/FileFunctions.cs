/*
 * Exposes file operations to Lua scripts as kernel functions: plain reads and writes, creation,
 * deletion, regex replacement, and loading serialized dictionaries into Lua tables. Each call
 * works only on the path it receives, and a missing file mostly leads to an early return of an
 * empty string, null or no action rather than an exception.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using System;
using System.Collections.Generic;
using System.IO;

namespace Brarito.KioskEngine.Kernel
{
    internal static class FileFunctions
    {
        [KernelFunction(Name = "kernel.readalltext")]
        internal static string ReadAllText(string filePath)
        {
            // A missing file yields an empty string, so a caller cannot tell it apart from an
            // existing empty file.
            return File.Exists(filePath) ? File.ReadAllText(filePath) : String.Empty;
        }

        [KernelFunction(Name = "kernel.writealltext")]
        internal static void WriteAllText(string filePath, string text)
        {
            File.WriteAllText(filePath, text);
        }

        [KernelFunction(Name = "kernel.replaceinfile")]
        internal static void ReplaceInFile(string filePath, string pattern, string token, string newvalue)
        {
            if (!File.Exists(filePath)) return;

            var regExFileEditor = new RegExFileEditor(filePath, true, "saved");
            regExFileEditor.Replace(pattern, token, newvalue);
        }

        [KernelFunction(Name = "kernel.createfile")]
        internal static void CreateFile(string filePath)
        {
            // File.Create opens a stream and truncates any existing file to zero length; disposing
            // it at once releases the handle so the file can be opened again.
            File.Create(filePath).Dispose();
        }

        [KernelFunction(Name = "kernel.deletefile")]
        internal static void DeleteFile(string filePath)
        {
            if (!File.Exists(filePath)) return;

            File.Delete(filePath);
        }

        [KernelFunction(Name = "kernel.deletefilefromrelativepath")]
        internal static void DeleteFileFromRelativePath(string relativeFilePath)
        {
            var macroService = ServiceLocator.Instance.GetService<IMacroService>();
            if (macroService == null) return;

            // The relative path is resolved against the folder produced by expanding
            // ${RunningPath}\..\; if no macro service is registered, nothing is deleted.
            var absolutePath = Path.Combine(macroService.ExpandProperties(@"${RunningPath}\..\"), relativeFilePath);

            if (!File.Exists(absolutePath)) return;

            File.Delete(absolutePath);
        }

        [KernelFunction(Name = "kernel.tablefromfileserializeddictionary")]
        internal static LuaTable LoadLuaTableFromFileSerializedDictionary(string filePath)
        {
            // A missing file gives null, while a read or conversion failure below is only logged
            // and returns the table as filled so far, so null and an empty table are different
            // outcomes for the caller.
            if (!File.Exists(filePath)) return null;

            var table = new LuaTable(KernelService.Instance.LuaRuntime);
            try
            {
                string content;
                using (var reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    content = reader.ReadToEnd();
                }

                content.ToObject<Dictionary<string, object>>().ForEach(x =>
                                                                      {
                                                                          table[x.Key] = x.Value;
                                                                      });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException(String.Format("Failed to load table from file {0}", filePath), ex);
            }

            return table;
        }

        [KernelFunction(Name = "kernel.tablefromfileserializedlistdictionary")]
        internal static LuaTable LoadLuaTableFromFileSerializedListDictionary(string filePath, string kioskIdFilter)
        {
            if (!File.Exists(filePath)) return null;

            var table = new LuaTable(KernelService.Instance.LuaRuntime);
            try
            {
                string content;
                using (var reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    content = reader.ReadToEnd();
                }

                var list = content.ToObject<List<Dictionary<string, object>>>();
                // Lua arrays start at 1, and the index only advances for kept entries, so the
                // outer table stays a gapless sequence even when the filter skips dictionaries.
                var index = 1;

                foreach (var dictionary in list)
                {
                    // With a filter, a dictionary is kept only when it has a KioskId whose string
                    // form equals the filter, e.g. filter "7" keeps {KioskId=7} and skips an entry
                    // without KioskId; with a null filter every dictionary is kept.
                    if (kioskIdFilter != null && (!dictionary.ContainsKey("KioskId") || dictionary["KioskId"].ToString() != kioskIdFilter)) continue;

                    var nestedTable = new LuaTable(KernelService.Instance.LuaRuntime);
                    table[index++] = nestedTable;

                    foreach (var key in dictionary)
                    {
                        // KioskId is left out of each nested table only when filtering, because
                        // every kept entry would carry the filter value.
                        if (kioskIdFilter != null && key.Key.ToString() == "KioskId") continue;
                        nestedTable[key.Key] = key.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException(String.Format("Failed to load table from file {0}", filePath), ex);
            }

            return table;
        }
    }
}
