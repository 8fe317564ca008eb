/*
 * Empties the Windows clipboard through user32 by opening it for the given window handle, emptying
 * it, then closing it again.
 */
using System;
using System.Runtime.InteropServices;

namespace Evberen.XO.Utility.Win32Api
{
    public class APIsClipboard
    {
        [DllImport("user32.dll")]
        protected extern static bool EmptyClipboard();

        [DllImport("user32.dll")]
        protected extern static bool OpenClipboard(IntPtr hWnd);

        [DllImport("user32.dll")]
        protected extern static bool CloseClipboard();

        /// <summary>
        /// Clears the clipboard.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        /// <returns></returns>
        public static bool ClearClipboard  (IntPtr hWnd)
        {
            // If the clipboard cannot be opened, nothing is emptied or closed and false is
            // returned.
            if (!OpenClipboard(hWnd))
            {
                return false;
            }
            bool result = EmptyClipboard();
            // Runs whether or not emptying succeeded, and only EmptyClipboard's result is
            // returned.
            CloseClipboard();
            return result;
        }
    }
}
