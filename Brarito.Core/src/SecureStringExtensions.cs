using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Brarito.Core
{
    public static class SecureStringExtensions
    {
        public static string SecureStringToString(this SecureString value)
        {
            var pointer = IntPtr.Zero;
            try
            {
                pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
