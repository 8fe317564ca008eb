/*
 * Managed mirror of the native file-info structure passed to WinVerifyTrust, with fields in the
 * same order as the native declaration. It fills its own size field and copies an optional subject
 * GUID into unmanaged memory that Dispose frees.
 */
using System;
using System.Runtime.InteropServices;

namespace Evberen.XO.Utility.VerifySignature.Structs
{
    /// <summary>
    /// typedef struct WINTRUST_FILE_INFO_ {
    /// DWORD cbStruct;
    /// LPCWSTR pcwszFilePath;
    /// HANDLE hFile;
    /// GUID* pgKnownSubject;
    /// } WINTRUST_FILE_INFO, *PWINTRUST_FILE_INFO;
    /// </summary>
    internal struct WINTRUST_FILE_INFO : IDisposable
    {
        public uint cbStruct;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pcwszFilePath;
        public IntPtr hFile;
        public IntPtr pgKnownSubject;

        public WINTRUST_FILE_INFO(string fileName, Guid subject)
        {
            // Uses the marshaled size, in which the path string counts as a pointer.
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            pcwszFilePath = fileName;

            // Guid.Empty means there is no known subject and leaves a null pointer, so Dispose
            // frees nothing; any other GUID is copied into a new HGlobal block owned by this
            // value.
            if (subject != Guid.Empty)
            {
                pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                Marshal.StructureToPtr(subject, pgKnownSubject, true);
            }
            else
            {
                pgKnownSubject = IntPtr.Zero;
            }

            // hFile stays zero, so the file is identified only by its path.
            hFile = IntPtr.Zero;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (pgKnownSubject != IntPtr.Zero)
            {
                // DestroyStructure runs before FreeHGlobal, pairing with the StructureToPtr copy
                // made in the constructor.
                Marshal.DestroyStructure(pgKnownSubject, typeof(Guid));
                Marshal.FreeHGlobal(pgKnownSubject);
            }
        }
        #endregion

    }
}
