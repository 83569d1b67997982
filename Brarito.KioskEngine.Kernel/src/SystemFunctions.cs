/*
 * Gives scripts machine-level operations: renaming the computer through WMI and adjusting the
 * current process's working set through the Win32 SetProcessWorkingSetSize call. Both working-set
 * functions return that call's success flag.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Runtime.InteropServices;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Kernel
{
  internal static class SystemFunctions
  {
    [KernelFunction( Name = "kernel.systemrenamecomputer" )]
    internal static void RenameComputer( string name )
    {
      // Every Win32_ComputerSystem instance returned is sent Rename with the new name; Windows
      // applies a computer rename only after a restart.
      using ( ManagementClass managementClass = new ManagementClass( "Win32_ComputerSystem" ) )
      {
        using ( ManagementObjectCollection instances = managementClass.GetInstances() )
        {
          foreach ( ManagementObject managementObject in instances )
          {
            using ( ManagementBaseObject methodParameters = managementObject.GetMethodParameters( "Rename" ) )
            {
              methodParameters.SetPropertyValue( "Name", ( object ) name );
              managementObject.InvokeMethod( "Rename", methodParameters, new InvokeMethodOptions() );
            }
          }
        }
      }
    }

    [KernelFunction( Name = "kernel.trimworkingset" )]
    internal static bool TrimWorkingSet()
    {
      // Passing -1 for both sizes asks Windows to trim the working set, removing as many pages as
      // it can from this process.
      return SetProcessWorkingSetSize( Process.GetCurrentProcess().Handle, new IntPtr( -1 ), new IntPtr( -1 ) );
    }

    [KernelFunction( Name = "kernel.setworkingsetsize" )]
    internal static bool SetWorkingSetSize( int minimumSizeInBytes, int maximumSizeInBytes )
    {
      // Sizes are bytes held in int, so each is limited to about 2 GB before widening to IntPtr.
      return SetProcessWorkingSetSize( Process.GetCurrentProcess().Handle, new IntPtr( minimumSizeInBytes ), new IntPtr( maximumSizeInBytes ) );
    }

    [DllImport( "kernel32.dll", EntryPoint = "SetProcessWorkingSetSize" )]
    private static extern bool SetProcessWorkingSetSize(
      IntPtr hProcess,
      IntPtr dwMinimumWorkingSetSize,
      IntPtr dwMaximumWorkingSetSize );
  }
}
