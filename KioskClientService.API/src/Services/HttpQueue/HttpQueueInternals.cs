/*
 * Implements a persistent request queue that stores each request as one JSON file in a folder
 * under the machine-wide application data directory. Queue order is the files' creation time.
 * Enqueue writes a file only when none exists for the request's Id, then resets its timestamps.
 * Dequeue reads the oldest file, raises its retry count and resets its timestamps so it moves to
 * the back. Finalize deletes the file once a request is done, while List and Depth read the folder
 * without changing it. Every entry point except Depth logs its failures and reports them through
 * its return value instead of throwing.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace KioskClientService.API.Services.HttpQueue
{
    static class HttpQueueInternals
    {
        /// <summary>
        /// Computed once by the static constructor and shared by every caller in the process.
        /// </summary>
        static readonly string _queueFolder;
        static readonly JsonSerializerSettings _serializerSettings;

        static HttpQueueInternals()
        {
            _serializerSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.None
            };

            _queueFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brarito", "KioskClient", "HttpQueue");
            Log.Information("HttpQueueInternals() - Queue Folder: " + _queueFolder);
        }

        internal static bool Enqueue(HttpQueueServiceRequest request)
        {
            var ret = false;

            try
            {
                if (request == null)
                {
                    Log.Error("HttpQueueInternals.Enqueue - request is null!");
                    return ret;
                }

                CheckAndCreateFolder();

                // update the timestamp field of target file, or create a new one if it doesn't exist
                var filename = GetFullFilename(request);
                // An existing file is left as stored, so re-enqueuing the same Id keeps its saved
                // body and retry count and only moves it to the back of the queue.
                var fileInfo = CreateOrGetFile(request, filename);

                // Resetting the creation time to now is what places the request last in the
                // creation-time ordering.
                TouchFile(fileInfo);

                ret = true;
            }
            catch (Exception exception)
            {
                Log.Error(exception, "HttpQueueInternals.Enqueue - exception occured!");
            }

            return ret;
        }

        internal static bool Dequeue(out HttpQueueServiceRequest request)
        {
            var ret = false;
            FileInfo fileInfo = null;
            request = null;

            try
            {
                CheckAndCreateFolder();

                // Returns null on an empty folder, which makes Dequeue return false with request
                // left null.
                fileInfo = GetOldestFile();
                if (fileInfo != null)
                {
                    request = ReadAndIncrementFile(fileInfo);
                    if (request != null)
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "HttpQueueInternals.Dequeue - exception occured!");
            }
            finally
            {
                if (fileInfo != null)
                {
                    // Runs even when reading failed, so an unreadable file is rotated behind the
                    // others instead of staying at the head and being picked again on every poll.
                    TouchFile(fileInfo);
                }
            }

            return ret;
        }

        internal static bool Finalize(HttpQueueServiceRequest request)
        {
            var ret = false;

            try
            {
                var path = GetFullFilename(request);
                // A missing file still counts as success, so finalizing the same request twice
                // returns true both times.
                if (File.Exists(path))
                {
                    Log.Information("HttpQueueInternals.Finalize - queue file " + path + " exists; deleting");
                    File.Delete(path);
                }

                ret = true;
            }
            catch (Exception exception)
            {
                Log.Error(exception, "HttpQueueInternals.Finalize - exception occured!");
            }

            return ret;
        }

        internal static IEnumerable<HttpQueueServiceRequest> List()
        {
            var ret = new List<HttpQueueServiceRequest>();

            try
            {
                CheckAndCreateFolder();

                var directoryInfo = new DirectoryInfo(_queueFolder);
                // Oldest first, matching the order in which Dequeue hands requests out.
                var files = directoryInfo.GetFiles().OrderBy(f => f.CreationTimeUtc);

                foreach (var file in files)
                {
                    // abort on our first failure (if any) and return an empty set, since the list is ordered lets not partially process
                    var request = ReadFile(file);
                    if (request == null)
                    {
                        Log.Error("HttpQueueInternals.List - unable to load request " + file.FullName + "; returning empty set!");
                        ret.Clear();
                        break;
                    }

                    ret.Add(request);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "HttpQueueInternals.List - exception occured!");
            }

            return ret;
        }

        internal static int Depth()
        {
            CheckAndCreateFolder();
            // Counts every file in the folder, readable or not. Unlike the other entry points,
            // failures here propagate to the caller.
            return new DirectoryInfo(_queueFolder).GetFiles().Count();
        }

        private static void CheckAndCreateFolder()
        {
            try
            {
                // Failures are only logged. If the folder still doesn't exist, the caller's next
                // file operation fails inside that caller's own try block.
                if (!Directory.Exists(_queueFolder))
                {
                    Log.Information("HttpQueueInternals.CheckAndCreateFolder - creating queue folder " + _queueFolder);
                    Directory.CreateDirectory(_queueFolder);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "HttpQueueInternals.CheckAndCreateFolder - exception occured!");
            }
        }

        static string GetFullFilename(HttpQueueServiceRequest request)
        {
            // The file name comes from the request Id, so one Id maps to exactly one queue file.
            return Path.Combine(_queueFolder, request.Filename);
        }

        static FileInfo CreateOrGetFile(HttpQueueServiceRequest request, string fullpath)
        {
            if (!File.Exists(fullpath))
            {
                WriteFile(request, fullpath);
                Log.Information("HttpQueueInternals.Enqueue - created new file " + request.Filename);
            }

            return new FileInfo(fullpath);
        }

        static void TouchFile(FileInfo fileInfo)
        {
            // The chained assignment gives all three timestamps the same UtcNow value.
            fileInfo.CreationTimeUtc = fileInfo.LastWriteTimeUtc = fileInfo.LastAccessTimeUtc = DateTime.UtcNow;
            Log.Information($"HttpQueueInternals.Enqueue - updated file {fileInfo.FullName} timestamp to {fileInfo.CreationTimeUtc}");
        }

        static FileInfo GetOldestFile()
        {
            var directoryInfo = new DirectoryInfo(_queueFolder);
            return directoryInfo.GetFiles().OrderBy(f => f.CreationTimeUtc).FirstOrDefault();
        }

        static HttpQueueServiceRequest ReadAndIncrementFile(FileInfo source)
        {
            var request = ReadFile(source);
            if (request != null)
            {
                try
                {
                    // The count is raised and saved before the request is sent, so a request
                    // enqueued with zero retries comes back as 1 on its first dequeue.
                    request.Retries++;
                    WriteFile(request, source.FullName);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "HttpQueueInternals.ReadAndIncrementFile - exception occured!");
                }
            }

            return request;
        }

        static HttpQueueServiceRequest ReadFile(FileInfo source)
        {
            HttpQueueServiceRequest ret = null;
            try
            {
                Log.Information("HttpQueueInternals.ReadFile - processing file: " + source.Name);

                string data = null;

                using (var sr = new StreamReader(source.FullName))
                {
                    data = sr.ReadToEnd();
                }

                // An empty file yields null, the same result as unreadable or malformed JSON
                // caught below.
                if (!string.IsNullOrEmpty(data))
                {
                    ret = JsonConvert.DeserializeObject<HttpQueueServiceRequest>(data, _serializerSettings);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "HttpQueueInternals.ReadFile - exception occured!");
            }

            return ret;
        }

        static void WriteFile(HttpQueueServiceRequest request, string fullPath)
        {
            try
            {
                // FileMode.Create truncates any existing content, so rewriting a request replaces
                // the whole file. FileShare.Read lets readers open the file while it is being
                // written.
                using (var fs = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    var jsonString = JsonConvert.SerializeObject(request, Formatting.Indented, _serializerSettings);
                    // GetBytes emits no byte-order mark, so the file holds plain UTF-8 JSON.
                    var bytes = Encoding.UTF8.GetBytes(jsonString);
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Flush();
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "HttpQueueInternals.WriteFile() - exception occured!");
            }

        }
    }
}
