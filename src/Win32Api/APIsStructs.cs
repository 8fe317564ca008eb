using System.Runtime.InteropServices;

namespace Evberen.XO.Utility.Win32Api
{
    /// <summary> Represents the structures of the Windows API calls </summary>
    public class APIsStructs
    {
        /// <summary> DLLVERSIONINFO of shlwapi.h </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DLLVERSIONINFO
        {
            public int cbSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformID;
        }

        /// <summary> DLLVERSIONINFO2 of shlwapi.h </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DLLVERSIONINFO2
        {
            public DLLVERSIONINFO info1;
            public int dwFlags;
            public ulong ullVersion;
        }
    }
}
