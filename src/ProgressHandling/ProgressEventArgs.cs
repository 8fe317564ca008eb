/*
 * Carries one progress report: completion and success flags (both false by default), an exception
 * and an integer progress value.
 */
using System;

namespace Evberen.XO.Utility.ProgressHandling
{
    public class ProgressEventArgs : EventArgs
    {
        public bool Ready = false;
        public bool Successfull = false;
        public Exception Exception;
        public int ProgressValue;
    }
}
