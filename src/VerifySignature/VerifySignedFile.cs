/*
 * Checks a file's signature by calling WinVerifyTrust from Wintrust.dll with the generic verify
 * action; HasTrustedSignature reports success only when the call returns zero.
 */
using System;
using System.Runtime.InteropServices;
using Evberen.XO.Utility.VerifySignature.Misc;
using Evberen.XO.Utility.VerifySignature.Structs;

namespace Evberen.XO.Utility.VerifySignature
{
    public class VerifySignedFile
    {
	  [DllImport("Wintrust.dll", PreserveSig = true, SetLastError = false)]
        private static extern uint WinVerifyTrust(IntPtr hWnd, IntPtr pgActionID, IntPtr pWinTrustData);

        /// <summary>
        /// The action GUID and the WINTRUST_DATA built from fileInfo are copied into unmanaged
        /// blocks owned by UnmanagedPointer. The file info, the GUID block and the data block all
        /// stay alive during the native call, because the using blocks dispose them only after the
        /// call has returned its value.
        /// </summary>
        private static uint WinVerifyTrust(string fileName)
        {
            // UInt32 WINTRUST_ACTION_GENERIC_VERIFY_V2 = {0xaac56b,0xcd44,0x11d0,{0x8c,0xc2,0x0,0xc0,0x4f,0xc2,0x95,0xee}}
            Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");

            using (WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty))
            using (UnmanagedPointer guidPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocMethod.HGlobal))
            using (UnmanagedPointer wvtDataPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))), AllocMethod.HGlobal))
            {

                WINTRUST_DATA wtd = new WINTRUST_DATA(fileInfo);
                IntPtr pGuid = guidPtr;
                IntPtr pWVTData = wvtDataPtr;

                
                Marshal.StructureToPtr(WINTRUST_ACTION_GENERIC_VERIFY_V2, pGuid, true);
                Marshal.StructureToPtr(wtd, pWVTData, true);

                // call WinVerifyTrust
                return WinVerifyTrust(IntPtr.Zero, pGuid, pWVTData);
            }
        }

        public static bool HasTrustedSignature(string fileName)
        {
            // Every nonzero status code from WinVerifyTrust yields false.
            const uint ERROR_SUCCESS = 0x00000000;

            return (WinVerifyTrust(fileName) == ERROR_SUCCESS);
        }
    }
}
