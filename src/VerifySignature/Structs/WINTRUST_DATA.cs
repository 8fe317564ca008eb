using System;
using System.Runtime.InteropServices;

namespace Evberen.XO.Utility.VerifySignature.Structs
{
    /// <summary>
    /// typedef struct _WINTRUST_DATA {
    /// DWORD cbStruct;
    /// LPVOID pPolicyCallbackData;
    /// LPVOID pSIPClientData;
    /// DWORD dwUIChoice;
    /// DWORD fdwRevocationChecks;
    /// DWORD dwUnionChoice;
    /// struct WINTRUST_FILE_INFO_ *pFile;
    /// DWORD dwStateAction;
    /// HANDLE hWVTStateData;
    /// WCHAR *pwszURLReference;
    /// DWORD dwProvFlags;
    /// DWORD dwUIContext;
    /// struct WINTRUST_SIGNATURE_SETTINGS_ *pSignatureSettings;
    /// } WINTRUST_DATA, *PWINTRUST_DATA;
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WINTRUST_DATA
    {
        private const uint WTD_UI_NONE = 2;
        private const uint WTD_REVOKE_NONE = 0;
        private const uint WTD_CHOICE_FILE = 1;
        private const uint WTD_STATEACTION_IGNORE = 0;
        private const uint WTD_SAFER_FLAG = 0x100;

        public uint cbStruct;
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPClientData;
        public uint dwUIChoice;
        public uint fdwRevocationChecks;
        public uint dwUnionChoice;
        public IntPtr pFile;
        public uint dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public uint dwProvFlags;
        public uint dwUIContext;
        public IntPtr pSignatureSettings;

        /// <summary>
        /// Checks the given file without any user interface. The file info is copied to an
        /// unmanaged block that pFile points at.
        /// </summary>
        public WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
        {
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
            pPolicyCallbackData = IntPtr.Zero;
            pSIPClientData = IntPtr.Zero;
            dwUIChoice = WTD_UI_NONE;
            fdwRevocationChecks = WTD_REVOKE_NONE;
            dwUnionChoice = WTD_CHOICE_FILE;
            pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            Marshal.StructureToPtr(fileInfo, pFile, false);
            dwStateAction = WTD_STATEACTION_IGNORE;
            hWVTStateData = IntPtr.Zero;
            pwszURLReference = IntPtr.Zero;
            dwProvFlags = WTD_SAFER_FLAG;
            dwUIContext = 0;
            pSignatureSettings = IntPtr.Zero;
        }
    }
}
