/*
 * Lets scripts locate, start, stop and query Windows services. The folder comes from the service's
 * ImagePath value under HKEY_LOCAL_MACHINE, and the control functions use ServiceController. Every
 * function catches exceptions, logs them and returns null or false, so scripts never see a throw.
 */
using System;
using System.IO;
using System.ServiceProcess;
using Microsoft.Win32;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Kernel
{
  internal static class Win32ServiceFunctions
  {
    /// <summary>
    /// Relative to HKEY_LOCAL_MACHINE; the service name is appended as a subkey, e.g.
    /// "System\\CurrentControlSet\\Services\\Spooler".
    /// </summary>
    private const string ServicesKey = "System\\CurrentControlSet\\Services";

    [KernelFunction( Name = "kernel.getservicepath" )]
    internal static object GetServicePath( string serviceName )
    {
      string name = string.Format( "{0}\\{1}", ( object ) ServicesKey, ( object ) serviceName );
      RegistryKey registryKey = ( RegistryKey ) null;
      try
      {
        registryKey = Registry.LocalMachine.OpenSubKey( name );
        if ( registryKey == null )
          return ( object ) null;
        // Quotes are trimmed before taking the directory, e.g. "\"C:\\Svc\\svc.exe\"" gives
        // C:\Svc. A key without ImagePath leads to a null dereference here, which the catch turns
        // into a null result.
        return ( object ) Path.GetDirectoryName( ( ( string ) registryKey.GetValue( "ImagePath" ) ).TrimStart( new char[ 1 ]
        {
          '"'
        } ).TrimEnd( new char[ 1 ]
        {
          '"'
        } ) );
      }
      catch ( Exception ex )
      {
        LogFunctions.Log( string.Format( "Caught an exception reading service information: {0}", ( object ) ex.Message ) );
        return ( object ) null;
      }
      finally
      {
        // Runs on every path, including the early null return and any exception.
        registryKey?.Close();
      }
    }

    [KernelFunction( Name = "kernel.startservice" )]
    internal static bool StartService( string serviceName )
    {
      try
      {
        using ( ServiceController serviceController = new ServiceController( serviceName ) )
        {
          // Start only sends the start request and does not wait for the Running state, so true
          // means the request was accepted.
          serviceController.Start();
          return true;
        }
      }
      catch ( Exception ex )
      {
        LogHelper.Instance.Log( "An unhandled exception was raised in Win32ServiceFunctions.StartService.", ex );
        return false;
      }
    }

    [KernelFunction( Name = "kernel.stopservice" )]
    internal static bool StopService( string serviceName )
    {
      try
      {
        using ( ServiceController serviceController = new ServiceController( serviceName ) )
        {
          serviceController.Stop();
          return true;
        }
      }
      catch ( Exception ex )
      {
        LogHelper.Instance.Log( "An unhandled exception was raised in Win32ServiceFunctions.StopService.", ex );
        return false;
      }
    }

    [KernelFunction( Name = "kernel.getservicestatus" )]
    internal static string GetServiceStatus( string serviceName )
    {
      try
      {
        // Gives a ServiceControllerStatus name such as "Running" or "Stopped"; an unknown service
        // name throws and the catch returns null.
        using ( ServiceController serviceController = new ServiceController( serviceName ) )
          return serviceController.Status.ToString();
      }
      catch ( Exception ex )
      {
        LogHelper.Instance.Log( "An unhandled exception was raised in Win32ServiceFunctions.GetServiceStatus.", ex );
        return (string) null;
      }
    }
  }
}
