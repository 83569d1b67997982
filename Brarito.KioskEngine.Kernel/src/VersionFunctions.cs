/*
 * Answers version questions for scripts: a file's version resource, the running OS version string,
 * and whether the OS reports version 6.1.
 */
using System;
using System.Diagnostics;
using System.IO;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Kernel
{
  internal static class VersionFunctions
  {
    [KernelFunction( Name = "kernel.fileversion" )]
    internal static string FileVersion( string filePath )
    {
      if ( File.Exists( filePath ) )
        return FileVersionInfo.GetVersionInfo( filePath ).FileVersion;
      // A missing file yields null rather than an exception from FileVersionInfo.
      return (string) null;
    }

    [KernelFunction( Name = "kernel.osversion" )]
    internal static string OSVersion()
    {
      return Environment.OSVersion.ToString();
    }

    [KernelFunction( Name = "kernel.iswindows7" )]
    internal static bool IsWindows7()
    {
      // Windows 7 reports 6.1; e.g. 6.0 or 10.0 both give false.
      if ( Environment.OSVersion.Version.Major == 6)
      {
        return Environment.OSVersion.Version.Minor == 1;
      }

      return false;
    }
  }
}
