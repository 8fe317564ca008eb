/*
 * Asks Comctl32 for its version through DllGetVersion and returns only the major number.
 */
using System;
using System.Runtime.InteropServices;

namespace Evberen.XO.Utility.Win32Api
{
    /// <summary> Represents the APIsComctl32 Class </summary>
    public class APIsComctl32
    {
        [DllImport("Comctl32.dll", CharSet = CharSet.Auto)]
        private static extern int DllGetVersion(ref APIsStructs.DLLVERSIONINFO2 pdvi);

        /// <summary> Gets Comctl32 Major Version </summary>
        /// <returns></returns>
        public static int GetMajorVersion()
        {
            APIsStructs.DLLVERSIONINFO2 pdvi = new APIsStructs.DLLVERSIONINFO2();
            // DllGetVersion reads cbSize to learn which structure it was given, so it must be set
            // before the call; here it is the full DLLVERSIONINFO2 size.
            pdvi.info1.cbSize = Marshal.SizeOf(typeof(APIsStructs.DLLVERSIONINFO2));
            DllGetVersion(ref pdvi);
            return pdvi.info1.dwMajorVersion;
        }
    }
}
