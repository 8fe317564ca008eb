/*
 * Owns a block of unmanaged memory and frees it with the routine that matches how it was
 * allocated, either on Dispose or from the finalizer. It converts implicitly to IntPtr so it can
 * be passed to native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Evberen.XO.Utility.VerifySignature.Misc
{
    internal sealed class UnmanagedPointer : IDisposable
    {
        private IntPtr m_ptr;
        private AllocMethod m_meth;

        internal UnmanagedPointer(IntPtr ptr, AllocMethod method)
        {
            m_meth = method;
            m_ptr = ptr;
        }

        ~UnmanagedPointer()
        {
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            // Zeroing the pointer after freeing makes a second Dispose, or the finalizer after
            // Dispose, do nothing; an AllocMethod other than the two handled is zeroed without
            // being freed.
            if (m_ptr != IntPtr.Zero)
            {
                if (m_meth == AllocMethod.HGlobal)
                {
                    Marshal.FreeHGlobal(m_ptr);
                }
                else if (m_meth == AllocMethod.CoTaskMem)
                {
                    Marshal.FreeCoTaskMem(m_ptr);
                }

                m_ptr = IntPtr.Zero;
            }

            if (disposing)
            {
                // call System.GC.SuppressFinalize(this).
                GC.SuppressFinalize(this);
            }
        }


        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        /// <summary>
        /// Returns IntPtr.Zero once the pointer has been disposed.
        /// </summary>
        public static implicit operator IntPtr(UnmanagedPointer ptr)
        {
            return ptr.m_ptr;
        }
    }
}
