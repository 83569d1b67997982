/*
 * Adds logging helpers that prefix each message with the logger's category type name and the
 * calling member, as Type.Member -> message, then forward to the matching ILogger level. The
 * compiler fills in the member name through CallerMemberName, so callers pass only the message
 * and, for error and critical, an optional exception.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// Example: called from OnStarting on an ILogger&lt;ApplicationWebHostService&gt; with
        /// "service starting", it logs "ApplicationWebHostService.OnStarting -&gt; service
        /// starting".
        /// </summary>
        public static void LogInfoWithSource<T>(this ILogger<T> logger, string message, [CallerMemberName] string memberName = "")
        {
            // The name comes from the generic argument T, not from the class that makes the call.
            var name = typeof(T).Name;
            logger.LogInformation($"{name}.{memberName} -> {message}");
        }

        public static void LogWarningWithSource<T>(this ILogger<T> logger, string message, [CallerMemberName] string memberName = "")
        {
            var name = typeof(T).Name;
            logger.LogWarning($"{name}.{memberName} -> {message}");
        }

        public static void LogDebugWithSource<T>(this ILogger<T> logger, string message, [CallerMemberName] string memberName = "")
        {
            var name = typeof(T).Name;
            logger.LogDebug($"{name}.{memberName} -> {message}");
        }

        public static void LogErrorWithSource<T>(this ILogger<T> logger, Exception ex, string message, [CallerMemberName] string memberName = "")
        {
            var name = typeof(T).Name;
            logger.LogError(ex, $"{name}.{memberName} -> {message}");
        }

        public static void LogErrorWithSource<T>(this ILogger<T> logger, string message, [CallerMemberName] string memberName = "")
        {
            var name = typeof(T).Name;
            logger.LogError($"{name}.{memberName} -> {message}");
        }

        public static void LogCriticalWithSource<T>(this ILogger<T> logger, Exception ex, string message, [CallerMemberName] string memberName = "")
        {
            var name = typeof(T).Name;
            logger.LogCritical(ex, $"{name}.{memberName} -> {message}");
        }
    }
}
