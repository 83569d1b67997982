/*
 * Reads and changes the resolution of the current display device through user32's
 * EnumDisplaySettings and ChangeDisplaySettings. It uses a partial DEVMODE struct whose fields sit
 * at fixed byte offsets. Create must be used to build the struct so that dmSize is filled in
 * before any API call. Supported modes are listed by requesting mode indexes 0, 1, 2 and so on
 * until a call fails, keeping only distinct modes. The current mode is read with a special index,
 * and a chosen mode is applied and saved, with failures logged rather than thrown.
 */
using Brarito.Core;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Brarito.ControlPanel.UI
{
    public static class DisplayHelper
    {
        /// <summary>
        /// Bit flags for the second argument of ChangeDisplaySettings; they can be combined with a
        /// bitwise or.
        /// </summary>
        internal static class ChangeDisplaySettingsFlags
        {
            public const int CDS_NONE = 0;
            public const int CDS_UPDATEREGISTRY = 1;
            public const int CDS_TEST = 2;
            public const int CDS_FULLSCREEN = 4;
            public const int CDS_GLOBAL = 8;
            public const int CDS_SET_PRIMARY = 16;
            public const int CDS_VIDEOPARAMETERS = 32;
            public const int CDS_ENABLE_UNSAFE_MODES = 256;
            public const int CDS_DISABLE_UNSAFE_MODES = 512;
            public const int CDS_RESET = 1073741824;
            public const int CDS_RESET_EX = 536870912;
            public const int CDS_NORESET = 268435456;
        }

        /// <summary>
        /// Passed as the mode number to EnumDisplaySettings to read the mode in use instead of an
        /// entry in the mode list.
        /// </summary>
        private const int ENUM_CURRENT_SETTINGS = -1;

        /// <summary>
        /// Explicit layout declares only the needed fields at their DEVMODE byte offsets; the last
        /// one ends at 120 + 4, so Marshal.SizeOf and therefore dmSize come to 124.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct DisplayDEVMODE
        {
            private const int DM_INTERLACED = 0x0002;

            [FieldOffset(36)]
            public short dmSize;

            [FieldOffset(104)]
            public int dmBitsPerPel;

            [FieldOffset(108)]
            public int dmPelsWidth;

            [FieldOffset(112)]
            public int dmPelsHeight;

            /// <summary>
            /// Only the interlaced bit of these flags is read, through Interlaced.
            /// </summary>
            [FieldOffset(116)]
            public int dmDisplayFlags;

            [FieldOffset(120)]
            public int dmDisplayFrequency;

            public static DisplayDEVMODE Create()
            {
                var d = new DisplayDEVMODE();
                d.dmSize = (short)Marshal.SizeOf(d);
                return d;
            }

            public override string ToString()
            {
                return string.Format(
                    "{0}x{1}, Frequency: {2}, Interlaced: {3}, BitsPerPixel: {4}",
                    dmPelsWidth,
                    dmPelsHeight,
                    dmDisplayFrequency,
                    Interlaced,
                    dmBitsPerPel);
            }

            /// <summary>
            /// Two modes count as equal when their hashes match, so only width, height, frequency,
            /// the interlaced bit and bit depth take part; dmSize and other flag bits are ignored.
            /// </summary>
            public override bool Equals(object obj)
            {
                return GetHashCode() == obj.GetHashCode();
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Each field is folded in as hash * 23 + field, starting from 17 and wrapping
                    // on overflow. For example, 1024x768 at 60 Hz, not interlaced, 32 bits per
                    // pixel gives 405351043.
                    int hashCode = 17;
                    hashCode = (hashCode * 23) + dmPelsWidth.GetHashCode();
                    hashCode = (hashCode * 23) + dmPelsHeight.GetHashCode();
                    hashCode = (hashCode * 23) + dmDisplayFrequency.GetHashCode();
                    hashCode = (hashCode * 23) + Interlaced.GetHashCode();
                    hashCode = (hashCode * 23) + dmBitsPerPel.GetHashCode();

                    return hashCode;
                }
            }

            public static bool operator ==(DisplayDEVMODE left, DisplayDEVMODE right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(DisplayDEVMODE left, DisplayDEVMODE right)
            {
                return !(left == right);
            }

            private bool Interlaced
            {
                get { return (dmDisplayFlags & DM_INTERLACED) == DM_INTERLACED; }
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DisplayDEVMODE devMode);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern int ChangeDisplaySettings(ref DisplayDEVMODE devMode, int flags);

        public static List<DisplayDEVMODE> GetSupportedScreenResolutions()
        {
            var modes = new List<DisplayDEVMODE>();
            var dd = DisplayDEVMODE.Create();

            // i++ passes the current index and then advances, so the loop asks for 0, 1, 2 and so
            // on and stops at the first false; dd is reused, but as a struct it is copied into the
            // list.
            for (int i = 0; EnumDisplaySettings(null, i++, ref dd);)
            {
                // Contains goes through Equals, so modes repeating the same five compared values
                // are kept once, in first-seen order.
                if (!modes.Contains(dd))
                {
                    modes.Add(dd);
                }
            }

            return modes;
        }

        public static DisplayDEVMODE? GetCurrentScreenResolution()
        {
            var dd = DisplayDEVMODE.Create();

            // If the current settings can't be read, null is returned instead of a half-filled
            // struct.
            if (!EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref dd))
            {
                return null;
            }

            return dd;
        }

        public static void SetScreenResolution(DisplayDEVMODE devMode)
        {
            try
            {
                // The mode is written to the registry as well as applied; a non-zero status code is
                // raised so that it is logged below.
                int result = ChangeDisplaySettings(ref devMode, ChangeDisplaySettingsFlags.CDS_UPDATEREGISTRY);
                if (result != 0)
                {
                    throw new InvalidOperationException("ChangeDisplaySettings returned " + result);
                }
            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException("Exception trying to set the screen resolution!", e);
            }
        }
    }
}
